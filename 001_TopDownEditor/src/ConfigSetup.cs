/*
 * Holds user settings as static fields and loads and saves them to a plain-text ConfigSetup.ini,
 * one setting per line. ReadConfigFile resets run, volume and invert defaults, handles the
 * player-facing keys itself, and passes every other line to the per-line ReadConfigFileBasics. The
 * parameterless ReadConfigFileBasics runs that same per-line parser over the whole file without
 * the resets. SaveConfig writes the settings back in forms both readers match by prefix. SetVolume
 * stores into its IntVariable and pushes the value to SoundEffect.MasterVolume. The music volume
 * reaches playing tracks only through MusicVolume_Changed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.NewUI;
using System;
using System.IO;
using static TopDownEditor.GameStatePlayGame;

namespace TopDownEditor
{
    public static class ConfigSetup
    {
        /// <summary>
        /// Saved as a bare KBMClick or KBMHold line rather than a key=value pair.
        /// </summary>
        public static bool UseClickForKBM = true;
        public static bool UseClickForGamepad = false;
        public static bool SwitchThumbsticks = false;
        public static bool AutosaveLog = false;
        public static bool DisableGamepad = false;
        public static string DefaultLanguage = "EN";
        public static string ENGLISH_LANGUAGE_CODE = "EN";
        public static bool FullScreen = true;
        public static bool IsLeftPrimary = true;
        public static bool PixelFont = true; 
        public static int GamepadStyle = -1;

        public static bool SmoothCameraFollow = true;
        public static bool VSync = true;
        public static bool ShowTooltips = true;
        public static bool Screenshake = true;
        public static bool InvertX = false;
        public static bool InvertY = false;

        /// <summary>
        /// Starts at 80, but ReadConfigFile resets it to 75 before reading the file.
        /// </summary>
        public static IntVariable volumeVariable = new IntVariable(80, 0, 100, 1, "SFX {0}");
        /// <summary>
        /// Starts at 60, and ReadConfigFile resets it to 60 before reading.
        /// </summary>
        public static IntVariable musicvolumeVariable = new IntVariable(60, 0, 100, 1, "Music {0}");

        public static bool Accessibility_ReduceFlashing = false;
        public static int Accessibility_CombatSpeed = 100;

        internal static bool GetSmoothCameraFollowState()
        {
            return SmoothCameraFollow;
        }

        public static void Update()
        {
            // The flag is copied on every call, so a Screenshake change takes effect at the next
            // Update.
            Camera2d.ScreenshakeEnabled = Screenshake;
        }

        private static string GetConfigFilename()
        {
            return "ConfigSetup.ini";
        }

        public static void ReadConfigFileBasics()
        {
            // Path.Combine with one argument returns it unchanged, so the name resolves against
            // the current working directory. A missing file leaves the current values untouched.
            var customInputFile = Path.Combine(GetConfigFilename());
            if (!File.Exists(customInputFile))
                return;
            using (StreamReader file = new StreamReader(customInputFile))
            {
                string line;
                while ((line = file.ReadLine()) != null)
                {
                    ReadConfigFileBasics(line);
                }
            }
        }

        /// <summary>
        /// One line is handled per call. Only the first matching prefix in the if/else chain
        /// applies, but the LoadSetting calls below run on every line regardless.
        /// </summary>
        private static void ReadConfigFileBasics(string line)
        {
            if (line.StartsWith("NoPauseNotice"))
            {
                BaseGame.ShowPauseNotice = false;
            }
            else if (line.StartsWith("Language="))
            {
                // Example: "Language=FR" gives "FR". Everything after the first '=' is kept
                // untrimmed.
                DefaultLanguage = line.Substring(line.IndexOf('=') + 1);
            }
            else if (line.StartsWith("Fullscreen="))
            {
                // Any text containing "true" counts as true, so an empty or misspelt value reads
                // as false.
                FullScreen = line.Contains("true");
            }
            else if (line.StartsWith("KBMClick"))
            {
                UseClickForKBM = true;
            }
            else if (line.StartsWith("KBMHold"))
            {
                UseClickForKBM = false;
            }
            else if (line.StartsWith("GamepadClick"))
            {
                UseClickForGamepad = true;
            }
            else if (line.StartsWith("GamepadHold"))
            {
                UseClickForGamepad = false;
            }
            else if (line.StartsWith("AutosaveLog"))
            {
                AutosaveLog = true;
            }
            else if (line.StartsWith("LeftPrimary="))
            {
                IsLeftPrimary = line.Contains("true");
            }
            else if (line.StartsWith("PixelFont="))
            {
                PixelFont = line.Contains("true");
            }
            else if (line.StartsWith("SmoothCameraFollow="))
            {
                SmoothCameraFollow = line.Contains("true");
            }
            else if (line.StartsWith("VSync="))
            {
                VSync = line.Contains("true");
            }
            // These keys are matched by prefix, so a line starting with a key but followed by
            // other text still sets it.
            LoadSetting("Input_SwitchThumbsticks", ref SwitchThumbsticks, line);
            LoadSetting("Accessibility_ReduceFlashing", ref Accessibility_ReduceFlashing, line);
            LoadSetting("Accessibility_NoWarping", ref Renderer.NoWarping, line);
            LoadSetting("Bloom", ref Renderer.BloomQuality, line);
            LoadSetting("Emission", ref Renderer.EmissionQuality, line);
            LoadSetting("FlowingWater", ref Renderer.FlowingWater, line);
            LoadSetting("DisableGamepad", ref DisableGamepad, line);
            LoadSetting("Text_BackgroundStrength", ref UILabel.TextBackgroundStrength, line);
            LoadSetting("Text_AntiAliasing", ref UILabel.TextAntiAliasingPercent, line);
            LoadSetting("Text_Speed", ref UILabel.SpeedSetting, line);
            LoadSetting("UI_Mode", ref UserSettings.UIMode, line);
        }

        /// <summary>
        /// The bool form needs no '=', only the key prefix and the word "true" somewhere on the
        /// line.
        /// </summary>
        private static void LoadSetting(string key, ref bool setting, string line)
        {
            if (line.StartsWith(key))
            {
                setting = line.Contains("true");
            }
        }

        private static void LoadSetting(string key, ref int setting, string line)
        {
            // Example: "Text_Speed=3" sets 3. Only the text between the first and second '=' is
            // parsed, and lines without '=' are ignored.
            if (line.StartsWith(key) && line.Contains("="))
                setting = UtilityFunctions.ParseInt(line.Split('=')[1]);
        }

        public static void ReadConfigFile()
        {
            // Defaults are set before reading, so keys missing from the file fall back to these
            // values rather than earlier ones.
            PlayerEntity.DefaultToRun = true;

            // SetVolume also applies the SFX master volume at once, while SetMusicVolume only
            // stores the value.
            SetVolume(75);
            SetMusicVolume(60);

            InvertX = false;
            InvertY = false;

            var customInputFile = Path.Combine(GetConfigFilename());
            if (!File.Exists(customInputFile))
                return;
            using (StreamReader file = new StreamReader(customInputFile))
            {
                string line;
                while ((line = file.ReadLine()) != null)
                {
                    if (line.StartsWith("AlwaysRun="))
                    {
                        PlayerEntity.DefaultToRun = line.Contains("true");
                    }
                    else if (line.StartsWith("Volume="))
                    {
                        SetVolume(UtilityFunctions.ParseInt(line.Substring(line.IndexOf('=') + 1)));
                    }
                    else if (line.StartsWith("MusicVolume="))
                    {
                        SetMusicVolume(UtilityFunctions.ParseInt(line.Substring(line.IndexOf('=') + 1)));
                    }
                    else if (line.StartsWith("InverseX"))
                    {
                        InvertX = line.Contains("true");
                    }
                    else if (line.StartsWith("InverseY"))
                    {
                        InvertY = line.Contains("true");
                    }
                    else if (line.StartsWith("SmoothCameraFollow="))
                    {
                        SmoothCameraFollow = line.Contains("true");
                    }
                    else if (line.StartsWith("Screenshake="))
                    {
                        Screenshake = line.Contains("true");
                    }
                    else if (line.StartsWith("VSync="))
                    {
                        VSync = line.Contains("true");
                    }
                    else if (line.StartsWith("ShowTooltips="))
                    {
                        ShowTooltips = line.Contains("true");
                    }
                    else
                    {
                        // Unmatched lines go to the basic parser so that one pass loads both sets
                        // of keys.
                        ReadConfigFileBasics(line);
                    }
                }
            }
        }

        public static void SaveConfig()
        {
            var configFilename = Path.Combine(GetConfigFilename());
            // StreamWriter on a path overwrites an existing file, so each save rewrites the whole
            // file.
            using (StreamWriter file = new StreamWriter(configFilename))
            {
                file.WriteLine("AlwaysRun=" + (PlayerEntity.DefaultToRun ? "true" : "false"));
                file.WriteLine("Volume=" + GetVolumeInt());
                file.WriteLine("MusicVolume=" + GetMusicVolumeInt());
                file.WriteLine("Language=" + DefaultLanguage);

                file.WriteLine("Screenshake=" + (Screenshake ? "true" : "false"));
                file.WriteLine("InverseX=" + (InvertX ? "true" : "false"));
                file.WriteLine("InverseY=" + (InvertY ? "true" : "false"));
                file.WriteLine(UseClickForKBM ? "KBMClick" : "KBMHold");
                file.WriteLine(UseClickForGamepad ? "GamepadClick" : "GamepadHold");
                // Saved from the live window state rather than the FullScreen field.
                file.WriteLine("Fullscreen=" + (BaseGame.IsFullScreen() ? "true" : "false"));
                file.WriteLine("LeftPrimary=" + (IsLeftPrimary ? "true" : "false"));
                file.WriteLine("PixelFont=" + (PixelFont ? "true" : "false"));
                file.WriteLine("SmoothCameraFollow=" + (SmoothCameraFollow ? "true" : "false"));
                file.WriteLine("VSync=" + (VSync ? "true" : "false"));
                file.WriteLine("ShowTooltips=" + (ShowTooltips ? "true" : "false"));
                // These flag lines are written only when set. The reader changes the setting only
                // when the line is present, so an absent line leaves the current value.
                if (!BaseGame.ShowPauseNotice)
                    file.WriteLine("NoPauseNotice");
                if (AutosaveLog)
                    file.WriteLine("AutosaveLog");

                SaveSetting("Input_SwitchThumbsticks", SwitchThumbsticks, file);
                SaveSetting("Accessibility_ReduceFlashing", Accessibility_ReduceFlashing, file);
                SaveSetting("Accessibility_NoWarping", Renderer.NoWarping, file);
                SaveSetting("Bloom", Renderer.BloomQuality, file);
                SaveSetting("Emission", Renderer.EmissionQuality, file);
                SaveSetting("FlowingWater", Renderer.FlowingWater, file);
                SaveSetting("DisableGamepad", DisableGamepad, file);
                SaveSetting("Text_BackgroundStrength", UILabel.TextBackgroundStrength, file);
                SaveSetting("Text_AntiAliasing", UILabel.TextAntiAliasingPercent, file);
                SaveSetting("Text_Speed", UILabel.SpeedSetting, file);
                SaveSetting("UI_Mode", UserSettings.UIMode, file);
            }
        }
        private static void SaveSetting(string key, bool setting, StreamWriter file)
        {
            file.WriteLine(key + "=" + (setting ? "true" : "false"));
        }

        private static void SaveSetting(string key, int setting, StreamWriter file)
        {
            // Written as "key=value", e.g. "Bloom=2", the form the int LoadSetting splits on '='.
            file.WriteLine($"{key}={setting}");
        }


        /// <summary>
        /// Creates the language's text folder under TextPath when it does not exist yet; the config
        /// is not saved here.
        /// </summary>
        internal static void SetLanguage(string newLanguage)
        {
            DefaultLanguage = newLanguage;
            if (!Directory.Exists(Path.Combine(BaseGame.TextPath, DefaultLanguage)))
                Directory.CreateDirectory(Path.Combine(BaseGame.TextPath, DefaultLanguage));
        }

        public static void Volume_Changed()
        {
            // A value of 0 forces a master volume of exactly 0 instead of using GetAsVolume.
            if (volumeVariable.Value == 0)
                SoundEffect.MasterVolume = 0f;
            else
                SoundEffect.MasterVolume = volumeVariable.GetAsVolume();
        }

        public static void AmbientVolume_Changed()
        {
        }

        public static void MusicVolume_Changed()
        {
            // Only music handles that currently exist get the new volume.
            if (music != null)
                music.SetVolume(musicvolumeVariable.GetAsVolume());
            if (tempMusic != null)
                tempMusic.SetVolume(musicvolumeVariable.GetAsVolume());
            if (TitleSound != null)
                TitleSound.SetVolume(musicvolumeVariable.GetAsVolume());
        }


        internal static float GetMusicVolume()
        {
            // Zero is mapped to silence directly, as in Volume_Changed.
            if (musicvolumeVariable.Value == 0)
                return 0f;

            return musicvolumeVariable.GetAsVolume();
        }

        internal static float GetVolume()
        {
            if (volumeVariable.Value == 0)
                return 0f;

            return volumeVariable.GetAsVolume();
        }

        internal static void SetVolume(int newVal)
        {
            volumeVariable.Value = newVal;
            Volume_Changed();
        }

        internal static void SetMusicVolume(int newVal)
        {
            // Playing music does not change until MusicVolume_Changed is called.
            musicvolumeVariable.Value = newVal;
        }

        internal static int GetMusicVolumeInt()
        {
            return musicvolumeVariable.Value;
        }
        internal static int GetVolumeInt()
        {
            return volumeVariable.Value;
        }

    }

}
