/*
 * Keeps a scroll fraction from 0 to 1 for content taller than its view, drawn as a track rectangle
 * and a handle whose Y reflects the fraction. The owner calls Update each frame with the content
 * height and the largest visible height. Update resizes the track, applies wheel,
 * right-thumbstick, click and drag input, and clamps the fraction. If anything changed, it calls
 * AdjustScrollPosition, which places the handle and raises ChangedScrollPosition. OffsetPixels
 * turns the fraction into a negative pixel shift that the owner adds to its content's Y, as the
 * dropdown does.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace MonoProtoFramework.GUI
{
    public class GUIControlScrollBar
    {
        Rectangle scrollPositionRect;
        Rectangle scrollAreaRect;

        public int panelHeight;

        float percentScrolled;

        public Action ChangedScrollPosition;

        public float PercentScrolled { get { return percentScrolled; } }

        public int Width { get { return scrollAreaRect.Width; } }
        public int Right { get { return scrollAreaRect.Right; } }

        /// <summary>
        /// Example: a fraction of 0.5 with panelHeight 230 gives -115.
        /// </summary>
        public int OffsetPixels { get { return (int)(-percentScrolled * panelHeight); } }

        float percentPerScroll = 0.1f; //percent of panel moved per scroll wheel click
        float MaxScrollPerWheel = 1.0f;

        /// <summary>
        /// Holds the Y the current drag last moved from; -1 means no drag is in progress.
        /// </summary>
        int mouseStartYPos = -1;
        
        /// <summary>
        /// handleHeight is the handle's height in pixels; both callers that give it give the 20
        /// used otherwise.
        /// </summary>
        public GUIControlScrollBar(Rectangle scrollArea, int panelHeight, int handleHeight = 20)
        {
            this.panelHeight = panelHeight;
            this.scrollAreaRect = scrollArea;
            // The handle starts at Y 0 and AdjustScrollPosition, just below, moves it onto the
            // track.
            scrollPositionRect = new Rectangle(this.scrollAreaRect.X, 0, scrollArea.Width, handleHeight);
            AdjustScrollPosition();
            AdjustPercentPerScroll();
        }

        public void Update(int inPanelHeight, int maxpanelheight)
        {
            bool change = false;

            // Both heights lose the handle's height. Dropdown example: 10 options of 25 pixels, a
            // 200-pixel limit and a 20-pixel handle give panelHeight 230 and a track 180 high.
            inPanelHeight -= scrollPositionRect.Height;
            maxpanelheight -= scrollPositionRect.Height;

            //see if new size
            if (panelHeight != inPanelHeight)
            {
               
                panelHeight = inPanelHeight;
                AdjustPercentPerScroll();
                change = true;
            }

            if (scrollAreaRect.Height != Math.Min(maxpanelheight, inPanelHeight))
            {

                this.scrollAreaRect.Height = Math.Min(maxpanelheight, inPanelHeight);
                AdjustPercentPerScroll();
                change = true;
            }

            

            // A negative wheel difference or any downward tilt of the right thumbstick adds one
            // step per frame, and the thumbstick keeps adding steps every frame it is held.
            if ((BaseGame.mouseInput.GetScrollWheelDifference() < 0 || BaseGame.currentGamePadState.ThumbSticks.Right.Y < 0.0f) && percentScrolled < 1.0f)
            {
                percentScrolled += percentPerScroll;
                change = true;
            }
            else if ((BaseGame.mouseInput.GetScrollWheelDifference() > 0 || BaseGame.currentGamePadState.ThumbSticks.Right.Y > 0.0f) && percentScrolled > 0.0f)
            {
                percentScrolled -= percentPerScroll;
                change = true;
            }

            if (BaseGame.mouseInput.MouseLeftButtonJustPressed) //if you just clicked the mouse button
            {
                if (scrollAreaRect.Intersects(BaseGame.mouseInput.MousePosition)) //and you clicked near the slider
                {
                    mouseStartYPos = BaseGame.mouseInput.MousePosition.Y; //start a slider sequence. even if you first clicked above, then moved into the slider.
                    if (!scrollPositionRect.Intersects(BaseGame.mouseInput.MousePosition)) //if you didn't click on the slider bit
                    {
                        // A click on the track away from the handle jumps there; for example, 45
                        // pixels down a 180-pixel track sets 0.25. A click on the handle only
                        // starts the drag.
                        SetPercentScrolled((float)((float)(BaseGame.mouseInput.MousePosition.Y - scrollAreaRect.Y) / (float)scrollAreaRect.Height));
                    }

                }
                else
                {
                    mouseStartYPos = -1;
                }
            }
            
            if (BaseGame.mouseInput.mouseLeftPressed && mouseStartYPos != -1) //only move by clicking on the slider part
            {
                // Dragging adds the mouse's Y movement as a fraction of the track height; for
                // example, 18 pixels on a 180-pixel track adds 0.1. The start Y is then reset, so
                // each frame counts only new movement.
                percentScrolled += (float)((float)(BaseGame.mouseInput.MousePosition.Y - mouseStartYPos) / (float)scrollAreaRect.Height);
                mouseStartYPos = BaseGame.mouseInput.MousePosition.Y;
                change = true;
            }

            // Wheel and drag steps can overshoot, so the fraction is clamped here, and the clamp
            // itself counts as a change.
            if (percentScrolled > 1.0f)
            {
                percentScrolled = 1.0f;
                change = true;
            }
            if (percentScrolled < 0.0f)
            {
                percentScrolled = 0.0f;
                change = true;
            }

            if (change)
            {
                AdjustScrollPosition();
            }
        }

        public void SetMaxScrollPerWheel(float newMax)
        {
            MaxScrollPerWheel = newMax;
            AdjustPercentPerScroll();
        }

        private void AdjustPercentPerScroll()
        {
            // With the 180-pixel track and panelHeight 230 from above, one step is 18 / 230, about
            // 0.078.
            percentPerScroll = Math.Min(MaxScrollPerWheel, (((float)scrollAreaRect.Height / 10.0f) / panelHeight)); //move 1/10 of the visible area,
                                                                                                                        //capped at the max per wheel
        }

        public void SetPercentScrolled(float percent)
        {
            percentScrolled = percent;
            if (percentScrolled > 1.0f)
            {
                percentScrolled = 1.0f;
            }
            if (percentScrolled < 0.0f)
            {
                percentScrolled = 0.0f;
            }
            AdjustScrollPosition();
        }

        private void AdjustScrollPosition()
        {
            // The cap keeps the handle's bottom on the track. With the track at Y 100, 180 high,
            // and a 20-pixel handle, a fraction of 1 gives 280, which is pulled back to 260.
            scrollPositionRect.Y = scrollAreaRect.Y + (int)((percentScrolled) * (float)scrollAreaRect.Height);
            if (scrollPositionRect.Y > scrollAreaRect.Y + scrollAreaRect.Height - scrollPositionRect.Height)
            {
                scrollPositionRect.Y = scrollAreaRect.Y + scrollAreaRect.Height - scrollPositionRect.Height;
            }
            if (ChangedScrollPosition != null)
            {
                ChangedScrollPosition();
            }
        }

        public void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(scrollAreaRect, scrollAreaRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gray * 0.5f : Color.Gray * 0.2f);
            game.DrawColoredRectangle(scrollPositionRect, scrollPositionRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.White : Color.White * 0.7f);
        }

        public void UpdateLocation(int x, int y)
        {
            scrollAreaRect.X = x;
            scrollAreaRect.Y = y;
            scrollPositionRect.X = x;
            AdjustScrollPosition();
        }
    }
}
