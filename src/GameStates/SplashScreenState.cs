/*
 * Shows a logo and then a credits page before switching to the main menu, counting Update calls as
 * time. OnStart builds the managers, buckets, camera, fade and logo entity. Update waits out
 * _curTime frames, then runs the step for _page and advances it. HandleInput exits on Escape and
 * lets a confirm key or button skip straight to the menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Aether.GameEntities;
using Aether.Renderables;
using Aether.Components;

namespace Aether.GameStates
{
	class SplashScreenState : GameState
	{
		const float _logoEndTime = 180;
		const float _creditsEndTime = 180;
		/// <summary>
		/// Frames left before the next page step. Update only decrements it until it reaches 0.
		/// </summary>
		float _curTime;
		/// <summary>
		/// Step counter: after the logo's 180 frames, page 0 fades out over 30 frames, page 1 fades
		/// in the credits and holds them for 180, page 2 fades out over 30, and page 3 switches to
		/// the main menu.
		/// </summary>
		int _page = 0;

		public SplashScreenState(AetherGame game)
			: base(game)
		{
		}

		public override void OnStart()
		{
			base.OnStart();
			base.OnStart();
			
			_entityManager = new EntityManager(20);

			for (int i = 0; i < 20; i++)
				_entityManager.ManageEntity(new Entity(_game, EntityType.NONE));
				
			_enemyBullets = new EntityManager(0);
			_playerBullets = new EntityManager(0);

			_defaultBucket = new RenderBucket(Game, 10, 10, 30);
			_backgroundBucket = new RenderBucket(Game, 0, 0, 0);
			_enemyBulletBucket = new RenderBucket(Game, 0, 0, 0);
			_playerBulletBucket = new RenderBucket(Game, 0, 0, 0);

			_physicsManager = new PhysicsEngine(Game);
			_scripter = new Scripter();

			EntityCamera = Util.CreateCamera(new Vector3(0, 0, 8000));
			
			Entity logoEntity = _entityManager.New();
			Util.InitSceneObjectComponent(logoEntity, Vector3.Zero);
			HUDRenderable logoRenderable = logoEntity.AddComponent(CmpType.HUD_RENDERABLE, typeof(HUDRenderable)) as HUDRenderable;
			logoRenderable.InitHUDRenderable("dpLogo");
			logoRenderable.Depth = 1.0f;
			
			_curTime = _logoEndTime;

			// An existing fade component is reused rather than replaced.
			if (_fade == null)
			{
				_fade = Util.CreateFadeComponent();
			}

			_fade.FadeIn(30, Color.Black, DefaultBucket);
		}

		public override void Update()
		{
			//In general, aggregate game behavior for each page
			base.Update();

			if (_curTime > 0)
			{
				_curTime -= 1;
				return;
			}

			if (_page == 0)
			{
				_fade.FadeOut(30, Color.Black, DefaultBucket);
				_curTime = 30;
			}
			if (_page == 1)
			{
				_fade.FadeIn(30, Color.Black, DefaultBucket);
				_curTime = _creditsEndTime;
				
				Entity creditsEntity = _entityManager.New();
				Util.InitSceneObjectComponent(creditsEntity, Vector3.Zero);
				HUDRenderable creditsRenderable = creditsEntity.AddComponent(CmpType.HUD_RENDERABLE, typeof(HUDRenderable)) as HUDRenderable;
				creditsRenderable.InitHUDRenderable("credits");
				creditsRenderable.Depth = 0.8f;
				
			}
			if (_page == 2)
			{
				_fade.FadeOut(30, Color.Black, DefaultBucket);
				_curTime = 30;
			}
			
			if (_page >= 3)
			{
				Game.EndCurrentGameState();
				Game.GameState = new MainMenu(Game);
			}

			_page++;
		}

		public override void HandleInput()
		{
			if (Keyboard.GetState().IsKeyDown(Keys.Escape))
				Game.Exit();

			// Any of these keys or pad buttons skips the remaining pages.
			if (Util.IsTriggered(Keys.Enter) || Util.IsTriggered(Keys.Z) || Util.IsTriggered(Keys.X) || Util.IsTriggered(Microsoft.Xna.Framework.Input.Buttons.Start)
			|| Util.IsTriggered(Microsoft.Xna.Framework.Input.Buttons.A))
			{
				 Game.EndCurrentGameState();
				Game.GameState = new MainMenu(Game);
			}
			
		}

		public override void OnEnd()
		{
		}

		public override void Draw()
		{
			GraphicsDevice device = Game.GraphicsDevice;

			device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer,
				new Color(0, 127, 127), 1.0f, 0);

			//We still want to use the buckets for deferred rendering, so just call buckets directly
			DefaultBucket.DrawHUD();

			// Depth testing is switched on only after the HUD pass, ahead of the base draw of the
			// bucket contents.
			device.RenderState.DepthBufferEnable = true;

			//Draw out all non-HUD content in the RenderBuckets
			base.Draw();
		}
	}
}
