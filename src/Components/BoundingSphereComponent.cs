/*
 * Reacts to lifecycle messages and offers a debug visibility toggle for its owning entity. A DIE
 * or RECYCLED message recycles the owner, and each update a fresh F4 press flips the owner's
 * renderable on or off.
 */
using System;
using Aether.CmpMessages;
using Aether.GameEntities;
using Aether.Renderables;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Aether.Components
{
    public class BoundingSphereComponent : Component
    {
        public BoundingSphereComponent()
            : base(CmpType.BOUNDING_SPHERE_COMPONENT)
        {
        }

        public override bool ProcessMessage(CmpMessage msg)
        {
            bool success = base.ProcessMessage(msg);
            // Both handled message types recycle the owner and report the message as handled,
            // whatever the base call returned.
            switch (msg.Type)
            {
                case MsgType.DIE:
                    this.Owner.Recycle();
                    return true;
                case MsgType.RECYCLED:
                    this.Owner.Recycle();
                    return true;
            }
            return success;
        }

        public override void Update()
        {
            base.Update();

            //for debugging purposes
            if (Game._keyboardState.IsKeyDown(Keys.F4) && Game._keyboardState.IsKeyDown(Keys.F4) != Game._prevKeyboardState.IsKeyDown(Keys.F4))
            {
                // This runs only on the frame F4 goes from up to down, so holding the key flips
                // visibility once; the owner is expected to have a RENDERABLE component.
                Owner.GetComponent(CmpType.RENDERABLE).IsActive = !Owner.GetComponent(CmpType.RENDERABLE).IsActive;
            }
        }

        public override void Clone(Component comp)
        {
        }
    }
}
