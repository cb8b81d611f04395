using System.Collections.Generic;

using MonoProtoFramework;
using MonoProtoFramework.Audio;

namespace TopDownEditor
{
    /// <summary>
    /// Music of the play state: the level's music, and temporary music (events, songs, trigger
    /// areas) that takes over from it and hands back when it fades. Fades step once a frame from
    /// UpdateMusic.
    /// </summary>
    public partial class GameStatePlayGame
    {
        public static NAudioContainer music;
        public static NAudioContainer tempMusic;
        public static NAudioContainer TitleSound;
        public static NAudioContainer mineAmbient;
        /// <summary>
        /// False keeps the music playing over the next level's start instead of its own.
        /// </summary>
        public static bool PlayNewMusic = true;
        /// <summary>
        /// Brings the level music back once the temporary music has played out.
        /// </summary>
        public static bool resumeMusicOnEnd = false;

        private static string currentMusicName = "";
        private const float MUSIC_FADE_PER_FRAME = 0.01f;

        private class MusicFade
        {
            public float Target;
            public OnEndVolumeZero OnZero;
        }
        private static Dictionary<NAudioContainer, MusicFade> musicFades = new Dictionary<NAudioContainer, MusicFade>();

        /// <summary>
        /// Plays the named track as the level music.
        /// </summary>
        /// <param name="switchInstantly">The music playing stops at once instead of fading out.</param>
        /// <param name="fadeIn">The new track rises from silence.</param>
        /// <param name="restartIfSame">The track starts again even when it is already playing.</param>
        /// <param name="looping">The track repeats.</param>
        public static void SwitchMusic(string musicName, bool switchInstantly = false, bool fadeIn = false, bool restartIfSame = false, bool looping = true)
        {
            if (musicName == currentMusicName && music != null && !restartIfSame)
            {
                return;
            }
            if (music != null)
            {
                if (switchInstantly || !music.ValidAudioFileLoaded)
                {
                    StopContainer(music);
                }
                else
                {
                    FadeContainer(music, 0, OnEndVolumeZero.Stop);
                }
            }
            currentMusicName = musicName;
            music = new NAudioContainer() { InitialVolume = fadeIn ? 0 : ConfigSetup.GetMusicVolume(), Looping = looping ? LoopingState.Loop : LoopingState.None };
            NAudioMusicManager.PlayPackagedMusicThreaded(NAudioMusicManager.GetMusicID(musicName), music);
            if (fadeIn)
            {
                FadeContainer(music, ConfigSetup.GetMusicVolume(), OnEndVolumeZero.DoNothing);
            }
        }

        /// <summary>
        /// Loads the named track and plays it as temporary music.
        /// </summary>
        /// <param name="restart">A track already playing as the temporary music starts again.</param>
        public static void SwitchInTempMusic(string musicName, bool switchInstantly, bool looping = false, bool fadeIn = false, bool restart = false)
        {
            if (tempMusic != null && tempMusic.FileName == musicName + ".ogg" && !restart)
            {
                return;
            }
            NAudioContainer container = new NAudioContainer() { InitialVolume = fadeIn ? 0 : ConfigSetup.GetMusicVolume(), Looping = looping ? LoopingState.Loop : LoopingState.None, actionOnZeroVolume = OnEndVolumeZero.StopActive };
            NAudioMusicManager.PlayPackagedMusicThreaded(NAudioMusicManager.GetMusicID(musicName), container);
            TakeOverWithTempMusic(container, switchInstantly, fadeIn);
        }

        /// <summary>
        /// Plays a cached track as temporary music; one not yet loaded starts once it has.
        /// </summary>
        public static void SwitchInTempMusic(NAudioContainer container, bool switchInstantly = true, bool fadeIn = false)
        {
            if (container == tempMusic)
            {
                return;
            }
            if (container.ValidAudioFileLoaded)
            {
                container.SetVolume(fadeIn ? 0 : container.InitialVolume);
                container.Play();
            }
            TakeOverWithTempMusic(container, switchInstantly, fadeIn);
        }

        private static void TakeOverWithTempMusic(NAudioContainer container, bool switchInstantly, bool fadeIn)
        {
            if (tempMusic != null && tempMusic != container)
            {
                StopContainer(tempMusic);
            }
            tempMusic = container;
            musicFades.Remove(container);
            if (fadeIn)
            {
                FadeContainer(container, container.InitialVolume > 0 ? container.InitialVolume : ConfigSetup.GetMusicVolume(), OnEndVolumeZero.DoNothing);
            }
            if (music != null)
            {
                if (switchInstantly)
                {
                    PauseContainer(music);
                }
                else
                {
                    FadeContainer(music, 0, OnEndVolumeZero.ResumeCache);
                }
            }
        }

