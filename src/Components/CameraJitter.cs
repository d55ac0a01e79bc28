/*
 * Shakes the game camera for a number of frames after a hit by an enemy bullet or a jitter
 * message. PrepareForJitter saves the resting camera pose and restarts the frame counter. Update
 * then shifts both camera position and target by an offset of fixed length, draws a new random
 * offset every few frames, and puts the camera back on the saved pose when the duration runs out.
 * BossMovement reads the public saved pose and flag so it can ignore the shake.
 */
using System;
using Microsoft.Xna.Framework;

namespace Aether.Components
{
    class CameraJitter: Component
    {
        float _jitterSpeed = 0;

        float _currentDirectionTime = 0;
        float _directionSwitchTime = 0;
        float _jitterTimeDuration = 0;
        float _jitterCurTime = 0;

        Vector3 _jitterDirection = Vector3.Zero;
        public Vector3 _originalPosition;
        public Vector3 _originalAt;

        public bool _isJittering;

        public CameraJitter()
            : base(CmpType.CAMERA_JITTER)
        {
        }

        public void SetJitter(float jitterSpeed, float directionSwitchTime, float jitterTimeDuration)
        {
            _jitterSpeed = jitterSpeed;
            
            // Starting the direction counter at the switch time makes the first shaking frame pick
            // a new offset; setting the elapsed time to the full duration leaves the component
            // idle until PrepareForJitter zeroes it.
            _currentDirectionTime = _directionSwitchTime = directionSwitchTime;
            _jitterCurTime = _jitterTimeDuration = jitterTimeDuration;
        }

        public override void Update()
        {
            base.Update();
            
            if (_isJittering == false)
            {
                return;
            }

            Camera cam = Game.GameState.Camera;
            // Once the elapsed frames reach the duration, the saved pose is restored before
            // shaking stops, so the camera is not left offset.
            if (_jitterCurTime >= _jitterTimeDuration)
            {
                cam.SetView(_originalPosition, _originalAt, cam.Up);
                _isJittering = false;
                return;
            }
            _jitterCurTime++;

            _currentDirectionTime++;
            if (_currentDirectionTime >= _directionSwitchTime)
            {
                _currentDirectionTime = 0;
                _jitterDirection.X = _owner.Game.Random.Next(-100, 100);
                _jitterDirection.Y = _owner.Game.Random.Next(-100, 100);
                _jitterDirection.Z = _owner.Game.Random.Next(-100, 100);
                // The random vector is normalized and then scaled, so each offset is exactly
                // _jitterSpeed long and only its direction varies.
                _jitterDirection.Normalize();
                _jitterDirection *= _jitterSpeed;
            }

            // Moving position and target by the same offset translates the view without turning
            // it.
            cam.SetView(_originalPosition + _jitterDirection, _originalAt + _jitterDirection, cam.Up);

        }

        public void AddMoreShakeTime(float time)
        {
            // This extends the current shake; the added time stays in _jitterTimeDuration and also
            // lengthens later shakes.
            _jitterTimeDuration += time;
        }

        public void AddMoreShakeTime(float time, float maxShakeTime)
        {
            _jitterTimeDuration += time;

            // Caps the duration; e.g. a duration of 20 plus 15 with a cap of 30 ends at 30.
            if (_jitterTimeDuration >= maxShakeTime)
            {
                _jitterTimeDuration = maxShakeTime;
            }
        }

        public override bool ProcessMessage(CmpMessages.CmpMessage msg)
        {
            base.ProcessMessage(msg);
            CmpMessages.MsgType msgType = msg.Type;
            switch (msgType)
            {
                case CmpMessages.MsgType.COLLISION:
                    CmpMessages.MsgCollision collidedMsg = msg as CmpMessages.MsgCollision;
                    if (collidedMsg.CollidedWith.Type == GameEntities.EntityType.ENEMY_BULLET)
                    {
                        PrepareForJitter();
                    }
                    // Any collision message is reported as handled, whatever was hit; only enemy
                    // bullets start a shake.
                    return true;
                case CmpMessages.MsgType.JITTER_CAMERA:
                    PrepareForJitter();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Saves the current view as the resting pose. If this runs during a shake, the shake
        /// starts over from the pose saved before it.
        /// </summary>
        private void PrepareForJitter()
        {
            Camera cam = Game.GameState.Camera;
            if (!_isJittering)
            {
                _originalAt = cam.At;
                _originalPosition = cam.Position;
            }
            _isJittering = true;
            _jitterCurTime = 0;
        }
    }
}
