// Stand-in for XACT audio in XNA 3.1 (the engine and the sound device): the engine, wave bank,
// sound bank and categories open without files, and cues play nothing.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored }

    public class AudioCategory
    {
        public void SetVolume(float volume) { }
    }

    public class AudioEngine
    {
        public AudioEngine(string settingsFile) { }

        public AudioCategory GetCategory(string name) { return new AudioCategory(); }
        public void SetGlobalVariable(string name, float value) { }
        public void Update() { }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string waveBankFilename) { }
    }

    public class SoundBank
    {
        public SoundBank(AudioEngine audioEngine, string filename) { }

        public Cue GetCue(string name) { return new Cue(); }
        public void PlayCue(string name) { }
    }

    public class Cue : IDisposable
    {
        internal Cue() { }

        public void Play() { }
        public void Stop(AudioStopOptions options) { }
        public void Dispose() { }
    }
}
