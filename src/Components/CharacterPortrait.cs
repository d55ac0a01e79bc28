/*
 * Drives a portrait's hit feedback. The first COLLISION or TAKE_DAMAGE steps the named HUD
 * animation forward one frame and starts a countdown, later hits restart the countdown, and when
 * the countdown runs out the animation is reset. Initialize must supply the name of an animation
 * in the owner's HUDRenderable before any hit arrives.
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

namespace Aether.Components
{
    public class CharacterPortrait : Component
    {
        //Collision Feedback Time
        private const int _maxTime = 30;
        private bool _wasHit = false;
        private int _curTime = 0;
        private string _animationName;

        public CharacterPortrait()
            : base(CmpType.CHARACTER_PORTRAIT)
        {
        }

        public void Initialize(string animationName)
        {
            _animationName = animationName;
        }

        public override void Update()
        {
            base.Update();

            //If was hit, see how much longer we go for
            if (_wasHit)
            {
                // Counting down from 30 takes 30 updates, so the reset happens on the 31st update
                // after the last hit.
                if(_curTime > 0)
                {
                    _curTime--;
                }
                else
                {
                    _curTime = _maxTime;
                    _wasHit = false;
                    HUDRenderable hudRenderable = (HUDRenderable)Owner.GetComponent(CmpType.HUD_RENDERABLE);
                    hudRenderable.Animations[_animationName].Reset();
                }
            }
        }

        public override bool ProcessMessage(CmpMessage msg)
        {
            bool handled = base.ProcessMessage(msg);
            switch (msg.Type)
            {
                case MsgType.COLLISION:
                case MsgType.TAKE_DAMAGE:
                    // Only the first hit advances the animation, so repeated hits within the
                    // window keep the same frame shown instead of stepping further.
                    if (!_wasHit)
                    {
                        //First time, advance the image set forward!
                        HUDRenderable hudRenderable = (HUDRenderable)Owner.GetComponent(CmpType.HUD_RENDERABLE);
                        hudRenderable.Animations[_animationName].Update();
                        _wasHit = true;
                        _curTime = _maxTime;
                    }
                    else
                    {
                        // Restarting the timer keeps the feedback going until 30 frames pass
                        // without a hit.
                        _curTime = _maxTime;
                    }
                    return true;
            }
            return handled;
        }
    }
}
