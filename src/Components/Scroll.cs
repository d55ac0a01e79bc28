/*
 * Moves the owner by a constant velocity each frame. Once the owner lies more than a radius
 * outside the camera's bottom or near plane, it snaps back to its starting position. InitScroll
 * must run after the owner is set.
 */
using Microsoft.Xna.Framework;
using Aether.GameEntities;

namespace Aether.Components
{
    public class Scroll : Component
    {
        private Vector3 _scrollSpeed;
        private Vector3 _originalPos;
        private float _radius;
        private Camera _camera;

        public Scroll() : base(CmpType.SCROLL) { }

        public void InitScroll(Camera cam, Vector3 scrollSpeed, float radius)
        {
            _camera = cam;
            _scrollSpeed = scrollSpeed;
            _originalPos = Owner.Position;
            _radius = radius;
        }

        public override void Update()
        {
            base.Update();

            bool reset = false;
            Plane bottom = _camera.Frustum.Bottom;
            Plane near = _camera.Frustum.Near;
            if (bottom.DotNormal(Owner.Position) + bottom.D > _radius || near.DotNormal(Owner.Position) + near.D > _radius)
            {
                reset = true;
            }

            // The step is applied before the reset check takes effect, so on a reset frame the
            // owner ends exactly at its start position.
            Owner.Position += _scrollSpeed;

            if (reset)
            {
                Owner.Position = _originalPos;
            }
        }
    }
}
