using Aether.CmpMessages;

namespace Aether.Components
{
	/// <summary>
	/// Counts its owner's life down and sends DIE, then recycles the owner, when it runs out.
	/// </summary>
	public class LifeTimer : Component
	{
		private CmpMessage _msgDie = new CmpMessage(MsgType.DIE);
		private int _lifeLeft;
		private int _decrement;

		public LifeTimer()
			: base(CmpType.LIFE_TIMER)
		{ }

		/// <summary>
		/// The owner lives for lifeTime / decrement updates: (200, 1) gives 200.
		/// </summary>
		public void SetLifeTimer(int lifeTime, int decrement)
		{
			_lifeLeft = lifeTime;
			_decrement = decrement;
		}

		public override void Update()
		{
			base.Update();
			_lifeLeft -= _decrement;
			if (_lifeLeft <= 0)
			{
				Owner.ProcessMessage(_msgDie);
				Owner.Recycle();
			}
		}

		public override void Clone(Component comp)
		{
			LifeTimer timer = comp as LifeTimer;
			_lifeLeft = timer._lifeLeft;
			_decrement = timer._decrement;
		}
	}
}
