// Stand-in for XNA's XACT audio (AudioEngine, WaveBank, SoundBank, Cue): the sound banks
// (Content\Audio\GameSound.xgs, Wave Bank.xwb, Sound Bank.xsb) are missing and can only be built
// on Windows. It is silent; its cues keep their real state (prepared, playing, paused, stopped,
// disposed), a cue plays until it is stopped, as the game's looping music does, and, as in XNA,
// only a prepared cue can start playing.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public class AudioEngine : IDisposable
    {
        public AudioEngine(string settingsFile)
        {
        }

        public void Update()
        {
        }

        public void Dispose()
        {
        }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
        }

        public void Dispose()
        {
        }
    }

    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
        }

        /// <summary>
        /// A new cue, prepared and not yet playing.
        /// </summary>
        public Cue GetCue(string name)
        {
            return new Cue(name);
        }

        /// <summary>
        /// Fire and forget: the cue starts and is not handed back.
        /// </summary>
        public void PlayCue(string name)
        {
            GetCue(name).Play();
        }

        public void Dispose()
        {
        }
    }

    public class Cue : IDisposable
    {
        private enum CueState { Prepared, Playing, Paused, Stopped, Disposed }

        private CueState _state = CueState.Prepared;

        internal Cue(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public bool IsPrepared => _state == CueState.Prepared;
        public bool IsPlaying => _state == CueState.Playing || _state == CueState.Paused;
        public bool IsPaused => _state == CueState.Paused;
        public bool IsStopped => _state == CueState.Stopped;
        public bool IsDisposed => _state == CueState.Disposed;

        /// <summary>
        /// A paused cue counts as playing too. Only a prepared cue can play: one that has played
        /// cannot start again, and a disposed cue cannot play.
        /// </summary>
        public void Play()
        {
            if (_state == CueState.Disposed)
                throw new ObjectDisposedException(Name);
            if (_state != CueState.Prepared)
                throw new InvalidOperationException("The cue " + Name + " has already been played.");
            _state = CueState.Playing;
        }

        public void Pause()
        {
            if (_state == CueState.Playing)
                _state = CueState.Paused;
        }

        public void Resume()
        {
            if (_state == CueState.Paused)
                _state = CueState.Playing;
        }

        public void Stop(AudioStopOptions options)
        {
            if (_state != CueState.Disposed)
                _state = CueState.Stopped;
        }

        public void Dispose()
        {
            _state = CueState.Disposed;
        }
    }
}
