/*
 * Builds scripts of pooled action components for an entity. Each builder method takes a component
 * from a GameState pool, initialises it and appends it to _actionStack. Run then moves every
 * component onto the owner's Scripter, last added first, at this Action's stack index, and returns
 * the Action to its pool. Actions come from Action.Default, and AddAction, Clone and Bullet copy
 * them by deep clone, so each holder works on its own components.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Aether.Components;
using Aether.GameStates;

namespace Aether.GameEntities
{
	/// <summary>
	///  Describes a collection of IActions that can be performed on an Entity.
	/// </summary>
	public class Action : IActionComponent, ICloneable, IRecycleable
	{
		/// <summary>
		/// Taken from the static counter at construction, so ids start at 1; an Action reused from
		/// the pool keeps the id it was built with.
		/// </summary>
		public int _id;
		/// <summary>
		/// Scripter stack index passed to AddIActionComponent for every component in Run;
		/// Default(int) sets it and Clone copies it.
		/// </summary>
		private int _stackIndex;
		/// <summary>
		/// Static, so ids keep counting up across all Actions and are never reset by pooling.
		/// </summary>
		private static int _nextID;

		/// <summary>
		/// Components in the order the builder methods were called; the last element is the most
		/// recently added.
		/// </summary>
		private List<IActionComponent> _actionStack = new List<IActionComponent>(10);

		/// <summary>
		/// Exposes the live list; setting it replaces the components that Run and Recycle will work
		/// on.
		/// </summary>
		public List<IActionComponent> ActionStack
		{
			get { return _actionStack; }
			set { _actionStack = value; }
		}

		/// <summary>
		/// Colour given to template bullets by the Fire overloads that take no Bullet, no Entity
		/// and no colour.
		/// </summary>
		private Color _defaultColor = Color.CornflowerBlue;

		public Action()
		{
			_nextID++;
			_id = _nextID;	
		}

		public static Action Default()
		{
			return Default( 0 );
		}

		/// <summary>
		/// Takes an Action from the GameState pool rather than allocating one; the parameterless
		/// overload uses stack index 0.
		/// </summary>
		public static Action Default( int stackIndex )
		{
			Action newAction = GameHandle.Game.GameState.Action.Get();
			newAction._stackIndex = stackIndex;
			return newAction;
		}

		// Adds an action to the top of the stack
		public void AddAction( Action action )
		{
			// Stores a clone, so the caller keeps the argument and may recycle it.
			_actionStack.Add( action.Clone() as Action );
		}

		/// <summary>
		/// Adds a pooled BackgroundEffect component set to the given post-process mode.
		/// </summary>
		public void BackgroundEffect( BackgroundPostProcess bgpp )
		{
			BackgroundEffect effect = GameHandle.Game.GameState.BackgroundEffect.Get();
			effect.Init( bgpp );
			_actionStack.Add( effect );
		}
		
		// Repeats an action 'times' amount of times
		public void Repeat( Action action, Number times, int stackIndex )
		{
			Repeat repeat = GameHandle.Game.GameState.Repeat.Get();
			repeat.Init( action, times, stackIndex );
			_actionStack.Add( repeat );
		}

		public void Repeat( Action action, float times, int stackIndex )
		{
			this.Repeat( action, new Number( times ), stackIndex );
		}

		/// <summary>
		/// Overloads without stackIndex use 0, and float counts are wrapped in a Number.
		/// </summary>
		public void Repeat( Action action, Number times )
		{
			this.Repeat( action, times, 0 );
		}

		public void Repeat( Action action, float times )
		{
			this.Repeat( action, new Number( times ), 0 );
		}

		// Actions that spawn bullets
		#region Fire Actions

		public void Fire( Entity entity, DirType dirType, Number direction, SpeedType speedType, Number speed )
		{
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( entity, dirType, direction, speedType, speed );
			_actionStack.Add( fire );
		}

		/// <summary>
		/// Speed falls back to the entity's BulletMove speed and speed type, or to ABSOLUTE 100
		/// when the entity has no BulletMove component.
		/// </summary>
		public void Fire( Entity entity, DirType dirType, Number direction )
		{
			// The as cast yields null when the component is absent or is not a BulletMove, which
			// selects the fallback branch.
			BulletMove move = entity.GetComponent( CmpType.BULLET_MOVE ) as BulletMove;
			if( move != null )
			{
				this.Fire( entity, dirType, direction, move.SpeedType, new Number( move.Speed, move.Speed ) );
			}
			else
			{
				this.Fire( entity, dirType, direction, SpeedType.ABSOLUTE, new Number( 100.0f, 100.0f ) );
			}
		}

		/// <summary>
		/// Direction falls back to the entity's BulletMove direction and type, or to AIM with 0
		/// when there is none.
		/// </summary>
		public void Fire( Entity entity, SpeedType speedType, Number speed )
		{
			BulletMove move = entity.GetComponent( CmpType.BULLET_MOVE ) as BulletMove;
			if( move != null )
			{
				this.Fire( entity, move.DirType, new Number( move.Direction, move.Direction ), speedType, speed );
			}
			else
			{
				this.Fire( entity, DirType.AIM, new Number( 0.0f, 0.0f ), speedType, speed );
			}
		}

		/// <summary>
		/// Same fallbacks as the two overloads above, but both direction and speed come from
		/// BulletMove or from AIM 0 and ABSOLUTE 100.
		/// </summary>
		public void Fire( Entity entity )
		{
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			BulletMove move = entity.GetComponent( CmpType.BULLET_MOVE ) as BulletMove;
			if( move != null )
			{
				fire.Init( entity, move.DirType, new Number( move.Direction, move.Direction ), move.SpeedType, new Number( move.Speed, move.Speed ) );
			}
			else
			{
				fire.Init( entity, DirType.AIM, new Number( 0.0f, 0.0f ), SpeedType.ABSOLUTE, new Number( 100.0f, 100.0f ) );
			}
			_actionStack.Add( fire );
		}

		/// <summary>
		/// Bullet overloads fill any omitted direction, speed or model name from the given bullet;
		/// the direction-only ones pass SpeedType.ABSOLUTE with the bullet's Speed rather than its
		/// own SpeedType.
		/// </summary>
		public void Fire( Bullet bullet, DirType dirType, Number direction, SpeedType speedType, Number speed )
		{
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, dirType, direction, speedType, speed, bullet.ModelName );
			_actionStack.Add( fire );
		}

		public void Fire( Bullet bullet, DirType dirType, Number direction, SpeedType speedType, Number speed, string modelName )
		{
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, dirType, direction, speedType, speed, modelName );
			_actionStack.Add( fire );
		}

		public void Fire( Bullet bullet, DirType dirType, Number direction )
		{
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, dirType, direction, SpeedType.ABSOLUTE, bullet.Speed, bullet.ModelName );
			_actionStack.Add( fire );
		}
		
		public void Fire( Bullet bullet, DirType dirType, Number direction, string modelName )
		{
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, dirType, direction, SpeedType.ABSOLUTE, bullet.Speed, modelName );
			_actionStack.Add( fire );
		}

		public void Fire( Bullet bullet, SpeedType speedType, Number speed )
		{
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, bullet.DirType, bullet.Direction, speedType, speed, bullet.ModelName );
			_actionStack.Add( fire );
		}

		public void Fire( Bullet bullet, SpeedType speedType, Number speed, string modelName )
		{
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, bullet.DirType, bullet.Direction, speedType, speed, modelName );
			_actionStack.Add( fire );
		}

		public void Fire( Bullet bullet )
		{
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, bullet.DirType, bullet.Direction, bullet.SpeedType, bullet.Speed, bullet.ModelName );
			_actionStack.Add( fire );
		}

		public void Fire( Bullet bullet, string modelName )
		{
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, bullet.DirType, bullet.Direction, bullet.SpeedType, bullet.Speed, modelName );
			_actionStack.Add( fire );
		}

		/// <summary>
		/// Overloads without a template bullet forward to the colour overloads with _defaultColor,
		/// so they fire CornflowerBlue bullets.
		/// </summary>
		public void Fire( DirType dirType, Number direction, SpeedType speedType, Number speed )
		{
			this.Fire( dirType, direction, speedType, speed, _defaultColor );
		}

		public void Fire( DirType dirType, Number direction, SpeedType speedType, Number speed, string modelName )
		{
			this.Fire( dirType, direction, speedType, speed, modelName, _defaultColor );
		}

		public void Fire( DirType dirType, Number direction )
		{
			this.Fire( dirType, direction, _defaultColor );
		}

		public void Fire( DirType dirType, Number direction, string modelName )
		{
			this.Fire( dirType, direction, modelName, _defaultColor );
		}

		public void Fire( SpeedType speedType, Number speed )
		{
			this.Fire( speedType, speed, _defaultColor );
		}

		public void Fire( SpeedType speedType, Number speed, string modelName )
		{
			this.Fire( speedType, speed, modelName, _defaultColor );
		}

		/// <summary>
		/// A pooled Bullet.Default (AIM 0, ABSOLUTE 100, model yellowBullet) serves as the
		/// template; it is coloured, used to initialise the Fire, then returned to the pool at
		/// once.
		/// </summary>
		public void Fire( DirType dirType, Number direction, SpeedType speedType, Number speed, Color color )
		{
			Bullet bullet = Bullet.Default();
			bullet.Color = color;
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, dirType, direction, speedType, speed, bullet.ModelName );
			_actionStack.Add( fire );
			bullet.Recycle();
		}

		public void Fire( DirType dirType, Number direction, SpeedType speedType, Number speed, string modelName, Color color )
		{
			Bullet bullet = Bullet.Default();
			bullet.Color = color;
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, dirType, direction, speedType, speed, modelName );
			_actionStack.Add( fire );
			bullet.Recycle();
		}

		public void Fire( DirType dirType, Number direction, Color color )
		{
			Bullet bullet = Bullet.Default();
			bullet.Color = color;
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, dirType, direction, bullet.SpeedType, bullet.Speed, bullet.ModelName );
			_actionStack.Add( fire );
			bullet.Recycle();
		}
		
		public void Fire( DirType dirType, Number direction, string modelName, Color color )
		{
			Bullet bullet = Bullet.Default();
			bullet.Color = color;
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, dirType, direction, bullet.SpeedType, bullet.Speed, modelName );
			_actionStack.Add( fire );
			bullet.Recycle();
		}

		public void Fire( SpeedType speedType, Number speed, Color color )
		{
			Bullet bullet = Bullet.Default();
			bullet.Color = color;
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, bullet.DirType, bullet.Direction, speedType, speed, bullet.ModelName );
			_actionStack.Add( fire );
			bullet.Recycle();
		}

		public void Fire( SpeedType speedType, Number speed, string modelName, Color color )
		{
			Bullet bullet = Bullet.Default();
			bullet.Color = color;
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, bullet.DirType, bullet.Direction, speedType, speed, modelName );
			_actionStack.Add( fire );
			bullet.Recycle();
		}

		/// <summary>
		/// Unlike the overloads above, no colour is set here, so the template keeps the White that
		/// new and recycled bullets start with.
		/// </summary>
		public void Fire()
		{
			Bullet bullet = Bullet.Default();
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, bullet.DirType, bullet.Direction, bullet.SpeedType, bullet.Speed, bullet.ModelName );
			_actionStack.Add( fire );
			bullet.Recycle();
		}

		public void Fire( string modelName )
		{
			Bullet bullet = Bullet.Default();
			Fire fire = GameHandle.Game.GameState.Fire.Get();
			fire.Init( bullet, bullet.DirType, bullet.Direction, bullet.SpeedType, bullet.Speed, modelName );
			_actionStack.Add( fire );
			bullet.Recycle();
		}



		#endregion

		// This action changes the speed that an entity moves
		public void ChangeSpeed( SpeedType speedType, Number speed, Number frames )
		{
			ChangeSpeed changeSpeed = GameHandle.Game.GameState.ChangeSpeed.Get();
			changeSpeed.Init( speedType, speed, frames );
			_actionStack.Add( changeSpeed );
		}

		// This action changes the direction that an entity is moving
		public void ChangeDirection( DirType dirType, Number direction, Number frames, bool resetDirection )
		{
			ChangeDirection changeDir = GameHandle.Game.GameState.ChangeDir.Get();
			// Passes -1 as the target number, the value Bullet uses for an unset TargetNumber,
			// while ChangeDirAt passes the caller's number with DirType.ABSOLUTE.
			changeDir.Init( dirType, direction, frames, -1, resetDirection );
			_actionStack.Add( changeDir );
		}

		public void ChangeDirection( DirType dirType, Number direction, Number frames )
		{
			this.ChangeDirection( dirType, direction, frames, false );
		}

		public void ChangeDirAt( int targetNumber, Number direction, Number frames )
		{
			ChangeDirAt( targetNumber, direction, frames, false );
		}

		public void ChangeDirAt( int targetNumber, Number direction, Number frames, bool resetDirection )
		{
			ChangeDirection changeDir = GameHandle.Game.GameState.ChangeDir.Get();
			changeDir.Init( DirType.ABSOLUTE, direction, frames, targetNumber, resetDirection );
			_actionStack.Add( changeDir );
		}
		
		// This action causes an entitiy to accelerate
		public void Accel( Number horAccel, Number verAccel )
		{
			Accel accel = GameHandle.Game.GameState.Accel.Get();
			// Both frame counts are 0 here; AccelH and AccelV instead zero the other axis's
			// acceleration and frames.
			accel.Init( horAccel, new Number(0.0f), verAccel, new Number(0.0f) );
			_actionStack.Add( accel );
		}

		public void Accel( Number hAccel, Number hAccelFrames, Number vAccel, Number vAccelFrames)
		{
			Accel accel = GameHandle.Game.GameState.Accel.Get();
			accel.Init( hAccel, hAccelFrames, vAccel, vAccelFrames );
			_actionStack.Add( accel );
		}

		public void AccelH( Number hAccel, Number hAccelFrames )
		{
			Accel accel = GameHandle.Game.GameState.Accel.Get();
			accel.Init( hAccel, hAccelFrames, new Number(0.0f), new Number(0.0f) );
			_actionStack.Add( accel );
		}

		public void AccelV( Number vAccel, Number vAccelFrames )
		{
			Accel accel = GameHandle.Game.GameState.Accel.Get();
			accel.Init( new Number(0.0f), new Number(0.0f), vAccel, vAccelFrames );
			_actionStack.Add( accel );
		}

		// This action causes an entity to play one of their Animations
		public void Animation( string animationClipName, int loopCount )
		{
			Animation animation = GameHandle.Game.GameState.Animation.Get();
			animation.Init( animationClipName, loopCount );
			_actionStack.Add( animation );
		}

		// This action causes an entity to emit text to display on the screen
		public void Text( string theText, Vector2 pos, Color color, float size, float displayTime )
		{
			Text text = GameHandle.Game.GameState.Text.Get();
			text.Init( new TextString( theText, pos, color, size, displayTime ) );
			_actionStack.Add( text );
		}

		public void Vanish()
		{
			// Vanish needs no setup, so the pooled component is added without an Init call.
			_actionStack.Add( GameHandle.Game.GameState.Vanish.Get() );
		}

		public void Visible( bool isVisible )
		{
			Visible visible = GameHandle.Game.GameState.Visible.Get();
			visible.Init( isVisible );
			_actionStack.Add( visible );
		}

		public void Wait( Number frames )
		{
			Wait wait = GameHandle.Game.GameState.Wait.Get();
			wait.Init( frames );
			_actionStack.Add( wait );
		}

		public void Wait( float frames )
		{
			// Wraps the frame count in a Number, like the other float and double convenience
			// overloads.
			this.Wait( new Number( frames ) );
		}

		public void BossHealth( Number health )
		{
			BossHealth bossHealth = GameHandle.Game.GameState.BossHealth.Get();
			bossHealth.Init( health );
			_actionStack.Add( bossHealth );
		}

		public void MoveTo( Number x, Number y, Number easeInOut, Number frames )
		{
			MoveTo moveTo = GameHandle.Game.GameState.MoveTo.Get();
			moveTo.Init( x, y, easeInOut, frames );
			_actionStack.Add( moveTo );
		}
		public void MoveTo( float x, float y, float easeInOut, float frames )
		{
			this.MoveTo( new Number(x), new Number(y), new Number(easeInOut), new Number(frames) );
		}
		
		/// <summary>
		/// Doubles are narrowed to float, so callers can write literals such as MoveTo( 0.5, 0.5,
		/// 0, 0 ) as BossLives does.
		/// </summary>
		public void MoveTo( double x, double y, double easeInOut, double frames )
		{
			this.MoveTo( (float ) x, (float ) y, (float) easeInOut, (float ) frames );
		}

		/// <summary>
		/// Second form of MoveTo, giving a direction vector and a distance instead of target x and
		/// y.
		/// </summary>
		public void MoveTo( Vector3 direction, Number distance, Number easeInOut, Number frames )
		{
			MoveTo moveTo = GameHandle.Game.GameState.MoveTo.Get();
			moveTo.Init( direction, distance, easeInOut, frames );
			_actionStack.Add( moveTo );
		}

		public void Cinematic( Entity target )
		{
			Cinematic cinematic = GameHandle.Game.GameState.Cinematic.Get();
			cinematic.Init( target );
			_actionStack.Add( cinematic );
		}

		public void BossInvul( Number frames )
		{
			BossInvul bossInvul = GameHandle.Game.GameState.BossInvul.Get();
			bossInvul.Init( frames );
			_actionStack.Add( bossInvul );
		}
		/// <summary>
		/// BossLives calls this with 140 frames while the boss returns to the centre between sets.
		/// </summary>
		public void BossInvul( float frames )
		{
			this.BossInvul( new Number( frames ) );
		}

		public void Sound( string soundName )
		{
			Sound sound = GameHandle.Game.GameState.Sound.Get();
			sound.Init( soundName );
			_actionStack.Add( sound );
		}

		/// <summary>
		/// Only owner is read; it must carry a SCRIPTER component for the cast and the calls below
		/// to work.
		/// </summary>
		public void Run( Entity owner, int DONOTUSE )
		{
			Scripter scripter = (Scripter) owner.GetComponent( CmpType.SCRIPTER );

			while( _actionStack.Count > 0 )
			{
				// Pop out last added action and add it to the scripter
				IActionComponent action = _actionStack[ _actionStack.Count - 1 ];
				_actionStack.RemoveAt( _actionStack.Count - 1 );
				// Taking from the end hands components over in reverse of the order added; for
				// example, Wait then Fire reach the Scripter as Fire, then Wait.
				scripter.AddIActionComponent( action, _stackIndex );
			}

			// The stack is empty by now, so this only returns the Action to the pool; the
			// handed-over components are not recycled here.
			Recycle();
		}

		/// <summary>
		/// Recycles every component still in the stack, then returns this Action to the pool;
		/// callers must stop using it, since Default may hand it out again.
		/// </summary>
		public void Recycle()
		{
			foreach( IActionComponent act in _actionStack )
			{
				act.Recycle();
			}
			_actionStack.Clear();
			GameHandle.Game.GameState.Action.Return( this );
		}

		public object Clone()
		{
			// Default resets _stackIndex to 0, so it is copied right after; each component is
			// cloned rather than shared with the original.
			Action action = Action.Default();
			action._stackIndex = this._stackIndex;
			foreach( IActionComponent act in this._actionStack )
			{
				action._actionStack.Add( act.Clone() as IActionComponent );
			}
			return action;
		}
	}
}
