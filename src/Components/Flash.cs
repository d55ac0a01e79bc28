/*
 * Gives the owner a countdown of frames during which its Physics component is not collideable. The
 * countdown starts from a PLAYER_INVULNERABLE message, which brings its own frame count, or from
 * TAKE_DAMAGE, which also counts a hit in Stats. Update counts down, stops the pad vibration once
 * half the damage window remains, and makes the owner collideable again at zero.
 */
using Aether.GameEntities;
using Aether.CmpMessages;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Aether.Components
{
    public class Flash : Component
    {
        private int _invulTime = 0;
        private float _secondsInvulnerable = 1.0f;
        private int _framesPerSecond = 60;

        public Flash()
            : base(CmpType.FLASH)
        {
            //Empty
        }

        public override bool ProcessMessage(CmpMessage msg)
        {
            // An inactive Flash ignores every message and does not pass it to the base class.
            if (!IsActive)
            {
                return false;
            }

            bool handled = base.ProcessMessage(msg);

            switch (msg.Type)
            {
                case MsgType.PLAYER_INVULNERABLE:
                    MsgPlayerInvulnerable castMsg = (msg as MsgPlayerInvulnerable);
                    _invulTime = castMsg.Frames;
                    (Owner.GetComponent(CmpType.PHYSICS) as Physics).IsCollideable = false;

                    return true;
                case MsgType.TAKE_DAMAGE:
                    Stats.HitCount++;
                    // One second at 60 frames per second gives 60 frames of invulnerability.
                    _invulTime = (int) (_secondsInvulnerable * _framesPerSecond);
                    (Owner.GetComponent(CmpType.PHYSICS) as Physics).IsCollideable = false;

                    return true;
            }
            return handled;
        }

        public override void Update()
        {
            base.Update();
            if (_invulTime > 0)
            {
                _invulTime--;
            }

            // The threshold is 30 frames, so after a 30-frame PLAYER_INVULNERABLE the vibration is
            // stopped on the first update.
            if (_invulTime <= (_secondsInvulnerable * _framesPerSecond) / 2.0f)
            {
                GamePad.SetVibration(PlayerIndex.One, 0.0f, 0.0f);
                
            }

            if (_invulTime <= 0)
            {
                (Owner.GetComponent(CmpType.PHYSICS) as Physics).IsCollideable = true;
            }
        }
    }
}
