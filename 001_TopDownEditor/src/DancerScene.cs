/*
 * Runs a cutscene that takes control away from the player and holds the camera on a fixed point.
 * The clock races through the day while five dancer sprites circle that point and five statues
 * flip back and forth. The constructor saves the clock settings, finds the statues by sprite
 * number and creates the dancers. Each Update waits 120 frames, then advances toward Duration and
 * shifts the linked animal's age by years at YearChangeTime. It then waits until the hour is back
 * at the starting hour, after which End restores the saved state and removes the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    public class DancerScene : ScriptableGameObject
    {
        /// <summary>
        /// Years added to the animal's age; its sign also sets which way the dancers circle.
        /// </summary>
        private int years;
        /// <summary>
        /// Counts up during the 120-frame lead-in, then is reused as the countdown before End.
        /// </summary>
        private int wait;

        /// <summary>
        /// Slot order follows the sprite numbers checked in the constructor, not map order.
        /// </summary>
        PlaceableObject[] statues = new PlaceableObject[5];
        public int Duration = 900;
        /// <summary>
        /// 80% of Duration, so frame 720 with the default 900.
        /// </summary>
        public int YearChangeTime { get { return (int)(Duration*0.8); } }

        public int frames;
        List<Spirit> spirits;

        int circlingChange;
        int startTimeOfDay;

        ScriptSimBase animal;

        /// <summary>
        /// Accumulated spin, advanced each frame by the velocity capped at 45; it drives both the
        /// statue flips and the dancer angles.
        /// </summary>
        float spiritTime;
        bool priorTimeFixed;
        double priorTimeFixedMinute;
        /// <summary>
        /// Clock speed before it is scaled by progress: it rises by 0.15 per frame in the first
        /// half, then falls by 0.15 per frame with a floor of 5.
        /// </summary>
        float moveThroughTimeVelocity;

        public DancerScene()
        {

        }

        public DancerScene(int years, ScriptSimBase animal)
        {
            GameStatePlayGame.player.SetPlayerMode(PlayerMode.NoPlayerControl);

            this.years = years;
            this.animal = animal;
            // Saved so End can put the clock back exactly as it found it.
            priorTimeFixed = GameStatePlayGame.FixedTimeOfDay;
            priorTimeFixedMinute = GameStatePlayGame.FixedMinute;

            // Freezes the clock at the current minute, so the scene can move time itself through
            // FixedMinute.
            GameStatePlayGame.FixedMinute = GameStatePlayGame.GetMinutesPassed();
            GameStatePlayGame.FixedTimeOfDay = true;
            startTimeOfDay = GameStatePlayGame.TimeOfDay;

            // Each slot takes the object with the matching sprite; if a sprite appears more than
            // once, the last match in the list wins.
            for (int I = 0; I < GameStatePlayGame.currentMap.GameObjects.Count; I++)
            {
                if (GameStatePlayGame.currentMap.GameObjects[I].GetSprite() == 8429)
                    statues[0] = GameStatePlayGame.currentMap.GameObjects[I] as PlaceableObject;

                if (GameStatePlayGame.currentMap.GameObjects[I].GetSprite() == 8428)
                    statues[1] = GameStatePlayGame.currentMap.GameObjects[I] as PlaceableObject;

                if (GameStatePlayGame.currentMap.GameObjects[I].GetSprite() == 8430)
                    statues[2] = GameStatePlayGame.currentMap.GameObjects[I] as PlaceableObject;

                if (GameStatePlayGame.currentMap.GameObjects[I].GetSprite() == 8427)
                    statues[3] = GameStatePlayGame.currentMap.GameObjects[I] as PlaceableObject;

                if (GameStatePlayGame.currentMap.GameObjects[I].GetSprite() == 8426)
                    statues[4] = GameStatePlayGame.currentMap.GameObjects[I] as PlaceableObject;
            }

            spirits = new List<Spirit>();

            for (int i = 0; i < 5; i++)
            {
                // All dancers share the point the camera is steered to; the id sets each one's
                // animation and starting angle.
                spirits.Add(new Spirit(i, new Vector2(4389, 2465)));
            }

            Updateable = true;
        }


        /// <summary>
        /// Undoes the constructor's changes to the clock and player mode. The hour is reset
        /// explicitly because Update moved it.
        /// </summary>
        private void End()
        {
            GameStatePlayGame.FixedTimeOfDay = priorTimeFixed;
            GameStatePlayGame.FixedMinute = priorTimeFixedMinute;
            GameStatePlayGame.player.SetPlayerMode(PlayerMode.FreeMove);
            GameStatePlayGame.TimeOfDay = startTimeOfDay;
            GameStatePlayGame.saveData.ItemCooldown.StartCooldown(997);
            GameStatePlayGame.currentMap.RemoveDynamicGameObject(this);
        }

        public override void Update()
        {
            // Each frame the scene sits at the camera centre, pulls the camera toward the dance
            // point and keeps the player facing up.
            Location.Location = BaseGame.CameraWindowRect.Center;

            GameStatePlayGame.player.cameraAdjust.SmoothAway(new Point(4389, 2465));
            GameStatePlayGame.player.ScrollCameraToPlayer(false, false, 1);

            GameStatePlayGame.player.MovementComp.FacingDirection = new Vector2(0, -1f);

            // During the first 120 frames nothing advances. Once frames reaches Duration, the
            // countdown only ticks while the hour equals the starting hour; on other frames the
            // scene keeps running the clock until the hour comes round. With reduced flashing the
            // hour never moves, so the countdown starts at once.
            if (frames < Duration)
            {
                if (wait < 60*2)
                {
                    wait++;
                    return;
                }
            }
            else if (wait > 0 && GameStatePlayGame.TimeOfDay == startTimeOfDay)
            {
                wait--;

                if (wait == 0)
                    End();

                return;
            }



            frames++;

            //First half of scene, star playing faster, stop at lunch
            //Second half just speed back up to start time
            float time;

            // Runs once. For example, an animal aged 3 with years 2 gets a new age of 5, and
            // DOB.year changes by 3 - 5 = -2, so it was born two years earlier. The new age is
            // clamped to at least 1 and, when the player data holds the animal, to one below its
            // maximum.
            if (frames == YearChangeTime)
            {
                if (animal != null)
                {
                    int previousAge = animal.GetCurrentAge();
                    int oldAgeInYears = animal.saveData.DOB.GetCurrentAgeAsOfToday();
                    int newAgeInYears = oldAgeInYears + years;

                    if (newAgeInYears < 1)
                        newAgeInYears = 1;
                    else if (GameStatePlayGame.saveData.PlayerData.GetAnimal(animal.UniqueID) != null && newAgeInYears >= GameStatePlayGame.saveData.PlayerData.GetAnimal(animal.UniqueID).GetMaxYearsOld())
                        newAgeInYears = GameStatePlayGame.saveData.PlayerData.GetAnimal(animal.UniqueID).GetMaxYearsOld() - 1;//so we don't kill it

                    animal.saveData.DOB.year += (animal.saveData.DOB.GetCurrentAgeAsOfToday() - newAgeInYears);
                    animal.HandleCharacterSprite();

                    // The achievement is granted only when the shift lowered the age.
                    if (animal.GetCurrentAge() < previousAge)
                    {
                        AchievementManager.CompleteAchievement(AchievementType.PlayItBackwards);
                    }
                }
            }

            circlingChange += years > 0 ? 2 : -2;
            // Progress through the scene, 0 to 1 up to Duration; it goes past 1 while waiting for
            // the starting hour.
            time = (float)frames / Duration;


            // By about frame 450 the velocity is near 67. Exactly at 0.5 neither branch runs, so
            // the velocity holds for that frame.
            if (time < 0.5f)
                moveThroughTimeVelocity += 0.15f;

            if (time > 0.5f)
            {
                moveThroughTimeVelocity = Math.Max(moveThroughTimeVelocity - 0.15f, 5f);
            }

            spiritTime += Math.Min(45, moveThroughTimeVelocity);

            if (!ConfigSetup.Accessibility_ReduceFlashing)
            {
                // Minutes added per frame are velocity times progress; at frame 450 that is about
                // 67 × 0.5 ≈ 34. The loops carry whole hours out of the minutes and wrap the hour
                // into 0 to 23, so 50 + 34 minutes becomes 24 minutes of the next hour.
                GameStatePlayGame.FixedMinute += moveThroughTimeVelocity*time;

                while (GameStatePlayGame.FixedMinute >= 60)
                {
                    GameStatePlayGame.FixedMinute -= 60;
                    GameStatePlayGame.TimeOfDay++;
                }

                while (GameStatePlayGame.FixedMinute < 0)
                {
                    GameStatePlayGame.FixedMinute += 60;
                    GameStatePlayGame.TimeOfDay--;
                }

                while (GameStatePlayGame.TimeOfDay >= 24)
                {
                    GameStatePlayGame.TimeOfDay -= 24;
                }

                while (GameStatePlayGame.TimeOfDay < 0)
                {
                    GameStatePlayGame.TimeOfDay += 24;
                }
            }

            for (int i = 0; i < statues.Length; i++)
            {
                // Each statue toggles every 2000 units of spiritTime, and the 4.53 offset staggers
                // them. For example, spiritTime 1000 with i 1 gives 9.53, truncated to 9, and 9
                // mod 20 is under 10, so Flip is 0.
                statues[i].Flip = (byte)((int)((spiritTime / 200f) + i * 4.53f) % 20 < 10 ? 0 : 1);
            }

            for (int i = 0; i < spirits.Count; i++)
            {
                float alpha;
                // The dancers fade in over the first 300 frames and out over the 240 before
                // Duration; frames 150 and 780 both give 0.5.
                if (frames < 300)
                    alpha = frames / 300f;
                else if (frames > Duration - 240)
                    alpha = (Duration - frames) / 240f;
                else
                    alpha = 1;

                // A negative years reverses the angle, so the dancers circle the other way;
                // progress is passed on to set the animation speed.
                spirits[i].Update(spiritTime / 500f * (years < 0 ? -1 : 1), alpha, time);
            }
        }

        internal override string GetObjectInfo()
        {
            return "Dancers Scene";
        }

        internal override bool HasSecondThing()
        {
            return false;
        }

        public override void Draw(BaseGame game)
        {
        }

        /// <summary>
        /// Draws one dancer on an ellipse of radius 150, squashed to 0.8 vertically, with a trail
        /// built from its last 20 angles.
        /// </summary>
        class Spirit : IDraw
        {
            NewSprite sprite;
            int id;
            Vector2 position;

            Vector2 centre;
            List<float> angles;

            float alpha;

            int direction;

            /// <summary>
            /// Spaces the five dancers evenly around the ellipse; for example, id 2 starts at 0.8π.
            /// </summary>
            float BaseAngle { get { return (float)id / 5f * (float)Math.PI * 2; } }

            public Spirit(int id, Vector2 centre)
            {
                angles = new List<float>();
                this.centre = centre;
                this.id = id;
                this.sprite = new NewSprite(2);
                sprite.SetOrigin(32, 55);

                switch (id)
                {
                    case 0:
                        sprite.SetAnimation("Dancers", "dancer_bird", true, false, null);
                        break;
                    case 1:
                        sprite.SetAnimation("Dancers", "dancer_fish", true, false, null);
                        break;
                    case 2:
                        sprite.SetAnimation("Dancers", "dancer_fox", true, false, null);
                        break;
                    case 3:
                        sprite.SetAnimation("Dancers", "dancer_man", true, false, null);
                        break;
                    case 4:
                        sprite.SetAnimation("Dancers", "dancer_sun", true, false, null);
                        break;
                    case 5:
                        sprite.SetAnimation("Dancers", "dancer_bird", true, false, null);
                        break;
                }
            }

            /// <summary>
            /// The history stores the absolute angle and direction keeps the sign, so Draw mirrors
            /// the whole path for negative time.
            /// </summary>
            public void Update(float time, float alpha, float lerp)
            {
                this.alpha = alpha;

                angles.Add(Math.Abs(time));
                direction = time > 0 ? 1 : -1;

                while (angles.Count > 20)
                {
                    angles.RemoveAt(0);
                }

                // Frame length is 12 at the start and end and 12 - 8 = 4 at lerp 0.5, so the dance
                // is fastest mid-scene.
                sprite.Animation.DefaultFrameLength = 12 - (int)(Math.Sin(lerp * Math.PI) * 8);
                sprite.Update(null);

                GameStatePlayGame.AddExtraDrawObject(this);
            }

            public int GetAddress()
            {
                return 0;
            }

            public int GetMaxHeight()
            {
                return (int)position.Y;
            }

            public int GetLayer()
            {
                return 1;
            }

            /// <summary>
            /// Draw needs at least one prior Update, because it reads the angle history. It places
            /// a faded copy every 0.03 radians from the oldest to the newest angle, then the dancer
            /// itself at full alpha. For example, a 0.3-radian span gives about 10 copies. With a
            /// single entry the loop never runs, so the zero length is never divided by.
            /// </summary>
            public void Draw(BaseGame game)
            {
                float length = angles[angles.Count - 1] - angles[0];

                for (float f = angles[0]; f < angles[angles.Count-1]; f += 0.03f)
                {
                    Vector2 pos = centre + VectorMath.Move((BaseAngle + f) * direction, 150) * new Vector2(1, 0.8f);

                    sprite.SetPosition(pos);

                    // Fade runs from 0 at the oldest angle toward 1 at the newest; squared and
                    // scaled by 0.4, it keeps the tail faint.
                    float fade = (f - angles[0]) / length;

                    if (f < angles[angles.Count - 1])
                        sprite.Color = Color.White * fade * fade * 0.4f * alpha;
                    sprite.Draw();
                }

                // Kept so GetMaxHeight reports the dancer's last drawn Y.
                position = centre + VectorMath.Move((BaseAngle + angles[angles.Count - 1])*direction, 150) * new Vector2(1, 0.8f);

                sprite.SetPosition(position);
                sprite.Color = Color.White * alpha;
                sprite.Draw();
            }

            public bool IsOnScreen()
            {
                return true;
            }

            public void DrawPartial(BaseGame game, int mistHeight)
            {

            }


            public MonoProtoFramework.NewSprites.PaletteSwapInstance PaletteSwapInstance()
            {
                return null;
            }
        }
	}
}
