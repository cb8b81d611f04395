/*
 * Plays a looping positional sound for a parent object and fades its volume each frame according
 * to the player's distance. Init must supply the parent first; until then, or while Active is
 * false, Update only clears the sound reference. A cheap Manhattan distance checked against twice
 * the window width screens out far objects. Nearer objects use the true distance: playback starts
 * inside playerFalloffDistance, and the volume then moves by INC_AMOUNT per frame toward 0 beyond
 * the falloff, toward 1 inside playerMaxSoundDistance, or toward a linear ramp between the two.
 * Cleanup stops the sound and drops it.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace TopDownEditor
{
    public class Component_Audio
    {
        public string SoundName;
        /// <summary>
        /// Playback starts within this distance. The volume ramp between the two distances needs
        /// this value to be larger than playerMaxSoundDistance.
        /// </summary>
        public int playerFalloffDistance = 200;
        public int playerMaxSoundDistance = 100;
        /// <summary>
        /// Scales only the ramp target between the two distances. The full-volume branch still
        /// rises to 1.
        /// </summary>
        public float VolumePercent = 1f;
        public bool Active = true;

        ScriptableGameObject _parent;
        MonoProtoFramework.SoundManager.TrackedSound sound;

        /// <summary>
        /// Volume change per Update, so a full fade from 1 to 0 takes 200 frames.
        /// </summary>
        float INC_AMOUNT = 0.005f;
        public Component_Audio()
        {

        }
        /// <summary>
        /// Copies only the sound name and the two distances. VolumePercent and Active are back at
        /// their defaults, and no parent or sound is carried over.
        /// </summary>
        public Component_Audio(Component_Audio audioComponent)
        {
            this.playerFalloffDistance = audioComponent.playerFalloffDistance;
            this.playerMaxSoundDistance = audioComponent.playerMaxSoundDistance;
            this.SoundName = audioComponent.SoundName;
        }



        public void Init(ScriptableGameObject parent)
        {
            _parent = parent;
        }
        public void Update()
        {
            if (Active && _parent != null)
            {
                var ScreenDistance = Math.Abs(GameStatePlayGame.player.MovementComp.Location.Center.X - _parent.Location.Center.X) +
                    Math.Abs(GameStatePlayGame.player.MovementComp.Location.Center.Y - _parent.Location.Center.Y);
                // Manhattan distance is never smaller than the straight-line distance, so this
                // check only skips the Euclidean work for objects far off screen.
                if (ScreenDistance < MonoProtoFramework.BaseGame.GameWindowWidth * 2)
                {
                    var realdist = Vector2.Distance(_parent.Location.Center.ToVector2(), GameStatePlayGame.player.MovementComp.Centre);
                    if (realdist <= playerFalloffDistance)
                    {
                        if (sound == null || sound.Instance.IsDisposed)
                        {
                            sound = MonoProtoFramework.SoundManager.PlayTracked(SoundName, _parent.Location.Center.ToVector2(), 0f, 0f, true);
                        }
                        else if (sound.Instance.State != Microsoft.Xna.Framework.Audio.SoundState.Playing)
                        {
                            // An existing instance that is not playing is restarted at volume 0,
                            // so it fades in rather than jumping.
                            sound.Instance.Play();
                            sound.Volume = 0f;
                        }
                    }
                    if (sound != null)
                    {
                        if (realdist > playerFalloffDistance)
                        {
                            // Steps down and floors at 0.
                            if (sound.Volume - INC_AMOUNT > 0f)
                            {
                                sound.Volume -= INC_AMOUNT;
                            }
                            else
                            {
                                sound.Volume = 0f;
                            }
                            if (sound.Volume < 0f)
                            {
                                sound.Instance.Stop();
                                sound = null;
                            }
                        }
                        else if (realdist < playerMaxSoundDistance)
                        {
                            // Inside the full-volume distance, steps up and caps at 1.
                            if (sound.Volume + INC_AMOUNT < 1f)
                            {
                                sound.Volume += INC_AMOUNT;
                            }
                            else
                            {
                                sound.Volume = 1f;
                            }
                            if (sound.Volume > 1f)
                            {
                                sound.Volume = 1f;
                            }
                        }
                        else
                        {
                            //falloff and maxdistance are not equal (eg. not normal)
                            float target = GetTargetVolume(realdist);
                            // Snapping when within one step stops the volume from flickering back
                            // and forth around the target.
                            if (Math.Abs(sound.Volume - target) < INC_AMOUNT)
                            {
                                sound.Volume = target;
                            }
                            else if (sound.Volume < target)
                            {
                                sound.Volume += INC_AMOUNT;
                            }
                            else
                            {
                                sound.Volume -= INC_AMOUNT;
                            }
                        }
                    }
                }
                else
                {
                    // Out of range, only the reference is cleared; unlike Cleanup, no Stop call is
                    // made.
                    if (sound != null)
                    {
                        sound = null;
                    }
                }
            }
            else
            {
                if (sound != null)
                {
                    sound = null;
                }
            }
        }

        private float GetTargetVolume(float distanceToPlayer)
        {
            // Example: with max 100, falloff 200 and distance 150, this gives 1 - 50/100 = 0.5,
            // times VolumePercent 1 = 0.5. The clamp keeps the result between 0 and 1.
            return (MathHelper.Clamp((1 - (distanceToPlayer - playerMaxSoundDistance) / (playerFalloffDistance - playerMaxSoundDistance)) * VolumePercent, 0f, 1f));
        }


        private float GetFake3DMultiplier()
        {
            // Uses the larger of the two axis distances, truncated to an integer.
            var dist = (int)Math.Max(Math.Abs(_parent.Location.Center.X - GameStatePlayGame.player.MovementComp.Centre.X),
                    Math.Abs(_parent.Location.Center.Y - GameStatePlayGame.player.MovementComp.Centre.Y));


            // dist / 100 is integer division. A distance of 80 gives 1, 199 gives 0.9, and 250
            // gives 1 - 2 * 0.1 = 0.8.
            return 1f - (dist > 50 ? ((dist / 100) * 0.1f) : 0f);
        }

        internal void Cleanup()
        {
            // Stops playback before dropping the reference.
            if (sound != null)
            {
                sound.Instance.Stop();
                sound = null;
            }
        }
    }
}
