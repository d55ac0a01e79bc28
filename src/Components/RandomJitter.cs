/*
 * Shakes the owner by moving it a fixed distance in a random XY direction each frame, for a
 * limited number of frames. InitRandomJitter must run after the owner is set; it records the
 * current translation and sets the speed, the frames between direction changes and the lifetime in
 * frames. A move that would leave the camera frustum is skipped. When the lifetime ends, the
 * component disposes itself, which deactivates it.
 */
using System;
using Microsoft.Xna.Framework;
using SysVec3 = Microsoft.Xna.Framework.Vector3;
using SysMat = Microsoft.Xna.Framework.Matrix;
using Aether.GameEntities;

namespace Aether.Components
{
    public class RandomJitter : Component
    {
        private float _jitterSpeed;
        private float _currentDirectionTime;
        private float _directionSwitchTime;
        private float _jitterTimeDuration;
        private float _jitterTime;
        private SysVec3 _jitterDirection = SysVec3.Zero;
        private SysVec3 _originalPosition;

        public RandomJitter() : base(CmpType.RANDOM_JITTER) { }

        public void InitRandomJitter(float jitterSpeed, float directionSwitchTime, float jitterTimeDuration)
        {
            _originalPosition = Owner.SceneObject.Local.Translation;
            _jitterSpeed = jitterSpeed;
            // Starting the direction timer at the switch time makes the first Update pick a
            // direction at once, before any movement happens.
            _currentDirectionTime = _directionSwitchTime = directionSwitchTime;
            _jitterTimeDuration = jitterTimeDuration;
        }

        public override bool IsActive
        {
            get { return base.IsActive; }
            set 
            { 
                base.IsActive = value;

                if (_isActive)
                {
                    _originalPosition = Owner.SceneObject.Local.Translation;
                }
            }
        }

        public override void Update()
        {
            base.Update();

            _jitterTime++;
            if (_jitterTime >= _jitterTimeDuration)
            {
                Dispose();
                return;
            }

            _currentDirectionTime++;
            if (_currentDirectionTime >= _directionSwitchTime)
            {
                _currentDirectionTime = 0;
                _jitterDirection.X = _owner.Game.Random.Next(-100, 100);
                _jitterDirection.Y = _owner.Game.Random.Next(-100, 100);
                // The random components range from -100 to 99 and Z stays zero; normalising and
                // then multiplying sets the step length to the jitter speed.
                _jitterDirection.Normalize();
                _jitterDirection *= _jitterSpeed;
            }

            if (Owner.Game.GameState.Camera.Frustum.Contains(Owner.SceneObject.Local.Translation + _jitterDirection) == ContainmentType.Contains)
            {
                Owner.SceneObject.Local.Translation += _jitterDirection;
            }
        }
    }
}
