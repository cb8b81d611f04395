/*
 * Holds the editor's static mode flags and tool panels, and draws the editor's screen overlay and
 * the hooks the map renderer calls during layer, depth and row drawing. DrawOverlay checks the
 * modes in a fixed priority order, and most branches return early so that only one tool's overlay
 * shows. The onscreen tile extents limit the per-layer drawing loops and back the IsHeightOnscreen
 * and IsWidthOnscreen checks. AdjustMapPosition resizes and shifts the tile grid, nav collision
 * and placed objects, and records all of it as one undo step. CreateInteriorFromSelectedTiles
 * turns the selected tiles into a placed interior object.
 */
using MonoProtoFramework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TopDownEditor;

namespace TopDownEditor
{
	/// <summary>
	/// Main game mode
	/// </summary>
	partial class GameStateGameModeEditor: GameStateBase, IDrawMap
	{
		public static bool GhostMode = false; //ghost mode in editor.  Overlay the background instead of the object to do some trace-like drawing over.
		public static bool ShowCollision = false;
		public static bool LockNav = false;
		public static bool ShowMouseTilePos = true;
		public static bool ShowWind = false;
		static bool EditPrefabCollisionMode = false;
		public static bool ShowDebugGameInfoStuff = true;
		public static bool ShowRoofs = true;
		public static bool ReadOnlyMode = true;
		static bool HighlightWaterTiles = true;
		public static bool HighlightOtherInstancesOfSelectedPrefab = true;
		public static  PaintDrawingType paintDrawingType = PaintDrawingType.FreeHand;

		public static EditingMode editMode = EditingMode.GameObjects;

		public static AssetStateManager assetStateMgr = new AssetStateManager();

		public static bool InTestZone = false;
		public static TestZone theTestZone = new TestZone();

		public static PrefabManager EditorPrefabManager = new PrefabManager();

		static LockMouseMode mouseMode = LockMouseMode.NONE;

		private static int GAME_START_TIME = 12;

		public static bool PreviewingPlayerMovement = false;

		public static TileEditorUndoManager undoManager = new TileEditorUndoManager();

		public static int PrefabToPlaceID = -1;

		public static HashSet<int> DeprecatedPrefabs = new HashSet<int>();
		public static bool ShowSimNames = true;

		public static EditPrefabCollisionPanel editPrefabCollisionPanel = new EditPrefabCollisionPanel();
		static EditPrefabShadowPanel editPrefabShadowPanel = new EditPrefabShadowPanel();
		static EditPrefabLightPanel editPrefabLightPanel = new EditPrefabLightPanel();
		static EditPrefabDripPanel editPrefabDripPanel = new EditPrefabDripPanel();
		static EditPrefabWater editPrefabWaterPanel = new EditPrefabWater();
		static EditPrefabShopSpecialisePanel editShopSpecialisePanel = new EditPrefabShopSpecialisePanel();
		static EditPrefabStallPanel editPrefabStallPanel = new EditPrefabStallPanel();
        static EditPrefabGatePanel editPrefabGatePanel = new EditPrefabGatePanel();
        static EditPrefabAudioPanel editPrefabAudioPanel = new EditPrefabAudioPanel();

        public static LootTableEditor lootTableEditor = new LootTableEditor();
        public static PotionMakingEditor potionmakingEditor = new PotionMakingEditor();

		static PrefabPicker prefabPickerPanel = new PrefabPicker();
		public static bool EditingNotesMode = false;
		public static bool ShowScaledGameObjects = false;
		public static bool ShowDifferentLayeredGameObjects = false;

		static CollisionPicker collisionPickerPanel = new CollisionPicker();
		static CollisionPicker waterPickerPanel = new CollisionPicker();
		static SeasonTileEditor seasonTileEditor = new SeasonTileEditor();
		static InteriorEditor interiorEditor = new InteriorEditor();
		public static bool PrefabPickerMode = false;
		static bool CollisionPickerMode = false;
		static bool WaterPickerMode = false;
		static bool SeasonTileEditMode = false;
		static bool InteriorEditMode = false;
		static bool EditMapSizeMode = false;
		

