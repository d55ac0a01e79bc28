/*
 * Carries a MsgType to components; the type is also rewritten later through Type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Aether.CmpMessages;

namespace Aether.CmpMessages
{
    public class MsgMovement: CmpMessage
    {
        public MsgMovement(MsgType moveDirection)
            : base(moveDirection)
        {}
    }
}
