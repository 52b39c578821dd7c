using Microsoft.Xna.Framework.Audio;

namespace GalvaNia
{
    public static class Sound
    {
        /// <summary>
        /// Initialize must run before Play, Stop or Update. Otherwise these fields are null.
        /// </summary>
        private static AudioEngine engine;      // The audio engine, interfaces with the wave bank and the soundbank
        private static WaveBank wavebank;       // This holds the wave files used by this game
        private static SoundBank soundbank;     // The soundbank holds the cues and waves to play

        /// <summary>
        /// Plays the associated cue given its name.
        /// </summary>
        /// <param name="name">The name of the cue.</param>
        /// <returns>The cue that is playing.</returns>
        public static Cue Play(string name)
        {
            Cue cue = soundbank.GetCue(name);
            cue.Play();
            return cue;
        }

        public static void Stop(Cue cue)
        {
            cue.Stop(AudioStopOptions.Immediate);
        }

        public static void Initialize()
        {
            // The wave bank and sound bank need this engine, so it is created first.
            engine = new AudioEngine(@"googlysound.xgs");
            wavebank = new WaveBank(engine, "Wave Bank.xwb");
            soundbank = new SoundBank(engine, "Sound Bank.xsb");
            // Set master volume here. Dude sounds are too loud.
            engine.GetCategory("Default").SetVolume(0.4f);
        }

        public static void Update()
        {
            // Call this once per frame so that cues keep playing and advancing.
            engine.Update();
        }

        public static void Shutdown()
        {
            // Disposes the banks first and the engine last, in the reverse order of creation.
            soundbank.Dispose();
            wavebank.Dispose();
            engine.Dispose();
        }
    }
}
