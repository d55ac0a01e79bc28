/*
 * Turns SHOOT messages into player bullets, limited by a frame counter that Update advances. The
 * power level picks a single or double straight shot for each firing. The first firing, and every
 * second firing after it, also launches two or four homing bullets aimed at the current boss. Each
 * homing bullet is an ordinary player bullet with a homing component and a life timer added.
 */
using System;
using Microsoft.Xna.Framework;
using Aether.CmpMessages;
using Aether.GameEntities;

namespace Aether.Components
{
    /// <summary>
    /// This handles all the player's shooting and the upgrades
    /// </summary>
    public class PlayerShooting:Component
    {
        /// <summary>
        /// A shot needs more than _fireRate frames counted in _lastShot since the previous one.
        /// </summary>
        int _fireRate;
        int _lastShot;
        /// <summary>
        /// Starts at 0, so the very first shot also fires homing bullets.
        /// </summary>
        int _countBeforeNextHomingShot;
        public float _curAdjust;
        public float _adjustRate;
        public PlayerShooting()
            : base(CmpType.PLAYER_SHOOTING)
        {
            _lastShot = 0;
            _fireRate = 10;
            _countBeforeNextHomingShot = 0;

            _adjustRate = 0.01f;
        }

        private int _powerLevel = 1;
        /// <summary>
        /// PowerLevel3 being the maximum amount of power. It fires everything that is available to the player
        /// </summary>
        public int PowerLevel
        {
            get
            {
                return _powerLevel;
            }
            set
            {
                _powerLevel = value;
            }
        }

        /// <summary>
        /// Resetting _lastShot makes the next shot wait a full interval after the rate changes.
        /// </summary>
        public void SetShooting(int fireRate)
        {
            _lastShot = 0;
            _fireRate = fireRate;
        }

        public override void Update()
        {
            base.Update();
            // Frames are counted here rather than in ProcessMessage, so the rate is measured in
            // Update calls whether or not fire is held.
            _lastShot++;
        }

        public void FireDoubleShot(float speed)
        {
            Entity bullet;
            // The two bullets start 500 units left and right of the owner and fly in parallel.
            bullet = Util.CreatePlayerBullet(Owner.Position.X - 500, Owner.Position.Y, Owner.Position.Z, "redBullet");
            Util.FireLinearBullet(bullet, 90, speed);

            bullet = Util.CreatePlayerBullet(Owner.Position.X + 500, Owner.Position.Y, Owner.Position.Z, "redBullet");
            Util.FireLinearBullet(bullet, 90, speed);
        }

        public void FireSingleShot(float speed)
        {
            Entity bullet;
            bullet = Util.CreatePlayerBullet(Owner.Position.X, Owner.Position.Y, Owner.Position.Z, "redBullet");
            Util.FireLinearBullet(bullet, 90f, speed);
        }

        public void FireHomingShot(Entity target, float startDir, float adjustRate, float speed)
        {
            Entity bullet;
            bullet = Util.CreatePlayerBullet(Owner.Position.X, Owner.Position.Y, Owner.Position.Z, "redBullet");
            bullet.AddComponent(CmpType.ENEMY_HOMING, typeof(EnemyHoming));
            EnemyHoming homer = (EnemyHoming)bullet.GetComponent(CmpType.ENEMY_HOMING);
            // InitHomingBullet takes adjustRate before startDir, the reverse of this method's
            // parameter order.
            homer.InitHomingBullet(target, adjustRate, startDir, speed);

            LifeTimer timer = bullet.AddComponent<LifeTimer>(CmpType.LIFE_TIMER);
            timer.SetLifeTimer(200, 1);
        }

        public override bool ProcessMessage(CmpMessage msg)
        {
            base.ProcessMessage(msg);

            switch (msg.Type)
            {
                case MsgType.SHOOT:
                    // Any power level other than 2 or 3, including 0 or negative values, fires as
                    // level 1.
                    switch (_powerLevel)
                    {
                        case 3:
                            PowerLevel3();
                            break;
                        case 2:
                            PowerLevel2();
                            break;
                        case 1:
                            PowerLevel1();
                            break;
                        default:
                            PowerLevel1();
                            break;
                    }
                    // SHOOT is reported as handled even when the fire rate blocks the shot.
                    return true;
                default:
                    return false;
            }
        }

        public void PowerLevel1()
        {
            // With _fireRate 10 a shot needs _lastShot at 11, so holding fire gives one shot per
            // 11 Update calls.
            if (_lastShot > _fireRate)
            {
                _lastShot = 0;
                this.FireSingleShot(750);

                _countBeforeNextHomingShot--;
                // Traced from 2: the next firing leaves 1, the one after leaves 0 and launches
                // homing shots, so homing bullets come with every second firing.
                if (_countBeforeNextHomingShot <= 0)
                {
                    _countBeforeNextHomingShot = 2; //Count before a homing shot is fire. The higher the number the more time it takes for the next homing bullet to fire
                    this.FireHomingShot(Game.GameState.Boss, 30, 0.1f, 600);
                    this.FireHomingShot(Game.GameState.Boss, 150, 0.1f, 600);
                }
            }
        }

        public void PowerLevel2()
        {
            if (_lastShot > _fireRate)
            {
                _lastShot = 0;
                // Level 2 differs from level 1 only in using the double straight shot.
                this.FireDoubleShot(750);

                _countBeforeNextHomingShot--;
                if (_countBeforeNextHomingShot <= 0)
                {
                    _countBeforeNextHomingShot = 2; //Count before a homing shot is fire. The higher the number the more time it takes for the next homing bullet to fire
                    this.FireHomingShot(Game.GameState.Boss, 30, 0.1f, 600);
                    this.FireHomingShot(Game.GameState.Boss, 150, 0.1f, 600);
                }
            }
        }

        public void PowerLevel3()
        {
            if (_lastShot > _fireRate)
            {
                _lastShot = 0;
                this.FireDoubleShot(750);

                _countBeforeNextHomingShot--;
                if (_countBeforeNextHomingShot <= 0)
                {
                    _countBeforeNextHomingShot = 2; //Count before a homing shot is fire. The higher the number the more time it takes for the next homing bullet to fire
                    this.FireHomingShot(Game.GameState.Boss, 30, 0.1f, 600);
                    this.FireHomingShot(Game.GameState.Boss, 150, 0.1f, 600);
                    // Level 3 adds two homing bullets with start directions 0 and 180 to the pair
                    // used at the lower levels.
                    this.FireHomingShot(Game.GameState.Boss, 0, 0.1f, 600);
                    this.FireHomingShot(Game.GameState.Boss, 180, 0.1f, 600);
                }
            }
        }
    }
}
