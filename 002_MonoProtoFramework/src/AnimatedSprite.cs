using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    /// <summary>
    /// Frames are read left to right and wrap to the next row, so frames after the first row are
    /// assumed to start at X = 0 rather than at the starting X.
    /// </summary>
    public class AnimatedSprite
    {
        private AutoReloadedTexture2D animatedtexture;
        private Rectangle startimage; // start portion of the sheet
        private Rectangle currentimage; // the image we actually draw
        private int framecount;
        private int currentframe;
        /// <summary>
        /// Must be at least 1: Update decrements before comparing to zero, so with 0 the counter
        /// goes negative and the frame never changes.
        /// </summary>
        private int framespeed;
        private int framestillnext;
        private bool loop;
        private bool holdlastframe; // if you don't loop, keep the last frame instead of marking the animation over
        private PlaybackDirection playbackdirection; // play forward or backwards

        public int CurrentFrame
        {
            get { return currentframe; }
        }

        /// <summary>
        /// Only set by forward playback when not looping and not holding; reverse playback never
        /// sets it.
        /// </summary>
        public bool IsAnimOver = false;

        public Rectangle DrawLocation;

        // texture - texture with all animation frames
        // startx,starty = location on the spritesheet of the top-left corner of the first frame
        // sizex,sizey = horizontal & vertical size of a single frame
        // fcount = number of frames
        // fspeed = how many updates to wait before moving to next frame
        public AnimatedSprite(AutoReloadedTexture2D texture, int startx, int starty, int sizex, int sizey, int fcount,
            int fspeed, bool loop = false, bool holdlframe = true, PlaybackDirection direction = PlaybackDirection.FORWARD)
        {
            animatedtexture = texture;
            startimage = new Rectangle(startx, starty, sizex, sizey);
            currentimage = new Rectangle(startx, starty, sizex, sizey);
            framecount = fcount;
            this.loop = loop;
            holdlastframe = holdlframe;
            playbackdirection = direction;

            framespeed = fspeed;
            // Any other direction value leaves currentframe at 0 and Update never advances it.
            if (playbackdirection == PlaybackDirection.FORWARD)
                currentframe = 0;
            else if (playbackdirection == PlaybackDirection.REVERSE)
            {
                currentframe = framecount - 1;
                if (animatedtexture != null)
                    MoveToLastFrame();
            }

            framestillnext = framespeed;

            // make sure the texture has a number of frames equal to an integer
            if (animatedtexture != null && (animatedtexture.Texture.Width % startimage.Width != 0))
                throw new Exception("Texture width is not a multiple of the sprite width");
        }

        // call this every game update to animate
        // this will update the texture coordinates to the next frame when necessary
        public void Update()
        {
            // we don't animate every update
            framestillnext--;
            if (framestillnext == 0)
            {
                // we reached a frame change, set the counter so we know when to do this again
                framestillnext = framespeed;

                // go forward if applicable
                if (playbackdirection == PlaybackDirection.FORWARD)
                {
                    currentframe++;
                    // currentframe has already been incremented, so this is true for the move from
                    // frame 0 to 1 up to frame framecount-2 to framecount-1.
                    if (currentframe < framecount)
                    {
                        // move the start rectangle to the next frame in the sheet
                        if (currentimage.X + currentimage.Width < animatedtexture.Texture.Width)
                            currentimage.X += currentimage.Width;
                        else
                        {
                            // Wraps to the sheet's left edge, not to startimage.X.
                            currentimage.X = 0;
                            currentimage.Y += currentimage.Height;
                        }
                        // Checked after moving, so an animation whose frames spill past the bottom
                        // row fails on the first frame that would leave the sheet.
                        if (currentimage.Y >= animatedtexture.Texture.Height)
                            throw new Exception("Animation goes past end of texture size...");
                    }
                    else // we're at the end of the animation
                    {
                        // Without loop or hold, the rectangle stays on the last frame and
                        // currentframe keeps growing each change; only IsAnimOver changes.
                        if (loop)
                        { // set back to start
                            currentframe = 0;
                            currentimage.X = startimage.X;
                            currentimage.Y = startimage.Y;
                        }
                        else if (!holdlastframe) // mark the animation as done if we don't want to hold the last frame forever
                            IsAnimOver = true;
                    }
                }
                // backwards
                else if (playbackdirection == PlaybackDirection.REVERSE)
                {
                    // The rectangle moves before currentframe is decremented, mirroring forward
                    // playback which increments first.
                    if (currentframe > 0) // can move back more
                    {
                        if (currentimage.X - currentimage.Width >= 0)
                            currentimage.X -= currentimage.Width;
                        else
                        {
                            // Wraps to the last whole frame of the previous row, e.g. width 256
                            // with 32-wide frames gives X = 224.
                            currentimage.X = animatedtexture.Texture.Width - currentimage.Width;
                            currentimage.Y -= currentimage.Height;
                        }

                        if (currentimage.Y < 0)
                            throw new Exception("Animation goes past beginning of texture size...");

                        currentframe--;
                    }
                    else // at the beginning
                    {
                        if (loop)
                        { // set back to end
                            currentframe = framecount - 1;
                            // Jumps to the position of the last frame, matching currentframe.
                            MoveToLastFrame();
                        }
                    }
                }
            }
        }

        // place the rectangle on the last frame, stepping the same way forward playback does
        private void MoveToLastFrame()
        {
            currentimage.X = startimage.X;
            currentimage.Y = startimage.Y;
            for (int i = 1; i < framecount; i++)
            {
                if (currentimage.X + currentimage.Width < animatedtexture.Texture.Width)
                    currentimage.X += currentimage.Width;
                else
                {
                    currentimage.X = 0;
                    currentimage.Y += currentimage.Height;
                }
            }
        }

        // draw at a given location
        public void Draw(BaseGame game, Rectangle drawlocation)
        {
            // Draws the current source rectangle, so a reloaded texture with a different layout
            // may show the wrong region.
            game.DrawBackgroundTexture(animatedtexture, drawlocation, currentimage, Color.White);
        }

        // draw at it's internal location
        public void Draw(BaseGame game)
        {
            game.DrawBackgroundTexture(animatedtexture, DrawLocation, currentimage, Color.White);
        }
    }
}
