/*
 * Defines two messages without data; the type alone, TAKE_DAMAGE or DIE, tells receiving
 * components what happened.
 */
using Aether.GameEntities;
using Microsoft.Xna.Framework;

namespace Aether.CmpMessages
{
    public class MsgTakeDamage : CmpMessage
    {
        public MsgTakeDamage() : base(MsgType.TAKE_DAMAGE)
        {
        }
    }

    public class MsgDie : CmpMessage
    {

        public MsgDie() : base(MsgType.DIE)
        {

        }
    }
}
