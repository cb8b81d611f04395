/*
 * Mixes looping ambient beds and one-shot animal and cave sounds from the current map, time of
 * day, rain, fog and on-screen foliage. Each frame other code reports visible leaves through
 * AddLeafOnScreen, then Update turns that leaf list into cricket volume and pan and into birdsong
 * odds, and clears it at the end. Looping beds are AmbientSound objects held in a shared list:
 * Update only sets their targets, and each one fades toward its target and starts, pauses or
 * resumes its tracked sound. The one-shot helpers keep frame counters so a new call waits a
 * minimum gap after the last one.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using TopDownEditor.Combat;

namespace TopDownEditor.Weather
{
    public class AudioAmbience
    {
        public enum Modes
        {
            Interior,
            Exterior,
            Both,
        }

        /// <summary>
        /// Looping ambient track whose volume and pan move toward targets by fixed steps per Update
        /// call, so map or time changes fade in rather than cut.
        /// </summary>
        private class AmbientSound
        {
            private SoundManager.TrackedSound sound;
            private string name;
            private float volume;
            private float targetVolume;
            private float pan;
            private float targetPan;
            private SoundManager.Modes mode;

            /// <summary>
            /// The constructor registers the instance in the caller's list, so creating one is
            /// enough for AudioAmbience.Update to drive it.
            /// </summary>
            public AmbientSound(string name, SoundManager.Modes mode, List<AmbientSound> sounds)
            {
                this.mode = mode;
                this.name = name;
                sounds.Add(this);
            }

            public void SetTargetVolume(float target)
            {
                targetVolume = MathHelper.Clamp(target, 0, 1);
            }

            public void SetPitch(float pitch)
            {
                if (sound != null)
                    sound.Instance.Pitch = MathHelper.Clamp(pitch, -1, 1);
            }

            public void SetTargetPan(Vector2 position)
            {
                // Pan follows horizontal distance from the camera centre over 2000 px, e.g. a
                // point 1000 px right of centre gives 0.5; anything 2000 px or more away pins to
                // ±1.
                targetPan = MathHelper.Clamp((position.X - BaseGame.CameraWindowRect.Center.X) / 2000f, -1, 1);
            }

            public void Update(float interiorVolume, float exteriorVolume)
            {
                // Volume moves 0.01 per call, so a full fade from 0 to 1 takes 100 calls.
                if (volume < targetVolume)
                    volume = Math.Min(volume + 0.01f, targetVolume);

                if (volume > targetVolume)
                    volume = Math.Max(volume - 0.01f, targetVolume);

                // The sound is created lazily the first time volume rises above zero, and is
                // recreated if its instance has been disposed; at zero it is paused rather than
                // stopped, so the loop keeps its place.
                if (volume > 0)
                {
                    if (sound != null && !sound.Instance.IsDisposed && sound.Instance.State == Microsoft.Xna.Framework.Audio.SoundState.Paused)
                        sound.Instance.Resume();
                    else if(sound == null || sound.Instance.IsDisposed)
                        sound = SoundManager.PlayTracked(name, null, 1, 0, true, mode: mode);
                }
                else if(sound != null && !sound.Instance.IsDisposed)
                    sound.Instance.Pause();

                if (sound != null && !sound.Instance.IsDisposed)
                {
                    // Pan moves ten times slower than volume, 0.001 per call, so a source drifts
                    // across the stereo field over many frames.
                    if (pan < targetPan)
                        pan = Math.Min(pan + 0.001f, targetPan);

                    if (pan > targetPan)
                        pan = Math.Max(pan - 0.001f, targetPan);

                    sound.Instance.Pan = pan;
                    sound.Volume = volume;
                    sound.Update();
                }
            }
        }

        private float interiorVolume;
        private float exteriorVolume;
        /// <summary>
        /// Ramps 0 to 1 over 1000 calls after night starts and back down after day starts, so
        /// crickets swell gradually.
        /// </summary>
        private float nightVolume;

        private int framesSinceBirdsong;
        private int framesSinceFrog;

        private Vector2 averageLeafPos;
        /// <summary>
        /// Positions reported by AddLeafOnScreen during the current frame; its Count drives cricket
        /// volume and birdsong odds and it is emptied at the end of Update.
        /// </summary>
        private List<Vector2> leaves;

        private AmbientSound crickets;
        private AmbientSound briar;
        private AmbientSound cave;
        private AmbientSound tirNaNog;
        private AmbientSound evergreen;

        private SoundManager.TrackedSound caveCreak;

        private List<AmbientSound> sounds;

        public AudioAmbience()
        {
            leaves = new List<Vector2>(32);
            sounds = new List<AmbientSound>(16);

            // The neutral bed is kept only through the list and always targets full volume.
            new AmbientSound("Ambience_Neutral", SoundManager.Modes.Both, sounds).SetTargetVolume(1);
            crickets = new AmbientSound("Ambience_Crickets", SoundManager.Modes.Exterior, sounds);
            briar = new AmbientSound("Ambience_Briar", SoundManager.Modes.Exterior, sounds);
            cave = new AmbientSound("Ambience_Cave", SoundManager.Modes.Interior, sounds);
            tirNaNog = new AmbientSound("Ambience_TirNaNog", SoundManager.Modes.Exterior, sounds);
            evergreen = new AmbientSound("Ambience_Evergreen", SoundManager.Modes.Exterior, sounds);

            sounds.Add(crickets);
        }

        private Vector2 RandomPosition()
        {
            return BaseGame.CameraWindowRect.Center.ToVector2() + new Vector2(-1000 + BaseGame.randgenerator.Next(2000), 0);
        }

        public void Update()
        {
            interiorVolume = GameStatePlayGame.Weather.InteriorLerp;
            exteriorVolume = GameStatePlayGame.Weather.InverseInteriorLerp;

            // During combat a fixed ring of 360 points is added, so cricket and bird logic sees
            // 360 leaves regardless of what is drawn.
            if (Combat.Combat.Instance.Active)
                CombatLeaves();

            if (GameStatePlayGame.IsNight())
                nightVolume = MathHelper.Min(nightVolume + 0.001f, 1);
            else
                nightVolume = MathHelper.Max(nightVolume - 0.001f, 0);

            // Example: 250 leaves at full night with no rain gives 250/500 × 1 × 1 = 0.5;
            // RainValue of 0.5 or more makes the factor zero or negative, which SetTargetVolume
            // clamps to 0.
            crickets.SetTargetVolume((leaves.Count / 500f * nightVolume) * (1 - GameStatePlayGame.Weather.RainValue * 2));
            Vector2 leafPos = Vector2.Zero;

            if (leaves.Count > 0)
            {
                foreach (Vector2 leaf in leaves)
                    leafPos += leaf;
                leafPos /= leaves.Count;
            }
            else
                leafPos = BaseGame.CameraWindowRect.Center.ToVector2();

            // Moves the smoothed point 1% of the way toward this frame's leaf centroid, so cricket
            // pan shifts slowly instead of jumping when leaves enter or leave view.
            averageLeafPos += (leafPos - averageLeafPos) * 0.01f;

            crickets.SetTargetPan(averageLeafPos);

            int mapID = GameStatePlayGame.GetCurrentMapID();
            // Briar plays on its own map, and also on the intro map while no UI root is showing or
            // pending and no script is running.
            briar.SetTargetVolume(mapID == GameStatePlayGame.BRIARID || (mapID == GameStatePlayGame.INTROMAPID && !MonoProtoFramework.NewUI.UIManagerBase.Instance.HasCurrentRootOrRootToAdd && GameStatePlayGame.scriptManager.currentScript == null) ? 1 : 0);
            evergreen.SetTargetVolume(mapID == GameStatePlayGame.EVERGREENID ? 1 : 0);
            tirNaNog.SetTargetVolume(mapID == GameStatePlayGame.TIRNANOGID ? 1 : 0);
            // Fog halves into pitch, so NogFogValue 1 lowers the pitch setting to 0.5; SetPitch
            // does nothing until the sound has been started.
            tirNaNog.SetPitch(GameStatePlayGame.Weather.NogFogValue / 2);

            // These run before leaves is cleared because UpdateBirdSong reads this frame's leaves.
            UpdateMine();
            UpdateBirdSong();
            UpdateFrogs();

            foreach (AmbientSound sound in sounds)
                sound.Update(interiorVolume, exteriorVolume);

            leaves.Clear();
        }

        private void CombatLeaves()
        {
            for (int i = 0; i < 360; i++)
                leaves.Add(VectorMath.Move(MathHelper.ToRadians(i), 400));
        }

        private void UpdateMine()
        {
            //Is in the mine
            cave.SetTargetVolume(GameStatePlayGame.IsInMine ? 0.5f : 0);

            if (GameStatePlayGame.IsInMine && !GameStatePlayGame.currentMap.IsFootstepSoundStone(GameStatePlayGame.player.MovementComp.Location.Center))
            {
                if (BaseGame.randgenerator.Next(150) == 0)
                    SoundManager.PlayTracked("CaveDrip", BaseGame.CameraWindowRect.Center.ToVector2() + new Vector2(-1000 + BaseGame.randgenerator.Next(2000), 0));

                // Only one creak can exist at a time: the field stays set while it plays and is
                // cleared below once its state is anything but Playing.
                if (caveCreak == null && BaseGame.randgenerator.Next(1000) == 0)
                    caveCreak = SoundManager.PlayTracked("CaveCreak", BaseGame.CameraWindowRect.Center.ToVector2() + new Vector2(-1000 + BaseGame.randgenerator.Next(2000), 0));
            }

            if (caveCreak == null || caveCreak.Instance.State != Microsoft.Xna.Framework.Audio.SoundState.Playing)
                caveCreak = null;
        }

        private void UpdateFrogs()
        {
            if (GameStatePlayGame.IsInFaeRegion())
                return;

            //Frogs
            if (framesSinceFrog > 60)
            {
                foreach (Polygon polygon in GameStatePlayGame.currentMap.Lakes)
                {
                    if (BaseGame.CameraWindowRect.Intersects(polygon.Bounds))
                    {
                        // Larger lakes croak more often: a 400×300 bounds gives 120000/50 = 2400,
                        // so a 1 in 5600 chance; bounds of about 387500 px² or more hit the 1 in
                        // 250 floor.
                        int size = (polygon.Bounds.Width * polygon.Bounds.Height) / 50;

                        if (BaseGame.randgenerator.Next(Math.Max(250, 8000 - size)) == 0)
                        {
                            Vector2 position = polygon.Nodes[BaseGame.randgenerator.Next(polygon.Nodes.Count)].Position;
                            SoundManager.PlayTracked("Frog", position, 0.5f, mode: SoundManager.Modes.Exterior);
                            framesSinceFrog = 0;
                            // At most one frog per frame, and the counter reset enforces at least
                            // 61 frames before the next.
                            break;
                        }
                    }
                }
            }
            // The early return in fae regions skips this, so the counter is frozen there.
            framesSinceFrog++;
        }

        private void UpdateBirdSong()
        {
            if (GameStatePlayGame.IsInMine)
                return;

            // Tir NaNog wild bird
            if (GameStatePlayGame.GetCurrentMapID() == GameStatePlayGame.TIRNANOGID && framesSinceBirdsong > 180 && BaseGame.randgenerator.Next(200) == 0)
            {
                framesSinceBirdsong = 0;
                // Pitch is drawn from 0 to 1.8 in steps of 0.2.
                SoundManager.PlayTracked(GameStatePlayGame.IsNight() ? "TirNightAnimal" : "TirAnimal", RandomPosition(), 0.5f, BaseGame.randgenerator.Next(10) / 5f, mode: SoundManager.Modes.Exterior);
            }

            // Evergreen Birds
            if (GameStatePlayGame.GetCurrentMapID() == GameStatePlayGame.EVERGREENID)
            {
                if (GameStatePlayGame.IsNight())
                {
                    if (framesSinceBirdsong > 120 && BaseGame.randgenerator.Next(240) == 0)
                    {
                        framesSinceBirdsong = 0;
                        SoundManager.PlayTracked("Nightsong", RandomPosition(), pitch: -1, mode: SoundManager.Modes.Exterior);
                    }
                }
                else
                {
                    if (framesSinceBirdsong > 120 && BaseGame.randgenerator.Next(120) == 0)
                    {
                        framesSinceBirdsong = 0;
                        SoundManager.PlayTracked("Birdsong", RandomPosition(), pitch: -1, mode: SoundManager.Modes.Exterior);
                    }
                }
            }
            else if (!GameStatePlayGame.IsInFaeRegion())
            {
                if (GameStatePlayGame.IsNight())
                {
                    // Outside the special maps, bird odds scale with foliage: at night
                    // leaves.Count in 100000 per frame, volume leaves.Count/500.
                    if (leaves.Count > 0 && framesSinceBirdsong > 180 && BaseGame.randgenerator.Next(100000) < leaves.Count)
                    {
                        framesSinceBirdsong = 0;
                        SoundManager.PlayTracked("Nightsong", leaves[BaseGame.randgenerator.Next(leaves.Count)], leaves.Count / 500f, mode: SoundManager.Modes.Exterior);
                    }
                }
                else
                {
                    float sunriseSetRatio = 0;
                    // Between hours 5–8 and 17–21 the day odds gain 4000, e.g. 200 leaves at hour
                    // 6 gives 4200/40000 ≈ 10.5% per eligible frame versus 0.5% at noon.
                    if ((GameStatePlayGame.TimeOfDay > 5 && GameStatePlayGame.TimeOfDay < 8) || (GameStatePlayGame.TimeOfDay >= 17 && GameStatePlayGame.TimeOfDay < 21))
                        sunriseSetRatio = 4000;

                    if (leaves.Count > 0 && framesSinceBirdsong > 180 && BaseGame.randgenerator.Next(40000) < leaves.Count + sunriseSetRatio)
                    {
                        framesSinceBirdsong = 0;
                        SoundManager.PlayTracked("Birdsong", leaves[BaseGame.randgenerator.Next(leaves.Count)], leaves.Count / 500f, mode: SoundManager.Modes.Exterior);
                    }
                }
            }

            framesSinceBirdsong++;
        }

        /// <summary>
        /// Must be called each frame before Update, since Update consumes and clears the list.
        /// </summary>
        public void AddLeafOnScreen(Vector2 position)
        {
            leaves.Add(position);
        }
    }
}
