/*
 * Runs one frame of the map editor and holds the static helpers that frame uses. Update passes
 * control down a fixed order of checks: an in-game editor mode, then any prompt, menu or test zone
 * that takes the whole frame, then shared per-frame work (base update, wind, onscreen prefab
 * cache), then one exclusive editing sub-mode or the default key handling. Most branches end the
 * frame with an early return, so at most one sub-mode panel is updated per frame. A separate path
 * runs when the frame follows a return from the editor mode or the combo sprite editor; it
 * restores the camera and applies the sprite that was picked. The static helpers share currentMap,
 * currentOverview and onscreenPrefabs with Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
namespace TopDownEditor
{
    partial class GameStateGameModeEditor : GameStateBase, IDrawMap
    {
        public override void Update(GameTime gameTime, BaseGame game)
        {
            // An active in-game editor mode gets the whole frame. When it reports Finished it is
            // dropped and the frame ends, so the normal editor resumes on the next frame.
            if (inGameEditorMode != null)
            {
                inGameEditorMode.Update();
                if (inGameEditorMode.Finished)
                {
                    inGameEditorMode = null;
                    return;
                }
            }
            else if (!BaseGame.DrawProfilingHistory)
            {
                // Nothing below runs while the profiling history is drawn, so the editor stays
                // frozen behind that display.
                AssertReport.Update();
                // While memoryTestMaps is not null, every frame allocates another 1024 by 1024 map
                // and keeps it in the list. Memory use therefore grows each frame until the list
                // is set to null.
                if (memoryTestMaps != null)
                {
                    TopDownMap item = new TopDownMap();
                    item.SetWidthAndHeight(1024, 1024);
                    memoryTestMaps.Add(item);
                }
                // This is the normal per-frame path. On the frame after returning from the editor
                // mode or the combo sprite editor, control skips to the return handling further
                // down instead.
                if (!BaseGame.returningFromEditorMode && !BaseGame.returningFromComboSpriteEditor)
                {
                    // The debug menu, camera playback and an active command each take the frame.
                    // Camera playback still refreshes the onscreen extents so that drawing follows
                    // the camera as it moves.
                    if (BaseGame.DebugMenuActive || BaseGame.CameraPlaybackMode || Command.Active)
                    {
                        if (BaseGame.CameraPlaybackMode)
                        {
                            GetOnscreenExtents();
                        }
                        return;
                    }
                    // The return-to-overview prompt waits for an answer. Y or Enter saves the map
                    // before returning, N or Escape returns without saving, and on any other frame
                    // nothing else updates.
                    if (confirmOverviewReturn)
                    {
                        if (BaseGame.WasKeyPressed_Old(Keys.Y) || BaseGame.WasKeyPressed_Old(Keys.Enter))
                        {
                            SaveButton_Clicked(null);
                            OnOverviewReturn();
                            confirmOverviewReturn = false;
                        }
                        else if (BaseGame.WasKeyPressed_Old(Keys.N) || BaseGame.WasKeyPressed_Old(Keys.Escape))
                        {
                            OnOverviewReturn();
                            confirmOverviewReturn = false;
                        }
                        return;
                    }
                    if (InTestZone)
                    {
                        theTestZone.Update();
                        return;
                    }
                    // Recorded on every frame before input moves the camera. The return path
                    // further down sets the camera back to this point after another editor hands
                    // control back.
                    OldCameraPos = BaseGame.camera.MidPoint;
                    // Closes the load timing section once, on the first normal update, so the load
                    // measurement runs up to the first frame in which the editor is live.
                    if (!StartedUpdate)
                    {
                        BaseGame.profilingAssistance.END_TIMING(ReportSection.Load, ReportSection.Load);
                        StartedUpdate = true;
                    }
                    base.Update(gameTime, game);
                    SimulateWind();
                    if (!PreviewingPlayerMovement)
                    {
                        // The onscreen prefab list is rebuilt only when the camera rectangle or
                        // the prefab count differs from the last frame. For example, panning
                        // changes the camera rectangle, and placing an object changes the count
                        // from 40 to 41. Both values are stored before the rebuild so the next
                        // frame compares against this frame. With no map loaded, the count is
                        // stored as 0.
                        bool onscreenChanged = oldExtents != BaseGame.CameraWindowRect || (currentMap != null && oldobjectcount != currentMap.PrefabObjects.Count);
                        oldExtents = BaseGame.CameraWindowRect;
                        oldobjectcount = ((currentMap != null) ? currentMap.PrefabObjects.Count : 0);
                        if (onscreenChanged)
                        {
                            GetOnscreenPrefabs();
                        }
                    }
                    // A special editor override replaces all map editing until it finishes.
                    // Without one, the overview runs until a map is chosen.
                    if (CurrentSpecialEditorModeOverride == null)
                    {
                        if (!currentOverview.SelectedMap)
                        {
                            currentOverview.Update();
                            return;
                        }
                        // The chosen map is loaded lazily, on the first frame after the overview
                        // has a selection.
                        if (currentMap == null)
                        {
                            LoadMap();
                        }
                        // The focus request is consumed at once, so the browser jumps to the
                        // object only on this one frame.
                        if (currentOverview.objectToFocusOnLoad != null)
                        {
                            GameObjectBrowserPanel_GoTo((IPrefab)currentOverview.objectToFocusOnLoad);
                            currentOverview.objectToFocusOnLoad = null;
                        }
                        if (!PreviewingPlayerMovement)
                        {
                            // Hides the cursor while placing a prefab with Ctrl held, or while the
                            // object brush is not using the mouse, but only in GameObjects mode
                            // and with the editing panel not under the mouse. The else branch
                            // shows the cursor again as soon as any of these conditions stops
                            // holding.
                            if (BaseGame.ShowMouseCursor)
                            {
                                if (((!GameObjectBrushMode && PrefabToPlaceID != -1 && BaseGame.IsCtrlDown(false)) || (GameObjectBrushMode && !gameObjectBrushSystem.MouseInUse)) && editMode == EditingMode.GameObjects && !editingPanel.MouseInUse)
                                {
                                    BaseGame.ShowMouseCursor = false;
                                }
                            }
                            else if ((!GameObjectBrushMode && !BaseGame.IsCtrlDown(false)) || (GameObjectBrushMode && gameObjectBrushSystem.MouseInUse) || editMode != EditingMode.GameObjects || editingPanel.MouseInUse)
                            {
                                BaseGame.ShowMouseCursor = true;
                            }
                        }
                        else
                        {
                            // While previewing player movement, the preview game takes the frame.
                            // F6 leaves the preview and goes back to the overview, and F7 leaves
                            // the preview and stays on this map.
                            if (PreviewingPlayerMovement)
                            {
                                previewGame.Update(gameTime, game);
                            }
                            if (BaseGame.WasKeyPressed(Keys.F6))
                            {
                                ReturnFromPreviewGame(game);
                                ReturnToOverview();
                                return;
                            }
                            if (BaseGame.WasKeyPressed(Keys.F7))
                            {
                                ReturnFromPreviewGame(game);
                            }
                            return;
                        }
                        // In 3D test mode the 3D state is created once for the current map. After
                        // that, only the 3D camera and that state update.
                        if (try3D)
                        {
                            if (Test3D == null)
                            {
                                Test3D = new GameState3DTest(currentMap);
                            }
                            ((GameComponent)BaseGame.camera3d).Update(gameTime);
                            Test3D.Update();
                            return;
                        }
                        // Extents are refreshed before the sub-modes below, because the modes read
                        // the onscreen area and mouse tile positions.
                        GetOnscreenExtents();
                        // Only the first active flag in this chain runs. A mode whose panel has
                        // not finished falls through to the final return, so EditingUpdate is
                        // skipped for that frame. When the panel finishes, it is cleaned up, its
                        // flag is cleared and the frame ends.
                        if (GoToScreenCoordsMode)
                        {
                            GoToScreenCoords.Update();
                            if (GoToScreenCoords.ReadyToGo)
                            {
                                GoToCoords(GoToScreenCoords.X, GoToScreenCoords.Y);
                                GoToScreenCoordsMode = false;
                                return;
                            }
                        }
                        else if (MoveLayerPosition)
                        {
                            MoveLayerPositionPanel.Update();
                            if (MoveLayerPositionPanel.Finished)
                            {
                                MoveLayerPositionPanel.Cleanup();
                                MoveLayerPosition = false;
                                return;
                            }
                        }
                        else if (EditPrefabCollisionMode)
                        {
                            editPrefabCollisionPanel.Update();
                            if (editPrefabCollisionPanel.Finished)
                            {
                                editPrefabCollisionPanel.Cleanup();
                                EditPrefabCollisionMode = false;
                                return;
                            }
                        }
                        else if (EditingNotesMode)
                        {
                            // FinishedEditing is reset along with the mode flag, so the next note
                            // session does not end at once.
                            editingPanel.projectTrackingPanel.NoteUpdate();
                            if (editingPanel.projectTrackingPanel.FinishedEditing)
                            {
                                EditingNotesMode = false;
                                editingPanel.projectTrackingPanel.FinishedEditing = false;
                                return;
                            }
                        }
                        else if (CollisionPickerMode)
                        {
                            // While picking collision, the camera can still be dragged with the
                            // right mouse button and the tile info panel tracks the tile under the
                            // mouse. L copies that tile's ID into the picker, but only when a tile
                            // is under the mouse.
                            collisionPickerPanel.Update();
                            UpdateMouseTilePosition();
                            BaseGame.CheckRightMouseCameraMove(Rectangle.Empty);
                            editingPanel.tileInfoPanel.Update(0);
                            if (BaseGame.WasKeyPressed_Old(Keys.L) && editingPanel.tileInfoPanel.currentPosition != null)
                            {
                                collisionPickerPanel.SetTileToCollision(editingPanel.tileInfoPanel.currentPosition.tileID);
                            }
                            if (collisionPickerPanel.Finished)
                            {
                                collisionPickerPanel.Cleanup();
                                CollisionPickerMode = false;
                                return;
                            }
                        }
                        else if (SeasonTileEditMode)
                        {
                            seasonTileEditor.Update();
                            if (seasonTileEditor.Finished)
                            {
                                seasonTileEditor.Cleanup();
                                SeasonTileEditMode = false;
                                return;
                            }
                        }
                        else if (InteriorEditMode)
                        {
                            interiorEditor.Update();
                            if (interiorEditor.Finished)
                            {
                                interiorEditor.Cleanup();
                                // Leaving interior editing refreshes the selected prefab sizes and
                                // puts the camera back at the position stored when this mode
                                // began.
                                editorgameObjectState.UpdateSelectedPrefabObjectSizes();
                                BaseGame.camera.SetNewMidPoint((int)StoredOldCameraPos.X, (int)StoredOldCameraPos.Y);
                                InteriorEditMode = false;
                                return;
                            }
                        }
                        else if (EditMapSizeMode)
                        {
                            // Map resizing lets the camera and zoom move freely and shows a
                            // minimap 200 pixels smaller than the window in each dimension. The
                            // resize widget gets the mouse only when the minimap is not using it.
                            BaseGame.CheckCameraAndZoomInput(Rectangle.Empty);
                            editingPanel.miscPanel.map.Update(BaseGame.GameWindowWidth - 200, BaseGame.GameWindowHeight - 200);
                            if (!editingPanel.miscPanel.map.IsUsingMouse())
                            {
                                resizeWidget.Update();
                            }
                            if ((BaseGame.WasKeyPressed_Old(Keys.F3) && BaseGame.IsShiftDown(false)) || BaseGame.WasKeyPressed_Old(Keys.Escape))
                            {
                                // This branch runs only while EditMapSizeMode is true, so the
                                // toggle here always leaves the mode.
                                EditMapSizeMode = !EditMapSizeMode;
                            }
                            if (BaseGame.WasKeyPressed_Old(Keys.Enter))
                            {
                                // Enter applies the widget's rectangle. The map is shifted by the
                                // negated X and Y offset, and each size gets the tile count of the
                                // maximum resolution added. For example, with a width of 100
                                // tiles, a maximum resolution width of 1920 and 32-pixel tiles,
                                // the new width is 100 + 60 = 160.
                                Rectangle adjustedSize = resizeWidget.GetAdjustedSize();
                                AdjustMapPosition(-adjustedSize.X, -adjustedSize.Y, new Microsoft.Xna.Framework.Point(adjustedSize.Width + TopDownMap.maxResolution.X / currentMap.actualTileSize, adjustedSize.Height + TopDownMap.maxResolution.Y / currentMap.actualTileSize));
                                SetResizeDimensions();
                                return;
                            }
                        }
                        else if (WaterPickerMode)
                        {
                            waterPickerPanel.Update();
                            if (waterPickerPanel.Finished)
                            {
                                waterPickerPanel.Cleanup();
                                WaterPickerMode = false;
                                return;
                            }
                        }
                        else if (PrefabPickerMode)
                        {
                            prefabPickerPanel.Update();
                            if (prefabPickerPanel.Finished)
                            {
                                // Finished is cleared on the same panel object, so reopening that
                                // panel later does not make it look already finished.
                                prefabPickerPanel.Finished = false;
                                prefabPickerPanel.Cleanup();
                                PrefabPickerMode = false;
                                return;
                            }
                        }
                        else if (editorAIState.EditingAIPosition)
                        {
                            // Placing an AI position takes the whole frame until the AI state
                            // leaves that mode.
                            editorAIState.UpdateEditingAIPosition();
                            return;
                        }
                        else if (TestingNavMode)
                        {
                            // In navigation test mode, a left click or gamepad A sets the route
                            // start and a right click or B sets the end. Both are in tiles, using
                            // integer division of the mouse map position, so 100 pixels with
                            // 32-pixel tiles gives tile 3. Each change recalculates the route.
                            // Escape or Back leaves the mode and clears the pathfinder queues.
                            AStar.Update();
                            BaseGame.CheckCameraAndZoomInput(Rectangle.Empty);
                            if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.A))
                            {
                                TestStartPosition = new Microsoft.Xna.Framework.Point(BaseGame.MouseRelativePosition.X / currentMap.actualTileSize, BaseGame.MouseRelativePosition.Y / currentMap.actualTileSize);
                                CalculateNavRoute();
                            }
                            if (BaseGame.mouseInput.mouseRightClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.B))
                            {
                                TestEndPosition = new Microsoft.Xna.Framework.Point(BaseGame.MouseRelativePosition.X / currentMap.actualTileSize, BaseGame.MouseRelativePosition.Y / currentMap.actualTileSize);
                                CalculateNavRoute();
                            }
                            if (BaseGame.WasKeyPressed_Old(Keys.Escape) || BaseGame.WasButtonPressed_Old(Buttons.Back))
                            {
                                TestingNavMode = false;
                                AStar.ClearQueues();
                                return;
                            }
                        }
                        else
                        {
                            // Default editing. Mode-change keys are checked first, then the
                            // shortcuts, then the mode-specific input, and finally EditingUpdate.
                            CheckModeChangeKeys();
                            // Letter and symbol shortcuts are ignored while a text field has
                            // input, so typing does not trigger them.
                            if (!BaseGame.IsInputtingText)
                            {
                                if (BaseGame.WasKeyPressed_Old(Keys.U))
                                {
                                    ReadOnlyMode = !ReadOnlyMode;
                                }
                                if (BaseGame.WasKeyPressed_Old(Keys.E))
                                {
                                    CurrentSpecialEditorModeOverride = new EditorModeErrorList(Errors);
                                }
                                // F2 toggles a different view depending on the modifier held. Ctrl
                                // toggles game objects, Shift toggles collision, Alt toggles the
                                // debug info, and no modifier toggles the grid.
                                if (BaseGame.WasKeyPressed_Old(Keys.F2))
                                {
                                    if (BaseGame.IsCtrlDown(false))
                                    {
                                        ToggleGameObjectsButton_Clicked(null);
                                    }
                                    else if (BaseGame.IsShiftDown(false))
                                    {
                                        ToggleCollisionButton_Clicked(null);
                                    }
                                    else if (BaseGame.IsAltDown(false))
                                    {
                                        ShowDebugGameInfoStuff = !ShowDebugGameInfoStuff;
                                    }
                                    else
                                    {
                                        ToggleGridButton_Clicked(null);
                                    }
                                }
                                // Shift with plus opens the loot table editor at its current
                                // table, or marks it finished if it is already the active
                                // override. Plain plus opens a new pickup item editor.
                                if (BaseGame.WasKeyPressed_Old(Keys.OemPlus) && !BaseGame.IsCtrlDown(false))
                                {
                                    if (BaseGame.IsShiftDown(false))
                                    {
                                        if (CurrentSpecialEditorModeOverride != lootTableEditor)
                                        {
                                            GoToLootTableEditor(lootTableEditor.CurrentLootTableIdx, null);
                                        }
                                        else
                                        {
                                            lootTableEditor.Finished = true;
                                        }
                                    }
                                    else
                                    {
                                        // The pickup editor is entered first and initialised
                                        // afterwards.
                                        PickupItemEditor o = new PickupItemEditor();
                                        EnterEditorMode(o);
                                        o.Init();
                                    }
                                }
                                if (BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown(false))
                                {
                                    SaveButton_Clicked(null);
                                }
                                if (BaseGame.WasKeyPressed_Old(Keys.OemMinus) && !BaseGame.IsCtrlDown(false))
                                {
                                    // Minus toggles the recipe editor. If a recipe editor is not
                                    // the active override, a new one is opened; otherwise the
                                    // active one is marked finished.
                                    if (!(CurrentSpecialEditorModeOverride is Editor_Recipe))
                                    {
                                        EnterEditorMode(new Editor_Recipe());
                                    }
                                    else
                                    {
                                        CurrentSpecialEditorModeOverride.Finished = true;
                                    }
                                }
                                if (BaseGame.WasKeyPressed_Old(Keys.OemSemicolon))
                                {
                                    TestingNavMode = !TestingNavMode;
                                    // Turning the navigation test off also clears the pathfinder
                                    // queues, so an old route is not carried into the next test.
                                    if (!TestingNavMode)
                                    {
                                        AStar.ClearQueues();
                                    }
                                }
                            }
                            // F7 or Start starts the preview game even while text is being
                            // entered, and ends this frame.
                            if (BaseGame.WasKeyPressed_Old(Keys.F7) || BaseGame.WasButtonPressed_Old(Buttons.Start))
                            {
                                StartPreviewGame(game);
                                return;
                            }
                            // The left trigger splits the shoulder buttons by meaning. Below 0.2
                            // they step the editing mode; above 0.2 they step the paint type or
                            // object mode further down. Shift with F3 toggles map resizing instead
                            // of stepping back.
                            if (BaseGame.WasKeyPressed_Old(Keys.F3) || (BaseGame.WasButtonPressed_Old(Buttons.LeftShoulder) && BaseGame.currentGamePadState.Triggers.Left < 0.2))
                            {
                                if (BaseGame.WasKeyPressed_Old(Keys.F3) && BaseGame.IsShiftDown(false))
                                {
                                    EditMapSizeMode = !EditMapSizeMode;
                                }
                                else
                                {
                                    // Editing modes are treated as the integers 0 through 6.
                                    // Stepping back from 0 wraps to 6, and from 3 it goes to 2.
                                    SetEditMode((EditingMode)(((int)editMode - 1 < 0) ? 6 : ((int)editMode - 1)));
                                }
                            }
                            if (BaseGame.WasKeyPressed_Old(Keys.F4) || (BaseGame.WasButtonPressed_Old(Buttons.RightShoulder) && BaseGame.currentGamePadState.Triggers.Left < 0.2))
                            {
                                // Stepping forward from 6 reaches 7, which wraps to 0.
                                SetEditMode((EditingMode)(((int)editMode + 1 == 7) ? 0 : ((int)editMode + 1)));
                            }
                            if (editMode == EditingMode.Preview)
                            {
                                // The lighting preview runs only in Preview mode, and only after
                                // the mode keys above have been applied.
                                LightingPreviewUpdate();
                            }
                            if (editMode == EditingMode.EditTiles && (paintDrawingType == PaintDrawingType.Brush || paintDrawingType == PaintDrawingType.Rectangle))
                            {
                                // In brush or rectangle painting, D-pad left or comma and D-pad
                                // right or period act as the brush panel's left and right buttons.
                                if (BaseGame.WasButtonPressed_Old(Buttons.DPadLeft) || BaseGame.WasKeyPressed_Old(Keys.OemComma))
                                {
                                    editingPanel.brushPanel.LeftButton_Clicked(null);
                                }
                                if (BaseGame.WasButtonPressed_Old(Buttons.DPadRight) || BaseGame.WasKeyPressed_Old(Keys.OemPeriod))
                                {
                                    editingPanel.brushPanel.RightButton_Clicked(null);
                                }
                            }
                            if (IsInTileEditingMode())
                            {
                                if (BaseGame.WasButtonPressed_Old(Buttons.LeftShoulder) && BaseGame.currentGamePadState.Triggers.Left > 0.2)
                                {
                                    // Paint drawing types use the same 0 through 6 wrap as editing
                                    // modes, but only with the left trigger held above 0.2. For
                                    // example, stepping back from 0 gives 6.
                                    SetPaintDrawingType((PaintDrawingType)(((int)paintDrawingType - 1 < 0) ? 6 : ((int)paintDrawingType - 1)));
                                }
                                if (BaseGame.WasButtonPressed_Old(Buttons.RightShoulder) && BaseGame.currentGamePadState.Triggers.Left > 0.2)
                                {
                                    SetPaintDrawingType((PaintDrawingType)(((int)paintDrawingType + 1 == 7) ? 0 : ((int)paintDrawingType + 1)));
                                }
                            }
                            else if (editMode == EditingMode.GameObjects)
                            {
                                if (BaseGame.WasButtonPressed_Old(Buttons.LeftShoulder) && BaseGame.currentGamePadState.Triggers.Left > 0.2)
                                {
                                    // Steps the object mode choice back, wrapping from index 0 to
                                    // Count - 1.
                                    editingPanel.generalPanel.objectModeChoice.SetChoice((editingPanel.generalPanel.objectModeChoice.Index - 1 < 0) ? (editingPanel.generalPanel.objectModeChoice.Count - 1) : (editingPanel.generalPanel.objectModeChoice.Index - 1));
                                }
                                if (BaseGame.WasButtonPressed_Old(Buttons.RightShoulder) && BaseGame.currentGamePadState.Triggers.Left > 0.2)
                                {
                                    // Steps the choice forward. On the last index the step is 1 -
                                    // Count instead of 1, so with Count 4 and Index 3 the result
                                    // is 3 - 3 = 0.
                                    editingPanel.generalPanel.objectModeChoice.SetChoice(editingPanel.generalPanel.objectModeChoice.Index + ((editingPanel.generalPanel.objectModeChoice.Index + 1 == editingPanel.generalPanel.objectModeChoice.Count) ? (1 - editingPanel.generalPanel.objectModeChoice.Count) : 1));
                                }
                                if (BaseGame.WasKeyPressed_Old(Keys.Escape) && !BaseGame.IsInputtingText)
                                {
                                    // Escape in object mode drops the prefab being placed (-1
                                    // means none) and clears the selected exit.
                                    PrefabToPlaceID = -1;
                                    editorgameObjectState.ClearSelectedExit();
                                }
                            }
                            // EditingUpdate is reached only when no sub-mode above took the frame.
                            EditingUpdate(game);
                        }
                    }
                    else
                    {
                        // The override gets the frame. Extents are refreshed only when it leaves
                        // the map view visible, and U still toggles read-only mode.
                        CurrentSpecialEditorModeOverride.Update();
                        if (CurrentSpecialEditorModeOverride.IsMainViewVisible)
                        {
                            GetOnscreenExtents();
                        }
                        if (BaseGame.WasKeyPressed(Keys.U))
                        {
                            ReadOnlyMode = !ReadOnlyMode;
                        }
                        if (CurrentSpecialEditorModeOverride.Finished)
                        {
                            // When the override finishes, access to the sprite list editor is
                            // restored unless player movement is being previewed. The override is
                            // then cleaned up and cleared.
                            BaseGame.CanAccessSpriteListEditor = !PreviewingPlayerMovement;
                            CurrentSpecialEditorModeOverride.Cleanup();
                            CurrentSpecialEditorModeOverride = null;
                            return;
                        }
                    }
                    return;
                }
                // This is the frame after another editor returns. Combo sprite prefabs are
                // refreshed after the combo sprite editor, and the test zone's characters are
                // checked for dead sprites after the other editor.
                if (BaseGame.returningFromComboSpriteEditor)
                {
                    UpdateComboSpritePrefabObjects();
                }
                else
                {
                    theTestZone.CheckCharactersForDeadSprites();
                }
                // While UI positions are being edited, the return flags are left set. Every frame
                // therefore comes back down this path until that editing ends.
                if (GameStatePlayGame.EditUIPositions)
                {
                    UIPositionManager.EditUpdate();
                    return;
                }
                // Both flags are cleared here, so the steps below run once per return.
                BaseGame.returningFromEditorMode = false;
                BaseGame.returningFromComboSpriteEditor = false;
                if (InTestZone)
                {
                    // In the test zone the camera area is set to the window size and the zone's
                    // keys are reinitialised. Otherwise the camera goes back to the point saved
                    // before leaving.
                    BaseGame.camera.SetCameraPositionArea(0f, 0f, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight, true);
                    theTestZone.InitKeys();
                }
                else
                {
                    BaseGame.camera.SetNewMidPoint((int)OldCameraPos.X, (int)OldCameraPos.Y);
                }
                // A sprite accepted in the sprite list editor is consumed once. It goes to the
                // pending callback if one is set, or to the tile selector if not.
                if (BaseGame.spriteListEditor.AcceptedSprite)
                {
                    BaseGame.spriteListEditor.AcceptedSprite = false;
                    if (returnFromSpriteEditorAction == null)
                    {
                        editingPanel.tileSelectorPanel.SetSelectedTile(BaseGame.spriteListEditor.GetSelectedSpriteIndex());
                    }
                    else
                    {
                        returnFromSpriteEditorAction(BaseGame.spriteListEditor.GetSelectedSpriteIndex());
                    }
                }
                if (PreviewingPlayerMovement)
                {
                    // The cursor stays hidden when returning into a player movement preview.
                    BaseGame.ShowMouseCursor = false;
                }
                editingPanel.brushPanel.UpdateHeaderText();
                return;
            }
        }
        internal static void CheckAnimatedTileSetup()
        {
            // Both the collision list and the water list are checked the same way.
            CheckTileToRectangleList(TileInfo.CollisionList);
            CheckTileToRectangleList(TileInfo.WaterList);
        }
        /// <summary>
        /// Gives every frame of an animated tile the same rectangle as a mapped frame, when that
        /// frame has no mapping yet. For example, if frames cycle 10 to 11 to 12 and back to 10,
        /// and tile 10 maps to 5, then 11 and 12 each gain 5. If anything was added, a banner
        /// reports the count and the list is saved.
        /// </summary>
        private static void CheckTileToRectangleList(TileToRectangleList listToCompare)
        {
            // New entries are collected here and added after the loop, because the dictionary
            // being enumerated cannot be changed during the foreach. This also stops a frame
            // reached from two mapped tiles from being added twice; the first one found keeps its
            // value.
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            foreach (KeyValuePair<int, int> keyValuePair in listToCompare.TileToRectangleDictionary)
            {
                if (TopDownMap.AnimatedTiles.ContainsKey(keyValuePair.Key))
                {
                    int key = keyValuePair.Key;
                    int nextFrame = TopDownMap.AnimatedTiles[keyValuePair.Key];
                    // Follows the next-frame links until the starting tile comes round again. This
                    // requires every frame in the chain to be a key of AnimatedTiles and the chain
                    // to cycle back to the start.
                    while (nextFrame != key)
                    {
                        if (!listToCompare.TileToRectangleDictionary.ContainsKey(nextFrame) && !dictionary.ContainsKey(nextFrame))
                        {
                            dictionary.Add(nextFrame, keyValuePair.Value);
                        }
                        nextFrame = TopDownMap.AnimatedTiles[nextFrame];
                    }
                }
            }
            if (dictionary.Count > 0)
            {
                foreach (KeyValuePair<int, int> addedPair in dictionary)
                {
                    listToCompare.TileToRectangleDictionary.Add(addedPair.Key, addedPair.Value);
                }
                BaseGame.AddBanner("Found " + dictionary.Count + " unsetup tiles and have now set them up!");
                listToCompare.SaveList();
            }
        }
        private void LightingPreviewUpdate()
        {
            // The preview player follows the mouse, offset 30 pixels left and 50 pixels up, and
            // the game's time of day follows the panel's hour.
            previewPlayer.MovementComp.SetPosition(BaseGame.MouseRelativePosition.X - 30, BaseGame.MouseRelativePosition.Y - 50, true, true, false);
            GameStatePlayGame.TimeOfDay = editingPanel.timeOfDayPanel.HourOfDay;
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen && !editingPanel.MouseInUse)
            {
                // Ctrl-click adds a new light and selects it at once.
                if (BaseGame.IsCtrlDown(false))
                {
                    currentMap.Lights.Add(new PlaceableLight());
                    PanelLight.SetSelectedLight(currentMap.Lights[currentMap.Lights.Count - 1]);
                }
                else if (mouseMode == LockMouseMode.NONE || mouseStartPoint == BaseGame.mouseInput.MousePosition.Location)
                {
                    bool lightPicked = false;
                    // The first light under the mouse that is not already selected becomes the
                    // selection. Only if no light is picked are the onscreen prefabs' light
                    // components searched. That search does not stop at a match, so the last match
                    // wins.
                    for (int i = 0; i < currentMap.Lights.Count; i++)
                    {
                        if (currentMap.Lights[i].lightSize.Intersects(BaseGame.MouseRelativePosition) && PanelLight.selectedLight != currentMap.Lights[i])
                        {
                            PanelLight.SetSelectedLight(currentMap.Lights[i]);
                            lightPicked = true;
                            break;
                        }
                    }
                    if (!lightPicked)
                    {
                        for (int j = 0; j < onscreenPrefabs.Count; j++)
                        {
                            if (onscreenPrefabs[j].GetLightComponentPosition().Intersects(BaseGame.MouseRelativePosition) && PanelLight.selectedLightComponent != onscreenPrefabs[j].GetLightComponent())
                            {
                                PanelLight.SetSelectedLightComponent(onscreenPrefabs[j].GetLightComponent());
                            }
                        }
                    }
                }
            }
            // Right bracket selects the next light, wrapping from the last to the first. A
            // selection that is not in the list (index -1) restarts at the first light.
            if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets) && currentMap.Lights.Count > 0)
            {
                if (PanelLight.selectedLight != null)
                {
                    int selectedIndex = currentMap.Lights.IndexOf(PanelLight.selectedLight);
                    if (selectedIndex == currentMap.Lights.Count - 1 || selectedIndex == -1)
                    {
                        PanelLight.SetSelectedLight(currentMap.Lights[0]);
                    }
                    else
                    {
                        PanelLight.SetSelectedLight(currentMap.Lights[selectedIndex + 1]);
                    }
                }
                else
                {
                    PanelLight.SetSelectedLight(currentMap.Lights[0]);
                }
            }
            // Left bracket selects the previous light, wrapping from the first to the last, and an
            // unlisted selection also goes to the last. With nothing selected, it picks the first
            // light.
            if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets) && currentMap.Lights.Count > 0)
            {
                if (PanelLight.selectedLight != null)
                {
                    int selectedIndex = currentMap.Lights.IndexOf(PanelLight.selectedLight);
                    if (selectedIndex == 0 || selectedIndex == -1)
                    {
                        PanelLight.SetSelectedLight(currentMap.Lights[currentMap.Lights.Count - 1]);
                    }
                    else
                    {
                        PanelLight.SetSelectedLight(currentMap.Lights[selectedIndex - 1]);
                    }
                }
                else
                {
                    PanelLight.SetSelectedLight(currentMap.Lights[0]);
                }
            }
            // Backspace or Delete removes the selected light from the map and clears the
            // selection.
            if (PanelLight.selectedLight != null && (BaseGame.WasKeyPressed_Old(Keys.Back) || BaseGame.WasKeyPressed_Old(Keys.Delete)))
            {
                currentMap.Lights.Remove(PanelLight.selectedLight);
                PanelLight.ClearSelectedLight();
            }
            if (PanelLight.selectedLight != null || PanelLight.selectedLightComponent != null)
            {
                // Escape clears the selection and unlocks the mouse mode.
                if (BaseGame.WasKeyPressed_Old(Keys.Escape))
                {
                    PanelLight.ClearSelectedLight();
                    mouseMode = LockMouseMode.NONE;
                    return;
                }
                // While the pointer is over the selected light, or a RESIZE drag is locked, the
                // cursor shows the resize state. Dragging adds the mouse change to the light's X
                // and Y, and each is clamped at 0 or more. Releasing the button unlocks the mode.
                if ((PanelLight.selectedLight != null && PanelLight.selectedLight.lightSize.Intersects(BaseGame.MouseRelativePosition) && mouseMode != LockMouseMode.MOVE) || mouseMode == LockMouseMode.RESIZE)
                {
                    BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Resize);
                    if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                    {
                        if (mouseMode == LockMouseMode.NONE)
                        {
                            // The start point is stored only when a drag begins, so the click
                            // check above can tell a drag from a click.
                            mouseStartPoint = BaseGame.mouseInput.MousePosition.Location;
                        }
                        mouseMode = LockMouseMode.RESIZE;
                        Vector2 positionChange = BaseGame.mouseInput.GetPositionChange();
                        PanelLight.selectedLight.lightSize.X = Math.Max(0, PanelLight.selectedLight.lightSize.X + (int)positionChange.X);
                        PanelLight.selectedLight.lightSize.Y = Math.Max(0, PanelLight.selectedLight.lightSize.Y + (int)positionChange.Y);
                        return;
                    }
                    mouseMode = LockMouseMode.NONE;
                    return;
                }
                else if (mouseMode != LockMouseMode.RESIZE && !editingPanel.MouseInUse)
                {
                    // Away from the light's area, a drag in MOVE mode grows the light's width and
                    // height by twice the mouse change and shifts its location back by that
                    // change. For example, a change of 5 adds 10 to the width and moves X back by
                    // 5, so both edges move out by 5 and the centre stays put. The size never goes
                    // below 1.
                    BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
                    if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                    {
                        if (mouseMode == LockMouseMode.NONE)
                        {
                            mouseStartPoint = BaseGame.mouseInput.MousePosition.Location;
                        }
                        mouseMode = LockMouseMode.MOVE;
                        Vector2 positionChange = BaseGame.mouseInput.GetPositionChange();
                        if (PanelLight.selectedLight != null)
                        {
                            PanelLight.selectedLight.lightSize.Width = Math.Max(PanelLight.selectedLight.lightSize.Width + (int)positionChange.X * 2, 1);
                            PanelLight.selectedLight.lightSize.Height = Math.Max(PanelLight.selectedLight.lightSize.Height + (int)positionChange.Y * 2, 1);
                            PanelLight.selectedLight.lightSize.Location -= positionChange.ToPoint();
                            return;
                        }
                    }
                    else
                    {
                        mouseMode = LockMouseMode.NONE;
                        return;
                    }
                }
                else if (editingPanel.MouseInUse)
                {
                    // When the editing panel is under the mouse, the cursor returns to its default
                    // state.
                    BaseGame.mouseInput.ResetMouseCursorState();
                }
            }
        }
        /// <summary>
        /// Rebuilds the shared onscreenPrefabs list from scratch. A prefab is listed when its
        /// rectangle meets the camera window or its light component is on screen, so lights still
        /// show when their owner is off screen. The list is left empty when no map is loaded.
        /// </summary>
        public static void GetOnscreenPrefabs()
        {
            onscreenPrefabs.Clear();
            if (currentMap != null)
            {
                for (int i = 0; i < currentMap.PrefabObjects.Count; i++)
                {
                    if (currentMap.PrefabObjects[i].LocationRect.Intersects(BaseGame.CameraWindowRect) || currentMap.PrefabObjects[i].IsLightComponentOnScreen())
                    {
                        onscreenPrefabs.Add(currentMap.PrefabObjects[i]);
                    }
                }
            }
        }
        /// <summary>
        /// The base game's wind runs only when there is no player or the player is not the wind
        /// source.
        /// </summary>
        public static void SimulateWind()
        {
            if (GameStatePlayGame.player == null || !BaseGame.UsePlayerAsWindSource)
            {
                BaseGame.SimulateWind();
            }
        }
        /// <summary>
        /// Finds the map's index by looking up the current map's name in the overview. This
        /// requires a loaded map.
        /// </summary>
        internal static int GetCurrentMapID()
        {
            return currentOverview.GetLevelIndexOf(currentMap.MapName);
        }
        /// <summary>
        /// Gets the region through the current map's index, so it has the same loaded-map
        /// requirement.
        /// </summary>
        internal static RegionRep GetRegionForCurrentMap()
        {
            return currentOverview.GetRegionForLevel(GetCurrentMapID());
        }
    }
}
