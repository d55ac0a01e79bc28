using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Aether;
using Aether.CmpMessages;
namespace Aether.Components
{
	/// <summary>
	/// Turns gamepad one's state into movement messages for the owning entity every frame.
	/// </summary>
	public class PlayerXboxController : Component
	{
		/// <summary>
		/// One message object is reused for every send, so a receiver must not keep a reference to
		/// it past ProcessMessage.
		/// </summary>
		MsgMovement msgMovement = new MsgMovement(MsgType.NONE);
		
		public PlayerXboxController()
			: base(CmpType.PLAYER_XBOX_CONTROLLER)
		{
		}

		public override void Update()
		{
			base.Update();
			
			GamePadState gpState = GamePad.GetState(0);
			
			// Any nonzero stick value counts as input; no dead zone is applied here.
			Vector2 thumbStickInput = gpState.ThumbSticks.Left;
			
			// do the X button first since it doesn't cancel out any other moves, only modifies other moves
			if (gpState.IsButtonDown(Buttons.X))
			{
				msgMovement.Type = MsgType.MOVE_FOCUS;
				Owner.ProcessMessage(msgMovement);
			}
			
			// Set when a left, right or down move is sent; an up move alone does not set it, so
			// MOVE_NONE still follows up-only input.
			bool setNone = false;
			// handles moving left and right
			if (gpState.DPad.Left == ButtonState.Pressed 
				|| thumbStickInput.X < 0)
			{
				setNone = true;
				msgMovement.Type = MsgType.MOVE_LEFT;
				Owner.ProcessMessage(msgMovement);
			}
			else if (gpState.DPad.Right == ButtonState.Pressed 
				|| thumbStickInput.X > 0)
			{
				setNone = true;
				msgMovement.Type = MsgType.MOVE_RIGHT;
				Owner.ProcessMessage(msgMovement);
			}
			
			// handles moving up and down (will NOT handle both up and down)
			if (gpState.DPad.Up == ButtonState.Pressed
				|| thumbStickInput.Y > 0)
			{
				msgMovement.Type = MsgType.MOVE_UP;
				Owner.ProcessMessage(msgMovement);
			}
			else if (gpState.DPad.Down == ButtonState.Pressed
				|| thumbStickInput.Y < 0)
			{
				setNone = true;
				msgMovement.Type = MsgType.MOVE_DOWN;
				Owner.ProcessMessage(msgMovement);
			}
			
			// this will make sure that an attempt to move was made this frame, so the player doesn't slide
			if (!setNone)
			{
				// Sent only when no tracked direction was pushed, so the owner can stop movement
				// rather than keep the last move.
				msgMovement.Type = MsgType.MOVE_NONE;
				Owner.ProcessMessage(msgMovement);
			}
			
			// handles shooting
			if (gpState.IsButtonDown(Buttons.A))
			{
				// Sent every frame A is held, not only on the press.
				msgMovement.Type = MsgType.SHOOT;
				Owner.ProcessMessage(msgMovement);
			}
			
			if (Util.IsTriggered(Buttons.B))
			{
			}
		}
	}
}
