/*
 * Message of type OWNER_ACTIVE_CHANGE that carries whether the owning entity is now active.
 */
using Aether.Components;

namespace Aether.CmpMessages
{
	class MsgEntityActiveChange : CmpMessage
	{

		public bool _entityIsActive;


		public MsgEntityActiveChange(bool entityIsActive)
			: base(MsgType.OWNER_ACTIVE_CHANGE)
		{
			_entityIsActive = entityIsActive;
		}
	}
}
