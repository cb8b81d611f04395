using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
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
        /// Each editing mode shows its panel; a tile painted from the tile panel on layer 1, over
        /// an empty layer 0, and a marker placed from the object panel are saved with Ctrl+S and
        /// are there, on their layer, when the editor is opened again; the preview walks the player
        /// and ends, and ending a night preview stops the night loop; console commands open their
        /// editors.
        /// Edge cases of the tools do nothing rather than fail: a tile pasted with the pointer
        /// below the map (then back on it), the pointer on the map's bottom edge, the object brush
        /// stepped onto a tag no sprite has and through that empty
        /// list, a tree name added twice in the tree editor, a set repeated or cloned in the
        /// Animated Tiles Editor (F12 menu) when there are no sets, and a light let go of with
        /// Escape while it is held in Preview mode.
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

                // The Misc panel, opened by its header: Load Saved Map lies clear of the minimap
                // drawn below Adjust Position, and a click on it loads the level again.
                PanelMisc misc = GameStateGameModeEditor.editingPanel.miscPanel;
                driver.Click(misc.HeaderButton.Location.Center);
                Rectangle loadSaved = Field<MonoProtoFramework.GUI.GUIControlButton>(misc, "ReturnToSavedVersionButton").Location;
                Assert.False(loadSaved.Intersects(misc.map.maparea));
                driver.Click(loadSaved.Center);
                Assert.NotSame(map, GameStateGameModeEditor.currentMap);
                map = GameStateGameModeEditor.currentMap;
                driver.Click(misc.HeaderButton.Location.Center);

                // Notes mode with three notes: the Misc panel starts right under the Project
                // Tracking header and its three 20 px rows, and that header still folds it.
                driver.Press(Keys.LeftControl, Keys.D6);
                PanelProjectTracking tracking = GameStateGameModeEditor.editingPanel.projectTrackingPanel;
                for (int i = 0; i < 3; i++)
                    GameStateGameModeEditor.currentOverview.mouseoverMap.DevNotes.Add(new DevelopmentNote { Details = "Note " + i });
                driver.Frames(2);
                Assert.Equal(tracking.HeaderButton.Location.Bottom + 3 * 20, misc.HeaderButton.Location.Y);
                driver.Click(tracking.HeaderButton.Location.Center);
                Assert.Equal(tracking.HeaderButton.Location.Bottom, misc.HeaderButton.Location.Y);

                // U leaves read-only mode, Home shows the map's top left. A tile is picked in the
                // tile panel and painted on layer 1 (']'), above the empty layer 0.
                driver.Press(Keys.U);
                driver.Press(Keys.Home);
                driver.Press(Keys.LeftControl, Keys.D1);
                driver.Press(Keys.OemCloseBrackets);
                driver.Click(GameStateGameModeEditor.editingPanel.tileSelectorPanel.destRects[1].Center);
                driver.Click(new Point(300, 300));
                Assert.Equal(1, Enumerable.Range(0, map.LayerCount).Sum(map.GetTileCount));
                Assert.Equal(1, map.GetTileCount(1));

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
                Assert.Equal(1, loaded.GetTileCount(1));
                Assert.IsType<ScriptObject_LevelMarker>(Assert.Single(loaded.PrefabObjects).GetGameObject());

                // F7 starts the preview, with the HUD open, where D walks the player right; F7
                // ends it: the editor's window size is back and the HUD is closed.
                driver.Press(Keys.F7);
                Assert.Equal(960, BaseGame.GameWindowWidth);
                int overlays = BaseGame.uiManager.Overlays.Count();
                Assert.NotEqual(0, overlays);
                Assert.True(StaticField<bool>(typeof(GameStateGameModeEditor), "PreviewingPlayerMovement"));
                float startX = GameStatePlayGame.player.MovementComp.Position.X;
                held.Add(Keys.D);
                driver.Frames(30);
                held.Clear();
                Assert.True(GameStatePlayGame.player.MovementComp.Position.X > startX);
                driver.Press(Keys.F7);
                Assert.False(StaticField<bool>(typeof(GameStateGameModeEditor), "PreviewingPlayerMovement"));
                Assert.Equal(new Point(1280, 920), new Point(BaseGame.GameWindowWidth, BaseGame.GameWindowHeight));
                Assert.Empty(BaseGame.uiManager.Overlays);
                Assert.Empty(BaseGame.uiManager.Roots);

                // A second preview opens the HUD once again, not twice.
                driver.Press(Keys.F7);
                Assert.Equal(overlays, BaseGame.uiManager.Overlays.Count());
                driver.Press(Keys.F7);
                Assert.Empty(BaseGame.uiManager.Overlays);

                // In Preview mode (Ctrl+7) the preview starts at the time panel's hour, 0, a night
                // hour, so the night loop plays; F7 ends the preview and stops it.
                driver.Press(Keys.LeftControl, Keys.D7);
                driver.Press(Keys.F7);
                Assert.Equal(SoundState.Playing, GameStatePlayGame.nightAmbient.State);
                driver.Press(Keys.F7);
                Assert.Equal(SoundState.Stopped, GameStatePlayGame.nightAmbient.State);
                driver.Press(Keys.LeftControl, Keys.D4);

                // Commands typed into the console (backquote) open their editors, which draw, and
                // Escape closes each back to the level editor.
                FieldInfo editorMode = typeof(GameStateGameModeEditor).GetField("CurrentSpecialEditorModeOverride", BindingFlags.NonPublic | BindingFlags.Static);
                var commands = new (string, System.Type)[] { ("GenerateTileUsageStats", typeof(TileAnalysisView)), ("TestHeadVariant", typeof(TestHeadVariant)),
                    ("ViewerLayeredAnimInfo", typeof(ViewerLayeredAnimInfo)) };
                foreach ((string command, System.Type editor) in commands)
                {
                    driver.Press(Keys.OemTilde);
                    driver.Type(command);
                    driver.Press(Keys.Enter);
                    driver.Frames(5);
                    Assert.IsType(editor, editorMode.GetValue(null));
                    driver.Press(Keys.Escape);
                    Assert.Null(editorMode.GetValue(null));
                }

                // A painted tile is picked with Alt+click and copied; Ctrl+V with the pointer in
                // the margin below the map (End) pastes nothing.
                driver.Press(Keys.Home);
                driver.Press(Keys.LeftControl, Keys.D1);
                driver.Click(GameStateGameModeEditor.editingPanel.tileSelectorPanel.destRects[1].Center);
                driver.Click(new Point(300, 300));
                int tiles = Enumerable.Range(0, loaded.LayerCount).Sum(loaded.GetTileCount);
                held.Add(Keys.LeftAlt);
                driver.Click(new Point(300, 300));
                held.Clear();
                driver.Press(Keys.LeftControl, Keys.C);
                driver.Press(Keys.End);
                Mouse.SetPosition(300, 912);
                driver.Frames(5);
                driver.Press(Keys.LeftControl, Keys.V);
                Assert.Equal(tiles, Enumerable.Range(0, loaded.LayerCount).Sum(loaded.GetTileCount));
                // The pointer moved onto the map's bottom edge (while the view settles): the pointer
                // readout's collision look-up counts that row of pixels as outside the map.
                int edge = loaded.MapHeight * loaded.actualTileSize;
                for (int i = 0; i < 60 && BaseGame.MouseRelativePosition.Y != edge; i++)
                {
                    Mouse.SetPosition(300, Mouse.GetState().Y + edge - BaseGame.MouseRelativePosition.Y);
                    driver.Frames(1);
                }
                Assert.Equal(edge, BaseGame.MouseRelativePosition.Y);

                // B turns the object brush on; Shift+period steps the tag list back onto its last
                // tag, which no sprite has, and period (a held key repeats only each 0.2 s) and
                // comma step through its empty sprite list; B turns the brush off, and F puts back
                // the free-hand paint type that B also changed.
                Mouse.SetPosition(500, 400);
                driver.Frames(5);
                driver.Press(Keys.Home);
                driver.Press(Keys.LeftControl, Keys.D4);
                driver.Press(Keys.B);
                Assert.True(GameStateGameModeEditor.GameObjectBrushMode);
                driver.Press(Keys.LeftShift, Keys.OemPeriod);
                driver.Frames(20);
                driver.Press(Keys.OemPeriod);
                driver.Press(Keys.OemComma);
                driver.Press(Keys.B);
                Assert.False(GameStateGameModeEditor.GameObjectBrushMode);
                driver.Press(Keys.F);
                Assert.Equal(TopDownEditor.PaintDrawingType.FreeHand, GameStateGameModeEditor.paintDrawingType);

                // tree_editor opens the tree editor; a name typed into New Tree Name and Add Tree
                // clicked twice adds one tree.
                driver.Press(Keys.OemTilde);
                driver.Type("tree_editor");
                driver.Press(Keys.Enter);
                driver.Frames(5);
                AIEditorStateChooseTree chooser = (AIEditorStateChooseTree)Assert.IsType<Editor_AI>(editorMode.GetValue(null)).States[AIEditorStateType.ChooseTree];
                driver.Click(chooser.AddTreeTextBox.Location.Center);
                driver.Type("twice");
                driver.Press(Keys.Enter);
                driver.Click(chooser.AddTreeButton.Location.Center);
                driver.Click(chooser.AddTreeButton.Location.Center);
                Assert.Single(chooser.Options, o => o.Name == "twice");
                Assert.Contains("twice", ScriptedEventManager.ScriptedEventTreeData.Keys);
                driver.Press(Keys.Escape);
                Assert.Null(editorMode.GetValue(null));

                // F12, Down to Editor Debug, Right into it, Down to Animated Tiles Editor and
                // Right open it; with no sets, N and plus do nothing.
                driver.Press(Keys.F12);
                IList items = Field<IList>(BaseGame.debugmenu, "menuItems");
                MonoProtoFramework.Debug.MenuItem section = items.Cast<MonoProtoFramework.Debug.MenuItem>().First(i => i.Name == "Editor Debug ->");
                for (int i = 0; i < items.Count && !section.Selected; i++)
                    driver.Press(Keys.Down);
                driver.Press(Keys.Right);
                IList entries = Field<IList>(section, "menusubsections");
                MonoProtoFramework.Debug.MenuItem animatedTiles = entries.Cast<MonoProtoFramework.Debug.MenuItem>().First(i => i.Name == "Animated Tiles Editor");
                for (int i = 0; i < entries.Count && !animatedTiles.Selected; i++)
                    driver.Press(Keys.Down);
                driver.Press(Keys.Right);
                Assert.IsType<AnimatedTilesEditor>(editorMode.GetValue(null));
                driver.Press(Keys.N);
                driver.Press(Keys.OemPlus);
                driver.Press(Keys.Escape);
                Assert.Null(editorMode.GetValue(null));

                // Ctrl+7 is Preview: Ctrl+click adds a light there, selected in the light panel;
                // Escape while the light is held down clears the selection and the hold.
                driver.Press(Keys.LeftControl, Keys.D7);
                int lights = loaded.Lights.Count;
                held.Add(Keys.LeftControl);
                driver.Click(new Point(400, 450));
                held.Clear();
                Assert.Equal(lights + 1, loaded.Lights.Count);
                Assert.NotNull(PanelLight.selectedLight);
                Mouse.SetPosition(460, 510);
                driver.Frames(5);
                XDoTool("mousedown", "1");
                driver.FramesUntil(() => Mouse.GetState().LeftButton == ButtonState.Pressed);
                driver.Press(Keys.Escape);
                Assert.Null(PanelLight.selectedLight);
                XDoTool("mouseup", "1");
            }
        }

        /// <summary>
        /// Editors opened from the level editor show and keep their data: the noticeboard task
        /// editor adds a trigger and shows its properties, and with no triggers the wheel over its
        /// list scrolls nowhere, a new trigger takes a UID no other holds, and F7 copies a row for
        /// a trigger that makes no task; the item editor (=) shows a recipe's result item in its counter
        /// after a seed was shown; the sequence editor puts each sequence right below the one
        /// before by that one's display height, so a click on its +/- folds it.
        /// </summary>
        [Fact]
        public void ToolEditorsShowTheirData()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                File.WriteAllText(Path.Combine("Data", "TaskTriggers.xml"), "<ArrayOfNoticeboardTaskTrigger />");
                driver.Frames(3);
                driver.Press(Keys.E);
                driver.Frames(10);
                FieldInfo editorMode = typeof(GameStateGameModeEditor).GetField("CurrentSpecialEditorModeOverride", BindingFlags.NonPublic | BindingFlags.Static);

                // The trigger file holds none: New adds one, with no description, and opens its
                // properties, where Delete removes it again.
                driver.Press(Keys.OemTilde);
                driver.Type("editor_noticeboard");
                driver.Press(Keys.Enter);
                driver.Frames(5);
                Editor_NoticeboardTaskEditor noticeboard = Assert.IsType<Editor_NoticeboardTaskEditor>(editorMode.GetValue(null));
                Assert.Empty(NoticeboardTaskManager.taskTriggers);
                driver.Click(Field<MonoProtoFramework.GUI.GUIControlButton>(noticeboard, "newButton").Location.Center);
                Assert.Single(NoticeboardTaskManager.taskTriggers);
                driver.Click(Field<MonoProtoFramework.GUI.GUIControlButton>(noticeboard, "deleteTask").Location.Center);
                Assert.Empty(NoticeboardTaskManager.taskTriggers);
                // A notch of the wheel down over the list, given as SDL's wheel event gives it
                // (the window here gets no wheel events from the X server).
                Mouse.SetPosition(200, 300);
                driver.Frames(5);
                FieldInfo wheel = typeof(Mouse).GetField("ScrollY", BindingFlags.NonPublic | BindingFlags.Static);
                wheel.SetValue(null, (int)wheel.GetValue(null) - 120);
                driver.Frames(3);
                Assert.Equal(0, Field<int>(noticeboard, "triggerOffset"));
                // A trigger left after the one before it was deleted keeps UID 1; New takes 2.
                NoticeboardTaskManager.taskTriggers.Add(new NoticeboardTaskTrigger { Name = "Kept", UID = 1 });
                driver.Click(Field<MonoProtoFramework.GUI.GUIControlButton>(noticeboard, "newButton").Location.Center);
                Assert.Equal(new[] { 1, 2 }, NoticeboardTaskManager.taskTriggers.Select(trigger => trigger.UID));
                driver.Click(Field<MonoProtoFramework.GUI.GUIControlButton>(noticeboard, "deleteTask").Location.Center);
                // F7 copies one row a trigger, also for a big request with no details, which
                // makes no sample task.
                NoticeboardTaskTrigger empty = new NoticeboardTaskTrigger { Name = "Empty", UID = 3, taskType = TriggerTaskType.Big_Request };
                NoticeboardTaskManager.taskTriggers.Add(empty);
                driver.Press(Keys.F7);
                Assert.Contains("Empty\tBig_Request\tFalse\tFalse\t\n", GameStateEnterName.clipboardThing.GetClipboardContents());
                NoticeboardTaskManager.taskTriggers.Remove(empty);
                driver.Press(Keys.Escape);
                Assert.Null(editorMode.GetValue(null));

                // = opens the item editor on its first item, a seed; the next is a recipe whose
                // result item lies beyond the growable presets' range.
                driver.Press(Keys.OemPlus);
                PickupItemEditor items = Assert.IsType<PickupItemEditor>(editorMode.GetValue(null));
                PickupableObject recipe = LootManager.FullItemLookup[Field<List<int>>(items, "filteredList")[1]];
                recipe.typeOfPickup = PickupType.RECIPE;
                recipe.GrowablePresetIdx = GrowablePresetManager.presets.Count + 5;
                driver.Press(Keys.Down);
                Assert.Equal(recipe.GrowablePresetIdx, Field<MonoProtoFramework.GUI.GUIControlCounter>(items, "growablePresetCounter").CounterValue);
                driver.Press(Keys.Escape);
                Assert.Null(editorMode.GetValue(null));

                // Nothing in the editor opens the sequence editor yet; it is entered as the
                // console's editors are. Its rows read clicks while drawing, so each frame runs
                // one update and one draw.
                ScriptedSequenceManager.SequencesForEdit.Clear();
                for (int s = 0; s < 2; s++)
                {
                    ScriptedStep step = new ScriptedStep { actions = new ScriptedActionCombo() };
                    for (int a = 0; a < 3; a++)
                        step.actions.Actions.Add(new ScriptedActionChangeMoney(a));
                    ScriptedSequenceManager.SequencesForEdit.Add(new MiniScriptedSequence("Sequence " + s, s) { Steps = { step } });
                }
                driver.Game.IsFixedTimeStep = false;
                SequenceEditorMode sequences = new SequenceEditorMode();
                GameStateGameModeEditor.EnterEditorMode(sequences);
                driver.Frames(3);
                List<DisplayedSequence> shown = Field<List<DisplayedSequence>>(sequences, "currentSequences");
                driver.Click(new Point(500, 40 + shown[0].GetDisplayHeight() + 15));
                Assert.True(shown[0].Expanded);
                Assert.False(shown[1].Expanded);
                driver.Press(Keys.Escape);
                Assert.Null(editorMode.GetValue(null));
            }
        }
    }
}
