/*
 * Holds a tile map made of layers of GridPosition cells, together with its placed prefabs, its
 * runtime game objects, its collision, its navigation and its side files, and reads and writes all
 * of them as text and XML in the map folder. LoadMap parses the map's CSV text into the grid and
 * then builds per-depth collision from the tiles. Unless only tiles are wanted, it then loads
 * prefabs, dev notes, nav, shops, polygons and weather; SaveMap writes the same files back. Layers
 * are grouped into collision depths by LayerDepthInfo through GetLayerDepth, and collision,
 * movement snapping and drawing all work on those depths. The nav grid, its owner map, the
 * animated tiles and the labelled tile lists are static, so only one map's nav is live at a time.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using TopDownEditor;

namespace TopDownEditor
{
    public class TopDownMap
    {
        #region Instancing / XNB load
        /// <summary>
        /// Number of layers each loaded map gets. LoadMap stops reading row blocks once this many
        /// layers are filled, and fills any layers the file lacks with empty cells.
        /// </summary>
        private static int LAYER_COUNT = 8;

        /// <summary>
        /// Leaves the map without a size or layers; LoadMap or SetWidthAndHeight gives it both.
        /// </summary>
        public TopDownMap()
        {
        }

        /// <summary>
        /// Builds a map of the requested width and height. When a file for the name exists in the
        /// folder chosen by hidden, it is read from that file; otherwise a new empty map is made
        /// and saved at once. The file's own height only decides how many rows form one layer
        /// block, and a size mismatch only shows a red banner. With tilesOnly set, it returns right
        /// after collision is generated, without prefabs, dev notes or extras.
        /// </summary>
        public static TopDownMap LoadMap(string name, int width, int height, bool hidden = false, bool tilesOnly = false)
        {
            TopDownMap toReturn = new TopDownMap();
            // LayerCount has to be set before the grid is allocated, both in the Details branch
            // and in Initialise for a new map.
            toReturn.LayerCount = LAYER_COUNT;
            toReturn.Hidden = hidden;

            if (DoesMapExist(name, hidden))
            {
                using (StreamReader stream = new StreamReader(GetFile(name, hidden)))
                {
                    // Read position: the layer being filled, the next row in it, and how many rows
                    // one layer block has in the file (its Details height).
                    int loadingLayer = 0;
                    int loadingY = 0;
                    int loadingGridHeight = 0;
                    string line;
                    while ((line = stream.ReadLine()) != null)
                    {
                        // A Details line is Details,name,width,height and optionally the depth
                        // info as a fifth field. Any other line that does not start with // is one
                        // row of tile cells for the current layer.
                        string[] chunks = line.Split(',');
                        if (line.StartsWith("Details"))
                        {
                            toReturn.MapName = name;

                            if (int.Parse(chunks[2]) != width)
                            {
                                BaseGame.AddBanner("Level width does not match", Color.Red);
                            }

                            if (int.Parse(chunks[3]) != height)
                            {
                                BaseGame.AddBanner("Level height does not match", Color.Red);
                            }

                            // Blocks are counted with the file's height, so a file saved at
                            // another height still switches layers on the right line even though
                            // the grid uses the requested height.
                            loadingGridHeight = int.Parse(chunks[3]);
                            toReturn.MapWidth = width;
                            toReturn.MapHeight = height;
                            // The grid is only created here, so the Details line must come before
                            // any row line.
                            toReturn.grid = new GridPosition[toReturn.MapHeight, toReturn.MapWidth, toReturn.LayerCount];
                            // The depth info is a |-separated list of layer counts per depth, as
                            // MapDepthInfo writes it, e.g. 3|4|0|0|0|0|0|0. Without it, the first
                            // two depths get 3 and 4.
                            if (chunks.Length > 4)
                            {
                                string[] layerDepthPositioning = chunks[4].Split(new char[] { '|' });
                                for (int layerDepthaccrossLayers = 0; layerDepthaccrossLayers < layerDepthPositioning.Length; layerDepthaccrossLayers++)
                                {
                                    toReturn.LayerDepthInfo[layerDepthaccrossLayers] = int.Parse(layerDepthPositioning[layerDepthaccrossLayers]);
                                }
                            }
                            else
                            {
                                toReturn.LayerDepthInfo[0] = 3;
                                toReturn.LayerDepthInfo[1] = 4;
                            }
                        }
                        else if (!line.StartsWith("//"))
                        {
                            // Rows past the requested height are read but not stored; they still
                            // count toward the file's block height below.
                            if (loadingY < toReturn.MapHeight)
                            {
                                // A short row is padded with empty cells on the right. Cells of a
                                // long row beyond MapWidth are not read by either loop.
                                if (chunks.Length != toReturn.MapWidth)
                                {
                                    for (int x = 0; x < toReturn.MapWidth; x++)
                                    {
                                        if (x < chunks.Length)
                                        {
                                            toReturn.grid[loadingY, x, loadingLayer] = new GridPosition(chunks[x]);
                                        }
                                        else
                                        {
                                            toReturn.grid[loadingY, x, loadingLayer] = new GridPosition();
                                        }
                                    }
                                }
                                else
                                {
                                    for (int x = 0; x < toReturn.MapWidth; x++)
                                    {
                                        toReturn.grid[loadingY, x, loadingLayer] = new GridPosition(chunks[x]);
                                    }
                                }
                            }

                            loadingY++;
                            // At the end of a block, rows the file lacked are filled empty and
                            // reading moves to the next layer. Example: a file height of 10 with a
                            // requested height of 12 fills rows 10 and 11 empty. A file height of
                            // 12 with a requested height of 10 skips the file's rows 10 and 11 and
                            // switches layer after them.
                            if (loadingY >= loadingGridHeight)
                            {
                                for (;
                                    loadingY < toReturn.MapHeight;
                                    loadingY++)
                                {
                                    for (int x = 0; x < toReturn.MapWidth; x++)
                                    {
                                        toReturn.grid[loadingY, x, loadingLayer] = new GridPosition();
                                    }
                                }
                                loadingY = 0;
                                loadingLayer++;
                            }

                            // Row lines after the last layer are ignored.
                            if (loadingLayer == LAYER_COUNT)
                            {
                                break;
                            }
                        }
                    }

                    // Layers the file did not provide, such as the empty layers SaveMap leaves out
                    // above its last block, and the rest of a part-read layer, are filled with
                    // empty cells so every grid cell is set.
                    for (;
                            loadingLayer != LAYER_COUNT;
                            loadingLayer++)
                    {
                        for (;
                            loadingY < toReturn.MapHeight;
                            loadingY++)
                        {
                            for (int x = 0; x < toReturn.MapWidth; x++)
                            {
                                toReturn.grid[loadingY, x, loadingLayer] = new GridPosition();
                            }
                        }
                        loadingY = 0;
                    }
                }

                // Loaded from CSV, now let us also figure out the collision
                toReturn.GenerateCollision();

                // Only the tiles are wanted, e.g. for tile usage statistics
                if (tilesOnly)
                {
                    return toReturn;
                }

                toReturn.LoadPrefabs();

                toReturn.LoadDevNotes();

                // Extras are loaded after GenerateCollision because a map without a nav file
                // builds its nav from the collision.
                toReturn.LoadMapExtras();
            }
            else
            {
                // Brand new MAP
                toReturn.MapName = name;

                // A new map gets the same default depth split as a file without depth info.
                toReturn.LayerDepthInfo[0] = 3;
                toReturn.LayerDepthInfo[1] = 4;

                toReturn.Initialise(width, height);

                // We must create collisions manually as well
                toReturn.GenerateCollision();
                // As on the file path, collision exists before LoadMapExtras runs, because LoadNav
                // may build nav from it.
                toReturn.LoadMapExtras();
                // Saving at once writes the map file and its side files, so DoesMapExist is true
                // on the next load.
                toReturn.SaveMap();
            }

            return toReturn;
        }
        #endregion

        #region Collisions
        /// <summary>
        /// Pixel size of one tile, used by every world-to-tile conversion in the instance methods;
        /// the static nav helpers use ACTUAL_TILE_SIZE instead.
        /// </summary>
        public int actualTileSize = ACTUAL_TILE_SIZE;

        /// <summary>
        /// if you checking at an x value LOWER than this, or at a X value HIGHER than this, it's guaranteed collision
        /// </summary>
        public static Rectangle levelExtentToStayFullscreen = new Rectangle();

        /// <summary>
        /// The screen size the collision border is worked out for; half of it in from each map edge
        /// is marked as collision.
        /// </summary>
        internal static Point maxResolution = new Point(1920, 1080);

        /// <summary>
        /// Can't stand on water, walking through it is possible though
        /// </summary>
        private static int WATER_TILE = 26263;

        /// <summary>
        /// IsWaterTile treats this ID the same as WATER_TILE.
        /// </summary>
        private static int WATER_TILE_2 = 470;

        /// <summary>
        /// Can't stand on MUD, walking through it is possible though
        /// </summary>
        private static int MUD_TILE = 26306;

        /// <summary>
        /// IsMudTile treats this ID the same as MUD_TILE.
        /// </summary>
        private static int MUD_TILE_2 = 26324;

        /// <summary>
        /// Sets the shared border rectangle, which starts half a screen in from the top left and
        /// ends half a screen before the bottom right. With 64 pixel tiles and a 100 by 50 tile map
        /// it becomes X 960, Y 540, Width 4480 and Height 2120, so Right is 5440 and Bottom is
        /// 2660. The field is static, so each call replaces the border of whichever map computed it
        /// last.
        /// </summary>
        private void CalculateLevelExtentToStayOnscreen()
        {
            levelExtentToStayFullscreen.X = maxResolution.X / 2;
            levelExtentToStayFullscreen.Y = maxResolution.Y / 2;
            levelExtentToStayFullscreen.Width = (actualTileSize * MapWidth) - maxResolution.X;
            levelExtentToStayFullscreen.Height = (actualTileSize * MapHeight) - maxResolution.Y;
        }

        /// <summary>
        /// Rebuilds layerDepthCollision, one int grid per collision depth, where -1 means free and
        /// any other value is a collision type. It first resets every depth that some layer maps
        /// to, then, for each layer, marks the screen border as 0 and copies the collision type
        /// that the tile's ID has in AutoCollisionList. Layers are handled in index order, so a
        /// later layer on the same depth overwrites what an earlier one set for that cell.
        /// </summary>
        public void GenerateCollision()
        {
            CalculateLevelExtentToStayOnscreen();
            // Sized by LayerDepthInfo.Length, the number of depths, not by the layer count.
            layerDepthCollision = new int[MapHeight, MapWidth, LayerDepthInfo.Length];

            int layerDepth = 0;
            for (int layerIdx = 0; layerIdx < LayerCount; layerIdx++)
            {
                layerDepth = GetLayerDepth(layerIdx);

                // A new int array is all zeros, so -1 in the first cell shows that this depth was
                // already reset for an earlier layer sharing it.
                if (layerDepthCollision[0, 0, layerDepth] == -1)
                {
                    continue;
                }

                for (int x = 0; x < MapWidth; x++)
                {
                    for (int y = 0; y < MapHeight; y++)
                    {
                        layerDepthCollision[y, x, layerDepth] = -1;
                    }
                }
            }

            for (int layer = 0; layer < LayerCount; layer++)
            {
                layerDepth = GetLayerDepth(layer);

                // There is an empty tile routine, where if it's less than x it always collides,
                // so loop through the area generating it's collision routines
                for (int x = 0; x < MapWidth; x++)
                {
                    for (int y = 0; y < MapHeight; y++)
                    {
                        // Cells on or beyond the border columns and rows get collision type 0. In
                        // the 100 by 50 example, columns up to 15 and from 85 on, and rows up to 8
                        // and from 41 on, are marked.
                        if (x <= levelExtentToStayFullscreen.X / actualTileSize || x >= levelExtentToStayFullscreen.Right / actualTileSize
                            || y <= levelExtentToStayFullscreen.Y / actualTileSize || y >= levelExtentToStayFullscreen.Bottom / actualTileSize)
                        {
                            layerDepthCollision[y, x, layerDepth] = 0;
                        }

                        // A tile ID mapped to -1, or missing from the dictionary, leaves the cell
                        // as it is, so it never clears a border or an earlier layer's collision.
                        if (AutoCollisionList.TileToCollisionDictionary.ContainsKey(grid[y, x, layer].tileID) && AutoCollisionList.TileToCollisionDictionary[grid[y, x, layer].tileID] != -1)
                        {
                            layerDepthCollision[y, x, layerDepth] = AutoCollisionList.TileToCollisionDictionary[grid[y, x, layer].tileID];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tells each fixed game object that the time changed; objects in DynamicGameObjects are
        /// not called.
        /// </summary>
        internal void UpdateTimeBasedObjects()
        {
            for (int i = 0; i < GameObjects.Count; i++)
            {
                GameObjects[i].ReactToTimeChange();
            }
        }

        /// <summary>
        /// A point exactly on the far map edge is already outside the grid, so it counts as a
        /// collision like any other point outside the map.
        /// </summary>
        internal bool AccurateDoesPositionHaveCollision(Point point, int layerDepth = 0)
        {
            if (point.X < 0 || point.X >= MapWidth * actualTileSize || point.Y < 0 || point.Y >= MapHeight * actualTileSize)
            {
                return true; // Consider anything outside the area to be a collision
            }

            // Integer division picks the tile, and the type stored there decides how fine the
            // check is.
            int colType = layerDepthCollision[point.Y / actualTileSize, point.X / actualTileSize, layerDepth];
            // Types from BLACK to WHITE block the whole tile, so no shape test is needed.
            if (colType >= (int)CollisionGrid.Types.BLACK && colType <= (int)CollisionGrid.Types.WHITE)
            {
                return true;
            }

            // Any other type that is not free has a shape: the point is moved into tile-local
            // pixels and tested against AutoCollisionList's rectangle for that type. Example with
            // 64 pixel tiles: the point (130, 70) lies in tile (2, 1) at local (2, 6).
            if (colType != -1)
            {
                Point newPoint = new Point(point.X % this.actualTileSize, point.Y % this.actualTileSize);

                Rectangle colRect = AutoCollisionList.GetCollisionRectangle(colType);
                if (colRect.Contains(newPoint))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Empties both object lists and refreshes the interactable cache so that it no longer
        /// holds the removed objects.
        /// </summary>
        internal void ClearGameObjects()
        {
            GameObjects.Clear();
            DynamicGameObjects.Clear();
            RefreshCachedInteractableObjects();
        }

        /// <summary>
        /// Coarse check: any collision type in the tile, including the border's 0 and partial
        /// shapes, counts as blocked. Points outside the map count as well, as in
        /// AccurateDoesPositionHaveCollision.
        /// </summary>
        internal bool DoesPositionHaveCollision(Point point, int layerDepth = 0)
        {
            if (point.X < 0 || point.X >= MapWidth * actualTileSize || point.Y < 0 || point.Y >= MapHeight * actualTileSize)
            {
                return true; // Consider anything outside the area to be a collision
            }

            if (layerDepthCollision[point.Y / actualTileSize, point.X / actualTileSize, layerDepth] != -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops at the second placement of the ID, so it tells whether at least two exist, not how
        /// many.
        /// </summary>
        internal bool HasMultipleObjectsOfThisPrefab(int prefabID)
        {
            int foundAlready = 0;
            for (int i = 0; i < PrefabObjects.Count; i++)
            {
                if (PrefabObjects[i].PrefabID == prefabID)
                {
                    foundAlready++;
                    if (foundAlready > 1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Maps a layer index to its collision depth by walking LayerDepthInfo, where each entry is
        /// a count of layers, and subtracting each count in turn. The test is &lt;=, so with the
        /// default 3 and 4, layers 0 to 3 give depth 0 (3 &lt;= 3). Layer 4 becomes 1 after 3 is
        /// subtracted and gives depth 1, as do layers 5 to 7. A 0 entry takes every layer that is
        /// still left.
        /// </summary>
        internal int GetLayerDepth(int layerID)
        {
            for (int i = 0; i < LayerDepthInfo.Length; i++)
            {
                if (layerID <= LayerDepthInfo[i] || LayerDepthInfo[i] == 0)
                {
                    return i;
                }

                layerID -= LayerDepthInfo[i];
            }

            // If it's not found, treat as top layer
            return LayerDepthInfo.Length;
        }

        /// <summary>
        /// Loot from LootManager goes into the dynamic list, so it is neither a prefab placement
        /// nor part of the interactable cache.
        /// </summary>
        internal void AddLoot(int startX, int startY, int loottable, bool drop, int height = 0)
        {
            DynamicGameObjects.AddRange(LootManager.GetLoot(startX, startY, loottable, drop, height));
        }

        /// <summary>
        /// Snaps each axis of the move separately against tile collision on depth 0, with no
        /// remainder and with water not blocking, and returns the new top left. A move direction
        /// component is zeroed only when its non-zero change was cut to exactly 0, as at the map
        /// edge; a move shortened to a tile edge keeps its direction.
        /// </summary>
        internal Point CheckMovementForCollision(Rectangle location, Vector2 change, ref Vector2 MoveDirection)
        {
            Vector2 adjusted;

            adjusted.X = AdjustXForCollision(location, Vector2.Zero, change.X, 0, false);
            adjusted.Y = AdjustYForCollision(location, Vector2.Zero, change.Y, 0, false);

            if (adjusted.X == 0 && change.X != 0)
            {
                MoveDirection.X = 0;
            }

            if (adjusted.Y == 0 && change.Y != 0)
            {
                MoveDirection.Y = 0;
            }

            return (location.Location + adjusted.ToPoint());
        }

        /// <summary>
        /// Returns how far to move on Y. That is the full change, unless the leading edge enters a
        /// new tile row whose tiles under the rectangle's width are blocked; then the move stops
        /// one pixel short of that row. A target row off the map returns 0. The tile size, height
        /// and collision are read from GameStatePlayGame.currentMap, not from this instance.
        /// </summary>
        public float AdjustYForCollision(Rectangle currentLocation, Vector2 remainder, float playerYchange, int layerDepth, bool walksOnGround)
        {
            int prevYTile = currentLocation.Y / GameStatePlayGame.currentMap.actualTileSize; // y coordinate, relative to the tilemap
            int xTile = currentLocation.X / GameStatePlayGame.currentMap.actualTileSize; // x coordinate, relative to the tilemap
            int xTileAtWidth = currentLocation.Right / GameStatePlayGame.currentMap.actualTileSize;
            int newYtile;

            // Moving DOWN
            if (playerYchange > 0f)
            {
                // Moving down, the bottom edge leads, so the old and new rows are both taken from
                // Bottom, the new one with the carried remainder and the change added.
                prevYTile = currentLocation.Bottom / GameStatePlayGame.currentMap.actualTileSize;
                newYtile = (int)((currentLocation.Bottom + remainder.Y + playerYchange) / GameStatePlayGame.currentMap.actualTileSize); // The new y location, relative to the tilemap
            }
            else
            {
                newYtile = (int)((currentLocation.Y + remainder.Y + playerYchange) / GameStatePlayGame.currentMap.actualTileSize); // The new y location, relative to the tilemap
            }

            // Only a move that crosses into another row is checked; a move within the current row
            // goes ahead in full.
            if (newYtile != prevYTile)
            {
                if (newYtile < 0 || newYtile >= GameStatePlayGame.currentMap.MapHeight)
                {
                    return 0;
                }

                if (GameStatePlayGame.currentMap.CheckAllTilesInXRangeForCollision(xTile, xTileAtWidth, newYtile, layerDepth, walksOnGround))
                {
                    // How far the leading edge sits into its current row. Example with 64 pixel
                    // tiles: moving down with Bottom at 120 gives 120 % 64 = 56, so 64 - 56 - 1
                    // returns 7 and Bottom stops at 127, the last pixel before row 2. Moving up
                    // from Y 130 gives 2 and returns -1.
                    int width = playerYchange > 0f ?  currentLocation.Bottom % GameStatePlayGame.currentMap.actualTileSize : currentLocation.Y % GameStatePlayGame.currentMap.actualTileSize;

                    // Moving down, add the extra
                    if (playerYchange > 0f && width > 0)
                    {
                        width = GameStatePlayGame.currentMap.actualTileSize - width;
                        return width - 1;
                    }
                    // Moving up
                    else
                    {
                        // Whenever width is 0, in either direction, this branch is taken and
                        // returns +1.
                        return -(width - 1);
                    }
                }
            }

            return playerYchange;
        }

        /// <summary>
        /// Cuts the pending X and Y change so the rectangle stops at the edge of the first game
        /// object, in list order, whose collision box the predicted rectangle overlaps. An axis is
        /// clamped only when the rectangle is currently clear of the box along that axis and its
        /// leading edge would land inside the box. Example: Right at 100, box Left at 110, an X
        /// change of 15 and no remainder predict Right at 115, inside the box, so the X change
        /// becomes 10.
        /// </summary>
        internal void AdjustForGameObjectCollision(Rectangle inCollision, Vector2 remainder, ref float playerXchange, ref float playerYchange, int playerLayer)
        {
            Rectangle predictRect = new Rectangle((int)(inCollision.X + playerXchange + remainder.X), (int)(inCollision.Y + playerYchange + remainder.Y), inCollision.Width, inCollision.Height);
            foreach (ScriptableGameObject obj in GameObjects)
            {
                if (obj.collisionComp == null || !obj.collisionComp.collision.Intersects(predictRect))
                {
                    continue;
                }

                if (inCollision.Right <= obj.collisionComp.collision.Left || inCollision.Left >= obj.collisionComp.collision.Right) // y handling as sides are not above or below
                {
                    if (playerXchange > 0 && predictRect.Right > obj.collisionComp.collision.Left && predictRect.Right < obj.collisionComp.collision.Right)
                    {
                        playerXchange = obj.collisionComp.collision.Left - inCollision.Right - remainder.X;
                    }
                    else if (playerXchange < 0 && predictRect.Left > obj.collisionComp.collision.Left && predictRect.Left < obj.collisionComp.collision.Right)
                    {
                        playerXchange = obj.collisionComp.collision.Right - inCollision.Left - remainder.X;
                    }
                }

                if (inCollision.Top >= obj.collisionComp.collision.Bottom || inCollision.Bottom <= obj.collisionComp.collision.Top)
                {
                    if (playerYchange > 0 && predictRect.Bottom > obj.collisionComp.collision.Top && predictRect.Bottom < obj.collisionComp.collision.Bottom)
                    {
                        playerYchange = (obj.collisionComp.collision.Y) - inCollision.Bottom - remainder.Y;
                    }
                    else if (playerYchange < 0 && predictRect.Top < obj.collisionComp.collision.Bottom && predictRect.Top > obj.collisionComp.collision.Top)
                    {
                        playerYchange = obj.collisionComp.collision.Bottom - (inCollision.Top) - remainder.Y;
                    }
                }

                // SPECIAL CASE - just the one game object can be on the same tile as a prefab, or it can be jumped over
                return;
            }
        }

        /// <summary>
        /// Does the same as AdjustYForCollision on the X axis. The leading edge is Right when
        /// moving right and X otherwise, and the tiles tested are the rows from Y to Bottom in the
        /// target column. Example: moving left from X 70 into a blocked column 0 gives 70 % 64 = 6
        /// and returns -5, so X stops at 65.
        /// </summary>
        public float AdjustXForCollision(Rectangle currentLocation, Vector2 remainder, float playerXchange, int layerDepth, bool walksOnGround)
        {
            int yTile = currentLocation.Y / GameStatePlayGame.currentMap.actualTileSize; // y coordinate, relative to the tilemap
            int yTileAtHeight = currentLocation.Bottom / GameStatePlayGame.currentMap.actualTileSize; // y coordinate, relative to the tilemap
            int prevXTile = currentLocation.X / GameStatePlayGame.currentMap.actualTileSize; // x coordinate, relative to the tilemap
            int newXtile;

            // Moving right
            if (playerXchange > 0f)
            {
                prevXTile = currentLocation.Right / GameStatePlayGame.currentMap.actualTileSize; // x coordinate, relative to the tilemap
                newXtile = (int)((currentLocation.Right + remainder.X + playerXchange) / GameStatePlayGame.currentMap.actualTileSize); // The new x location, relative to the tilemap
            }
            else
            {
                newXtile = (int)((currentLocation.X + remainder.X + playerXchange) / GameStatePlayGame.currentMap.actualTileSize); // The new x location, relative to the tilemap
            }

            if (newXtile != prevXTile)
            {
                if (newXtile < 0 || newXtile >= GameStatePlayGame.currentMap.MapWidth)
                {
                    return 0;
                }

                if (GameStatePlayGame.currentMap.CheckAllTilesInYRangeForCollision(yTile, yTileAtHeight, newXtile, layerDepth, walksOnGround))
                {
                    int width = playerXchange > 0f ? currentLocation.Right % GameStatePlayGame.currentMap.actualTileSize : currentLocation.X % GameStatePlayGame.currentMap.actualTileSize;

                    // Moving right, add the extra
                    if (playerXchange > 0f && width > 0)
                    {
                        width = GameStatePlayGame.currentMap.actualTileSize - width;
                        return width - 1;
                    }
                    // Moving left
                    else
                    {
                        return -(width - 1);
                    }
                }
            }

            return playerXchange;
        }

        /// <summary>
        /// Returns the first teleporter in GameObjects other than the one given, so with more than
        /// two teleporters the pairing depends on list order; null when there is none.
        /// </summary>
        internal InteractableObject GetAlternateTeleport(InteractableObject interactableObject)
        {
            for (int i = 0; i < GameObjects.Count; i++)
            {
                if (GameObjects[i] == interactableObject)
                {
                    continue;
                }

                if (GameObjects[i] is InteractableObject)
                {
                    InteractableObject obj = GameObjects[i] as InteractableObject;
                    if (obj.type == InteractType.Teleporter)
                    {
                        return obj;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Scans the columns from xtile to xTileAtWidth inclusive on one row. ALL_BLOCKED always
        /// blocks, and WATER blocks only a ground walker; any other value does not block here.
        /// </summary>
        public bool CheckAllTilesInXRangeForCollision(int xtile, int xTileAtWidth, int newYtile, int playerDepthLayer, bool walksOnGround)
        {
            for (int xtileRangeStep = xtile; xtileRangeStep <= xTileAtWidth; xtileRangeStep++)
            {
                if (layerDepthCollision[newYtile, xtileRangeStep, playerDepthLayer] == (int)CollisionGrid.Types.ALL_BLOCKED
                    ||
                    (walksOnGround && 
                        layerDepthCollision[newYtile, xtileRangeStep, playerDepthLayer] == (int)CollisionGrid.Types.WATER))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same rules as CheckAllTilesInXRangeForCollision, scanning the rows from ytile to
        /// ytileAtHeight inclusive in one column.
        /// </summary>
        public bool CheckAllTilesInYRangeForCollision(int ytile, int ytileAtHeight, int newXtile, int playerDepthLayer, bool walksOnGround)
        {
            for (int ytileHeightStep = ytile; ytileHeightStep <= ytileAtHeight; ytileHeightStep++)
            {
                if (layerDepthCollision[ytileHeightStep, newXtile, playerDepthLayer] == (int)CollisionGrid.Types.ALL_BLOCKED
                    ||
                    (walksOnGround &&
                        layerDepthCollision[ytileHeightStep, newXtile, playerDepthLayer] == (int)CollisionGrid.Types.WATER))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Prefabs
        /// <summary>
        /// The map holds single placements, so a grouping is added and removed as its members.
        /// </summary>
        internal void RemovePrefabObject(IPrefab toRemove)
        {
            // Each member is taken out with List.Remove, which removes the first entry equal to
            // it.
            foreach (PrefabObject prefab in toRemove.GetPrefabs())
            {
                PrefabObjects.Remove(prefab);
            }
        }

        /// <summary>
        /// Every placement that has prefabID is switched to uniqueID in place; the rest of its data
        /// is kept.
        /// </summary>
        internal void ChangeAllPrefabs(int prefabID, int uniqueID)
        {
            foreach (PrefabObject prefab in PrefabObjects)
            {
                if (prefab.PrefabID == prefabID)
                {
                    prefab.PrefabID = uniqueID;
                }
            }
        }

        /// <summary>
        /// Replaces the placement list with one PrefabObject per line of the prefabs file; with no
        /// file the list stays empty.
        /// </summary>
        private void LoadPrefabs()
        {
            PrefabObjects.Clear();

            string inFileName = GetPrefabsFilePath(MapName, Hidden);
            if (File.Exists(inFileName))
            {
                using (StreamReader stream = new StreamReader(inFileName))
                {
                    string line;
                    while ((line = stream.ReadLine()) != null)
                    {
                        PrefabObjects.Add(new PrefabObject(line));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the runtime objects from the placements. A placement's index in PrefabObjects is
        /// its pickup ID, and PickedUpThings holds those indices, so the list must keep the order
        /// it had when the pickups were recorded. A placement already picked up is skipped, an
        /// object kept from an earlier visit is reused, and a placement the manager cannot create
        /// only raises a banner.
        /// </summary>
        internal void LoadPrefabsIntoObjects(HashSet<int> PickedUpThings, PrefabManager prefabManager)
        {
            GameObjects.Clear();
            MapInterestPoints.Clear();

            for (int i = 0; i < PrefabObjects.Count; i++)
            {
                ScriptableGameObject newObj = prefabManager.CreateNewObjectBasedOnID(PrefabObjects[i]);

                if (newObj != null)
                {
                    // An object kept from an earlier visit to this level is used in place of the
                    // new one and is told it entered the level. This also happens when its index
                    // is in PickedUpThings.
                    ScriptableGameObject foundOldObj = GameStatePlayGame.FindExistingObject(newObj, GameStatePlayGame.Overview.LevelIndexOf(MapName));

                    // Don't add back pickups
                    if ((PickedUpThings == null || !PickedUpThings.Contains(i)) && foundOldObj == null)
                    {
                        GameObjects.Add(newObj);
                        // Nav blocking only has an effect when a nav grid is already loaded, since
                        // BlockNavUnderObject returns otherwise.
                        if (EnableNavCollision)
                        {
                            BlockNavUnderObject(newObj);
                        }

                        if (newObj is ScriptObject_LevelMarker)
                        {
                            ScriptObject_LevelMarker sObj = newObj as ScriptObject_LevelMarker;
                            if (sObj.typeOfMarker == MarkerType.INTEREST_POINT)
                            {
                                MapInterestPoints.Add(sObj);
                            }
                        }
                        // Add pick up ID for pickups
                        else if (newObj is SimplePickupableObject)
                        {
                            (newObj as SimplePickupableObject).PickupID = i;
                        }
                        else if (newObj is InteractableObject)
                        {
                            (newObj as InteractableObject).PickupID = i;
                        }
                    }
                    else if (foundOldObj != null)
                    {
                        foundOldObj.OnEnterLevel();
                        GameObjects.Add(foundOldObj);
                    }
                }
                else
                {
                    BaseGame.AddBanner("PrefabID not found in list" + PrefabObjects[i].PrefabID + ".  Suggests data is out of sync", Color.Red);
                }
            }

            // Done once after the loop so that the cache matches the rebuilt list.
            RefreshCachedInteractableObjects();
        }

        /// <summary>
        /// Writes one line per placement in list order, which LoadPrefabs reads back one placement
        /// per line.
        /// </summary>
        public void SavePrefabs()
        {
            using (StreamWriter stream = new StreamWriter(GetPrefabsFilePath(MapName, Hidden)))
            {
                for (int i = 0; i < PrefabObjects.Count; i++)
                {
                    stream.WriteLine(PrefabObjects[i].ToString());
                }
            }
        }
        #endregion

        #region Addendum - Poop / Blood / Debris / RainRoof
        /// <summary>
        /// Holds at most MAX_DEBRIS_COUNT entries; when it is full, the oldest is dropped.
        /// </summary>
        private List<RotatedRectangle> debris = new List<RotatedRectangle>();
        /// <summary>
        /// Holds at most MAX_POOP_COUNT rectangles, dropping the oldest when full.
        /// </summary>
        private List<Rectangle> poop = new List<Rectangle>();
        /// <summary>
        /// World pixel area where CanRainHere returns false on the map it checks by name.
        /// </summary>
        private Rectangle houseLocation = new Rectangle(4792, 1436, 645, 331);

        /// <summary>
        /// Removes only the first stored rectangle that touches the given one and reports whether
        /// any did.
        /// </summary>
        internal bool FindAndRemoveOnePoop(Rectangle rectangle)
        {
            for (int i = 0; i < poop.Count; i++)
            {
                if (poop[i].Intersects(rectangle))
                {
                    poop.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        internal void CleanupDebris()
        {
            debris.Clear();
        }

        /// <summary>
        /// Rain is blocked only inside houseLocation, and only on maps whose name contains the text
        /// checked here; every other point and map allows rain.
        /// </summary>
        internal bool CanRainHere(Point location)
        {
            if (MapName.Contains("Willowdown Farm") && (houseLocation.Contains(location)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds a RotatedSprite to the debris, first dropping the oldest entry once
        /// MAX_DEBRIS_COUNT is reached, so the list never grows past that count.
        /// </summary>
        internal void AddDebris(Rectangle projectilePosition, float Rotation, int spriteIndex, bool centreOrigin)
        {
            if (debris.Count < MAX_DEBRIS_COUNT)
            {
                debris.Add(new RotatedSprite(projectilePosition, Rotation, spriteIndex, BaseGame.allSprites));
            }
            else
            {
                debris.RemoveAt(0);

                debris.Add(new RotatedSprite(projectilePosition, Rotation, spriteIndex, BaseGame.allSprites));
            }

            // Only the entry just added gets its origin set; it is always the last one in the
            // list.
            if (centreOrigin)
            {
                debris[debris.Count - 1].Origin = new Vector2(0.5f, 0.5f);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set only in LoadMap and Initialise, each time together with a new grid of that size.
        /// </summary>
        public int MapHeight { get; private set; }
        public int MapWidth { get; private set; }
        /// <summary>
        /// Fixed by LoadMap, or by SetWidthAndHeight for a map made with the constructor; it is the
        /// grid's third dimension.
        /// </summary>
        public int LayerCount { get; private set; }
        #endregion

        #region Map Information
        public string MapName;
        private static XmlSerializer deserializer = new XmlSerializer(typeof(List<ScriptableGameObject>));

        /// <summary>
        /// Tile cells indexed [y, x, layer], sized MapHeight by MapWidth by LayerCount.
        /// </summary>
        public GridPosition[,,] grid;
        /// <summary>
        /// Layer counts per collision depth, read by GetLayerDepth. Its length is also the depth
        /// dimension of layerDepthCollision.
        /// </summary>
        public int[] LayerDepthInfo = new int[8];
        public List<PrefabObject> PrefabObjects = new List<PrefabObject>();

        public List<DevelopmentNote> DevNotes = new List<DevelopmentNote>();
        private static XmlSerializer devNoteDeserializer = new XmlSerializer(typeof(List<DevelopmentNote>));
        /// <summary>
        /// The interest point markers found by the last LoadPrefabsIntoObjects.
        /// </summary>
        public List<ScriptObject_LevelMarker> MapInterestPoints = new List<ScriptObject_LevelMarker>();

        /// <summary>
        /// Objects built from the placements or added later. AddGameObject, RemoveFixedGameObject
        /// and ClearGameObjects keep CachedInteractableObjects in step with this list.
        /// </summary>
        [XmlIgnore]
        public List<ScriptableGameObject> GameObjects = new List<ScriptableGameObject>();

        /// <summary>
        /// Objects added at run time, such as loot. They are not cached as interactables and are
        /// never recorded as picked up.
        /// </summary>
        [XmlIgnore]
        public List<ScriptableGameObject> DynamicGameObjects = new List<ScriptableGameObject>();

        /// <summary>
        /// Collision per [y, x, depth], built by GenerateCollision and changed per tile by
        /// UpdateCollision; -1 is free.
        /// </summary>
        public int[,,] layerDepthCollision;
        public bool InteriorMap;
        /// <summary>
        /// Screen offset from the last DrawLayeredMap, read by DrawMapRow for every tile it draws.
        /// </summary>
        private Point offset;
        public static int MAX_DEBRIS_COUNT = 50;
        public static int MAX_POOP_COUNT = 100;
        #endregion

        #region Collision Map
        /// <summary>
        /// Looks for a random water tile near a location that is itself water, checking layers 0 to
        /// 2. It makes up to 10 tries within -5 to 4 tiles on each axis; a try off the map finds no
        /// water. A hit returns the tile centre jittered by -10 to 9 pixels. If nothing is found,
        /// or the result is exactly (0, 0), the input location is returned.
        /// </summary>
        internal Point GetNearbyWaterTileLocationToGoTo(Point location)
        {
            Point toReturn = Point.Zero;
            Point tilePoint = new Point(location.X / actualTileSize, location.Y / actualTileSize);
            if (IsWaterTile(grid[tilePoint.Y, tilePoint.X, 1]) || IsWaterTile(grid[tilePoint.Y, tilePoint.X, 0]) || IsWaterTile(grid[tilePoint.Y, tilePoint.X, 2]))
            {
                for (int i = 10; i > 0; i--)
                {
                    Point foundPoint = new Point(tilePoint.X + BaseGame.randgenerator.Next(-5, 5),
                        tilePoint.Y + BaseGame.randgenerator.Next(-5, 5));

                    if (IsTileValid(foundPoint) && (IsWaterTile(grid[foundPoint.Y, foundPoint.X, 1]) ||
                        IsWaterTile(grid[foundPoint.Y, foundPoint.X, 2]) ||
                        IsWaterTile(grid[foundPoint.Y, foundPoint.X, 0]))
                        )
                    {
                        // Example with 64 pixel tiles: tile (3, 5) has its centre at (224, 352)
                        // before the jitter is added.
                        toReturn.X = foundPoint.X * this.actualTileSize + (this.actualTileSize / 2) + BaseGame.randgenerator.Next(-10, 10);
                        toReturn.Y = foundPoint.Y * this.actualTileSize + (this.actualTileSize / 2) + BaseGame.randgenerator.Next(-10, 10);
                        break;
                    }
                }
            }

            if (toReturn == Point.Zero)
            {
                toReturn.X = location.X;
                toReturn.Y = location.Y;
            }

            return toReturn;
        }

        /// <summary>
        /// Returns the first scoreboard in GameObjects, or null.
        /// </summary>
        internal InteractableObject GetScoreboard()
        {
            foreach (ScriptableGameObject gameObj in GameObjects)
            {
                if (gameObj is InteractableObject)
                {
                    InteractableObject interactObj = gameObj as InteractableObject;
                    if (interactObj.type == InteractType.Scoreboard)
                    {
                        return interactObj;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each call returns a new list with every PRIZE marker in GameObjects, in list order.
        /// </summary>
        internal List<ScriptObject_LevelMarker> GetPrizeLocations()
        {
            List<ScriptObject_LevelMarker> prizeLocations = new List<ScriptObject_LevelMarker>();
            foreach (ScriptableGameObject gameObj in GameObjects)
            {
                if (gameObj is ScriptObject_LevelMarker)
                {
                    ScriptObject_LevelMarker marker = gameObj as ScriptObject_LevelMarker;
                    if (marker.typeOfMarker == MarkerType.PRIZE)
                    {
                        prizeLocations.Add(marker);
                    }
                }
            }

            return prizeLocations;
        }

        /// <summary>
        /// Only the rectangle is stored. Once MAX_POOP_COUNT is reached, the oldest rectangle is
        /// dropped first.
        /// </summary>
        internal void AddPoop(Rectangle location, int rotation, int spriteindex)
        {
            if (poop.Count < MAX_POOP_COUNT)
            {
                poop.Add(location);
            }
            else
            {
                poop.RemoveAt(0);
                poop.Add(location);
            }
        }

        /// <summary>
        /// Only layer 0 is read: a cell whose ID is -1 there shows as half-transparent red, and
        /// every other cell as white.
        /// </summary>
        internal Color GetColorForMinimap(int x, int y)
        {
            if (grid[y, x, 0].tileID == -1)
            {
                return Color.Red * 0.5f;
            }

            return Color.White;
        }

        /// <summary>
        /// Unlike the collision checks, a point off the map counts as not water. It tests layers 0
        /// to 2 of GameStatePlayGame.currentMap, not of this instance.
        /// </summary>
        public bool IsInWater(Point Location)
        {
            if (Location.X < 0 || Location.X >= GameStatePlayGame.currentMap.MapWidth * GameStatePlayGame.currentMap.actualTileSize
                || Location.Y < 0 || Location.Y >= GameStatePlayGame.currentMap.MapHeight * GameStatePlayGame.currentMap.actualTileSize)
            {
                return false;
            }

            return GameStatePlayGame.currentMap.IsWaterTile(GameStatePlayGame.currentMap.grid[Location.Y / GameStatePlayGame.currentMap.actualTileSize, Location.X / GameStatePlayGame.currentMap.actualTileSize, 0]) ||
                GameStatePlayGame.currentMap.IsWaterTile(GameStatePlayGame.currentMap.grid[Location.Y / GameStatePlayGame.currentMap.actualTileSize, Location.X / GameStatePlayGame.currentMap.actualTileSize, 1]) ||
                GameStatePlayGame.currentMap.IsWaterTile(GameStatePlayGame.currentMap.grid[Location.Y / GameStatePlayGame.currentMap.actualTileSize, Location.X / GameStatePlayGame.currentMap.actualTileSize, 2]);
        }
        #endregion

        #region Tile info
        /// <summary>
        /// Matches either water ID; the caller chooses the layer.
        /// </summary>
        public bool IsWaterTile(GridPosition gridPosition)
        {
            return gridPosition.tileID == WATER_TILE || gridPosition.tileID == WATER_TILE_2;
        }

        /// <summary>
        /// Takes a point in world pixels and turns it into a tile with actualTileSize; either mud
        /// ID matches.
        /// </summary>
        public bool IsMudTile(Point position, int layer = 0)
        {
            GridPosition gridPosition = grid[position.Y / actualTileSize, position.X / actualTileSize, layer];
            return gridPosition.tileID == MUD_TILE || gridPosition.tileID == MUD_TILE_2;
        }
        #endregion

        #region Dev Notes
        /// <summary>
        /// Notes reach the disk only through SaveMap, which calls SaveDevNotes.
        /// </summary>
        internal void AddNote(DevelopmentNote newNote)
        {
            DevNotes.Add(newNote);
        }

        /// <summary>
        /// Draws the debris in gray, sprites as sprites and other rotated rectangles as filled
        /// shapes, then draws the poop rectangles on top.
        /// </summary>
        internal void Draw(BaseGame game)
        {
            for (int i = 0; i < debris.Count; i++)
            {
                if (debris[i] is RotatedSprite)
                {
                    game.DrawSprite(debris[i] as RotatedSprite, Color.Gray);
                }
                else
                {
                    game.DrawColoredRectangle(debris[i], Color.Gray);
                }
            }

            for (int i = 0; i < poop.Count; i++)
            {
                game.DrawColoredRectangle(poop[i], Color.SandyBrown);
            }
        }

        /// <summary>
        /// Draws the layers in index order up to PanelLayer.LayerCount. Just before the first layer
        /// of a deeper depth, it calls DrawAfterDepthChange with the depth being left, so that
        /// other things can be drawn between map depths. With the default split this happens once,
        /// before layer 4, with depth 0. Each layer the interface wants is drawn row by row, and
        /// then DrawAfterLayer runs.
        /// </summary>
        internal void DrawLayeredMap(BaseGame game, IDrawMap drawMapInterface, Point inOffset)
        {
            // Stored for DrawMapRow, which adds it to each tile's position.
            this.offset = inOffset;

            int lastLayerDepth = 0;
            for (int layerIdx = 0; layerIdx < PanelLayer.LayerCount; layerIdx++)
            {
                if (GetLayerDepth(layerIdx) > lastLayerDepth)
                {
                    drawMapInterface.DrawAfterDepthChange(game, lastLayerDepth);
                    lastLayerDepth = GetLayerDepth(layerIdx);
                }

                if (drawMapInterface.ShouldDrawLayer(layerIdx))
                {
                    DrawMapLayerInYRange(game, drawMapInterface, layerIdx, 0, MapHeight);
                    drawMapInterface.DrawAfterLayer(game, layerIdx);
                }
            }
        }

        /// <summary>
        /// yEnd is exclusive, and rows the interface reports as offscreen are skipped whole.
        /// </summary>
        private void DrawMapLayerInYRange(BaseGame game, IDrawMap drawMapInterface, int layer, int yStart, int yEnd)
        {
            for (int yValue = yStart; yValue < yEnd; yValue++)
            {
                if (drawMapInterface.IsHeightOnscreen(yValue))
                {
                    DrawMapRow(game, drawMapInterface, layer, yValue);
                }
            }
        }

        /// <summary>
        /// Negative tile IDs are not drawn. DrawAfterRow still runs for each onscreen cell, drawn
        /// or not, so the interface sees every visible cell.
        /// </summary>
        private void DrawMapRow(BaseGame game, IDrawMap drawMapInterface, int layer, int y)
        {
            for (int x = 0; x < MapWidth; x++)
            {
                if (drawMapInterface.IsWidthOnscreen(x))
                {
                    if (grid[y, x, layer].tileID >= 0 &&
                            drawMapInterface.ShouldDrawTileAtPositionOnLayer(layer, y, x)
                        )
                    {
                        // The tile ID is passed to BaseGame.allSprites.GetExpandedSprite, and the
                        // sprite is drawn at actualTileSize, shifted by the stored offset.
                        game.DrawSprite(
                            BaseGame.allSprites.GetExpandedSprite(grid[y, x, layer].tileID),
                            new Rectangle(
                                x * actualTileSize + offset.X, y * actualTileSize + offset.Y, actualTileSize, actualTileSize),
                            Color.White);
                    }

                    // process anything in = hidden interest points, and data required for obscuring overlays (house overlayed over player)
                    drawMapInterface.DrawAfterRow(game, layer, y, x);
                }
            }
        }
        #endregion

        #region AllFiles
        /// <summary>
        /// Pairs each possible file of the old name with the same kind of file for the new name by
        /// its position in GetAllFilePaths, then copies and deletes each one that exists. File.Copy
        /// here does not overwrite, so a file already present under the new name throws, and files
        /// handled before it stay renamed.
        /// </summary>
        internal static void RenameMap(string levelName, string newName, bool hidden = false)
        {
            Dictionary<string, string> oldToNew = new Dictionary<string, string>();
            List<string> oldFiles = GetAllFilePaths(levelName, hidden);
            List<string> newFiles = GetAllFilePaths(newName, hidden);
            for (int i = 0; i < oldFiles.Count; i++)
            {
                oldToNew.Add(oldFiles[i], newFiles[i]);
            }

            foreach (KeyValuePair<string, string> pair in oldToNew)
            {
                if (File.Exists(pair.Key))
                {
                    File.Copy(pair.Key, pair.Value);
                    File.Delete(pair.Key);
                }
            }
        }

        /// <summary>
        /// The cache is refreshed after each add so that a new interactable can be found at once.
        /// </summary>
        internal void AddGameObject(ScriptableGameObject newGameObject)
        {
            GameObjects.Add(newGameObject);
            RefreshCachedInteractableObjects();
        }

        /// <summary>
        /// Adds one placement without re-sorting, unlike the IPrefab overload.
        /// </summary>
        internal void AddPrefabObject(int id, Point location, bool hori)
        {
            PrefabObjects.Add(new PrefabObject(id, location, hori));
        }

        /// <summary>
        /// Adds every placement of the group, then sorts the whole list again.
        /// </summary>
        internal void AddPrefabObject(IPrefab newGameObject)
        {
            PrefabObjects.AddRange(newGameObject.GetPrefabs());
            SortPrefabObjects();
        }

        /// <summary>
        /// Orders placements by their bottom edge (Location.Y + Size.Y), with ties broken by
        /// GetAddress. A placement's index is its pickup ID in LoadPrefabsIntoObjects, so sorting
        /// after pickups are recorded changes which placements those IDs point to.
        /// </summary>
        public void SortPrefabObjects()
        {
            PrefabObjects.Sort((setA, setB) =>
            {
                int comp = (setA.Location.Y + setA.Size.Y).CompareTo(setB.Location.Y + setB.Size.Y);
                if (comp == 0)
                {
                    return (setA.GetAddress().CompareTo(setB.GetAddress()));
                }
                else
                {
                    return comp;
                }
            });
        }

        /// <summary>
        /// Lazily yields each cell, every layer of one cell before the next, x inside y, reading
        /// the grid as it stands at each step.
        /// </summary>
        internal IEnumerable<GridPosition> GetAllTileIDs()
        {
            for (int y = 0; y < this.MapHeight; y++)
            {
                for (int x = 0; x < this.MapWidth; x++)
                {
                    for (int layer = 0; layer < this.LayerCount; layer++)
                    {
                        yield return this.grid[y, x, layer];
                    }
                }
            }

            yield break;
        }

        /// <summary>
        /// True when any layer that maps to a deeper depth than the player's has a tile (an ID that
        /// is not -1) at the world point.
        /// </summary>
        internal bool IsTileAboveLayer(Point posToCheck, int playerLayerDepth)
        {
            for (int layer = 0; layer < this.LayerCount; layer++)
            {
                if (GetLayerDepth(layer) > playerLayerDepth)
                {
                    if (this.grid[posToCheck.Y / actualTileSize, posToCheck.X / actualTileSize, layer].tileID != -1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Gameobject 
        /// <summary>
        /// Sorts in ascending order of GetMaxHeight.
        /// </summary>
        private void SortGameObjectsByHeight()
        {
            GameObjects.Sort((setA, setB) =>
            {
                return setA.GetMaxHeight().CompareTo(setB.GetMaxHeight());
            });
        }

        /// <summary>
        /// Returns false when the object was not in the dynamic list.
        /// </summary>
        internal bool RemoveDynamicGameObject(ScriptableGameObject objToRemove)
        {
            return DynamicGameObjects.Remove(objToRemove);
        }

        /// <summary>
        /// The interactable cache is refreshed whether or not the object was found.
        /// </summary>
        internal bool RemoveFixedGameObject(ScriptableGameObject objToRemove)
        {
            bool removed = GameObjects.Remove(objToRemove);
            RefreshCachedInteractableObjects();
            return removed;
        }
        #endregion

        /// <summary>
        /// A missing file gives an empty list; otherwise the XML file replaces DevNotes as a whole.
        /// </summary>
        void LoadDevNotes()
        {
            XmlReaderSettings readerSettings = new XmlReaderSettings();

            string inFileName = GetDevNotesFilePath(MapName, Hidden);
            if (!File.Exists(inFileName))
            {
                DevNotes = new List<DevelopmentNote>();
                return;
            }

            using (XmlReader reader = XmlReader.Create(inFileName, readerSettings))
            {
                DevNotes = (List<DevelopmentNote>)devNoteDeserializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Always writes the file, even when DevNotes is empty.
        /// </summary>
        void SaveDevNotes()
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();

            writerSettings.Indent = true;

            using (XmlWriter reader = XmlWriter.Create(GetDevNotesFilePath(MapName, Hidden), writerSettings))
            {
                devNoteDeserializer.Serialize(reader, DevNotes);
            }
        }

        /// <summary>
        /// Writes the Details line, then one block of MapHeight rows for each layer up to the
        /// highest one with content. The loader assigns blocks to layers in the order they appear,
        /// so an empty layer below one with content is written too; only the empty layers above
        /// the last block are left out. Prefabs and dev notes are saved to their own files after
        /// the map.
        /// </summary>
        public void SaveMap()
        {
            // Makes sure the map folder, or its Hidden subfolder, exists before anything is
            // written.
            Directory.CreateDirectory(GetMapPath());
            using (StreamWriter stream = new StreamWriter(GetFile(MapName, Hidden)))
            {
                // The header holds the name, width and height at fields 1 to 3 and the depth info
                // at field 4, the positions LoadMap parses.
                stream.WriteLine(string.Format("Details,{0},{1},{2},{3}", MapName, MapWidth, MapHeight, MapDepthInfo()));
                // This is -1 when no layer has content, in which case only the Details line is
                // written.
                int highestLayerWithContent = Enumerable.Range(0, LayerCount).LastOrDefault(DoesLayerHaveContent, -1);
                for (int layer = 0; layer < LayerCount; layer++)
                {
                    if (layer <= highestLayerWithContent)
                    {
                        for (int y = 0; y < MapHeight; y++)
                        {
                            StringBuilder str = new StringBuilder();
                            for (int x = 0; x < MapWidth; x++)
                            {
                                // Each cell's ToString text, comma separated, with one row per
                                // line.
                                str.Append(grid[y, x, layer].ToString());
                                if (x < MapWidth - 1)
                                {
                                    str.Append(",");
                                }
                            }
                            stream.WriteLine(str.ToString());
                        }
                    }
                }
            }

            // Write out the prefabs
            SavePrefabs();

            SaveDevNotes();

            SaveMapExtras();
        }

        /// <summary>
        /// Joins every LayerDepthInfo entry with |: 3 and 4 followed by six zeros give
        /// 3|4|0|0|0|0|0|0, once the trailing | is cut off.
        /// </summary>
        private string MapDepthInfo()
        {
            string toReturn = "";

            for (int layer = 0; layer < LayerDepthInfo.Length; layer++)
            {
                toReturn += LayerDepthInfo[layer] + "|";
            }

            return toReturn.Substring(0, toReturn.Length - 1);
        }

        /// <summary>
        /// True at the first cell that is not in its default state. An all-default layer is left
        /// out of the save when no higher layer has content.
        /// </summary>
        private bool DoesLayerHaveContent(int layer)
        {
            for (int y = 0; y < MapHeight; y++)
            {
                for (int x = 0; x < MapWidth; x++)
                {
                    if (!grid[y, x, layer].IsDefault())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the placements from disk again, dropping unsaved placement edits, and refreshes
        /// their sizes. Both object lists are cleared and stay empty until LoadPrefabsIntoObjects
        /// builds them again.
        /// </summary>
        internal void ReloadGameObjects()
        {
            LoadPrefabs();

            for (int i = 0; i < PrefabObjects.Count; i++)
            {
                PrefabObjects[i].UpdateSize();
            }

            DynamicGameObjects.Clear();
            GameObjects.Clear();
        }

        /// <summary>
        /// Returns the first object whose Name equals the text (case-sensitive), or null.
        /// </summary>
        internal ScriptableGameObject FindGameObject(string objectName)
        {
            for (int i = 0; i < GameObjects.Count; i++)
            {
                if (GameObjects[i].Name.Equals(objectName))
                {
                    return GameObjects[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first object with that UniqueID, or null.
        /// </summary>
        internal ScriptableGameObject FindGameObject(int objectID)
        {
            for (int i = 0; i < GameObjects.Count; i++)
            {
                if (GameObjects[i].UniqueID.Equals(objectID))
                {
                    return GameObjects[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the size and fills every cell with a new GridPosition. LayerCount must be set
        /// first, because the grid's third dimension comes from it.
        /// </summary>
        private void Initialise(int width, int height)
        {
            this.MapWidth = width;
            this.MapHeight = height;

            grid = new GridPosition[MapHeight, MapWidth, LayerCount];
            for (int i = 0; i < LayerCount; i++)
            {
                for (int y = 0; y < MapHeight; y++)
                {
                    for (int x = 0; x < MapWidth; x++)
                    {
                        grid[y, x, i] = new GridPosition();
                    }
                }
            }
        }

        /// <summary>
        /// Moves one layer to a new index and shifts the layers in between by one to close the gap.
        /// Example: moving layer 5 to 2 saves layer 5, copies 4 to 5, 3 to 4 and 2 to 3, then puts
        /// the saved layer at 2. Only the grid changes. Collision keeps its old layout until it is
        /// regenerated, and a layer moved across a LayerDepthInfo boundary then lands on another
        /// depth.
        /// </summary>
        internal void ApplyLayerChange(int currentPosition, int newPosition)
        {
            if (currentPosition == newPosition)
            {
                return;
            }

            GridPosition[,] movingLayer = new GridPosition[MapHeight, MapWidth];
            for (int y = 0; y < MapHeight; y++)
            {
                for (int x = 0; x < MapWidth; x++)
                {
                    movingLayer[y, x] = grid[y, x, currentPosition];
                }
            }

            if (currentPosition > newPosition)
            {
                for (; currentPosition != newPosition; currentPosition--)
                {
                    for (int y = 0; y < MapHeight; y++)
                    {
                        for (int x = 0; x < MapWidth; x++)
                        {
                            grid[y, x, currentPosition] = grid[y, x, currentPosition - 1];
                        }
                    }
                }
            }
            else
            {
                for (; currentPosition != newPosition; currentPosition++)
                {
                    for (int y = 0; y < MapHeight; y++)
                    {
                        for (int x = 0; x < MapWidth; x++)
                        {
                            grid[y, x, currentPosition] = grid[y, x, currentPosition + 1];
                        }
                    }
                }
            }

            for (int y = 0; y < MapHeight; y++)
            {
                for (int x = 0; x < MapWidth; x++)
                {
                    grid[y, x, newPosition] = movingLayer[y, x];
                }
            }
        }

        /// <summary>
        /// Only the main .txt file counts; side files alone do not make a map exist.
        /// </summary>
        internal static bool DoesMapExist(string levelName, bool hidden = false)
        {
            return File.Exists(GetFile(levelName, hidden));
        }

        /// <summary>
        /// Gives the map folder chosen by hidden, combined with levelName plus .txt.
        /// </summary>
        internal static string GetFile(string levelName, bool hidden = false)
        {
            return (Path.Combine(GetMapFolder(hidden), levelName + ".txt"));
        }

        /// <summary>
        /// Side files sit next to the map file and are named by suffix: _Prefabs.txt here and
        /// _DN.xml for dev notes.
        /// </summary>
        private static string GetPrefabsFilePath(string MapName, bool hidden = false) { return (Path.Combine(GetMapFolder(hidden),  MapName + "_Prefabs.txt")); }

        private static string GetDevNotesFilePath(string MapName, bool hidden = false) { return (Path.Combine(GetMapFolder(hidden),  MapName + "_DN.xml")); }

        /// <summary>
        /// Counts the cells on one layer whose tile ID is not -1.
        /// </summary>
        internal int GetTileCount(int layerIdx)
        {
            int count = 0;
            for (int y = 0; y < MapHeight; y++)
            {
                for (int x = 0; x < MapWidth; x++)
                {
                    if (grid[y, x, layerIdx].tileID != -1)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Fixed objects are tried first, and an object found only in the dynamic list is removed
        /// without being recorded. A removed fixed pickup, or an interactable of type Book, is
        /// added to PickedUpThings with this level's index and its PickupID, which is the placement
        /// index set in LoadPrefabsIntoObjects.
        /// </summary>
        internal void RemoveGameObject(ScriptableGameObject objToRemove, List<ClaimedLoot> PickedUpThings)
        {
            if (!RemoveFixedGameObject(objToRemove))
            {
                RemoveDynamicGameObject(objToRemove);
                return;
            }

            if (objToRemove is SimplePickupableObject)
            {
                SimplePickupableObject obj = objToRemove as SimplePickupableObject;
                PickedUpThings.Add(new ClaimedLoot(GameStatePlayGame.Overview.LevelIndexOf(MapName), obj.PickupID));
            }
            if (objToRemove is InteractableObject)
            {
                InteractableObject asInteract = objToRemove as InteractableObject;
                if (asInteract.type == InteractType.Book)
                {
                    PickedUpThings.Add(new ClaimedLoot(GameStatePlayGame.Overview.LevelIndexOf(MapName), asInteract.PickupID));
                }
            }
        }

        /// <summary>
        /// Counts the cells that are not free on the layer's collision depth, so layers sharing a
        /// depth report the same count.
        /// </summary>
        internal int GetCollisionCount(int layerIdx)
        {
            int count = 0;
            for (int y = 0; y < MapHeight; y++)
            {
                for (int x = 0; x < MapWidth; x++)
                {
                    if (layerDepthCollision[y, x, GetLayerDepth(layerIdx)] != -1)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Objects already at rest run their water check before they are added to the list.
        /// </summary>
        internal void AddDynamicGameObject(ScriptableGameObject newGameObject)
        {
            if (newGameObject.AtRest)
            {
                newGameObject.CheckIfLocationNowInWater();
            }

            DynamicGameObjects.Add(newGameObject);
        }

        #region Map extras - nav, shops, lights, weather, boundaries, water, interiors
        /// <summary>
        /// Tile size in world pixels for the static helpers, and the starting value of
        /// actualTileSize.
        /// </summary>
        public const int ACTUAL_TILE_SIZE = 64;
        /// <summary>
        /// (32, 32): half a tile on each axis, which ToWorldPoint adds for tile centres.
        /// </summary>
        public static readonly Point TILE_CENTER_OFFSET = new Point(ACTUAL_TILE_SIZE / 2);

        /// <summary>
        /// How many tiles around a blocked tile TryGetNearestValidTile searches.
        /// </summary>
        private const int NEAREST_VALID_TILE_RANGE = 10;

        /// <summary>
        /// The nav grid of the map whose nav was loaded last, [y, x, depth]. 0 is obstructed, -1 to
        /// -5 are walkable with a growing weighting (-5 being hazardous).
        /// </summary>
        public static int[,,] navDepthCollision;

        /// <summary>
        /// While set, objects loaded through LoadPrefabsIntoObjects block the nav under their
        /// collision.
        /// </summary>
        public static bool EnableNavCollision;

        /// <summary>
        /// How often each nav tile has been travelled, same size as the nav grid.
        /// </summary>
        public static int[,,] navTravelledBias;

        /// <summary>
        /// The map that last loaded or rebuilt the static nav grid; SaveNav writes only for this
        /// map.
        /// </summary>
        private static TopDownMap navMap;
        /// <summary>
        /// Flood fill result per [y, x]; null until FillAccessible runs, and again after
        /// ResetAccessible.
        /// </summary>
        private bool[,] accessible;
        /// <summary>
        /// (-1, -1) lies off the map, so it never matches a real start tile.
        /// </summary>
        private Point accessibleStart = new Point(-1);

        public enum LabelledType { Inside, Wood, Stone, Dirt, Ice, Mine }
        private static Dictionary<LabelledType, HashSet<int>> labelledTiles;

        /// <summary>
        /// Chooses the map folder: when true, every file of this map lives in the Hidden subfolder.
        /// </summary>
        public bool Hidden;
        public Polygon CloudBoundary;
        public List<Polygon> InteriorMasks = new List<Polygon>();
        public List<Polygon> Rivers = new List<Polygon>();
        public List<Polygon> Lakes = new List<Polygon>();
        public List<Polygon> Waterfalls = new List<Polygon>();
        public List<PlaceableLight> Lights = new List<PlaceableLight>();
        /// <summary>
        /// Set by LoadLighting; until then SaveMapExtras leaves the lights file as it is.
        /// </summary>
        private bool lightsLoaded;
        public List<ShopLevelData> shopsInLevel = new List<ShopLevelData>();
        /// <summary>
        /// The interactable subset of GameObjects, rebuilt by RefreshCachedInteractableObjects.
        /// </summary>
        public List<InteractableObject> CachedInteractableObjects = new List<InteractableObject>();
        /// <summary>
        /// Created on the first shop load or save and reused after that.
        /// </summary>
        private static XmlSerializer shopDataSerializer;

        public TopDownEditor.Weather.WeatherSim.WeatherModes WeatherMode = TopDownEditor.Weather.WeatherSim.WeatherModes.Normal;
        public bool LockedWeather;
        public bool SnapLockedWeather;
        public float LockedRain;
        public float LockedSnow;
        public float LockedWind;
        public float LockedFog;
        public float LockedSun;
        public float LockedOvercast;

        /// <summary>
        /// Tile animation cycles: each tile maps to the next frame of its animation.
        /// </summary>
        public static Dictionary<int, int> AnimatedTiles
        {
            get
            {
                if (animatedTiles == null)
                {
                    animatedTiles = new Dictionary<int, int>();
                    string filepath = Path.Combine(BaseGame.DataPath, AnimatedTilesEditor.Filename);
                    if (File.Exists(filepath))
                    {
                        foreach (string line in File.ReadAllLines(filepath))
                        {
                            // One cycle per line, the last frame wrapping to the first
                            string[] frames = line.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < frames.Length; i++)
                            {
                                animatedTiles[int.Parse(frames[i])] = int.Parse(frames[(i + 1) % frames.Length]);
                            }
                        }
                    }
                }
                return animatedTiles;
            }
        }
        private static Dictionary<int, int> animatedTiles;

        /// <summary>
        /// Map size in world pixels; for example, 100 tiles at 64 pixels give 6400.
        /// </summary>
        public int PixelWidth { get { return MapWidth * actualTileSize; } }
        public int PixelHeight { get { return MapHeight * actualTileSize; } }

        /// <summary>
        /// Hidden maps live in a Hidden subfolder of the map path.
        /// </summary>
        internal static string GetMapFolder(bool hidden)
        {
            return hidden ? Path.Combine(OverviewMapSelector.MapPath, "Hidden") : OverviewMapSelector.MapPath;
        }

        internal string GetMapPath()
        {
            return GetMapFolder(Hidden);
        }

        internal static string GetBoundaryFilePath(string levelName, bool hidden)
        {
            return Path.Combine(GetMapFolder(hidden), levelName + "_Boundary.txt");
        }

        private static string GetExtraFilePath(string levelName, bool hidden, string ending)
        {
            return Path.Combine(GetMapFolder(hidden), levelName + ending);
        }

        /// <summary>
        /// Every file a level can have, in a fixed order, whether it exists or not.
        /// </summary>
        private static List<string> GetAllFilePaths(string levelName, bool hidden)
        {
            // RenameMap pairs old and new names by position in this list, and
            // MoveMapBasedOnNewHiddenSetting pairs old and new folders the same way, so both sides
            // of each pairing must come from this method.
            return new List<string>()
            {
                GetFile(levelName, hidden), GetDevNotesFilePath(levelName, hidden), GetPrefabsFilePath(levelName, hidden), GetBoundaryFilePath(levelName, hidden),
                GetExtraFilePath(levelName, hidden, "_Nav.txt"), GetExtraFilePath(levelName, hidden, "_ShopData.xml"), GetExtraFilePath(levelName, hidden, "_Lights.txt"),
                GetExtraFilePath(levelName, hidden, "_Weather.txt"), GetExtraFilePath(levelName, hidden, "_Interiors.txt"), GetExtraFilePath(levelName, hidden, "_Rivers.txt"),
                GetExtraFilePath(levelName, hidden, "_Lakes.txt"), GetExtraFilePath(levelName, hidden, "_Waterfalls.txt"),
                GetExtraFilePath(levelName, hidden, PanelTimeOfDay.END_FILENAME), GetExtraFilePath(levelName, hidden, WaterDirectionManager.WATER_END_FILENAME)
            };
        }

        /// <summary>
        /// Moves the level's files into the folder for its new hidden setting.
        /// </summary>
        internal static void MoveMapBasedOnNewHiddenSetting(string levelName, bool hidden)
        {
            // The files are looked for under the opposite setting, which is the folder the map was
            // in before.
            List<string> fromFiles = GetAllFilePaths(levelName, !hidden);
            List<string> toFiles = GetAllFilePaths(levelName, hidden);
            Directory.CreateDirectory(GetMapFolder(hidden));
            for (int i = 0; i < fromFiles.Count; i++)
            {
                if (File.Exists(fromFiles[i]))
                {
                    // Overwrites any file already at the target; source files that do not exist
                    // are skipped.
                    File.Move(fromFiles[i], toFiles[i], true);
                }
            }
        }

        /// <summary>
        /// Reads only the prefabs of a level, without loading the level itself.
        /// </summary>
        internal static List<IPrefab> PreviewLoadPrefabs(string levelName)
        {
            List<IPrefab> prefabs = new List<IPrefab>();
            // The visible folder's file wins, and the Hidden one is used only when the visible
            // file is missing.
            string inFileName = File.Exists(GetPrefabsFilePath(levelName, false)) ? GetPrefabsFilePath(levelName, false) : GetPrefabsFilePath(levelName, true);
            if (File.Exists(inFileName))
            {
                foreach (string line in File.ReadAllLines(inFileName))
                {
                    prefabs.Add(new PrefabObject(line));
                }
            }
            return prefabs;
        }

        /// <summary>
        /// Matches on SaveID and returns the first match, or null.
        /// </summary>
        internal PrefabObject FindPrefab(int uniqueID)
        {
            return PrefabObjects.Find(prefab => prefab.SaveID == uniqueID);
        }

        /// <summary>
        /// The level markers placed in the map, which sims can claim as their required markers.
        /// </summary>
        internal Dictionary<PrefabObject, ScriptableGameObject> GetPotentialRequirementsAndPrefabs()
        {
            // GetGameObject is called for every placement to find out its type, and each marker's
            // placement maps to the object it built.
            Dictionary<PrefabObject, ScriptableGameObject> requirements = new Dictionary<PrefabObject, ScriptableGameObject>();
            foreach (PrefabObject prefab in PrefabObjects)
            {
                ScriptableGameObject obj = prefab.GetGameObject();
                if (obj is ScriptObject_LevelMarker)
                {
                    requirements.Add(prefab, obj);
                }
            }
            return requirements;
        }

        /// <summary>
        /// Rebuilt from scratch each time, so the cache holds exactly the InteractableObject
        /// entries of GameObjects, in list order.
        /// </summary>
        private void RefreshCachedInteractableObjects()
        {
            CachedInteractableObjects.Clear();
            CachedInteractableObjects.AddRange(GameObjects.OfType<InteractableObject>());
        }

        /// <summary>
        /// Sets the width and height and starts an empty grid of that size.
        /// </summary>
        internal void SetWidthAndHeight(int width, int height)
        {
            // A map made with the constructor has no layers yet, so it gets LAYER_COUNT before the
            // grid is made.
            if (LayerCount == 0)
            {
                LayerCount = LAYER_COUNT;
            }
            Initialise(width, height);
        }

        internal bool IsTileInBounds(int x, int y)
        {
            return x >= 0 && y >= 0 && x < MapWidth && y < MapHeight;
        }

        internal bool IsTileValid(Point tile)
        {
            return IsTileInBounds(tile.X, tile.Y);
        }

        /// <summary>
        /// Right and Bottom must be strictly below the pixel size, so an area that touches the far
        /// edge counts as out of bounds.
        /// </summary>
        internal bool IsPositionInBounds(Rectangle area)
        {
            return area.Left >= 0 && area.Top >= 0 && area.Right < PixelWidth && area.Bottom < PixelHeight;
        }

        /// <summary>
        /// Takes a tile position; off the map it returns -1.
        /// </summary>
        internal int GetTileAtLocation(Point tile, int layer)
        {
            return IsTileValid(tile) ? grid[tile.Y, tile.X, layer].tileID : -1;
        }

        /// <summary>
        /// Positions off the map are ignored. Collision is not updated here; UpdateCollision or
        /// GenerateCollision has to follow for the change to affect blocking.
        /// </summary>
        internal void SetTileID(int x, int y, int layer, int tileID)
        {
            if (IsTileInBounds(x, y))
            {
                grid[y, x, layer].tileID = tileID;
            }
        }

        /// <summary>
        /// The deepest collision depth any layer maps to.
        /// </summary>
        internal int GetTileMaxDepth()
        {
            // The highest GetLayerDepth over all layers, clamped to the last LayerDepthInfo index;
            // the default 3 and 4 split gives 1.
            int maxDepth = 0;
            for (int layer = 0; layer < LayerCount; layer++)
            {
                maxDepth = Math.Max(maxDepth, GetLayerDepth(layer));
            }
            return Math.Min(maxDepth, LayerDepthInfo.Length - 1);
        }

        /// <summary>
        /// Works out the collision of one tile on every depth, by the same rules as
        /// GenerateCollision.
        /// </summary>
        internal void UpdateCollision(Point tilePos)
        {
            if (!IsTileValid(tilePos))
            {
                return;
            }

            // Every depth used by some layer is cleared first, so a tile changed to one without
            // collision frees its cell.
            for (int layer = 0; layer < LayerCount; layer++)
            {
                layerDepthCollision[tilePos.Y, tilePos.X, GetLayerDepth(layer)] = -1;
            }

            for (int layer = 0; layer < LayerCount; layer++)
            {
                int layerDepth = GetLayerDepth(layer);
                // Uses the border from the last GenerateCollision, since
                // levelExtentToStayFullscreen is static.
                if (tilePos.X <= levelExtentToStayFullscreen.X / actualTileSize || tilePos.X >= levelExtentToStayFullscreen.Right / actualTileSize
                    || tilePos.Y <= levelExtentToStayFullscreen.Y / actualTileSize || tilePos.Y >= levelExtentToStayFullscreen.Bottom / actualTileSize)
                {
                    layerDepthCollision[tilePos.Y, tilePos.X, layerDepth] = 0;
                }

                int tileID = grid[tilePos.Y, tilePos.X, layer].tileID;
                if (AutoCollisionList.TileToCollisionDictionary.ContainsKey(tileID) && AutoCollisionList.TileToCollisionDictionary[tileID] != -1)
                {
                    layerDepthCollision[tilePos.Y, tilePos.X, layerDepth] = AutoCollisionList.TileToCollisionDictionary[tileID];
                }
            }
        }

        /// <summary>
        /// Regenerates the collision away from the calling thread.
        /// </summary>
        internal void ThreadedGenerateCollision()
        {
            // The task is not awaited, so this returns before the collision has been rebuilt.
            System.Threading.Tasks.Task.Run(() => GenerateCollision());
        }

        /// <summary>
        /// Generates the collision when it is missing or does not fit the map's size.
        /// </summary>
        internal void CheckCollisionSetup()
        {
            // Only the height and width are compared, not the depth count.
            if (layerDepthCollision == null || layerDepthCollision.GetLength(0) != MapHeight || layerDepthCollision.GetLength(1) != MapWidth)
            {
                GenerateCollision();
            }
        }

        /// <summary>
        /// Every rectangle blocking the area on depth 0: object collision boxes, whole blocked
        /// tiles and partial tile shapes. The results list is cleared first.
        /// </summary>
        internal void GetAllCollisionRectanglesInMovementPath(Rectangle movement, List<Rectangle> results)
        {
            results.Clear();
            foreach (ScriptableGameObject obj in GameObjects)
            {
                if (obj.collisionComp != null && obj.collisionComp.collision.Intersects(movement))
                {
                    results.Add(obj.collisionComp.collision);
                }
            }

            // The tile range runs up to and including the tile under Right and Bottom, and is
            // clamped to 0 and the map size.
            for (int x = Math.Max(0, movement.X / actualTileSize); x <= movement.Right / actualTileSize && x < MapWidth; x++)
            {
                for (int y = Math.Max(0, movement.Y / actualTileSize); y <= movement.Bottom / actualTileSize && y < MapHeight; y++)
                {
                    int colType = layerDepthCollision[y, x, 0];
                    Rectangle mapCollision = new Rectangle(x * actualTileSize, y * actualTileSize, actualTileSize, actualTileSize);
                    // Example with 64 pixel tiles: a shape rectangle (0, 16, 32, 16) in tile (3,
                    // 2) becomes (192, 160, 64, 32) in world pixels. Any other type that is not -1
                    // adds the whole tile.
                    if (colType > AutoCollisionList.BASIC_COLLISION_TILE_COUNT)
                    {
                        // Partial shapes are stored at half scale
                        Rectangle collisionArea = AutoCollisionList.GetCollisionRectangle(colType);
                        mapCollision = new Rectangle(mapCollision.X + collisionArea.X * 2, mapCollision.Y + collisionArea.Y * 2, collisionArea.Width * 2, collisionArea.Height * 2);
                    }
                    else if (colType == -1)
                    {
                        continue;
                    }

                    if (mapCollision.Intersects(movement))
                    {
                        results.Add(mapCollision);
                    }
                }
            }
        }

        #region Navigation
        /// <summary>
        /// Integer division truncates toward zero, so world points from -63 to -1 fall on tile 0,
        /// not -1.
        /// </summary>
        public static Point ToTilePoint(Point worldPoint)
        {
            return new Point(worldPoint.X / ACTUAL_TILE_SIZE, worldPoint.Y / ACTUAL_TILE_SIZE);
        }

        /// <summary>
        /// The tile's top left in world pixels, or its centre when centreOfTile is set.
        /// </summary>
        public static Point ToWorldPoint(Point tilePoint, bool centreOfTile = false)
        {
            return new Point(tilePoint.X * ACTUAL_TILE_SIZE, tilePoint.Y * ACTUAL_TILE_SIZE) + (centreOfTile ? TILE_CENTER_OFFSET : Point.Zero);
        }

        /// <summary>
        /// The overload it calls takes y before x.
        /// </summary>
        public static bool IsValidNavPosition(Point tile)
        {
            return IsValidNavPosition(tile.Y, tile.X);
        }

        /// <summary>
        /// True when the tile is on the nav grid and not obstructed. With includeHazards false, the
        /// heaviest weighting (-5) counts as invalid too.
        /// </summary>
        public static bool IsValidNavPosition(int y, int x, int layerDepth = 0, bool includeHazards = true)
        {
            if (navDepthCollision == null || y < 0 || x < 0 || y >= navDepthCollision.GetLength(0) || x >= navDepthCollision.GetLength(1))
            {
                return false;
            }

            int nav = navDepthCollision[y, x, layerDepth];
            // Example: -1 to -4 always pass, -5 passes only with includeHazards, and 0 never
            // passes.
            return nav != 0 && (includeHazards || nav > -5);
        }

        public static bool IsValidNavPosFromWorldPos(Point worldPoint)
        {
            return IsValidNavPosition(ToTilePoint(worldPoint));
        }

        /// <summary>
        /// Searches rings of growing size around the tile for the nearest valid nav tile that also
        /// passes the optional condition. The tile itself is tried first.
        /// </summary>
        public static bool TryGetNearestValidTile(Point tile, out Point validTile, Func<Point, bool> condition = null)
        {
            // Range 0 is the tile itself, range 1 the 8 tiles around it and range 2 the next 16,
            // up to a 21 by 21 square at range 10. Within a ring, tiles are tried row by row from
            // the top left, so among equally near tiles the first in that order wins. On failure,
            // validTile is set to the input tile.
            for (int range = 0; range <= NEAREST_VALID_TILE_RANGE; range++)
            {
                for (int y = -range; y <= range; y++)
                {
                    for (int x = -range; x <= range; x++)
                    {
                        // Only the ring's edge is new at this range
                        if (Math.Abs(x) != range && Math.Abs(y) != range)
                        {
                            continue;
                        }

                        Point check = tile + new Point(x, y);
                        if (IsValidNavPosition(check) && (condition == null || condition(check)))
                        {
                            validTile = check;
                            return true;
                        }
                    }
                }
            }

            validTile = tile;
            return false;
        }

        /// <summary>
        /// Replaces the travel counts with zeros for a grid of this size.
        /// </summary>
        internal static void ResetNavTravelledBias(int height, int width, int depth)
        {
            navTravelledBias = new int[height, width, depth];
        }

        /// <summary>
        /// Checks the shared nav grid, whichever map loaded it, at the tile under the world point.
        /// </summary>
        internal bool IsNavigable(Point worldPoint)
        {
            return IsValidNavPosFromWorldPos(worldPoint);
        }

        /// <summary>
        /// Walkable nav at the point, with no collision shape covering the exact pixel.
        /// </summary>
        internal bool AccurateDoesPositionHaveNavigation(Point worldPoint)
        {
            return IsNavigable(worldPoint) && !AccurateDoesPositionHaveCollision(worldPoint, 0);
        }

        /// <summary>
        /// Loads this map's nav from its file and makes it the current nav grid. A missing file,
        /// or one of another size, gives nav worked out from the tile collision.
        /// </summary>
        internal void LoadNav()
        {
            // This map becomes the nav owner, and its flood fill is dropped before the grid is
            // replaced.
            navMap = this;
            ResetAccessible();
            string filepath = GetExtraFilePath(MapName, Hidden, "_Nav.txt");
            if (!File.Exists(filepath))
            {
                NavBasedOnCollision();
                return;
            }

            string[] lines = File.ReadAllLines(filepath);
            // First line is Nav,width,height,depths, then a block of height rows for each depth
            string[] details = lines[0].Split(',');
            int depths = int.Parse(details[3]);
            // The file must match the map's width and height and hold depths blocks of MapHeight
            // rows after the header; otherwise nav is rebuilt from collision. Example: a 100 by 50
            // map with 2 depths needs at least 101 lines.
            if (int.Parse(details[1]) != MapWidth || int.Parse(details[2]) != MapHeight || lines.Length < 1 + depths * MapHeight)
            {
                BaseGame.AddBanner("Nav size does not match " + MapName + ", using collision", Color.Red);
                NavBasedOnCollision();
                return;
            }

            navDepthCollision = new int[MapHeight, MapWidth, depths];
            ResetNavTravelledBias(MapHeight, MapWidth, depths);
            for (int depth = 0; depth < depths; depth++)
            {
                for (int y = 0; y < MapHeight; y++)
                {
                    string[] values = lines[1 + depth * MapHeight + y].Split(',');
                    for (int x = 0; x < MapWidth; x++)
                    {
                        navDepthCollision[y, x, depth] = int.Parse(values[x]);
                    }
                }
            }
        }

        private void SaveNav()
        {
            // Only the map whose nav is loaded owns the grid
            if (navMap != this || navDepthCollision == null || navDepthCollision.GetLength(0) != MapHeight || navDepthCollision.GetLength(1) != MapWidth)
            {
                return;
            }

            // Uses the format LoadNav reads: a Nav,width,height,depths header, then each depth's
            // rows as comma separated values.
            using (StreamWriter stream = new StreamWriter(GetExtraFilePath(MapName, Hidden, "_Nav.txt")))
            {
                stream.WriteLine(string.Format("Nav,{0},{1},{2}", MapWidth, MapHeight, navDepthCollision.GetLength(2)));
                for (int depth = 0; depth < navDepthCollision.GetLength(2); depth++)
                {
                    for (int y = 0; y < MapHeight; y++)
                    {
                        StringBuilder str = new StringBuilder();
                        for (int x = 0; x < MapWidth; x++)
                        {
                            str.Append(x > 0 ? "," : "").Append(navDepthCollision[y, x, depth]);
                        }
                        stream.WriteLine(str.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the nav from the tile collision: tiles free of collision are walkable (-1),
        /// the rest obstructed (0).
        /// </summary>
        internal void NavBasedOnCollision()
        {
            navMap = this;
            ResetAccessible();
            // One nav depth per collision depth in use, e.g. 2 for the default split.
            int depths = GetTileMaxDepth() + 1;
            navDepthCollision = new int[MapHeight, MapWidth, depths];
            ResetNavTravelledBias(MapHeight, MapWidth, depths);
            for (int depth = 0; depth < depths; depth++)
            {
                for (int y = 0; y < MapHeight; y++)
                {
                    for (int x = 0; x < MapWidth; x++)
                    {
                        navDepthCollision[y, x, depth] = layerDepthCollision[y, x, depth] == -1 ? -1 : 0;
                    }
                }
            }
        }

        /// <summary>
        /// Sets depth 0 nav to obstructed on every tile the object's collision box touches,
        /// including the tile under its Right and Bottom. Example with 64 pixel tiles: a box from X
        /// 100 to 164 blocks columns 1 and 2.
        /// </summary>
        private void BlockNavUnderObject(ScriptableGameObject obj)
        {
            if (obj.collisionComp == null || navDepthCollision == null)
            {
                return;
            }

            Rectangle collision = obj.collisionComp.collision;
            for (int y = Math.Max(0, collision.Top / actualTileSize); y <= collision.Bottom / actualTileSize && y < navDepthCollision.GetLength(0); y++)
            {
                for (int x = Math.Max(0, collision.Left / actualTileSize); x <= collision.Right / actualTileSize && x < navDepthCollision.GetLength(1); x++)
                {
                    navDepthCollision[y, x, 0] = 0;
                }
            }
        }

        /// <summary>
        /// Forgets the accessible areas, so the next FillAccessible works them out again.
        /// </summary>
        internal void ResetAccessible()
        {
            accessible = null;
        }

        /// <summary>
        /// Flood fills the walkable nav reachable from the start tile. The result is kept until
        /// ResetAccessible or a new start tile.
        /// </summary>
        internal void FillAccessible(Point startTile)
        {
            // The previous fill is reused while the start tile is the same and nothing has reset
            // it.
            if (accessible != null && accessibleStart == startTile)
            {
                return;
            }

            accessibleStart = startTile;
            accessible = new bool[MapHeight, MapWidth];
            Queue<Point> toVisit = new Queue<Point>();
            toVisit.Enqueue(startTile);
            // Breadth first over the four neighbours. Bounds are checked before the visited array
            // is read, and tiles that are not walkable nav stop the spread.
            while (toVisit.Count > 0)
            {
                Point tile = toVisit.Dequeue();
                if (!IsTileValid(tile) || accessible[tile.Y, tile.X] || !IsValidNavPosition(tile))
                {
                    continue;
                }

                accessible[tile.Y, tile.X] = true;
                toVisit.Enqueue(tile + new Point(1, 0));
                toVisit.Enqueue(tile + new Point(-1, 0));
                toVisit.Enqueue(tile + new Point(0, 1));
                toVisit.Enqueue(tile + new Point(0, -1));
            }
        }

        /// <summary>
        /// Green over walkable tiles reachable from the fill's start, red over walkable tiles that
        /// cannot be reached.
        /// </summary>
        internal void DrawAccessibleAreasOnscreen(BaseGame game, int top, int bottom, int left, int right)
        {
            if (accessible == null)
            {
                return;
            }

            // The tile bounds are inclusive and clamped to the map; tiles that are not walkable
            // are left uncoloured.
            for (int y = Math.Max(0, top); y <= bottom && y < MapHeight; y++)
            {
                for (int x = Math.Max(0, left); x <= right && x < MapWidth; x++)
                {
                    if (IsValidNavPosition(y, x))
                    {
                        game.DrawColoredRectangle(new Rectangle(x * actualTileSize, y * actualTileSize, actualTileSize, actualTileSize), accessible[y, x] ? Color.Green * 0.3f : Color.Red * 0.5f);
                    }
                }
            }
        }
        #endregion

        #region Labelled tiles
        /// <summary>
        /// LabelledTiles.txt in the data folder, shared by all maps.
        /// </summary>
        private static string LabelledTilesFilePath { get { return Path.Combine(BaseGame.DataPath, "LabelledTiles.txt"); } }

        /// <summary>
        /// Tile IDs per label, one line per label: Label,id,id,...
        /// </summary>
        private static Dictionary<LabelledType, HashSet<int>> LabelledTiles
        {
            // Loaded once, on first use. Every label starts with an empty set, so lookups never
            // miss a key. Lines whose first field is not a label name are skipped, and Stone,12,15
            // adds 12 and 15 to Stone.
            get
            {
                if (labelledTiles == null)
                {
                    labelledTiles = new Dictionary<LabelledType, HashSet<int>>();
                    foreach (LabelledType type in Enum.GetValues(typeof(LabelledType)))
                    {
                        labelledTiles.Add(type, new HashSet<int>());
                    }

                    if (File.Exists(LabelledTilesFilePath))
                    {
                        foreach (string line in File.ReadAllLines(LabelledTilesFilePath))
                        {
                            string[] chunks = line.Split(',');
                            if (Enum.TryParse(chunks[0], out LabelledType type))
                            {
                                for (int i = 1; i < chunks.Length; i++)
                                {
                                    labelledTiles[type].Add(int.Parse(chunks[i]));
                                }
                            }
                        }
                    }
                }
                return labelledTiles;
            }
        }

        /// <summary>
        /// Writes every label, an empty one as just its name (e.g. Wood); the set's order decides
        /// the order of IDs on each line.
        /// </summary>
        private static void SaveLabelledTiles()
        {
            using (StreamWriter stream = new StreamWriter(LabelledTilesFilePath))
            {
                foreach (KeyValuePair<LabelledType, HashSet<int>> pair in LabelledTiles)
                {
                    stream.WriteLine(pair.Key + (pair.Value.Count > 0 ? "," + string.Join(",", pair.Value) : ""));
                }
            }
        }

        /// <summary>
        /// Adds the tile to the label's list, or takes it out when it is already there, and saves
        /// the lists.
        /// </summary>
        private static void ToggleLabelledTile(int tileID, LabelledType type)
        {
            // Negative IDs are ignored.
            if (tileID < 0)
            {
                return;
            }

            if (LabelledTiles[type].Remove(tileID))
            {
                BaseGame.AddBanner("Tile " + tileID + " removed from " + type);
            }
            else
            {
                LabelledTiles[type].Add(tileID);
                BaseGame.AddBanner("Tile " + tileID + " added to " + type);
            }
            // Saved after every toggle, so the file always matches the sets.
            SaveLabelledTiles();
        }

        /// <summary>
        /// Toggles the tile selected in the map editor's tile selector in the label's list.
        /// </summary>
        internal static void AdjustInsideTileListBasedOnEditorSelected(LabelledType type)
        {
            ToggleLabelledTile(GameStateGameModeEditor.editingPanel.tileSelectorPanel.SelectedTile, type);
        }

        /// <summary>
        /// Toggles the sprite selected in the sprite list editor in the Inside list.
        /// </summary>
        internal static void AdjustInsideTileListBasedOnSpriteEditorSelected()
        {
            ToggleLabelledTile(BaseGame.spriteListEditor.GetSelectedSpriteIndex(), LabelledType.Inside);
        }

        /// <summary>
        /// True when any layer's tile at the tile position carries the label.
        /// </summary>
        internal bool IsLabelledTile(int x, int y, LabelledType type)
        {
            if (!IsTileInBounds(x, y))
            {
                return false;
            }

            for (int layer = 0; layer < LayerCount; layer++)
            {
                if (LabelledTiles[type].Contains(grid[y, x, layer].tileID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes a tile ID, not a position.
        /// </summary>
        internal bool IsMineTile(int tileID)
        {
            return LabelledTiles[LabelledType.Mine].Contains(tileID);
        }

        /// <summary>
        /// A Stone label on any layer at the world point decides the result.
        /// </summary>
        internal bool IsFootstepSoundStone(Point worldPoint)
        {
            return IsLabelledTile(worldPoint.X / actualTileSize, worldPoint.Y / actualTileSize, LabelledType.Stone);
        }
        #endregion

        #region Shops, lights, water
        /// <summary>
        /// Returns the first shop whose ShopID equals homeID, or null.
        /// </summary>
        internal ShopLevelData GetShopData(int homeID)
        {
            return shopsInLevel.Find(shop => shop.ShopID == homeID);
        }

        /// <summary>
        /// The list is cleared first, so a missing file leaves the map with no shops.
        /// </summary>
        internal void LoadShopData()
        {
            shopsInLevel.Clear();
            string filepath = GetExtraFilePath(MapName, Hidden, "_ShopData.xml");
            if (File.Exists(filepath))
            {
                shopDataSerializer = shopDataSerializer ?? new XmlSerializer(typeof(List<ShopLevelData>));
                using (XmlReader reader = XmlReader.Create(filepath))
                {
                    shopsInLevel = (List<ShopLevelData>)shopDataSerializer.Deserialize(reader);
                }
            }
        }

        /// <summary>
        /// With no shops, the file is deleted rather than written as an empty list.
        /// </summary>
        private void SaveShopData()
        {
            string filepath = GetExtraFilePath(MapName, Hidden, "_ShopData.xml");
            if (shopsInLevel.Count == 0)
            {
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                return;
            }

            shopDataSerializer = shopDataSerializer ?? new XmlSerializer(typeof(List<ShopLevelData>));
            using (XmlWriter writer = XmlWriter.Create(filepath, new XmlWriterSettings() { Indent = true }))
            {
                shopDataSerializer.Serialize(writer, shopsInLevel);
            }
        }

        /// <summary>
        /// Loads the level's time of day colours and its placed lights.
        /// </summary>
        internal void LoadLighting()
        {
            GameStatePlayGame.LoadLighting(MapName);
            // From here on, SaveMapExtras writes the lights file, even when it ends up empty.
            lightsLoaded = true;
            Lights.Clear();
            string filepath = GetExtraFilePath(MapName, Hidden, "_Lights.txt");
            if (File.Exists(filepath))
            {
                foreach (string line in File.ReadAllLines(filepath))
                {
                    // One light per line, built by the PlaceableLight string constructor.
                    Lights.Add(new PlaceableLight(line));
                }
            }
        }

        internal void DrawLights(BaseGame game)
        {
            for (int i = 0; i < Lights.Count; i++)
            {
                Lights[i].Draw(game);
            }
        }

        /// <summary>
        /// Draws rivers, then lakes, then waterfalls, and only the polygons whose Bounds touch the
        /// visible area.
        /// </summary>
        internal void DrawWaterForLayer(BaseGame game, Rectangle onscreenBounds)
        {
            foreach (List<Polygon> waterList in new List<Polygon>[] { Rivers, Lakes, Waterfalls })
            {
                foreach (Polygon water in waterList)
                {
                    if (onscreenBounds.Intersects(water.Bounds))
                    {
                        water.Draw(game, true, false, water.HasWidth);
                    }
                }
            }
        }

        /// <summary>
        /// Written as v2_ then x,y,width,speed for each node, then |type|open, and |1 when the
        /// nodes have widths.
        /// </summary>
        private static string PolygonToLine(Polygon polygon)
        {
            StringBuilder str = new StringBuilder("v2_");
            for (int i = 0; i < polygon.Nodes.Count; i++)
            {
                Polygon.Node node = polygon.Nodes[i];
                // The invariant culture keeps a dot as the decimal mark, since commas separate the
                // values. Example: one node at (10, 20) with width 4 and speed 1.5, type 2, open
                // and with widths gives v2_10,20,4,1.5|2|1|1.
                str.Append(i > 0 ? "," : "").Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2},{3}", node.Position.X, node.Position.Y, node.Width, node.Speed));
            }
            str.Append("|" + polygon.Type + "|" + (polygon.Open ? 1 : 0));
            if (polygon.HasWidth)
            {
                str.Append("|1");
            }
            return str.ToString();
        }

        private static Polygon PolygonFromLine(string line)
        {
            // Drops the v2_ prefix, then reads nodes four numbers at a time; a trailing group of
            // fewer than four is ignored. Missing type, open or width sections default to 0, false
            // and false.
            string[] sections = line.Substring(3).Split('|');
            string[] values = sections[0].Split(',');
            Polygon polygon = new Polygon();
            for (int i = 0; i + 3 < values.Length; i += 4)
            {
                polygon.Nodes.Add(new Polygon.Node(new Vector2(ParseInvariant(values[i]), ParseInvariant(values[i + 1])), ParseInvariant(values[i + 2]), ParseInvariant(values[i + 3])));
            }
            polygon.Type = sections.Length > 1 ? int.Parse(sections[1]) : 0;
            polygon.Open = sections.Length > 2 && sections[2] == "1";
            polygon.HasWidth = sections.Length > 3 && sections[3] == "1";
            // The copy works out the node normals
            return new Polygon(polygon);
        }

        private static float ParseInvariant(string value)
        {
            return float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private List<Polygon> LoadPolygons(string filepath)
        {
            List<Polygon> polygons = new List<Polygon>();
            if (File.Exists(filepath))
            {
                foreach (string line in File.ReadAllLines(filepath))
                {
                    // Lines without the v2_ prefix are skipped.
                    if (line.StartsWith("v2_"))
                    {
                        polygons.Add(PolygonFromLine(line));
                    }
                }
            }
            return polygons;
        }

        /// <summary>
        /// An empty list leaves no file behind.
        /// </summary>
        private void SavePolygons(string filepath, List<Polygon> polygons)
        {
            if (polygons.Count == 0)
            {
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                return;
            }
            // Overwrites the file with one line per polygon.
            File.WriteAllLines(filepath, polygons.Select(PolygonToLine));
        }

        /// <summary>
        /// Covers the whole map in world pixels.
        /// </summary>
        private Polygon GetDefaultCloudBoundary()
        {
            return new Polygon(new Rectangle(0, 0, PixelWidth, PixelHeight));
        }

        /// <summary>
        /// Nav comes first because a map without a nav file builds it from layerDepthCollision,
        /// which must already be filled. Only the first boundary polygon is used, and with none the
        /// whole map is the boundary.
        /// </summary>
        private void LoadMapExtras()
        {
            LoadNav();
            LoadShopData();
            List<Polygon> boundary = LoadPolygons(GetBoundaryFilePath(MapName, Hidden));
            CloudBoundary = boundary.Count > 0 ? boundary[0] : GetDefaultCloudBoundary();
            InteriorMasks = LoadPolygons(GetExtraFilePath(MapName, Hidden, "_Interiors.txt"));
            Rivers = LoadPolygons(GetExtraFilePath(MapName, Hidden, "_Rivers.txt"));
            Lakes = LoadPolygons(GetExtraFilePath(MapName, Hidden, "_Lakes.txt"));
            Waterfalls = LoadPolygons(GetExtraFilePath(MapName, Hidden, "_Waterfalls.txt"));
            Editor_LevelWeather.LoadFromFile(this, GetExtraFilePath(MapName, Hidden, "_Weather.txt"));
        }

        private void SaveMapExtras()
        {
            SaveNav();
            SaveShopData();
            // An unedited boundary, the whole map, is not kept
            List<Polygon> boundary = new List<Polygon>();
            // The comparison is on the saved text, so node positions, widths, speeds, type and
            // flags must all match the default for no boundary file to be kept.
            if (CloudBoundary != null && PolygonToLine(CloudBoundary) != PolygonToLine(GetDefaultCloudBoundary()))
            {
                boundary.Add(CloudBoundary);
            }
            SavePolygons(GetBoundaryFilePath(MapName, Hidden), boundary);
            SavePolygons(GetExtraFilePath(MapName, Hidden, "_Interiors.txt"), InteriorMasks);
            SavePolygons(GetExtraFilePath(MapName, Hidden, "_Rivers.txt"), Rivers);
            SavePolygons(GetExtraFilePath(MapName, Hidden, "_Lakes.txt"), Lakes);
            SavePolygons(GetExtraFilePath(MapName, Hidden, "_Waterfalls.txt"), Waterfalls);
            Editor_LevelWeather.SaveToFile(this, GetExtraFilePath(MapName, Hidden, "_Weather.txt"));
            // Lights not loaded yet would save as none
            if (lightsLoaded)
            {
                // One line per light from SaveString, read back line by line in LoadLighting.
                File.WriteAllLines(GetExtraFilePath(MapName, Hidden, "_Lights.txt"), Lights.Select(light => light.SaveString()));
            }
        }
        #endregion
        #endregion
    }
}
