/*
 * Shows the outcome over the state that just ended, listing each set's score from Stats and a
 * final total. It keeps the previous state moving by updating its special entities, physics, scene
 * graph and entity queue. It draws that state under its own HUD sprite and score text. Confirming
 * returns to a new MainMenu, Escape quits, and OnEnd clears the stored set results.
 */
using System;
using Aether.Components;
using Aether.GameEntities;
using Aether.Renderables;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Aether.GameStates
{
    public class ResultScreen : GameState
    {
        private GameState _prevState;
        private bool _playerWon;
        private KeyboardState _prevKeyState = Keyboard.GetState();
        
        public ResultScreen(AetherGame game, GameState prevState, bool playerWon)
            :base(game)
        {
            _prevState = prevState;
            _playerWon = playerWon;
           

        }

        public override void OnStart()
        {
            base.OnStart();
            // Stops rumble on the first gamepad when the screen starts.
            GamePad.SetVibration(PlayerIndex.One, 0, 0);  
            
            _defaultBucket = new RenderBucket(Game, 100,100,10);
            _backgroundBucket = new RenderBucket(Game, 50, 50, 10);
            _enemyBulletBucket = new RenderBucket(Game, 10, 400, 10);
            _playerBulletBucket = new RenderBucket(Game, 10, 100, 10);

            LazyInit();

            Entity sprite = this.EntityManager.New();
            

            if (_playerWon)
            {
                HUDRenderable renderable = sprite.AddComponent(CmpType.HUD_RENDERABLE, typeof(HUDRenderable)) as HUDRenderable;
                renderable.InitHUDRenderable("blackPixel");

                float width = Game._miniViewport.Width;
                float height = Game._miniViewport.Height;
                // A 420 by 500 panel anchored at its top-left corner sits at (70, 50). Alpha 127
                // makes it about half transparent, so the previous state shows under the score
                // text drawn at (80, 60).
                Rectangle rect = new Rectangle(0, 0, 420, 500);
                renderable.Rectangle = rect;
                renderable.Origin = Vector2.Zero;
                renderable.Color = new Color(255, 255, 255, 127);
                renderable.Position = new Vector2(70, 50);
            }
            else
            {
                HUDRenderable renderable = sprite.AddComponent(CmpType.HUD_RENDERABLE, typeof(HUDRenderable)) as HUDRenderable;
                // On a loss only the fail texture is shown, with the renderable's default
                // placement.
                renderable.InitHUDRenderable("fail");               
            }
        }

		public override void Update()
		{
            base.Update();
            // The special entities update, then the previous state runs one physics, scene graph
            // and queue pass.
            foreach (Entity entity in _prevState._specialEntities)
            {
                entity.Update();
            }
            _prevState.PhysicsEngine.Update();
            _prevState.UpdateSceneGraph();
            _prevState.HandleQueuedEntities();

            // The score text is rebuilt and queued with the text manager on every update.
            string text =  CalculateScore();
            TextString ts = new TextString(text, new Vector2(80,60), Color.White, 1.0f,1.0f);
            Game.TextManager.AddText(ts);       
        }

        private string CalculateScore()
        {
            int hitCount = 0;
            long noHitBonus = 10000000; // c'mon now
            long finalScore = 0;

            String finalText = "Final Results: \n ";
           
            // Example: two sets scoring 5000 and 7000 with no hits give 12000 plus the 10000000
            // bonus, 10012000; one hit in any set drops the bonus. With no sets recorded the hit
            // count is zero, so the final score is the bonus alone.
            for (int i = 0; i < Stats.SetsInfoList.Count; i++)
            {
                SetInfo info = Stats.SetsInfoList[i];
                finalText = finalText + String.Format("Set {0} Clear Score: {1}\n ", i+1, info.Score);
                finalScore += info.Score;
                hitCount += info.HitCount;
            }

            if (hitCount == 0)
            {
                finalText = finalText + String.Format("No Damage Bonus: {0}\n", noHitBonus);
                finalScore += noHitBonus;
            }

            finalText = finalText + String.Format("Final Score: {0}", finalScore);

            return finalText;
        }

        public override void Draw()
        {
            // The previous state draws first, so the panel and score text land on top of it.
            _prevState.Draw();
            
            DefaultBucket.DrawHUD();

            Game.TextManager.Draw();
        }

        public override void HandleInput()
        {
            base.HandleInput();

            KeyboardState keyState = Keyboard.GetState();
            // Confirming ends the current game state twice before a fresh MainMenu is assigned.
            // Escape is checked separately, so both can act in the same frame.
            if (Util.IsTriggered(Keys.Enter) || Util.IsTriggered(Buttons.Start) || Util.IsTriggered(Buttons.A))
            {
                Game.EndCurrentGameState();
                Game.EndCurrentGameState();
                Game.GameState = new MainMenu(Game);
            }

            if (Util.IsTriggered(Keys.Escape))
            {
                Game.Exit();
            }
        }


        public override void OnEnd()
        {
            // Clearing the set list here means later result screens count only sets recorded after
            // this one closes.
            Stats.SetsInfoList.Clear();            

            base.OnEnd();
        }
    }
}
