/*
 * Picks the pair of colour-grading LUTs to blend and the scene darkness for the current frame. The
 * static constructor builds hour-keyed schedules and precomputes a darkness for each LUT name from
 * the average colour of its texture. GetLUTPair chooses a schedule from mine and darkness-mask
 * state, the per-frame override, the map ID, a blood moon event or an eclipse. It then finds the
 * entry at or before the current hour and the one before it, and blends them by minutes past the
 * hour. OverrideThisFrame's value lasts until UpdateReset, so it must be set after the reset and
 * before GetLUTPair.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using static MonoProtoFramework.Renderer;

namespace TopDownEditor.Weather
{
    internal static class NaturalLight
    {
        /// <summary>
        /// Maps a LUT name to a darkness in 0..1; GetLUTPair indexes it directly, so every name a
        /// schedule can yield must be present.
        /// </summary>
        public static Dictionary<string, float> Darknesses { get; private set; }

        public enum Overrides
        {
            None,
            DeepWoods
        }

        /// <summary>
        /// Stays set across calls until UpdateReset clears it.
        /// </summary>
        private static Overrides overrideThisFrame = Overrides.None;

        //key is hour in 24h
        private static Dictionary<int, string> standardSchedule;
        private static Dictionary<int, string> tirNaNogSchedule;
        private static Dictionary<int, string> evergreenSchedule;
        private static Dictionary<int, string> deepWoodsSchedule;
        private static Dictionary<int, string> bloodmoonSchedule;
        private static Dictionary<int, string> eclipseSchedule;

        static NaturalLight()
        {
            #region Schedules
            standardSchedule = new Dictionary<int, string>()
            {
                {00,"night"},
                {04,"evening"},
                {05,"sunset" },
                {06,"goldenhour"},
                {07,"daylight"},
                {16,"goldenhour"},
                {17,"sunset" },
                {18,"twilight"},
                {20,"evening"},
                {23,"night"},
            };

            bloodmoonSchedule = new Dictionary<int, string>()
            {
                {00,"bloodmoon"},
                {04,"night"},
                {18,"evening"},
                {21,"bloodmoon"}
            };

            eclipseSchedule = new Dictionary<int, string>()
            {
                {00,"night"},
                {04,"evening"},
                {06,"twilight"},
                {21,"evening"},
                {23,"night"},
            };

            deepWoodsSchedule = new Dictionary<int, string>()
            {
                {00,"night"},
                {04,"evening"},
                {05,"evening" },
                {06,"evening"},
                {07,"twilight"},
                {16,"twilight"},
                {17,"twilight" },
                {18,"evening"},
                {20,"evening"},
                {23,"night"},
            };

            tirNaNogSchedule = new Dictionary<int, string>()
            {
                {00,"tir_night"},
                {07,"daylight"},
                {18,"tir_evening"},
                {22,"tir_night"}
            };

            evergreenSchedule = new Dictionary<int, string>()
            {
                {00,"evergreen_night"},
                {07,"daylight"},
                {18,"evergreen_evening"},
                {22,"evergreen_night"}
            };
            #endregion

            //precalculate the darknesses
            Darknesses = new Dictionary<string, float>(16);
            // deepWoodsSchedule is not walked, but every name in it also appears in
            // standardSchedule, so those names are covered.
            foreach (var pair in standardSchedule)
            {
                SetDarkness(pair.Value);
            }
            foreach (var pair in bloodmoonSchedule)
            {
                SetDarkness(pair.Value);
            }
            foreach (var pair in eclipseSchedule)
            {
                SetDarkness(pair.Value);
            }
            foreach (var pair in tirNaNogSchedule)
            {
                SetDarkness(pair.Value);
            }
            foreach (var pair in evergreenSchedule)
            {
                SetDarkness(pair.Value);
            }

            // grotto appears in no schedule, so it is added on its own.
            SetDarkness("grotto");            
        }

        public static void OverrideThisFrame(Overrides thisFrame)
        {
            overrideThisFrame = thisFrame;
        }

        private static void SetDarkness(string lut)
        {
            // Names shared by several schedules are read from the texture only once;
            // Dictionary.Add would throw on a duplicate.
            if (Darknesses.ContainsKey(lut))
            {
                return;
            }

            Texture2D texture = SpriteSheets.GetSpriteFrame("Color Grading", lut).Texture;
            Color[] colors = new Color[texture.Width * texture.Height];
            texture.GetData(colors);

            Vector4 total = Vector4.Zero;
            foreach (var c in colors)
            {
                total += c.ToVector4();
            }
            // Averages every pixel of the texture; ToVector4 gives channels in 0..1.
            Vector4 average = total / colors.Length;

            // Alpha is ignored: darkness is 1 minus the mean of R, G and B, so an average of (0.3,
            // 0.3, 0.3) gives 0.7.
            float result = (average.X + average.Y + average.Z); //total
            result /= 3; //average
            result = 1f - result;
            result = MathHelper.Clamp(result, 0, 1);

            Darknesses.Add(lut, result);
        }

        public static void UpdateReset()
        {
            overrideThisFrame = Overrides.None;
        }
    
        public static LUTPair GetLUTPair()
        {
            if ((GameStatePlayGame.IsInMine) || (GameStatePlayGame.IsInDarknessMask))
            {
                // Mines and darkness masks always use night, except during combat that is active
                // and not interior.
                if (!(GameStatePlayGame.combat.Active && !GameStatePlayGame.combat.Interior))
                {
                    return new LUTPair("night", Darknesses["night"]);
                }
            }

            int hour = GameStatePlayGame.TimeOfDay;
            Dictionary<int, string> schedule;

            switch (overrideThisFrame)
            {
                case Overrides.DeepWoods:
                    schedule = deepWoodsSchedule;
                    break;
                default:
                    {
                        if (GameStatePlayGame.GetCurrentMapID() == 56)
                        {
                            schedule = tirNaNogSchedule;
                        }
                        else if (GameStatePlayGame.GetCurrentMapID() == 58)
                        {
                            schedule = evergreenSchedule;
                        }
                        else if (GameStatePlayGame.GetCurrentMapID() == 57)
                        {
                            // Map 57 blends voide into voide2 with a ratio of |sin(frames/300)|
                            // swinging between 0 and 1, and a darkness between 0.9 and 0.95.
                            return new LUTPair("voide", "voide2", (float)Math.Abs(Math.Sin(BaseGame.UpdateFrames / 300f)), .9f + (float)Math.Abs(Math.Sin(BaseGame.UpdateFrames / 100f) / 20));
                        }
                        else if (GameStatePlayGame.GetCurrentMapID() == 38)
                        {
                            return new LUTPair("daylight", Darknesses["daylight"]);
                        }
                        else
                        {
                            if (ScriptedEventManager.IsScriptedEventActive(ScriptedEventType.BloodMoon))
                            {
                                schedule = bloodmoonSchedule;
                            }
                            else if (GameStatePlayGame.Weather.EclipseValue > 0)
                            {
                                schedule = eclipseSchedule;
                            }
                            else
                            {
                                schedule = standardSchedule;
                            }
                        }
                    }
                    break;
            }

            string candidate1 = "daylight";
            string candidate2 = null;

            // Scans down from the hour to the latest keyed hour at or before it; every schedule
            // has key 0, so any hour from 0 up finds a match.
            for (int i = hour; i >= 0; --i)
            {
                if (schedule.ContainsKey(i))
                {
                    candidate1 = schedule[i];

                    // Inside a period both candidates are the same LUT, so the blend is flat.
                    if (i < hour)
                    {
                        candidate2 = candidate1;
                        break;
                    }
                    // On the exact hour of a change, walks back to the previous key to blend from.
                    // Reaching 0 wraps to 23, so key 0 is never picked here. With
                    // standardSchedule, hour 7 finds 6 (goldenhour) and hour 4 finds 23 (night).
                    do
                    {
                        i -= 1;
                        if (i <= 0)
                        {
                            i = 23;
                        }
                    } while (!schedule.ContainsKey(i));

                    candidate2 = schedule[i];
                    break;
                }
            }

            //in winter, golden hour and sunset shift one step brighter
            if (GameStatePlayGame.CURRENT_SEASON == 3)
            {
                // goldenhour is checked before sunset, so a sunset moves only one step, to
                // goldenhour, and not on to daylight.
                if (candidate1 == "goldenhour")
                {
                    candidate1 = "daylight";
                }
                if (candidate2 == "goldenhour")
                {
                    candidate2 = "daylight";
                }

                if (candidate1 == "sunset")
                {
                    candidate1 = "goldenhour";
                }
                if (candidate2 == "sunset")
                {
                    candidate2 = "goldenhour";
                }
            }

            // Null only when the scan finds no key, such as for a negative hour.
            if (candidate2 == null)
            {
                return new LUTPair(candidate1, Darknesses[candidate1]);
            }
            else
            {
                // Minutes over 60, clamped, so 30 minutes gives 0.5 and a darkness halfway from
                // the earlier LUT to the later one; 60 or more gives the later LUT fully.
                float ratio = MathHelper.Clamp((float)(GameStatePlayGame.GetMinutesPassed() / 60f), 0, 1);
                float darkness =  MathHelper.Lerp(Darknesses[candidate2], Darknesses[candidate1], ratio);

                if (GameStatePlayGame.GetCurrentMapID() == GameStatePlayGame.TIRNANOGID)
                {
                    darkness = .85f; //fixed darkness for tir na nog
                }
                 
                // Passes the earlier LUT first, so a rising ratio moves toward the current hour's
                // LUT.
                return new LUTPair(candidate2, candidate1, ratio, darkness);
            }
        }
    }
}