		/// <summary>
		/// Drawn by DrawOverlay only while EditMapSizeMode is on, beside the minimap of the map
		/// being resized.
		/// </summary>
		static ResizeGridWidget resizeWidget = new ResizeGridWidget();

		public static bool GameObjectBrushMode = false;
		public static bool TestingNavMode = false;

        /// <summary>
        /// When set, its overlay is drawn first, and its AllowFurtherOverlayDrawing decides whether
        /// the rest of DrawOverlay runs.
        /// </summary>
        static EditorMode CurrentSpecialEditorModeOverride = null;

        /// <summary>
        /// The light previewer in DrawOverlay reads this list to outline the light components of
        /// these prefabs.
        /// </summary>
        public static List<IPrefab> onscreenPrefabs = new List<IPrefab>();

		/// <summary>
		/// The value -1 means the extents have not been computed yet. DrawMineForLayer skips all
		/// work while top and bottom are both -1, and no non-negative row or column passes the
		/// onscreen checks.
		/// </summary>
		public static int leftOnscreenTileX = -1;
		public static int topOnscreenTileY = -1;
		public static int rightOnscreenTileX = -1;
		public static int bottomOnscreenTileY = -1;
		public static Dictionary<int, Dictionary<int,int>> TileAnalysis = new Dictionary<int, Dictionary<int, int>>();

		static List<string> Errors = new List<string>();
		static int NOTE_OBJECT_SIZE = 40;
		static int UndoCountAtSave = 0;

		/// <summary>
		/// While not null, DrawOverlay shows how many maps this list holds.
		/// </summary>
		public static List<TopDownMap> memoryTestMaps = null;
		/// <summary>
		/// Drawn over the preview game while the player movement preview runs.
		/// </summary>
		static EditorMode inGameEditorMode = null;
		static int gridSize = 32;

		/// <summary>
		/// The text-input and memory banners are drawn and drawing goes on. Each later branch is a
		/// priority level: the first active mode wins and returns, except the water picker and the
		/// layer-position panel, which draw and fall through.
		/// </summary>
		public override void DrawOverlay(BaseGame game)
		{
			if (BaseGame.IsInputtingText)
			{
				game.DrawString("INPUTTING TEXT", new Vector2(0, 5), Color.Red);
			}

			if(memoryTestMaps!=null)
			{
				game.DrawString("Memory map count" + memoryTestMaps.Count, new Vector2(0, 5), Color.Red);
			}

			if (CurrentSpecialEditorModeOverride != null)
			{
				CurrentSpecialEditorModeOverride.DrawOverlay(game);
				if(!CurrentSpecialEditorModeOverride.AllowFurtherOverlayDrawing)
				{
					return;
				}
			}

			if(confirmOverviewReturn)
			{
				game.DrawColoredRectangle(new Rectangle(0, BaseGame.GameWindowHeight / 2 - 50, BaseGame.GameWindowWidth, 100), Color.Black);
				UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(0, BaseGame.GameWindowHeight/2 - 55), BaseGame.GameWindowWidth);
				UI_Helpers.DrawStretchedElement(game, UI_Helpers.THIN_HORIZONTAL_BORDER, new Point(0, BaseGame.GameWindowHeight / 2 + 45), BaseGame.GameWindowWidth);
				game.DrawStyledString("Unsaved changes found to level!  \nY or Enter to Save.  \nN or Escape to Not Save", BaseGame.GameWindowRect.Center.ToVector2(), TextStyleEnum.MENUTITLE, GUI.TextAlignment.MIDDLE, null);
				return;
			}

			if (InTestZone)
			{
				theTestZone.DrawOverlay(game);
				return;
			}

			if (PreviewingPlayerMovement)
			{
				previewGame.DrawOverlay(game);

				if (inGameEditorMode != null)
				{
					inGameEditorMode.DrawOverlay(game);
				}
				return;
			}

			if (PrefabPickerMode)
			{
				prefabPickerPanel.DrawOverlay(game);
				return;
			}

			if (CollisionPickerMode)
			{
				collisionPickerPanel.DrawOverlay(game);
				editingPanel.tileInfoPanel.Draw(game);
				return;
			}

			if (SeasonTileEditMode)
			{
				seasonTileEditor.DrawOverlay(game);
				return;
			}

