/*
 * Drives a boss toward a target point over a fixed number of frames by pushing its physics body
 * with a trapezoid-shaped speed profile. Either ChangeMovement overload records the start point,
 * end point, unit direction and mean speed, then arms the move. Update then adds one force per
 * frame, advances a progress value from 0 to 1, and at the end snaps the owner onto the end point.
 * The second overload turns a viewport fraction into a world point through the game camera,
 * ignoring any camera shake. Clone and Recycle copy or reset all of this shared state.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Aether
{
    public class BossMovement:Components.Component
    {
        /// <summary>
        /// _endPos always has Z forced to 0, so every move ends on the Z = 0 plane whatever the
        /// owner's starting depth.
        /// </summary>
        Vector3 _endPos, _startPos, _direction;
        /// <summary>
        /// _curTime is move progress from 0 to 1, advanced by 1 / _totalTime per Update; _speed is
        /// the mean per-frame speed, distance divided by frames.
        /// </summary>
        float _easeInEaseOut, _curTime, _totalTime, _speed, _distance;
        bool _changeMovement;

        public BossMovement()
            : base(Components.CmpType.BOSS_MOVEMENT)
        {
        }

        public  void ChangeMovement(Vector3 direction, float distance, float easeInEaseOut, float frames)
        {
            _changeMovement = true;
            _easeInEaseOut = easeInEaseOut;
            _totalTime = frames;
            _curTime = 0;
            _startPos = Owner.Position;
            _direction = direction;
            _distance = distance;
            // Normalizing before _endPos is built puts the end point exactly distance units away
            // even when direction is not unit length; e.g. direction (3,4,0) with distance 10 ends
            // at offset (6,8,0), length 10, not 50.
            _direction.Normalize();
            _speed = _distance / _totalTime;

            //Ending Destination
            _endPos = Owner.Position + _direction * distance;
            _endPos.Z = 0;

            // A move that would end exactly where the owner already stands is dropped, so Update
            // does nothing for it.
            if (_endPos == Owner.Position)
            {
                _changeMovement = false;
            }


        }

        /// <summary>
        /// A value of 0.5 and 0.5 would position the boss in the middle of the screen
        /// </summary>
        /// <param name="xPos"></param>
        /// <param name="yPos"></param>
        /// <param name="easeInEaseOut"></param>
        public void ChangeMovement(float xPos, float yPos, float easeInEaseOut, float frames)
        {
            _changeMovement = true;
            _easeInEaseOut = easeInEaseOut;
            _totalTime = frames;
            _curTime = 0;
            _startPos = Owner.Position;
            // Fractions of the viewport become a screen pixel at depth 0; e.g. 0.5, 0.5 on an 800
            // by 600 viewport gives (400, 300, 0).
            _endPos = new Vector3(xPos * Game.Graphics.GraphicsDevice.Viewport.Width, yPos * Game.Graphics.GraphicsDevice.Viewport.Height, 0);
            // A 45 degree projection with the mini viewport's aspect ratio, rebuilt on each call,
            // is used only for the unprojection below.
            Matrix proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), Game._miniViewport.AspectRatio, 1.0f, 100000.0f);

            Components.CameraJitter camJitter = Game.GameState.Player.GetComponent(Components.CmpType.CAMERA_JITTER) as Components.CameraJitter;
            // While the player's camera is shaking, the view is built from the unshaken pose saved
            // by CameraJitter, so the target point does not take on the jitter offset.
            if (camJitter != null && camJitter._isJittering == true)
            {
                _endPos = Game.Graphics.GraphicsDevice.Viewport.Unproject(_endPos, proj, Matrix.CreateLookAt(camJitter._originalPosition, camJitter._originalAt, Game.GameState.Camera.Up), Matrix.Identity);
            }
            else
            {
                // Unprojecting screen depth 0 gives the point on the near plane under that pixel.
                _endPos = Game.Graphics.GraphicsDevice.Viewport.Unproject(_endPos, proj, Game.GameState.Camera.View, Matrix.Identity);
            }
            


            //The value at X and Y determines how far the vector will be projected into the screen
            _endPos *= _endPos.Z;
            // After the near-plane point is scaled by its own Z, Z is dropped so the target lies
            // on the Z = 0 plane like the other overload's.
            _endPos.Z = 0;

            if (_endPos == Owner.Position)
            {
                _changeMovement = false;
            }

            // Direction and speed are derived only after the end point is known, so _speed is
            // again total distance over frames.
            _direction = _endPos - _startPos;
            _distance = _direction.Length();
            _direction.Normalize();
            _speed = _distance / _totalTime;
        }

        public override void Update()
        {
            base.Update();
            if (_changeMovement)
            {
                if (_curTime <= 1)
                {
                    float stepSpeed;
                    float ramp = _easeInEaseOut;

                    // Deceleration lasts as long as acceleration: it starts at 1 - ramp and runs
                    // to 1.
                    float decelStart = 1 - ramp;

                    //Normalizing the speed
                    float peakScale;

                    // ramp is the fraction of the move spent speeding up and slowing down.
                    // peakScale scales the peak speed; when ramp is 0 it is 1.
                    if (ramp == 0)
                    {
                        peakScale = 1;
                    }
                    else
                    {
                        // Since decelStart equals 1 - ramp this is 1 / (1 - ramp), which keeps the
                        // profile's mean at _speed; e.g. ramp 0.25 gives 2 / 1.5 = 1.333, and the
                        // unit-height trapezoid's area is 0.125 + 0.5 + 0.125 = 0.75, times 1.333
                        // gives 1.
                        peakScale = 2 / ((1 - ramp) + decelStart);
                    }

                    // acceleration zone
                    if (_curTime <= ramp)
                    {
                        if (ramp > 0)
                        {
                            // Speed ramps up linearly to peakScale * _speed by the time _curTime
                            // reaches ramp.
                            stepSpeed = peakScale * _speed * _curTime / ramp;
                        }
                        else
                        {
                            // With no ramp, only the first frame, where _curTime is still 0, lands
                            // here and runs at plain _speed.
                            stepSpeed = _speed;
                        }
                    }

                    // deceleration zone
                    else if (_curTime >= decelStart)
                    {
                        // Speed falls linearly to zero as _curTime goes from decelStart to 1.
                        stepSpeed = peakScale * _speed * (1 - _curTime) / (1 - decelStart);
                    }

                    //constant speed zone
                    else
                    {
                        stepSpeed = peakScale * _speed;
                    }
                    // The boss is moved through the physics component rather than by setting
                    // Position, so it reaches _endPos exactly only through the snap below.
                    Owner.Physics.AddForce(_direction * stepSpeed);
                    // E.g. frames 60 adds 1/60 per Update, so progress passes 1 after about 60
                    // forces.
                    _curTime += 1 / _totalTime;
                }
                else
                {
                    _changeMovement = false;
                }
                
                // A move of one frame or less skips easing and places the boss on the end point at
                // once.
                if (_totalTime <= 1)
                {
                    Owner.Position = _endPos;
                }

                // Once the easing is over, the boss is put exactly on the end point.
                if (_curTime >= 1)
                {
                    Owner.Position = _endPos;
                }
            }
        }

        /// <summary>
        /// comp must be a BossMovement; every field is copied, so a move in progress continues from
        /// the same point in the copy.
        /// </summary>
        public override void Clone(Components.Component comp)
        {
            BossMovement bossMovement = comp as BossMovement;
            _endPos = bossMovement._endPos;
            _startPos = bossMovement._startPos;
            _direction = bossMovement._direction;
            _easeInEaseOut = bossMovement._easeInEaseOut;
            _curTime = bossMovement._curTime;
            _totalTime = bossMovement._totalTime;
            _speed = bossMovement._speed;
            _distance = bossMovement._distance;
            _changeMovement = bossMovement._changeMovement;
        }

        /// <summary>
        /// Clears all motion state so a pooled component starts with no move armed.
        /// </summary>
        public override void Recycle()
        {
            base.Recycle();
            _speed = 0;
            _distance = 0;
            _direction = Vector3.Zero;
            _startPos = Vector3.Zero;
            _endPos = Vector3.Zero;
            _totalTime = 0;
            _easeInEaseOut = 0;
            _curTime = 0;
            _changeMovement = false;
        }
    }
}
