/*
 * Captures a large screenshot as a grid of window-sized tiles. It moves the camera one window step
 * per tile, starting from the camera position at construction. Callers render into a tile, then
 * call `IncrementDrawn` until it returns true. The tiles are then combined into `endtarget`, which
 * `SaveToFile` writes out as a PNG.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System.Collections.Generic;
using static MonoProtoFramework.BaseGame;

namespace MonoProtoFramework
{
    class ScreenshotOrganiser
    {
        /// <summary>
        /// Highest column and row indexes, so the grid has `widths + 1` columns and `heights + 1`
        /// rows.
        /// </summary>
        int widths;
        int heights;

        int currentWidth;
        int currentHeight;

        public RenderTarget2D endtarget;


        public int CurrentX
        {
            get
            {
                // Column index scaled by window width, in pixels.
                return currentWidth * GameWindowWidth;
            }
        }

        public int CurrentY
        {
            get
            {
                return currentHeight * GameWindowHeight;
            }
        }

        public int CurrentTarget;

        Vector2 startingMidpoint;

        public List<RenderTarget2D> targets = new List<RenderTarget2D>();

        public ScreenshotOrganiser(Point dimensions, GraphicsDevice graphics)
        {
            widths = dimensions.X;
            heights = dimensions.Y;

            // The camera position at construction becomes the top-left tile, so build this object
            // only after the camera is in place.
            startingMidpoint = camera.MidPoint;

            targets.Clear();

            // For example, dimensions (1,1) give 4 targets, and `endtarget` is twice the window
            // width and twice the window height.
            for (var x = 0; x < (widths + 1) * (heights + 1); x++)
            {
                targets.Add(new RenderTarget2D(graphics, GameWindowWidth, GameWindowHeight));
            }

            endtarget = new RenderTarget2D(graphics, GameWindowWidth * (dimensions.X + 1), GameWindowHeight * (dimensions.Y + 1));
        }

        /// <returns>Returns True is we have finished</returns>
        internal bool IncrementDrawn()
        {
            // Grows by one on every call, including the final one, and is not reset here.
            CurrentTarget++;
            // Moves along a row first, then wraps to the next row. For dimensions (1,1) the order
            // is (0,0), (1,0), (0,1), (1,1), then finished.
            if (currentWidth < widths)
            {
                currentWidth++;
                
            }else if (currentHeight < heights)
            {
                currentHeight++;
                currentWidth = 0;
            }else
            {
                currentHeight = 0;
                currentWidth = 0;
                // Puts the camera back where the capture started.
                camera.SetNewMidPoint((int)startingMidpoint.X, (int)startingMidpoint.Y);
                return true;
            }

            camera.SetNewMidPoint((int)(startingMidpoint.X + currentWidth * GameWindowWidth), (int)(startingMidpoint.Y + currentHeight * GameWindowHeight));
            return false;
        }

        public void SaveToFile()
        {
            // `FileMode.Create` overwrites any existing file of that name in the working
            // directory.
            using (var fileStream = new System.IO.FileStream("Test.png", System.IO.FileMode.Create))
            {
                endtarget.SaveAsPng(fileStream, endtarget.Width, endtarget.Height);
            }
        }
    }
}
