/*
 * Editor panel that shows the live sprites as a scrolling grid of 32-pixel previews, four per row,
 * optionally narrowed to one tag picked from a dropdown. filteredSprites holds the expanded-sprite
 * indices that pass the filter, and destRects holds one screen rectangle per grid position.
 * Position i in both lists describes the same preview, so SelectedTile and mousePreview are grid
 * positions, not sprite indices. Scrolling and dropdown changes recompute the rectangles' Y values
 * and the clip rectangle through ChangeYStart and ChangedScrollPosition, and GetTile turns the
 * selection into a sprite index for painting.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    public class PanelTileSelector : PanelBase
    {
        /// <summary>
        /// Grid position of the chosen preview, -1 for none; GetTile maps it back through
        /// filteredSprites.
        /// </summary>
        public int SelectedTile=-1;
        /// <summary>
        /// Visible height of the grid area in pixels; the clip rectangle, the scroll clamp and the
        /// reported panel height all use it.
        /// </summary>
        private static int MAX_PANEL_HEIGHT = 250;
        /// <summary>
        /// Grid position under the cursor, -1 when none; recomputed on every Update while expanded.
        /// </summary>
        private int mousePreview=-1;
        private static int PreviewTileSize = 32;
        private static int TilesPerRow = 4;
        private static int WidthSpacePerTile = 36;
        private static int HeightSpacePerRow = 50;
        private MonoProtoFramework.GUI.GUIControlScrollBar scrollbar;
        private MonoProtoFramework.GUI.GUIControlDropdown tagFilterDropdown;
        /// <summary>
        /// Holds one rectangle per expanded sprite, not per filtered one, so it has room for any
        /// filter result; only the first filteredSprites.Count entries are drawn or hit-tested.
        /// </summary>
        public List<Rectangle> destRects = new List<Rectangle>();
        public List<int> filteredSprites = new List<int>();
        /// <summary>
        /// Tag indices a sprite must match one of; empty means no tag filter, and the dropdown only
        /// ever puts one tag here.
        /// </summary>
        public List<int> enabledTags = new List<int>();

        private Rectangle scissorRect;

        public PanelTileSelector(int x, int y) : base(x, y, "Tile Selector")
        {
            // Lays out the grid from the panel's corner: position i sits in row i / 4 and column i
            // % 4, so i = 5 lands at (x + 36, y + 50).
            for (int i = 0; i < BaseGame.allSprites.expandedSprites.Count; i++)
            {
                var newY = y + i / TilesPerRow * HeightSpacePerRow;
                destRects.Add(new Rectangle(x + (i % TilesPerRow) * WidthSpacePerTile, newY, PreviewTileSize, PreviewTileSize));
            }

            scrollbar = new MonoProtoFramework.GUI.GUIControlScrollBar(new Rectangle(x + EditorPanel.PANEL_WIDTH-15, y, 15, MAX_PANEL_HEIGHT), 15);
            scrollbar.ChangedScrollPosition += ChangedScrollPosition;
            tagFilterDropdown = new MonoProtoFramework.GUI.GUIControlDropdown(new Rectangle(x, y + HeaderButton.GetHeight(), EditorPanel.CONTROL_WIDTH, 30), "Tags To Filter", BaseGame.allSprites.tagNames.ToArray(), 0);
            tagFilterDropdown.HideDropDownOnClick = true;
            tagFilterDropdown.ChangedIndex += i => ChangedFilterIndex();
            tagFilterDropdown.ChangedDropDown += ChangedDropDown;
            // ChangeYStart reads the last rectangle in destRects, so it runs only after the loop
            // above has filled the list.
            ChangeYStart();

            RefreshFilteredSprites();
        }

        private void ChangedFilterIndex()
        {
            // Choosing a tag replaces the filter with that single tag rather than adding to it.
            enabledTags.Clear();
            enabledTags.Add(tagFilterDropdown.Index);
            RefreshFilteredSprites();
        }

        private void ChangedDropDown()
        {
            ChangeYStart();
        }

        /// <summary>
        /// Rebuilds the list of passing expanded-sprite indices in list order; grid positions are
        /// recomputed from scratch each time.
        /// </summary>
        private void RefreshFilteredSprites()
        {
            filteredSprites.Clear();
            for (int i = 0; i < BaseGame.allSprites.expandedSprites.Count; i++)
            {
                if (IsSpriteInFilter(BaseGame.allSprites.expandedSprites[i]))
                {
                    filteredSprites.Add(i);
                }
            }
        }

        /// <summary>
        /// Dead sprites are always hidden. With no enabled tags every other sprite passes;
        /// otherwise a sprite passes when its Tags contains any enabled tag, and a null Tags list
        /// never passes.
        /// </summary>
        private bool IsSpriteInFilter(MonoProtoFramework.Sprite sprite)
        {
            if (sprite.Dead)
            {
                return false;
            }
            if (enabledTags.Count > 0)
            {
                for (int i = 0; i < enabledTags.Count; i++)
                {
                    if (sprite.Tags != null && sprite.Tags.Contains(enabledTags[i]))
                    {
                        return true;
                    }
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        private void ChangedScrollPosition()
        {
            int yoffset = HeaderButton.Location.Height + scrollbar.OffsetPixels;
            var contentsHeight = GetActualPanelContentsHeight();

            // Keeps the grid's bottom from rising above the bottom of the visible area: with a
            // 30-pixel header and 400 pixels of contents the bound is 30 + 250 - 400 = -120, so
            // any smaller yoffset is raised to -120.
            if (yoffset + contentsHeight < HeaderButton.Location.Height + MAX_PANEL_HEIGHT)
            {
                yoffset = HeaderButton.Location.Height + MAX_PANEL_HEIGHT - contentsHeight;
            }

            UpdateOffsetForControls(yoffset);
        }

        private void UpdateOffsetForControls(int yoffset)
        {
            // Only Y changes: each rectangle's row (i / 4) times 50, plus the header's bottom and
            // yoffset, gives its new top, while X keeps the column from layout.
            for (int i = 0; i < destRects.Count; i++)
            {
                destRects[i] = new Rectangle(destRects[i].X, HeaderButton.Location.Y+ HeaderButton.Location.Height + i / TilesPerRow * HeightSpacePerRow + yoffset, destRects[i].Width, destRects[i].Height);
            }
        }

        /// <summary>
        /// Recomputes the grid rows and the clip rectangle below the header; it runs after the
        /// header moves or the dropdown opens or closes.
        /// </summary>
        internal override void ChangeYStart()
        {
            ChangedScrollPosition();
            scissorRect.X = HeaderButton.Location.X;
            scissorRect.Y = HeaderButton.Location.Y + HeaderButton.Location.Height;
            scissorRect.Width = HeaderButton.Location.Width;
            // The clip height reaches down to the last rectangle's top, but never more than 250
            // pixels.
            scissorRect.Height = Math.Min(destRects[destRects.Count - 1].Y - HeaderButton.Location.Y - HeaderButton.Location.Height, MAX_PANEL_HEIGHT);
            if (scissorRect.Height < 0)
            {
                System.Diagnostics.Debugger.Break();
            }
            scrollbar.UpdateLocation(HeaderButton.Location.X+EditorPanel.PANEL_WIDTH - 15, HeaderButton.Location.Y + HeaderButton.Location.Height);
        }

        public override void Draw(BaseGame game)
        {
            if (!IsExpanded)
            {
                base.Draw(game);
                return;
            }
            HeaderButton.Draw(game, null);
            // Everything drawn after this is clipped to scissorRect until
            // EndScissorRectAndReturnToNormal.
            game.SetupScissorRect(scissorRect);
            base.Draw(game);
            if (mousePreview!=-1)
            {
                // The hover and selection frames are drawn before the sprites as rectangles 2
                // pixels larger on each side, so they show as borders around the previews.
                game.DrawColoredRectangle(new Rectangle(destRects[mousePreview].X - 2, destRects[mousePreview].Y - 2, destRects[mousePreview].Width + 4, destRects[mousePreview].Height + 4), Color.White);
            }
            if (SelectedTile != -1)
            {
                game.DrawColoredRectangle(new Rectangle(destRects[SelectedTile].X - 2, destRects[SelectedTile].Y - 2, destRects[SelectedTile].Width + 4, destRects[SelectedTile].Height + 4), Color.Yellow);
            }

            for (int i = 0; i < filteredSprites.Count; i++)
            {
                // Rows grow downward with i, so the first rectangle past the visible bottom ends
                // the loop, while ones scrolled above the header are skipped.
                if(destRects[i].Y> HeaderButton.Location.Y + HeaderButton.Location.Height+MAX_PANEL_HEIGHT)
                {
                    break;
                }
                if(destRects[i].Y< HeaderButton.Location.Y)
                {
                    continue;
                }
                game.DrawSprite(BaseGame.allSprites.expandedSprites[filteredSprites[i]], destRects[i], Color.White);
            }
            // The scrollbar only appears once its panel height exceeds the 250-pixel view.
            if (scrollbar.panelHeight > MAX_PANEL_HEIGHT)
            {
                scrollbar.Draw(game);
            }
            game.EndScissorRectAndReturnToNormal();
        }

        public override void Update(int startY)
        {
            base.Update(startY);
            if (IsExpanded)
            {
                mousePreview = -1;
                for (int i = 0; i < filteredSprites.Count; i++)
                {
                    // The cursor must also be inside the clip area, so previews scrolled out of
                    // view cannot be hovered.
                    if (destRects[i].Intersects(BaseGame.mouseInput.MousePosition) && scissorRect.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        mousePreview = i;
                        break;
                    }
                }
                if (mousePreview != -1)
                {
                    if (BaseGame.mouseInput.mouseLeftClicked || BaseGame.WasButtonPressed(Buttons.A))
                    {
                        SelectedTile = mousePreview;
                    }
                    // Right click or Y opens the sprite list editor on the hovered sprite, passing
                    // its expanded-sprite index rather than its grid position.
                    if (BaseGame.mouseInput.mouseRightClicked || BaseGame.WasButtonPressed(Buttons.Y))
                    {
                        BaseGame.ToggleSpriteListEditorMode();
                        BaseGame.spriteListEditor.SwitchToSprite(filteredSprites[mousePreview]);
                    }
                }
                if (scissorRect.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    // The scrollbar only takes input while the cursor is over the grid.
                    scrollbar.Update(GetActualPanelContentsHeight(), MAX_PANEL_HEIGHT);
                }
            }
        }

        /// <summary>
        /// Total height of the panel's controls plus the grid, used for the scroll clamp and the
        /// scrollbar range; with 9 sprites the grid adds (9 + 3) / 4 = 3 rows, 150 pixels.
        /// </summary>
        private int GetActualPanelContentsHeight()
        {
            int panelHeight = 0;
            for (int i = 0; i < UIControls.Count; i++)
            {
                panelHeight += UIControls[i].GetHeight();
            }
            // The grid is counted as whole rows at row spacing.
            panelHeight += (filteredSprites.Count + TilesPerRow - 1) / TilesPerRow * HeightSpacePerRow;
            return panelHeight;
        }

        /// <summary>
        /// Layout height: the header only when collapsed, otherwise the fixed 250-pixel view
        /// whatever the grid's size.
        /// </summary>
        public override int GetPanelContentsHeight()
        {
            if (!IsExpanded)
            {
                return HeaderButton.GetHeight();
            }
            return MAX_PANEL_HEIGHT;
        }

        internal int GetTile(MonoProtoFramework.TilePosition tilePos)
        {
            // With nothing selected, each tile position maps to a fixed sprite index; MiddleRight
            // picks 3 or 7 with even odds, and a position not listed falls through to -1.
            if (SelectedTile == -1)
            {
                switch (tilePos)
                {
                    case MonoProtoFramework.TilePosition.BottomRight:
                        return 0;
                    case MonoProtoFramework.TilePosition.BottomLeft:
                        return 1;
                    case MonoProtoFramework.TilePosition.TopRight:
                        return 2;
                    case MonoProtoFramework.TilePosition.TopLeft:
                        return 6;
                    case MonoProtoFramework.TilePosition.MiddleRight:
                        return  BaseGame.randgenerator.Next(2)==1?3:7;
                    case MonoProtoFramework.TilePosition.MiddleLeft:
                        return 4;
                    case MonoProtoFramework.TilePosition.Bottom:
                        return 4;
                    case MonoProtoFramework.TilePosition.Top:
                        return 5;
                    case MonoProtoFramework.TilePosition.Middle:
                        return 6;
                }
            }
            else if (filteredSprites.Count>SelectedTile)
            {
                return filteredSprites[SelectedTile];
            }
            return -1;
        }

        /// <summary>
        /// Selects the grid position holding sprite tileID and scrolls toward it; if tileID is not
        /// in the list, SelectedTile keeps its old value.
        /// </summary>
        internal void SetSelectedTile(int tileID)
        {
            // Clears the tags and refreshes the list, so the search below runs over all live
            // sprites.
            enabledTags.Clear();
            RefreshFilteredSprites();
            var found = false;
            for (int i = 0; i < filteredSprites.Count; i++)
            {
                if (filteredSprites[i] == tileID)
                {
                    SelectedTile = i;
                    found = true;
                    break;
                }
            }
            // Sprites added since construction get rectangles laid out from the header's corner by
            // the same row and column rule, so the grid again covers the whole list.
            if (BaseGame.allSprites.expandedSprites.Count > destRects.Count)
            {
                for (int i = destRects.Count; i < BaseGame.allSprites.expandedSprites.Count; i++)
                {
                    var newY = HeaderButton.Location.Y + i / TilesPerRow * HeightSpacePerRow;
                    destRects.Add(new Rectangle(HeaderButton.Location.X + (i % TilesPerRow) * WidthSpacePerTile, newY, PreviewTileSize, PreviewTileSize));
                }
                RefreshFilteredSprites();
            }
            // Aims the scroll about one row above the selection: SelectedTile 9 gives 9 / 4 * 50 -
            // 50 = 62.5 pixels, which is passed as a fraction of the scrollbar's panel height.
            var yPos = (SelectedTile / 4f * HeightSpacePerRow);
            yPos -= HeightSpacePerRow;
            scrollbar.SetPercentScrolled(yPos / scrollbar.panelHeight);
            scrollbar.Update(GetActualPanelContentsHeight(), MAX_PANEL_HEIGHT);
        }
    }
}
