/*
 * Scrollable vertical list of tile brushes, one row per entry in the shared tileRects list; the
 * row crossing screen y 100 becomes SelectedBrush. Update scrolls with the right thumbstick, or by
 * whole rows with the arrows, then recomputes the selection, and DrawOverlay lays out rows from
 * the same startY and BrushHeight.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
    public class BrushPanel
    {
        public static int BrushHeight = 96;
        public int SelectedBrush = 0;
        /// <summary>
        /// Screen y of the first brush row; lowering it scrolls the list upward.
        /// </summary>
        int startY = 100;
        int drawX = 100;
        internal void Update()
        {
            if (BaseGame.currentGamePadState.ThumbSticks.Right.Y > 0)
            {
               startY += 5;
            }
            else if (BaseGame.currentGamePadState.ThumbSticks.Right.Y < 0)
            {
               startY -= 5;
            }

            if (BaseGame.WasButtonPressed(Buttons.DPadDown) || BaseGame.WasKeyPressed(Keys.Down))
            {
                if (SelectedBrush < BaseGame.allSprites.tileRects.Count - 1)
                {
                    startY -= BrushHeight;
                }
            }

            if (BaseGame.WasButtonPressed(Buttons.DPadUp) || BaseGame.WasKeyPressed(Keys.Up))
            {
                if (SelectedBrush > 0)
                {
                    startY += BrushHeight;
                }
            }

            // Keeps the first row from sliding below the marker line at y 100.
            if (startY > 100)
            {
                startY = 100;
            }

            int y = startY;
            for (int i = 0; i < BaseGame.allSprites.tileRects.Count; i++)
            {
                // Picks the row spanning y 100: with startY 4, row 0 covers 4 up to 100 exclusive,
                // so row 1, starting at 100, is chosen. If no row spans that line, SelectedBrush
                // keeps its previous value.
                if (y <= 100 && y + BrushHeight > 100)
                {
                    SelectedBrush = i;
                    return;
                }
                y += BrushHeight;
            }
        }

        internal void DrawOverlay(BaseGame game)
        {
            int y = startY;
            for (int i = 0; i < BaseGame.allSprites.tileRects.Count; i++)
            {
                if (SelectedBrush == i)
                {
                    game.DrawColoredRectangle(new Rectangle(0, y, 100, BrushHeight), Color.Gold);
                }
                BaseGame.allSprites.tileRects[i].Draw(game, drawX, y);
                y += BrushHeight;
            }
        }
    }
}
