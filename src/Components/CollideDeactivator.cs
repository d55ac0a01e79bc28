using Aether.CmpMessages;

namespace Aether.Components
{
	/// <summary>
	/// Attached to bullets that are recycled when they hit something
	/// </summary>
	public class CollideDeactivator : Component
	{
		public CollideDeactivator()
			: base(CmpType.COLLIDE_DEACTIVATOR)
		{ }

		public override bool ProcessMessage(CmpMessage msg)
		{
			bool handled = base.ProcessMessage(msg);
			// Bullets marked DoNotRecycle pass through what they hit.
			if (msg.Type == MsgType.COLLISION && !Owner._doNotRecycle)
			{
				Owner.Recycle();
				return true;
			}
			return handled;
		}

		/// <summary>
		/// Holds no per-instance settings, so nothing needs copying.
		/// </summary>
		public override void Clone(Component comp)
		{
		}
	}
}
