using Aether.CmpMessages;
using Aether.Components;

namespace Aether
{
	/// <summary>
	/// Global access to the running game; the first assigned game is kept
	/// </summary>
	public class GameHandle
	{

		private static AetherGame s_gameHandle;

		public static AetherGame Game
		{
			get { return s_gameHandle; }
			// Later assignments are ignored, so the game cannot be replaced once set, and null
			// never clears it.
			set { if (s_gameHandle == null) s_gameHandle = value; }
		}
	}
}
