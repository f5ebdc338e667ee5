// Stand-in for XNA Framework 3.1, namespace Microsoft.Xna.Framework.Audio (XACT).
// Plain stand-in: silent. No settings or bank file is read; cues play nothing.
// Only the members the game calls are here.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public class AudioEngine : IDisposable
    {
        public AudioEngine(string settingsFile) { }
        public void Update() { }
        public void Dispose() { }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { }
        public void Dispose() { }
    }

    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename) { }
        public void PlayCue(string name) { }
        public void Dispose() { }
    }
}
