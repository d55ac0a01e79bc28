using Aether.Components;
using Aether.GameEntities;
using Aether.Renderables;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Aether.GameStates
{
	/// <summary>
	/// Freezes the previous state under the "pause" sprite with the music paused. Enter, pressed
	/// anew once _timeBeforeUnpauseable updates have passed, returns to the previous state.
	/// </summary>
	public class PausedState : GameState
	{
		const int _timeBeforeUnpauseable = 20;
		private GameState _prevState;
		private bool _enterReleased;
		private int _pauseDelay;

		public PausedState(AetherGame game, GameState prevState)
			: base(game)
		{
			_prevState = prevState;
		}

		public override void OnStart()
		{
			base.OnStart();
			// Shares the previous state's camera; the pause sprite gets a bucket of its own so the
			// frozen scene's buckets are left as they were.
			EntityCamera = _prevState.EntityCamera;
			_physicsManager = new PhysicsEngine(_game);
			_entityManager = new EntityManager(1);
			_entityManager.ManageEntity(new Entity(Game, EntityType.NONE));
			_enemyBullets = new EntityManager(0);
			_playerBullets = new EntityManager(0);
			_defaultBucket = new RenderBucket(Game, 0, 0, 1);
			_scripter = new Scripter();

			Entity pauseEntity = _entityManager.New();
			Util.InitSceneObjectComponent(pauseEntity, Vector3.Zero);
			HUDRenderable pauseRenderable = pauseEntity.AddComponent<HUDRenderable>(CmpType.HUD_RENDERABLE);
			pauseRenderable.InitHUDRenderable("pause");
			pauseRenderable.Position = new Vector2((Game._normViewport.Width - pauseRenderable.Texture.Width) / 2,
				(Game._normViewport.Height - pauseRenderable.Texture.Height) / 2);
			Game.Music.Pause();
		}

		public override void Update()
		{
			base.Update();
			_pauseDelay++;
		}

		public override void HandleInput()
		{
			KeyboardState keyState = Keyboard.GetState();
			if (keyState.IsKeyDown(Keys.Escape))
				Game.Exit();
			if (keyState.IsKeyDown(Keys.Enter) && _pauseDelay >= _timeBeforeUnpauseable && _enterReleased)
				Game.EndCurrentGameState();
			if (keyState.IsKeyUp(Keys.Enter))
				_enterReleased = true;
		}

		public override void OnEnd()
		{
			Game.Music.Play();
		}

		public override void Draw()
		{
			_prevState.Draw();
			Game.GraphicsDevice.Viewport = Game._normViewport;
			DefaultBucket.DrawHUD();
			Game.GraphicsDevice.RenderState.DepthBufferEnable = true;
		}
	}
}
