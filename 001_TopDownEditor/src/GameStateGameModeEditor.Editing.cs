/*
 * Handles the editor's switches into and out of a play-in-editor preview, loads a map into the
 * editor panels, sends each frame's keyboard, gamepad and mouse input to the active edit mode, and
 * takes grid snapshots for undo. The methods share static state, chiefly currentMap,
 * currentOverview, editMode, undoManager and editingPanel. LoadMap has to set currentMap before
 * anything reads its size or tile size. EditingUpdate runs every frame: it first syncs the edit
 * mode and paint mode from the panel, then handles shortcuts, and calls MouseInputUpdate only when
 * the panel is not using the mouse. StartPreviewGame and ReturnFromPreviewGame form a pair: the
 * second restores the resolution, cursor, sprite-list access and camera that the first changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using TopDownEditor.NewUI.Overlays;
using System.IO;

namespace TopDownEditor
{
	partial class GameStateGameModeEditor : GameStateBase, IDrawMap
	{
		//temp
		internal void StartPreviewLoadSave(string save)
		{
			PreviewingPlayerMovement = true;

			// Puts the player on the collision-free tile nearest the camera midpoint, so play
			// starts where the editor was looking; an existing player object is moved as well.
			Point setLoc = editorTileState.FindNearestNoCollisionTile((int)BaseGame.camera.MidPoint.X, (int)BaseGame.camera.MidPoint.Y);
			PlayerPosition.X = setLoc.X;
			PlayerPosition.Y = setLoc.Y;
			if (GameStatePlayGame.player != null)
			{
				GameStatePlayGame.player.MovementComp.SetPosition(PlayerPosition);
			}

			if (undoManager.UnsavedChanges) SaveButton_Clicked(null); //just save automatically.

			// The preview runs at the quarter-size preset; ReturnFromPreviewGame switches back to
			// the Plenty resolution mode.
			Program.ActiveGame.SetResolution(ResolutionPresets.QuarterSize);

			currentOverview.PauseMusic();

			if (pieSettings == null) pieSettings = new PlayInEditorSettings();


			// The season is read before the play-game setup so that it can be applied again after
			// Setup; a stored value of 5 is not applied again.
			int oldSeason = SeasonSpriteManager.CURRENT_SEASON;
			GameStatePlayGame.FullGameMode = false;

			//overall game setup
			GameStatePlayGame.Overview = OverviewMapSelector.LoadMapOverview("World");
			// Setup reads Overview.mouseoverMap on the next lines, so the edited map must be
			// selected in the freshly loaded "World" overview first.
			GameStatePlayGame.Overview.SelectMap(GetCurrentMapID(), true);
			previewGame.EditorStart();
			previewGame.Setup(PlayerPosition, GameStatePlayGame.Overview.mouseoverMap.AssociatedMap, GameStatePlayGame.Overview);

			if (oldSeason != 5)
				GameStatePlayGame.SetSeason(oldSeason);

			GameStatePlayGame.StartMusicForLevel();

			//save cur location, so we can be there when we come back
			editorConfig.CameraPosition = BaseGame.camera.MidPoint.ToPoint();
			editorConfig.SaveConfig();

			// In Preview mode the game clock starts at the hour set in the time-of-day panel;
			// every other mode starts at GAME_START_TIME.
			if (editMode == EditingMode.Preview)
			{
				GameStatePlayGame.DebugAdjustGameToTime(editingPanel.timeOfDayPanel.HourOfDay);
			}
			else
			{
				GameStatePlayGame.DebugAdjustGameToTime(GAME_START_TIME);
			}

			// The hidden cursor and the blocked sprite-list editor stay that way until
			// ReturnFromPreviewGame turns them back on.
			BaseGame.ShowMouseCursor = false;

			BaseGame.CanAccessSpriteListEditor = false;
			MainOverlay.Open();
			MainOverlay.NewGame();

			// Unlike StartPreviewGame, this path uses Program.ActiveGame, skips SetupForLevel and
			// finishes by loading the named save.
			previewGame.LoadSaveAndStart(save);
		}

		void StartPreviewGame(BaseGame game)
		{
			// Times the whole start-up; the elapsed milliseconds are written to the console at the
			// end.
			Stopwatch Start = new Stopwatch();
			Start.Start();

			PreviewingPlayerMovement = true;

			Point setLoc = editorTileState.FindNearestNoCollisionTile((int)BaseGame.camera.MidPoint.X, (int)BaseGame.camera.MidPoint.Y);
			PlayerPosition.X = setLoc.X;
			PlayerPosition.Y = setLoc.Y;
			if (GameStatePlayGame.player != null)
			{
				GameStatePlayGame.player.MovementComp.SetPosition(PlayerPosition);
			}

			if (undoManager.UnsavedChanges) SaveButton_Clicked(null); //just save automatically.

			game.SetResolution(ResolutionPresets.QuarterSize);

			currentOverview.PauseMusic();

			if (pieSettings == null) pieSettings = new PlayInEditorSettings();


			int oldSeason = SeasonSpriteManager.CURRENT_SEASON;
			GameStatePlayGame.FullGameMode = false;

			//overall game setup
			GameStatePlayGame.Overview = OverviewMapSelector.LoadMapOverview("World");
			GameStatePlayGame.Overview.SelectMap(GetCurrentMapID(), true);
			previewGame.EditorStart();
			previewGame.Setup(PlayerPosition, GameStatePlayGame.Overview.mouseoverMap.AssociatedMap, GameStatePlayGame.Overview);
			// SetupForLevel is called only on this path, after Setup has been given the player
			// position and map.
			previewGame.SetupForLevel();

			if (oldSeason != 5)
				GameStatePlayGame.SetSeason(oldSeason);

			GameStatePlayGame.StartMusicForLevel();

			//save cur location, so we can be there when we come back
			editorConfig.CameraPosition = BaseGame.camera.MidPoint.ToPoint();
			editorConfig.SaveConfig();

			if (editMode == EditingMode.Preview)
			{
				GameStatePlayGame.DebugAdjustGameToTime(editingPanel.timeOfDayPanel.HourOfDay);
			}
			else
			{
				GameStatePlayGame.DebugAdjustGameToTime(GAME_START_TIME);
			}

			BaseGame.ShowMouseCursor = false;

			BaseGame.CanAccessSpriteListEditor = false;
			MainOverlay.Open();
			MainOverlay.NewGame();

			Console.WriteLine(Start.ElapsedMilliseconds + " to start preview game");
		}

		void ReturnFromPreviewGame(BaseGame game)
		{
			// Reverses the quarter-size resolution set on entry and expands the render targets
			// back to the new window size.
			game.SetResolution((int)ResolutionModes.Plenty, false);
			Renderer.Instance.AdjustRenderTargets(Renderer.ScalingModes.Expand);
			PreviewingPlayerMovement = false;
			previewGame.EditorPreviewShutdown();
			BaseGame.uiManager.ForceClose();

			// Clears the season callback that the preview may have set, so editor drawing does not
			// keep using a play-time season.
			SeasonSpriteManager.GetSeason = null;

			currentOverview.LoadDevNotes(); //refresh this, just in case. 
			ScriptSim_NPC.ResetNPCStates(); //fix with getting killed, then going to preview mode
			editingPanel.AIPanel.SetSim(currentMap); //in case we changed it in preview mode

			// If the level the preview ended on is not the map being edited, the camera jumps back
			// to the position saved at preview start; otherwise it stays where it is.
			if (GameStatePlayGame.Overview.mouseoverMap.LevelName!= currentMap.MapName)
				BaseGame.camera.SetNewMidPoint((int)editorConfig.CameraPosition.X, (int)editorConfig.CameraPosition.Y);

			editingPanel.gameObjectBrowserPanel.SetGameObjects(currentMap.PrefabObjects);
			editingPanel.selectedObjectPanel.SetSelectedPrefab(null);
			// Links prefab objects back to the editor's prefab manager, the same link that LoadMap
			// sets.
			PrefabObject.ManagerToLinkTo = EditorPrefabManager;

			// reload the nav stuff
			currentMap.LoadNav();
			// Navigation and collision are rebuilt because the preview may have changed the shared
			// map; collision generation runs on a thread.
			currentMap.ThreadedGenerateCollision();

			BaseGame.ShowMouseCursor = true;
			BaseGame.CanAccessSpriteListEditor = true;
			BaseGame.mouseInput.ResetFakeMouse();
			// Brush keys are registered again only if object brush mode was active when the
			// preview started.
			if (editMode == EditingMode.GameObjects && GameObjectBrushMode)
			{
				gameObjectBrushSystem.SetupKeys();
			}
		}

		//this is pretty heavy handed - have to basically change the Fab data, but make sure it doesn't care about it yet, since it hasn't been saved yet.
		void UpdateComboSpritePrefabObjects()
		{
			// Runs only when the combo editor has no unsaved changes. First it makes sure a prefab
			// exists for each combo-sprite index by creating an object and calling
			// CreateOrGetPrefabID; then it calls Init(-1) again on every combo prefab so each
			// picks up the current combo data.
			if (!BaseGame.comboEditor.undoManager.UnsavedChanges)
			{
				List<int> UsedObjects = new List<int>();

				//create ALL combo sprites in the prefab list at least once. 
				for (int i = 0; i < BaseGame.comboSpriteData.comboSprites.Count; i++)
				{
					ComboSpriteGameObject newObj = new ComboSpriteGameObject();
					newObj.ComboSpriteIdx = i;
					newObj.Init(-1);
					EditorPrefabManager.CreateOrGetPrefabID(newObj);
				}

				foreach (Prefab Fab in EditorPrefabManager.AllPrefabs)
				{
					if (Fab.fabbedObject is ComboSpriteGameObject)
					{
						Fab.fabbedObject.Init(-1);
					}
				}
			}
		}

		private void CheckModeChangeKeys()
		{
			// Ctrl plus 1 to 7 picks the modes in the order listed; the else-if chain applies only
			// the first key pressed. Alt+5 also opens the sim manager view.
			if (BaseGame.IsCtrlDown())
			{
				if (BaseGame.WasKeyPressed_Old(Keys.D1)) SetEditMode(EditingMode.EditTiles);
				else if (BaseGame.WasKeyPressed_Old(Keys.D2)) SetEditMode(EditingMode.RemoveTiles);
				else if (BaseGame.WasKeyPressed_Old(Keys.D3)) SetEditMode(EditingMode.EditNavigation);
				else if (BaseGame.WasKeyPressed_Old(Keys.D4)) SetEditMode(EditingMode.GameObjects);
				else if (BaseGame.WasKeyPressed_Old(Keys.D5)) SetEditMode(EditingMode.AI);
				else if (BaseGame.WasKeyPressed_Old(Keys.D6)) SetEditMode(EditingMode.Notes);
				else if (BaseGame.WasKeyPressed_Old(Keys.D7)) SetEditMode(EditingMode.Preview);
			}
			else if (BaseGame.IsAltDown())
			{
				if (BaseGame.WasKeyPressed_Old(Keys.D5))
				{
					SetEditMode(EditingMode.AI);
					EnterSimManagerView();
				}
			}
		}

		//every time the world changes, we need to recalc the route
		private void CalculateNavRoute()
		{
			// The map to navigate is assigned before the bounds checks, so AStar follows
			// currentMap even when no route gets computed.
			AStar.MapToNav = currentMap;

			// If either endpoint lies outside 0..MapWidth-1 or 0..MapHeight-1, the function
			// returns and CalculatedRoute keeps its old points; for example, X = 100 on a 100-wide
			// map returns here.
			if (TestStartPosition.X < 0) return;
			if (TestStartPosition.Y < 0) return;
			if (TestEndPosition.X < 0) return;
			if (TestEndPosition.Y < 0) return;
			if (TestStartPosition.X >= currentMap.MapWidth) return;
			if (TestStartPosition.Y >= currentMap.MapHeight) return;
			if (TestEndPosition.X >= currentMap.MapWidth) return;
			if (TestEndPosition.Y >= currentMap.MapHeight) return;

			Stack<Point> route = AStar.CalculateRouteAStar(TestStartPosition, TestEndPosition, true);

			ReturnedRoute(route);
		}

		public void ReturnedRoute(Stack<Point> route)
		{
			// A null route leaves the previous CalculatedRoute as it is. Otherwise the stack is
			// drained, so points are added in pop order and the passed stack ends up empty.
			if (route != null)
			{
				CalculatedRoute.Clear();
				while (route.Count > 0) CalculatedRoute.Add(route.Pop());
			}
		}

		static void GoToCoords(int x, int y)
		{
			// Converts tile coordinates to pixels; tile (3, 5) with a tile size of 16 becomes (48,
			// 80).
			GoToLevelCoords(new Point(x * GameStateGameModeEditor.currentMap.actualTileSize, y * GameStateGameModeEditor.currentMap.actualTileSize));
		}

		public static void GoToLevelCoords(Point coords)
		{
			// Only the far edges are clamped, to the map's pixel size; on a 100-tile map with 16
			// px tiles any X above 1600 becomes 1600.
			if (coords.X > currentMap.MapWidth * currentMap.actualTileSize)
			{
				coords.X = currentMap.MapWidth * currentMap.actualTileSize;
			}
			if (coords.Y > currentMap.MapHeight * currentMap.actualTileSize)
			{
				coords.Y = currentMap.MapHeight * currentMap.actualTileSize;
			}
			BaseGame.camera.SetNewMidPoint(coords.X, coords.Y);
		}

		//For drawing use only
		private void GetOnscreenExtents()
		{
			// Integer division gives tile indices. The +1 on the right and bottom includes a tile
			// that is only partly visible. With X=100, Width=640 and tiles of 32, left is 3 and
			// right is 740/32+1 = 24.
			leftOnscreenTileX = BaseGame.CameraWindowRect.X / currentMap.actualTileSize;
			topOnscreenTileY = BaseGame.CameraWindowRect.Y / currentMap.actualTileSize;
			rightOnscreenTileX = (BaseGame.CameraWindowRect.X + BaseGame.CameraWindowRect.Width) / currentMap.actualTileSize + 1;
			bottomOnscreenTileY = (BaseGame.CameraWindowRect.Y + BaseGame.CameraWindowRect.Height) / currentMap.actualTileSize + 1;
		}

		Rectangle GetOnscreenBounds()
		{
			// Width and height are measured in tiles, for example 24 - 3 = 21 with the numbers
			// above.
			return new Rectangle(leftOnscreenTileX, topOnscreenTileY, rightOnscreenTileX - leftOnscreenTileX, bottomOnscreenTileY - topOnscreenTileY);
		}

		private void SetEditMode(EditingMode mode)
		{
			editMode = mode;
			// Keeps the panel's choice equal to editMode; EditingUpdate compares the two every
			// frame and would otherwise switch the mode back.
			editingPanel.generalPanel.editModeChoice.SetChoice((int)editMode);

			// Clears the hovered tile info, so the L-key tile editors need a fresh position from
			// the new mode.
			editingPanel.tileInfoPanel.currentPosition = null;
			editorTileState.UpdatePreviewGrid(); //this sets the highlight rectangle for the current edit panel
		}

		//for saving some time when switching back and forth between editor/preview
		static void LoadMap()
		{
			PrefabObject.ManagerToLinkTo = EditorPrefabManager;
			// If the overview has a selected map, it is loaded when not yet loaded, and otherwise
			// only its nav and collision are refreshed; if nothing is selected, a 100x100 "Test"
			// map is loaded.
			if (currentOverview.mouseoverMap != null)
			{
				if (currentOverview.mouseoverMap.AssociatedMap == null)
				{
					currentOverview.mouseoverMap.LoadMap(false);
				}
				else
				{
					currentOverview.mouseoverMap.AssociatedMap.LoadNav();
					currentOverview.mouseoverMap.AssociatedMap.CheckCollisionSetup();
				}
				currentMap = currentOverview.mouseoverMap.AssociatedMap;
			}
			else
			{
				currentMap = TopDownMap.LoadMap("Test", 100, 100);
			}

			// All placed objects are expected to be prefab objects by now; any object left in
			// GameObjects stops the load with an exception.
			if (currentMap.GameObjects.Count > 0) throw new Exception("Failed to convert everything?");

			if (currentMap != null)
			{
				// gridSize must be set before SetResizeDimensions, which passes it on to the
				// resize widget.
				gridSize = currentMap.actualTileSize;
				SetResizeDimensions();

				for (int i = 0; i < currentMap.PrefabObjects.Count; i++)
				{
					currentMap.PrefabObjects[i].UpdateSize(); //move this too
				}

				editorgameObjectState.RefreshCountStats();
                editingPanel.AIPanel.SetSim(currentMap);

                currentMap.LoadLighting();

				editingPanel.gameObjectBrowserPanel.SetGameObjects(currentMap.PrefabObjects);
				editingPanel.projectTrackingPanel.SetDevNotes(currentOverview.mouseoverMap.DevNotes);
				editingPanel.selectedObjectPanel.SetSelectedPrefab(null);
				editingPanel.timeOfDayPanel.UpdateValuesBasedOnLevel();

				editorTileState.LoadingNewMap();
				editorgameObjectState.LoadingNewMap();

				//load up nav depth editor state
				editorTileState.SetupPreviewGrid();

				// Undo history belongs to one map, so both the stack and the saved-at marker start
				// from zero.
				UndoCountAtSave = 0;
				undoManager.Reset();

				editingPanel.miscPanel.map.SetMap(currentMap);
				editingPanel.layerPanel.RefreshLayerInfo();
				editingPanel.tileInfoPanel.UpdateLayerInfo();
				// The saved camera position is reused only for the map that was loaded last; any
				// other map starts at the top left.
				if (currentMap.MapName == currentOverview.GetLastLoadedMapName())
					BaseGame.camera.SetNewMidPoint((int)editorConfig.CameraPosition.X, (int)editorConfig.CameraPosition.Y);
				else
					GoToTopLeft();

				// The banner shows the last-write time of the map's file, taken from the path
				// TopDownMap gives for its name and hidden flag.
				BaseGame.AddBanner("Loaded Map: " + currentMap.MapName + " Last Edited: " + File.GetLastWriteTime(TopDownMap.GetFile(currentMap.MapName, currentMap.Hidden)));
				CalculatePlaceholderTiles();
				CalculateResizedObjects();
				BaseGame.UpdatePixelWindow();
				GetOnscreenPrefabs();

                editingPanel.AIPanel.CheckSimRequirements();

                TestLevelsOnLoad();
			}
		}

		private static void CalculateResizedObjects()
		{
			editingPanel.miscPanel.ResizedObjects = 0;
			// Counts the prefabs that report a scale, so the misc panel can show how many objects
			// are resized.
			foreach (IPrefab Prefab in currentMap.PrefabObjects)
			{
				if (Prefab.IsScaled())
					editingPanel.miscPanel.ResizedObjects++;
			}
		}

		static void SetResizeDimensions()
		{
			// The fullscreen level extent is in pixels and is divided into tile units; for
			// example, a width of 1920 with 32 px tiles gives 60.
			resizeWidget.SetDimensions(TopDownMap.levelExtentToStayFullscreen.X / currentMap.actualTileSize,
				 TopDownMap.levelExtentToStayFullscreen.Y / currentMap.actualTileSize,
				 TopDownMap.levelExtentToStayFullscreen.Width / currentMap.actualTileSize,
				 TopDownMap.levelExtentToStayFullscreen.Height / currentMap.actualTileSize, gridSize);
		}

		private static void CalculatePlaceholderTiles()
		{
			editingPanel.miscPanel.PlaceholderTilesTotal = 0;
			foreach (GridPosition pos in currentMap.GetAllTileIDs())
			{
				// Empty cells (tileID -1) are skipped; a tile counts as a placeholder when its
				// texture file path contains "Placeholder".
				if (pos.tileID != -1 && BaseGame.GetTexture(BaseGame.allSprites.GetExpandedSprite(pos.tileID).OverallImageIndex).FilePath.Contains("Placeholder"))
				{
					editingPanel.miscPanel.PlaceholderTilesTotal++;
				}
			}
		}

		public static void EnterInteriorEditMode(ScriptObject_Interior toEdit)
		{
			BaseGame.camera.ResetToScreenSize();
			interiorEditor.InitForUse(toEdit);
			// The camera position saved here is used for the return from interior editing.
			StoredOldCameraPos = OldCameraPos;
			InteriorEditMode = true;
		}

		void EditingUpdate(BaseGame game)
		{
			// The panel is updated first, so its mode and paint choices reflect this frame's
			// clicks before they are compared below.
			editingPanel.Update();

			if (editingPanel.generalPanel.editModeChoice.Index != (int)editMode)
			{
				SetEditMode((EditingMode)editingPanel.generalPanel.editModeChoice.Index);
			}
			if (editingPanel.generalPanel.paintModeChoice.Index != (int)paintDrawingType)
			{
				paintDrawingType = (PaintDrawingType)editingPanel.generalPanel.paintModeChoice.Index;
				// Leaving Select paint mode resets the mouse cursor state.
				if (paintDrawingType != PaintDrawingType.Select) BaseGame.mouseInput.ResetMouseCursorState();
			}

			// Keyboard and controller camera panning is disabled only while tiles are edited in
			// full screen. Key panning also pauses while Alt is held, since Alt is the pipette key
			// in IsUsingPipette.
			if (editMode != EditingMode.EditTiles || !editorTileState.UsingFullScreen)
			{
				if(!BaseGame.IsAltDown()) BaseGame.CheckKeyCameraMove(Rectangle.Empty);
				BaseGame.CheckControllerCameraMove(Rectangle.Empty);
			}

			// Shortcuts are ignored while the AI name box is taking text, so typed letters do not
			// trigger commands.
			if (!editingPanel.SelectedAIPanel.NameTextBox.EnterNameMode)
			{
				if (!editingPanel.MouseInUse)
				{
					// Home centres the camera on the selected prefab, or goes to the top left when
					// nothing is selected.
					if (BaseGame.WasKeyPressed_Old(Keys.Home))
					{
						if (editingPanel.selectedObjectPanel.SelectedPrefab != null)
						{
							GoToLevelCoords(editingPanel.selectedObjectPanel.SelectedPrefab.LocationRect.Center);
						}
						else GoToTopLeft();
					}
					if (BaseGame.WasKeyPressed_Old(Keys.End))
					{
						// End moves to the bottom-right corner, with a 20 px margin and room for
						// the panel. With a map of 3200 px, a window 1280 wide and a 300 px panel,
						// X = 3200 - (640 - 20 - 300) = 2880.
						BaseGame.camera.SetNewMidPoint((currentMap.MapWidth * currentMap.actualTileSize) - ((BaseGame.CameraWindowRect.Width / 2) - 20 - EditorPanel.PANEL_WIDTH),
							(currentMap.MapHeight * currentMap.actualTileSize) - ((BaseGame.CameraWindowRect.Height / 2) - 20));
					}
				}

				if (BaseGame.WasKeyPressed_Old(Keys.F))
				{
					SetPaintDrawingType(PaintDrawingType.FreeHand);
				}
				if (BaseGame.WasKeyPressed_Old(Keys.B))
				{
					SetPaintDrawingType(PaintDrawingType.Brush);
				}

				if (BaseGame.WasKeyPressed_Old(Keys.G))
				{
					if (BaseGame.IsAltDown())
					{
						GoToScreenCoordsMode = true;
						GoToScreenCoords.Reset();
					}
					else if (BaseGame.IsCtrlDown())
					{
						EnterEditorMode(new LevelExitPanel());
					}
				}

				if ((BaseGame.WasKeyPressed_Old(Keys.Z) && BaseGame.IsCtrlDown()) || BaseGame.WasButtonPressed_Old(Buttons.LeftStick))
				{
					UndoLastOperation();
				}

				// Back (without the right shoulder held) or F6 returns to the overview and ends
				// this frame's update right away.
				if ((BaseGame.WasButtonPressed_Old(Buttons.Back) && !BaseGame.currentGamePadState.IsButtonDown(Buttons.RightShoulder)) || BaseGame.WasKeyPressed_Old(Keys.F6))
				{
					editorgameObjectState.ClearSelection();
					ReturnToOverview();
					return;
				}

				if (IsInTileEditingMode())
				{
					editorTileState.EditingUpdate();
				}
			}


			// The right stick moves the fake mouse across the panel edge. With a window 1280 wide,
			// a 300 px panel and the mouse at X 400, it moves by 630 to 1030, past the edge at
			// 980; from 1030 it moves by -550 back to 480.
			if (BaseGame.WasButtonPressed_Old(Buttons.RightStick))
			{
				if (BaseGame.GameWindowWidth - EditorPanel.PANEL_WIDTH - BaseGame.mouseInput.MousePosition.X > 0)
				{
					BaseGame.mouseInput.FakeMouseMove(new Vector2(BaseGame.GameWindowWidth - EditorPanel.PANEL_WIDTH - BaseGame.mouseInput.MousePosition.X + 50, 0));
				}
				else if (BaseGame.GameWindowWidth - EditorPanel.PANEL_WIDTH - BaseGame.mouseInput.MousePosition.X <= 0)
				{
					BaseGame.mouseInput.FakeMouseMove(new Vector2(BaseGame.GameWindowWidth - EditorPanel.PANEL_WIDTH - BaseGame.mouseInput.MousePosition.X - 500, 0));
				}
			}

			editorTileState.EditTileUpdate();

			//check collision editor
			if (BaseGame.WasKeyPressed_Old(Keys.L) && editingPanel.tileInfoPanel.currentPosition != null)
			{
				if (BaseGame.IsShiftDown())
				{
					waterPickerPanel.Setup(editingPanel.tileInfoPanel.currentPosition.tileID, TileInfo.WaterList, "Water", true);
					WaterPickerMode = true;
				}
				else if (BaseGame.IsCtrlDown())
				{
					seasonTileEditor.Setup(editingPanel.tileInfoPanel.currentPosition.tileID);
					SeasonTileEditMode = true;
				}
				else
				{
					collisionPickerPanel.Setup(editingPanel.tileInfoPanel.currentPosition.tileID, TileInfo.CollisionList, "Collision", true);
					CollisionPickerMode = true;
				}
			}

			//game objects
			if (editMode == EditingMode.GameObjects)
			{
				// While text is being typed outside brush mode, the rest of the frame is skipped,
				// including mouse handling.
				if (!GameObjectBrushMode && BaseGame.IsInputtingText) return;

				if (GameObjectBrushMode) gameObjectBrushSystem.Update();
				else
				{
					if (editMode == EditingMode.GameObjects)
					{
						// Y, a middle click or the Y button switch to prefab mode, but not during
						// a resize move or while the panel has the mouse.
						if (BaseGame.WasButtonPressed_Old(Buttons.Y) || BaseGame.mouseInput.mouseMiddleClicked || BaseGame.WasKeyPressed_Old(Keys.Y))
						{
							if (!editorgameObjectState.movedForResize && !editingPanel.MouseInUse)
							{
								ChangeToPrefabMode(null);
							}
						}
					}
					editorgameObjectState.Update();
				}
				// B switches object brush mode on or off; switching on registers the brush keys
				// and switching off cleans them up.
				if (BaseGame.WasKeyPressed_Old(Keys.B) && !BaseGame.IsInputtingText)
				{
					GameObjectBrushMode = !GameObjectBrushMode;
					if (GameObjectBrushMode)
					{
						gameObjectBrushSystem.SetupKeys();
					}
					else
					{
						gameObjectBrushSystem.Cleanup();
					}
				}
			}
			else if (editMode == EditingMode.AI)
			{
                editorAIState.AIKeyButtonCheck();
			}
			//if the mouse is in the editor window, don't do draw responsed to mouse
			if (!editingPanel.MouseInUse && EditorTileState.SuitableModeForMouse())
			{
				MouseInputUpdate(game);
				BaseGame.CheckMouseCameraMove(editingPanel.GetPanelWidth(), Rectangle.Empty);
			}
		}

		static void GoToTopLeft()
		{
			// Puts the midpoint half a window in from the origin minus 20 px, so the map's
			// top-left corner shows with a small margin.
			BaseGame.camera.SetNewMidPoint((BaseGame.CameraWindowRect.Width / 2) - 20, (BaseGame.CameraWindowRect.Height / 2) - 20);
		}

		void SetPaintDrawingType(PaintDrawingType type)
		{
			paintDrawingType = type;
			editingPanel.generalPanel.paintModeChoice.SetChoice((int)paintDrawingType);
		}

		void MouseInputUpdate(BaseGame game)
		{
			UpdateMouseTilePosition();
			// Wheel zoom is skipped while the collision picker, water picker or object brush is
			// using the mouse, so the wheel goes to them.
			if (!CollisionPickerMode || !collisionPickerPanel.IsUsingMouse())
			{
				if (!WaterPickerMode || !waterPickerPanel.IsUsingMouse())
				{
					if (!gameObjectBrushSystem.IsUsingMouse()) BaseGame.CheckMouseWheelZoom();
				}
			}

			BaseGame.CheckCameraZoomControls();
			// A middle click resets the zoom to 1. In GameObjects mode the same click also
			// switches to prefab mode in EditingUpdate.
			if (BaseGame.mouseInput.mouseMiddleClicked)
			{
				BaseGame.camera.Zoom = 1;
			}

			BaseGame.CheckRightMouseCameraMove(Rectangle.Empty);

			// Each mode that has its own mouse handler returns early; Preview handles no mouse
			// input, and the remaining tile and nav modes fall through to the tile state update.
			if (editMode == EditingMode.GameObjects)
			{
				if (!GameObjectBrushMode) editorgameObjectState.GameObjectsMouseUpdate(game);
				return;
			}
			if (editMode == EditingMode.Notes)
			{
				MouseNotesModeUpdate(game);
				return;
			}
			if (editMode == EditingMode.AI)
			{
				editorAIState.AIModeUpdate();
				return;
			}
			if (editMode == EditingMode.Preview)
			{
				return;
			}

			editorTileState.Update();
		}

		public static void UpdateMouseTilePosition()
		{
			// Converts the camera-relative mouse position to a tile index; with 32 px tiles, X =
			// 70 gives tile 2.
			EditorTileState.currentMouseTileX = BaseGame.MouseRelativePosition.X / currentMap.actualTileSize;
			EditorTileState.currentMouseTileY = BaseGame.MouseRelativePosition.Y / currentMap.actualTileSize;
		}

		public static bool IsUsingPipette()
		{
			// The pipette is active while Left Alt is held or the right trigger is pressed past
			// 0.2.
			return BaseGame.IsKeyDown_Old(Keys.LeftAlt) || BaseGame.currentGamePadState.Triggers.Right > .2;
		}

		private void MouseNotesModeUpdate(BaseGame game)
		{
			previewMouseHoverNote = IsMouseInExistingNote();

			// A click on an existing note selects it; a click anywhere else makes a new square
			// note of NOTE_OBJECT_SIZE at the mouse and selects that one.
			if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed_Old(Buttons.A))
			{
				if (game.IsActive && currentMap != null)
				{
					DevelopmentNote existing = IsMouseInExistingNote(); if (existing != null)
					{
						editingPanel.projectTrackingPanel.SetSelectedNote(existing);
					}
					else
					{
						DevelopmentNote newNote = CreateNote();
						editingPanel.projectTrackingPanel.SetSelectedNote(newNote);
					}
					EditingNotesMode = true;
				}
			}
		}

		private DevelopmentNote IsMouseInExistingNote()
		{
			// Notes are checked in list order, so where rectangles overlap the earliest note is
			// returned.
			for (int i = 0; i < currentOverview.mouseoverMap.DevNotes.Count; i++)
			{
				if (currentOverview.mouseoverMap.DevNotes[i].Location.Intersects(BaseGame.MouseRelativePosition))
					return currentOverview.mouseoverMap.DevNotes[i];
			}
			return null;
		}

		private DevelopmentNote CreateNote()
		{
			DevelopmentNote newNote = new DevelopmentNote();
			newNote.Location = new Rectangle(BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y, NOTE_OBJECT_SIZE, NOTE_OBJECT_SIZE);
			return newNote;
		}

		static public void CreateUndoState(int layer, bool treatAsTileMode = false)
		{
			UndoOperationGrid toAdd = CreateUndoGrid(layer, treatAsTileMode);
			undoManager.PushToStack(toAdd);
		}

		static public UndoOperationGrid CreateUndoGrid(int layer, bool treatAsTileMode)
		{
			// The snapshot covers the whole layer and is indexed [y, x]. Tile IDs are copied only
			// when treatAsTileMode is set or a tile edit mode is active; otherwise the grid keeps
			// its default values.
			UndoOperationGrid toAdd = new UndoOperationGrid(currentMap.MapHeight, currentMap.MapWidth, treatAsTileMode);
			toAdd.Layer = layer;
			for (int y = 0; y < currentMap.MapHeight; y++)
			{
				for (int x = 0; x < currentMap.MapWidth; x++)
				{
					if (treatAsTileMode || editMode == EditingMode.EditTiles || editMode == EditingMode.RemoveTiles)
						toAdd.undogrid[y, x] = currentMap.grid[y, x, layer].tileID;
				}
			}
			return toAdd;
		}

		static public void CreateUndoNavState(int layer)
		{
			UndoOperationNavGrid toAdd = CreateUndoNavGrid(layer);
			undoManager.PushToStack(toAdd);
		}

		static public UndoOperationNavGrid CreateUndoNavGrid(int layer)
		{
			UndoOperationNavGrid toAdd = new UndoOperationNavGrid(currentMap.MapHeight, currentMap.MapWidth);
			toAdd.Layer = layer;
			for (int y = 0; y < currentMap.MapHeight; y++)
			{
				for (int x = 0; x < currentMap.MapWidth; x++)
				{
					// Nav depth values are copied for each cell, whatever the edit mode.
					toAdd.undogrid[y, x] = TopDownMap.navDepthCollision[y, x, layer];
				}
			}
			return toAdd;
		}

		void UndoLastOperation()
		{
			// An empty undo stack gives an orange banner and changes nothing.
			if (!undoManager.CanUndo())
			{
				BaseGame.AddBanner("Nothing to Undo!", Color.Orange);
				return;
			}

			// The action is applied before it is popped, because LastActionToUndo reads the top of
			// the stack.
			UndoThisAction(undoManager.LastActionToUndo, false);
			undoManager.PopLastAction();
		}
	}
}
