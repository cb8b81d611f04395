using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GameStates;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewUI;
using TopDownEditor;
using TopDownEditor.NewUI;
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
        /// The button opens the test screen in a 1280x920 window; a click on the dropdown lists its
        /// options and a click on the fifth picks it; a click halfway down the scroll bar's track
        /// scrolls it halfway, so the markers drawn beside it move up.
        /// </summary>
        [Fact]
        public void MenuOpensTheUITestWhoseDropdownAndScrollBarAnswerTheMouse()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                driver.Frames(3);
                // The menu is full screen, where the mouse is read in display pixels and scaled to
                // the game's size.
                GameStateBase menu = Field<GameStateBase>(driver.Game, "currentGameState");
                Point button = Field<GUIControlButton>(menu, "uiTestButton").Location.Center;
                DisplayMode display = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
                driver.Click(new Point(button.X * display.Width / BaseGame.GameWindowWidth, button.Y * display.Height / BaseGame.GameWindowHeight));

                GameStateUITest uiTest = Assert.IsType<GameStateUITest>(Field<GameStateBase>(driver.Game, "currentGameState"));
                Assert.False(BaseGame.IsFullScreen());
                Assert.Equal(new Point(1280, 920), driver.Game.Window.ClientBounds.Size);

                // The options are 25 pixel rows under the box (440,10 150x25): Option5 is 135 to 160.
                GUIControlDropdown dropdown = Field<GUIControlDropdown>(uiTest, "dropdown");
                Assert.Equal("Option1", dropdown.CurrentOption);
                driver.Click(new Point(500, 22));
                Assert.True(dropdown.ShowingDropdown);
                driver.Click(new Point(500, 147));
                Assert.Equal("Option5", dropdown.CurrentOption);

                // The track runs from 10 to 390 once the screen has updated it.
                GUIControlScrollBar scrollbar = Field<GUIControlScrollBar>(uiTest, "scrollbar");
                Assert.Equal(0, scrollbar.OffsetPixels);
                driver.Click(new Point(410, 200));
                Assert.InRange(scrollbar.PercentScrolled, 0.45f, 0.55f);
                Assert.True(scrollbar.OffsetPixels < -400);
            }
        }

        /// <summary>
        /// Game1's table with a text column (as the stock order screen's "Order" column), its cells
        /// set as that screen sets them: a click on the header of the column it is sorted by flips it
        /// to ascending, by text.
        /// </summary>
        [Fact]
        public void TableHeaderClickSortsATextColumnByItsText()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                driver.Frames(3);
                DataTable table = new DataTable(UIManagerBase.Instance.AddNewRoot(), new Rectangle(0, 0, 300, 200), new List<string> { "Order" },
                    new List<DataTable.DataType> { DataTable.DataType.String }, true);
                foreach (string order in new[] { "Order 10 from 2", "Order 10 from 3", "Arriving Day 2" })
                    table.AddRow(new int?[] { null }).SetData(0, order);

                Field<List<UIFeature_Pressable>>(table, "topPressables")[0].InvokeClicked();
                Assert.Equal(new[] { "Arriving Day 2", "Order 10 from 2", "Order 10 from 3" }, Enumerable.Range(0, 3).Select(i => table.GetRow(i).data[0].StringValue));
            }
        }
    }
}
