/*
 * Component that adds a constant force, direction times speed, to its owner's physics on every
 * update.
 */
using Microsoft.Xna.Framework;

namespace Aether.Components
{
	public class LinearShot : Component
	{

		public Vector3 _direction;
		private float _speed;



		/// <summary>
		/// Leaves direction and speed at zero, so Update adds no force.
		/// </summary>
		public LinearShot()
			: base(CmpType.LINEAR_SHOT)
		{ }

		public LinearShot(AetherGame game, Vector3 direction, float speed)
			: base(CmpType.LINEAR_SHOT)
		{
			_direction = direction;
			_speed = speed;
		}



		public override void Update()
		{
			base.Update();
			Owner.Physics.AddForce(_direction * _speed);
		}
	}
}
