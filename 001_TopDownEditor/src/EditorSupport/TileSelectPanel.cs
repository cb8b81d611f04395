using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    /// <summary>
    /// The tile picker. Unfiltered it fills the screen with every live tile sprite to click one.
    /// Filtered by tile stamp it is a box showing one of the sprite list's tile stamps, where a
    /// click picks one tile and a drag picks a block to paint with; the map around the box still
    /// takes the mouse. The button at the top switches between the two.
    /// </summary>
    class TileSelectPanel
    {
        const int TILE_SPACE = TileStamp.TILE_SIZE + 4;
        const int HEADER_HEIGHT = 30;
        const int PADDING = 5;
        const int MIN_BOX_WIDTH = 320;

        public bool FilterByTileStamp;

        int selectedTile = 0;
        int currentStamp = 0;
        int scrollRow = 0;
        int hoveredTile = -1;
        Point boxPosition = new Point(20, 80);
        Point? dragOffset;
        List<int> tiles = new List<int>();

        GUIControlButton filterButton = new GUIControlButton(new Rectangle(0, 0, 120, 22), "Tile Stamps", TextLocation.MiddleMiddle);
        GUIControlButton prevButton = new GUIControlButton(new Rectangle(0, 0, 22, 22), "<", TextLocation.MiddleMiddle);
        GUIControlButton nextButton = new GUIControlButton(new Rectangle(0, 0, 22, 22), ">", TextLocation.MiddleMiddle);

        public TileSelectPanel()
        {
            filterButton.Clicked += delegate { FilterByTileStamp = !FilterByTileStamp; };
            prevButton.Clicked += delegate { ChangeStamp(-1); };
            nextButton.Clicked += delegate { ChangeStamp(1); };
        }

        /// <summary>
        /// The shown stamp, whose selected block is painted when more than one tile is selected;
        /// null when the sprite list has no stamps.
        /// </summary>
        public TileStamp SelectedTilestamp
        {
            get
            {
                List<TileStamp> stamps = BaseGame.allSprites.TileStamps;
                if (stamps.Count == 0)
                {
                    return null;
                }
                if (currentStamp >= stamps.Count)
                {
                    currentStamp = stamps.Count - 1;
                }
                return stamps[currentStamp];
            }
        }

        /// <summary>
        /// True when filtered by stamp and the mouse is outside the box, so the map can be painted.
        /// </summary>
        public bool CanMouseBeUsed
        {
            get { return FilterByTileStamp && !GetBoxRect().Contains(BaseGame.mouseInput.MousePosition.Location) && dragOffset == null; }
        }

        /// <summary>
        /// The picked tile, an expanded sprite index as the map grid holds.
        /// </summary>
        public int GetSelectedTile()
        {
            return selectedTile;
        }

        /// <summary>
        /// Picks the tile and scrolls the full screen list to show it.
        /// </summary>
        public void SetSelectedTile(int tileID)
        {
            selectedTile = tileID;
            RefreshTiles();
            int index = tiles.IndexOf(tileID);
            if (index != -1)
            {
                scrollRow = index / GetColumns();
            }
        }

        public void MoveBoxPosition(int x, int y)
        {
            boxPosition = new Point(x, y);
        }

        /// <summary>
        /// Called as the picker opens: the tile list is rebuilt, as sprites may have been added,
        /// and the picked tile scrolled into view.
        /// </summary>
        public void InitForUse()
        {
            SetSelectedTile(selectedTile);
        }

        /// <summary>
        /// Called as the picker closes. A block being dragged in the stamp is kept as selected; a
        /// box being moved is let go.
        /// </summary>
        public void LeavingPanel()
        {
            dragOffset = null;
            hoveredTile = -1;
        }

        void RefreshTiles()
        {
            tiles.Clear();
            for (int i = 0; i < BaseGame.allSprites.expandedSprites.Count; i++)
            {
                if (!BaseGame.allSprites.expandedSprites[i].Dead)
                {
                    tiles.Add(i);
                }
            }
        }

        void ChangeStamp(int change)
        {
            int count = BaseGame.allSprites.TileStamps.Count;
            if (count > 0)
            {
                SelectedTilestamp.ClearSelected();
                currentStamp = (currentStamp + change + count) % count;
            }
        }

        int GetColumns()
        {
            return System.Math.Max(1, (BaseGame.GameWindowWidth - 2 * PADDING) / TILE_SPACE);
        }

        Rectangle GetBoxRect()
        {
            TileStamp stamp = SelectedTilestamp;
            int width = stamp == null ? MIN_BOX_WIDTH : System.Math.Max(MIN_BOX_WIDTH, stamp.Width * TileStamp.TILE_SIZE + 2 * PADDING);
            int height = HEADER_HEIGHT + PADDING + (stamp == null ? TileStamp.TILE_SIZE : stamp.Height * TileStamp.TILE_SIZE);
            return new Rectangle(boxPosition.X, boxPosition.Y, width, height);
        }

        Point GetStampLocation()
        {
            return new Point(boxPosition.X + PADDING, boxPosition.Y + HEADER_HEIGHT);
        }

        /// <summary>
        /// Places the buttons for the current view: in the box's header when filtered, otherwise
        /// at the top of the screen.
        /// </summary>
        void PlaceButtons()
        {
            if (FilterByTileStamp)
            {
                Rectangle box = GetBoxRect();
                filterButton.SetName("All Tiles");
                filterButton.UpdateLocation(box.Right - 125, box.Y + 4);
                prevButton.UpdateLocation(box.X + PADDING, box.Y + 4);
                nextButton.UpdateLocation(box.X + PADDING + 26, box.Y + 4);
            }
            else
            {
                filterButton.SetName("Tile Stamps");
                filterButton.UpdateLocation(PADDING, PADDING);
            }
        }

        public void Update()
        {
            PlaceButtons();
            bool wasFiltered = FilterByTileStamp;
            filterButton.Update();
            if (wasFiltered != FilterByTileStamp)
            {
                return;
            }

            Point mouse = BaseGame.mouseInput.MousePosition.Location;
            if (FilterByTileStamp)
            {
                prevButton.Update();
                nextButton.Update();

                Rectangle box = GetBoxRect();
                Rectangle header = new Rectangle(box.X + 60, box.Y, box.Width - 190, HEADER_HEIGHT);
                // The header's free middle drags the box.
                if (BaseGame.mouseInput.MouseLeftButtonJustPressed && header.Contains(mouse))
                {
                    dragOffset = mouse - boxPosition;
                }
                if (dragOffset != null)
                {
                    if (BaseGame.mouseInput.mouseLeftPressed)
                    {
                        MoveBoxPosition(mouse.X - dragOffset.Value.X, mouse.Y - dragOffset.Value.Y);
                    }
                    else
                    {
                        dragOffset = null;
                    }
                    return;
                }

                if (box.Contains(mouse))
                {
                    int wheel = BaseGame.mouseInput.GetScrollWheelDifference();
                    if (wheel != 0)
                    {
                        ChangeStamp(-wheel);
                    }
                }

                TileStamp stamp = SelectedTilestamp;
                if (stamp != null)
                {
                    Point location = GetStampLocation();
                    stamp.Update(location.X, location.Y);
                    // One cell picked is the single tile to paint with.
                    int[,] picked = stamp.GetTilesToPlaceInRelativeLocations();
                    if (picked.Length == 1 && picked[0, 0] != -1)
                    {
                        selectedTile = picked[0, 0];
                    }
                }
            }
            else
            {
                if (tiles.Count == 0)
                {
                    RefreshTiles();
                }
                int columns = GetColumns();
                int rows = (tiles.Count + columns - 1) / columns;
                scrollRow = MathHelper.Clamp(scrollRow - BaseGame.mouseInput.GetScrollWheelDifference() * 3, 0, System.Math.Max(0, rows - 1));

                hoveredTile = -1;
                for (int i = scrollRow * columns; i < tiles.Count; i++)
                {
                    Rectangle dest = GetFullScreenRect(i - scrollRow * columns, columns);
                    if (dest.Y > BaseGame.GameWindowHeight)
                    {
                        break;
                    }
                    if (dest.Contains(mouse))
                    {
                        hoveredTile = tiles[i];
                    }
                }

                // Picking a single tile drops any block picked in a stamp.
                if (hoveredTile != -1 && BaseGame.mouseInput.mouseLeftClicked)
                {
                    selectedTile = hoveredTile;
                    SelectedTilestamp?.ClearSelected();
                }
            }
        }

        Rectangle GetFullScreenRect(int index, int columns)
        {
            return new Rectangle(PADDING + (index % columns) * TILE_SPACE, HEADER_HEIGHT + PADDING + (index / columns) * TILE_SPACE, TileStamp.TILE_SIZE, TileStamp.TILE_SIZE);
        }

        public void DrawOverlay(BaseGame game)
        {
            PlaceButtons();
            if (FilterByTileStamp)
            {
                Rectangle box = GetBoxRect();
                game.DrawColoredRectangle(box, Color.Black * 0.8f);
                game.DrawRectOutline(Color.White, box, 1);
                prevButton.Draw(game);
                nextButton.Draw(game);

                TileStamp stamp = SelectedTilestamp;
                if (stamp == null)
                {
                    game.DrawString("No tile stamps", new Vector2(box.X + 60, box.Y + 6), Color.White);
                }
                else
                {
                    game.DrawString("Stamp " + (currentStamp + 1) + "/" + BaseGame.allSprites.TileStamps.Count, new Vector2(box.X + 60, box.Y + 6), Color.White);
                    stamp.Draw(game, GetStampLocation(), Color.White, true, TileStamp.TILE_SIZE);
                }
            }
            else
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.85f);
                game.DrawString("Click a tile to pick it, scroll to see more", new Vector2(140, PADDING + 3), Color.White);

                int columns = GetColumns();
                for (int i = scrollRow * columns; i < tiles.Count; i++)
                {
                    Rectangle dest = GetFullScreenRect(i - scrollRow * columns, columns);
                    if (dest.Y > BaseGame.GameWindowHeight)
                    {
                        break;
                    }
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(tiles[i]), dest, Color.White);
                    if (tiles[i] == selectedTile)
                    {
                        game.DrawRectOutline(Color.Gold, dest, 2);
                    }
                    else if (tiles[i] == hoveredTile)
                    {
                        game.DrawRectOutline(Color.White, dest, 1);
                    }
                }
            }
            filterButton.Draw(game);
        }
    }
}
