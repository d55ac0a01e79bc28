using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content; 
using Microsoft.Xna.Framework.GamerServices; 
using Microsoft.Xna.Framework.Input; 

namespace Aether
{
	/// <summary>
	/// Wraps a single music Cue. Mute blocks Play and Stop but not Pause.
	/// </summary>
	public class MusicManager
	{
		private Cue _music;
		private bool _mute;

		public MusicManager()
		{
			_music = null;
		}

		public Cue Cue
		{
			get { return _music; }
			set { _music = value; }
		}

		public bool Mute
		{
			get { return _mute; }
			set { _mute = value; }
		}

		public void Play()
		{
			if (_music == null)
				return;
			if (!_mute)
			{
				// A stopped cue cannot play again, so a fresh one of the same name starts from the
				// beginning, as a prepared one does. A paused one continues where it was.
				if (_music.IsStopped)
					_music = GameHandle.Game.SoundBank.GetCue(_music.Name);
				if (_music.IsPrepared)
					_music.Play(); // simple play (no fade)
				else if (_music.IsPaused)
					_music.Resume();
			}
		}

		public void Stop()
		{
			if (_music != null && !_mute)
			{
				if (_music.IsPlaying)
					_music.Stop(AudioStopOptions.Immediate); // simple stop (no fade)
			}
		}

		public void Pause()
		{
			if (_music != null)
			{
				if (_music.IsPlaying)
					_music.Pause();
			}
		}

		public void ToggleMute()
		{
			// The flag flips even with no cue set, so a cue assigned later still respects it.
			_mute = !_mute;

			if (_music == null)
				return;
				
			if (_mute && _music.IsPlaying)
			{
				Pause();
			}
			
			if (!_mute && _music.IsPrepared || _music.IsStopped || _music.IsPaused)
			{
				Play();
			}
		}
	}
}
