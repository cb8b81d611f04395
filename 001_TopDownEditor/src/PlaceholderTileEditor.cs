/*
 * Lets the user map each placeholder tile id to a replacement tile and save that mapping. Update
 * reads keys and the mouse wheel, and DrawOverlay draws one of two screens. While tileToConvert is
 * -1 it draws a filtered, scrolling list of mappings; clicking an entry sets tileToConvert, and it
 * then draws a side-by-side picker backed by a TileSelectPanel. Values in
 * PlaceholderToCurrentTiles are a tile id (0 or more), -1 for not yet mapped, IGNORE_VALUE or
 * BLANK_VALUE. List clicks are detected while drawing and written after the draw loop. Ctrl+S
 * saves the mapping and then copies collision and water rectangles onto replacement tiles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    class PlaceholderTileEditor : EditorMode
    {
        /// <summary>
        /// Mapping value set by right-clicking a placeholder in the list; such entries are hidden
        /// unless F3 shows ignored ones.
        /// </summary>
        const int IGNORE_VALUE = -2;
        /// <summary>
        /// Mapping value set by middle-clicking a placeholder; its replacement slot is drawn as a
        /// purple outline, and the entry is hidden like an ignored one unless F3 is on.
        /// </summary>
        public static int BLANK_VALUE = -3;

        PlaceholderTileList placeholderTileList;

        /// <summary>
        /// Horizontal scroll of the list in pixels, moved by one COLUMN_WIDTH per wheel notch;
        /// scrolling down shifts the columns left.
        /// </summary>
        int xOffset;
        bool viewIgnored = false;

        /// <summary>
        /// Placeholder tile id open in the picker; -1 means the list view is active instead.
        /// </summary>
        int tileToConvert = -1;
        TileSelectPanel tileSelectPanel = new TileSelectPanel();
        /// <summary>
        /// Last selection seen from the panel, so the pixel comparison runs only when the selection
        /// changes rather than every frame.
        /// </summary>
        int selectedTile = -1;
        /// <summary>
        /// F4: lets entries that already have a replacement (value 0 or above) be listed; when off,
        /// only negative values show unless viewSameTexture is on.
        /// </summary>
        bool viewConverted = false;
        /// <summary>
        /// F5: lists only mapped entries whose replacement uses the same texture
        /// (OverallImageIndex) as the placeholder.
        /// </summary>
        bool viewSameTexture = false;
        /// <summary>
        /// F6: lists only mapped entries whose replacement comes from a texture whose file path
        /// contains "Placeholder".
        /// </summary>
        bool viewConvertedToPlaceholder = false;
        bool viewUnused;
        /// <summary>
        /// True while the panel's selection is pixel-identical to tileToConvert; cleared when Enter
        /// assigns a tile.
        /// </summary>
        bool match;

        /// <summary>
        /// Spacing between list columns and the wheel scroll step; each column holds a 64-pixel
        /// sprite and a 64-pixel replacement slot starting 80 pixels to its right.
        /// </summary>
        int COLUMN_WIDTH = 150;

        public PlaceholderTileEditor(PlaceholderTileList placeholderTileList)
        {
            this.placeholderTileList = placeholderTileList;
            DrawInWorld = false;
            IsMainViewVisible = false;

            // Places the panel to the right of the two 256-pixel preview boxes, which end at x =
            // 50 + 256 + 10 + 256 = 572.
            tileSelectPanel.MoveBoxPosition(500, 50);
        }

        public override void Update()
        {
            if( BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
            {
                placeholderTileList.SavePlaceholderToCurrentList();
                BaseGame.AddBanner("Saved placeholder to current list");

                // After saving the mapping, copies collision and water shapes onto the assigned
                // replacement tiles and saves those lists too.
                AdjustWaterAndCollisionForConvertedPlaceholder();
            }

            if (tileToConvert != -1)
            {
                tileSelectPanel.Update();
                if (BaseGame.WasKeyPressed_Old(Keys.Escape))
                {
                    tileToConvert = -1;
                }
                // TestTexture reads both textures back with GetData, so it runs only when the
                // selection changes.
                if(tileSelectPanel.GetSelectedTile() != selectedTile)
                {
                    selectedTile = tileSelectPanel.GetSelectedTile();
                    match = TestTexture(tileSelectPanel.GetSelectedTile());
                }
                if( BaseGame.WasKeyPressed_Old(Keys.Enter) )
                {
                    // Enter stores the selection as the placeholder's replacement, overwriting any
                    // earlier value including IGNORE_VALUE or BLANK_VALUE, and returns to the
                    // list.
                    placeholderTileList.PlaceholderToCurrentTiles[tileToConvert] = tileSelectPanel.GetSelectedTile();
                    tileToConvert = -1;
                    match = false;
                }
                if (BaseGame.WasKeyPressed_Old(Keys.F7))
                {
                    // F7 searches the whole selected tilestamp for a pixel-identical tile.
                    TestTilestamp();
                }
            }
            else
            {
                // In list view Escape leaves this editor mode entirely.
                if (BaseGame.WasKeyPressed_Old(Keys.Escape))
                {
                    this.Finished = true;
                }

                if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                {
                    xOffset -= COLUMN_WIDTH;
                }
                else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                {
                    xOffset += COLUMN_WIDTH;
                }

                if (BaseGame.WasKeyPressed_Old(Keys.F3))
                {
                    viewIgnored = !viewIgnored;
                }

                if (BaseGame.WasKeyPressed_Old(Keys.F4))
                {
                    viewConverted = !viewConverted;
                }

                if (BaseGame.WasKeyPressed_Old(Keys.F5))
                {
                    viewSameTexture = !viewSameTexture;
                }

                if (BaseGame.WasKeyPressed_Old(Keys.F6))
                {
                    viewConvertedToPlaceholder = !viewConvertedToPlaceholder;
                }
            }
        }

        /// <summary>
        /// Scans the selected tilestamp row by row, with y outer and x inner, and selects the first
        /// tile whose pixels equal tileToConvert. If none matches, it only shows a red banner.
        /// Changing the selection makes Update recompute match on the next frame.
        /// </summary>
        private void TestTilestamp()
        {
            for (int y = 0; y < tileSelectPanel.SelectedTilestamp.Height; y++)
            {
                for (int x = 0; x < tileSelectPanel.SelectedTilestamp.Width; x++)
                {
                    if (TestTexture(tileSelectPanel.SelectedTilestamp.tileCollection[x, y]))
                    {
                        tileSelectPanel.SetSelectedTile(tileSelectPanel.SelectedTilestamp.tileCollection[x,y]);
                        return;
                    }
                }
            }

            BaseGame.AddBanner("No match found", Color.Red);
        }

        /// <summary>
        /// Compares tileToConvert's sprite with another tile pixel by pixel. Each sprite's source
        /// rectangle is copied out of its background texture, with arrays sized width × height, so
        /// a 32×32 tile gives 1024 colors. A missing tested sprite returns false. Otherwise the
        /// loop walks the tested sprite's array and stops at the first differing color, so two
        /// 32×32 tiles match only if all 1024 colors agree.
        /// </summary>
        private bool TestTexture(int tileToTest)
        {
            Sprite sprite = BaseGame.allSprites.GetExpandedSprite(tileToConvert);
            Sprite testedSprite = BaseGame.allSprites.GetExpandedSprite(tileToTest);

            if(testedSprite == null)
            {
                return false;
            }

            Color[] colors = new Color[sprite.sourceSize.X * sprite.sourceSize.Y];
            BaseGame.GetBackgroundTexture(sprite.OverallImageIndex).GetData(0, sprite.sourcerect, colors, 0, colors.Length);
            Color[] testedColors = new Color[testedSprite.sourceSize.X * testedSprite.sourceSize.Y];
            BaseGame.GetBackgroundTexture(testedSprite.OverallImageIndex).GetData(0, testedSprite.sourcerect, testedColors, 0, testedColors.Length);

            for (int i = 0; i < testedColors.Length; i++)
            {
                if (testedColors[i] != colors[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For every pair whose value is not -1, copies the placeholder's collision rectangle and
        /// water rectangle to the replacement tile, but only where the replacement has none yet, so
        /// existing shapes are never overwritten. Each copied shape adds one to the total, so a
        /// tile that receives both counts twice. Both lists are saved afterwards even when nothing
        /// was copied.
        /// </summary>
        private void AdjustWaterAndCollisionForConvertedPlaceholder()
        {
            int total = 0;
            foreach(KeyValuePair<int, int> pair in placeholderTileList.PlaceholderToCurrentTiles)
            {
                if(TileInfo.CollisionList.TileToRectangleDictionary.ContainsKey(pair.Key) && pair.Value != -1 && !TileInfo.CollisionList.TileToRectangleDictionary.ContainsKey(pair.Value))
                {
                    TileInfo.CollisionList.SetCollisionForTile(pair.Value, TileInfo.CollisionList.TileToRectangleDictionary[pair.Key]);
                    total++;
                }
                if (TileInfo.WaterList.TileToRectangleDictionary.ContainsKey(pair.Key) && pair.Value != -1 && !TileInfo.WaterList.TileToRectangleDictionary.ContainsKey(pair.Value))
                {
                    TileInfo.WaterList.SetCollisionForTile(pair.Value, TileInfo.WaterList.TileToRectangleDictionary[pair.Key]);
                    total++;
                }
            }
            TileInfo.CollisionList.SaveList();
            TileInfo.WaterList.SaveList();
            BaseGame.AddBanner(total +" collisions setup based on placeholder conversion");
        }

        /// <summary>
        /// Shows the picker while a tile is being converted, otherwise the list.
        /// </summary>
        internal override void DrawOverlay(BaseGame game)
        {
            if (tileToConvert != -1)
            {
                DrawTilePicker(game);
            }
            else
            {
                DrawOverallList(game);
            }
        }

        /// <summary>
        /// The left box shows the placeholder and the right box the panel's current choice, both
        /// scaled to 256 pixels; the second starts at x = 50 + 256 + 10 = 316.
        /// </summary>
        private void DrawTilePicker(BaseGame game)
        {
            int size = 256;
            game.DrawRectOutline(Color.White, new Rectangle(50, 50, size, size));
            game.DrawRectOutline(Color.White, new Rectangle(50 + size + 10, 50, size, size));

            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(tileToConvert), new Rectangle(50, 50, size, size), Color.White);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(tileSelectPanel.GetSelectedTile()), new Rectangle(50 + size + 10, 50, size, size), Color.White);

            if(match)
            {
                game.DrawStyledString("MATCH FOUND!!!", new Vector2(10,10), TextStyleEnum.HEADER1, GUI.TextAlignment.CENTER);
            }

            tileSelectPanel.DrawOverlay(game);
        }

        /// <summary>
        /// Draws every mapping that passes the filters as a list that wraps into columns, and also
        /// handles list clicks, since the mouse is tested against the rectangles drawn here.
        /// </summary>
        private void DrawOverallList(BaseGame game)
        {
            Point currentPosition = new Point(30 + xOffset, 30);

            // Edits are recorded here and applied after the loop, so the mapping dictionary is not
            // written while it is being enumerated.
            int toDelete = -1;
            int toBeBlank = -1;

            // Status labels for the four filter toggles, right-aligned 10, 200, 400 and 600 pixels
            // from the right edge.
            game.DrawString("Ignored "+(viewIgnored ? " shown" : "hidden"), new Vector2(BaseGame.GameWindowWidth - 10,5), Color.White, GUI.TextAlignment.RIGHT);
            game.DrawString("Converted " + (viewConverted ? " shown" : "hidden"), new Vector2(BaseGame.GameWindowWidth - 200, 5), Color.White, GUI.TextAlignment.RIGHT);
            game.DrawString("Same " + (viewSameTexture ? " shown" : "hidden"), new Vector2(BaseGame.GameWindowWidth - 400, 5), Color.White, GUI.TextAlignment.RIGHT);
            game.DrawString("Converted to PH " + (viewConvertedToPlaceholder ? " shown" : "hidden"), new Vector2(BaseGame.GameWindowWidth - 600, 5), Color.White, GUI.TextAlignment.RIGHT);

            Vector2 hoverPosition = Vector2.Zero;
            string hoverString = "";
            int count = 0;
            foreach (KeyValuePair<int, int> pair in placeholderTileList.PlaceholderToCurrentTiles)
            {
                // Filters are nested, and every condition must pass. Ignored and blank entries
                // need F3 to be shown.
                if(viewIgnored || (pair.Value != IGNORE_VALUE && pair.Value != BLANK_VALUE))
                {
                    // With F5 on, only mapped entries that share the placeholder's texture index
                    // pass; negative values fail.
                    if (!viewSameTexture || (pair.Value >= 0 && BaseGame.allSprites.GetExpandedSprite(pair.Key).OverallImageIndex == BaseGame.allSprites.GetExpandedSprite(pair.Value).OverallImageIndex))
                    {
                        // Mapped entries show only when F4 or F5 is on; unmapped, ignored and
                        // blank entries always reach the next test.
                        if (viewSameTexture || viewConverted || pair.Value < 0)
                        {
                            if (!viewConvertedToPlaceholder || (pair.Value >= 0 && BaseGame.GetTexture(BaseGame.allSprites.GetExpandedSprite(pair.Value).OverallImageIndex).FilePath.Contains("Placeholder")))
                            {
                                // Unless viewUnused is set, an entry must appear in the tile
                                // analysis; it must also have a nonzero total count across the
                                // analysed maps.
                                if (viewUnused || GameStateGameModeEditor.TileAnalysis.ContainsKey(pair.Key))
                                {
                                    if(GetTileCount(pair.Key, GameStateGameModeEditor.TileAnalysis[pair.Key]) != 0)
                                    {
                                        Rectangle rect = new Rectangle(currentPosition, new Point(64));
                                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(pair.Key), rect, Color.White);
                                        // Hovering the placeholder sprite outlines it, shows its
                                        // texture name and id 20 pixels above the cursor, and
                                        // records a right-click (ignore) or middle-press (blank).
                                        if (rect.Intersects(BaseGame.mouseInput.MousePosition))
                                        {
                                            game.DrawRectOutline(Color.White, rect);
                                            hoverString = BaseGame.allSprites.GetExpandedSprite(pair.Key).GetTextureName() + " " + pair.Key;
                                            hoverPosition = new Vector2(BaseGame.mouseInput.MousePosition.X, BaseGame.mouseInput.MousePosition.Y - 20);

                                            if (GameStateGameModeEditor.TileAnalysis.ContainsKey(pair.Key))
                                            {
                                                count = GetTileCount(pair.Key, GameStateGameModeEditor.TileAnalysis[pair.Key]);
                                            }

                                            if (BaseGame.mouseInput.mouseRightClickedOnScreen)
                                            {
                                                toDelete = pair.Key;
                                            }
                                            if (BaseGame.mouseInput.mouseMiddlePressed)
                                            {
                                                toBeBlank = pair.Key;
                                            }
                                        }
                                        // Clicking the replacement slot, 80 pixels to the right,
                                        // opens the picker for this placeholder.
                                        game.DrawString(">", new Vector2(currentPosition.X + 70, currentPosition.Y + 20), Color.White);
                                        Rectangle replacementRect = new Rectangle(currentPosition + new Point(80, 0), new Point(64));
                                        if (replacementRect.Intersects(BaseGame.mouseInput.MousePosition))
                                        {
                                            game.DrawRectOutline(Color.White, replacementRect);
                                            if (pair.Value >= 0)
                                            {
                                                // The hover text names the replacement's texture but
                                                // still shows the placeholder's id.
                                                hoverString = BaseGame.allSprites.GetExpandedSprite(pair.Value).GetTextureName() + " " + pair.Key;
                                                hoverPosition = new Vector2(BaseGame.mouseInput.MousePosition.X, BaseGame.mouseInput.MousePosition.Y - 20);
                                            }

                                            if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                                            {
                                                tileToConvert = pair.Key;
                                            }
                                        }

                                        // Unmapped slots are drawn as outlines: purple for blank,
                                        // red for -1 tiles that are in the analysis, and dark red
                                        // for the rest, such as IGNORE_VALUE.
                                        if (pair.Value >= 0)
                                        {
                                            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(pair.Value), replacementRect, Color.White);
                                        }
                                        else
                                        {
                                            if (pair.Value == BLANK_VALUE)
                                            {
                                                game.DrawRectOutline(Color.Purple, replacementRect, 8);
                                            }
                                            else if (pair.Value == -1 && GameStateGameModeEditor.TileAnalysis.ContainsKey(pair.Key))
                                            {
                                                game.DrawRectOutline(Color.Red, replacementRect, 5);
                                            }
                                            else
                                            {
                                                game.DrawRectOutline(Color.DarkRed, replacementRect, 5);
                                            }
                                        }

                                        currentPosition.Y += 70;
                                        // Wraps once the next entry would start below the window
                                        // height minus one sprite. With a 720-pixel window the
                                        // limit is 656, so entries at y = 30 through 590 fit; the
                                        // tenth would start at 660, so it goes to the top of a new
                                        // column instead.
                                        if (currentPosition.Y > BaseGame.GameWindowHeight - 64)
                                        {
                                            currentPosition.Y = 30;
                                            currentPosition.X += COLUMN_WIDTH;

                                            // Divider drawn 2 pixels left of the new column.
                                            game.DrawLine(Color.Black, new Vector2(currentPosition.X - 2, 0), new Vector2(currentPosition.X - 2, BaseGame.GameWindowHeight), 2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (hoverString != "")
            {
                game.DrawString(hoverString, hoverPosition, Color.White);
            }

            // The total use count for the hovered placeholder is drawn 30 pixels above the hover
            // text.
            if (count > 0)
            {
                game.DrawStyledString(count + " tiles", hoverPosition + new Vector2(0, -30), TextStyleEnum.HEADER2, GUI.TextAlignment.CENTER);
            }

            if (toDelete != -1)
            {
                // Right-click marks the entry ignored, which hides it from the next frame unless
                // F3 is on.
                placeholderTileList.PlaceholderToCurrentTiles[toDelete] = IGNORE_VALUE;
            }
            if (toBeBlank != -1)
            {
                placeholderTileList.PlaceholderToCurrentTiles[toBeBlank] = BLANK_VALUE;
            }
        }

        Dictionary<int, int> tilecountlookup = new Dictionary<int, int>();
        /// <summary>
        /// Sums a tile's per-map counts and caches the total by tile id for the life of this
        /// editor. Later calls return the cached value and ignore countsPerMap; for example, counts
        /// of 3 and 5 give 8, summed once.
        /// </summary>
        private int GetTileCount(int id, Dictionary<int, int> countsPerMap)
        {
            if (tilecountlookup.ContainsKey(id))
            {
                return tilecountlookup[id];
            }

            int count = 0;
            foreach (KeyValuePair<int, int> pair in countsPerMap)
            {
                count += pair.Value;
            }
            tilecountlookup.Add(id, count);
            return count;
        }
    }
}
