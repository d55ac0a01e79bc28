/*
 * Renderable whose Create and Draw do nothing; SetFakeRenderable only copies the owner's active
 * flag, so nothing is drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Aether.Renderables;

namespace Aether.Components
{
	public class FakeRederable : Renderable
	{
		public FakeRederable() : base()
		{
		}

		public void SetFakeRenderable()
		{
			IsActive = Owner.IsActive;
		}

		public override void Create()
		{
		}

		public override void Draw()
		{
		}
	}
}
