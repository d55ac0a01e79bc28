/*
 * A cutscene state run on top of a previous GameState. It borrows that state's camera, boss and
 * player, builds its own render buckets and entity pools, and flies the camera along a spiral
 * spline toward a target entity. Update moves through three phases: an opening fade, after which
 * boss and player are reoriented and spline following starts; the flight; and, once the spline
 * stops or input skips it, a countdown and fade-out that ends this state. OnEnd restores the saved
 * rotations.
 */
using Aether.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Aether.GameEntities;
using Aether.Renderables;

namespace Aether.GameStates
{
	public class CinematicCameraState : GameState
	{
		private GameState _prevState;

		private Quaternion _bossRotation;
		private Quaternion _bossRotationForCamOnSpline;
		private Quaternion _playerRotation;
		private Quaternion _playerRotationForCamOnSpline;

		private Entity _target;
		private Entity _magicCircle;

		private int _fadeInTime;
		/// <summary>
		/// Counts frames of the opening fade, and Update does nothing else while it runs. The 15th
		/// Update reorients the boss and player and starts the flight.
		/// </summary>
		private int _fadeOutTime = 15;

		/// <summary>
		/// Updates to wait after the flight stops before fading out. The post-decrement test fires
		/// on the 121st such Update, or on the 3rd after a skip sets it to 2.
		/// </summary>
		private int _quitState = 120;

		public CinematicCameraState(AetherGame game, GameState prevState, Entity target) : base(game) 
		{
			_prevState = prevState;
			_target = target;
		}

		public override void OnStart()
		{
			base.OnStart();
			_defaultBucket = new RenderBucket(
						Game,
						100, 100,
						10);
			_backgroundBucket = new RenderBucket(
						Game,
						50, 50,
						10);
			_enemyBulletBucket = new RenderBucket(
						Game,
						10, 400, // should be about enough
						10);
			_playerBulletBucket = new RenderBucket(
						Game,
						10, 100, // should be about enough
						10);
			_physicsManager = new PhysicsEngine(_game);
			_entityManager = new EntityManager(100);
			for (int i = 0; i < 100; i++)
			{
				_entityManager.ManageEntity(new Entity(Game, EntityType.NONE));
			}
			_enemyBullets = new EntityManager(100);
			_playerBullets = new EntityManager(100);

			_defaultBucket = new RenderBucket(Game, 100, 100, 100);

			_scripter = new Scripter();
			_materialList = new ObjectAllocator<Material>();

			_materialList.Initialize(10);
			
			_transitionTimer = 30; // just to make sure theres something

			if (_fade == null)
				_fade = Util.CreateFadeComponent();

			// These are the previous state's own entities, so rotations and spline settings
			// changed here carry over to it; OnEnd puts the saved rotations back.
			_camera = _prevState.Camera.Owner;
			_boss = _prevState.Boss;
			_player = _prevState.Player;

			Spline spline = new Spline(Game);
			// With these values the spiral starts at target Z + 13000 and drops 5000 per loop over
			// two loops of 12 points at radius 5000. It ends at target Z + 3000.
			spline.GenerateSpiralSpline(Camera.Position, _target.Position,
			                            _target.Position.Z + 3000, 5000, 2, 5000);
			this.SplineDictionary.Add("camToBoss", spline);

			_fade.FadeOut(_fadeOutTime, Color.Black, DefaultBucket);

			SplineComponent sc = (SplineComponent)Camera.Owner.GetComponent(CmpType.SPLINE);
			sc.Increment = .003f;
			sc.Spline = spline;

			_magicCircle = this.EntityManager.New();
			_magicCircle.Position = _target.Position - new Vector3(0, 0, 3000);
			_magicCircle.Scale = new Vector3(30, 30, 30);
			_magicCircle.Rotation = Quaternion.CreateFromAxisAngle(
				Vector3.UnitY, MathHelper.ToRadians(180));
			StaticModel model = _magicCircle.AddComponent<StaticModel>(CmpType.RENDERABLE);
			model.SetModel("magicCircle", _defaultBucket);
		}

		public override void HandleInput()
		{
			base.HandleInput();

			GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);

			if (Util.IsTriggered(Keys.F8) || Util.IsTriggered(Keys.X) 
				|| Util.IsTriggered(Keys.Enter)
				|| Util.IsTriggered(Keys.Z) 
				|| Util.IsTriggered(Buttons.A))
			{
				// Stopping the spline lets the quit countdown below begin, but only once the
				// opening fade has finished.
				_inTransition = false;
				_quitState = 2;
				SplineComponent sc = (SplineComponent)Camera.Owner.GetComponent(CmpType.SPLINE);
				sc.IsInterpolating = false;
			}

