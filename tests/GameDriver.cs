using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Tests
{
    /// <summary>
    /// Runs a game in this process one frame at a time under the X server the tests run in
    /// (xvfb-run). Keys go into MonoGame's own keyboard list, the mouse moves and clicks through
    /// the X server (xdotool), so the game reads them as it reads a player's.
    /// The working folder is a copy of the program's folders with CanDebug.txt one folder above
    /// it when debug is wanted, as the programs look for it.
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        public readonly Game Game;
        private readonly string previousFolder;
        private readonly string root;
        private List<Keys> keys;

        /// <summary>
        /// A project folder of this repository, found above the test program's folder.
        /// </summary>
        public static string ProjectFolder(string name)
        {
            string folder = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(folder, name)))
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(folder, name);
        }

        public GameDriver(string projectFolder, bool debug, Func<Game> create)
        {
            previousFolder = Directory.GetCurrentDirectory();
            root = Path.Combine(Path.GetTempPath(), "gamedriver-" + Guid.NewGuid().ToString("N"));
            string work = Path.Combine(root, "run");
            Directory.CreateDirectory(work);
            if (debug)
                File.WriteAllText(Path.Combine(root, "CanDebug.txt"), "");
            foreach (string folder in Directory.GetDirectories(projectFolder))
            {
                string name = Path.GetFileName(folder);
                if (name != "bin" && name != "obj" && name != "src" && name != "Content")
                    CopyFolder(folder, Path.Combine(work, name));
            }
            Directory.SetCurrentDirectory(work);
            Game = create();
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from))
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }

        /// <summary>
        /// Runs frames as the game's own loop does: the window's events first (MonoGame's SDL
        /// platform reads the mouse from them), then one update and draw.
        /// </summary>
        public void Frames(int count)
        {
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            MethodInfo events = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < count; i++)
            {
                events.Invoke(platform, null);
                Game.RunOneFrame();
                keys ??= (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            }
        }

        /// <summary>
        /// Presses the last key while the ones before it (Shift, Ctrl) are held, as a player does.
        /// </summary>
        public void Press(params Keys[] chord)
        {
            Frames(1);
            keys.AddRange(chord[..^1]);
            Frames(1);
            keys.Add(chord[^1]);
            Frames(1);
            keys.Remove(chord[^1]);
            Frames(1);
            keys.Clear();
            Frames(2);
        }

        /// <summary>
        /// Types letters, digits, spaces and underscores (Shift+minus).
        /// </summary>
        public void Type(string text)
        {
            foreach (char c in text)
            {
                if (c == '_')
                    Press(Keys.LeftShift, Keys.OemMinus);
                else
                    Press(c == ' ' ? Keys.Space : (Keys)char.ToUpperInvariant(c));
            }
        }

        /// <summary>
        /// Clicks the left (or the right) button at a point of the game window. The pointer is put
        /// there through MonoGame, since the window here may miss the X server's motion events and
        /// then learns the position only from the press, one frame too late for the game's world
        /// position; the button goes through the X server, which takes it a moment later, so each
        /// step waits, frame by frame, until the game sees it.
        /// </summary>
        public void Click(Point inWindow, bool right = false)
        {
            string button = right ? "3" : "1";
            Func<ButtonState> state = () => right ? Mouse.GetState().RightButton : Mouse.GetState().LeftButton;
            Mouse.SetPosition(inWindow.X, inWindow.Y);
            FramesUntil(() => Mouse.GetState().Position == inWindow);
            XDoTool("mousedown", button);
            FramesUntil(() => state() == ButtonState.Pressed);
            XDoTool("mouseup", button);
            FramesUntil(() => state() == ButtonState.Released);
            Frames(2);
        }

        /// <summary>
        /// Runs frames, at least one, until the game sees the pointer's new state (at most 5 s).
        /// </summary>
        public void FramesUntil(Func<bool> seen)
        {
            Stopwatch waited = Stopwatch.StartNew();
            do
                Frames(1);
            while (!seen() && waited.Elapsed < TimeSpan.FromSeconds(5));
        }

        public static void XDoTool(params string[] arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false }))
                process.WaitForExit();
        }

        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static T StaticField<T>(Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).GetValue(null);
        }

        public void Dispose()
        {
            keys?.Clear();
            Game?.Dispose();
            // The game shuts MonoGame's audio down but leaves it marked as started, so the next
            // game in this process would find no sound device; marked as not started, it starts again.
            FieldInfo audioState = typeof(Microsoft.Xna.Framework.Audio.SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            audioState.SetValue(null, Enum.ToObject(audioState.FieldType, 0));
            // BaseGame's scissor state stays bound to the graphics device of the game that first
            // drew with it; the next game in this process gets one of its own.
            typeof(MonoProtoFramework.BaseGame).GetField("scissorTestState", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new Microsoft.Xna.Framework.Graphics.RasterizerState { ScissorTestEnable = true });
            // The game's sims, and the level's objects, stay in static lists that a new game adds
            // to or reuses (only the game's own restart clears the objects); cleared, the next game
            // in this process makes its own (and its pond spawns fish again). So do the banners.
            TopDownEditor.SimManager.ClearSims();
            TopDownEditor.GameStatePlayGame.RememberedGameObjectsPerLevel.Clear();
            StaticField<List<MonoProtoFramework.GUI.GUIControlBanner>>(typeof(MonoProtoFramework.BaseGame), "Banners").Clear();
            // Volume ramps left running are timed by the disposed game's clock.
            StaticField<System.Collections.IList>(typeof(MonoProtoFramework.SoundManager), "ControlledSounds").Clear();
            // A debug editor closed in the disposed game leaves its return flags set, and the next
            // game's editor would take them as its own return and move the camera.
            MonoProtoFramework.BaseGame.returningFromEditorMode = false;
            MonoProtoFramework.BaseGame.returningFromComboSpriteEditor = false;
            Directory.SetCurrentDirectory(previousFolder);
            Directory.Delete(root, true);
        }
    }
}
