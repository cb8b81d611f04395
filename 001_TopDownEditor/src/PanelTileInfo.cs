/*
 * Shows details of the map cell under the mouse in a collapsible editor panel: its coordinates,
 * sprite, tracking value, an icon, and one status square per layer. Update reads the cell on the
 * selected layer each frame. Only when that cell differs from the one held does it store the cell
 * and refresh Layers through UpdateLayerInfo; leaving the map clears it. Draw and
 * GetPanelContentsHeight show the body only while a cell is held and the panel is expanded, so off
 * the map the panel shrinks to its header.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class PanelTileInfo : PanelBase
    {
        /// <summary>
        /// The cell under the mouse on the selected layer, or null when the mouse is off the map;
        /// null hides the panel body and drops its height.
        /// </summary>
        public GridPosition currentPosition;
        /// <summary>
        /// One flag per layer: 1 when that layer has something at the mouse cell and 0 when not.
        /// UpdateLayerInfo requires the map to have exactly this many layers, eight.
        /// </summary>
        public List<int> Layers = new List<int>(){ 0, 0, 0, 0, 0, 0, 0, 0 };

        public PanelTileInfo(int x, int y) : base(x, y, "Info")
        { 
        }

        public override void Update(int startY)
        {
            base.Update(startY);

            if (EditorTileState.currentMouseTileX >= 0 && EditorTileState.currentMouseTileX < GameStateGameModeEditor.currentMap.MapWidth &&
                EditorTileState.currentMouseTileY >= 0 && EditorTileState.currentMouseTileY < GameStateGameModeEditor.currentMap.MapHeight)
            {
                // Refreshing only on change keeps the per-layer scan out of frames where the mouse
                // stays on one cell.
                if (GameStateGameModeEditor.currentMap.grid[EditorTileState.currentMouseTileY, EditorTileState.currentMouseTileX, 
                    GameStateGameModeEditor.editingPanel.layerPanel.SelectedLayer] != currentPosition)
                {
                    currentPosition = GameStateGameModeEditor.currentMap.grid[EditorTileState.currentMouseTileY, EditorTileState.currentMouseTileX,
                        GameStateGameModeEditor.editingPanel.layerPanel.SelectedLayer];

                    UpdateLayerInfo();
                }
            }
            else
            {
                currentPosition = null;
            }
        }

        public void UpdateLayerInfo()
        {
            // Throws rather than read or write flags for layers that do not line up when the map's
            // layer count is not eight.
            if (GameStateGameModeEditor.currentMap.LayerCount != Layers.Count)
            {
                throw new Exception("mismatch of layer counts");
            }
            // Off the map there is no cell to read, and the panel shows no details there.
            if (!GameStateGameModeEditor.currentMap.IsTileInBounds(EditorTileState.currentMouseTileX, EditorTileState.currentMouseTileY))
            {
                return;
            }
            for (int i = 0; i < Layers.Count; i++)
            {
                // In tile mode a layer counts when its cell has a sprite (tileID not -1). In
                // collision mode it counts when the collision grid at that layer's depth is not
                // -1. In any other mode the flags keep their last values.
                if (GameStateGameModeEditor.IsEditingTiles())
                {
                    Layers[i] = GameStateGameModeEditor.currentMap.grid[EditorTileState.currentMouseTileY, EditorTileState.currentMouseTileX, i].tileID == -1 ? 0 : 1;
                }
                else if (GameStateGameModeEditor.IsEditingCollision())
                {
                    Layers[i] = GameStateGameModeEditor.currentMap.layerDepthCollision[EditorTileState.currentMouseTileY, EditorTileState.currentMouseTileX, GameStateGameModeEditor.currentMap.GetLayerDepth(i)] == -1 ? 0 : 1;
                }
            }
        }

        public override void Draw(BaseGame game)
        {
            base.Draw(game);
            if (currentPosition != null && IsExpanded)
            {
                game.DrawString("X:" + EditorTileState.currentMouseTileX, new Vector2(HeaderButton.Location.X + 40, HeaderButton.Location.Bottom + 5), Color.White);
                game.DrawString("Y:" + EditorTileState.currentMouseTileY, new Vector2(HeaderButton.Location.X + 90, HeaderButton.Location.Bottom + 5), Color.White);

                game.DrawSmallString("Sprite:" + currentPosition.tileID, new Vector2(HeaderButton.Location.X + 120, HeaderButton.Location.Bottom + 45), Color.White);
                game.DrawSmallString("Tracking:" + currentPosition.trackingID, new Vector2(HeaderButton.Location.X + 120, HeaderButton.Location.Bottom + 75), Color.White);

                Rectangle iconRect = new Rectangle(HeaderButton.Location.X + 32, HeaderButton.Location.Bottom + 32, 64, 64);

                if (currentPosition.tileID != -1)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(currentPosition.tileID), iconRect, Color.White);
                }
                else
                {
                    game.DrawColoredRectangle(iconRect, Color.Red);
                }

                Rectangle statusSquare = new Rectangle(HeaderButton.Location.Right - 24, HeaderButton.Location.Bottom + 8, 8, 8);
                // Squares run from the last layer at the top down to layer 0, each 8 pixels with a
                // 2-pixel gap, so eight layers span 8 to 86 pixels below the header. The selected
                // layer gets an extra white square two widths to its left.
                for (int i = Layers.Count - 1; i >= 0; i--)
                {
                    if (i == GameStateGameModeEditor.editingPanel.layerPanel.SelectedLayer)
                    {
                        statusSquare.X -= statusSquare.Width * 2;
                        game.DrawColoredRectangle(statusSquare, Color.White);
                        statusSquare.X += statusSquare.Width * 2; 
                    }
                    game.DrawColoredRectangle(statusSquare, Layers[i] == 1 ? Color.PaleGreen : Color.Red);
                    statusSquare.Y += statusSquare.Height + 2;
                }
            }
        }

        public override int GetPanelContentsHeight()
        {
            int height = HeaderButton.GetHeight();
            if (currentPosition != null && IsExpanded)
            {
                // Reserves room for the body; the sprite icon alone ends 96 pixels below the
                // header.
                height += 108;
            }

            return height;
        }

        internal override void ChangeYStart()
        {
          
        }
    }
}
