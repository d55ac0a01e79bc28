using Aether.GameEntities;
using Microsoft.Xna.Framework;

namespace Aether.Components
{
	/// <summary>
	/// Steers its owner toward a target entity: each update the heading turns by a fraction of
	/// the angle left to the target, and the owner is pushed along it at a fixed speed.
	/// </summary>
	public class EnemyHoming : Component
	{
		private Entity _target;
		private float _adjustRate;
		private float _direction;
		private float _speed;

		public EnemyHoming()
			: base(CmpType.ENEMY_HOMING)
		{ }

		/// <summary>
		/// Directions are in degrees, 0 along +X and 90 along +Y; adjustRate is the fraction of the
		/// remaining turn taken per update.
		/// </summary>
		public void InitHomingBullet(Entity target, float adjustRate, float startDir, float speed)
		{
			_target = target;
			_adjustRate = adjustRate;
			_direction = startDir;
			_speed = speed;
		}

		public override void Update()
		{
			base.Update();
			// A recycled or missing target leaves the bullet flying straight on.
			if (_target != null && _target.IsActive)
			{
				float turn = MathHelper.WrapAngle(MathHelper.ToRadians(Util.GetDirectionToEntity(_target, Owner.Position) - _direction));
				_direction += MathHelper.ToDegrees(turn) * _adjustRate;
			}
			Vector3 heading = Vector3.Transform(Vector3.UnitX, Matrix.CreateRotationZ(MathHelper.ToRadians(_direction)));
			Owner.Physics.AddForce(heading * _speed);
		}

		public override void Clone(Component comp)
		{
			EnemyHoming homing = comp as EnemyHoming;
			InitHomingBullet(homing._target, homing._adjustRate, homing._direction, homing._speed);
		}
	}
}
