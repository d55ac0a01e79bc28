/*
 * Turns a collision into a short parry window. The first COLLISION plays a cue, vibrates the pad
 * and tells the owner to become invulnerable for 30 frames. Pressing Z or A while a SHOOT message
 * is handled inside that window cancels the hit and charges the BombBar's reaction cost; if the
 * bar holds too little, the owner takes damage instead. If the window runs out, the owner receives
 * TAKE_DAMAGE. BombBar must be assigned before a parry is attempted.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Aether.GameEntities;
using Aether.Components;
using Aether.CmpMessages;
using Aether.Renderables;
using Aether.GameStates;

namespace Aether.Components
{
    public class ParryReaction : Component
    {
        private const int _startReactionTime = 30;

        private BombBar _bombBar;
        public BombBar BombBar
        {
            get { return _bombBar; }
            set { _bombBar = value; }
        }

        private bool _hasBeenHit = false;
        private int _reactionTimeLeft = 0;

        /// <summary>
        /// Each message is a single instance that is sent again every time; msgPI's frame count is
        /// overwritten before each send.
        /// </summary>
        CmpMessages.MsgTakeDamage msgTD = new CmpMessages.MsgTakeDamage();
        CmpMessages.MsgPlayerInvulnerable msgPI = new CmpMessages.MsgPlayerInvulnerable(30);
        
        public ParryReaction() : base(CmpType.PARRY_REACTION)
        {
        }

        public override void SetOwner(Entity entity)
        {
            base.SetOwner(entity);
        }

        public override void Update()
        {
            base.Update();

            if (_hasBeenHit)
            {
                // The post-decrement tests the old value, so a 30-frame window expires on the 31st
                // update, the one that tests 0.
                if (_reactionTimeLeft-- <= 0)
                {
                    _hasBeenHit = false;
                    _reactionTimeLeft = 0;
                    Owner.ProcessMessage(msgTD);
                }
            }
        }

        public override bool ProcessMessage(CmpMessage msg)
        {
            bool handled = base.ProcessMessage(msg);
            switch (msg.Type)
            { 
                case MsgType.COLLISION:
                    // Collisions while a window is open are consumed without restarting it.
                    if (!_hasBeenHit)
                    {
                        _hasBeenHit = true;
                        Game.SoundBank.PlayCue("phase_expire");
                        GamePad.SetVibration(PlayerIndex.One, 0.2f, 0.2f);
                        _reactionTimeLeft = _startReactionTime;

                        msgPI.Frames = _startReactionTime;
                        Owner.ProcessMessage(msgPI);
                    }
                    return true;
                case MsgType.SHOOT:
                    if (_hasBeenHit)
                    {
                        // The key and button test runs only when a SHOOT message arrives during
                        // the window.
                        if (Util.IsTriggered(Keys.Z) ||
                            Util.IsTriggered(Buttons.A))
                        {
                            _hasBeenHit = false;
                            _reactionTimeLeft = 0;

                            // With the reaction cost of 10, a total of 12 drops to 2; a total of 8
                            // is left as it is and the owner takes damage instead.
                            if (_bombBar._totalPower >=
                                _bombBar._pointsUsedForReaction)
                            {
                                _bombBar._totalPower -= _bombBar._pointsUsedForReaction;
                            }
                            else
                            {
                                Owner.ProcessMessage(msgTD);
                            }
                        }
                    }
                    return true;
            }
            return handled;
        }

        public override void Recycle()
        {
            base.Recycle();
        }
    }
}