        /// <summary>
        /// Fades the temporary music out, doing its actionOnZeroVolume when silent, and brings
        /// the level music back in.
        /// </summary>
        public static void FadeTempMusicAndResumeLevelMusic()
        {
            if (tempMusic != null)
            {
                FadeContainer(tempMusic, 0, tempMusic.actionOnZeroVolume);
            }
            FadeInMusic();
        }

        public static void FadeOutMusic()
        {
            if (music != null)
            {
                FadeContainer(music, 0, OnEndVolumeZero.Stop);
            }
        }

        public static void FadeInMusic()
        {
            if (music != null)
            {
                if (music.ValidAudioFileLoaded && music.PlayState != NAudio.Wave.PlaybackState.Playing)
                {
                    music.SetVolume(0);
                    music.Play();
                }
                FadeContainer(music, ConfigSetup.GetMusicVolume(), OnEndVolumeZero.DoNothing);
            }
        }

        /// <summary>
        /// Stops the level music and the temporary music at once.
        /// </summary>
        public static void StopMusic()
        {
            if (music != null)
            {
                StopContainer(music);
            }
            if (tempMusic != null)
            {
                StopContainer(tempMusic);
                tempMusic = null;
            }
        }

        /// <summary>
        /// Forgets which track is the level music, so the next level starts its own even if it is
        /// the same.
        /// </summary>
        public static void ClearMusicID()
        {
            currentMusicName = "";
        }

        /// <summary>
        /// Starts the current level's region music, unless PlayNewMusic was turned off for this
        /// level start.
        /// </summary>
        public static void StartMusicForLevel()
        {
            if (!PlayNewMusic)
            {
                PlayNewMusic = true;
                return;
            }
            if (currentMap != null && Overview != null && Overview.MapLookup.TryGetValue(GetCurrentMapID(), out OverviewMap level) && level.HasMusic())
            {
                SwitchMusic(level.GetRegionMusic());
            }
        }

        internal static void FadeContainer(NAudioContainer container, float target, OnEndVolumeZero onZero)
        {
            musicFades[container] = new MusicFade() { Target = target, OnZero = onZero };
        }

        private static void StopContainer(NAudioContainer container)
        {
            musicFades.Remove(container);
            if (container.WaveOut != null)
            {
                container.Stop();
            }
        }

        private static void PauseContainer(NAudioContainer container)
        {
            musicFades.Remove(container);
            if (container.WaveOut != null)
            {
                container.WaveOut.Pause();
            }
        }

        /// <summary>
        /// Steps each fade and acts when one reaches silence; temporary music that has played out
        /// hands back to the level music when resumeMusicOnEnd is set.
        /// </summary>
        private static void UpdateMusic()
        {
            NAudioMusicManager.Update();
            if (tempMusic != null && tempMusic.ValidAudioFileLoaded && tempMusic.Looping == LoopingState.None && tempMusic.PlayState == NAudio.Wave.PlaybackState.Stopped && !musicFades.ContainsKey(tempMusic) && resumeMusicOnEnd)
            {
                tempMusic = null;
                resumeMusicOnEnd = false;
                FadeInMusic();
            }
            foreach (KeyValuePair<NAudioContainer, MusicFade> pair in new List<KeyValuePair<NAudioContainer, MusicFade>>(musicFades))
            {
                NAudioContainer container = pair.Key;
                if (!container.ValidAudioFileLoaded)
                {
                    continue;
                }
                float volume = container.VolumeControl.Volume;
                float step = pair.Value.Target > volume ? MUSIC_FADE_PER_FRAME : -MUSIC_FADE_PER_FRAME;
                volume = System.Math.Abs(pair.Value.Target - volume) <= MUSIC_FADE_PER_FRAME ? pair.Value.Target : volume + step;
                container.SetVolume(volume);
                if (volume != pair.Value.Target)
                {
                    continue;
                }
                musicFades.Remove(container);
                if (volume > 0)
                {
                    continue;
                }
                switch (pair.Value.OnZero)
                {
                    case OnEndVolumeZero.Stop:
                        container.Stop();
                        break;
                    case OnEndVolumeZero.StopActive:
                    case OnEndVolumeZero.StartQueued:
                        container.Stop();
                        if (container == tempMusic)
                        {
                            tempMusic = null;
                        }
                        break;
                    case OnEndVolumeZero.ResumeCache:
                        container.WaveOut.Pause();
                        if (container == tempMusic)
                        {
                            tempMusic = null;
                        }
                        break;
                }
            }
        }
    }
}