			if (InteriorEditMode)
			{
				interiorEditor.DrawOverlay(game);
				return;
			}

			if (EditMapSizeMode)
			{
				game.DrawString("EDIT MAP SIZE MODE", new Vector2(10, 10), Color.White);
				editingPanel.miscPanel.map.Draw(game, BaseGame.GameWindowWidth-200, BaseGame.GameWindowHeight - 200);
				resizeWidget.DrawOverlay(game);
				return;
			}

			// Has no return, so the prefab collision panel and the later overlays can still draw
			// over the water picker.
			if(WaterPickerMode)
			{
				waterPickerPanel.DrawOverlay(game);
			}

			if (EditPrefabCollisionMode)
			{
				editPrefabCollisionPanel.DrawOverlay(game);
				return;
			}

			if (MoveLayerPosition)
			{
				MoveLayerPositionPanel.DrawOverlay(game);
			}

			if (editorAIState.EditingAIPosition)
			{
				editorAIState.DrawOverlayEditingAIPosition(game);
				return;
			}

			if(TestingNavMode)
			{
				game.DrawStyledString("In nav testing mode, press escape to exit this mode", new Vector2(50, 20), TextStyleEnum.FORMALDEBUG, GUI.TextAlignment.LEFT);
				return;
			}

			if(try3D)
			{
				return;
			}

			if (editMode == EditingMode.GameObjects && GameObjectBrushMode && currentMap != null)
			{
				gameObjectBrushSystem.DrawOverlay(game);
			}
			
			// Until a map is selected in the overview, only the overview overlay draws, so the
			// code below can use currentMap.
			if (!currentOverview.SelectedMap)
			{
				currentOverview.DrawOverlay(game);
				return;
			}

			editorTileState.DrawOverlay(game);

			//mouse pos tile
			if (ShowMouseTilePos)
			{
				// The tile position label is hidden while the object brush is using the mouse.
				if (!GameObjectBrushMode || !gameObjectBrushSystem.MouseInUse)
				{
					// Offset 30 pixels right of and below the cursor. The text style changes to
					// MENUTITLE when the map has collision under the mouse, and is NUMERIC
					// otherwise.
					if (!editorTileState.UsingFullScreen)
						game.DrawStyledString(GetMousePosition(), new Vector2(BaseGame.mouseInput.MousePosition.X + 30, BaseGame.mouseInput.MousePosition.Y + 30), currentMap.DoesPositionHaveCollision(BaseGame.MouseRelativePosition.Location) ? TextStyleEnum.MENUTITLE : TextStyleEnum.NUMERIC, GUI.TextAlignment.LEFT);
				}
			}


			// The base overlay and the editing panel are drawn before the go-to-coordinates and
			// notes overlays, so those two appear on top and then stop drawing.
			base.DrawOverlay(game);
			editingPanel.Draw(game);

			if (GoToScreenCoordsMode)
			{

				GoToScreenCoords.Draw(game);
				return;
			}

			if (EditingNotesMode)
			{	
				editingPanel.projectTrackingPanel.DrawNote(game);
				return;
			}

			if (editingPanel.AIPanel.SimRequirementsFound && editMode==EditingMode.AI)
			{
				game.DrawStyledString("Sim Requirements Missing, Check Sim mode for details", new Vector2(BaseGame.GameWindowWidth / 2, 10), TextStyleEnum.LABEL, GUI.TextAlignment.MIDDLE);
			}

