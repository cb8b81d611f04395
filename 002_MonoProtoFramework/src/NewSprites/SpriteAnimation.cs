using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewSprites
{
    /// <summary>
    /// The animation a NewSprite plays: the frames name_0, name_1, ... of a sheet, each shown for
    /// a number of updates.
    /// </summary>
    public class SpriteAnimation
    {
        public const int DEFAULT_FRAME_LENGTH = 6;

        public string Name;
        public string Group;
        public List<SpriteFrame> Frames;
        public bool Loop;
        /// <summary>Updates each frame is shown for.</summary>
        public int DefaultFrameLength = DEFAULT_FRAME_LENGTH;
        /// <summary>Replaces DefaultFrameLength while set.</summary>
        public int? OverrideFrameLength;

        public int CurrentFrame { get; private set; }
        /// <summary>True once a non-looping animation has shown its last frame for its length.</summary>
        public bool Finished { get; private set; }

        private int ticks;
        private bool frameJustHit = true;
        /// <summary>Keeps a frame set outside Update as hit through the next update.</summary>
        private bool keepHit = true;

        public int TotalFrames { get { return Frames.Count; } }

        public int FrameLength { get { return Math.Max(1, OverrideFrameLength ?? DefaultFrameLength); } }

        public SpriteAnimation(string group, string name, bool loop, int? frameLength = null)
        {
            Group = group;
            Name = name;
            Loop = loop;
            Frames = SpriteSheets.GetAnimationFrames(group, name);
            if (frameLength.HasValue)
                DefaultFrameLength = frameLength.Value;
        }

        public SpriteFrame GetFrame()
        {
            return Frames.Count > 0 ? Frames[Math.Min(CurrentFrame, Frames.Count - 1)] : null;
        }

        /// <summary>
        /// One update: the frame advances when its length has passed; a looping animation wraps,
        /// another stops on its last frame and is Finished.
        /// </summary>
        public void Update(NewSprite sprite)
        {
            if (keepHit)
                keepHit = false;
            else
                frameJustHit = false;
            if (Finished || Frames.Count == 0)
                return;
            ticks++;
            if (ticks < FrameLength)
                return;
            ticks = 0;
            if (CurrentFrame + 1 < Frames.Count)
            {
                CurrentFrame++;
                frameJustHit = true;
            }
            else if (Loop)
            {
                CurrentFrame = 0;
                frameJustHit = true;
            }
            else
                Finished = true;
            sprite.SpriteFrame = GetFrame();
        }

        /// <summary>
        /// True on the update the animation reached frame.
        /// </summary>
        public bool HitFrame(int frame)
        {
            return frameJustHit && CurrentFrame == frame;
        }

        public void SetFrame(int frame, NewSprite sprite)
        {
            CurrentFrame = Frames.Count == 0 ? 0 : MathHelper.Clamp(frame, 0, Frames.Count - 1);
            ticks = 0;
            Finished = false;
            frameJustHit = true;
            keepHit = true;
            if (sprite != null)
                sprite.SpriteFrame = GetFrame();
        }

        /// <summary>
        /// Shows the frame at lerp (0..1) through the animation: the nearest frame when smooth,
        /// otherwise each frame takes an equal share of the range.
        /// </summary>
        public void SetFrameLerp(float lerp, NewSprite sprite, bool smooth = true)
        {
            lerp = MathHelper.Clamp(lerp, 0, 1);
            int frame = smooth ? (int)Math.Round(lerp * (Frames.Count - 1)) : Math.Min(Frames.Count - 1, (int)(lerp * Frames.Count));
            if (frame != CurrentFrame || sprite.SpriteFrame != GetFrame())
                SetFrame(frame, sprite);
        }

        public void Restart(NewSprite sprite)
        {
            SetFrame(0, sprite);
        }
    }
}
