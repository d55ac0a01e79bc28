/*
 * A pause-like game state that keeps the previous state's camera and render buckets but gives them
 * a free-roaming camera, one placeholder entity and empty bullet managers. Music is paused and
 * motion blur turned off while it runs. Draw shows the previous state underneath. OnEnd restores
 * the music and the motion blur setting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Aether.GameEntities;
using Aether.Components;
namespace Aether.GameStates
{
	public class FreeCameraState : GameState
	{
		/// <summary>
		/// Number of Update calls that must pass before F11 can end this state.
		/// </summary>
		const int _timeBeforeUnpauseable = 20;
		
		private GameState _prevState;
		private bool _enterReleased;
		private int _pauseDelay;
		private MouseState _curMouseState;
		private bool _prevMotionBlurState;
			
		public FreeCameraState(AetherGame game, GameState prevState)
			: base(game)
		{
			_prevState = prevState;
			// Saved here so OnEnd can put back the setting that OnStart turns off.
			_prevMotionBlurState = game.MotionBlurEnabled;
		}
		
		public override void OnStart()
		{
			base.OnStart();
			_game.MotionBlurEnabled = false;
			
			EntityCamera = _prevState.EntityCamera;
			_physicsManager = new PhysicsEngine(_game);
			_entityManager = new EntityManager(1);
			_entityManager.ManageEntity(new Entity(Game, EntityType.NONE));
			_enemyBullets = new EntityManager(0);
			_playerBullets = new EntityManager(0);
			_defaultBucket = _prevState.DefaultBucket;
			_backgroundBucket = _prevState.BackgroundBucket;
			_playerBulletBucket = _prevState.PlayerBulletBucket;
			_enemyBulletBucket = _prevState.EnemyBulletBucket;
			_scripter = new Scripter();
			Camera.StartFreeRoamingMode();
			Game.Music.Pause();
		}
		
		public override void Update()
		{
			base.Update();
			
			_pauseDelay++;
			
			_curMouseState = Mouse.GetState();
		}
		
		public override void HandleInput()
		{
			KeyboardState keyState = Keyboard.GetState();
			
			if (keyState.IsKeyDown(Keys.Escape))
				Game.Exit();
			
			// Ending also needs Enter to have been seen released at least once since this state
			// was created.
			if (keyState.IsKeyDown(Keys.F11) && _pauseDelay >= _timeBeforeUnpauseable && _enterReleased)
				Game.EndCurrentGameState();
				
			if (keyState.IsKeyUp(Keys.Enter))
				_enterReleased = true;
			
			if (Util.IsTriggered(Keys.P))
				Game.LightPos = Camera.Position;
		}
		
		public override void OnEnd()
		{
			base.OnEnd();
			Game.Music.Play();
			_game.MotionBlurEnabled = _prevMotionBlurState;
		}
		
		public override void Draw()
		{
			_prevState.Draw();
			
			base.Draw();
		}
	}
}
