/*
 * Runs the individual steps of entity scripts: firing bullets or entities, steering and
 * accelerating bullets, moving or healing the boss, waiting, and playing sounds, text and
 * animations. Most parameters are Number ranges, and at run time each is turned into one value by
 * lerping between Value1 and Value2 with a random fraction. Each class is pooled on
 * GameHandle.Game.GameState. Clone takes an instance from its pool and Inits it with the
 * template's parameters, and Run applies the effect to the owner entity's components. Most Run
 * methods then hand the instance back through Recycle, so a run instance must not be reused. Fire
 * keeps the last shot's angle and speed on the owner's Scripter, and Repeat re-queues itself on
 * that Scripter until its count runs out.
 */
using System;
using Aether.Components;
using Aether.Renderables;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aether.GameEntities
{
	/// <summary>
	/// Spawns one projectile per Run. It either builds a bullet from a Bullet definition or
	/// activates a copy of a template Entity, then gives it speed and direction through
	/// SetBulletMove.
	/// </summary>
	public class Fire : IActionComponent, ICloneable, IRecycleable
	{
		#region Fields
		/// <summary>
		/// Decides the firing mode: when non-null Run builds a bullet from this definition,
		/// otherwise it fires a clone of _entity.
		/// </summary>
		private Bullet _bullet;
		private Entity _entity;
		private DirType _dirType;
		/// <summary>
		/// Angle range in the same units as the Scripter's PrevBulletAngle; how it is applied
		/// depends on _dirType.
		/// </summary>
		private Number _direction;
		private SpeedType _speedType;
		/// <summary>
		/// Speed range, applied according to _speedType.
		/// </summary>
		private Number _speed;
		private string _modelName;
		
		public Bullet Bullet
		{
			get { return _bullet; }
			set { _bullet = value; }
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
		public string ModelName
		{
			get { return _modelName; }
			set { _modelName = value; }
		}

		#endregion
		
		#region Constructors
		
		public Fire()
		{
		}
		
		/// <summary>
		/// Entity mode: clearing _bullet is what makes Run take FireEntity for a pooled instance
		/// that was last used in bullet mode.
		/// </summary>
		public void Init(Entity entity, DirType dirType, Number direction, SpeedType speedType, Number speed)
		{
			_bullet = null;
			
			_entity = entity;
			_dirType = dirType;
			_direction = direction;
			_speedType = speedType;
			_speed = speed;
		}
		
		public void Init(Bullet bullet, DirType dirType, Number direction, SpeedType speedType, Number speed, string modelName)
		{
			_entity = null;
			
			// Stores a private clone, so this Fire owns the copy it later passes to Recycle, and
			// the caller's definition is left untouched.
			_bullet = bullet.Clone() as Bullet;
			_dirType = dirType;
			_direction = direction;
			_speedType = speedType;
			_speed = speed;
			_modelName = modelName;
		}
		
		#endregion
		
		/// <summary>
		/// Resolves speed first and then angle, and stores both on the owner's Scripter. SEQUENCE
		/// therefore builds on the previous shot: with PrevBulletAngle 30 and a direction range of
		/// 10..10, shots go out at 40, then 50, then 60.
		/// </summary>
		private void SetBulletMove(BulletMove bulletEntityBM, Entity owner)
		{
			Scripter scripter = owner.GetComponent(CmpType.SCRIPTER) as Scripter;
			// One fraction is drawn up front and used for the angle, while each speed case draws
			// its own. Reordering these draws changes the values the owner's Rand gives to each.
			float rand = (float)scripter.Rand.NextDouble();
			
			switch(_speedType)
			{
				case SpeedType.ABSOLUTE:
					scripter.PrevBulletSpeed = MathHelper.Lerp(_speed.Value1, _speed.Value2, (float)scripter.Rand.NextDouble());
					break;
				case SpeedType.SEQUENCE:
					scripter.PrevBulletSpeed += MathHelper.Lerp(_speed.Value1, _speed.Value2, (float)scripter.Rand.NextDouble());
					break;
				case SpeedType.RELATIVE:
					// RELATIVE bases the value on the firing entity's own BulletMove, so the owner
					// must have one.
					BulletMove diBM = owner.GetComponent(CmpType.BULLET_MOVE) as BulletMove;
					scripter.PrevBulletSpeed = diBM.Speed + MathHelper.Lerp(_speed.Value1, _speed.Value2, (float)scripter.Rand.NextDouble());
					break;
			}
			
			switch(_dirType)
			{
				case DirType.AIM:
					// AIM adds the range as an offset to the angle from the owner toward the
					// player. A range of -15..15 spreads shots evenly around the aimed line.
					float angle = Util.GetDirectionToPlayer(owner.Position);
					scripter.PrevBulletAngle = angle + MathHelper.Lerp(_direction.Value1, _direction.Value2, rand);
					break;
				case DirType.ABSOLUTE:
					scripter.PrevBulletAngle = MathHelper.Lerp(_direction.Value1, _direction.Value2, rand);
					break;
				case DirType.SEQUENCE:
					scripter.PrevBulletAngle += MathHelper.Lerp(_direction.Value1, _direction.Value2, rand);
					break;
				case DirType.RELATIVE:
					BulletMove diBM = owner.GetComponent(CmpType.BULLET_MOVE) as BulletMove;
					scripter.PrevBulletAngle = diBM.Direction + MathHelper.Lerp(_direction.Value1, _direction.Value2, rand);
					break;
			}
			
			// The modes are passed along with the resolved values. Update runs once right away, so
			// the new motion takes effect in the same call that fires the bullet.
			bulletEntityBM.InitBulletMove(_dirType, scripter.PrevBulletAngle, _speedType, scripter.PrevBulletSpeed);
			bulletEntityBM.Update();
		}
		
		/// <summary>
		/// Builds a bullet at the owner's position and applies the definition's flags, tint and
		/// scripted actions. Movement is set last.
		/// </summary>
		private void FireBullet(Entity owner, int stackIndex)
		{
			Entity bulletEntity = Util.CreateBullet(owner.Position, _modelName);
			
			// SafeCreate scales the bullet's collision radius into a no-spawn zone around the
			// player. With SafeCreate 3 and radius 0.5 the zone is 1.5, so a player closer than
			// that to the owner gets no bullet.
			if(_bullet.SafeCreate > 0)
			{
				Vector3 target = Util.GetPlayerPos();
				Vector3 source = owner.Position;
				Vector3 bulletToTarget = target - source;
	            float radius = _bullet.SafeCreate * bulletEntity.Physics.CollisionSphere.Radius;
	            // Comparing squared distance with 1.5 * 1.5 = 2.25 avoids a square root.
	            float sqrDist = Vector3.Dot(bulletToTarget, bulletToTarget);
	            if(sqrDist < (radius * radius))
	            {  
	            	// The bullet already created is recycled and nothing further is applied to it.
	            	bulletEntity.Recycle(); 
	            	return; 
	            }					
			}
			
			if(!_bullet.Deleteable)
			{
				bulletEntity.DoNotRecycle = true;			
			}

			// Negative TargetNumber means the bullet is not tagged as a target.
			if(_bullet.TargetNumber >= 0)
			{
				IsTarget isTarget = bulletEntity.AddComponent<IsTarget>(CmpType.IS_TARGET);
				isTarget.SetTargetNumber(_bullet.TargetNumber);
			}
			
			// Only the non-collideable case is written to the physics component; otherwise the
			// created bullet's setting stays as it is.
			if(!_bullet.Collideable)
			{
				Aether.Components.Physics phys = bulletEntity.GetComponent(CmpType.PHYSICS) as Aether.Components.Physics;
				phys.IsCollideable = _bullet.Collideable;
			}
			
			// White counts as no tint. Any other color is written to every material of the
			// bullet's renderable.
			if(_bullet.Color != Color.White)
			{
				Renderable rend = bulletEntity.GetComponent(CmpType.RENDERABLE) as Renderable;
				foreach(System.Collections.Generic.KeyValuePair<CustomModel.ModelPart, Material> mat in rend._materialList)
				{
					mat.Value.Color = _bullet.Color;
				}
			}
			
			Scripter bulletScripter = bulletEntity.GetComponent(CmpType.SCRIPTER) as Scripter;
			// Each scripted action is cloned before it is queued at stack index 0. The
			// definition's own list is never run, so the next Fire can clone it again.
			foreach(Action act in _bullet.ActionList)
			{
				bulletScripter.AddIActionComponent(act.Clone() as IActionComponent, 0);	
			}
			
			BulletMove bulletEntityBM = bulletEntity.GetComponent(CmpType.BULLET_MOVE) as BulletMove;
			SetBulletMove(bulletEntityBM, owner);
		}
		
		/// <summary>
		/// Entity mode: a clone of the template is activated. Only clones with a BulletMove are
		/// moved to the owner's position and given speed and direction; others keep the clone's
		/// position.
		/// </summary>
		private void FireEntity(Entity owner, int stackIndex)
		{
			Entity entity = _entity.Clone() as Entity;
			entity.IsActive = true;
			
			if(entity.GetComponent(CmpType.BULLET_MOVE) != null)
			{
				BulletMove bulletEntityBM = entity.GetComponent(CmpType.BULLET_MOVE) as BulletMove;
				entity.Position = owner.Position;
				
				SetBulletMove(bulletEntityBM, owner);
			}
		}
		
		/// <summary>
		/// After firing, Recycle returns this instance and its owned bullet copy to their pools.
		/// The caller must treat this Fire as spent.
		/// </summary>
		public void Run(Entity owner, int stackIndex)
		{
			if(Bullet != null)
			{
				FireBullet(owner, stackIndex);
			}
			else
			{
				FireEntity(owner, stackIndex);
			}
			
			Recycle();
		}
		
		public void Recycle()
		{
			if(_bullet != null)
			{
				_bullet.Recycle();
			}
			
			GameHandle.Game.GameState.Fire.Return(this);
		}
		
		public object Clone()
		{
			// In bullet mode Init clones _bullet again, so every Fire from the pool owns a
			// separate Bullet.
			Fire retFire = GameHandle.Game.GameState.Fire.Get();
			
			if(_bullet != null)
			{
				retFire.Init(_bullet, _dirType, _direction, _speedType, _speed, _modelName);
			}
			else
			{
				retFire.Init(_entity, _dirType, _direction, _speedType, _speed);
			}
			
			return retFire;
		}
	}
	
	/// <summary>
	/// Gives the boss a random invulnerability time, whichever entity runs the script.
	/// </summary>
	public class BossInvul : IActionComponent, ICloneable, IRecycleable
	{
		#region Fields
		private Number _frames;
		public Number Frames
		{
			get { return _frames; }
			set { _frames = value; }
		}
		#endregion
		
		#region Constructors
		public BossInvul()
		{
		}
		
		public void Init(Number frames)
		{
			_frames = frames;
		}
		#endregion
		
		public void Run(Entity owner, int stackIndex)
		{
			Entity boss = GameHandle.Game.GameState.Boss;
			HealthComponent hc = boss.GetComponent(CmpType.HEALTH_COMPONENT) as HealthComponent;
			// Uses the game-wide Random rather than the owner's Scripter.Rand. A range of 30..60
			// with a draw of 0.5 gives 45.
			float rand = (float)GameHandle.Game.Random.NextDouble();
			hc.InvulTime = MathHelper.Lerp(_frames.Value1, _frames.Value2, rand);
			
			Recycle();
		}
		
		public void Recycle()
		{
			GameHandle.Game.GameState.BossInvul.Return(this);
		}
		
		public object Clone()
		{
			BossInvul retBossInvul = GameHandle.Game.GameState.BossInvul.Get();
			retBossInvul.Init(_frames);
			return retBossInvul;
		}
	}
	
	/// <summary>
	/// Hands a new speed and a duration, both drawn from ranges, to the owner's BulletMove.
	/// </summary>
	public class ChangeSpeed : IActionComponent, ICloneable, IRecycleable
	{
		#region Fields
		private SpeedType _speedType;
		public SpeedType SpeedType
		{
			get { return _speedType; }
			set { _speedType = value; }
		}
		private Number _speed;
		public Number Speed
		{
			get { return _speed; }
			set { _speed = value; }
		}
		private Number _frames;
		public Number Frames
		{
			get { return _frames; }
			set { _frames = value; }
		}
		#endregion
		
		#region Constructors
		public void Init(SpeedType speedType, Number speed, Number frames)
		{
			_speedType = speedType;
			_speed = speed;
			_frames = frames;
		}
		#endregion
		
		public void Run(Entity owner, int stackIndex)
		{
			BulletMove bulletMove = owner.GetComponent(CmpType.BULLET_MOVE) as BulletMove;
			Scripter scripter = owner.GetComponent(CmpType.SCRIPTER) as Scripter;
			
			// Speed is drawn before frames, each with its own fraction from the owner's Rand. The
			// owner needs both a BulletMove and a Scripter.
			bulletMove.ChangeSpeed(_speedType, MathHelper.Lerp(_speed.Value1, _speed.Value2, (float)scripter.Rand.NextDouble()),
			                       MathHelper.Lerp(_frames.Value1, _frames.Value2, (float)scripter.Rand.NextDouble()));
			Recycle();
		}
		
		public void Recycle()
		{
			GameHandle.Game.GameState.ChangeSpeed.Return(this);
		}
		
		public object Clone()
		{
			ChangeSpeed retChangeSpeed = GameHandle.Game.GameState.ChangeSpeed.Get();
			retChangeSpeed.Init(_speedType, _speed, _frames);
			return retChangeSpeed;
		}
	}
	
	/// <summary>
	/// Redirects a bullet over a number of frames. A non-negative target number steers it toward
	/// that target entity; otherwise _dirType decides.
	/// </summary>
	public class ChangeDirection : IActionComponent, ICloneable, IRecycleable
	{
		#region Fields
		private DirType _dirType;
		public DirType DirType
		{
			get { return _dirType; }
			set { _dirType = value; }
		}
		private Number _direction;
		public Number Direction
		{
			get { return _direction; }
			set { _direction = value; }
		}
		private Number _frames;
		public Number Frames
		{
			get { return _frames; }
			set { _frames = value; }
		}
		/// <summary>
		/// Negative means no target, and Run falls back to ChangeDir.
		/// </summary>
		private int _targetedNumber;
		/// <summary>
		/// When set, the current direction is wrapped into 0..360 before the new one is computed.
		/// </summary>
		private bool _resetDirection;
		#endregion
		
		#region Constructors
		public ChangeDirection()
		{
		}
		
		public void Init(DirType dirType, Number direction, Number frames, int targetNumber, bool resetDirection)
		{
			_dirType = dirType;
			_direction = direction;
			_frames = frames;
			_resetDirection = resetDirection;
			_targetedNumber = targetNumber;
		}
		#endregion
		
		/// <summary>
		/// Always aims at the numbered target, whatever _dirType is. _dirType is only passed on to
		/// BulletMove.ChangeDirection.
		/// </summary>
		private void ChangeDirAt(Entity owner, int stackIndex)
		{
			BulletMove bulletMove = owner.GetComponent(CmpType.BULLET_MOVE) as BulletMove;
			Scripter scripter = owner.GetComponent(CmpType.SCRIPTER) as Scripter;
			
			if(_resetDirection)
			{
				float radialDirection = bulletMove.Direction;
				// Wraps by whole turns: 725 becomes 5 and -30 becomes 330. The wrapped value is
				// stored back on the BulletMove before the change starts.
				while(radialDirection >= 360)
				{
					radialDirection -= 360;
				}
				while(radialDirection < 0)
				{
					radialDirection += 360;
				}
				bulletMove.Direction = radialDirection;
			}	
			
			float rand1 = (float)scripter.Rand.NextDouble();
			
			float dir = 0;
			
			// Aims from the owner's position toward the entity that GameState returns for the
			// target number, then adds the random offset from _direction.
			Entity target = GameHandle.Game.GameState.GetEntityTarget(_targetedNumber);
			float angle = Util.GetDirectionToEntity(target, owner.Position);
			dir = angle + MathHelper.Lerp(_direction.Value1, _direction.Value2, rand1);
						
			bulletMove.ChangeDirection(_dirType, dir, MathHelper.Lerp(_frames.Value1, _frames.Value2, (float)scripter.Rand.NextDouble()));
		}
		
		/// <summary>
		/// Works out the new direction from _dirType; the wrapping step gives RELATIVE its wrapped
		/// base.
		/// </summary>
		private void ChangeDir(Entity owner, int stackIndex)
		{
			BulletMove bulletMove = owner.GetComponent(CmpType.BULLET_MOVE) as BulletMove;
			Scripter scripter = owner.GetComponent(CmpType.SCRIPTER) as Scripter;
			
			if(_resetDirection)
			{
				float radialDirection = bulletMove.Direction;
				while(radialDirection >= 360)
				{
					radialDirection -= 360;
				}
				while(radialDirection < 0)
				{
					radialDirection += 360;
				}
				bulletMove.Direction = radialDirection;
			}	
			
			float rand1 = (float)scripter.Rand.NextDouble();
			
			float dir = 0;
			
			switch(_dirType)
			{
				case DirType.AIM:
					float angle = Util.GetDirectionToPlayer(owner.Position);
					dir = angle + MathHelper.Lerp(_direction.Value1, _direction.Value2, rand1);
					break;
				// Unlike Fire, SEQUENCE here does not add to a previous value; it takes the range
				// as an absolute angle, exactly like ABSOLUTE.
				case DirType.SEQUENCE:
				case DirType.ABSOLUTE:
					dir = MathHelper.Lerp(_direction.Value1, _direction.Value2, rand1);
					break;
				case DirType.RELATIVE:
					// RELATIVE adds the offset to the bullet's current direction. A direction of
					// 350 (after wrapping) plus 20 gives 370.
					dir = bulletMove.Direction + MathHelper.Lerp(_direction.Value1, _direction.Value2, rand1);
					break;
			}
			
			bulletMove.ChangeDirection(_dirType, dir, MathHelper.Lerp(_frames.Value1, _frames.Value2, (float)scripter.Rand.NextDouble()));
		}
		
		public void Run(Entity owner, int stackIndex)
		{
			if(_targetedNumber >= 0)
			{
				ChangeDirAt(owner, stackIndex);
			}
			else
			{
				ChangeDir(owner, stackIndex);
			}
			Recycle();
		}
		
		public void Recycle()
		{
			GameHandle.Game.GameState.ChangeDir.Return(this);
		}
		
		
		public object Clone()
		{
			ChangeDirection retChangeDir= GameHandle.Game.GameState.ChangeDir.Get();
			
            retChangeDir.Init(_dirType, _direction, _frames,
            					_targetedNumber, _resetDirection);
			
			return retChangeDir;
		}
	}
	
	/// <summary>
	/// Starts horizontal and vertical acceleration on the owner's BulletMove, each with its own
	/// duration.
	/// </summary>
	public class Accel : IActionComponent, ICloneable, IRecycleable
	{
		#region Fields
		public Number _hAccel;
		public Number _vAccel;
		public Number _hAccelFrames;
		public Number _vAccelFrames;
		
		public Number HorizontalAccel
		{
			get { return _hAccel; }
			set { _hAccel = value; }
		}
		public Number VerticalAccel
		{
			get { return _vAccel; }
			set { _vAccel = value; }
		}
		public Number HAccelFrames
		{
			get { return _hAccelFrames; }
			set { _hAccelFrames = value; }
		}
		public Number VAccelFrames
		{
			get { return _vAccelFrames; }
			set { _vAccelFrames = value; }
		}
		
		#endregion
		
		#region Constructors
		public Accel()
		{
		}
		
		public void Init(Number hAccel, Number hAccelFrames, Number vAccel, Number vAccelFrames)
		{
			_hAccel = hAccel;
			_hAccelFrames = hAccelFrames;
			_vAccel = vAccel;
			_vAccelFrames = vAccelFrames;
		}
		#endregion
		
		public void Run(Entity owner, int stackIndex)
		{
			BulletMove bulletMove = owner.GetComponent(CmpType.BULLET_MOVE) as BulletMove;
			Scripter scripter = owner.GetComponent(CmpType.SCRIPTER) as Scripter;

			// Four separate draws, one per range, so the two axes and their durations vary
			// independently of each other.
			float rand1 = (float)scripter.Rand.NextDouble();
			float rand2 = (float)scripter.Rand.NextDouble();
			float rand3 = (float)scripter.Rand.NextDouble();
			float rand4 = (float)scripter.Rand.NextDouble();

			bulletMove.Accel(MathHelper.Lerp(_hAccel.Value1, _hAccel.Value2, rand1), 
			                 MathHelper.Lerp(_hAccelFrames.Value1, _hAccelFrames.Value2, rand2),
			                 MathHelper.Lerp(_vAccel.Value1, _vAccel.Value2, rand3),
			                 MathHelper.Lerp(_vAccelFrames.Value1, _vAccelFrames.Value2, rand4));
			Recycle();
		}
		
		public void Recycle()
		{
			GameHandle.Game.GameState.Accel.Return(this);
		}
		
		public object Clone()
		{
			Accel retAccel = GameHandle.Game.GameState.Accel.Get();
			retAccel.Init(_hAccel, _hAccelFrames, _vAccel, _vAccelFrames);
			return retAccel;
		}
	}
	
	/// <summary>
	/// Switches the owner's animated model to a named clip with a loop count.
	/// </summary>
	public class Animation : IActionComponent, ICloneable, IRecycleable
	{	
		#region Fields
		public string _clipName;
		public int _loopCount;
		#endregion
		
		#region Constructors
		public Animation()
		{
		}
		
		public void Init(string animationClipName, int loopCount)
		{
			_clipName = animationClipName;
			_loopCount = loopCount;
		}
		#endregion
		
		/// <summary>
		/// The owner's renderable must be an AnimatedModel. Run does not call Recycle itself.
		/// </summary>
		public void Run(Entity owner, int stackIndex)
		{
			Aether.Components.Renderables.AnimatedModel renderableAnim = owner.GetComponent(CmpType.RENDERABLE) as Aether.Components.Renderables.AnimatedModel;
			renderableAnim.SetAnimation(_clipName, _loopCount);
		}
		
		public void Recycle()
		{
			GameHandle.Game.GameState.Animation.Return(this);
		}
		
		public object Clone()
		{
			Animation retAnim = GameHandle.Game.GameState.Animation.Get();
			retAnim.Init(_clipName, _loopCount);
			return retAnim;
		}
	}
	
	/// <summary>
	/// Shows a text through the game's TextManager.
	/// </summary>
	public class Text : IActionComponent, ICloneable, IRecycleable
	{
		#region Fields
		private TextString _text;
		#endregion
		
		#region Constructors
		public Text()
		{
		}
		
		public void Init(TextString text)
		{
			_text = text;
		}
		#endregion
		
		/// <summary>
		/// Run does not call Recycle itself.
		/// </summary>
		public void Run(Entity owner, int stackIndex)
		{
			GameHandle.Game.TextManager.AddText(_text);			
		}
		
		public void Recycle()
		{
			GameHandle.Game.GameState.Text.Return(this);
		}
		
		public object Clone()
		{
			Text retText = GameHandle.Game.GameState.Text.Get();
			retText.Init(_text);
			return retText;
		}
	}
	
	/// <summary>
	/// Pauses one stack of the owner's script for a random number of frames.
	/// </summary>
	public class Wait : IActionComponent, ICloneable, IRecycleable
	{
		#region Fields
		private Number _frames;
		public Number Frames
		{
			get { return _frames; }
			set { _frames = value; }
		}
		#endregion
		#region Constructors
		public Wait()
		{
		}
		
		public void Init(Number frames)
		{
			_frames = frames;
		}
		#endregion
		
		public void Run(Entity owner, int stackIndex)
		{
			Scripter scripter = owner.GetComponent(CmpType.SCRIPTER) as Scripter;
			
			Scripter ownerScripter = owner.GetComponent(CmpType.SCRIPTER) as Scripter;
			
			// The cast truncates: a range of 10..20 with a draw of 0.55 gives 15.5, so the wait is
			// 15 frames. The wait applies to the stack that ran this action.
			ownerScripter.SetWait((int)MathHelper.Lerp(_frames.Value1, _frames.Value2, (float)scripter.Rand.NextDouble()), stackIndex);
			
			Recycle();
		}
		
		public void Recycle()
		{
			GameHandle.Game.GameState.Wait.Return(this);
		}
		
		public object Clone()
		{
			Wait retWait = GameHandle.Game.GameState.Wait.Get();
			retWait.Init(_frames);
			return retWait;
		}
	}
	
	/// <summary>
	/// Plays a sound cue by name through the game's sound bank.
	/// </summary>
	public class Sound : IActionComponent, ICloneable, IRecycleable
	{
		#region Fields
		private string _soundName;
		public string SoundName
		{
			get { return _soundName; }
			set { _soundName = value; }
		}
		#endregion
		
		#region Constructors
		public Sound()
		{
		}
		
		public void Init(string soundName)
		{
			_soundName = soundName;
		}
		#endregion
		
		public void Run(Entity owner, int stackIndex)
		{
			GameHandle.Game.SoundBank.PlayCue(_soundName);
			Recycle();
		}
		
		public void Recycle()
		{
			GameHandle.Game.GameState.Sound.Return(this);
		}
		
		public object Clone()
		{
			Sound retSound = GameHandle.Game.GameState.Sound.Get();
			retSound.Init(_soundName);
			return retSound;
		}
	}
	
	/// <summary>
	/// Shows or hides the owner by switching its renderable's IsActive.
	/// </summary>
	public class Visible : IActionComponent, ICloneable, IRecycleable
	{
		#region Fields
		/// <summary>
		/// The initializer only applies to a newly made instance; pooled instances get their value
		/// from Init.
		/// </summary>
		private bool _isVisible = true;
		#endregion
		
		#region Constructors
		public Visible()
		{
		}
		
		public void Init(bool isVisible)
		{
			_isVisible = isVisible;
		}
		#endregion
		
		public void Run(Entity owner, int stackIndex)
		{
			Renderable renderable = owner.GetComponent(CmpType.RENDERABLE) as Renderable; 
			renderable.IsActive = _isVisible;
			Recycle();
		}
		
		public void Recycle()
		{
			GameHandle.Game.GameState.Visible.Return(this);
		}
		
		public object Clone()
		{
			Visible retVisible = GameHandle.Game.GameState.Visible.Get();
			retVisible.Init(_isVisible);
			return retVisible;
		}
	}
	
	/// <summary>
	/// Removes the entity that runs it. It holds no parameters, so Clone only takes an instance
	/// from the pool.
	/// </summary>
	public class Vanish : IActionComponent, ICloneable, IRecycleable
	{
		public Vanish()
		{
		}
		
		public void Run(Entity owner, int stackIndex)
		{
			// The owner is recycled before this action returns itself to its pool.
			owner.Recycle(); 
			Recycle();
		}
		
		public void Recycle()
		{
			GameHandle.Game.GameState.Vanish.Return(this);
		}
		
		public object Clone()
		{
			return GameHandle.Game.GameState.Vanish.Get();
		}
	}
	
	/// <summary>
	/// Resets the boss's health to a random value and reinitializes the boss life bar. It always
	/// acts on GameState.Boss, whichever entity runs it.
	/// </summary>
	public class BossHealth : IActionComponent, ICloneable, IRecycleable
	{
		#region Fields
		private Number _health;
		public Number Health
		{
			get { return _health; }
			set { _health = value; }
		}
		#endregion
		#region Constructors
		public BossHealth()
		{
		}
		
		public void Init(Number health)
		{
			_health = health;
		}
		#endregion
		
		public void Run(Entity owner, int stackIndex)
		{
			Entity boss = GameHandle.Game.GameState.Boss;
			
			HealthComponent hc = boss.GetComponent(CmpType.HEALTH_COMPONENT) as HealthComponent;
			if(hc != null)
			{
				// The random fraction comes from the running entity's Scripter, not the boss's.
				hc.ResetHealth( MathHelper.Lerp(_health.Value1, _health.Value2, (float)owner.Scripter.Rand.NextDouble()));
			}
			
			// Both null checks are on the components only, so the boss and BossLifeBar entities
			// must exist.
			LifeBar lifeBar = GameHandle.Game.GameState.BossLifeBar.GetComponent(CmpType.LIFE_BAR) as LifeBar;
			if(lifeBar != null)
			{
				lifeBar.InitLifeBar();
			}
			
			Recycle();
		}
		
		public void Recycle()
		{
			GameHandle.Game.GameState.BossHealth.Return(this);
		}
		
		public object Clone()
		{
			BossHealth retBHealth = GameHandle.Game.GameState.BossHealth.Get();
			retBHealth.Init(_health);
			return retBHealth;
		}
	}
	
	/// <summary>
	/// Moves the boss either to an x, y position (absolute mode) or along a direction for a
	/// distance (incremental mode), with easing over a number of frames.
	/// </summary>
	public class MoveTo : IActionComponent, ICloneable, IRecycleable
	{
		#region Fields
		private Number _x;
		public Number X
		{
			get { return _x; }
			set { _x = value; }
		}
		private Number _y;
		public Number Y
		{
			get { return _y; }
			set { _y = value; }
		}
		private Number _easeInOut;
		private Number EaseInOut
		{
			get { return _easeInOut; }
			set { _easeInOut = value; }
		}
		private Number _frames;
		public Number Frames
		{
			get { return _frames; }
			set { _frames = value; }
		}
		private Vector3 _direction;
		private Number _distance;
		/// <summary>
		/// Chooses the mode: each Init overload sets it, and Clone copies whichever mode is set.
		/// </summary>
		private bool _incremental;
		#endregion
		#region Constructors
		public MoveTo()
		{
		}
		
		public void Init(Number x, Number y, Number easeInOut, Number frames)
		{
			_incremental = false;
			_x = x;
			_y = y;
			_easeInOut = easeInOut;
			_frames	= frames;
		}
		
		public void Init(Vector3 direction, Number distance, Number easeInOut, Number frames)
		{
			_incremental = true;
			_direction = direction;
			_distance = distance;
			_easeInOut = easeInOut;
			_frames	= frames;
		}
		#endregion
		
		public void Run(Entity owner, int stackIndex)
		{
			BulletMove bulletMove = owner.GetComponent(CmpType.BULLET_MOVE) as BulletMove;
			if(bulletMove != null)
			{
				// An owner with a BulletMove has its speed dropped to 0 within 1 frame before any
				// boss movement is applied.
				bulletMove.ChangeSpeed(SpeedType.ABSOLUTE, 0, 1);
			}
			
			BossMovement bossMove = owner.GetComponent(CmpType.BOSS_MOVEMENT) as BossMovement;
			if(bossMove != null)
			{
				// Every range gets its own fraction from the owner's Rand, drawn in the order
				// written. Reordering them changes which random value goes to which parameter.
				if(_incremental)
				{
					float distanceVal =  MathHelper.Lerp(_distance.Value1, _distance.Value2, (float)owner.Scripter.Rand.NextDouble());
					float easeVal =  MathHelper.Lerp(_easeInOut.Value1, _easeInOut.Value2, (float)owner.Scripter.Rand.NextDouble());
					float framesVal =  MathHelper.Lerp(_frames.Value1, _frames.Value2, (float)owner.Scripter.Rand.NextDouble());
					
					bossMove.ChangeMovement(_direction, distanceVal, easeVal, framesVal);
				}
				else
				{
					float xVal =  MathHelper.Lerp(_x.Value1, _x.Value2, (float)owner.Scripter.Rand.NextDouble());
					float yVal =  MathHelper.Lerp(_y.Value1, _y.Value2, (float)owner.Scripter.Rand.NextDouble());
					float easeVal =  MathHelper.Lerp(_easeInOut.Value1, _easeInOut.Value2, (float)owner.Scripter.Rand.NextDouble());
					float framesVal =  MathHelper.Lerp(_frames.Value1, _frames.Value2, (float)owner.Scripter.Rand.NextDouble());
					
					bossMove.ChangeMovement(xVal, yVal, easeVal, framesVal);
				}
			}
			
			Recycle();
		}
		
		public void Recycle()
		{
			// Clears the mode flag, so an instance left in the pool reads as absolute mode until
			// the next Init.
			_incremental = false;
			GameHandle.Game.GameState.MoveTo.Return(this);
		}
		
		public object Clone()
		{
			MoveTo retMove = GameHandle.Game.GameState.MoveTo.Get();
			if(_incremental)
			{
				retMove.Init(_direction, _distance, _easeInOut, _frames);
			}
			else
			{
				retMove.Init(_x, _y, _easeInOut, _frames);
			}
			
			return retMove;
		}
	}
	
	/// <summary>
	/// Runs a stored action a set number of times, re-queuing itself on the owner's Scripter
	/// between runs.
	/// </summary>
	public class Repeat : IActionComponent, ICloneable, IRecycleable
	{
		#region Fields
		private Action _action;
		public Action Action
		{
			get { return _action; }
			set { _action = value; }
		}
		private Number _times;
		public Number Times
		{
			get { return _times; }
			set { _times = value; }
		}
		
		private int _stackIndex;
		#endregion
		
		#region Constructors
		public Repeat()
		{
		}
		
		public void Init(Action action, Number times, int stackIndex)
		{
			// Repeat owns this clone and recycles it in Recycle. Each run works on a further
			// clone, so this copy stays intact.
			_action = (Action)action.Clone();
			_times = times;
			_stackIndex = stackIndex;
		}
		#endregion
		
		/// <summary>
		/// Reuses the original stack index given at Init, not the one passed in. Number is a
		/// struct, so a clone made by Init copies the remaining count and counts down on its own.
		/// </summary>
		public void Run(Entity owner, int DONOTUSE)
		{
			Scripter ownerScripter = owner.GetComponent(CmpType.SCRIPTER) as Scripter;
			
			// Counts down before the check. With Times 3 the values go 2, 1, 0, so the action runs
			// three times. Times 1 or less still runs it once.
			_times.Value1 -= 1;
			_times.Value2 -= 1;
			if(_times.Value1 > 0)
			{
				// Re-queued before the action runs, so the next repetition is already on the stack
				// when the action, for example a Wait, acts on the same stack index.
				ownerScripter.AddIActionComponent(this, _stackIndex);
			}			
			
			Action a = _action.Clone() as Action;
			a.Run(owner, _stackIndex);
			
			if(_times.Value1 <= 0)
			{
				//repeating is done
				Recycle();
			}
		}
		
		public void Recycle()
		{
			_action.Recycle();
			GameHandle.Game.GameState.Repeat.Return(this);
		}
		
		public object Clone()
		{
			Repeat retRepeat = GameHandle.Game.GameState.Repeat.Get();
			// Copies the remaining count and makes another clone of the action through Init, so
			// the new Repeat counts down and recycles on its own.
			retRepeat.Init(_action, _times, _stackIndex);
			
			return retRepeat;
		}	
	}
}
