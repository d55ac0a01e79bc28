namespace Aether.GameEntities
{
	/// <summary>
	/// An absolute or sequential number, used by ActionComponents.
	/// </summary>
	public struct Number
	{
		/// <summary>
		/// The value (or minValue for randoms).
		/// </summary>
		public float Value1;
		
		/// <summary>
		/// The maxValue (only used for randoms).
		/// </summary>
		public float Value2;
		
		/// <summary>
		/// Creates an absolute Number.
		/// </summary>
		/// <param name="value">The value.</param>
		public Number(float value)
		{
			Value1 = value;
			// Both bounds are equal, so a random pick from this range always returns the value.
			Value2 = value;
		}
		
		/// <summary>
		/// Creates a random Number.
		/// </summary>
		/// <param name="value1">The min value.</param>
		/// <param name="value2">The max value.</param>
		public Number(float value1, float value2)
		{
			Value1 = value1;
			Value2 = value2;
		}
	}
}
