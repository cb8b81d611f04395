/*
 * Runs a short sprite-strip effect that moves by a fixed vector each Update and steps through
 * consecutive sprite indices starting at startSprite. It is drawn at twice the sprite's source
 * size, from either the expanded or the regular sprite list. A non-looping particle sets Finished
 * after its last frame so its owner can act on it.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    //particles like we had back in the flash version

    public class FakeParticle
    {
        int currentFrame = 0;
        int totalFrames = 0;
        /// <summary>
        /// Counts down Updates until the next animation frame, then is reloaded from
        /// framesPerFrame.
        /// </summary>
        int framesPerFrameCount;
        int framesPerFrame;

        int startSprite = -1;

        Rectangle location;
        Vector2 moveDirection;
        /// <summary>
        /// Float position that accumulates sub-pixel movement. location holds its whole-pixel copy
        /// for drawing.
        /// </summary>
        Vector2 actualLoc;

        public float alpha = 1.0f;

        bool Expanded;
        bool loop;
        public bool Finished = false;

        public FakeParticle(int sprite, int frameTotal, int frames_per_frame, Point loc, Vector2 move, bool expanded = false, bool loop = false)
        {
            startSprite = sprite;
            totalFrames = frameTotal;
            framesPerFrame = frames_per_frame;
            framesPerFrameCount = frames_per_frame;

            location.Location = loc;
            Expanded = expanded;

            this.loop = loop;
            if (expanded)
            {
                // Size is taken from the first sprite only and doubled.
                location.Size = MonoProtoFramework.BaseGame.allSprites.GetExpandedSprite(sprite).sourceSize * new Point(2);
            }
            else
            {
                location.Size = MonoProtoFramework.BaseGame.allSprites.sprites[sprite].sourceSize * new Point(2);
            }
            moveDirection = move;
            actualLoc = location.Location.ToVector2();
            
        }
        public void Update()
        {
            framesPerFrameCount--;
            actualLoc += moveDirection;
            location.Location = actualLoc.ToPoint();
            if (framesPerFrameCount <= 0)
            {
                framesPerFrameCount = framesPerFrame;
                currentFrame++;

                // Frames 0 to totalFrames inclusive are shown. With totalFrames 3 and
                // framesPerFrame 2, the eighth Update moves to frame 4, and the particle then
                // wraps or ends.
                if (currentFrame > totalFrames)
                {
                    if (loop)
                    {
                        currentFrame = 0;
                    }
                    else
                    {
                        Finished = true;
                    }
                }
            }
        }
        public void Draw(MonoProtoFramework.BaseGame game)
        {
            var col = Color.White;
            if (alpha != 1.0f)
            {
                // Scaling white by alpha fades the sprite.
                col = col * alpha;
            }
            if (Expanded)
            {
                game.DrawSprite(MonoProtoFramework.BaseGame.allSprites.GetExpandedSprite(startSprite + currentFrame), location, col);
            }
            else
            {
                game.DrawSprite(MonoProtoFramework.BaseGame.allSprites.sprites[startSprite + currentFrame], location, col);
            }
        }
    }
}
