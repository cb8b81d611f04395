/*
 * Drives TestGame the way a player would, through GameDriver. Each test starts the game from its
 * project folder and runs a few frames. It then sends clicks, key presses and typed text, and
 * checks private game and GUI fields read by name through the Field and StaticField helpers. Some
 * tests change static BaseGame state (CheckBeforeExit, configManager.currentSettings) and set it
 * back before they end. The "Games" collection makes xUnit run these tests one at a time with the
 * others in that collection, since they share that static state.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Xunit;
using static Tests.GameDriver;

namespace Tests.Framework
{
    /// <summary>
    /// The framework's own program, TestGame, driven as a player drives it.
    /// </summary>
    [Collection("Games")]
    public class TestGameTests
    {
        /// <summary>
        /// The debug flag decides whether the debug keys and console respond (compare the
        /// Start(true) and Start(false) tests). Three frames run first, so callers see the state
        /// the game reaches after starting.
        /// </summary>
        private static GameDriver Start(bool debug)
        {
            GameDriver driver = new GameDriver(ProjectFolder("002_MonoProtoFramework"), debug, () => new TestGame());
            driver.Frames(3);
            return driver;
        }

        private static GameStateBase CurrentState(GameDriver driver)
        {
            // The field is looked up by its name string, so renaming currentGameState in BaseGame
            // breaks these tests only when they run.
            return Field<GameStateBase>(driver.Game, "currentGameState");
        }

        /// <summary>
        /// choice is the number of right-arrow clicks on the mode picker from its first option. For
        /// example, 2 clicks picks GameStateGameModeParticleTest.
        /// </summary>
        [Theory]
        [InlineData(0, typeof(TestGameStateGameMode))]
        [InlineData(1, typeof(GameStateGameModeDungeonGen))]
        [InlineData(2, typeof(GameStateGameModeParticleTest))]
        public void StartGameOpensTheChosenGameMode(int choice, Type expected)
        {
            using (GameDriver driver = Start(false))
            {
                GameStateBase menu = CurrentState(driver);
                Assert.IsType<TestGameStateMenu>(menu);

                GUIControlMultiChoice modes = Field<GUIControlMultiChoice>(menu, "newGameChoice");
                for (int i = 0; i < choice; i++)
                    driver.Click(Field<GUIControlButton>(modes, "rightbutton").Location.Center);
                driver.Click(Field<GUIControlButton>(menu, "newGameButton").Location.Center);
                // Frames run after the click so the requested state change has taken effect before
                // the check.
                driver.Frames(3);

                Assert.IsType(expected, CurrentState(driver));
            }
        }

        /// <summary>
        /// A screen with only a large multi-choice on it, updated and drawn as screens do their controls.
        /// </summary>
        private class ChoiceScreen : GameStateBase
        {
            /// <summary>
            /// Must be set before the screen's first Update or Draw; a null Choice throws
            /// NullReferenceException there.
            /// </summary>
            public GUIControlMultiChoiceLarge Choice;

            public override void Update(GameTime gameTime, BaseGame game) { Choice.Update(); }

            public override void Draw(GameTime gameTime, BaseGame game) { Choice.Draw(game); }
        }

        /// <summary>
        /// Six choices with room for three (200 wide less 10 and the two 32 pixel arrows leaves 126,
        /// three 32 pixel choices 8 apart): the right arrow brings the fourth into the last slot, the
        /// left arrow the first back into the first.
        /// </summary>
        [Fact]
        public void LargeChoiceArrowsBringTheHiddenChoicesIntoView()
        {
            using (GameDriver driver = Start(false))
            {
                string[] letters = { "A", "B", "C", "D", "E", "F" };
                GUIControlMultiChoiceLarge choice = new GUIControlMultiChoiceLarge(new Rectangle(100, 100, 200, 40), "Letters", letters,
                    new System.Collections.Generic.List<Rectangle> { GUIControlBase.STAR, GUIControlBase.STAR, GUIControlBase.STAR, GUIControlBase.STAR, GUIControlBase.STAR, GUIControlBase.STAR }, 0, 32, 32, true, Color.White);
                ((BaseGame)driver.Game).SetGameState(new ChoiceScreen { Choice = choice });
                // The slot centres are taken before scrolling. Clicking the same screen point
                // afterwards picks whatever choice the arrow has moved into that slot.
                System.Collections.Generic.List<GUIControlButton> buttons = Field<System.Collections.Generic.List<GUIControlButton>>(choice, "buttons");
                Point first = buttons[0].Location.Center, last = buttons[2].Location.Center;

                // One right arrow shifts the view by one choice, so slot three shows D instead of
                // C.
                driver.Click(Field<GUIControlButton>(choice, "rightbutton").Location.Center);
                driver.Click(last);
                Assert.Equal("D", choice.CurrentOption);

                driver.Click(Field<GUIControlButton>(choice, "leftbutton").Location.Center);
                driver.Click(first);
                Assert.Equal("A", choice.CurrentOption);
            }
        }

        [Fact]
        public void DebugKeysOpenTheDebugTools()
        {
            using (GameDriver driver = Start(true))
            {
                // F12 toggles the debug menu; the same key closes it below.
                driver.Press(Keys.F12);
                Assert.True(BaseGame.DebugMenuActive);
                // The open menu takes its own keys: Down moves the highlight.
                driver.Press(Keys.Down);
                // The highlight starts at 0, so one Down press gives 1.
                Assert.Equal(1, Field<int>(BaseGame.debugmenu, "highlightedoption"));
                driver.Press(Keys.F12);
                Assert.False(BaseGame.DebugMenuActive);

                driver.Press(Keys.P);
                Assert.True(Field<bool>(driver.Game, "paused"));
                // P again, so the sprite editor steps run unpaused.
                driver.Press(Keys.P);

                // Saved before the editor opens so it can be compared after the editor closes.
                Vector2 view = BaseGame.camera.MidPoint;
                driver.Press(Keys.F11);
                Assert.True(BaseGame.IsInSpriteEditorMode());
                // Minus on the only hand-made sprite (F5 shows those) leaves a blank one in its place.
                driver.Press(Keys.F5);
                driver.Press(Keys.OemMinus);
                // Exactly one sprite must remain: the blank replacement, not zero.
                Assert.Single(BaseGame.allSprites.sprites);
                // Renaming a tag (right click, type, Enter) keeps it in its place in the tag
                // editor, so the tags given to the sprite keep their names.
                driver.Press(Keys.T);
                // Screen positions of the tag editor's buttons, 100 px apart per tag: Tag 1 at x
                // 195, Tag 3 at 395, Tag 5 at 595. The third click passes true, which per the
                // comment above is a right click.
                driver.Click(new Point(395, 160));       // Tag 3
                driver.Click(new Point(595, 160));       // Tag 5
                driver.Click(new Point(195, 160), true); // Tag 1
                driver.Type("x");
                driver.Press(Keys.Enter);
                // Only the two left-clicked tags are on sprite 0, under their unchanged names.
                Assert.Equal(new[] { "Tag 3", "Tag 5" }, BaseGame.allSprites.GetTagsForSprite(0));
                driver.Press(Keys.T);
                driver.Press(Keys.F11);
                Assert.False(BaseGame.IsInSpriteEditorMode());
                // Leaving the sprite list editor gives back the view it was opened over.
                Assert.Equal(view, BaseGame.camera.MidPoint);

                // Shift with F11 toggles the combo sprite editor, a static flag, rather than the
                // sprite list editor.
                driver.Press(Keys.LeftShift, Keys.F11);
                Assert.True(StaticField<bool>(typeof(BaseGame), "comboSpriteEditorMode"));
                driver.Press(Keys.LeftShift, Keys.F11);
                Assert.False(StaticField<bool>(typeof(BaseGame), "comboSpriteEditorMode"));

                // The timeline editor is left open; the driver is disposed straight after.
                driver.Press(Keys.F10);
                Assert.True(Field<bool>(driver.Game, "timelineEditorMode"));
            }
        }

        [Fact]
        public void DebugToolsStayShutWithoutCanDebug()
        {
            using (GameDriver driver = Start(false))
            {
                // Without debug, neither the debug menu key nor the console key has any effect.
                driver.Press(Keys.F12);
                driver.Press(Keys.OemTilde);
                Assert.False(BaseGame.DebugMenuActive);
                Assert.False(Command.Active);
            }
        }

        [Fact]
        public void ConsoleRunsTypedCommands()
        {
            using (GameDriver driver = Start(true))
            {
                // The tilde key opens the console.
                driver.Press(Keys.OemTilde);
                Assert.True(Command.Active);
                driver.Type("help");
                driver.Press(Keys.Enter);

                // The console's output lines are joined so one Contains check searches them all.
                string output = string.Join("\n", StaticField<System.Collections.Generic.List<string>>(typeof(Command), "s_output"));
                Assert.Contains("collectGarbage", output);
                // "help" contains a p. This checks that keys typed into the console do not also
                // reach the game's pause key.
                Assert.False(Field<bool>(driver.Game, "paused"));

                driver.Press(Keys.Escape);
                Assert.False(Command.Active);
                // Once Escape has closed the console, P pauses the game again.
                driver.Press(Keys.P);
                Assert.True(Field<bool>(driver.Game, "paused"));
            }
        }

        [Fact]
        public void ShiftEscapeAsksBeforeExiting()
        {
            using (GameDriver driver = Start(false))
            {
                // Turned on only for this test and set back to false at its end.
                BaseGame.CheckBeforeExit = true;
                driver.Press(Keys.LeftShift, Keys.Escape);
                Assert.True(Field<bool>(driver.Game, "AwaitingExitConfirmation"));
                driver.Press(Keys.N);
                // N declines the exit, which clears the waiting flag.
                Assert.False(Field<bool>(driver.Game, "AwaitingExitConfirmation"));
                BaseGame.CheckBeforeExit = false;
            }
        }

        [Fact]
        public void BlurShownSpreadsDownAsWellAsAcross()
        {
            using (GameDriver driver = Start(false))
            {
                // The half-size scene the blur starts from: a white band 9 rows high across black.
                RenderTarget2D scene = Field<RenderTarget2D>(driver.Game, "blurTarget1");
                // Middle row of the half-size target. Rows band-4 through band+4 are white, giving
                // the 9-row band.
                int band = scene.Height / 2;
                Color[] pixels = new Color[scene.Width * scene.Height];
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = Math.Abs(i / scene.Width - band) <= 4 ? Color.White : Color.Black;
                scene.SetData(pixels);

                // DrawGaussianBlur is private, so it is invoked by reflection on the running game.
                typeof(BaseGame).GetMethod("DrawGaussianBlur", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(driver.Game, null);

                // 12 half-size rows above the band (24 on screen) is within the blur's reach.
                PresentationParameters screen = driver.Game.GraphicsDevice.PresentationParameters;
                Color[] shown = new Color[screen.BackBufferWidth * screen.BackBufferHeight];
                driver.Game.GraphicsDevice.GetBackBufferData(shown);
                // The back buffer is double the target's size, so half-size row band-12 becomes
                // screen row (band-12)*2, taken at mid-width. For a 360-row target that is row
                // 168, screen row 336. A red value of at least 20 there shows the blur spread
                // upward.
                Assert.InRange(shown[(band - 12) * 2 * screen.BackBufferWidth + screen.BackBufferWidth / 2].R, 20, 255);
            }
        }

        [Fact]
        public void SaveToAllConfigsSavesEveryConfig()
        {
            using (GameDriver driver = Start(false))
            {
                // The live settings are held and put back in the finally block, so later tests see
                // the game's own config.
                ConfigSettings held = BaseGame.configManager.currentSettings;
                try
                {
                    BaseGame.configManager.currentSettings = new ConfigSettings();
                    BaseGame.configManager.currentSettings.Values.Add(new ConfigSettings.ConfigValue { Name = "Speed", Value = 1 });
                    // Config1 to Config3 are written with Speed 1 so that only SaveToAllConfigs
                    // can make them 2.
                    for (int i = 1; i <= 3; i++)
                        BaseGame.configManager.SaveConfig("Config" + i);

                    BaseGame.configManager.currentSettings.Values[0].Value = 2;
                    ((BaseGame)driver.Game).SaveToAllConfigs();

                    for (int i = 1; i <= 3; i++)
                    {
                        // Each load is read back through currentSettings, so every config must now
                        // hold 2.
                        BaseGame.configManager.LoadConfig("Config" + i);
                        Assert.Equal(2, BaseGame.configManager.currentSettings.Values[0].Value);
                    }
                }
                finally
                {
                    BaseGame.configManager.currentSettings = held;
                }
            }
        }
    }
}
