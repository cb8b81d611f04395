using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using TopDownEditor;
using Xunit;
using static Tests.GameDriver;

namespace Tests.GameProgram
{
    /// <summary>
    /// The menu's "Map Overview..." (M key): the editor on the world overview "World".
    /// </summary>
    [Collection("Games")]
    public class MapOverviewTests
    {
        /// <summary>
        /// The overview is made with its eleven areas and saved on first start; an area chosen as
        /// the overview's right click chooses it opens its level in the editor, F6 returns to the
        /// overview and Ctrl+S there writes the file again.
        /// </summary>
        [Fact]
        public void MapOverviewOpensALevelAndSaves()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                driver.Frames(3);
                driver.Press(Keys.M);

                Assert.IsType<GameStateGameModeEditor>(Field<GameStateBase>(driver.Game, "currentGameState"));
                OverviewMapSelector overview = GameStateGameModeEditor.currentOverview;
                Assert.Equal(11, overview.allMaps.Count);
                Assert.True(File.Exists("Data/Maps/World.xml"));

                // A click selects Cowpat Farm and a right drag moves it: the overview stays, the
                // right button's release ends the drag and opens no level.
                OverviewMap cowpat = overview.GetSelectableMap("Cowpat Farm");
                Point start = cowpat.OnScreenRect.Location;
                Point at = ((BaseGame)driver.Game).ConvertToScreenSpace(cowpat.OnScreenRect.Center);
                driver.Click(at);
                Assert.Same(cowpat, overview.editingMap);
                XDoTool("mousedown", "3");
                driver.FramesUntil(() => Mouse.GetState().RightButton == ButtonState.Pressed);
                for (int step = 1; step <= 6; step++)
                {
                    Point to = at + new Point(step * 5, step * 3);
                    Mouse.SetPosition(to.X, to.Y);
                    driver.FramesUntil(() => Mouse.GetState().Position == to);
                    driver.Frames(1);
                }
                XDoTool("mouseup", "3");
                driver.FramesUntil(() => Mouse.GetState().RightButton == ButtonState.Released);
                driver.Frames(3);
                Assert.Null(GameStateGameModeEditor.currentMap);
                Assert.False(overview.SelectedMap);
                Assert.Equal(start + new Point(30, 18), cowpat.OnScreenRect.Location);

                // A plain right click on the area opens its level.
                driver.Click(at + new Point(30, 18), true);
                driver.Frames(3);
                Assert.Equal("Cowpat Farm", GameStateGameModeEditor.currentMap.MapName);

                driver.Press(Keys.F6);
                Assert.Null(GameStateGameModeEditor.currentMap);
                Assert.False(overview.SelectedMap);

                File.Delete("Data/Maps/World.xml");
                driver.Press(Keys.LeftControl, Keys.S);
                Assert.True(File.Exists("Data/Maps/World.xml"));
            }
        }
    }
}
