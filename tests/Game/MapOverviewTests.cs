using System.IO;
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

                overview.SelectMap(overview.GetLevelIndexOf("Cowpat Farm"), true);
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
