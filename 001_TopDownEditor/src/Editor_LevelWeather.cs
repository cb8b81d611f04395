/*
 * Edits and stores the weather settings held on a TopDownMap. Update cycles the weather mode with
 * M. Only in Normal mode does L toggle the lock, and only while locked do S toggle snapping and
 * six letter keys step the locked values through ChangeValue, which keeps them on a 0.1 grid.
 * SaveToFile and LoadFromFile keep these settings in an eight-line text file whose existence means
 * the weather is locked. DrawOverlay shows the mode, lock state and values as a key-labelled list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;// For Math
using System.IO;
using TopDownEditor.Weather;

namespace TopDownEditor
{
    internal class Editor_LevelWeather : EditorMode
    {
        /// <summary>
        /// The map is edited in place; every key press writes straight to its weather fields.
        /// </summary>
        TopDownMap map;

        public Editor_LevelWeather(TopDownMap map)
        {
            this.map = map;
        }

        public override void Update()
        {
            if (BaseGame.IsKeyJustDown_Old(Keys.M))
            {
                // WeatherMode steps to the next enum value; reaching Max wraps to Normal, so Max
                // is never left stored.
                map.WeatherMode++;
                if (map.WeatherMode == Weather.WeatherSim.WeatherModes.Max)
                {
                    map.WeatherMode = Weather.WeatherSim.WeatherModes.Normal;
                }
            }

            // Lock, snap and value keys act only in Normal mode; in the other modes only M and the
            // exit check respond.
            if (map.WeatherMode == Weather.WeatherSim.WeatherModes.Normal)
            {
                if (BaseGame.IsKeyJustDown_Old(Keys.L))
                {
                    map.LockedWeather = !map.LockedWeather;
                }
                // The value keys are separate ifs, not else-ifs, so several pressed in one frame
                // all take effect.
                if (map.LockedWeather)
                {
                    if (BaseGame.IsKeyJustDown_Old(Keys.S))
                    {
                        map.SnapLockedWeather = !map.SnapLockedWeather;
                    }
                    if (BaseGame.IsKeyJustDown_Old(Keys.R))
                    {
                        ChangeValue(Weathers.Rain);
                    }
                    if (BaseGame.IsKeyJustDown_Old(Keys.C))
                    {
                        ChangeValue(Weathers.Snow);
                    }
                    if (BaseGame.IsKeyJustDown_Old(Keys.W))
                    {
                        ChangeValue(Weathers.Wind);
                    }
                    if (BaseGame.IsKeyJustDown_Old(Keys.F))
                    {
                        ChangeValue(Weathers.Fog);
                    }
                    if (BaseGame.IsKeyJustDown_Old(Keys.H))
                    {
                        ChangeValue(Weathers.Sun);
                    }
                    if (BaseGame.IsKeyJustDown_Old(Keys.O))
                    {
                        ChangeValue(Weathers.Overcast);
                    }
                }
            }

            ExitModeCheck();
        }

        /// <summary>
        /// Names which locked value ChangeValue steps; the keys R, C, W, F, H and O map to these in
        /// order.
        /// </summary>
        enum Weathers
        {
            Rain, Snow, Wind, Fog, Sun, Overcast
        }

        /// <summary>
        /// Each call adds 0.1 to one value and wraps it at the top. Rain, snow, fog, sun and
        /// overcast run 0, 0.1, up to 1.0, then back to 0, which gives eleven settings. Wind runs
        /// from -1.0 up to 1.0 and then back to -1.0, which gives twenty-one settings.
        /// </summary>
        void ChangeValue(Weathers weather)
        {
            switch (weather)
            {
                case Weathers.Rain:
                    // The exact == 1f test works because the rounding at the end of every call
                    // puts the value back on a 0.1 step, so repeated float additions do not drift
                    // past 1.
                    if (map.LockedRain == 1f)
                    {
                        map.LockedRain = 0f;
                    }
                    else
                    {
                        map.LockedRain += 0.1f;
                    }
                    break;

                case Weathers.Snow:
                    if (map.LockedSnow == 1f)
                    {
                        map.LockedSnow = 0f;
                    }
                    else
                    {
                        map.LockedSnow += 0.1f;
                    }
                    break;

                case Weathers.Wind:
                    if (map.LockedWind == 1f)
                    {
                        // Wind is the only value with a negative range, so it wraps to -1 instead
                        // of 0.
                        map.LockedWind = -1f;
                    }
                    else
                    {
                        map.LockedWind += 0.1f;
                    }
                    break;

                case Weathers.Fog:
                    if (map.LockedFog == 1f)
                    {
                        map.LockedFog = 0f;
                    }
                    else
                    {
                        map.LockedFog += 0.1f;
                    }
                    break;

                case Weathers.Sun:
                    if (map.LockedSun == 1f)
                    {
                        map.LockedSun = 0f;
                    }
                    else
                    {
                        map.LockedSun += 0.1f;
                    }
                    break;

                case Weathers.Overcast:
                    if (map.LockedOvercast == 1f)
                    {
                        map.LockedOvercast = 0f;
                    }
                    else
                    {
                        map.LockedOvercast += 0.1f;
                    }
                    break;

            }

            // Rounding to one decimal runs on all six values, not just the changed one, so a value
            // loaded from a file is also snapped to the grid on the first step; for example
            // 0.30000001 becomes 0.3.
            map.LockedRain = (float)Math.Round(map.LockedRain, 1);
            map.LockedSnow = (float)Math.Round(map.LockedSnow, 1);
            map.LockedWind = (float)Math.Round(map.LockedWind, 1);
            map.LockedFog = (float)Math.Round(map.LockedFog, 1);
            map.LockedSun = (float)Math.Round(map.LockedSun, 1);
            map.LockedOvercast = (float)Math.Round(map.LockedOvercast, 1);
        }

        /// <summary>
        /// Writes the settings, or removes the file when the weather is Normal and unlocked, so
        /// that LoadFromFile reads a missing file as unlocked.
        /// </summary>
        public static void SaveToFile(TopDownMap map, string filePath)
        {
            bool saveFile = true;
            if (map.WeatherMode == Weather.WeatherSim.WeatherModes.Normal && !map.LockedWeather)
            {
                saveFile = false; 
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }

            if (saveFile)
            {
                using (StreamWriter file = new StreamWriter(filePath))
                {
                    // The line order here is the order LoadFromFile reads: mode as an int, snap as
                    // 1 or 0, then rain, snow, wind, fog, sun and overcast.
                    file.WriteLine((int)map.WeatherMode);
                    file.WriteLine(map.SnapLockedWeather ? 1 : 0);
                    file.WriteLine(map.LockedRain);
                    file.WriteLine(map.LockedSnow);
                    file.WriteLine(map.LockedWind);
                    file.WriteLine(map.LockedFog);
                    file.WriteLine(map.LockedSun);
                    file.WriteLine(map.LockedOvercast);
                }
            }
        }

        public static void LoadFromFile(TopDownMap map, string filepath)
        {
            if (File.Exists(filepath))
            {
                // The file's presence alone sets LockedWeather to true, since the lock flag itself
                // is never written. A file saved in a non-Normal mode with the lock off therefore
                // loads back locked.
                map.LockedWeather = true;
                using (StreamReader file = new StreamReader(filepath))
                {
                    int lineNumber = 0;
                    while (!file.EndOfStream)
                    {
                        string line = file.ReadLine();
                        // Lines are matched by position: lines after the eighth are read and
                        // ignored, and a short file leaves the later fields unchanged.
                        switch (lineNumber)
                        {
                            case 0: map.WeatherMode = (Weather.WeatherSim.WeatherModes)UtilityFunctions.ParseInt(line); break;
                            // Any text other than exactly "0" turns snapping on.
                            case 1: map.SnapLockedWeather = line != "0"; break;
                            case 2: map.LockedRain = UtilityFunctions.ParseFloat(line); break;
                            case 3: map.LockedSnow = UtilityFunctions.ParseFloat(line); break;
                            case 4: map.LockedWind = UtilityFunctions.ParseFloat(line); break;
                            case 5: map.LockedFog = UtilityFunctions.ParseFloat(line); break;
                            case 6: map.LockedSun = UtilityFunctions.ParseFloat(line); break;
                            case 7: map.LockedOvercast = UtilityFunctions.ParseFloat(line); break;
                        }
                        lineNumber++;
                    }
                }
            }
            else
            {
                // A missing file clears only the lock; WeatherMode and the locked values keep
                // whatever they held.
                map.LockedWeather = false;
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            // Rows start at y = 64 and move down 32 pixels each; a label and its value share a
            // row, with the label at x 64 and the value at x 232.
            int y = 64;

            // Only the listed modes draw a heading; for any other value only the Back line is
            // drawn, at y = 96.
            if (map.WeatherMode == Weather.WeatherSim.WeatherModes.TirNaNog)
            {
                Draw(game, "[M] Tir Na Nog Weather", false, ref y); y += 32;
            }
            else if (map.WeatherMode == Weather.WeatherSim.WeatherModes.Evergreen)
            {
                Draw(game, "[M] Evergreen Weather", false, ref y); y += 32;
            }
            else if (map.WeatherMode == Weather.WeatherSim.WeatherModes.Voide)
            {
                Draw(game, "[M] Voide Weather", false, ref y); y += 32;
            }
            else if (map.WeatherMode == Weather.WeatherSim.WeatherModes.Briar)
            {
                Draw(game, "[M] Briar Weather not implemented", false, ref y); y += 32;
            }
            else if (map.WeatherMode == Weather.WeatherSim.WeatherModes.Normal)
            {
                Draw(game, "[M] Normal Weather", false, ref y); y += 32;

                if (map.LockedWeather)
                {
                    Draw(game, "[L] Weather Locked", false, ref y); y += 32;

                    Draw(game, "[S] " + (map.SnapLockedWeather ? "Snapped" : "Not Snapped"), false, ref y); y += 32;

                    Draw(game, "[R] Rain:", false, ref y);
                    // Values are shown as whole percentages: 0.3 shows as 30 and a wind of -0.5 as
                    // -50.
                    Draw(game, string.Format("{0}", (int)Math.Round(map.LockedRain * 100f)), true, ref y); y += 32;
                    Draw(game, "[C] Snow:", false, ref y);
                    Draw(game, string.Format("{0}", (int)Math.Round(map.LockedSnow * 100f)), true, ref y); y += 32;
                    Draw(game, "[W] Wind:", false, ref y);
                    Draw(game, string.Format("{0}", (int)Math.Round(map.LockedWind * 100f)), true, ref y); y += 32;
                    Draw(game, "[F] Fog:", false, ref y);
                    Draw(game, string.Format("{0}", (int)Math.Round(map.LockedFog * 100f)), true, ref y); y += 32;
                    Draw(game, "[H] Sun:", false, ref y);
                    Draw(game, string.Format("{0}", (int)Math.Round(map.LockedSun * 100f)), true, ref y); y += 32;
                    Draw(game, "[O] Overcast:", false, ref y);
                    Draw(game, string.Format("{0}", (int)Math.Round(map.LockedOvercast * 100f)), true, ref y);
                }
                else
                {
                    Draw(game, "[L] Lock Weather", false, ref y);
                }
            }
            // This step puts Back one row below the last line drawn in Normal mode, and two rows
            // below the heading in the other modes, where the heading already advanced y.
            y += 32;
            Draw(game, "[Esc] Back", false, ref y);
        }

        /// <summary>
        /// Draws one boxed line at the given row; y is only read here, so callers advance it
        /// themselves.
        /// </summary>
        private void Draw(BaseGame game, string str, bool right, ref int y)
        {
            game.DrawStringInBox(str, new Vector2(right ? 232 : 64, y), Color.White, Color.Black, 4, null);
        }
    }
}