			//Light previewer
			if (editMode == EditingMode.Preview && !BaseGame.IsAltDown())
			{
				for (int i = 0; i < currentMap.Lights.Count; i++)
				{
					if (currentMap.Lights[i].lightSize.Intersects(BaseGame.MouseRelativePosition))
					{
						game.DrawRectOutlineRelative(Color.White, currentMap.Lights[i].lightSize, 1);
					}
				}
				for (int i = 0; i < onscreenPrefabs.Count; i++)
				{
					var componentPos = onscreenPrefabs[i].GetLightComponentPosition();
					if (componentPos.Intersects(BaseGame.MouseRelativePosition))
					{
						game.DrawRectOutlineRelative(Color.White, componentPos, 1);
					}

					if (PanelLight.selectedLightComponent != null && onscreenPrefabs[i].GetLightComponent() == PanelLight.selectedLightComponent)
					{
						game.DrawRectOutlineRelative(Color.Gold, componentPos, 1);
					}
				}

				if (PanelLight.selectedLight != null)
				{
					game.DrawRectOutlineRelative(Color.Gold, PanelLight.selectedLight.lightSize, 1);
					// A 16×16 square centred on the selected light. For example, a light centred
					// at (100,60) gives the rectangle (92,52,16,16).
					var centerpart = new Rectangle(PanelLight.selectedLight.lightSize.Center.X - 8, PanelLight.selectedLight.lightSize.Center.Y - 8, 16, 16);
					game.DrawRectOutlineRelative(Color.Gold, centerpart, 8);
				}
			}			
		}

		/// <summary>
		/// Game objects and notes are placed in pixels, so those modes show the mouse position in
		/// pixels. All other modes show the tile coordinates that EditorTileState tracks.
		/// </summary>
		private string GetMousePosition()
		{
			if (editMode == EditingMode.GameObjects || editMode == EditingMode.Notes)
			{
				return string.Format("({0},{1})", BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y);
			}
			else
			{
				return string.Format("({0},{1})", EditorTileState.currentMouseTileX, EditorTileState.currentMouseTileY);
			}
		}

		/// <summary>
		/// Test players are drawn unless the Preview mode is on the player preview layer with no
		/// light selected. They fill a 20×20 grid across the camera window, for example one every
		/// 64 pixels on a 1280-pixel-wide window. The one preview player is moved to each point and
		/// drawn there.
		/// </summary>
		public void DrawAfterLayer(BaseGame game, int layer)
		{
			if (editMode != EditingMode.Preview || playerPreviewLayer != layer || PanelLight.selectedLight != null)
			{
				if (GameObjectBrushMode && gameObjectBrushSystem.ShowTestPlayers)
				{
					int xcount = 20;
					int ycount = 20;
					for (int x = 0; x < xcount; x++)
					{
						for (int y = 0; y < ycount; y++)
						{

							previewPlayer.MovementComp.SetPosition((float)(BaseGame.CameraWindowRect.X + x * BaseGame.GameWindowRect.Width / xcount), (float)(BaseGame.CameraWindowRect.Y + y * BaseGame.GameWindowRect.Height / ycount), true, true);
							previewPlayer.DrawPlayerSprite(game);
						}
					}
				}
			}

			if (ShowMine)
			{
				DrawMineForLayer(game, layer);

			}
		}

		/// <summary>
		/// Shades tiles the map marks as mine tiles at 30% brown. The row and column ranges are
		/// clamped to zero and to the map size, and they run up to the bottom and right extents
		/// inclusive.
		/// </summary>
		private void DrawMineForLayer(BaseGame game, int layer)
		{
			if (topOnscreenTileY == -1 && bottomOnscreenTileY == -1)
			{
				return;
			}
			for (int i = Math.Max(0, topOnscreenTileY); i < currentMap.MapHeight && i <= bottomOnscreenTileY; i++)
			{
				for (int j = Math.Max(0, leftOnscreenTileX); j < currentMap.MapWidth && j <= rightOnscreenTileX; j++)
				{
					// The grid is indexed [row, column, layer], so i is y and j is x.
					if (currentMap.IsMineTile(currentMap.grid[i, j, layer].tileID))
					{
						Rectangle rect = new Rectangle(j * currentMap.actualTileSize, i * currentMap.actualTileSize, currentMap.actualTileSize, currentMap.actualTileSize);
						game.DrawColoredRectangle(rect, Color.Brown * 0.3f);
					}
				}
			}
		}

