/*
 * Gathers the move messages of one frame into a single unit direction, scales it by the scatter or
 * focus speed, and on Update adds it as a force to the owner's Physics, then resets for the next
 * frame. A frame's messages therefore have to arrive before that frame's Update.
 */
using Aether.CmpMessages;

namespace Aether.Components
{
    public class PlayerMovement : Component
    {
        public float _scatterSpeed;
        public float _focusSpeed;

        private bool _moveMsgReceived;
        private float _speedThisFrame;

        private Microsoft.Xna.Framework.Vector3 _velocityToAdd = Microsoft.Xna.Framework.Vector3.Zero;


        public PlayerMovement()
            : base(CmpType.PLAYER_MOVEMENT)
        {
        }

        public void SetMoveSpeed(float scatterSpeed, float focusSpeed)
        {
            _scatterSpeed = scatterSpeed;
            _focusSpeed = focusSpeed;
        }

        public override void Update()
        {
            base.Update();

            //Apply Physics
            if (_moveMsgReceived)
            {
                // Normalizing keeps diagonal movement from being faster: MOVE_UP plus MOVE_RIGHT
                // gives (1,1), which becomes about (0.707,0.707) before scaling.
                _velocityToAdd.Normalize();
                _velocityToAdd *= _speedThisFrame;
                _owner.Physics.AddForce(_velocityToAdd);

                _moveMsgReceived = false;
                // Scatter speed is the default for the next frame, so a MOVE_FOCUS has to arrive
                // again for every slowed frame.
                _speedThisFrame = _scatterSpeed;
                _velocityToAdd = Microsoft.Xna.Framework.Vector3.Zero;
            }
        }

        public override bool ProcessMessage(CmpMessage msg)
        {
            switch (msg.Type)
            {
                case MsgType.MOVE_UP:
                    // Opposite directions in one frame overwrite each other, so the later message
                    // wins.
                    _velocityToAdd.Y = 1;
                    _moveMsgReceived = true;
                    return true;

                case MsgType.MOVE_DOWN:
                    _velocityToAdd.Y = -1;
                    _moveMsgReceived = true;
                    return true;

                case MsgType.MOVE_LEFT:
                    _velocityToAdd.X = -1;
                    _moveMsgReceived = true;
                    return true;

                case MsgType.MOVE_RIGHT:
                    _velocityToAdd.X = 1;
                    _moveMsgReceived = true;
                    return true;
                case MsgType.MOVE_FOCUS:
                    _speedThisFrame = _focusSpeed;
                    return true;

                default:
                    return false;
            }
        }
    }
}
