/*
 * Shows the tile stamps as a scrolling vertical list and selects whichever stamp crosses the line
 * at y = 100. Update moves the list top, startY, by right stick or arrow input, then finds the
 * stamp under that line. DrawOverlay lays the stamps out from the same startY, so both must add
 * stamp heights in the same order.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class StampPanel
    {
        int startY = 100;
        int drawX = 100;

        public int SelectedStamp = 0;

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

            if (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.DPadDown) || BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Down))
            {
                if (SelectedStamp < BaseGame.allSprites.TileStamps.Count - 1)
                {
                    // Down moves the list up by the selected stamp's height so the next stamp
                    // reaches the line. With heights 64 and 32 and startY at 100, startY becomes
                    // 36 and stamp 1 spans 100 to 132.
                    startY -= BaseGame.allSprites.TileStamps[SelectedStamp].ActualHeight;
                }
            }
            if (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.DPadUp) || BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Up))
            {
                if (SelectedStamp > 0)
                {
                    startY += BaseGame.allSprites.TileStamps[SelectedStamp - 1].ActualHeight;
                }
            }

            // The cap stops the first stamp from moving below the line.
            if (startY > 100)
                startY = 100;

            var checkY = startY;

            for (int i = 0; i < BaseGame.allSprites.TileStamps.Count; i++)
            {
                // If the list is scrolled past its end, no stamp crosses the line and
                // SelectedStamp keeps its last value.
                if (checkY <= 100 && checkY + BaseGame.allSprites.TileStamps[i].ActualHeight > 100)
                {
                    SelectedStamp = i;
                    return;
                }
                checkY += BaseGame.allSprites.TileStamps[i].ActualHeight;
            }
        }

        internal void DrawOverlay(BaseGame game)
        {
            var drawY = startY;

            for (int i = 0; i < BaseGame.allSprites.TileStamps.Count; i++)
            {
                if (SelectedStamp == i)
                {
                    game.DrawColoredRectangle(new Rectangle(0, drawY, 100, BaseGame.allSprites.TileStamps[i].ActualHeight), Color.Gold);
                }

                BaseGame.allSprites.TileStamps[i].Draw(game, new Point(drawX, drawY), Color.White, false, TileStamp.TILE_SIZE);

                drawY += BaseGame.allSprites.TileStamps[i].ActualHeight;

            }
        }
    }
}
