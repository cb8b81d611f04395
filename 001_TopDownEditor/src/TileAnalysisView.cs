/*
 * Shows every tile in the editor's tile analysis as a scrollable grid with its total use count.
 * Placeholder tiles are outlined by whether they have been mapped yet, and hovering a tile lists
 * its count per level. The constructor copies and sorts GameStateGameModeEditor.TileAnalysis into
 * sortedData once, so this instance does not show later changes to the analysis. Update only
 * scrolls or exits; DrawOverlay does the layout and hover detection each frame.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    class TileAnalysisView : EditorMode
    {
        /// <summary>
        /// Vertical distance between grid rows, also used as the wheel scroll step.
        /// </summary>
        int COLUMN_HEIGHT = 80;
        /// <summary>
        /// Each item pairs a tile id with its per-map counts (map id to count), kept in display
        /// order.
        /// </summary>
        List<Tuple<int, Dictionary<int, int>>> sortedData = new List<Tuple<int, Dictionary<int, int>>>();
        int yoffset;

        public TileAnalysisView()
        {
            foreach (KeyValuePair<int, Dictionary<int, int>> pair in GameStateGameModeEditor.TileAnalysis)
            {
                sortedData.Add(new Tuple<int, Dictionary<int, int>>(pair.Key, pair.Value));
            }

            // Placeholder and dead tiles sort first, then by total uses descending.
            sortedData = sortedData.OrderByDescending(i => i.Item1 != -1 && (BaseGame.GetTexture(BaseGame.allSprites.GetExpandedSprite(i.Item1).OverallImageIndex).FilePath.Contains("Placeholder") || BaseGame.allSprites.GetExpandedSprite(i.Item1).Dead)).ThenByDescending(i => GetTileCount(i.Item1, i.Item2)).ToList();

            DrawInWorld = false;
            IsMainViewVisible = false;
        }

        public override void Update()
        {
            if(BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                Finished = true;
            }

            // Each wheel notch moves the grid by one row; a negative yoffset pushes rows above the
            // top of the window.
            if(BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                yoffset -= COLUMN_HEIGHT;
            }
            else if(BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                yoffset += COLUMN_HEIGHT;
            }
        }
        /// <summary>
        /// Filled by GetTileCount.
        /// </summary>
        Dictionary<int, int> tilecountlookup = new Dictionary<int, int>();

        internal override void DrawOverlay(BaseGame game)
        {
            Point pos = new Point(30, 30 + yoffset);

            Vector2 hoverpos = Vector2.Zero;
            Dictionary<int, int> thePerMapCountForHoverTile = null;
            int hoveredTile = -1;

            // Only placeholder tiles drawn this frame are summed, since rows above the window are
            // skipped and the loop stops below it.
            int total = 0;
            foreach (Tuple<int, Dictionary<int, int>> pair in sortedData)
            {
                // Rows above the window are not drawn but still advance the layout.
                if (pos.Y >= 0)
                {
                    Rectangle rect = new Rectangle(pos, new Point(64));

                    if (rect.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        thePerMapCountForHoverTile = pair.Item2;
                        hoveredTile = pair.Item1;
                    }

                    if (BaseGame.allSprites.GetExpandedSprite(pair.Item1) != null)
                    {
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(pair.Item1), rect, Color.White);
                    }

                    game.DrawSmallString(GetTileCount(pair.Item1, pair.Item2)+"x", new Vector2(rect.Center.X, rect.Bottom + 5), Color.White, true);

                    if (pair.Item1 != -1 && BaseGame.GetTexture(BaseGame.allSprites.GetExpandedSprite(pair.Item1).OverallImageIndex).FilePath.Contains("Placeholder"))
                    {
                        if (GameStateGameModeEditor.editorTileState.placeholderTileList.PlaceholderToCurrentTiles.ContainsKey(pair.Item1))
                        {
                            // Outline thickness shows mapping state: 3 while the value is -1, 8
                            // once it holds any other value.
                            game.DrawRectOutline(Color.Red, rect, GameStateGameModeEditor.editorTileState.placeholderTileList.PlaceholderToCurrentTiles[pair.Item1] == -1?3:8);
                            total += GetTileCount(pair.Item1, pair.Item2);
                        }
                        else
                        {
                            // Raised for a placeholder tile with no mapping entry, on every frame
                            // that tile is drawn.
                            BaseGame.AddBanner("Unexpected missing?" + pair.Item1);
                        }
                    }
                }

                // Cells are 70 pixels apart; a row wraps once x passes the window width minus 64,
                // and drawing stops once a row starts below the window.
                pos.X += 70;
                if (pos.X > BaseGame.GameWindowWidth - 64)
                {
                    pos.Y += COLUMN_HEIGHT;
                    pos.X = 30;
                }
                if(pos.Y > BaseGame.GameWindowHeight)
                {
                    break;
                }
            }

            game.DrawStyledString(total + " Placeholder Tiles found", BaseGame.GameWindowRect.Center.ToVector2(), TextStyleEnum.HEADER2, GUI.TextAlignment.CENTER);

            if (thePerMapCountForHoverTile != null)
            {
                // Puts the panel on the half of the screen away from the cursor: at mid-width when
                // the mouse is left of centre, otherwise at x = 10.
                int xbase = (BaseGame.GameWindowWidth / 2) > BaseGame.mouseInput.MousePosition.X ? (BaseGame.GameWindowWidth/2):10;

                int currentOffset = 20;
                // The box grows 30 pixels per map line plus 40 for the tile line and padding, so 3
                // maps give 130.
                game.DrawColoredRectangle(new Rectangle(xbase - 5, currentOffset - 5, 500, thePerMapCountForHoverTile.Count * 30 + 40), Color.White);
                foreach (KeyValuePair<int, int> pair in thePerMapCountForHoverTile)
                {
                    // Map ids not in the current overview's MapLookup are labelled INTERIOR.
                    if(GameStateGameModeEditor.currentOverview.MapLookup.ContainsKey(pair.Key))
                    {
                        game.DrawString("Level " + GameStateGameModeEditor.currentOverview.MapLookup[pair.Key].LevelName + " has " + pair.Value + " of this tile", new Vector2(xbase, currentOffset), Color.Black);
                    }
                    else
                    {
                        game.DrawString("INTERIOR has " + pair.Value + " of this tile", new Vector2(xbase, currentOffset), Color.Black);
                    }

                    currentOffset += 30;
                }
                if (hoveredTile >= 0)
                {
                    game.DrawString(hoveredTile + " " + BaseGame.GetTexture(BaseGame.allSprites.GetExpandedSprite(hoveredTile).OverallImageIndex).FilePath, new Vector2( xbase, currentOffset), Color.Black);
                }
            }
        }

        /// <summary>
        /// The first call for an id sums its per-map counts, and later calls return the stored
        /// total. The constructor's sort calls this for every tile, so the cache is full before
        /// drawing.
        /// </summary>
        private int GetTileCount(int id, Dictionary<int, int> perMapCounts)
        {
            if (tilecountlookup.ContainsKey(id))
            {
                return tilecountlookup[id];
            }

            int count = 0;
            foreach (KeyValuePair<int, int> pair in perMapCounts)
            {
                count += pair.Value;
            }
            tilecountlookup.Add(id, count);
            return count;
        }
    }
}