			if (Util.IsTriggered(Keys.Escape))
			{
				Game.Exit();
			}
		}

		public override void Update()
		{
			base.Update();

			SplineComponent sc = (SplineComponent)Camera.Owner.GetComponent(CmpType.SPLINE);

			if (_fadeOutTime > 0)
			{
				if (--_fadeOutTime <= 0)
				{
					// The originals are saved for OnEnd. Both entities get the same fixed
					// orientation: 90 degrees about X combined with 180 degrees about Z.
					_bossRotation = _boss.Rotation;
					Quaternion a = Quaternion.CreateFromAxisAngle(Vector3.UnitX,
						MathHelper.ToRadians(90));
					Quaternion b = Quaternion.CreateFromAxisAngle(Vector3.UnitZ,
						MathHelper.ToRadians(180));
					_bossRotationForCamOnSpline = Quaternion.Concatenate(a, b);
					_boss.Rotation = _bossRotationForCamOnSpline;

					_playerRotation = _player.Rotation;
					Quaternion c = Quaternion.CreateFromAxisAngle(Vector3.UnitX,
						MathHelper.ToRadians(90));
					Quaternion d = Quaternion.CreateFromAxisAngle(Vector3.UnitZ,
						MathHelper.ToRadians(180));
					_playerRotationForCamOnSpline = Quaternion.Concatenate(c, d);
					_player.Rotation = _playerRotationForCamOnSpline;

					_fadeInTime = 30; // just to make sure theres something

					_fade.FadeIn(_fadeInTime, Color.Black, DefaultBucket);

					Camera.SplineMode = true;
					sc.BeginPathFollowing();
				}
				return;
			}

			StaticModel model = _prevState.Boss.GetComponent(CmpType.RENDERABLE) as Renderables.StaticModel;
			model.Update();

			if (!sc.IsInterpolating && !_inTransition)
			{
				if (_quitState-- <= 0)
				{
					Camera.SplineMode = false;
					_inTransition = true;
					sc.IsInterpolating = false;
					_transitionTimer = 30; // just to make sure theres something
					_fade.FadeOut(_transitionTimer, Color.Black, DefaultBucket);
				}
			}

			//transitioning to other game state
			if (_inTransition)
			{
				// Because of the post-decrement, 31 Updates pass after the timer is set to 30.
				// Then the previous state gets its own fade-in and the camera is reset before this
				// state ends.
				if (_transitionTimer-- <= 0)
				{
					_prevState._transitionTimer = 30; // just to make sure theres something
					_prevState._fade.FadeIn(30, Color.Black, _prevState.EnemyBulletBucket);

					Camera.ResetCamera();

					Game.EndCurrentGameState();
				}
			}

		}

		public override void Draw()
		{
			base.Draw();
			GraphicsDevice graphics = Game.GraphicsDevice;

			// Draws to the back buffer. Models go in the mini viewport through the level's normal
			// camera, then the HUDs go in the normal viewport with the normal projection.
			graphics.SetRenderTarget(0, (RenderTarget2D)null);

			graphics.Clear(ClearOptions.Target | ClearOptions.DepthBuffer,
				new Color(0, 0, 0, 255), 1.0f, 0);

			graphics.Viewport = Game._miniViewport;
			// This cast needs the previous state to be a Level1.
			EntityCamera = ((Level1)_prevState)._normalCamera;
			_defaultBucket.DrawModels();

			Renderable r = (_target.GetComponent(CmpType.RENDERABLE) as Renderable);
			r.Draw();

			Camera.SetProjection(((Level1)_prevState)._normProj, false);
			graphics.Viewport = Game._normViewport;
			DefaultBucket.DrawHUD();
			_prevState.DefaultBucket.DrawHUD();
			graphics.RenderState.DepthBufferEnable = true;

			Game.TextManager.Draw();
			// The mini projection is put back last, leaving the camera as the model pass at the
			// top of the next Draw uses it.
			Camera.SetProjection(((Level1)_prevState)._miniProj, false);
		}

		public override void OnEnd()
		{
			base.OnEnd();
			_boss.Rotation = _bossRotation;
			_player.Rotation = _playerRotation;
		}
	}
}
