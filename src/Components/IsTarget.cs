namespace Aether.Components
{
	/// <summary>
	/// Marks its owner as a numbered target that homing shots and aimed scripts can look up
	/// through GameState.GetEntityTarget.
	/// </summary>
	public class IsTarget : Component
	{
		private int _targetNumber;

		public int TargetNumber
		{
			get { return _targetNumber; }
		}

		public IsTarget()
			: base(CmpType.IS_TARGET)
		{ }

		public void SetTargetNumber(int targetNumber)
		{
			_targetNumber = targetNumber;
		}

		public override void Clone(Component comp)
		{
			_targetNumber = (comp as IsTarget)._targetNumber;
		}
	}
}
