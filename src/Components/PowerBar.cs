/*
 * Runs the player's power meter. The total rises slowly on each update and by 2 per graze, drops
 * by 30 on damage, and is capped at the maximum. The total sets a power level that is passed to
 * the parent entity's PlayerShooting, and at full power it turns on the parent's glow rendering. A
 * displayed value moves toward the total and sizes the owner's HUD sprite. BombBar reads Power and
 * MaxPower to scale its own refill. The owner must have a parent with a Renderable, and a
 * HUDRenderable of its own.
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
    public class PowerBar : Component
    {
        private float _curPower = 0.0f;
        private float _curLength;

        private int _powerLevel = 0;
        public int PowerLevel
        {
            get { return _powerLevel; }
            set { _powerLevel = value; }
        }
        
        private float _maxPower = 100f;
        public float MaxPower
        {
            get { return _maxPower; }
            set { _maxPower = value; }
        }

        /// <summary>
        /// Starts at 60 of 100, so the first Update sets level 2.
        /// </summary>
        private float _totalPower = 60f;
        public float Power
        {
            get { return _totalPower; }
            set { _totalPower = value; }
        }

        /// <summary>
        /// Starts as true, so a first SetPlayerGlow(true) changes nothing, while a first
        /// SetPlayerGlow(false) removes the parent from the glow bucket.
        /// </summary>
        private bool _playerIsGlowing = true;
        
        public PowerBar() : base(CmpType.POWER_BAR_BE_GREAT)
        {
        }

        public override void Update()
        {
            base.Update();

            // At 0.02 per update, an empty bar needs 5000 updates to reach 100 without any
            // grazing.
            _totalPower += 0.02f;

            if (_totalPower > _maxPower)
            {
                _totalPower = _maxPower;
            }

            if (_curPower > _totalPower)
            {
                _curPower -= 0.5f;

                if (_curPower < _totalPower)
                {
                    _curPower = _totalPower;
                }
            }
            if (_curPower < _totalPower)
            {
                _curPower += 0.5f;

                if (_curPower > _totalPower)
                {
                    _curPower = _totalPower;
                }
            }

            //Set up 3 power levels
            if (_totalPower >= _maxPower)
            {
                _powerLevel = 3;
                SetPlayerGlow(true);
                PlayerShooting ps = Owner.Parent.GetComponent(CmpType.PLAYER_SHOOTING) as PlayerShooting;
                if (ps != null)
                {
                    ps.PowerLevel = 3;
                }
            }
            else if (_totalPower >= 0.50f * _maxPower)
            {
                _powerLevel = 2;
                SetPlayerGlow(false);
                PlayerShooting ps = Owner.Parent.GetComponent(CmpType.PLAYER_SHOOTING) as PlayerShooting;
                if (ps != null)
                {
                    ps.PowerLevel = 2;
                }
            }
            else if (_totalPower < 0.25f * _maxPower)
            {
                _powerLevel = 1;
                SetPlayerGlow(false);
                PlayerShooting ps = Owner.Parent.GetComponent(CmpType.PLAYER_SHOOTING) as PlayerShooting;
                if (ps != null)
                {
                    ps.PowerLevel = 1;
                }
            }

            _curLength = 10.8f * (_curPower / _maxPower); //change image size

            HUDRenderable r = (HUDRenderable)Owner.GetComponent(CmpType.HUD_RENDERABLE);
            r.Scale = new Vector2(_curLength, 2.5f);
        }

        public override bool ProcessMessage(CmpMessage msg)
        {
            bool handled = base.ProcessMessage(msg);
            switch (msg.Type)
            {
                case MsgType.GRAZED:
                    Stats.GrazeCount++;
                    // The added power can go above the maximum until the next Update caps it.
                    _totalPower += 2;
                    return true;
                case MsgType.TAKE_DAMAGE:
                    _totalPower -= 30;
                    if (_totalPower < 0)
                    {
                        _totalPower = 0;
                    }
                    return true;
            }

            return handled;
        }

        public void SetPlayerGlow(bool isGlowing)
        {
            // The early return avoids adding the renderable to the bucket twice, or removing it
            // when it is not there.
            if(isGlowing == _playerIsGlowing)
            {
                return; //Nothing to change
            }
            _playerIsGlowing = isGlowing;

            //Add to new bucket and recalc other bucket, or remove it
            Renderable r = Owner.Parent.GetComponent(CmpType.RENDERABLE) as Renderable;
            if (_playerIsGlowing)
            {
                r.AddToRenderBucket(Game.GameState.GlowBucket, "GlowMap");
            }
            else
            {
                r.RemoveFromRenderBucket(Game.GameState.GlowBucket);
            }
        }
    }
}
