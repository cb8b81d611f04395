/*
 * Fades a sound's volume in a straight line from StartVolume to EndVolume over Duration seconds of
 * game time, beginning at StartTime. Each Update call sets the volume for the current time and
 * returns true while the fade is still running. Once the fade has passed, Update sets the end
 * volume and returns false; when that end volume is zero, it stops the sound and drops it instead.
 * The NAudio subclass does the same on an NAudioContainer and can report which container it fades.
 */
using Microsoft.Xna.Framework.Audio;
using System;

namespace MonoProtoFramework
{
    public class SoundToControl
    {
        public float StartVolume;
        public float EndVolume;
        public double Duration;
        public double StartTime;
        public SoundEffectInstance Sound;

        internal virtual bool Update()
        {
            if (StartTime + Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                if (EndVolume == 0.0f)
                {
                    Sound.Stop();
                    Sound = null;
                }
                else
                {
                    Sound.Volume = EndVolume;
                }

                return false;
            }
            else
            {
                // This is a linear blend: with StartVolume 0, EndVolume 1 and Duration 2, at 0.5
                // seconds after StartTime it gives 0 + 0.25 × 1 = 0.25.
                Sound.Volume = StartVolume + (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / Duration) * (EndVolume - StartVolume);
            }
            return true;
        }

        /// <summary>
        /// Only the NAudio subclass can match a container; a plain sound never does.
        /// </summary>
        internal virtual bool UsingThisSound(NAudioContainer inSound)
        {
            return false;
        }

        public override string ToString()
        {
            return String.Format("Start {0}, End {1}, Duration {2}, Current {3}", StartVolume, EndVolume, Duration, Sound.Volume);
        }
    }

    public class NAudioSoundToControl : SoundToControl
    {
        public NAudioContainer sound;

        internal override bool Update()
        {
            if (StartTime + Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                if (EndVolume == 0.0f)
                {
                    sound.Stop();
                    sound = null;
                }
                else
                {
                    sound.SetVolume(EndVolume);
                }

                return false;
            }
            else
            {
                sound.SetVolume(StartVolume + (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime) / Duration) * (EndVolume - StartVolume));
            }
            return true;
        }

        internal override bool UsingThisSound(NAudioContainer inSound)
        {
            return sound == inSound;
        }

        public override string ToString()
        {
            return String.Format("Start {0}, End {1}, Duration {2}, Current {3}", StartVolume, EndVolume, Duration, sound.VolumeControl.Volume);
        }
    }
}