		/// <summary>
		/// Collision is drawn here unless DrawCollisionLast is set. At depth 0 the prefab objects
		/// of depths 0, 1 and 2 are all drawn together, and depths 1 and 2 are skipped later so
		/// they are not drawn twice.
		/// </summary>
		public void DrawAfterDepthChange(BaseGame game, int layerDepth)
		{

			if (DrawCollisionLast == false)
			{
				if (ShowCollision || IsEditingNav())
				{
					DrawCollisionForLayerDepth(game, layerDepth);
				}
			}
			if (ShowGameObjects())
			{

				if (layerDepth == 0)
				{
					DrawPrefabObjectsAtLayerDepth(game, 0);
					DrawPrefabObjectsAtLayerDepth(game, 1);
					DrawPrefabObjectsAtLayerDepth(game, 2);
				}
				else if (layerDepth != 1 && layerDepth != 2)
				{
					DrawPrefabObjectsAtLayerDepth(game, layerDepth);
				}
			}

			// LayerDepthInfo is indexed by layer minus one, so playerPreviewLayer must be at least
			// 1. AI is drawn at the depth of the player preview layer in every mode except
			// EditTiles.
			if (layerDepth == currentMap.LayerDepthInfo[playerPreviewLayer - 1] && editMode != EditingMode.EditTiles)
			{
				editorAIState.DrawAI(game);
			}
		}

		private bool ShowGameObjects()
		{
			// Game objects stay visible when HideGameObjects is set if nav editing or one of the
			// object-based modes is active. In EditTiles they show only while Shift and Alt are
			// both held.
			return !HideGameObjects || IsEditingNav() || editMode == EditingMode.AI || editMode == EditingMode.GameObjects ||editMode ==EditingMode.Preview ||editMode ==EditingMode.Notes||(editMode == EditingMode.EditTiles && BaseGame.IsShiftDown() && BaseGame.IsAltDown());
		}

		/// <summary>
		/// Called for each drawn cell. In tile editing modes the preview grid draws there, and pink
		/// placeholder highlights are added once the misc panel has counted at least one
		/// placeholder tile.
		/// </summary>
		public void DrawAfterRow(BaseGame game, int layer, int y, int x)
		{
			if (IsInTileEditingMode())
			{
				editorTileState.DrawPreviewGrid(game, layer, y, x);
			}

			if (HighlightPlaceholder && editingPanel.miscPanel.PlaceholderTilesTotal > 0)
			{
				//@design.  Draw a pink outline!
				DrawPlaceholderHighlight(game, layer, y, x);
			}
		}

		private void DrawPlaceholderHighlight(BaseGame game, int layer, int y, int x)
		{
			
			// A tileID of -1 is an empty cell, so there is no sprite to look up.
			if (currentMap.grid[y, x, layer].tileID != -1)
			{
				Rectangle pos = new Rectangle(x * currentMap.actualTileSize, y * currentMap.actualTileSize, currentMap.actualTileSize, currentMap.actualTileSize);
				// A tile counts as a placeholder when the file path of the texture behind its
				// expanded sprite contains "Placeholder". The texture must be an
				// AutoReloadedAsset, or the cast throws.
				if (((AutoReloadedAsset)BaseGame.GetTexture(BaseGame.allSprites.GetExpandedSprite(currentMap.grid[y, x, layer].tileID).OverallImageIndex)).FilePath.Contains("Placeholder"))
				{
					game.DrawColoredRectangle(pos, Color.Pink * 0.5f);
					game.DrawRectOutline(Color.Pink, pos, 1);

					// Advanced by 20 for each highlighted tile.
					yplaceholderpos += 20;
				}
			}
		}

		// Rows and columns inside the extents GetOnscreenExtents found are drawn.
		public bool IsHeightOnscreen(int y)
		{
			return y >= topOnscreenTileY && y <= bottomOnscreenTileY;
		}

		/// <summary>
		/// Both bounds are inclusive, so the column at rightOnscreenTileX is still drawn.
		/// </summary>
		public bool IsWidthOnscreen(int x)
		{
			return x >= leftOnscreenTileX && x <= rightOnscreenTileX;
		}

