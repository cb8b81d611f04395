/*
 * Shows the editor's current map as a small overview and lets the user drag on it to move the
 * camera. Update follows GameStateGameModeEditor.currentMap and keeps the 200×200 click area and
 * the red view rectangle in minimap pixels, one per tile. While the left button stays held after a
 * press inside the area, Update clamps the drag to the map and moves the camera. DrawChangedMap
 * renders tiles into BaseGame.minimap and clears ChangedMap, and Draw then blits that texture with
 * the outlines.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class Minimap
    {
        public Minimap()
        {

        }

        /// <summary>
        /// Sets both flags so the target is cleared and fully redrawn. Update calls this whenever
        /// the editor switches maps.
        /// </summary>
        public void SetMap(TopDownMap inMap)
        {
            map = inMap;
            ChangedMap = true;
            ClearContents = true;
        }

        /// <summary>
        /// A tile changed: the minimap target is redrawn over its old contents.
        /// </summary>
        public void MapChanged()
        {
            ChangedMap = true;
        }

        /// <summary>
        /// True while the minimap is being dragged or the mouse is over it.
        /// </summary>
        public bool IsUsingMouse()
        {
            return mouseDownInArea || BaseGame.mouseInput.MousePosition.Intersects(maparea);
        }

        public void Update(int xStart, int yStart)
        {
            maparea.X = xStart;
            maparea.Y = yStart;
            maparea.Width = 200;
            maparea.Height = 200;

            if (map != GameStateGameModeEditor.currentMap)
            {
                SetMap(GameStateGameModeEditor.currentMap);
            }

            if (map != null)
            {
                // The view rectangle in tiles, offset to the minimap's screen position. For
                // example, a window X of 640 with 32-pixel tiles gives 20 + xStart.
                currentArea.X = BaseGame.PixelWindowRect.X / map.actualTileSize + xStart;
                currentArea.Y = BaseGame.PixelWindowRect.Y / map.actualTileSize + yStart;
                currentArea.Width = BaseGame.PixelWindowRect.Width / map.actualTileSize;
                currentArea.Height = BaseGame.PixelWindowRect.Height / map.actualTileSize;
            }

            // A drag starts only on a press inside maparea, and it continues until release even if
            // the mouse leaves the area.
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
            {
                if (BaseGame.mouseInput.MousePosition.Intersects(maparea))
                {
                    mouseDownInArea = true;
                }
            }

            if (mouseDownInArea)
            {
                if (!BaseGame.mouseInput.mouseLeftPressed)
                {
                    mouseDownInArea = false;
                }
                else if (map != null)
                {
                    // Minimap-local tile under the mouse, clamped to 0..MapWidth and 0..MapHeight.
                    // The camera midpoint is that tile in pixels plus half the window, so the
                    // view's top-left lands on it; with tile 10, 32-pixel tiles and a 640-wide
                    // window, X becomes 320 + 320 = 640.
                    currentArea.X = BaseGame.mouseInput.MousePosition.X - xStart;
                    currentArea.Y = BaseGame.mouseInput.MousePosition.Y - yStart;


                    if (currentArea.X < 0)
                        currentArea.X = 0;
                    if (currentArea.X > map.MapWidth)
                        currentArea.X = map.MapWidth;

                    if (currentArea.Y < 0)
                        currentArea.Y = 0;
                    if (currentArea.Y > map.MapHeight)
                        currentArea.Y = map.MapHeight;

                    BaseGame.camera.SetNewMidPoint(currentArea.X * map.actualTileSize
                        + BaseGame.PixelWindowRect.Width / 2,
                        currentArea.Y * map.actualTileSize
                        + BaseGame.PixelWindowRect.Height / 2);

                    // Back to screen coordinates so Draw outlines it over the minimap.
                    currentArea.X += xStart;
                    currentArea.Y += yStart;
                }
            }
        }

        public void Draw(BaseGame game, int xStart, int yStart)
        {
            if (map != null)
            {
                // The tiles come from the minimap target, which DrawChangedMap redraws only when
                // the map has changed.
                game.DrawBackgroundTexture(BaseGame.minimap, new Rectangle(xStart, yStart, BaseGame.minimap.Width, BaseGame.minimap.Height), BaseGame.minimap.Bounds, Color.White);
                game.DrawRectOutline(Color.Red, currentArea, 1);
                game.DrawRectOutline(Color.Black, maparea, 1);
            }
        }

        /// <summary>
        /// Draws the map into the minimap target (set by the caller) at one pixel per tile.
        /// </summary>
        public void DrawChangedMap(BaseGame game)
        {
            // Zero offsets because the target is drawn from its own origin.
            int xStart = 0, yStart = 0;
            if (map != null)
            {
                // Samples every second tile and draws each at 2×2 pixels at its own coordinates,
                // so each minimap pixel stands for one tile. An empty base tile (-1) gets only a
                // 1×1 white square. The second pass lays layer 1 over the result.
                for (int y = 0; y < map.MapHeight; y += 2)
                {
                    for (int x = 0; x < map.MapWidth; x += 2)
                    {
                        if (map.grid[y, x, 0].tileID != -1)
                        {
                            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(map.grid[y, x, 0].tileID),
                                new Rectangle(x + xStart, y + yStart, 2, 2), Color.White);
                        }
                        else
                        {
                            game.DrawColoredRectangle(new Rectangle(x + xStart, y + yStart, 1, 1), Color.White);
                        }
                    }
                }
                for (int y = 0; y < map.MapHeight; y += 2)
                {
                    for (int x = 0; x < map.MapWidth; x += 2)
                    {
                        if (map.grid[y, x, 1].tileID != -1)
                        {
                            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(map.grid[y, x, 1].tileID),
                                new Rectangle(x + xStart, y + yStart, 2, 2), Color.White);
                        }
                    }
                }
            }
            // Cleared even when there is no map, so a null map is not retried every frame.
            ChangedMap = false;
        }

        TopDownMap map;

        /// <summary>
        /// ChangedMap asks for the target to be redrawn, ClearContents for it to be cleared first.
        /// </summary>
        public bool ChangedMap = true;
        public bool ClearContents = true;

        /// <summary>
        /// Camera view in minimap screen pixels, outlined in red by Draw.
        /// </summary>
        Rectangle currentArea;

        /// <summary>
        /// Click and hover area, set to 200×200 at the position passed to Update.
        /// </summary>
        public Rectangle maparea;

        /// <summary>
        /// True from a press inside maparea until the left button is released.
        /// </summary>
        bool mouseDownInArea = false;
    }

}
