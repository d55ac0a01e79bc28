using System;
using Aether.CmpMessages;

namespace Aether.Components
{


	/// <summary>
	/// Attached to any items that are recycled when they leave the window
	/// </summary>
	public class OutsideWindowDeactivator : Component
	{

		private CmpMessage _msgDie = new CmpMessage(MsgType.DIE);



		public OutsideWindowDeactivator()
			: base(CmpType.OUTSIDE_WINDOW_DEACTIVATOR)
		{ }



		public override void Update()
		{
			base.Update();
			// Anything not fully inside the boundary, including intersecting it, counts as
			// outside.
			if (Owner.Game.GameState.Camera.BulletBoundry.Contains(Owner.SceneObject.Local.Translation)
				!= Microsoft.Xna.Framework.ContainmentType.Contains &&
				!Owner._doNotRecycle)
			{
				// DIE goes out before recycling so other components can react while the owner is
				// still intact.
				Owner.ProcessMessage(_msgDie);
				Owner.Recycle();
			}
		}


		/// <summary>
		/// Holds no per-instance settings, so nothing needs copying.
		/// </summary>
		public override void Clone(Component comp)
		{
		}
	}
}
