/*
 * Keeps a bomb meter that refills on each update at a rate scaled by a linked PowerBar's fill,
 * moves a displayed value toward the real total, and sizes the owner's HUD sprite to match. A BOMB
 * message spends a fixed cost to recycle the recyclable enemy bullets and to take a quarter of the
 * boss's maximum health. ParryReaction reads and lowers the public total and the reaction cost
 * directly, so those fields are shared state. PowerBar must be assigned before the first Update.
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
    public class BombBar : Component
    {
        private PowerBar _powerBar;
        /// <summary>
        /// The displayed value follows _totalPower by at most 0.5 per update, so the bar slides
        /// toward a new value instead of jumping to it.
        /// </summary>
        public float _curPower = 0.0f;
        private float _curLength;

        public float _maxPower = 100;
        private float _pointsUsedForBomb = 30;
        public float _pointsUsedForReaction = 10;

        public float _totalPower = 100f;
        
        public BombBar() : base(CmpType.BOMB_BAR_BE_GOOD)
        {
        }

        public PowerBar PowerBar
        {
            get { return _powerBar; }
            set { _powerBar = value; }
        }

        public float Power
        {
            get { return _totalPower; }
            set { _totalPower = value; }
        }

        public override void Update()
        {
            base.Update();

            // The refill scales with the power bar's fill: at 60 of 100 the ratio is 0.6, which
            // adds 0.012 per update.
            float ratio = _powerBar.Power / _powerBar.MaxPower;

            _totalPower += 0.02f * ratio;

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

            // Full power gives a horizontal scale of 10.8, and half power, 50 of 100, gives 5.4.
            _curLength = 10.8f * (_curPower / _maxPower); //change image size

            HUDRenderable r = (HUDRenderable)Owner.GetComponent(CmpType.HUD_RENDERABLE);
            r.Scale = new Vector2(_curLength, 2.5f);
        }

        public override bool ProcessMessage(CmpMessage msg)
        {
            bool handled = base.ProcessMessage(msg);
            HealthComponent comp;
            switch (msg.Type)
            {
                case MsgType.BOMB:
                    if (_totalPower >= _pointsUsedForBomb)
                    {
                        Game.GameState.EnemyBullets.RecycleAllRecycleable();
                        _totalPower -= _pointsUsedForBomb;

                        comp = (Game.GameState.Boss.GetComponent(CmpType.HEALTH_COMPONENT) as HealthComponent);
                        if (comp != null)
                        {
                            comp.Health -= comp.MaxHealth * 0.25f;
                        }
                    }
                    // The message counts as handled even when the total is below the cost and
                    // nothing happens.
                    return true;
            }

            return handled;
        }
    }
}
