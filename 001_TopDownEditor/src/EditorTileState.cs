/*
 * Turns mouse, keyboard and gamepad input into tile and navigation edits on the editor's current
 * map. While the button is held, each tool paints into previewgrid, a scratch copy shaped like the
 * map. Releasing the left button commits the preview through WriteToGrid with one undo snapshot,
 * then clears it back to its sentinel values. The drawing helpers get their values from
 * GetTileToPlace, which chooses between remove markers, nav weights, brush pieces and the picker's
 * tile. Other paths handle a pixel-space selection rectangle that can be moved or scaled, a list
 * of selected tile points for cut, copy, paste and stamp creation, and overlay drawing;
 * SetupPreviewGrid must run for the loaded map before any of them touch previewgrid.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    /// <summary>
    /// Instance fields hold one drag at a time: the start tile, the preview, the selection
    /// rectangle modes and the clipboard. The tile selection, picker panel, mouse tile and picker
    /// flag are static and so are shared by every instance.
    /// </summary>
    public class EditorTileState
    {
        /// <summary>
        /// Tile coordinates (X column, Y row) picked with the pipette. The add and remove helpers
        /// keep it free of duplicates. It is emptied on the B button, the Y key, Escape, a pipette
        /// right click or loading a new map.
        /// </summary>
        private static List<Point> SelectedTiles = new List<Point>();
        /// <summary>
        /// Picker panel shared like SelectedTiles; its tilestamp selection also drives multi-tile
        /// free-hand painting and the mouse ghost preview.
        /// </summary>
        private static TileSelectPanel tileSelectPanel = new TileSelectPanel();
        
        /// <summary>
        /// Set when a right click cancels a drag while the left button is still held, so the rest
        /// of that press paints nothing; the next left release clears it.
        /// </summary>
        bool ignoreLeftMousePress;
        /// <summary>
        /// Decided on the first frame of a pipette press: true when the tile under the mouse was
        /// not yet selected. The whole drag then either adds or removes, so sweeping across a mix
        /// of selected and unselected tiles does not toggle each one.
        /// </summary>
        bool AddingPipetteMode;
        /// <summary>
        /// Tile where the current drag began; -1 here and in startingmousetileY means no drag is in
        /// progress. MouseUpdate sets them on the first held frame and resets them on release or
        /// right click.
        /// </summary>
        int startingmousetileX;
        int startingmousetileY;
        /// <summary>
        /// Selection rectangle in map pixels, snapped to the tile grid; readers divide by
        /// actualTileSize to get tile columns X to Right-1 and rows Y to Bottom-1.
        /// </summary>
        Rectangle selectedArea;
        bool MoveSelectedAreaMode;
        bool ScaleSelectedAreaMode;
        /// <summary>
        /// Map-relative mouse position in pixels when a move or scale drag began; the drag delta is
        /// measured from it.
        /// </summary>
        Point mouseinitialpoint;
        /// <summary>
        /// Clipboard filled by cut or copy, indexed [x, y] relative to the selection's top-left
        /// tile; cells whose source tile was default stay null and are skipped when pasting or
        /// drawing.
        /// </summary>
        GridPosition[,] copiedTiles;
        
        /// <summary>
        /// Scratch layer indexed [row, column] with the map's size. A cell holds a tile ID or nav
        /// weight to write, REMOVE_TILE, or the sentinel INVALID_TILE (tiles) or INVALID_NAV (nav),
        /// which means leave that map cell alone.
        /// </summary>
        public int[,] previewgrid;
        /// <summary>
        /// Index into BaseGame.allSprites.TileStamps for the stamp tools; -1 means none, and it is
        /// checked together with the list count before each use.
        /// </summary>
        private int CurrentStampIdx;
        /// <summary>
        /// Brush shape indexed [row, column], each cell naming the nine-slice piece it paints when
        /// no neighbour decides otherwise. Its size also limits how far past the top or left edge
        /// the mouse can be while brushing.
        /// </summary>
        private TilePosition[,] currentBrush;
        StampPanel stampPanel;
        BrushPanel brushPanel;
        /// <summary>
        /// True while the full-screen picker (tiles, stamps or brushes, by paint type) is open
        /// instead of painting on the map.
        /// </summary>
        public static bool ChoosePlaceableMode = false;
        public static int INVALID_TILE = -1;
        /// <summary>
        /// Nav weights run from 0 down to -5, so -1 cannot mark an untouched nav cell; this far-out
        /// value does that instead.
        /// </summary>
        public static int INVALID_NAV = -999;
        /// <summary>
        /// Preview value for a cell to be emptied; WriteToGrid acts on it only in RemoveTiles mode.
        /// </summary>
        public static int REMOVE_TILE = -2;
        
        /// <summary>
        /// Tile column and row under the mouse, read by every tool. It is not written in this
        /// class, and the tools bound-check it before indexing the grids.
        /// </summary>
        public static int currentMouseTileX;
        public static int currentMouseTileY;

        public PlaceholderTileList placeholderTileList = new PlaceholderTileList();
        /// <summary>
        /// Nav paint setting chosen with NumPad0 to NumPad8. Values 0 to -5 are absolute weights.
        /// -6, -7 and -8 adjust the weight already under the cursor in GetNavWeightingToSet.
        /// </summary>
        private int navWeighting = 0;

        /// <summary>
        /// Read fresh on every use, so switching layers during a drag changes the layer that the
        /// release commits to.
        /// </summary>
        public int CurrentLayer
        {
            get
            {
                return GameStateGameModeEditor.editingPanel.layerPanel.SelectedLayer;
            }
        }

        /// <summary>
        /// True only when the tile picker is open for a free-hand or fill tool and is not filtering
        /// by tilestamp.
        /// </summary>
        public bool UsingFullScreen
        {
            get
            {
                return !tileSelectPanel.FilterByTileStamp && ChoosePlaceableMode && IsTileMode();
            }
        }

        /// <summary>
        /// Scans from the tile containing pixel (x, y) downward, row by row, and in each row from
        /// column tileX to the right edge. It returns the pixel top-left of the first tile whose
        /// collision value at layerDepth is -1; columns left of tileX are never checked. With
        /// actualTileSize 32 and (x, y) = (70, 40) the scan starts at tile (2, 1), and a free tile
        /// at (4, 1) gives (128, 32). If nothing matches, the result is (0, 0).
        /// </summary>
        public Point FindNearestNoCollisionTile(int x, int y, int layerDepth = 0)
        {
            var res = new Point();
            int tileX = x / GameStateGameModeEditor.currentMap.actualTileSize;
            int tileY = y / GameStateGameModeEditor.currentMap.actualTileSize;

            // Integer division truncates toward zero, so a slightly negative pixel already gives
            // 0; these clamps cover values a whole tile or more off the top or left.
            if (tileX < 0) tileX = 0;
            if (tileY < 0) tileY = 0;

            bool found = false;
            for (int yi = tileY; yi < GameStateGameModeEditor.currentMap.MapHeight; yi ++)
            {
                for (int xi = tileX; xi < GameStateGameModeEditor.currentMap.MapWidth; xi++)
                {
                    if (GameStateGameModeEditor.currentMap.layerDepthCollision[yi,xi,layerDepth] == -1)
                    {
                        res.X = xi  * GameStateGameModeEditor.currentMap.actualTileSize;
                        res.Y = yi * GameStateGameModeEditor.currentMap.actualTileSize;
                        found = true;
                        break;
                    }
                }
                if (found) break;
            }

            return res;
        }

        /// <summary>
        /// Only mouse-driven painting runs here; keyboard shortcuts and picker handling are in
        /// EditingUpdate and EditTileUpdate.
        /// </summary>
        internal void Update()
        {
            MouseUpdate();
        }

        /// <summary>
        /// Regenerates collision for the whole map, where ReactToTileChange updates only one tile;
        /// both then tell the panel's map that the map changed.
        /// </summary>
        internal static void ReactToTotalTileChange()
        {
            GameStateGameModeEditor.currentMap.GenerateCollision();
            GameStateGameModeEditor.editingPanel.miscPanel.map.MapChanged();
        }

        /// <summary>
        /// Per-tile counterpart used after each single grid write; the point is (column, row),
        /// matching Point(X, Y).
        /// </summary>
        public static void ReactToTileChange(Point tilePos)
        {
            GameStateGameModeEditor.currentMap.UpdateCollision(tilePos);
            GameStateGameModeEditor.editingPanel.miscPanel.map.MapChanged();
        }

        /// <summary>
        /// Runs in a fixed order each frame: pipette add-or-remove decision, layer visibility
        /// override, painting while held, selection clearing, commit on left release, then
        /// right-click cancel. The commit writes the accumulated preview and resets the drag state;
        /// the cancel discards the preview without writing.
        /// </summary>
        private void MouseUpdate()
        {
            if (GameStateGameModeEditor.IsUsingPipette())
            {
                // On the first frame of a press, decides whether this pipette drag adds or
                // removes, depending on whether the tile under the mouse is already selected.
                if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown_Old(Buttons.A))
                {
                    AddingPipetteMode = !SelectedTiles.Exists(element => element.X == currentMouseTileX && element.Y == currentMouseTileY);
                }
            }

            //Act on mouse being held down. Once released (LEFT MOUSE), do the final update.
            if (GameStateGameModeEditor.IsUsingPipette() || BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
            {
                // While the pipette is active or a button is held, forces the selected layer
                // visible, except when editing nav or holding Shift.
                if (!GameStateGameModeEditor.IsEditingNav() && !BaseGame.IsShiftDown())
                {
                    GameStateGameModeEditor.editingPanel.layerPanel.OverrideLayerVisible();
                }
            }

            // Painting tools run only while the left button or A is held; pipette sweeps share
            // this gate.
            if ((BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A)))
            {
                // Painting is skipped after a right-click cancel and on layers the layer panel
                // refuses for the current mode.
                if (!ignoreLeftMousePress && GameStateGameModeEditor.editingPanel.layerPanel.CanDrawOnLayer(GameStateGameModeEditor.IsEditingNav()))
                {

                    // The first held frame records the start tile; later frames keep it, so
                    // rectangle drawing and extent selection span from there to the mouse.
                    if (startingmousetileX == -1)
                    {
                        startingmousetileX = currentMouseTileX;
                        startingmousetileY = currentMouseTileY;
                    }

                    if (GameStateGameModeEditor.IsUsingPipette())
                    {
                        // Shift replaces the selection with the rectangle from the drag start to
                        // the mouse each frame; otherwise each tile passed over is added or
                        // removed according to AddingPipetteMode.
                        if (BaseGame.IsShiftDown())
                        {
                            SelectTilesBasedOnExtent();
                        }
                        else
                        {
                            if (AddingPipetteMode)
                            {
                                AddUniqueSelectedTile(currentMouseTileX, currentMouseTileY);
                            }
                            else
                            {
                                RemoveSelectedTile(currentMouseTileX, currentMouseTileY);
                            }
                                
                        }
                    }
                    else
                    {
                        // Edits are refused here before any preview is drawn; returning also skips
                        // the release and cancel handling below for this frame.
                        if (!GameStateGameModeEditor.CanEdit())
                            return;

                        // Each tool writes only into previewgrid; nothing reaches the map until
                        // the release block calls WriteToGrid.
                        switch (GameStateGameModeEditor.paintDrawingType)
                        {
                            case PaintDrawingType.Rectangle:
                                HandleMouseDrawingRectangle();
                                break;

                            case PaintDrawingType.FreeHand:
                                HandleMouseDrawingFreeHand();
                                break;

                            case PaintDrawingType.Brush:
                                HandleMouseDrawingBrush();
                                break;

                            case PaintDrawingType.Fill:
                                HandleMouseDrawingFill();
                                break;

                            case PaintDrawingType.Stamp:
                                HandleMouseDrawingStamp();
                                break;

                            case PaintDrawingType.RandomStamp:
                                HandleMouseDrawingRandomStamp();
                                break;

                            case PaintDrawingType.Select:
                                HandleMouseDrawingSelect();
                                break;
                        }
                    }
                }
            }

            // The B button, the Y key, Escape, or a right click with the pipette empties the tile
            // selection.
            if (BaseGame.WasButtonPressed_Old(Buttons.B) || 
                BaseGame.WasKeyPressed_Old(Keys.Y) ||
                GameStateGameModeEditor.IsUsingPipette() && BaseGame.mouseInput.mouseRightClicked ||
                BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                SelectedTiles.Clear();
            }

            // Release of the left button or A ends the drag. With the pipette, a release on the
            // tile where it started picks that tile's ID into the active tool; otherwise the
            // accumulated preview is committed.
            if (BaseGame.mouseInput.mouseLeftClicked || BaseGame.WasButtonPressed_Old(Buttons.A))
            {
                if (GameStateGameModeEditor.IsUsingPipette())
                {
                    // A pipette drag that ended on another tile was a selection sweep, so nothing
                    // is picked.
                    if (startingmousetileX == currentMouseTileX && startingmousetileY == currentMouseTileY)
                    {
                        if (GameStateGameModeEditor.editMode == EditingMode.EditTiles)
                        {
                            // The grid is indexed [row, column, layer], hence Y before X.
                            int tileToSelect = GameStateGameModeEditor.currentMap.grid[startingmousetileY, startingmousetileX, CurrentLayer].tileID;

                            // Free-hand and fill take the tile itself and ignore empty (-1) cells.
                            // Stamp looks up a stamp containing the tile. Every other type asks
                            // the brush panel for a brush containing it.
                            if (GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Fill || GameStateGameModeEditor.paintDrawingType == PaintDrawingType.FreeHand)
                            {
                                if (tileToSelect != -1)
                                {
                                    GameStateGameModeEditor.editingPanel.tileSelectorPanel.SetSelectedTile(tileToSelect);
                                }
                            }
                            else if (GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Stamp)
                            {
                                // A result of -1 keeps the current stamp.
                                int newStampIdx = BaseGame.allSprites.GetStampFromTile(tileToSelect);
                                if (newStampIdx != -1)
                                    CurrentStampIdx = newStampIdx;
                            }
                            else
                            {
                                GameStateGameModeEditor.editingPanel.brushPanel.SelectBrushFromTileIfFound(tileToSelect);
                            }
                        }
                    }
                }
                else
                {
                    // Commits to CurrentLayer as it is at release time; nav commits then also
                    // reset the map's accessible state.
                    WriteToGrid(CurrentLayer);
                    if (GameStateGameModeEditor.IsEditingNav())
                    {
                        GameStateGameModeEditor.currentMap.ResetAccessible();
                    }
                }

                // Clearing the preview and setting the start tile to -1 returns to the idle state
                // the next drag relies on.
                ClearPreviewGrid();

                startingmousetileX = -1;
                startingmousetileY = -1;
                ignoreLeftMousePress = false;
            }
            // Right click cancels: the preview is discarded and the start tile reset. If the left
            // button is still held, ignoreLeftMousePress blocks painting until it is released, so
            // the cancelled drag does not restart on the next frame.
            if (BaseGame.mouseInput.mouseRightClicked)
            {
                ClearPreviewGrid();

                startingmousetileX = -1;
                startingmousetileY = -1;
                if(BaseGame.mouseInput.mouseLeftPressed)
                {
                    ignoreLeftMousePress = true;
                }
            }
        }

        internal static bool HasSelectedTiles()
        {
            return SelectedTiles.Count > 0;
        }

        /// <summary>
        /// Orders the two corners so the loops always run from low to high, then clamps them to the
        /// map. A drag from tile (5, 2) to (3, 4) selects columns 3 to 5 and rows 2 to 4, nine
        /// points. Corners below zero are raised to 0, and the loops stop at the map width and
        /// height.
        /// </summary>
        private void SelectTilesBasedOnExtent()
        {
            // Rebuilt from scratch each frame, so pulling the drag back also shrinks the
            // selection.
            SelectedTiles.Clear();

            int startX = currentMouseTileX > startingmousetileX ? startingmousetileX : currentMouseTileX;
            int endX = currentMouseTileX > startingmousetileX ? currentMouseTileX : startingmousetileX;
            int startY = currentMouseTileY > startingmousetileY ? startingmousetileY : currentMouseTileY;
            int endY = currentMouseTileY > startingmousetileY ? currentMouseTileY : startingmousetileY;

            for (int y = Math.Max(0,startY); (y <= Math.Max(0,endY)) && y < GameStateGameModeEditor.currentMap.MapHeight; y ++)
            {
                for (int x = Math.Max(0, startX); (x <= Math.Max(0, endX)) && x < GameStateGameModeEditor.currentMap.MapWidth; x++)
                {
                    SelectedTiles.Add(new Point(x, y));
                }
            }
        }

        private void HandleMouseDrawingSelect()
        {
            // Move mode: pressing copies the selected area into previewgrid in place, and dragging
            // redraws it offset by whole tiles. Each frame reads from the map, not from the
            // previous preview.
            if (MoveSelectedAreaMode)
            {
                if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown_Old(Buttons.A))
                {

                    // selectedArea is in pixels, so dividing by actualTileSize gives the tile
                    // column and row ranges; Right and Bottom are exclusive.
                    for (var i = selectedArea.X / GameStateGameModeEditor.currentMap.actualTileSize; i < selectedArea.Right / GameStateGameModeEditor.currentMap.actualTileSize; i++)
                    {
                        for (var j = selectedArea.Y / GameStateGameModeEditor.currentMap.actualTileSize; j < selectedArea.Bottom / GameStateGameModeEditor.currentMap.actualTileSize; j++)
                        {
                            previewgrid[j, i] = GameStateGameModeEditor.currentMap.grid[j, i, CurrentLayer].tileID;
                        }
                    }
                    // The start point is taken on the same press that copied the area, so the
                    // first held frame measures its delta from here.
                    mouseinitialpoint = BaseGame.MouseRelativePosition.Location;
                }
                else if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {

                    // Redraws only when the mouse has moved since the press, so a still mouse
                    // keeps the unshifted copy.
                    if (mouseinitialpoint != BaseGame.MouseRelativePosition.Location)
                    {
                        ClearPreviewGrid();

                        Point delta = BaseGame.MouseRelativePosition.Location - mouseinitialpoint;

                        // The pixel delta is truncated toward zero into tiles: with tile size 32,
                        // a 70-pixel drag to the right moves by 2 tiles and a -20-pixel drag by 0.
                        delta.X /= GameStateGameModeEditor.currentMap.actualTileSize;
                        delta.Y /= GameStateGameModeEditor.currentMap.actualTileSize;

                        for (var i = selectedArea.X / GameStateGameModeEditor.currentMap.actualTileSize; i < selectedArea.Right / GameStateGameModeEditor.currentMap.actualTileSize; i++)
                        {
                            for (var j = selectedArea.Y / GameStateGameModeEditor.currentMap.actualTileSize; j < selectedArea.Bottom / GameStateGameModeEditor.currentMap.actualTileSize; j++)
                            {
                                // Targets outside the map are skipped here, so the delta cannot
                                // send writes off the map.
                                if (j + delta.Y >= 0 && i + delta.X >= 0 &&
                                    j + delta.Y < GameStateGameModeEditor.currentMap.MapHeight && i + delta.X < GameStateGameModeEditor.currentMap.MapWidth)
                                {
                                    previewgrid[j + delta.Y, i + delta.X] = GameStateGameModeEditor.currentMap.grid[j, i, CurrentLayer].tileID;
                                }
                            }
                        }
                    }
                }

            }
            else if (ScaleSelectedAreaMode)
            {
                // Scale mode: pressing copies the area into previewgrid, and dragging right or
                // down stretches it by repeating the centre column and centre row and shifting
                // everything after them.
                if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown_Old(Buttons.A))
                {
                    for (var i = selectedArea.X / GameStateGameModeEditor.currentMap.actualTileSize; i < selectedArea.Right / GameStateGameModeEditor.currentMap.actualTileSize; i++)
                    {
                        for (var j = selectedArea.Y / GameStateGameModeEditor.currentMap.actualTileSize; j < selectedArea.Bottom / GameStateGameModeEditor.currentMap.actualTileSize; j++)
                        {
                            previewgrid[j, i] = GameStateGameModeEditor.currentMap.grid[j, i, CurrentLayer].tileID;
                        }
                    }
                    mouseinitialpoint = BaseGame.MouseRelativePosition.Location;
                }
                else if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    if (mouseinitialpoint != BaseGame.MouseRelativePosition.Location)
                    {
                        ClearPreviewGrid();

                        Point delta = BaseGame.MouseRelativePosition.Location - mouseinitialpoint;

                        delta.X /= GameStateGameModeEditor.currentMap.actualTileSize;
                        delta.Y /= GameStateGameModeEditor.currentMap.actualTileSize;

                        // Only growth is handled: a leftward or upward drag of a tile or more
                        // returns with the preview just cleared.
                        if (delta.X < 0 || delta.Y < 0)
                        {
                            return;
                        }

                        // Moving less than a whole tile in both directions gives a zero delta and
                        // also returns with the preview empty.
                        if (delta == Point.Zero)
                        {
                            return;
                        }

                        // Centres are in tile units. For an area 4 tiles wide starting at column
                        // 10, initialCenterX is 4 / 2 + 10 = 12. A delta of 2 makes finalTileSizeX
                        // 6 and finalCenterX 6 / 2 + 10 = 13, so the centre moves by half the
                        // delta, rounded down.
                        var initialCenterX = selectedArea.Width / GameStateGameModeEditor.currentMap.actualTileSize / 2;
                        initialCenterX += selectedArea.X / GameStateGameModeEditor.currentMap.actualTileSize;

                        var finalTileSizeX = delta.X + selectedArea.Width / GameStateGameModeEditor.currentMap.actualTileSize;

                        var finalCenterX = finalTileSizeX / 2;
                        finalCenterX += selectedArea.X / GameStateGameModeEditor.currentMap.actualTileSize;

                        var initialCenterY = selectedArea.Height / GameStateGameModeEditor.currentMap.actualTileSize / 2;
                        initialCenterY += selectedArea.Y / GameStateGameModeEditor.currentMap.actualTileSize;

                        var finalTileSizeY = delta.Y + selectedArea.Height / GameStateGameModeEditor.currentMap.actualTileSize;

                        var finalCenterY = finalTileSizeY / 2;
                        finalCenterY += selectedArea.Y / GameStateGameModeEditor.currentMap.actualTileSize;

                        var offsetX = 0;

                        for (var i = selectedArea.X / GameStateGameModeEditor.currentMap.actualTileSize; i < selectedArea.Right / GameStateGameModeEditor.currentMap.actualTileSize; i++)
                        {
                            var offsetY = 0;

                            // The centre column is written finalCenterX - initialCenterX + 1
                            // times, at i, i + 1 and so on. In the example above column 12 lands
                            // on 12 and 13, and offsetX becomes 1, so column 13 moves to 14:
                            // columns 10 to 13 become columns 10 to 14.
                            if (i == initialCenterX)
                            {
                                for (var k = 0; k <= finalCenterX - initialCenterX; k++)
                                {
                                    for (var j = selectedArea.Y / GameStateGameModeEditor.currentMap.actualTileSize; j < selectedArea.Bottom / GameStateGameModeEditor.currentMap.actualTileSize; j++)
                                    {
                                        // Inside each copy of the centre column, the centre row is
                                        // repeated the same way, and offsetY pushes the rows below
                                        // it down.
                                        if (j == initialCenterY && initialCenterY != finalCenterY)
                                        {
                                            for (var l = 0; l <= finalCenterY - initialCenterY; l++)
                                            {
                                                // Writes past the right or bottom map edge are
                                                // dropped; the left and top cannot be passed because
                                                // the deltas are non-negative.
                                                if ((j + l) < GameStateGameModeEditor.currentMap.MapHeight &&
                                                    (i + k) < GameStateGameModeEditor.currentMap.MapWidth)
                                                    previewgrid[j + l, i + k] =
                                                        GameStateGameModeEditor.currentMap.grid[j, i, CurrentLayer].tileID;
                                            }
                                            // Later rows of this copy are pushed down by the
                                            // number of extra centre rows.
                                            offsetY = finalCenterY - initialCenterY;
                                        }
                                        else
                                        {
                                            if ((j + offsetY) < GameStateGameModeEditor.currentMap.MapHeight && (i + k) < GameStateGameModeEditor.currentMap.MapWidth)
                                                previewgrid[j + offsetY, (i + k)] = GameStateGameModeEditor.currentMap.grid[j, i, CurrentLayer].tileID;
                                        }
                                    }
                                    // Each copy of the centre column starts again with unshifted
                                    // rows.
                                    offsetY = 0;
                                }
                                // Columns after the centre are shifted right by the number of
                                // extra centre copies.
                                offsetX = finalCenterX - initialCenterX;
                            }
                            else
                            {
                                // Columns other than the centre are written once, shifted by
                                // offsetX, which is 0 left of the centre and the centre shift
                                // after it; their rows get the same centre-row stretching.
                                for (var j = selectedArea.Y / GameStateGameModeEditor.currentMap.actualTileSize; j < selectedArea.Bottom / GameStateGameModeEditor.currentMap.actualTileSize; j++)
                                {
                                    if (j == initialCenterY)
                                    {
                                        for (var l = 0; l <= finalCenterY - initialCenterY; l++)
                                        {
                                            if ((j + l) < GameStateGameModeEditor.currentMap.MapHeight &&
                                                (i + offsetX) < GameStateGameModeEditor.currentMap.MapWidth)
                                                previewgrid[j + l, (i + offsetX)] =
                                                    GameStateGameModeEditor.currentMap.grid[j, i, CurrentLayer].tileID;
                                        }
                                        offsetY = finalCenterY - initialCenterY;
                                    }
                                    else
                                    {
                                        if ((j + offsetY) < GameStateGameModeEditor.currentMap.MapHeight &&
                                            (i + offsetX) < GameStateGameModeEditor.currentMap.MapWidth)
                                            previewgrid[j + offsetY, (i + offsetX)] =
                                                GameStateGameModeEditor.currentMap.grid[j, i, CurrentLayer].tileID;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Plain selection: pressing snaps the rectangle origin to the tile under the
                // mouse, in pixels, and dragging sets width and height in whole tiles from there.
                // With tile size 32, a press at X 100 gives X 96, and dragging to X 200 gives a
                // width of (200 - 96) / 32 * 32 = 96.
                if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown_Old(Buttons.A))
                {
                    selectedArea.X = (BaseGame.MouseRelativePosition.X / GameStateGameModeEditor.currentMap.actualTileSize) * GameStateGameModeEditor.currentMap.actualTileSize;
                    selectedArea.Y = (BaseGame.MouseRelativePosition.Y / GameStateGameModeEditor.currentMap.actualTileSize) * GameStateGameModeEditor.currentMap.actualTileSize;
                }
                else if (BaseGame.mouseInput.mouseLeftPressed || BaseGame.currentGamePadState.IsButtonDown(Buttons.A))
                {
                    selectedArea.Width = ((BaseGame.MouseRelativePosition.X - selectedArea.X) / GameStateGameModeEditor.currentMap.actualTileSize) * GameStateGameModeEditor.currentMap.actualTileSize;
                    selectedArea.Height = ((BaseGame.MouseRelativePosition.Y - selectedArea.Y) / GameStateGameModeEditor.currentMap.actualTileSize) * GameStateGameModeEditor.currentMap.actualTileSize;
                }
            }
        }

        /// <summary>
        /// Fills every cell with the sentinel for the current mode, INVALID_NAV when editing nav
        /// and INVALID_TILE otherwise; with no map loaded it does nothing.
        /// </summary>
        private void ClearPreviewGrid()
        {
            if (GameStateGameModeEditor.currentMap != null)
            {
                for (int j = 0; j < GameStateGameModeEditor.currentMap.MapHeight; j++)
                {
                    for (int i = 0; i < GameStateGameModeEditor.currentMap.MapWidth; i++)
                    {
                        previewgrid[j, i] = GameStateGameModeEditor.IsEditingNav() ? INVALID_NAV : INVALID_TILE;
                    }
                }
            }
        }

        /// <summary>
        /// Nine-slice rectangle, rebuilt each frame from the drag start to the mouse, with corners,
        /// edges and middle taken from the brush or picker through GetTileToPlace.
        /// </summary>
        private void HandleMouseDrawingRectangle()
        {
            if (startingmousetileX >= 0 && startingmousetileY >= 0)
            {
                ClearPreviewGrid();

                // The start cell is written before the loop; the loop rewrites it as part of the
                // rectangle when it is on the map.
                previewgrid[startingmousetileY, startingmousetileX] = GetTileToPlace(TilePosition.TopLeft, startingmousetileX, startingmousetileY);

                int startX = currentMouseTileX > startingmousetileX ? startingmousetileX : currentMouseTileX;
                int endX = currentMouseTileX > startingmousetileX ? currentMouseTileX : startingmousetileX;
                int startY = currentMouseTileY > startingmousetileY ? startingmousetileY : currentMouseTileY;
                int endY = currentMouseTileY > startingmousetileY ? currentMouseTileY : startingmousetileY;

                // The loops are clamped to the map on every side. startX and startY come from
                // tracked mouse tiles and still decide the edge pieces.
                for (int y = Math.Max(0, startY); (y <= endY) && y < GameStateGameModeEditor.currentMap.MapHeight; y++)
                {
                    for (int x = Math.Max(0, startX); (x <= endX) && x < GameStateGameModeEditor.currentMap.MapWidth; x++)
                    {
                        // Each cell first gets the top-row piece (left, top or right by column),
                        // then is overwritten by the middle-row or bottom-row piece when y calls
                        // for it. For a drag from (2, 3) to (5, 6): (2, 3) is TopLeft, (3, 3) Top,
                        // (5, 3) TopRight, (2, 4) MiddleLeft, (4, 5) Middle and (5, 6)
                        // BottomRight.
                        int tileToPlace = GetTileToPlace(TilePosition.TopLeft, x, y);
                        if (x == startX)
                        {
                            tileToPlace = GetTileToPlace(TilePosition.TopLeft, x, y);
                        }
                        else if (x > startX && x < endX)
                        {
                            tileToPlace = GetTileToPlace(TilePosition.Top, x, y);
                        }
                        else
                        {
                            tileToPlace = GetTileToPlace(TilePosition.TopRight, x, y);
                        }

                        // A one-row drag has startY equal to endY, so the bottom-row check below
                        // wins and the whole row gets bottom pieces; a one-column drag gets the
                        // left pieces because x equals startX.
                        if (y > startY && y < endY)
                        {
                            if (x == startX)
                            {
                                tileToPlace = GetTileToPlace(TilePosition.MiddleLeft, x, y);
                            }
                            else if (x > startX && x < endX)
                            {
                                tileToPlace = GetTileToPlace(TilePosition.Middle, x, y);
                            }
                            else
                            {
                                tileToPlace = GetTileToPlace(TilePosition.MiddleRight, x, y);
                            }
                        }

                        if (y == endY)
                        {
                            if (x == startX)
                            {
                                tileToPlace = GetTileToPlace(TilePosition.BottomLeft, x, y);
                            }
                            else if (x > startX && x < endX)
                            {
                                tileToPlace = GetTileToPlace(TilePosition.Bottom, x, y);
                            }
                            else
                            {
                                tileToPlace = GetTileToPlace(TilePosition.BottomRight, x, y);
                            }
                        }

                        previewgrid[y, x] = tileToPlace;
                    }
                }
            }
        }

        /// <summary>
        /// Decides the value a tool writes at (xpos, ypos) for a nine-slice position. It returns
        /// REMOVE_TILE in remove mode, a nav weight when editing nav, the selected brush's piece
        /// for the rectangle and brush tools, and otherwise the picker's tile for that position.
        /// The coordinates matter only for nav, and the position is ignored in remove and nav
        /// modes.
        /// </summary>
        private int GetTileToPlace(TilePosition tilePos, int xpos, int ypos)
        {
            if (GameStateGameModeEditor.editMode == EditingMode.RemoveTiles)
            {
                return REMOVE_TILE;
            }

            if (GameStateGameModeEditor.IsEditingNav())
            {
                return GetNavWeightingToSet(xpos,ypos);
            }
            else
            {
                // A brush is used only by the rectangle and brush tools; other tools fall through
                // to the picker even when a brush is selected.
                if (GameStateGameModeEditor.editingPanel.brushPanel.selectedBrushIdx != -1)
                {
                    if (GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Rectangle || GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Brush)
                    {
                        return BaseGame.allSprites.tileRects[GameStateGameModeEditor.editingPanel.brushPanel.selectedBrushIdx].GetTile(tilePos);
                    }
                }
            }

            //Tilestamp: This is called all the time to work out what tile to place
            //This is the selected tile in the editing panel, eg. if someone selects a tile from the tile picker on the map.
            return GameStateGameModeEditor.editingPanel.tileSelectorPanel.GetTile(tilePos);
        }

        /// <summary>
        /// Weights 0 to -5 are returned unchanged, and in the relative settings a cell already at 0
        /// stays 0. -6 subtracts one but not below -5, -7 adds one but not above -1, and -8 adds
        /// one but not above 0. From a current -3, -6 gives -4, -7 gives -2 and -8 gives -2; from
        /// -1, -7 keeps -1 while -8 gives 0.
        /// </summary>
        private int GetNavWeightingToSet(int xpos, int ypos)
        {
            if (navWeighting > -6)
            {
                return navWeighting;
            }

            // The relative settings read the map's current nav value, indexed [row, column,
            // depth].
            if (TopDownMap.navDepthCollision[ypos, xpos, 0] == 0)
            {
                return 0;
            }

            if (navWeighting == -6)
            {
                return Math.Max(-5, TopDownMap.navDepthCollision[ypos, xpos, 0] - 1);
            }

            if(navWeighting == -7)
            {
                return Math.Min(-1, TopDownMap.navDepthCollision[ypos, xpos, 0]  + 1);
            }

            if (navWeighting == -8)
            {
                return Math.Min(0, TopDownMap.navDepthCollision[ypos, xpos, 0] + 1);
            }

            return navWeighting;
        }

        /// <summary>
        /// The stamp preview follows the mouse: it is cleared each frame, then the stamp's cells
        /// are laid out with their top-left at the mouse tile and cropped at the right and bottom
        /// map edges. The stamp's tileCollection is indexed [x, y]. In nav mode each covered cell
        /// becomes 0, and in remove mode REMOVE_TILE.
        /// </summary>
        private void HandleMouseDrawingStamp()
        {
            ClearPreviewGrid();
            // The mouse tile must not be left of or above the map. The stamp index must be set
            // and inside the stamp list.
            if (currentMouseTileX >= 0 && currentMouseTileY >= 0 && CurrentStampIdx != -1 && BaseGame.allSprites.TileStamps.Count > CurrentStampIdx)
            {
                for (int i = currentMouseTileX; i < currentMouseTileX + BaseGame.allSprites.TileStamps[CurrentStampIdx].Width; i++)
                {
                    if (i < GameStateGameModeEditor.currentMap.MapWidth)
                    {
                        for (int j = currentMouseTileY; j < currentMouseTileY + BaseGame.allSprites.TileStamps[CurrentStampIdx].Height; j++)
                        {
                            if (j < GameStateGameModeEditor.currentMap.MapHeight)
                            {
                                if (GameStateGameModeEditor.IsEditingNav())
                                {
                                    previewgrid[j, i] = 0;
                                }
                                else
                                {
                                    if (GameStateGameModeEditor.editMode == EditingMode.RemoveTiles)
                                    {
                                        previewgrid[j, i] = REMOVE_TILE;
                                    }
                                    else
                                    {
                                        previewgrid[j, i] = BaseGame.allSprites.TileStamps[CurrentStampIdx].tileCollection[(i - currentMouseTileX), (j - currentMouseTileY)];
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Random stamp paints single tiles while dragging. The preview is not cleared between
        /// frames, so a cell that already holds a value of 0 or more keeps it, and each new cell
        /// gets one draw.
        /// </summary>
        private void HandleMouseDrawingRandomStamp()
        {
            if (currentMouseTileX >= 0 && currentMouseTileY >= 0 && currentMouseTileX < GameStateGameModeEditor.currentMap.MapWidth && currentMouseTileY < GameStateGameModeEditor.currentMap.MapHeight && previewgrid[currentMouseTileY, currentMouseTileX] < 0
                && CurrentStampIdx != -1 && BaseGame.allSprites.TileStamps.Count > CurrentStampIdx)
            {
                var tileStampIdx = -1;
                var stampX = BaseGame.randgenerator.Next(BaseGame.allSprites.TileStamps[CurrentStampIdx].Width);
                var stampY = BaseGame.randgenerator.Next(BaseGame.allSprites.TileStamps[CurrentStampIdx].Height);

                // Picks random stamp cells until one holds something other than -1, so empty stamp
                // cells are never painted. The first try uses the coordinates rolled before the
                // loop, and the rolls inside prepare the next try.
                while (tileStampIdx == -1)
                {
                    tileStampIdx = BaseGame.allSprites.TileStamps[CurrentStampIdx].tileCollection[stampX, stampY];
                    stampX = BaseGame.randgenerator.Next(BaseGame.allSprites.TileStamps[CurrentStampIdx].Width);
                    stampY = BaseGame.randgenerator.Next(BaseGame.allSprites.TileStamps[CurrentStampIdx].Height);
                }

                previewgrid[currentMouseTileY, currentMouseTileX] = GameStateGameModeEditor.editMode == EditingMode.RemoveTiles ? REMOVE_TILE : tileStampIdx;
            }
        }

        /// <summary>
        /// Replaces every cell on the layer whose tile ID equals the clicked cell's, anywhere on
        /// the map and not only the connected ones. Dimension 0 of previewgrid is rows and
        /// dimension 1 columns, so i is y and j is x.
        /// </summary>
        private void HandleMouseDrawingFill()
        {
            if (!GameStateGameModeEditor.currentMap.IsTileInBounds(currentMouseTileX, currentMouseTileY))
            {
                return;
            }

            if (GameStateGameModeEditor.IsEditingNav())
            {
                // In nav mode, every cell with the clicked cell's nav value is marked: 0 if that
                // value equals INVALID_TILE (-1), otherwise -1.
                var tileNavType = TopDownMap.navDepthCollision[currentMouseTileY, currentMouseTileX, 0];
                for (var i = 0; i < previewgrid.GetLength(0); i++)
                {
                    for (var j = 0; j < previewgrid.GetLength(1); j++)
                    {
                        if (TopDownMap.navDepthCollision[i, j, 0] == tileNavType)
                        {
                            previewgrid[i, j] = tileNavType == INVALID_TILE ? 0 : -1;
                        }
                    }
                }
            }
            else
            {
                // Matching uses the hovered tile's ID as it is now, which can be -1, so empty
                // cells can be filled too.
                var tileID = GameStateGameModeEditor.currentMap.grid[currentMouseTileY, currentMouseTileX, CurrentLayer].tileID;
                for (var i = 0; i < previewgrid.GetLength(0); i++)
                {
                    for (var j = 0; j < previewgrid.GetLength(1); j++)
                    { 
                        if (GameStateGameModeEditor.currentMap.grid[i, j,CurrentLayer].tileID == tileID)
                        {
                            // GetTileToPlace takes x before y, so j goes first here.
                            previewgrid[i, j] = GetTileToPlace(TilePosition.TopLeft, j, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the brush hang off the top or left edge as long as one of its columns and rows
        /// still reaches the map: with a brush 3 wide, mouse column -2 passes and -3 does not.
        /// </summary>
        private void HandleMouseDrawingBrush()
        {
            if (currentMouseTileX > -currentBrush.GetLength(1) && currentMouseTileY > -currentBrush.GetLength(0))
            {
                this.PlacePreviewTilesAccordingToBrush();
            }
        }

        /// <summary>
        ///     On key click (looking for mouse keydown):
        ///     Copies tiles at location into preview grid.
        ///     Places a tile at current mouse location.
        ///     For each brush element that lies within the bounds of the location of the mouse.
        ///     Place a tile eg. at location.
        /// </summary>
        private void PlacePreviewTilesAccordingToBrush()
        {
            // The preview is not cleared while the button is held, so each frame adds to the
            // stroke, and earlier middle cells shape the edges of later ones.
            bool   mousedown = BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.IsButtonJustDown_Old(Buttons.A) ;
            if (mousedown && !GameStateGameModeEditor.IsEditingNav())
            {
                // At the start of a stroke, existing tiles of the selected brush are copied into
                // the preview, so IsMiddleTile sees them and new edges join the old ones.
                this.PopulatePreviewGridWithExistingBrushStuff();
            }

            // The cell one down and one right of the mouse tile, the centre of a 3 by 3 brush, is
            // set to the middle piece first, so the neighbour check below treats it as middle.
            if ((1 + currentMouseTileY) >= 0 && (1 + currentMouseTileY) < this.previewgrid.GetLength(0) && (1 + currentMouseTileX) >= 0 && (1 + currentMouseTileX) < this.previewgrid.GetLength(1))
            {
                this.previewgrid[1 + currentMouseTileY, 1 + currentMouseTileX] = this.GetTileToPlace(TilePosition.Middle, 1 + currentMouseTileX, 1 + currentMouseTileY);
            }

            // For each brush cell on the map, neighbours in the preview decide the piece; the
            // brush's own position applies only when no neighbour is a middle tile.
            for (int i = 0; i < this.currentBrush.GetLength(0); i++)
            {
                if ((i + currentMouseTileY) < this.previewgrid.GetLength(0) && (i + currentMouseTileY) >= 0)
                {
                    for (int j = 0; j < this.currentBrush.GetLength(1); j++)
                    {
                        if ((j + currentMouseTileX) < this.previewgrid.GetLength(1) && (j + currentMouseTileX) >= 0)
                        {
                            TilePosition pos = this.WorkOutTilePositionForBrush(j + currentMouseTileX, i + currentMouseTileY);

                            if (pos == TilePosition.None)
                            {
                                pos = this.currentBrush[i, j];
                            }

                            this.previewgrid[i + currentMouseTileY, j + currentMouseTileX] = this.GetTileToPlace(pos, j + currentMouseTileX, i + currentMouseTileY);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the current layer's non-empty tiles that belong to the selected brush's tile set
        /// into the preview, leaving other cells as they were.
        /// </summary>
        private void PopulatePreviewGridWithExistingBrushStuff()
        {
            for (int i = 0; i < GameStateGameModeEditor.currentMap.MapHeight; i++)
            {
                for (int j = 0; j < GameStateGameModeEditor.currentMap.MapWidth; j++)
                {
                    if (GameStateGameModeEditor.currentMap.grid[i, j, CurrentLayer].tileID != -1 && BaseGame.allSprites.tileRects[GameStateGameModeEditor.editingPanel.brushPanel.selectedBrushIdx].IsTileIn(GameStateGameModeEditor.currentMap.grid[i, j, CurrentLayer].tileID))
                    {
                        this.previewgrid[i, j] = GameStateGameModeEditor.currentMap.grid[i, j, CurrentLayer].tileID;
                    }
                }
            }
        }

        /// <summary>
        /// Works out the tile position based on what the brush was drawn over.
        /// </summary>
        private TilePosition WorkOutTilePositionForBrush(int x, int y)
        {
            if (this.IsMiddleTile(x, y))
            {
                return TilePosition.Middle;
            }

            // Collects which of the eight neighbours currently hold a middle tile.
            List<TilePosition> tmpPossiblePositions = new List<TilePosition>();
            if (this.IsMiddleTile(x - 1, y - 1))
            {
                tmpPossiblePositions.Add(TilePosition.TopLeft);
            }

            if (this.IsMiddleTile(x, y - 1))
            {
                tmpPossiblePositions.Add(TilePosition.Top);
            }

            if (this.IsMiddleTile(x + 1, y - 1))
            {
                tmpPossiblePositions.Add(TilePosition.TopRight);
            }

            if (this.IsMiddleTile(x - 1, y))
            {
                tmpPossiblePositions.Add(TilePosition.MiddleLeft);
            }

            if (this.IsMiddleTile(x + 1, y))
            {
                tmpPossiblePositions.Add(TilePosition.MiddleRight);
            }

            if (this.IsMiddleTile(x - 1, y + 1))
            {
                tmpPossiblePositions.Add(TilePosition.BottomLeft);
            }

            if (this.IsMiddleTile(x, y + 1))
            {
                tmpPossiblePositions.Add(TilePosition.Bottom);
            }

            if (this.IsMiddleTile(x + 1, y + 1))
            {
                tmpPossiblePositions.Add(TilePosition.BottomRight);
            }

            // With no middle neighbour it returns None, so the caller falls back to the brush
            // cell's own position.
            if (tmpPossiblePositions.Count == 0)
            {
                return TilePosition.None;
            }

            // With one middle neighbour, this cell is the edge facing it, so the opposite position
            // is returned: a middle at the top-left makes this cell BottomRight, and a middle
            // above makes it Bottom.
            if (tmpPossiblePositions.Count == 1)
            {
                switch (tmpPossiblePositions[0])
                {
                    case TilePosition.TopLeft:
                        {
                            return TilePosition.BottomRight;
                        }

                    case TilePosition.Top:
                        {
                            return TilePosition.Bottom;
                        }

                    case TilePosition.TopRight:
                        {
                            return TilePosition.BottomLeft;
                        }

                    case TilePosition.MiddleLeft:
                        {
                            return TilePosition.MiddleRight;
                        }

                    case TilePosition.Middle:
                        {
                            return TilePosition.Middle;
                        }

                    case TilePosition.MiddleRight:
                        {
                            return TilePosition.MiddleLeft;
                        }

                    case TilePosition.BottomLeft:
                        {
                            return TilePosition.TopRight;
                        }

                    case TilePosition.Bottom:
                        {
                            return TilePosition.Top;
                        }

                    case TilePosition.BottomRight:
                        {
                            return TilePosition.TopLeft;
                        }
                }
            }

            // With several neighbours only the four orthogonal ones count. A single orthogonal
            // neighbour again gives the opposite edge; two perpendicular ones give an inner
            // corner, so middles below and to the left give CornerTopRight.
            List<TilePosition> tmpPossiblePositions2 = new List<TilePosition>();
            for (int i = 0; i < tmpPossiblePositions.Count; i++)
            {
                if (tmpPossiblePositions[i] == TilePosition.Bottom)
                {
                    tmpPossiblePositions2.Add(TilePosition.Bottom);
                }

                if (tmpPossiblePositions[i] == TilePosition.MiddleLeft)
                {
                    tmpPossiblePositions2.Add(TilePosition.MiddleLeft);
                }

                if (tmpPossiblePositions[i] == TilePosition.MiddleRight)
                {
                    tmpPossiblePositions2.Add(TilePosition.MiddleRight);
                }

                if (tmpPossiblePositions[i] == TilePosition.Top)
                {
                    tmpPossiblePositions2.Add(TilePosition.Top);
                }
            }

            if (tmpPossiblePositions2.Count == 1)
            {
                switch (tmpPossiblePositions2[0])
                {
                    case TilePosition.Top:
                        {
                            return TilePosition.Bottom;
                        }

                    case TilePosition.MiddleLeft:
                        {
                            return TilePosition.MiddleRight;
                        }

                    case TilePosition.MiddleRight:
                        {
                            return TilePosition.MiddleLeft;
                        }

                    case TilePosition.Bottom:
                        {
                            return TilePosition.Top;
                        }
                }
            }

            if (tmpPossiblePositions2.Count == 2)
            {
                if (tmpPossiblePositions2.Contains(TilePosition.Bottom) && tmpPossiblePositions2.Contains(TilePosition.MiddleLeft))
                {
                    return TilePosition.CornerTopRight;
                }

                if (tmpPossiblePositions2.Contains(TilePosition.Bottom) && tmpPossiblePositions2.Contains(TilePosition.MiddleRight))
                {
                    return TilePosition.CornerTopLeft;
                }

                if (tmpPossiblePositions2.Contains(TilePosition.Top) && tmpPossiblePositions2.Contains(TilePosition.MiddleLeft))
                {
                    return TilePosition.CornerBottomRight;
                }

                if (tmpPossiblePositions2.Contains(TilePosition.Top) && tmpPossiblePositions2.Contains(TilePosition.MiddleRight))
                {
                    return TilePosition.CornerBottomLeft;
                }
            }

            // Anything else becomes Middle: several diagonal middles with no orthogonal one, an
            // opposite pair such as Top with Bottom, or three or four sides.
            return TilePosition.Middle;
        }

        /// <summary>
        /// Off-map cells are never middle. A cell counts as middle when its preview value equals
        /// the Middle piece GetTileToPlace gives there, so the answer depends on the brush selected
        /// at the time.
        /// </summary>
        private bool IsMiddleTile(int x, int y)
        {
            if (x < 0 || x >= GameStateGameModeEditor.currentMap.MapWidth || y < 0 || y >= GameStateGameModeEditor.currentMap.MapHeight)
            {
                return false;
            }

            return this.previewgrid[y, x] == this.GetTileToPlace(TilePosition.Middle, x, y);
        }

        /// <summary>
        /// Paints only when the mouse tile is on the map; the preview is kept while the button is
        /// held, so the stroke builds up until release commits it.
        /// </summary>
        private void HandleMouseDrawingFreeHand()
        {
            if (currentMouseTileX >= 0 && currentMouseTileY >= 0
                && currentMouseTileX < GameStateGameModeEditor.currentMap.MapWidth && currentMouseTileY < GameStateGameModeEditor.currentMap.MapHeight)
            {
                if (GameStateGameModeEditor.IsEditingNav())
                {
                    // Nav free-hand writes the weight, which for the relative settings depends on
                    // the value already under the cursor.
                    previewgrid[currentMouseTileY, currentMouseTileX] = GetNavWeightingToSet(currentMouseTileX, currentMouseTileY);
                }
                else
                {
                    // A multi-tile picker selection is laid out with its top-left at the mouse
                    // tile, indexed [x, y] and cropped at the right and bottom edges.
                    if (tileSelectPanel.SelectedTilestamp != null && tileSelectPanel.SelectedTilestamp.MultipleTilesSelected)
                    {
                        int[,] tilesToPlace = tileSelectPanel.SelectedTilestamp.GetTilesToPlaceInRelativeLocations();

                        for (int i = currentMouseTileX; i < currentMouseTileX + tilesToPlace.GetLength(0); i++)
                        {
                            if (i < GameStateGameModeEditor.currentMap.MapWidth)
                            {
                                for (int j = currentMouseTileY; j < currentMouseTileY + tilesToPlace.GetLength(1); j++)
                                {
                                    if (j < GameStateGameModeEditor.currentMap.MapHeight)
                                    {
                                        if (GameStateGameModeEditor.editMode == EditingMode.RemoveTiles)
                                        {
                                            previewgrid[j, i] = REMOVE_TILE;
                                        }
                                        else
                                        {
                                            previewgrid[j, i] = tilesToPlace[(i - currentMouseTileX), (j - currentMouseTileY)];
                                        }
                                    }

                                }
                            }
                        }
                    }
                    else
                    {
                        previewgrid[currentMouseTileY, currentMouseTileX] = GetTileToPlace(TilePosition.TopLeft, currentMouseTileX, currentMouseTileY);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds nav from collision after an undo snapshot. EnableNavCollision is forced on for
        /// the rebuild and restored to its earlier value at the end, after prefabs are loaded into
        /// objects and then cleared.
        /// </summary>
        public void PopulateNavBasedOnMapCollision()
        {
            GameStateGameModeEditor.CreateUndoNavState(0);
            var prevSetting = TopDownMap.EnableNavCollision;
            TopDownMap.EnableNavCollision = true;
            GameStateGameModeEditor.currentMap.NavBasedOnCollision();

            //Required for populating nav based on collision because gameobjects exist until then.
            GameStateGameModeEditor.currentMap.LoadPrefabsIntoObjects(new HashSet<int>(), GameStateGameModeEditor.EditorPrefabManager);
            GameStateGameModeEditor.currentMap.ClearGameObjects();
            TopDownMap.EnableNavCollision = prevSetting;
        }

        /// <summary>
        /// Commits previewgrid to the map. One undo snapshot is taken first: the tile layer in tile
        /// and remove modes, nav otherwise. In nav mode every cell other than INVALID_NAV is
        /// copied, including 0 and negative weights. Otherwise values of 0 or more are written in
        /// EditTiles mode, and REMOVE_TILE empties cells in RemoveTiles mode; each changed cell
        /// updates its collision.
        /// </summary>
        private void WriteToGrid(int layer)
        {
            if (GameStateGameModeEditor.editMode == EditingMode.EditTiles || GameStateGameModeEditor.editMode == EditingMode.RemoveTiles)
            {
                GameStateGameModeEditor.CreateUndoState(layer);
            }
            else
            {
                GameStateGameModeEditor.CreateUndoNavState(0);
            }
            for (int i = 0; i < GameStateGameModeEditor.currentMap.MapHeight; i++)
            {
                for (int j = 0; j < GameStateGameModeEditor.currentMap.MapWidth; j++)
                {
                    // A nav cell holding INVALID_NAV falls through, and -999 passes neither tile
                    // test below, so it is left alone.
                    if ((GameStateGameModeEditor.IsEditingNav() && previewgrid[i, j] != INVALID_NAV))
                    {
                        TopDownMap.navDepthCollision[i, j, 0] = previewgrid[i, j];
                    }
                    else if (previewgrid[i, j] > INVALID_TILE)
                    {
                        if (GameStateGameModeEditor.editMode == EditingMode.EditTiles)
                        {
                            // Unchanged cells are skipped, so collision is updated only where the
                            // tile really changed.
                            if (GameStateGameModeEditor.currentMap.grid[i, j, layer].tileID != previewgrid[i, j])
                            {
                                GameStateGameModeEditor.currentMap.grid[i, j, layer].tileID = previewgrid[i, j];
                                ReactToTileChange(new Point(j,i));
                            }
                        }
                    }
                    else if (previewgrid[i, j] == REMOVE_TILE && GameStateGameModeEditor.editMode == EditingMode.RemoveTiles)
                    {
                        if (GameStateGameModeEditor.currentMap.grid[i, j, layer].tileID != INVALID_TILE)
                        {
                            GameStateGameModeEditor.currentMap.grid[i, j, layer].tileID = INVALID_TILE;
                            ReactToTileChange(new Point(j, i));
                        }
                    }
                }
            }

            // The layer and tile info panels are refreshed once, after all writes.
            GameStateGameModeEditor.editingPanel.layerPanel.RefreshLayerInfo();
            GameStateGameModeEditor.editingPanel.tileInfoPanel.UpdateLayerInfo();
        }

        /// <summary>
        /// True when the mouse tile is a valid grid index.
        /// </summary>
        private bool IsWithinMapLimits()
        {
            return (currentMouseTileX > -1 && currentMouseTileX < GameStateGameModeEditor.currentMap.MapWidth && currentMouseTileY > -1 && currentMouseTileY < GameStateGameModeEditor.currentMap.MapHeight);
        }

        /// <summary>
        /// Resets each selected tile on the current layer to its default and counts only the ones
        /// that were not default already. The undo snapshot is taken only when MakeAnUndo is true,
        /// and the selection itself is kept.
        /// </summary>
        public void DeleteSelectedTilesInLayer(bool MakeAnUndo)
        {
            if (SelectedTiles.Count > 0)
            {
                int totalCount = 0;
                if (MakeAnUndo)
                {
                    GameStateGameModeEditor.CreateUndoState(CurrentLayer);
                }

                foreach (var tile in SelectedTiles) 
                {
                    if (!GameStateGameModeEditor.currentMap.grid[tile.Y, tile.X, this.CurrentLayer].IsDefault())
                    {
                        GameStateGameModeEditor.currentMap.grid[tile.Y, tile.X, this.CurrentLayer].SetDefault();
                        ReactToTileChange(tile);
                        totalCount++;
                    }
                }

                BaseGame.AddBanner("Deleted " + totalCount + " tiles");
            }
        }


        /// <summary>
        /// Cut copies each non-default selected tile into the clipboard, then resets it, under one
        /// undo snapshot. The clipboard is the extent plus one each way, because the extent's width
        /// and height are max minus min: tiles in columns 3 to 5 give width 2 and 3 clipboard
        /// columns. Entries go to [x - extent.X, y - extent.Y].
        /// </summary>
        private void CutSelectedTilesInLayer()
        {
            if (SelectedTiles.Count > 0)
            {
                int totalCount = 0;
                Rectangle extent = GetSelectedTileExtent();
                copiedTiles = new GridPosition[extent.Width + 1, extent.Height + 1];

                GameStateGameModeEditor.CreateUndoState(CurrentLayer);

                foreach (var tile in SelectedTiles)
                {
                    if (!GameStateGameModeEditor.currentMap.grid[tile.Y, tile.X, CurrentLayer].IsDefault())
                    {
                        this.copiedTiles[tile.X - extent.X, tile.Y - extent.Y] = new GridPosition(GameStateGameModeEditor.currentMap.grid[tile.Y, tile.X, CurrentLayer]);

                        GameStateGameModeEditor.currentMap.grid[tile.Y, tile.X, this.CurrentLayer].SetDefault();
                        ReactToTileChange(tile);
                        totalCount++;
                    }
                }

                GameStateGameModeEditor.editingPanel.layerPanel.RefreshLayerInfo();
                GameStateGameModeEditor.editingPanel.tileInfoPanel.UpdateLayerInfo();

                BaseGame.AddBanner("Cut " + totalCount + " tiles");
            }
        }

        /// <summary>
        /// Same clipboard fill as cut, without an undo snapshot or any change to the map.
        /// </summary>
        private void CopySelectedTilesInLayer()
        {
            if (SelectedTiles.Count > 0)
            {
                int totalCount = 0;
                Rectangle extent = GetSelectedTileExtent();
                // Replacing the array discards any earlier cut or copy.
                copiedTiles = new GridPosition[extent.Width + 1, extent.Height + 1];
                foreach (var tile in SelectedTiles)
                {
                    if (!GameStateGameModeEditor.currentMap.grid[tile.Y, tile.X, this.CurrentLayer].IsDefault())
                    {
                        this.copiedTiles[tile.X - extent.X, tile.Y - extent.Y] = new GridPosition(GameStateGameModeEditor.currentMap.grid[tile.Y, tile.X, CurrentLayer]);
                        totalCount++;
                    }
                }

                BaseGame.AddBanner("Copied " + totalCount + " tiles");
            }
        }

        /// <summary>
        /// Pastes the clipboard with its top-left at the mouse tile under one undo snapshot. Only
        /// tileID is copied into the existing grid cell; null entries and cells off the map are
        /// skipped.
        /// </summary>
        private void PasteSelectedTilesInLayer()
        {
            if (this.copiedTiles != null)
            {
                // The snapshot is taken even if every entry turns out null or off the map.
                GameStateGameModeEditor.CreateUndoState(CurrentLayer);
                for (int i = 0; i < this.copiedTiles.GetLength(0); i++)
                {
                    for (int j = 0; j < this.copiedTiles.GetLength(1); j++)
                    {
                        if (this.copiedTiles[i, j] != null && GameStateGameModeEditor.currentMap.IsTileInBounds(i + currentMouseTileX, j + currentMouseTileY))
                        {
                            GameStateGameModeEditor.currentMap.grid[j + currentMouseTileY, i + currentMouseTileX, CurrentLayer].tileID = this.copiedTiles[i, j].tileID;
                            ReactToTileChange(new Point(i + currentMouseTileX, j + currentMouseTileY));
                        }
                    }
                }

                GameStateGameModeEditor.editingPanel.layerPanel.RefreshLayerInfo();
                GameStateGameModeEditor.editingPanel.tileInfoPanel.UpdateLayerInfo();
            }
        }

        /// <summary>
        /// Turns the clipboard into a new stamp of the same size and appends it to the end of
        /// TileStamps. Null clipboard cells are left as the new stamp holds them.
        /// </summary>
        private void CreateTileStampFromCopiedTiles()
        {
            if (copiedTiles == null)
            {
                BaseGame.AddBanner("Copy tiles before creating stamp", Color.Red);
            }
            else
            {
                TileStamp newStamp = new TileStamp(this.copiedTiles.GetLength(0), this.copiedTiles.GetLength(1));
                for (int i = 0; i < this.copiedTiles.GetLength(0); i++)
                {
                    for (int j = 0; j < this.copiedTiles.GetLength(1); j++)
                    {
                        if (this.copiedTiles[i, j] != null)
                        {
                            newStamp.tileCollection[i,j] = this.copiedTiles[i, j].tileID;
                        }
                    }
                }
                BaseGame.allSprites.TileStamps.Add(newStamp);
                BaseGame.AddBanner("Added Tile Stamp");
            }
        }

        /// <summary>
        /// Linear search by coordinates; a tile that is not selected is ignored.
        /// </summary>
        private void RemoveSelectedTile(int x, int y)
        {
            var res = SelectedTiles.FindIndex(element => element.X == x && element.Y == y);

            if (res != -1)
            {
                SelectedTiles.RemoveAt(res);
            }   
        }

        /// <summary>
        /// Adds only if absent, so dragging over the same tile for many frames keeps one entry.
        /// </summary>
        private void AddUniqueSelectedTile(int x, int y)
        {
            var doesExist = SelectedTiles.Exists(element => element.X == x && element.Y == y);

            if (!doesExist)
            {
                SelectedTiles.Add(new Point(x, y));
            }
        }

        /// <summary>
        /// Draws one preview cell, only on the selected layer and only when it is not INVALID_TILE.
        /// In EditTiles mode tiles show as half-transparent sprites. In nav mode weight 0 shows red
        /// and every other value except INVALID_NAV green. REMOVE_TILE shows orange.
        /// </summary>
        public void DrawPreviewGrid(BaseGame game, int layer, int y, int x)
        {
            if (previewgrid[y, x] != INVALID_TILE && layer == GameStateGameModeEditor.editingPanel.layerPanel.SelectedLayer)
            {
                if (GameStateGameModeEditor.editMode == EditingMode.EditTiles)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(previewgrid[y, x]), new Rectangle(x * GameStateGameModeEditor.currentMap.actualTileSize, y * GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize), Color.White * 0.5f);
                }
                else
                {
                    if (GameStateGameModeEditor.IsEditingNav())
                    {
                        Rectangle rectToDraw = new Rectangle(x * GameStateGameModeEditor.currentMap.actualTileSize, y * GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize);
                        if (previewgrid[y, x] == 0)
                        {
                            game.DrawColoredRectangle(rectToDraw, Color.Red * 0.6f);
                        }
                        else if (previewgrid[y, x] != INVALID_NAV)
                        {
                            game.DrawColoredRectangle(rectToDraw, Color.Green * 0.8f);
                        }
                    }
                    else if (previewgrid[y, x] == REMOVE_TILE)
                    {
                        game.DrawColoredRectangle(new Rectangle(x * GameStateGameModeEditor.currentMap.actualTileSize, y * GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize), Color.Orange * 0.3f);
                    }
                }
            }
        }

        /// <summary>
        /// Maps collision IDs 1 to 4 to fixed sprite indices, and any other ID to one default
        /// index.
        /// </summary>
        public static int GetCollisionSpriteIndex(int collisionID)
        {
            if (collisionID == 1)
            {
                return 21119;
            }
            else if (collisionID == 2)
            {
                return 21118;
            }
            else if (collisionID == 3)
            {
                return 21117;
            }
            else if (collisionID == 4)
            {
                return 21120;
            }
            return 21121;
        }
        /// <summary>
        /// Needs a current map: sizes the preview as [MapHeight, MapWidth] and clears it. Without
        /// the clear every cell would read 0, a real tile ID, and the next commit in EditTiles mode
        /// would write it across the layer.
        /// </summary>
        internal void SetupPreviewGrid()
        {
            this.previewgrid = new int[GameStateGameModeEditor.currentMap.MapHeight, GameStateGameModeEditor.currentMap.MapWidth];
            ClearPreviewGrid();
        }

        /// <summary>
        /// Keyboard shortcuts: Ctrl with X, C, V and T cuts, copies, pastes and makes a stamp. In
        /// nav mode NumPad0 to NumPad8 set navWeighting to 0 to -8, and the keys are checked in
        /// order so only the first one pressed in a frame counts.
        /// </summary>
        internal void EditingUpdate()
        {
            if (BaseGame.IsCtrlDown() && BaseGame.WasKeyPressed_Old(Keys.X))
            {
                CutSelectedTilesInLayer();
            }

            if (BaseGame.IsCtrlDown() && BaseGame.WasKeyPressed_Old(Keys.C))
            {
                CopySelectedTilesInLayer();
            }

            if (BaseGame.IsCtrlDown() && BaseGame.WasKeyPressed_Old(Keys.V))
            {
                PasteSelectedTilesInLayer();
            }

            if (BaseGame.IsCtrlDown() && BaseGame.WasKeyPressed_Old(Keys.T))
            {
                CreateTileStampFromCopiedTiles();
            }

            if (GameStateGameModeEditor.IsEditingNav())
            {
                if (BaseGame.WasKeyPressed_Old(Keys.NumPad0))
                {
                    this.navWeighting = 0;
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.NumPad1))
                {
                    this.navWeighting = -1;
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.NumPad2))
                {
                    this.navWeighting = -2;
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.NumPad3))
                {
                    this.navWeighting = -3;
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.NumPad4))
                {
                    this.navWeighting = -4;
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.NumPad5))
                {
                    this.navWeighting = -5;
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.NumPad6))
                {
                    this.navWeighting = -6;
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.NumPad7))
                {
                    this.navWeighting = -7;
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.NumPad8))
                {
                    this.navWeighting = -8;
                }
            }
        }

        internal void TileSelectUpdate()
        {
            tileSelectPanel.Update();
        }

        /// <summary>
        /// Per-frame handling of the picker and the tile-edit keys. While the picker is open only
        /// the panel matching the paint type updates. Leaving EditTiles mode closes the picker. In
        /// EditTiles the Y button or a middle click toggles it when the editing panel is not using
        /// the mouse, and closing hands the picked stamp, tile or brush to the active tool.
        /// </summary>
        internal void EditTileUpdate()
        {
            if (ChoosePlaceableMode)
            {
                if (IsStampMode())
                {
                    this.stampPanel.Update();
                }
                else if (IsTileMode())
                {
                    this.TileSelectUpdate();
                }
                else if (this.IsBrushMode())
                {
                    this.brushPanel.Update();
                }
            }

            if (GameStateGameModeEditor.editMode != EditingMode.EditTiles)
            {
                if (ChoosePlaceableMode)
                {
                    EditorTileState.ChoosePlaceableMode = false;
                    tileSelectPanel.LeavingPanel();
                }
            }
            else
            {
                if ((BaseGame.WasButtonPressed_Old(Buttons.Y) || BaseGame.mouseInput.mouseMiddleClicked))
                {
                    if (!GameStateGameModeEditor.editingPanel.MouseInUse)
                    {
                        EditorTileState.ChoosePlaceableMode = !EditorTileState.ChoosePlaceableMode;

                        if (EditorTileState.ChoosePlaceableMode == false)
                        {
                            if (IsStampMode())
                            {
                                this.CurrentStampIdx = this.stampPanel.SelectedStamp;
                            }
                            else if (IsTileMode())
                            {
                                GameStateGameModeEditor.editingPanel.tileSelectorPanel.SetSelectedTile(tileSelectPanel.GetSelectedTile());
                            }
                            else if (this.IsBrushMode())
                            {
                                GameStateGameModeEditor.editingPanel.brushPanel.SelectBrushIdx(this.brushPanel.SelectedBrush);
                            }
                            tileSelectPanel.LeavingPanel();
                        }
                        else
                        {
                            // Opening always prepares the tile picker panel, whatever the paint
                            // type.
                            tileSelectPanel.InitForUse();
                        }
                    }
                }

                // Delete or Backspace empties the tile under the mouse on the current layer with
                // an undo snapshot, but only when the tile is on the map and not already empty.
                if ((BaseGame.WasKeyPressed_Old(Keys.Delete) || BaseGame.WasKeyPressed_Old(Keys.Back)))
                {
                    if ((currentMouseTileX >= 0 && currentMouseTileY >= 0) && (currentMouseTileX < GameStateGameModeEditor.currentMap.MapWidth
                            && currentMouseTileY < GameStateGameModeEditor.currentMap.MapHeight)
                            && GameStateGameModeEditor.currentMap.grid[currentMouseTileY, currentMouseTileX, this.CurrentLayer].tileID != -1)
                    {
                        GameStateGameModeEditor.CreateUndoState(CurrentLayer);
                        GameStateGameModeEditor.currentMap.grid[currentMouseTileY, currentMouseTileX, CurrentLayer].tileID = -1;
                        GameStateGameModeEditor.editingPanel.tileInfoPanel.UpdateLayerInfo();
                        ReactToTileChange(new Point(currentMouseTileX, currentMouseTileY));
                    }
                }

                // Escape drops a multi-tile picker selection, so free-hand goes back to placing
                // single tiles.
                if (BaseGame.WasKeyPressed_Old(Keys.Escape))
                {
                    if (tileSelectPanel.SelectedTilestamp != null && tileSelectPanel.SelectedTilestamp.MultipleTilesSelected)
                    {
                        tileSelectPanel.SelectedTilestamp.ClearSelected();
                    }
                }
            }
          
            // With the select tool, Escape and Delete act on the selection rectangle.
            if (GameStateGameModeEditor.IsInTileEditingMode() && GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Select)
            {
                this.HandleEscapeDeleteUpdate();
            }
        }

        /// <summary>
        /// The mouse may act on the map when the picker is closed, or in the tile picker when that
        /// panel allows mouse use.
        /// </summary>
        public static bool SuitableModeForMouse()
        {
            return !ChoosePlaceableMode || (IsTileMode() && tileSelectPanel.CanMouseBeUsed);
        }

        /// <summary>
        /// Rectangle counts as a brush tool, so its picker is the brush panel and it draws brush
        /// pieces.
        /// </summary>
        private bool IsBrushMode()
        {
            return GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Rectangle || GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Brush;
        }

        private static bool IsTileMode()
        {
            return GameStateGameModeEditor.paintDrawingType == PaintDrawingType.FreeHand || GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Fill;
        }

        private bool IsStampMode()
        {
            return GameStateGameModeEditor.paintDrawingType == PaintDrawingType.RandomStamp || GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Stamp;
        }
        /// <summary>
        /// Draws the open picker for the paint type. For other types, such as Select, the Left or
        /// Right key or D-pad switches the selection rectangle into move or scale mode and closes
        /// the picker. In nav mode a label above the mouse shows the weight as a positive number
        /// for 0 to -5, or a word for the relative settings.
        /// </summary>
        internal void DrawOverlay(BaseGame game)
        {
            if (ChoosePlaceableMode)
            {
                if (this.IsStampMode())
                {
                    this.stampPanel.DrawOverlay(game);
                }
                else if (IsTileMode())
                {
                    tileSelectPanel.DrawOverlay(game);
                }
                else if (this.IsBrushMode())
                {
                    this.brushPanel.DrawOverlay(game);
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.Left) || BaseGame.WasButtonPressed_Old(Buttons.DPadLeft))
                {
                    this.SetMoveSelectedAreaMode();
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.Right) || BaseGame.WasButtonPressed_Old(Buttons.DPadRight))
                {
                    this.ScaleSelectedAreaMode = true;
                    this.MoveSelectedAreaMode = false;
                    EditorTileState.ChoosePlaceableMode = false;
                    BaseGame.AddBanner("Scale Selected Area Mode");
                }
            }
            else if (GameStateGameModeEditor.IsEditingNav())
            {
                if (this.navWeighting > -6)
                {
                    // Negated, so a weight of -3 shows as "3".
                    game.DrawStyledString((-navWeighting).ToString(), BaseGame.mouseInput.MousePosition.Location.ToVector2() + new Vector2(0, -50), TextStyleEnum.Bold16White, TextAlignment.MiddleCenter);
                }
                else if (navWeighting == -6)
                {
                    game.DrawStyledString("Higher", BaseGame.mouseInput.MousePosition.Location.ToVector2() + new Vector2(0, -50), TextStyleEnum.Bold16White, TextAlignment.MiddleCenter);
                }
                else if (navWeighting == -7)
                {
                    game.DrawStyledString("Lower", BaseGame.mouseInput.MousePosition.Location.ToVector2() + new Vector2(0, -50), TextStyleEnum.Bold16White, TextAlignment.MiddleCenter);
                }
                else if (navWeighting == -8)
                {
                    game.DrawStyledString("Lowest", BaseGame.mouseInput.MousePosition.Location.ToVector2() + new Vector2(0, -50), TextStyleEnum.Bold16White, TextAlignment.MiddleCenter);
                }
            }
        }

        /// <summary>
        /// Move and scale are exclusive: choosing one clears the other and closes the picker.
        /// </summary>
        private void SetMoveSelectedAreaMode()
        {
            this.MoveSelectedAreaMode = true;
            this.ScaleSelectedAreaMode = false;
            EditorTileState.ChoosePlaceableMode = false;
            BaseGame.AddBanner("Move Selected Area Mode");
        }

        /// <summary>
        /// Returns -1 off the map, the same value an empty cell holds.
        /// </summary>
        private int GetTileAtMousePos()
        {
            if (currentMouseTileX < 0 || currentMouseTileY < 0 || currentMouseTileX > GameStateGameModeEditor.currentMap.MapWidth - 1 || currentMouseTileY > GameStateGameModeEditor.currentMap.MapHeight - 1)
            {
                return -1;
            }

            return GameStateGameModeEditor.currentMap.grid[currentMouseTileY, currentMouseTileX, CurrentLayer].tileID;
        }

        /// <summary>
        /// Escape zeroes the selection rectangle and both modes and resets the cursor. Delete
        /// empties every tile in the rectangle under one undo snapshot, setting tileID to -1 and
        /// updating collision tile by tile; a zero-sized rectangle runs no iterations.
        /// </summary>
        internal void HandleEscapeDeleteUpdate()
        {
                if (BaseGame.WasKeyPressed_Old(Keys.Escape))
                {
                    this.MoveSelectedAreaMode = false;
                    this.ScaleSelectedAreaMode = false;
                    this.selectedArea.X = 0;
                    this.selectedArea.Y = 0;
                    this.selectedArea.Width = 0;
                    this.selectedArea.Height = 0;
                    BaseGame.mouseInput.ResetMouseCursorState();
                }

                if (BaseGame.WasKeyPressed_Old(Keys.Delete))
                {
                    GameStateGameModeEditor.CreateUndoState(CurrentLayer);
                    for (var i = this.selectedArea.X / GameStateGameModeEditor.currentMap.actualTileSize;
                        i < this.selectedArea.Right / GameStateGameModeEditor.currentMap.actualTileSize; i++)
                    {
                        for (var j = this.selectedArea.Y / GameStateGameModeEditor.currentMap.actualTileSize;
                            j < this.selectedArea.Bottom / GameStateGameModeEditor.currentMap.actualTileSize; j++)
                        {
                            GameStateGameModeEditor.currentMap.grid[j, i, CurrentLayer].tileID = -1;
                            ReactToTileChange(new Point(i, j));
                        }
                    }
                }
        }

        /// <summary>
        /// Collects the tile IDs inside the selection rectangle column by column: for a 2 by 2 area
        /// at tile (0, 0) the order is (0, 0), (0, 1), (1, 0), (1, 1). Empty cells contribute -1.
        /// </summary>
        public List<int> GetSelectedAreaTiles()
        {
            var iDs = new List<int>();
            for (var i = this.selectedArea.X / GameStateGameModeEditor.currentMap.actualTileSize;
               i < this.selectedArea.Right / GameStateGameModeEditor.currentMap.actualTileSize; i++)
            {
                for (var j = this.selectedArea.Y / GameStateGameModeEditor.currentMap.actualTileSize;
                    j < this.selectedArea.Bottom / GameStateGameModeEditor.currentMap.actualTileSize; j++)
                {
                    iDs.Add(GameStateGameModeEditor.currentMap.grid[j, i, CurrentLayer].tileID);
                }
            }

            return iDs;
        }

        /// <summary>
        /// Remove mode and nav mode colours come first. Otherwise it is faint yellow, or solid red
        /// when the mouse tile is empty or off the map.
        /// </summary>
        public Color GetMouseTileColor()
        {
            var color = Color.Yellow * 0.2f;

            if (GameStateGameModeEditor.editMode == EditingMode.RemoveTiles)
            {
                return Color.DarkRed * 0.6f;
            }

            if (GameStateGameModeEditor.editMode == EditingMode.EditNavigation)
            {
                return Color.Red * 0.2f;
            }
            
            if (GetTileAtMousePos() == -1)
            {
                color = Color.Red;
            }

            return color;
        }

        /// <summary>
        /// Sets the cursor shape for move or scale mode, then draws a gold fill, red over empty
        /// tiles in the rectangle, and a black outline.
        /// </summary>
        public void DrawSelectedArea(BaseGame game)
        {
            if (MoveSelectedAreaMode)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Move);
            }
            else if (ScaleSelectedAreaMode)
            {
                BaseGame.mouseInput.SetMouseCursorState(MouseCursorState.Resize);
            }

            game.DrawColoredRectangle(selectedArea, Color.Gold * 0.2f);

            for (var i = this.selectedArea.X / GameStateGameModeEditor.currentMap.actualTileSize;
                i < this.selectedArea.Right / GameStateGameModeEditor.currentMap.actualTileSize; i++)
            {
                for (var j = this.selectedArea.Y / GameStateGameModeEditor.currentMap.actualTileSize;
                    j < this.selectedArea.Bottom / GameStateGameModeEditor.currentMap.actualTileSize; j++)
                {
                    if (GameStateGameModeEditor.currentMap.grid[j, i, CurrentLayer].tileID == -1)
                    {
                        game.DrawColoredRectangle(
                        new Rectangle(i * GameStateGameModeEditor.currentMap.actualTileSize,
                            j * GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize), Color.Red);
                    }
                }
            }
            game.DrawRectOutline(Color.Black, selectedArea, 1);
        }

        /// <summary>
        /// Highlights the mouse tile, and with the pipette in EditTiles the colour shows whether
        /// the tile has content. The brush tool covers its whole footprint. Fill also shows how
        /// many tiles on the layer share the hovered tile's ID, the same cells
        /// HandleMouseDrawingFill replaces.
        /// </summary>
        internal void DrawMousePositionPreview(BaseGame game)
        {

            var color = GetMouseTileColor();
            if (GameStateGameModeEditor.editMode == EditingMode.EditTiles && GameStateGameModeEditor.IsUsingPipette() && IsWithinMapLimits())
            {
                if (GameStateGameModeEditor.currentMap.grid[currentMouseTileY, currentMouseTileX, this.CurrentLayer].tileID != -1)
                {
                    color = Color.Purple * 0.2f;
                }
                else
                {
                    color = Color.Red;
                }
            }

            // startingmousetileX is -1 between drags, so in EditTiles the highlight is hidden
            // while painting.
            if ((GameStateGameModeEditor.editMode != EditingMode.EditTiles || startingmousetileX == -1))
            {
                if (GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Brush)
                {
                    for (int i = 0; i < this.currentBrush.GetLength(0); i++)
                    {
                        for (int j = 0; j < this.currentBrush.GetLength(1); j++)
                        {
                            game.DrawColoredRectangle(new Rectangle((currentMouseTileX + j) * GameStateGameModeEditor.currentMap.actualTileSize,
                                                                    (currentMouseTileY + i) * GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize), color);
                        }
                    }
                }
                else
                {
                    game.DrawColoredRectangle(new Rectangle(currentMouseTileX * GameStateGameModeEditor.currentMap.actualTileSize,
                                                            currentMouseTileY * GameStateGameModeEditor.currentMap.actualTileSize,
                                                            GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize),
                                                            color);
                }
            }

            // IsTileValid guards the grid read below; the count then runs over the whole layer.
            if (GameStateGameModeEditor.editMode == EditingMode.EditTiles && GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Fill && GameStateGameModeEditor.currentMap.IsTileValid(new Point(currentMouseTileX, currentMouseTileY)))
            {
                var tileID = GameStateGameModeEditor.currentMap.grid[currentMouseTileY, currentMouseTileX, CurrentLayer].tileID;
                int totalCount = 0;
                for (var i = 0; i < this.previewgrid.GetLength(0); i++)
                {
                    for (var j = 0; j < this.previewgrid.GetLength(1); j++)
                    {
                        if (GameStateGameModeEditor.currentMap.grid[i, j, CurrentLayer].tileID == tileID)
                        {
                            totalCount++;
                        }
                    }
                }

                game.DrawString("Convert " + totalCount + " tiles", new Vector2(BaseGame.MouseRelativePosition.X, BaseGame.MouseRelativePosition.Y - 20), Color.White);
            }
        }

        /// <summary>
        /// Outlines each valid selected tile, green for content and red for empty, and grows a
        /// pixel bounding box for a white outline. The box is seeded from a tile while extent.X is
        /// 0, then stretched by tiles lying left, above, right or below it. With size 32, tiles (2,
        /// 1) and (4, 3) give X 64, Y 32, width 96 and height 96.
        /// </summary>
        internal void DrawSelectedTileOutline(BaseGame game)
        {
            if (SelectedTiles.Count > 0)
            {
                Rectangle extent = new Rectangle();
                foreach (var tile in SelectedTiles)
                {
                    if (GameStateGameModeEditor.currentMap.IsTileValid(tile))
                    {
                        game.DrawRectOutline(GameStateGameModeEditor.currentMap.grid[tile.Y, tile.X, this.CurrentLayer].tileID == -1 ? Color.Red : Color.Green, new Rectangle(tile.X * GameStateGameModeEditor.currentMap.actualTileSize, tile.Y * GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize), 3);
                        if (extent.X == 0)
                        {
                            extent.X = tile.X * GameStateGameModeEditor.currentMap.actualTileSize;
                            extent.Y = tile.Y * GameStateGameModeEditor.currentMap.actualTileSize;
                            extent.Width = GameStateGameModeEditor.currentMap.actualTileSize;
                            extent.Height = GameStateGameModeEditor.currentMap.actualTileSize;
                        }

                        //Start X < extent X
                        if (extent.X > tile.X * GameStateGameModeEditor.currentMap.actualTileSize)
                        {
                            extent.Width += extent.X - tile.X * GameStateGameModeEditor.currentMap.actualTileSize;
                            extent.X = tile.X * GameStateGameModeEditor.currentMap.actualTileSize;
                        }

                        if (extent.Y > tile.Y * GameStateGameModeEditor.currentMap.actualTileSize)
                        {
                            extent.Height += extent.Y - tile.Y * GameStateGameModeEditor.currentMap.actualTileSize;
                            extent.Y = tile.Y * GameStateGameModeEditor.currentMap.actualTileSize;
                        }

                        if (extent.Right < (tile.X + 1) * GameStateGameModeEditor.currentMap.actualTileSize)
                        {
                            extent.Width += (tile.X + 1) * GameStateGameModeEditor.currentMap.actualTileSize - extent.Right;
                        }

                        if (extent.Bottom < (tile.Y + 1) * GameStateGameModeEditor.currentMap.actualTileSize)
                        {
                            extent.Height += (tile.Y + 1) * GameStateGameModeEditor.currentMap.actualTileSize - extent.Bottom;
                        }

                    }
                }
                game.DrawRectOutline(Color.White, extent, 1);
            }
        }

        /// <summary>
        /// Ghost of what the next click places. Free-hand, rectangle and fill show a multi-tile
        /// picker selection, or else a paste preview of the clipboard while Ctrl is held, or else
        /// the single tile if it is a valid sprite index. Brush draws each of its pieces at the
        /// mouse, and stamp draws the current stamp.
        /// </summary>
        internal void DrawEditTileMousePreview(BaseGame game)
        {
            if (GameStateGameModeEditor.paintDrawingType == PaintDrawingType.FreeHand || GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Rectangle || GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Fill)
            {
                var tct = GetTileToPlace(TilePosition.TopLeft, 0, 0);
                if (tileSelectPanel.SelectedTilestamp != null && tileSelectPanel.SelectedTilestamp.MultipleTilesSelected)
                {
                    int[,] tilesToPlace = tileSelectPanel.SelectedTilestamp.GetTilesToPlaceInRelativeLocations();

                    for (int i = 0; i < tilesToPlace.GetLength(0); i++)
                    {
                        for (int j = 0; j < tilesToPlace.GetLength(1); j++)
                        {
                            if (tilesToPlace[i, j] != -1)
                            {
                                int x = currentMouseTileX + i;
                                int y = currentMouseTileY + j;
                                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(tilesToPlace[i, j]), new Rectangle(x * GameStateGameModeEditor.currentMap.actualTileSize, y * GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize), Color.White * 0.5f);
                            }
                        }
                    }
                }
                else if (copiedTiles != null && BaseGame.IsCtrlDown())
                {
                    // Clipboard entry [i, j] is drawn at the mouse tile plus (i, j), the same
                    // offset PasteSelectedTilesInLayer uses; null or empty entries show red.
                    for (int i = 0; i < copiedTiles.GetLength(0); i++)
                    {
                        for (int j = 0; j < copiedTiles.GetLength(1); j++)
                        {
                            int x = currentMouseTileX + i;
                            int y = currentMouseTileY + j;

                            if (copiedTiles[i, j] == null || copiedTiles[i, j].tileID == -1)
                            {
                                game.DrawColoredRectangle(new Rectangle(x * GameStateGameModeEditor.currentMap.actualTileSize, y * GameStateGameModeEditor.currentMap.actualTileSize
                                    , GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize), Color.Red * 0.5f);
                            }
                            else
                            {
                                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(copiedTiles[i, j].tileID), new Rectangle(x * GameStateGameModeEditor.currentMap.actualTileSize, y * GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize), Color.White * 0.5f);
                            }
                        }
                    }
                }
                else if (tct > -1 && tct < BaseGame.allSprites.expandedSprites.Count)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(tct), new Rectangle(currentMouseTileX * GameStateGameModeEditor.currentMap.actualTileSize, currentMouseTileY * GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize), Color.White * 0.5f);
                }
            }
            else
            {
                if (GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Brush)
                {
                    for (int i = 0; i < this.currentBrush.GetLength(0); i++)
                    {
                        for (int j = 0; j < this.currentBrush.GetLength(1); j++)
                        {

                            // Pieces come from each brush cell's own position, without neighbour
                            // shaping, so the ghost shows the plain brush.
                            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(GetTileToPlace(this.currentBrush[i, j], j, i)), new Rectangle((currentMouseTileX + j) * GameStateGameModeEditor.currentMap.actualTileSize,
                                                                    (currentMouseTileY + i) * GameStateGameModeEditor.currentMap.actualTileSize
                                                                    , GameStateGameModeEditor.currentMap.actualTileSize, GameStateGameModeEditor.currentMap.actualTileSize), Color.White * 0.5f);
                        }
                    }
                }
                else
                {
                    // Drawn only with a valid stamp index; random stamp shows no ghost.
                    if (GameStateGameModeEditor.paintDrawingType == PaintDrawingType.Stamp && this.CurrentStampIdx != -1 && BaseGame.allSprites.TileStamps.Count > this.CurrentStampIdx)
                    {
                        BaseGame.allSprites.TileStamps[this.CurrentStampIdx].Draw(game, new Point(
                            currentMouseTileX * GameStateGameModeEditor.currentMap.actualTileSize,
                            currentMouseTileY * GameStateGameModeEditor.currentMap.actualTileSize), Color.White * 0.5f, false, GameStateGameModeEditor.currentMap.actualTileSize,true, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the preview whenever tile editing mode is active.
        /// </summary>
        internal void UpdatePreviewGrid()
        {
            if (GameStateGameModeEditor.IsInTileEditingMode())
            {
                this.ClearPreviewGrid();
            }
        }

        /// <summary>
        /// Selected points are tile coordinates on the old map, so they are dropped when a new map
        /// loads.
        /// </summary>
        internal void LoadingNewMap()
        {
            SelectedTiles.Clear();
        }

        /// <summary>
        /// The map preview shows when the picker is closed, or in the tile picker while it filters
        /// by tilestamp.
        /// </summary>
        internal bool IsModeSuitableForMousePreview()
        {
            return !ChoosePlaceableMode || (IsTileMode() && tileSelectPanel.FilterByTileStamp);
        }

        /// <summary>
        /// Builds a stamp sized to the selection's extent plus one each way and copies every
        /// selected tile's ID from the current layer into it, empty ones included. Cells that are
        /// not selected are left as the new stamp holds them. With nothing selected it shows a red
        /// banner and returns null.
        /// </summary>
        internal TileStamp GetTileStampForSelected()
        {
            if (SelectedTiles.Count == 0)
            {
                BaseGame.AddBanner("No tiles selected", Color.Red);
                return null;
            }

            Rectangle extent = GetSelectedTileExtent();

            TileStamp tileStamp = new TileStamp(extent.Width + 1, extent.Height + 1);

            for (var i = 0; i < SelectedTiles.Count; i++)
            {
                tileStamp.tileCollection[SelectedTiles[i].X - extent.X, SelectedTiles[i].Y - extent.Y] = GameStateGameModeEditor.currentMap.grid[SelectedTiles[i].Y, SelectedTiles[i].X, CurrentLayer].tileID;
            }

            return tileStamp;
        }


        /// <summary>
        /// Bounding box of the selection in tiles, with Width and Height as max minus min, so a
        /// single tile gives 0 by 0 and callers add one to get counts. Tiles (3, 4) and (5, 7) give
        /// (3, 4, 2, 3). With no tiles it returns the map size as origin and its negative as size,
        /// so callers check the count first.
        /// </summary>
        internal Rectangle GetSelectedTileExtent()
        {
            int startX = GameStateGameModeEditor.currentMap.MapWidth, startY = GameStateGameModeEditor.currentMap.MapHeight, endX = 0, endY = 0;
            foreach (var tile in SelectedTiles)
            {
                if (tile.X < startX)
                {
                    startX = tile.X;

                }

                if (tile.Y < startY)
                {
                    startY = tile.Y;

                }

                if (tile.X > endX)
                {
                    endX = tile.X;

                }

                if (tile.Y > endY)
                {
                    endY = tile.Y;

                }
            }

            return new Rectangle (startX, startY, endX - startX, endY - startY);
        }

        /// <summary>
        /// The same extent scaled to pixels: with tile size 32 the example above becomes (96, 128,
        /// 64, 96). Width and height keep the max-minus-min span, so a single tile gives 0 by 0.
        /// </summary>
        internal Rectangle GetSelectedTileExtentMapPosition()
        {
            Rectangle extent = GetSelectedTileExtent();
            return new Rectangle(extent.X * GameStateGameModeEditor.currentMap.actualTileSize, extent.Y * GameStateGameModeEditor.currentMap.actualTileSize, extent.Width * GameStateGameModeEditor.currentMap.actualTileSize, extent.Height * GameStateGameModeEditor.currentMap.actualTileSize);
        }
    }
}
