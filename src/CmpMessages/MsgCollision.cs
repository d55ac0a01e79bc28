/*
 * Message of type COLLISION that carries the entity involved in a collision; the entity can be
 * replaced after construction through the setter.
 */
using Aether.GameEntities; 
using Aether.CmpMessages;

namespace Aether.CmpMessages
{
     public class MsgCollision: CmpMessage
    {
         private Entity _collidedWith;
         public MsgCollision(Entity collidedWith)
             : base(MsgType.COLLISION)
         {
             _collidedWith = collidedWith;
         }

         public Entity CollidedWith
         {
             get { return _collidedWith; }
             set { _collidedWith = value; }
         }
    }
}
