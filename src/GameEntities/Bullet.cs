/*
 * Pooled template for one bullet: its starting direction and speed with their types, model name,
 * flags, colour and a list of Actions it carries. Default and Clone take instances from
 * GameState.Bullet, Init sets motion and model, and Recycle resets the flags, recycles the Actions
 * and returns the instance to the pool.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;

namespace Aether.GameEntities
{
	public class Bullet : ICloneable, IRecycleable
	{

		// Direction and speed types of the bullet. 
		// These are initial values and a bullet may change it's type later with actions
		DirType _dirType;
		Number _direction;
		SpeedType _speedType;
		Number _speed;
		bool _isCollideable = true;
		float _safeCreate = 0.0f;

		// Actions to perform
		List<Action> _actionList = new List<Action>( 5 );
		/// <summary>
		/// -1 is the unset value that Recycle restores and that ChangeDirection passes.
		/// </summary>
		int _targetNumber = -1;

		string _modelName;
		bool _deleteable = true;

		public Color Color = Color.White;

		public Bullet()
		{
		}

		/// <summary>
		/// Defaults are AIM at 0, ABSOLUTE speed 100 and model yellowBullet.
		/// </summary>
		public static Bullet Default()
		{
			Bullet bullet = GameHandle.Game.GameState.Bullet.Get();
			bullet.Init( DirType.AIM, new Number( 0.0f ), SpeedType.ABSOLUTE, new Number( 100.0f ), "yellowBullet" );
			return bullet;
		}

		/// <summary>
		/// Only motion and model are set; flags, colour and Actions keep whatever the instance
		/// already had, which Recycle resets.
		/// </summary>
		public void Init( DirType dirType, Number direction, SpeedType speedType, Number speed, string modelName )
		{
			_dirType = dirType;
			_direction = direction;
			_speedType = speedType;
			_speed = speed;
			_modelName = modelName;
		}

		public DirType DirType
		{
			get { return _dirType; }
			set { _dirType = value; }
		}

		public Number Direction
		{
			get { return _direction; }
			set { _direction = value; }
		}

		public float SafeCreate
		{
			get { return _safeCreate; }
			set { _safeCreate = value; }
		}

		public SpeedType SpeedType
		{
			get { return _speedType; }
			set { _speedType = value; }
		}

		public Number Speed
		{
			get { return _speed; }
			set { _speed = value; }
		}

		public bool Collideable
		{
			get { return _isCollideable; }
			set { _isCollideable = value; }
		}

		public string ModelName
		{
			get { return _modelName; }
			set { _modelName = value; }
		}

		public int TargetNumber
		{
			get { return _targetNumber; }
			set { _targetNumber = value; }
		}

		public bool Deleteable
		{
			get { return _deleteable; }
			set { _deleteable = value; }
		}

		public Action Action
		{
			// Write-only: each assignment appends a clone, so setting it twice gives the bullet
			// two Actions.
			set { _actionList.Add( value.Clone() as Action ); }
		}

		public void AddAction( Action action )
		{
			_actionList.Add( action.Clone() as Action );
		}

		public List<Action> ActionList
		{
			get { return _actionList; }
		}

		/// <summary>
		/// Direction, speed and model are not reset here, since Default and Clone call Init right
		/// after taking an instance from the pool.
		/// </summary>
		public void Recycle()
		{
			_isCollideable = true;
			_safeCreate = 0.0f;
			_targetNumber = -1;
			_deleteable = true;
			Color = Color.White;

			foreach( Action ac in _actionList )
			{
				ac.Recycle();
			}
			_actionList.Clear();

			GameHandle.Game.GameState.Bullet.Return( this );
		}

		public object Clone()
		{
			Bullet bullet = GameHandle.Game.GameState.Bullet.Get();
			bullet.Init( _dirType, _direction, _speedType, _speed, _modelName );
			bullet.TargetNumber = _targetNumber;
			bullet.Collideable = _isCollideable;
			bullet.SafeCreate = _safeCreate;
			bullet.Deleteable = _deleteable;
			bullet.Color = Color;

			// AddAction clones each Action, so the copy has its own Actions and recycling one
			// bullet leaves the other's Actions in place.
			foreach( Action ac in _actionList )
			{
				bullet.AddAction( ac );
			}

			return bullet;
		}
	}
}
