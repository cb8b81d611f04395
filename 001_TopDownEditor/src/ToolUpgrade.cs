/*
 * Plays a short animation of frames from a per-level starting frame, with an item sprite drawn
 * over it, near the top-centre of the window. The constructor picks the start frame, frame count
 * and item offset from the level. Update advances a bounce-eased frame offset, and Draw steps
 * backwards from the start frame by that offset.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using System;

namespace TopDownEditor
{
    public class ToolUpgrade
    {
        int framesperAnim = 40;
        int maxFrames = 11;

        int startFrame = 0;

        int frameExtra = 0;
        int count = 0;
        int itemsprite;
        int level;
        public ToolUpgrade(int level, int sprite)
        {
            itemsprite = sprite;
            this.level = level;
            // Levels that have no case here, including 3, use the default start frame and keep the
            // field's initial frame count of 11.
            switch(level)
            {
                case 2:
                    startFrame = 24820;
                    maxFrames = 9;
                    break;
                case 4:
                    startFrame = 24844;
                    maxFrames = 11;
                    break;
                case 5:
                    startFrame = 24855;
                    maxFrames = 10;
                    break;
                case 6:
                    startFrame = 24871;
                    maxFrames = 15;
                    break;
                case 7:
                    startFrame = 24889;
                    maxFrames = 17;
                    break;
                case 8:
                    startFrame = 24914;
                    maxFrames = 24;
                    break;
                case 9:
                    startFrame = 24935;
                    maxFrames = 19;
                    break;
                case 10:
                    startFrame = 24962;
                    maxFrames = 26;
                    break;
                default:
                    startFrame = 24832;
                    break;
            }
        }

        internal void Update()
        {
            // Counting stops 20 updates past the ease duration. Math.Min keeps the frame offset
            // within maxFrames even while count runs beyond framesperAnim.
            if (count < framesperAnim+20)
            {
                count++;
            }
            frameExtra = Math.Min(maxFrames, (int)PennerDoubleAnimation.BounceEaseOut(count, 0, maxFrames, framesperAnim));
        }

        internal void Draw(BaseGame game)
        {
            var position = new Point(BaseGame.GameWindowWidth / 2, 350);
        
            // Frames are numbered downwards, so the animation runs from startFrame down to
            // startFrame - maxFrames. The draw point shifts left by the frame's source width and
            // up by twice its height.
            var dimensions = BaseGame.allSprites.GetExpandedSprite(startFrame - frameExtra);
            position.X -= dimensions.sourceSize.X;
            position.Y -= dimensions.sourceSize.Y*2;

            UI_Helpers.DrawExpandedSprite(game, startFrame - frameExtra, position, Color.White);
            UI_Helpers.DrawExpandedSprite(game, itemsprite, position + GetItemOffset(), Color.White);
        }

        /// <summary>
        /// Offset of the item sprite from the frame's drawing position. It grows with level so the
        /// item follows each level's frame art, and unknown levels share the level 2–4 offset.
        /// </summary>
        private Point GetItemOffset()
        {
            switch (level)
            {
                case 2:
                case 3:
                case 4:
                    return new Point(24, 15);
                case 5:
                case 6:
                    return new Point(24, 19);
                case 7:
                case 8:
                    return new Point(24, 22);
                case 9:
                    return new Point(56, 26);
                case 10:
                    return new Point(56, 36);
                default:
                    return new Point(24, 15);
            }
        }

    }
}
