/*
 * Title screen: builds a small entity pool, render buckets, a camera, a title graphic and four
 * stacked menu items, then handles navigation and activation input. Choosing one of the three play
 * items sets the game difficulty to 1, 2 or 3, starts a fade-out and arms a frame timer. Update
 * counts that timer down and then swaps in a new Level1 state. The exit item and Escape quit the
 * game, and OnEnd recycles the menu items and the title entity.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Aether.GameEntities;

namespace Aether.GameStates
{
    public class MainMenu : GameState
    {
        private Entity title;

        List<MenuItem> _menuItems = new List<MenuItem>();
        private int _menuItemSelected;

        GameState _selectedGameState = null;
        KeyboardState _currentKeyboardState = Keyboard.GetState();
        KeyboardState _previousKeyboardState = Keyboard.GetState();

        public MainMenu(AetherGame game)
            : base(game) { }

        public override void OnStart() 
        {
            base.OnStart();
            
            // Twenty plain entities are registered with the manager before the title is taken from
            // it with New.
            _entityManager = new EntityManager(20);
            for (int i = 0; i < 20; i++)
            {
                _entityManager.ManageEntity(new Entity(_game, EntityType.NONE));
            }

            _enemyBullets = new EntityManager(0);
            _playerBullets = new EntityManager(0);
            //Initializes the States
            _defaultBucket = new RenderBucket(Game,10, 10, 30);
            _backgroundBucket = new RenderBucket(Game, 0, 0, 0);
            _enemyBulletBucket = new RenderBucket(Game, 0, 0, 0);
            _playerBulletBucket = new RenderBucket(Game, 0, 0, 0);
            _physicsManager = new Aether.GameEntities.PhysicsEngine(Game);
            _scripter = new Aether.Components.Scripter();
            EntityCamera = Util.CreateCamera(new Vector3(0, 0, 8000));

            title = _entityManager.New();
            Util.InitSceneObjectComponent(title, Vector3.Zero);
            // The title is drawn as a HUD element at depth 1.
            Aether.Renderables.HUDRenderable title2D = title.AddComponent(Components.CmpType.HUD_RENDERABLE, typeof(Aether.Renderables.HUDRenderable)) as Aether.Renderables.HUDRenderable;
            title2D.InitHUDRenderable("anwnn");
            title2D.Depth = 1f;
            
            
            // Create our menu entries.
            MenuItem quickModeMenuItem = new MenuItem(Game, "menuQuick", new Vector2(0, 0));
            // Items are stacked 32 units apart in the same order they are added to _menuItems,
            // which is the order Up and Down step through.
            MenuItem levelMenuItem = new MenuItem(Game, "menuNormal", new Vector2(0, 32));
            MenuItem sceneMenuItem = new MenuItem(Game, "menuMarathon", new Vector2(0, 64));
            MenuItem exitMenuItem = new MenuItem(Game, "menuExit", new Vector2(0, 96));

            // Hook up menu event handlers.
            quickModeMenuItem.Activated += QuickModeBtnActivated;
            levelMenuItem.Activated += NormalModeBtnActivated;
            // The menuMarathon item is wired to ManiacModeBtnActivated, which sets difficulty 3.
            sceneMenuItem.Activated += ManiacModeBtnActivated;
            exitMenuItem.Activated += QuitGameBtnActivated;

            // Add entries to the menu.
            _menuItems.Add(quickModeMenuItem);
            _menuItems.Add(levelMenuItem);
            _menuItems.Add(sceneMenuItem);
            _menuItems.Add(exitMenuItem);

            _menuItemSelected = 0;
            // Highlights the first item so one entry is selected before any input.
            this.OnSelectEntry(_menuItemSelected);
            
            // The fade component is created once and reused if the menu starts again.
            if (_fade == null)
            {
                _fade = Util.CreateFadeComponent();
            }
            _fade.FadeIn(30, Color.Black, DefaultBucket);

            _inTransition = false;
        }

        void QuickModeBtnActivated(object sender, EventArgs e)
        {
            //Start with Level 1
            _selectedGameState = new Level1(Game);
            _fade.FadeOut(30, Color.Black, DefaultBucket);
            _inTransition = true;
            // Timer 30 matches the 30-frame fade; Update switches state only after the counter
            // drops below 0.
            _transitionTimer = 30;
            Game._gameDifficulty = 1;
        }

        void NormalModeBtnActivated(object sender, EventArgs e)
        {
            //Start with Level 1
            _selectedGameState = new Level1(Game);
            _fade.FadeOut(30, Color.Black, DefaultBucket);
            _inTransition = true;
            _transitionTimer = 30;
            Game._gameDifficulty = 2;
        }

        void ManiacModeBtnActivated(object sender, EventArgs e)
        {
            //Start with Level 1
            _selectedGameState = new Level1(Game);
            _fade.FadeOut(30, Color.Black, DefaultBucket);
            _inTransition = true;
            _transitionTimer = 30;
            Game._gameDifficulty = 3;
        }

        void QuitGameBtnActivated(object sender, EventArgs e)
        {
            Game.Exit();
        }

        public void OnActivateEntry(int entryIndex)
        {
            _menuItems[entryIndex].OnActivated();
        }

        public void OnSelectEntry(int entryIndex)
        {
            _menuItems[entryIndex].OnSelected();
        }

        public void OnDeSelectEntry(int entryIndex)
        {
            _menuItems[entryIndex].OnDeSelected();
        }

        public override void Update()
        {
            base.Update();
            if (_inTransition)
            {
                // Traced from 30: the Update that takes it from 0 to -1 is followed by the switch
                // on the next one, after 31 decrements, so the fade has had its 30 frames.
                if (_transitionTimer < 0)
                {
                    _inTransition = false;
                    Game.GameState = _selectedGameState;
                    Game.EndCurrentGameState();
                    return;
                }
                _transitionTimer--;
            }
        }

        public override void Draw()
        {
            GraphicsDevice device = Game.GraphicsDevice;
            device.SetRenderTarget(0, null);
            // Clears color and depth to a fixed teal before drawing the HUD.
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer,
                         new Color(0, 127, 127), 1, 0);

            DefaultBucket.DrawHUD();
            Game.TextManager.Draw();
            // Depth testing is turned back on after the HUD and text so that base.Draw renders
            // with it.
            device.RenderState.DepthBufferEnable = true;


            base.Draw();
        }

        public override void OnEnd()
        {
            base.OnEnd();
            Recycle();
        }

        public override void HandleInput()
        {
            // Input is ignored during the fade, so a choice cannot be made twice or changed
            // mid-transition.
            if (_inTransition)
            {
                return;
            }
            GamePadState gamePad = GamePad.GetState(PlayerIndex.One);
            _currentKeyboardState = Keyboard.GetState();

            // Update each nested MenuEntry object.
            if (Util.IsTriggered(Keys.Up) || Util.IsTriggered(Buttons.DPadUp))
            {
                this.OnDeSelectEntry(_menuItemSelected);
                _menuItemSelected--;

                // Moving up from the first item wraps to the last; e.g. with four items index -1
                // becomes 3.
                if (_menuItemSelected < 0)
                {
                    _menuItemSelected = _menuItems.Count - 1;
                }
                this.OnSelectEntry(_menuItemSelected);
            }

            if (Util.IsTriggered(Keys.Down) || Util.IsTriggered(Buttons.DPadDown))
            {
                this.OnDeSelectEntry(_menuItemSelected);
                _menuItemSelected++;

                // Moving down past the last item wraps back to 0.
                if (_menuItemSelected > (_menuItems.Count - 1))
                {
                    _menuItemSelected = 0;
                }
                this.OnSelectEntry(_menuItemSelected);
            }

            // Several keys and pad buttons all activate the highlighted item.
            if (Util.IsTriggered(Keys.Z) || Util.IsTriggered(Keys.OemSemicolon) || Util.IsTriggered(Keys.Enter) || Util.IsTriggered(Buttons.A) || Util.IsTriggered(Buttons.Start))
            {
                this.OnActivateEntry(_menuItemSelected);
            }

            if (Util.IsTriggered(Keys.Escape))
            {
                Game.Exit();
            }

            _previousKeyboardState = _currentKeyboardState;
        }

        public void Recycle()
        {
            for (int i = 0; i < _menuItems.Count; i++)
			{
                _menuItems[i].Recycle();
			}
            // Clearing the list lets a later OnStart add fresh items without duplicates.
            _menuItems.Clear();
            title.Recycle();
        }
    }
}
