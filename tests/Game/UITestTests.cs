using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GameStates;
using MonoProtoFramework.GUI;
using TopDownEditor;
using Xunit;
using static Tests.GameDriver;

namespace Tests.GameProgram
{
    /// <summary>
    /// The menu's "Editor UI Controls Test" button: GameStateUITest with its scroll bar and dropdown.
    /// </summary>
    [Collection("Games")]
    public class UITestTests
    {
        /// <summary>
        /// The button's handler opens the test screen at 1280x920; a click halfway down the scroll
        /// bar's track scrolls it halfway, so the markers drawn beside it move up.
        /// </summary>
        [Fact]
        public void MenuOpensTheUITestAndItsScrollBarScrolls()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                driver.Frames(3);
                GameStateBase menu = Field<GameStateBase>(driver.Game, "currentGameState");
                menu.GetType().GetMethod("UITestButton_Clicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { null });
                driver.Frames(3);

                GameStateUITest uiTest = Assert.IsType<GameStateUITest>(Field<GameStateBase>(driver.Game, "currentGameState"));
                Assert.Equal(new Point(1280, 920), new Point(BaseGame.GameWindowWidth, BaseGame.GameWindowHeight));
                GUIControlScrollBar scrollbar = Field<GUIControlScrollBar>(uiTest, "scrollbar");
                Assert.Equal(0, scrollbar.OffsetPixels);

                // The menu made the game full screen, where the mouse is read in display pixels and
                // scaled to the game's size: the click at game point (410, 200) is given in display
                // pixels. The track runs from 10 to 390 once the screen has updated it.
                DisplayMode display = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
                driver.Click(new Point(410 * display.Width / BaseGame.GameWindowWidth, 200 * display.Height / BaseGame.GameWindowHeight));

                Assert.InRange(scrollbar.PercentScrolled, 0.45f, 0.55f);
                Assert.True(scrollbar.OffsetPixels < -400);
                Assert.IsType<GameStateUITest>(Field<GameStateBase>(driver.Game, "currentGameState"));
            }
        }
    }
}
