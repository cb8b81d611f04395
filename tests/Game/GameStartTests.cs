using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using TopDownEditor;
using Xunit;
using static Tests.GameDriver;

namespace Tests.GameProgram
{
    /// <summary>
    /// The game program, Game1, from its start.
    /// </summary>
    [Collection("Games")]
    public class GameStartTests
    {
        [Fact]
        public void StartsOnTheMenuWithDebugOn()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                driver.Frames(3);
                Assert.IsType<GameStateMenu>(Field<GameStateBase>(driver.Game, "currentGameState"));
            }
        }

        [Fact]
        public void StartsTheDemoAtOnceWithoutDebug()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), false, () => new Game1()))
            {
                // Blank lines in the sound list are skipped as it loads.
                File.AppendAllText("Data/AllSounds.txt", "\n\n");
                driver.Frames(3);
                Assert.IsType<GameStatePlayGame>(Field<GameStateBase>(driver.Game, "currentGameState"));
                Assert.Equal("Willowdown Farm", GameStatePlayGame.currentMap.MapName);
            }
        }

        /// <summary>
        /// Program.Main as it runs: the game throws at its start (its Graphics folder is missing),
        /// and the error screen opens with the message and closes on a key.
        /// </summary>
        [Fact]
        public void ErrorScreenShowsWhatTheGameThrew()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), false, () => null))
            {
                Directory.Delete("Graphics", true);
                MyErrorHandler shown = null;
                int ticksShown = 0;
                // Once the error screen has been up a moment, a key is pressed on it.
                using (Timer closer = new Timer(_ =>
                {
                    shown ??= typeof(Microsoft.Xna.Framework.Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).GetValue(null) as MyErrorHandler;
                    if (shown != null && ++ticksShown == 2)
                        StaticField<System.Collections.Generic.List<Keys>>(typeof(Keyboard), "_keys").Add(Keys.Space);
                }, null, 1000, 500))
                {
                    typeof(TopDownEditor.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                }
                StaticField<System.Collections.Generic.List<Keys>>(typeof(Keyboard), "_keys").Clear();

                Assert.NotNull(shown);
                Assert.Contains("Graphics", shown.ErrorText);
                Assert.Contains("Initialize", shown.StackTrace);
            }
        }
    }
}
