/*
 * Undoes recorded editor operations and draws the editor's main view. UndoThisAction sends each
 * undo record, by its runtime type, to a handler that restores tiles, nav values, objects,
 * positions, layers, map size or custom data, then refreshes the panels that show that data. Combo
 * records replay their parts in reverse with partOfCombo set, so grid parts skip their own
 * refreshes and the combo refreshes once at the end. Draw passes through a chain of early returns
 * (mode override, profiling, test zone, overview, preview game, 3D, interior editing) before it
 * layers the map, overlays, notes, nav test route, brush, accessibility and resize widget. The
 * lighting, water, wind and interior members forward to previewGame while PreviewingPlayerMovement
 * is set, and otherwise return neutral values such as 0, false or Vector2.Zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    partial class GameStateGameModeEditor : GameStateBase, IDrawMap
    {
        /// <summary>
        /// Picks the handler from the record's runtime type. The first matching check wins, and a
        /// record of none of these types is ignored. partOfCombo only affects grid records; the
        /// other handlers do their own refreshing.
        /// </summary>
        private void UndoThisAction(UndoOperationBase op, bool partOfCombo)
        {
            if (op is UndoOperationGrid)
            {
                UndoGridChange(op as UndoOperationGrid, partOfCombo);

                // Inside a combo the whole-tile reaction is skipped here, because UndoCombo runs
                // it once after all of its parts are undone.
                if(!partOfCombo)
                {
                    EditorTileState.ReactToTotalTileChange();
                }
            }
            else if (op is UndoOperationGameObject)
            {
                UndoGameObjectChange(op as UndoOperationGameObject);
            }
            else if (op is UndoOperationGameObjectLayer)
            {
                UndoGameObjectLayer(op as UndoOperationGameObjectLayer);
            }
            else if (op is UndoOperationMapSize)
            {
                UndoMapResize(op as UndoOperationMapSize);
            }
            else if (op is UndoOperationMoveDevNote)
            {
                UndoMoveDevNote(op as UndoOperationMoveDevNote);
            }
            else if (op is UndoOperationMoveLevelExits)
            {
                UndoMoveExits(op as UndoOperationMoveLevelExits);
            }
            else if (op is UndoOperationMoveSim)
            {
                UndoMoveSims(op as UndoOperationMoveSim);
            }
            else if (op is UndoOperationCombo)
            {
                UndoCombo(op as UndoOperationCombo);
            }
            else if (op is UndoOperationGameObjectCustomData)
            {
                UndoCustom(op as UndoOperationGameObjectCustomData);
            }
            else if (op is UndoOperationNavGrid)
            {
                UndoNavChange(op as UndoOperationNavGrid);
            }
            else if (op is UndoOperationLayerChange)
            {
                UndoLayerChange(op as UndoOperationLayerChange);
            }
            else if (op is UndoOperationReplaceGameObject)
            {
                UndoReplace(op as UndoOperationReplaceGameObject);
            }
        }

        /// <summary>
        /// Every object in the record gets the same previousID back. The record therefore holds a
        /// single prior prefab ID for the whole group, and count stats are refreshed after the IDs
        /// change.
        /// </summary>
        private void UndoReplace(UndoOperationReplaceGameObject replaceUndo)
        {
            for (int i = 0; i < replaceUndo.objects.Count; i++)
            {
                replaceUndo.objects[i].PrefabID = replaceUndo.previousID;
            }

            editorgameObjectState.RefreshCountStats();
            editingPanel.RefreshSelectedPanel();
        }

        private void UndoLayerChange(UndoOperationLayerChange layerchangeUndo)
        {
            // layerBeforeChange is read in step with objects, so entry i must hold the layer that
            // objects[i] had before the change.
            for (int i = 0; i < layerchangeUndo.objects.Count; i++)
            {
                layerchangeUndo.objects[i].Layer = layerchangeUndo.layerBeforeChange[i];
            }

            editingPanel.RefreshSelectedPanel();
        }

        private void UndoCustom(UndoOperationGameObjectCustomData customDataUndo)
        {
            // Restores the old custom data on the prefab, then re-initialises its live game object
            // from the data read back, so the object reflects the restored values and not the
            // undone ones.
            customDataUndo.prefab.SetCustomData(customDataUndo.OldCustomData);
            customDataUndo.prefab.GetGameObject().Init(customDataUndo.prefab.GetCustomData());
            editingPanel.RefreshSelectedPanel();

        }

        private void UndoNavChange(UndoOperationNavGrid undoOperationNavGrid)
        {
            // Copies the saved nav grid for one layer back into the static navDepthCollision
            // array, indexed as [row, column, layer] over the current map size. The map's
            // accessible data is reset afterwards.
            for (int j = 0; j < currentMap.MapHeight; j++)
            {
                for (int i = 0; i < currentMap.MapWidth; i++)
                {
                    TopDownMap.navDepthCollision[j, i, undoOperationNavGrid.Layer] = undoOperationNavGrid.undogrid[j, i];
                }
            }

            currentMap.ResetAccessible();

        }

        private void UndoMoveExits(UndoOperationMoveLevelExits undoOperationMoveLevelExits)
        {
            // Each exit is shifted by the stored delta. The direction of the undo comes from the
            // record's delta and AdjustLocation; it is not reversed here.
            foreach (ScriptObject_LevelExit level in undoOperationMoveLevelExits.exits)
            {
                level.AdjustLocation(undoOperationMoveLevelExits.deltaMoveChange);
            }
        }

        private void UndoMoveSims(UndoOperationMoveSim undoOperationMoveSim)
        {
            // Every sim in the record is shifted by the same stored delta.
            foreach (ScriptSimBase sim in undoOperationMoveSim.sim)
            {
                sim.AdjustLocation(undoOperationMoveSim.deltaMoveChange);
            }
        }

        private void UndoMoveDevNote(UndoOperationMoveDevNote undoOperationMoveDevNote)
        {
            foreach (DevelopmentNote note in undoOperationMoveDevNote.notes)
            {
                // Dev notes take the delta as separate X and Y values, unlike exits and sims,
                // which take the delta directly.
                note.AdjustLocation(undoOperationMoveDevNote.deltaMoveChange.X, undoOperationMoveDevNote.deltaMoveChange.Y);
            }
        }

        private void UndoCombo(UndoOperationCombo undoOperationCombo)
        {
            // Records whether any part changed tiles or map size, so the tile reaction and layer
            // panels are refreshed once rather than per part.
            bool undoChangedMap = false;
            // Walks backwards so the most recent part is undone first. For a combo of [paint grid,
            // resize map], the resize is reverted before the paint.
            for (int i = undoOperationCombo.operations.Count - 1; i >= 0; i--)
            {
                // Passing true stops each grid part from refreshing on its own. A nested combo
                // still refreshes itself, because UndoCombo ignores the flag.
                UndoThisAction(undoOperationCombo.operations[i], true);

                // Nav grid parts do not set the flag, so a combo made only of nav edits ends
                // without the tile refresh.
                if (undoOperationCombo.operations[i] is UndoOperationGrid || undoOperationCombo.operations[i] is UndoOperationMapSize)
                {
                    undoChangedMap = true;
                }
            }

            if (undoChangedMap)
            {
                EditorTileState.ReactToTotalTileChange();
                editingPanel.layerPanel.RefreshLayerInfo();
                editingPanel.tileInfoPanel.UpdateLayerInfo();
            }
        }

        private void UndoMapResize(UndoOperationMapSize undoOperationMapSize)
        {
            // The map goes back to the recorded width and height. The mouse-over map is sized from
            // the record's Size value, and then the resize dimensions and tile preview grid are
            // rebuilt to match.
            currentMap.SetWidthAndHeight(undoOperationMapSize.previouswidth, undoOperationMapSize.previousheight);
            currentOverview.mouseoverMap.SetWidthAndHeight(undoOperationMapSize.Size);
            SetResizeDimensions();
            editorTileState.SetupPreviewGrid();
        }

        private void UndoGameObjectLayer(UndoOperationGameObjectLayer undoOperationGameObjectLayer)
        {
            // Only objects still present in the map get their old layer back. Objects removed
            // since the change are skipped.
            foreach (IPrefab g in undoOperationGameObjectLayer.objects)
            {
                if (currentMap.PrefabObjects.Contains(g))
                {
                    g.Layer = undoOperationGameObjectLayer.OldLayer;
                }
            }

            editingPanel.selectedObjectPanel.RefreshInfo();

            // The multi-selection panel is rebuilt only when more than one object is selected. For
            // a single selection, the selected-object panel refresh above is enough.
            if (editorgameObjectState.selectedobjects.Count > 1)
            {
                editingPanel.multiSelectionPanel.Init();
            }
        }

        private void UndoGameObjectChange(UndoOperationGameObject undoOperationGameObject)
        {
            // If the first affected object is outside the camera window, the view jumps to its
            // centre so the undo is visible. An empty object list skips this.
            if (undoOperationGameObject.objects.Count > 0)
            {
                if (!undoOperationGameObject.objects[0].LocationRect.Intersects(BaseGame.CameraWindowRect))
                {
                    GoToLevelCoords(undoOperationGameObject.objects[0].LocationRect.Center);
                }
            }

            if (undoOperationGameObject.op == GameObjectOperation.ADD)
            {
                // Add and move undos are delegated to the game-object state. Remove is undone here
                // by adding each object back to the map.
                editorgameObjectState.UndoAdd(undoOperationGameObject);                
            }
            else if (undoOperationGameObject.op == GameObjectOperation.REMOVE)
            {
                foreach (IPrefab g in undoOperationGameObject.objects)
                {
                    currentMap.AddPrefabObject(g);
                }
                editorgameObjectState.RefreshCountStats();
            }
            else if (undoOperationGameObject.op == GameObjectOperation.MOVE)
            {
                editorgameObjectState.UndoMove(undoOperationGameObject);
            }
            else if (undoOperationGameObject.op == GameObjectOperation.SCALE)
            {
                // Scale undo resizes only objects still in the map, by the stored delta.
                foreach (IPrefab g in undoOperationGameObject.objects)
                {
                    if (currentMap.PrefabObjects.Contains(g))
                    {
                        g.AdjustSize(undoOperationGameObject.deltaMoveChange);
                    }
                }
            }
            else
            {
                // Any operation kind not listed above stops with an exception rather than being
                // skipped.
                throw new Exception("Unhandled undo!");
            }

        }

        private void UndoGridChange(UndoOperationGrid undoOperationGrid, bool partOfCombo)
        {
            // Restores tile IDs for one layer across the whole current map.
            for (int j = 0; j < currentMap.MapHeight; j++)
            {
                for (int i = 0; i < currentMap.MapWidth; i++)
                {
                    // Writes happen only when the record is forced or the editor is in tile edit
                    // or tile remove mode. In any other mode a non-forced record leaves the grid
                    // as it is.
                    if (undoOperationGrid.Force || editMode == EditingMode.EditTiles || editMode == EditingMode.RemoveTiles)
                    {
                        currentMap.grid[(int)j, (int)i, undoOperationGrid.Layer].tileID = undoOperationGrid.undogrid[j, i];
                    }
                }
            }

            // Layer and tile info panels refresh here only for a standalone undo; combos refresh
            // them once at the end.
            if(!partOfCombo)
            {
                editingPanel.layerPanel.RefreshLayerInfo();
                editingPanel.tileInfoPanel.UpdateLayerInfo();
            }
        }

        public override void PrepForCameraMove()
        {
            // Camera-move preparation matters only for the preview game, so nothing happens while
            // editing.
            if (PreviewingPlayerMovement)
            {
                previewGame.PrepForCameraMove();
            }
        }

        public override void Draw(GameTime gameTime, BaseGame game)
        {
            // Draws nothing when a special mode override is active and hides the main view. With
            // no override, drawing continues.
            if (!(CurrentSpecialEditorModeOverride == null || CurrentSpecialEditorModeOverride.IsMainViewVisible))
            {
                return;
            }

            if (BaseGame.DrawProfilingHistory)
            {
                return;
            }

            // The test zone and the map overview each replace the whole editor view and return
            // straight after drawing.
            if (InTestZone)
            {
                theTestZone.Draw(game);
                return;
            }

            if (!currentOverview.SelectedMap)
            {
                currentOverview.Draw(game);
                return;
            }

            // The map loads lazily on the first draw after a map is selected, bracketed by
            // profiling markers that time the load.
            if (currentMap == null)
            {
                BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.DRAW_2D, ReportSection.EDITOR_LOADMAP);
                LoadMap();
                BaseGame.profilingAssistance.REPORT_TIMING(ReportSection.DRAW_2D, ReportSection.EDITOR_LOADMAP_FINISH);
            }

            // While the player preview runs, the preview game draws the entire scene and no editor
            // overlays are added.
            if (PreviewingPlayerMovement)
            {
                previewGame.Draw(gameTime, game);
                return;
            }

            // In 3D trial mode nothing 2D is drawn; Draw3D renders instead.
            if(try3D)
            {
                return;
            }

            if(InteriorEditMode)
            {
                interiorEditor.Draw(game);
                return;
            }

            // Every mode except Preview draws the layered map and the editing overlays. Preview
            // mode relies on the lighting path (DrawSceneToLight) for the map.
            if (editMode != EditingMode.Preview)
            {
                // The shared light counter is zeroed before the layered map is drawn with this
                // editor as the draw target.
                GameStatePlayGame.LightCount = 0;
                currentMap.DrawLayeredMap(game, this, Point.Zero);
                DrawLevelExits(game);

                if(editMode == EditingMode.GameObjects)
                {
                    // Selection outlines are hidden while the brush or prefab picker is active,
                    // and when an override turns off object highlighting.
                    if(!GameObjectBrushMode && !PrefabPickerMode)
                    {
                        if(CurrentSpecialEditorModeOverride == null || CurrentSpecialEditorModeOverride.ShowObjectHighlight)
                        {
                            editorgameObjectState.DrawGameObjectOutlines(game);
                        }
                    }

                    // In the brush's reset-size mode, scaled outlines are drawn instead.
                    if(GameObjectBrushMode && gameObjectBrushSystem.BrushSystemMode == BrushMode.RESET_SIZE)
                    {
                        editorgameObjectState.DrawScaledOutlines(game);
                    }
                }

                if (ShowGridLines)
                {
                    DrawGridLines(game);
                }

                if (ShowWater)
                {
                    currentMap.DrawWaterForLayer(game, GetOnscreenBounds());
                }

                if (ShowCollision)
                {
                    // With DrawCollisionLast, tile collision is drawn for each depth from 0 up to
                    // and including the maximum tile depth.
                    if (DrawCollisionLast)
                    {
                        for (int i = 0; i <= currentMap.GetTileMaxDepth(); i++)
                        {
                            DrawCollisionForLayerDepth(game, i);
                        }
                    }

                    // Holding right Alt hides the collision shapes of onscreen prefabs while
                    // leaving tile collision visible.
                    if (!BaseGame.IsKeyDown_Old(Keys.RightAlt))
                    {
                        for (int j = 0; j < onscreenPrefabs.Count; j++)
                        {
                            onscreenPrefabs[j].DrawCollision(game);
                        }
                    }
                }

                if (IsEditingNav())
                {
                    // The loop breaks as soon as i is not 0 or Alt is held. Only depth 0 is ever
                    // drawn: i=0 with Alt up draws it, and i=1 breaks. Holding Alt hides the nav
                    // overlay entirely.
                    for (int i = 0; i <= currentMap.GetTileMaxDepth(); i++)
                    {
                        if (i != 0 || BaseGame.IsAltDown())
                        {
                            break;
                        }
                        DrawNavForLayer(game, i);
                    }
                }

                if(GameStatePlayGame.DrawInteriorDebug)
                {
                    // Only the visible tile range is scanned, clamped to 0 and to the map size.
                    // Tiles labelled Inside are filled brown at 80% opacity.
                    for (int i = Math.Max(0, topOnscreenTileY); i <= bottomOnscreenTileY && i < currentMap.MapHeight; i++)
                    {
                        for (int j = Math.Max(0, leftOnscreenTileX); j < currentMap.MapWidth && j <= rightOnscreenTileX; j++)
                        {
                            if (currentMap.IsLabelledTile(j, i, TopDownMap.LabelledType.Inside))
                            {
                                game.DrawColoredRectangle(new Rectangle(j * TopDownMap.ACTUAL_TILE_SIZE, i * TopDownMap.ACTUAL_TILE_SIZE, TopDownMap.ACTUAL_TILE_SIZE, TopDownMap.ACTUAL_TILE_SIZE),
                                    Color.Brown * 0.8f);
                            }
                        }
                    }
                }
            }

            // Notes are shown unless HideNotes is set, and are always shown in Notes mode.
            if (!HideNotes || editMode == EditingMode.Notes)
            {
                for (int i = 0; i < currentOverview.mouseoverMap.DevNotes.Count; i++)
                {
                    currentOverview.mouseoverMap.DevNotes[i].Draw(game);

                    if(previewMouseHoverNote != null)
                    {
                        game.DrawRectOutline(Color.White, previewMouseHoverNote.Location, 3);
                    }
                }
                
            }

            if (ShowPlayerTest)
            {
                game.DrawColoredRectangle(PlayerPosition, Color.Gold);
            }

            DrawMousePositionPreview(game);
            editorgameObjectState.DrawMouseSelectArea(game);

            if(paintDrawingType == PaintDrawingType.Select)
            {
                editorTileState.DrawSelectedArea(game);
            }
            // The nav test shows the start tile in green and the end tile in red, scaling tile
            // coordinates by the tile size.
            if (TestingNavMode)
            {
                game.DrawColoredRectangle(
                    new Rectangle(TestStartPosition.X * currentMap.actualTileSize,
                                  TestStartPosition.Y * currentMap.actualTileSize,
                                  currentMap.actualTileSize,
                    currentMap.actualTileSize), Color.Green);

                game.DrawColoredRectangle(
                   new Rectangle(TestEndPosition.X * currentMap.actualTileSize,
                                 TestEndPosition.Y * currentMap.actualTileSize,
                                 currentMap.actualTileSize,
                   currentMap.actualTileSize), Color.Red);

                if (CalculatedRoute != null)
                {
                    // The offset moves line ends to tile centres. With a tile size of 32, route
                    // point (3,4) is drawn at (112,144).
                    int offset = currentMap.actualTileSize / 2;
                    for (int i = 0; i < CalculatedRoute.Count; i++)
                    {
                        // Each point is joined to the next one, so a route of n points draws n-1
                        // lines and a single point draws none.
                        if (i + 1 < CalculatedRoute.Count)
                        {
                            game.DrawLine(Color.Gold, new Vector2(CalculatedRoute[i].X * currentMap.actualTileSize + offset, CalculatedRoute[i].Y * currentMap.actualTileSize + offset),
                                new Vector2(CalculatedRoute[i + 1].X * currentMap.actualTileSize + offset, CalculatedRoute[i + 1].Y * currentMap.actualTileSize + offset), 5);
                        }
                    }
                }
            }

            if (editMode == EditingMode.GameObjects)
            {
                if (GameObjectBrushMode)
                {
                    gameObjectBrushSystem.Draw(game);
                }
            }

            // Accessibility is recomputed on every frame while the flag or nav editing is on. It
            // is only drawn while Shift is held.
            if (GameStatePlayGame.ShowAccessibleAreas || IsEditingNav())
            {
                if (currentOverview.mouseoverMap.LevelLinks.Count > 0)
                {
                    // Floods from the first level link's start point, converted from pixels to
                    // tiles by dividing by the tile size. For example, (320,96) with 32-pixel
                    // tiles gives tile (10,3).
                    currentMap.FillAccessible(currentOverview.mouseoverMap.LevelLinks[0].StartPoint / new Point(currentMap.actualTileSize));
                }
                else
                {
                    // With no level links, the flood starts at the map centre. A 40x30 map starts
                    // at (20,15); integer division rounds odd sizes down.
                    currentMap.FillAccessible(new Point(currentMap.MapWidth / 2, currentMap.MapHeight / 2));
                }

                if (BaseGame.IsShiftDown())
                {
                    currentMap.DrawAccessibleAreasOnscreen(game, topOnscreenTileY, bottomOnscreenTileY, leftOnscreenTileX, rightOnscreenTileX);
                }
            }

            if (EditMapSizeMode)
            {
                resizeWidget.Draw(game);
            }

            // An override can draw in world space on top of everything else in the frame.
            if (CurrentSpecialEditorModeOverride != null)
            {
                if (CurrentSpecialEditorModeOverride.DrawInWorld)
                {
                    CurrentSpecialEditorModeOverride.Draw(game);
                }
            }
        }

        public override void DrawToBuffer(BaseGame game)
        {
            // The minimap render target is redrawn only when the minimap reports a change, so most
            // frames skip this buffer.
            if (editingPanel.miscPanel.map.ChangedMap)
            {
                game.SetRenderTarget(BaseGame.minimap);
                // A pending clear fills the whole minimap with the panel colour once, then drops
                // the flag so later changes draw over the existing contents.
                if (editingPanel.miscPanel.map.ClearContents)
                {
                    game.DrawColoredRectangle(BaseGame.minimap.Bounds, EditorPanel.PANEL_COLOR);
                    editingPanel.miscPanel.map.ClearContents = false;
                }

                editingPanel.miscPanel.map.DrawChangedMap(game);
                // Ends the sprite batch opened for the minimap target before other drawing
                // continues.
                game.EndSpriteBatch();
            }
        }

        private void DrawLevelExits(BaseGame game)
        {
            // Level exits are drawn from the mouse-over map's link list, and not from currentMap.
            foreach (ScriptObject_LevelExit level in currentOverview.mouseoverMap.LevelLinks)
            {
                level.Draw(game);
            }
        }

        private void DrawMousePositionPreview(BaseGame game)
        {
            // No cursor preview is drawn while the player preview runs.
            if (PreviewingPlayerMovement)
            {
                return;
            }

            // All cursor previews require the active layer to accept drawing (nav or tile) and the
            // tile state to allow a mouse preview.
            if (editingPanel.layerPanel.CanDrawOnLayer(IsEditingNav()))
            {
                if (editorTileState.IsModeSuitableForMousePreview())
                {
                    if (editMode == EditingMode.EditTiles)
                    {
                        // The tile brush preview is hidden while the left mouse button or gamepad
                        // A is held, so it does not cover tiles being painted.
                        if (!BaseGame.mouseInput.mouseLeftPressed && !BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                        {
                            editorTileState.DrawEditTileMousePreview(game);
                        }
                    }

                    if (editMode == EditingMode.EditTiles)
                    {
                        editorTileState.DrawSelectedTileOutline(game);
                    }

                    if (editMode != EditingMode.Preview)
                    {
                        // Tile editing, notes and game objects each have their own preview. The
                        // object preview is skipped in brush mode because the brush draws its own.
                        if (IsInTileEditingMode())
                        {
                            editorTileState.DrawMousePositionPreview(game);
                        }
                        else if (editMode == EditingMode.Notes)
                        {
                            DrawPreviewOfNote(game);
                        }
                        else if (editMode == EditingMode.GameObjects)
                        {
                            if (!GameObjectBrushMode)
                            {
                                editorgameObjectState.DrawPreviewOfGameObject(game);
                            }
                        }
                    }
                }
            }
        }

        private void DrawPrefabObjectsAtLayerDepth(BaseGame game, int layerDepth)
        {
            // Draws the editor view of onscreen prefabs whose layer equals the given depth.
            // Prefabs that are not onscreen are never visited.
            for (int i = 0; i < onscreenPrefabs.Count; i++)
            {
                if(onscreenPrefabs[i].Layer == layerDepth)
                {
                    onscreenPrefabs[i].DrawEditor(game);
                }
            }
        }

        #region Draw In Game State
        public override void DrawCloudOverlay(BaseGame baseGame, List<Vector2> cloudEdgePoints, float scale)
        {
            // The in-game members below forward to the preview game while the player preview runs.
            // Otherwise they draw nothing or return neutral values.
            if(PreviewingPlayerMovement)
            {
                previewGame.DrawCloudOverlay(baseGame, cloudEdgePoints, scale);
            }
        }

        public override int DrawLightingMask_PreBlur(BaseGame game)
        {
            if (PreviewingPlayerMovement)
            {
               // The preview game's return value is passed through; the editor reports 0
               // otherwise.
               return previewGame.DrawLightingMask_PreBlur(game);
            }

            return 0;
        }

        public override void DrawLightingMask_PostBlur(BaseGame game)
        {
            if (PreviewingPlayerMovement)
            {
                previewGame.DrawLightingMask_PostBlur(game);
            }
        }

        public override void DrawShadowLayer()
        {
            if(PreviewingPlayerMovement)
            {
                previewGame.DrawShadowLayer();
            }
        }

        public override void DrawLighting(BaseGame game, int lightGroup)
        {
            // Lighting forwards to the preview game both during the player preview and in Preview
            // edit mode once a map is loaded.
            if (PreviewingPlayerMovement)
            {
                previewGame.DrawLighting(game, lightGroup);
                return;
            }

            if (editMode == EditingMode.Preview && currentMap != null)
            {
                previewGame.DrawLighting(game, lightGroup );
                return;
            }
        }

        public override Renderer.LUTPair GetLUTPair()
        {
            // Unlike the other forwarders, the LUT pair always comes from the preview game,
            // whatever the mode.
            return previewGame.GetLUTPair();
        }

        public override Vector2 WindPower(Vector2 atPosition)
        {
            if (PreviewingPlayerMovement)
            {
                return previewGame.WindPower(atPosition);
            }

            // No wind acts on anything outside the player preview.
            return Vector2.Zero;
        }

        public override void DrawSceneToLight(GameTime gameTime, BaseGame game)
        {
            // Nothing is drawn while the profiling history is shown, matching the same check in
            // Draw.
            if (BaseGame.DrawProfilingHistory)
            {
                return;
            }

            if (PreviewingPlayerMovement)
            {
                previewGame.DrawSceneToLight(gameTime, game);
                return;
            }

            // Preview edit mode draws the map into the lighting scene itself, since Draw skips the
            // map in that mode.
            if (editMode == EditingMode.Preview && currentMap != null)
            {
                DrawPreviewSceneToLight(game);
            }
        }

        public override void DrawWaterFlow(BaseGame game)
        {
            if (PreviewingPlayerMovement)
            {
                previewGame.DrawWaterFlow(game);
            }
        }

        public override void DrawWaterFlowMask(BaseGame game)
        {
            if (PreviewingPlayerMovement)
            {
                previewGame.DrawWaterFlowMask(game);
            }
        }

        public override int WaterSourcesOnScreen()
        {
            if (PreviewingPlayerMovement)
            {
                return previewGame.WaterSourcesOnScreen();
            }

            return 0;
        }

        public override bool OverrideIsPositionInterior()
        {
            // Both interior checks are false outside the player preview; the preview game is only
            // asked while it is running.
            return PreviewingPlayerMovement && previewGame.OverrideIsPositionInterior();
        }

        public override bool IsPositionInterior(Vector2 position)
        {
            return PreviewingPlayerMovement && previewGame.IsPositionInterior(position);
        }
        #endregion

        private void DrawPreviewSceneToLight(BaseGame game)
        {
            // Light sources are reset before the map and its lights are drawn, so lights from the
            // previous frame do not carry over.
            GameStatePlayGame.ResetLightSources();
            currentMap.DrawLayeredMap(game, this, Point.Zero);
            currentMap.DrawLights(game);
        }

        public override void Draw3D(GameTime gameTime, BaseGame game)
        {
            if (try3D)
            {
                // Draws the 3D test only in 3D mode and only once the test object exists.
                if(Test3D != null)
                {
                    Test3D.Draw(game);
                }
            }
        }

        private void DrawCollisionForLayerDepth(BaseGame game, int layerDepth)
        {
            // Depths above the map's maximum tile depth are ignored instead of indexing past the
            // collision array.
            if (layerDepth > currentMap.GetTileMaxDepth())
            {
                return;
            }

            // Only visible tiles are drawn, clamped to 0 and the map size. A stored value of -1
            // means the tile has no collision and is skipped.
            for (int j = Math.Max(0, topOnscreenTileY); j < currentMap.MapHeight && j <= bottomOnscreenTileY; j++)
            {
                for (int i = Math.Max(0, leftOnscreenTileX); i < currentMap.MapWidth && i <= rightOnscreenTileX; i++)
                {
                    if (currentMap.layerDepthCollision[j, i, layerDepth] != -1)
                    {
                        Rectangle drawRect = new Rectangle(i * currentMap.actualTileSize,
                                                           j * currentMap.actualTileSize,
                                                           currentMap.actualTileSize,
                                                           currentMap.actualTileSize);

                        // The tile's collision value chooses the shape that CollisionPicker draws,
                        // with a line width of 2.
                        CollisionPicker.DrawCollisionForTile(game,
                                                             drawRect, 
                                                             currentMap.layerDepthCollision[j, i, layerDepth],
                                                             2);
                    }
                }
            }

        }

        /// <summary>
        /// Main nav drawing function
        /// </summary>
        /// <param name="game"></param>
        /// <param name="layerDepth"></param>
        private static void DrawNavForLayer(BaseGame game, int layerDepth)
        {
            // The first pass outlines each visible cell by its nav value. Positive is purple
            // (accessible), 0 is red (obstructed), and negative is a DarkGreen-to-Yellow blend by
            // -value/5. For example, -2 blends 40% toward yellow.
            for (int j = Math.Max(0, topOnscreenTileY); j < currentMap.MapHeight && j <= bottomOnscreenTileY; j++)
            {
                for (int i = Math.Max(0, leftOnscreenTileX); i < currentMap.MapWidth && i <= rightOnscreenTileX; i++)
                {
                    Rectangle drawRect = new Rectangle((i) * currentMap.actualTileSize + 2,
                                                       (j) * currentMap.actualTileSize + 2,
                                                       currentMap.actualTileSize - 4, currentMap.actualTileSize - 4);

                    // Draw nav pass result map
                    if (TopDownMap.navDepthCollision[j, i, layerDepth] > 0)
                    {
                        // Accessible
                        game.DrawRectOutline(Color.Purple * 0.8f, drawRect, 4);
                    }
                    else if (TopDownMap.navDepthCollision[j, i, layerDepth] == 0)
                    {
                        // Obstructed
                        game.DrawRectOutline(Color.Red * 0.8f, drawRect, 4);
                    }
                    else
                    {
                        // Hazardous
                        game.DrawRectOutline(Color.Lerp(Color.DarkGreen, Color.Yellow, -TopDownMap.navDepthCollision[j, i, layerDepth] / 5f), drawRect, 4);
                    }

                    // Draw preview grid over navmap
                    if(editorTileState.previewgrid[j, i] != EditorTileState.INVALID_NAV)
                    {
                        // Cells in the pending preview grid are filled over the outline: 0 with
                        // red and negative values with olive. Positive preview values add no fill.
                        if(editorTileState.previewgrid[j, i] == 0)
                        {
                            // obstructed
                            game.DrawColoredRectangle(drawRect, (Color.Red * 0.6f));
                        }
                        else if(editorTileState.previewgrid[j, i] < 0)
                        {
                            // hazardous
                            game.DrawColoredRectangle(drawRect, (Color.DarkOliveGreen * 0.6f));
                        }
                    }

                    // The label shows the negated nav value, so a hazard of -3 reads "3" and an
                    // accessible value of 2 reads "-2".
                    game.DrawStyledString((-TopDownMap.navDepthCollision[j, i, layerDepth]).ToString(), drawRect.Center.ToVector2(), TextStyleEnum.WHITE_OUTLINE, TextAlignment.CENTERED);
                }
            }

            // A second pass draws the preview grid at depth 0 after every outline and label, so it
            // sits on top of them.
            for (int j = Math.Max(0, topOnscreenTileY); j < currentMap.MapHeight && j <= bottomOnscreenTileY; j++)
            {
                for (int i = Math.Max(0, leftOnscreenTileX); i < currentMap.MapWidth && i <= rightOnscreenTileX; i++)
                {
                    editorTileState.DrawPreviewGrid(game, 0, j, i);
                }
            }
        }

        private void DrawPreviewOfNote(BaseGame game)
        {
            if (editMode == EditingMode.Notes)
            {
                // The pink placement square appears only when no existing note is under the mouse.
                // It is sized like a game object and starts at the mouse position.
                if (previewMouseHoverNote == null)
                {
                    game.DrawColoredRectangle(new Rectangle(BaseGame.MouseRelativePosition.X,
                                                            BaseGame.MouseRelativePosition.Y,
                                                            EditorGameObjectState.GAME_OBJECT_SIZE,
                                                            EditorGameObjectState.GAME_OBJECT_SIZE), Color.HotPink * 0.4f);
                }
            }
        }

        /// <summary>
        /// Add colored vertical and horizontal lines to indicate a 'grid' of tiles
        /// </summary>
        /// <param name="game"></param>
        private void DrawGridLines(BaseGame game)
        {
            // Lines are 40% white and 2 pixels wide.
            Color gridColor = Color.White * 0.4f;

            // Snaps the first line to a grid multiple at or before the camera edge. For camera X
            // 100 and gridSize 32, the remainder is 4 and the start is 96.
            int remainderWidth = BaseGame.CameraWindowRect.X % gridSize;
            int remainderHeight = BaseGame.CameraWindowRect.Y % gridSize;

            int windowXStart = BaseGame.CameraWindowRect.X - remainderWidth;
            int windowYStart = BaseGame.CameraWindowRect.Y - remainderHeight;

            for (int i = 0; i <= BaseGame.CameraWindowRect.Width / gridSize; i++)
            {
                int drawAt = windowXStart + i * gridSize;
                // Lines outside the map's pixel extent, from 0 to width times gridSize, are
                // skipped, so the grid never draws beyond the level.
                if (drawAt >= 0 && drawAt <= currentMap.MapWidth * gridSize)
                {
                    game.DrawLine(gridColor, new Vector2(drawAt, BaseGame.CameraWindowRect.Y), new Vector2(drawAt, BaseGame.CameraWindowRect.Y + BaseGame.CameraWindowRect.Height), 2);
                }
            }

            for (int i = 0; i <= BaseGame.CameraWindowRect.Height / gridSize + 1; i++)
            {
                int drawAt = windowYStart + i * gridSize;

                if (drawAt >= 0 && drawAt <= currentMap.MapHeight * gridSize)
                {
                    game.DrawLine(gridColor, new Vector2(BaseGame.CameraWindowRect.X, drawAt), new Vector2(BaseGame.CameraWindowRect.X + BaseGame.CameraWindowRect.Width, drawAt), 2);
                }
            }

            // Draw edges of level
            game.DrawLine(Color.Black, new Vector2(0, 0), new Vector2(currentMap.MapWidth * gridSize, 0), 2);
            // The four black lines outline the full map bounds whatever the camera position.
            game.DrawLine(Color.Black, new Vector2(0, 0), new Vector2(0, currentMap.MapHeight * gridSize), 2);
            game.DrawLine(Color.Black, new Vector2(currentMap.MapWidth * gridSize, 0), new Vector2(currentMap.MapWidth * gridSize, currentMap.MapHeight * gridSize), 2);
            game.DrawLine(Color.Black, new Vector2(0, currentMap.MapHeight * gridSize), new Vector2(currentMap.MapWidth * gridSize, currentMap.MapHeight * gridSize), 2);

            // Outlines in red the static level extent kept for fullscreen display.
            game.DrawRectOutline(Color.Red, TopDownMap.levelExtentToStayFullscreen, 4);
        }

        public override void DrawBlurLevelOverlay(BaseGame game)
        {
            // Always forwards to the preview game, whatever the mode.
            previewGame.DrawBlurLevelOverlay(game);
        }
    }
}
