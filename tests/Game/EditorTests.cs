using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using TopDownEditor;
using Xunit;
using static Tests.GameDriver;

namespace Tests.GameProgram
{
    /// <summary>
    /// The menu's Editor (E): GameStateGameModeEditor(true) on the level last worked on.
    /// </summary>
    [Collection("Games")]
    public class EditorTests
    {
        /// <summary>
        /// Each editing mode shows its panel; a tile painted from the tile panel and a marker placed
        /// from the object panel are saved with Ctrl+S and are there when the editor is opened
        /// again; the preview walks the player and ends.
        /// </summary>
        [Fact]
        public void EditsSavesAndLoadsALevelAndPreviewsIt()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                List<Keys> held = StaticField<List<Keys>>(typeof(Keyboard), "_keys");
                driver.Frames(3);
                driver.Press(Keys.E);
                driver.Frames(10);
                Assert.IsType<GameStateGameModeEditor>(Field<GameStateBase>(driver.Game, "currentGameState"));
                TopDownMap map = GameStateGameModeEditor.currentMap;
                Assert.NotNull(map);

                // Ctrl+1 to Ctrl+7 pick the modes; each shows its own panel.
                System.Type[] panels = { typeof(PanelTileSelector), typeof(PanelLayer), typeof(PanelLayer), typeof(PanelGameObjectBrowser),
                    typeof(PanelAIConfig), typeof(PanelProjectTracking), typeof(PanelTimeOfDay) };
                for (int mode = 0; mode < panels.Length; mode++)
                {
                    driver.Press(Keys.LeftControl, Keys.D1 + mode);
                    Assert.Equal((TopDownEditor.EditingMode)mode, GameStateGameModeEditor.editMode);
                    Assert.Contains(Field<IList>(GameStateGameModeEditor.editingPanel, "activePanels").Cast<object>(), p => p.GetType() == panels[mode]);
                }

                // U leaves read-only mode, Home shows the map's top left. A tile is picked in the
                // tile panel and painted on the map.
                driver.Press(Keys.U);
                driver.Press(Keys.Home);
                driver.Press(Keys.LeftControl, Keys.D1);
                driver.Click(GameStateGameModeEditor.editingPanel.tileSelectorPanel.destRects[1].Center);
                driver.Click(new Point(300, 300));
                Assert.Equal(1, Enumerable.Range(0, map.LayerCount).Sum(map.GetTileCount));

                // Y opens the object panel: the Marker filter, its first row, Accept; Ctrl+click places it.
                driver.Press(Keys.LeftControl, Keys.D4);
                driver.Press(Keys.Y);
                driver.Click(new Point(60, 20));
                driver.Click(new Point(200, 60));
                driver.Click(new Point(530, 27));
                held.Add(Keys.LeftControl);
                driver.Click(new Point(500, 400));
                held.Clear();
                Assert.IsType<ScriptObject_LevelMarker>(Assert.Single(map.PrefabObjects).GetGameObject());

                driver.Press(Keys.LeftControl, Keys.S);

                // Back on the menu, E opens a new editor, which loads the level from its files.
                ((BaseGame)driver.Game).ReturnToMenu();
                driver.Press(Keys.E);
                driver.Frames(10);
                TopDownMap loaded = GameStateGameModeEditor.currentMap;
                Assert.NotSame(map, loaded);
                Assert.Equal(map.MapName, loaded.MapName);
                Assert.Equal(1, Enumerable.Range(0, loaded.LayerCount).Sum(loaded.GetTileCount));
                Assert.IsType<ScriptObject_LevelMarker>(Assert.Single(loaded.PrefabObjects).GetGameObject());

                // F7 starts the preview, where D walks the player right; F7 ends it.
                driver.Press(Keys.F7);
                Assert.True(StaticField<bool>(typeof(GameStateGameModeEditor), "PreviewingPlayerMovement"));
                float startX = GameStatePlayGame.player.MovementComp.Position.X;
                held.Add(Keys.D);
                driver.Frames(30);
                held.Clear();
                Assert.True(GameStatePlayGame.player.MovementComp.Position.X > startX);
                driver.Press(Keys.F7);
                Assert.False(StaticField<bool>(typeof(GameStateGameModeEditor), "PreviewingPlayerMovement"));
            }
        }
    }
}
