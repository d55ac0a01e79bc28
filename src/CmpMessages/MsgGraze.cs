/*
 * A GRAZED message that carries the entity that was grazed with; that entity can still be set
 * after construction.
 */
using Aether.GameEntities;

namespace Aether.CmpMessages
{
    public class MsgGraze : CmpMessage
    {
        private Entity _grazedWith;
        public MsgGraze(Entity grazedWith) : base(MsgType.GRAZED)
        {
            _grazedWith = grazedWith;
        }

        public Entity GrazedWith
        {
            get { return _grazedWith; }
            set { _grazedWith = value; }
        }
    }
}
