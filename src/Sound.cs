/*
 * Loads one XACT audio engine with its wave and sound banks, plays cues by enum value, and keeps
 * one background song that switches between menu and race music. Initialize must run before any
 * other call, since it creates the banks and starts the menu song. Update must be called regularly
 * for the engine to advance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Spacewar
{
    public static class Sound
    {
        static AudioEngine engine;
        static WaveBank wavebank;
        static SoundBank soundbank;
        static bool menuSong = true;
        static Cue song;

        /// <summary>
        /// Indexed by (int)Sounds, so the enum's order must match this array.
        /// </summary>
        static string[] cueNames =
        {   
            "RunSong",
            "MenuSong",
        };

        public static Cue Play(Sounds sound)
        {
            Cue cue = soundbank.GetCue(cueNames[(int)sound]);
            cue.Play();
            return cue;
        }

        /// <summary>
        /// Plays the cue without handing it back, unlike Play, so the caller cannot stop it later.
        /// </summary>
        public static void PlayCue(Sounds sound)
        {
            soundbank.PlayCue(cueNames[(int)sound]);
        }

        public static void Update()
        {
            engine.Update();
        }
        public static void PlayMenuMusic()
        {
            
            // The menuSong flag turns repeat calls into no-ops, so the song is not restarted while
            // it is already playing.
            if (!menuSong)
            {                
				Sound.Stop(song);
                song = Sound.Play(Sounds.MenuSong);
                menuSong = true;
            }
        }

        public static void PlayRaceMusic()
        {
            if (menuSong)
            {                
				Sound.Stop(song);
                song = Sound.Play(Sounds.RunSong);
                menuSong = false;
            }
        }

        public static void Stop(Cue cue)
        {
            cue.Stop(AudioStopOptions.Immediate);
        }

        public static void Initialize()
        {
            engine = new AudioEngine(RunnerGame.Settings.MediaPath + "audio\\Runner.xgs");
            wavebank = new WaveBank(engine, RunnerGame.Settings.MediaPath + "audio\\Runner.xwb");
            soundbank = new SoundBank(engine, RunnerGame.Settings.MediaPath + "audio\\Runner.xsb");
            song = Play(Sounds.MenuSong);
            menuSong = true;
        }

        /// <summary>
        /// Disposes the banks before the engine that created them, the reverse of Initialize's
        /// order.
        /// </summary>
        public static void Shutdown()
        {
            soundbank.Dispose();
            wavebank.Dispose();
            engine.Dispose();
        }
    }
}
