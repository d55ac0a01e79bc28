/*
 * Each update, reads the keyboard and turns it into messages sent to the owning entity through
 * Owner.ProcessMessage. One message object is reused, and its Type is overwritten before each
 * send. Focus and shooting each have a latch that a fresh key press flips (S/O for focus, A for
 * shooting) and that holding the matching hold keys clears. The horizontal and vertical axes are
 * checked separately, so one update can send two movement messages, or MOVE_NONE when no arrow key
 * is down. Bombing fires on X or Q through Util.IsTriggered.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Aether.Renderables;

namespace Aether.Components
{
    //  Currently there is only one instance of this component.
    //  Game.Input will only send input from device 1
    public class PlayerKeyboardController : Component
    {
        /// <summary>
        /// Latch flipped by a fresh A press; while it is true, SHOOT is sent every update even with
        /// no fire key held.
        /// </summary>
        private bool _toggleShoot = false;
        /// <summary>
        /// Latch flipped by a fresh S or O press; while it is true, MOVE_FOCUS is sent every update
        /// even with Shift up.
        /// </summary>
        private bool _toggleFocus = false;
        
        /// <summary>
        /// The one message instance sent for every event. A receiver that kept the reference would
        /// see its Type change on the next send within the same update.
        /// </summary>
        CmpMessages.MsgMovement _msgMovement = new CmpMessages.MsgMovement(CmpMessages.MsgType.NONE);

        public PlayerKeyboardController()
            : base(CmpType.PLAYER_KEYBOARD_CONTROLLER)
        { }

        public override void Update()
        {
            base.Update();

            // A key counts as newly pressed when it is down here but not down in
            // Game._prevKeyboardState.
            KeyboardState keyboardState = Keyboard.GetState();

            //  Must do this before checking for new input
            if (keyboardState.IsKeyDown(Keys.S) && !Game._prevKeyboardState.IsKeyDown(Keys.S) || 
                keyboardState.IsKeyDown(Keys.O) && !Game._prevKeyboardState.IsKeyDown(Keys.O))
            {
                // Because S and O are ORed, pressing both fresh in the same update flips the latch
                // once, not twice.
                _toggleFocus = !_toggleFocus;
            }
            if (keyboardState.IsKeyDown(Keys.LeftShift) || keyboardState.IsKeyDown(Keys.RightShift) || _toggleFocus)
            {
                _msgMovement.Type = CmpMessages.MsgType.MOVE_FOCUS;
                Owner.ProcessMessage(_msgMovement);
            }
            // Holding Shift clears the latch, so focus ends when Shift is released, even if S or O
            // had turned it on.
            if (keyboardState.IsKeyDown(Keys.LeftShift) || keyboardState.IsKeyDown(Keys.RightShift))
                _toggleFocus = false;

            bool isMoving = false;
            // Left wins when Left and Right are both held. The vertical check below is
            // independent, so Left+Up sends MOVE_LEFT and then MOVE_UP in one update.
            if (keyboardState.IsKeyDown(Keys.Left))
            {
                isMoving = true;
                _msgMovement.Type = CmpMessages.MsgType.MOVE_LEFT;
                Owner.ProcessMessage(_msgMovement);
            }
            else if (keyboardState.IsKeyDown(Keys.Right))
            {
                isMoving = true;
                _msgMovement.Type = CmpMessages.MsgType.MOVE_RIGHT;
                Owner.ProcessMessage(_msgMovement);
            }

            if (keyboardState.IsKeyDown(Keys.Up))
            {
                isMoving = true;
                _msgMovement.Type = CmpMessages.MsgType.MOVE_UP;
                Owner.ProcessMessage(_msgMovement);
            }
            else if (keyboardState.IsKeyDown(Keys.Down))
            {
                isMoving = true;
                _msgMovement.Type = CmpMessages.MsgType.MOVE_DOWN;
                Owner.ProcessMessage(_msgMovement);
            }

            // Reached only when no arrow key sent a movement message in this update.
            if (!isMoving)
            {
                _msgMovement.Type = CmpMessages.MsgType.MOVE_NONE;
                Owner.ProcessMessage(_msgMovement);
            }
            
            //  Still need to process message if trigger was kept down for shooting immediately after
            //  powering up to level.
            //  Check for new~ button down
            if (keyboardState.IsKeyDown(Keys.A) && !Game._prevKeyboardState.IsKeyDown(Keys.A))
            {
                _toggleShoot = !_toggleShoot;
            }
            if (keyboardState.IsKeyDown(Keys.Z) || keyboardState.IsKeyDown(Keys.Space) || keyboardState.IsKeyDown(Keys.OemSemicolon) || _toggleShoot)
            {
                _msgMovement.Type = CmpMessages.MsgType.SHOOT;
                Owner.ProcessMessage(_msgMovement);
            }
            // Holding any fire key clears the shoot latch, so shooting stops when the key is
            // released.
            if (keyboardState.IsKeyDown(Keys.Z) || keyboardState.IsKeyDown(Keys.Space) || keyboardState.IsKeyDown(Keys.OemSemicolon))
                _toggleShoot = false;

            // Unlike focus and shooting, bombing has no latch. It sends BOMB only on the update
            // where X or Q triggers.
            if (Util.IsTriggered(Keys.X) || Util.IsTriggered(Keys.Q))
            {
                _msgMovement.Type = CmpMessages.MsgType.BOMB;
                Owner.ProcessMessage(_msgMovement);
            }
        }
    }
}
