/*
 * Spins an entity's scene object about a fixed axis by a constant angle per Update, measured from
 * the rotation it had when SetRotation was called.
 */
using Microsoft.Xna.Framework;

namespace Aether.Components
{
    public class Rotator:Component
    {
        float _t = 0;
        float _rotSpeed;
        Vector3 _axis;

        Quaternion _originalRot;

        public Rotator()
            : base(CmpType.ROTATOR)
        {
        }

        public void SetRotation(Vector3 axis, float rotSpeed)
        {
            _axis = axis;
            _t = 0;
            _rotSpeed = rotSpeed;
            // The base rotation captured here is combined with the growing axis rotation, so the
            // earlier orientation is kept rather than overwritten.
            _originalRot = Owner.SceneObject.Local.Rotation;
        }

        public override void Update()
        {
            base.Update();

            Quaternion quaternion = Quaternion.CreateFromAxisAngle(_axis, _t);
            Owner.SceneObject.Local.Rotation = _originalRot * quaternion;

            // _t is the angle in radians that Quaternion.CreateFromAxisAngle expects; e.g.
            // rotSpeed 0.1 turns 0.1 rad per Update.
            _t += _rotSpeed;
        }

        public override void Recycle()
        {
            base.Recycle();
            _t = 0;
        }
    }
}
