/*
 * Tilts the owner around its local Z axis toward a left or right rotation while MOVE_LEFT or
 * MOVE_RIGHT messages arrive, and brings it back to the original rotation after MOVE_NONE.
 * ProcessMessage picks the direction and the rotation to blend from. Update advances a blend
 * factor from 0 to 1 by the tilt speed and writes the slerped rotation into the scene object.
 * InitTiltOnMove must run once the owner has a scene object, because it takes the starting
 * rotation from it and builds both tilt targets from that.
 */
using System;
using Aether.Components;
using Microsoft.Xna.Framework;
using Aether.CmpMessages;

namespace Aether.Components
{
    class TiltOnMove : Component
    {
        /// <summary>
        /// NONE means resting at the original rotation; NOT_CENTERED means turning back toward it.
        /// </summary>
        private enum TiltDirection { NONE, NOT_CENTERED, LEFT, RIGHT };
        private TiltDirection _tiltDirection;

        private float _tiltSpeed;
        private float _tiltAngle;
        private float _tiltCurAngle;

        private Quaternion _originalRot;
        public Quaternion OriginalRotation
        {
            get { return _originalRot; }
            // Setting the base rotation rebuilds both tilt targets from _tiltAngle, which
            // InitTiltOnMove assigns before this setter runs.
            set { _originalRot = value; ComputeRotationQuats(_tiltAngle); }
        }

        private Quaternion _leftRot;
        private Quaternion _rightRot;
        private Quaternion _startRot; //used in slerp

        public TiltOnMove()
            : base(CmpType.TILT_ON_MOVE)
        {
        }

        public void InitTiltOnMove(float angleRadians, float tiltSpeed)
        {
            _tiltSpeed = tiltSpeed;
            _tiltAngle = angleRadians;
            OriginalRotation = Owner.SceneObject.Local.Rotation;
        }

        private void ComputeRotationQuats(float angle)
        {
            //Default Z rot, around our forward
            Vector3 basis = new Vector3(0f, 0f, 1f);
            basis.Normalize();

            // Multiplying the base rotation by the turn around Z gives the left target at +angle
            // and the right target at -angle.
            _leftRot = _originalRot * Quaternion.CreateFromAxisAngle(basis, angle);
            _rightRot = _originalRot * Quaternion.CreateFromAxisAngle(basis, -angle);
        }

        public override void Update()
        {
            base.Update();

            if (_tiltDirection == TiltDirection.LEFT)
            {
                // The factor grows by the speed both before and after the blend, so with a speed
                // of 0.1 the blend uses 0.1, 0.3, 0.5, 0.7 and 0.9, then reaches 1 on the sixth
                // update.
                _tiltCurAngle += _tiltSpeed;
                Owner.SceneObject.Local.Rotation = Quaternion.Slerp(_startRot, _leftRot, Math.Min(_tiltCurAngle, 1));

                _tiltCurAngle += _tiltSpeed;

                // Clamped to 1, here and in the blend, so the held tilt rests exactly at the
                // target rotation.
                if (_tiltCurAngle > 1)
                {
                    _tiltCurAngle = 1;
                }
            }
            
            if(_tiltDirection == TiltDirection.RIGHT)
            {
                _tiltCurAngle += _tiltSpeed;
                Owner.SceneObject.Local.Rotation = Quaternion.Slerp(_startRot, _rightRot, Math.Min(_tiltCurAngle, 1));

                _tiltCurAngle += _tiltSpeed;

                if (_tiltCurAngle > 1)
                {
                    _tiltCurAngle = 1;
                }
            }

            if (_tiltDirection == TiltDirection.NOT_CENTERED)
            {
                // Here the factor is used before it is advanced, so the first frame of the return
                // stays at the start rotation.
                Owner.SceneObject.Local.Rotation = Quaternion.Slerp(_startRot, _originalRot, _tiltCurAngle);

                _tiltCurAngle += _tiltSpeed;

                // When the return finishes, the rotation is set exactly to the original and the
                // factor is left at 0 for the next tilt from rest.
                if (_tiltCurAngle >= 1)
                {
                    _tiltCurAngle = 0;
                    _tiltDirection = TiltDirection.NONE;
                    Owner.SceneObject.Local.Rotation = _originalRot;
                }
            }
        }

        public override bool ProcessMessage(CmpMessage msg)
        {
            switch (msg.Type)
            {
                case MsgType.MOVE_LEFT:
                    // From rest, the blend starts at the original rotation with the factor already
                    // at 0. In any other state, including a repeat of the same direction, it
                    // restarts from the current pose, so reversing in the middle of a tilt causes
                    // no jump.
                    if (_tiltDirection == TiltDirection.NONE)
                    {
                        _startRot = _originalRot;
                    }
                    else
                    {
                        _startRot = Owner.SceneObject.Local.Rotation;
                        _tiltCurAngle = 0;
                    }
                    _tiltDirection = TiltDirection.LEFT;
                    return true;

                case MsgType.MOVE_RIGHT:
                    if (_tiltDirection == TiltDirection.NONE)
                    {
                        _startRot = _originalRot;
                    }
                    else
                    {
                        _startRot = Owner.SceneObject.Local.Rotation;
                        _tiltCurAngle = 0;
                    }
                    _tiltDirection = TiltDirection.RIGHT;
                    return true;

                case MsgType.MOVE_NONE:
                    // MOVE_NONE only starts a return from an active tilt, so repeats during a
                    // return or at rest do not restart it.
                    if (_tiltDirection == TiltDirection.LEFT || _tiltDirection == TiltDirection.RIGHT)
                    {
                        _tiltDirection = TiltDirection.NOT_CENTERED;
                        _startRot = Owner.SceneObject.Local.Rotation;
                        _tiltCurAngle = 0;
                    }
                    return true;

                default:
                    return false;
            }
        }
    }
}
