/*
 * Moves the owning entity along a spline, one sample per Update call. BeginPathFollowing resets
 * the parameter to 0 and turns interpolation on. Update then places the owner at the spline point
 * for that parameter and adds Increment until the parameter reaches 1. Update reads the spline
 * without a null check.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aether.Components
{
    /// <summary>
    /// <para>Follows a spline based on time</para>
    /// </summary>
    public class SplineComponent : Component
    {
		float _t;
		/// <summary>
		/// The default step of 0.005 makes one full pass take about 200 updates.
		/// </summary>
		float _increment = 0.005f;
		bool _interpolate;
		Vector3 _nextPos = Vector3.Zero;
		Vector3 _targetPos = Vector3.Zero;
		Spline _spline;

		public Spline Spline
		{
			get { return _spline; }
			set { _spline = value; }
		}

		public float Increment
		{
			get { return _increment; }
			set
			{
				_increment = value;

				// Clamped to [0, 1]. A step of 0 leaves _t unchanged, so interpolation never ends.
				if (_increment > 1.0f)
					_increment = 1.0f;
				if (_increment < 0.0f)
					_increment = 0.0f;
			}
		}

		public Vector3 NextPos
		{
			get { return _nextPos; }
		}

		public Vector3 TargetPos
		{
			get
			{
				if (_spline != null)
					return _spline.TargetPosition;

				return Vector3.Zero;
			}
		}

		public bool IsInterpolating
		{
			get { return _interpolate; }
			set
			{
				_interpolate = value;
			}
		}

        public SplineComponent()
            : base(CmpType.SPLINE)
        {
			_t = 0;
			_interpolate = false;
        }

		public void BeginPathFollowing()
		{
			_interpolate = true;
			_t = 0;
		}

        public override void Update()
        {
            base.Update();

			if (_interpolate)
			{
				_nextPos = _spline.GetPosition(_t);

				Owner.Position = _nextPos;

				_t += _increment;

				if (_t >= 1.0f)
					_interpolate = false;
			}
        }

    }
}