		/// <summary>
		/// Whether a layer is drawn depends only on the visibility setting in the layer panel.
		/// </summary>
		public bool ShouldDrawLayer(int layer)
		{
			if (editingPanel.layerPanel.IsLayerVisible(layer))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// On the current layer in EditTiles or RemoveTiles mode, a cell with a pending preview
		/// tile hides its real tile, so the preview drawn from DrawAfterRow shows in its place.
		/// </summary>
		public bool ShouldDrawTileAtPositionOnLayer(int layer, int y, int x)
		{
			bool shouldDraw = true;

			if (layer == editorTileState.CurrentLayer)
			{
				if (editMode == EditingMode.EditTiles || editMode == EditingMode.RemoveTiles)
				{
					if (editorTileState.previewgrid[y, x] != EditorTileState.INVALID_TILE)
					{
						shouldDraw = false;
					}
				}
			}

			return shouldDraw;
		}

		/// <summary>
		/// Returns at once if the size is unchanged, so a shift with no resize does nothing.
		/// Otherwise old cells are copied to (x+xChange, y+yChange), and any that fall outside the
		/// new size are dropped. For example, with xChange 2 and a width going from 10 to 12, old
		/// columns 0–9 move to 2–11 and columns 0–1 get new empty cells. A negative change crops
		/// the left or top.
		/// </summary>
		internal static void AdjustMapPosition(int xChange, int yChange, Point newmapdimensions)
		{
			if (newmapdimensions.X == currentMap.MapWidth && newmapdimensions.Y == currentMap.MapHeight)
			{
				return;
			}

			GridPosition[,,] temp = new GridPosition[newmapdimensions.Y, newmapdimensions.X, currentMap.LayerCount];

			for (int layer = 0; layer < currentMap.LayerCount; layer++)
			{
				for (int x = 0; x < currentMap.MapWidth; x++)
				{
					for (int y = 0; y < currentMap.MapHeight; y++)
					{
						int newx = x + xChange;
						int newy = y + yChange;
						if (newx >= 0 && newx < newmapdimensions.X && newy >= 0 && newy < newmapdimensions.Y)
						{
							temp[newy, newx, layer] = new GridPosition(currentMap.grid[y, x, layer]);
						}
					}
				}
			}

			// Nav depth collision is shifted the same way over GetTileMaxDepth()+1 depth slices,
			// from the static TopDownMap array.
			int[,,] navtemp;
			navtemp = new int[newmapdimensions.Y, newmapdimensions.X, currentMap.GetTileMaxDepth() + 1];
			for (int layer = 0; layer < currentMap.GetTileMaxDepth() + 1; layer++)
			{
				for (int x = 0; x < currentMap.MapWidth; x++)
				{
					for (int y = 0; y < currentMap.MapHeight; y++)
					{
						int newx = x + xChange;
						int newy = y + yChange;
						if (newx >= 0 && newx < newmapdimensions.X && newy >= 0 && newy < newmapdimensions.Y)
						{
							navtemp[newy, newx, layer] = TopDownMap.navDepthCollision[y, x, layer];
						}
					}
				}
			}

			// The grid undo snapshots and the size undo are created before SetWidthAndHeight, so
			// they hold the old grid and the old width and height.
			List<UndoOperationBase> opList = new List<UndoOperationBase>();
			for (int layer = 0; layer < currentMap.LayerCount; layer++)
			{
				opList.Add(CreateUndoGrid(layer, true));
			}

			
			opList.Add(new UndoOperationMapSize(currentMap.MapWidth, currentMap.MapHeight));
			// The map, the overview's mouseover map and the preview grid are all resized to the
			// new dimensions before the shifted cells are written back.
			currentMap.SetWidthAndHeight(newmapdimensions.X, newmapdimensions.Y);
			currentOverview.mouseoverMap.SetWidthAndHeight(newmapdimensions);
			editorTileState.SetupPreviewGrid();

			for (int layer = 0; layer < currentMap.LayerCount; layer++)
			{
				for (int x = 0; x < currentMap.MapWidth; x++)
				{
					for (int y = 0; y < currentMap.MapHeight; y++)
					{
						
						if (temp[y, x, layer] != null)
						{
							currentMap.grid[y, x, layer] = temp[y, x, layer];
						}
						else
						{
							currentMap.grid[y, x, layer] = new GridPosition();
						}
					}
				}
			}

			// The nav array and the travelled bias are created again at the new size, then filled
			// from the shifted copy. Collision is then generated again for the new layout.
			TopDownMap.navDepthCollision = new int[currentMap.MapHeight, currentMap.MapWidth, currentMap.GetTileMaxDepth() + 1];
			TopDownMap.ResetNavTravelledBias(currentMap.MapHeight, currentMap.MapWidth, currentMap.GetTileMaxDepth() + 1);
			for (int layer = 0; layer < currentMap.GetTileMaxDepth() + 1; layer++)
			{
				for (int x = 0; x < currentMap.MapWidth; x++)
				{
					for (int y = 0; y < currentMap.MapHeight; y++)
					{
						TopDownMap.navDepthCollision[y, x, layer] = navtemp[y, x, layer];
					}
				}
			}

			currentMap.ThreadedGenerateCollision();

			// Tile offsets become pixels for the placed objects, dev notes, level links and sims.
			// For example, xChange 1 with 32-pixel tiles moves each of them 32 pixels right.
			if (xChange != 0 || yChange != 0)
			{
				for (int i = 0; i < currentMap.PrefabObjects.Count; i++)
				{
					currentMap.PrefabObjects[i].AdjustLocation(xChange * currentMap.actualTileSize, yChange * currentMap.actualTileSize, true);
				}

				for (int i = 0; i < currentOverview.mouseoverMap.DevNotes.Count; i++)
				{
					currentOverview.mouseoverMap.DevNotes[i].AdjustLocation(xChange * currentMap.actualTileSize, yChange * currentMap.actualTileSize);
				}

				for (int i = 0; i < currentOverview.mouseoverMap.LevelLinks.Count; i++)
				{
					currentOverview.mouseoverMap.LevelLinks[i].AdjustLocation(xChange * currentMap.actualTileSize, yChange * currentMap.actualTileSize);

				}

				editingPanel.AIPanel.AdjustSimLocation(xChange * currentMap.actualTileSize, yChange * currentMap.actualTileSize);

				// The move undo operations use the negated offset, so undoing moves everything
				// back.
				Point movePoint = new Point(-xChange * currentMap.actualTileSize, -yChange * currentMap.actualTileSize);
				opList.Add(new UndoOperationGameObject(GameObjectOperation.MOVE, currentMap.PrefabObjects, movePoint, false));
				opList.Add(new UndoOperationMoveDevNote(currentOverview.mouseoverMap.DevNotes, movePoint));
				opList.Add(new UndoOperationMoveLevelExits(currentOverview.mouseoverMap.LevelLinks, movePoint));
				opList.Add(new UndoOperationMoveSim(editingPanel.AIPanel.SimsInCurrentLevel, movePoint));
			}

			// All the recorded operations are pushed as one combined entry, so a single undo
			// reverts the whole resize.
			UndoOperationCombo op = new UndoOperationCombo(opList);
			undoManager.PushToStack(op);

		}

		/// <summary>
		/// When set, DrawOverlay draws the layer position panel and goes on to the overlays below
		/// it.
		/// </summary>
		static bool MoveLayerPosition = false;
		static LayerPositionPanel MoveLayerPositionPanel = new LayerPositionPanel();
		/// <summary>
		/// Builds an interior script object whose tile stamp comes from the selected tiles, on the
		/// PLAYER draw layer. It places the object at the selected tiles' extent position, then
		/// removes those tiles from the current layer.
		/// </summary>
		internal static void CreateInteriorFromSelectedTiles()
		{
			var scriptObj = new ScriptObject_Interior();
			var component = new InteriorComponent();
			component.tileComponent = new TileStamp(editorTileState.GetTileStampForSelected());
			component.layer = DrawLayer.PLAYER;
			scriptObj.DrawableElements.Add(component);
			scriptObj.Init(-1);
			var prefabObj = editorgameObjectState.AddAndGetNewGameObject(scriptObj, editorTileState.GetSelectedTileExtentMapPosition(),true, false);
			var add = new UndoOperationGameObject(GameObjectOperation.ADD, new List<IPrefab>() { prefabObj });
			// The grid snapshot is taken before DeleteSelectedTilesInLayer runs, so undo restores
			// the removed tiles together with removing the added object.
			var deleteTiles = CreateUndoGrid(editorTileState.CurrentLayer, false);
			var opCombo = new UndoOperationCombo(new List<UndoOperationBase>() { add, deleteTiles });
			undoManager.PushToStack(opCombo);
			editorTileState.DeleteSelectedTilesInLayer(false);
		}
	}
}
