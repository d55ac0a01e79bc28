/*
 * PLAYER_INVULNERABLE message carrying a frame count, readable and writable after construction.
 */
namespace Aether.CmpMessages
{
	public class MsgPlayerInvulnerable : CmpMessage
	{
		private int _frames;
		public MsgPlayerInvulnerable( int frames )
			: base( MsgType.PLAYER_INVULNERABLE )
		{
			_frames = frames;
		}

		public int Frames
		{
			get { return _frames; }
			set { _frames = value; }
		}
	}
}
