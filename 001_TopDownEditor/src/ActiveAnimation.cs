using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor
{
    /// <summary>
    /// Byte values of a sprite's flip, as BaseGame.DrawSprite takes them.
    /// </summary>
    public enum AnimationSpriteFlipState : byte
    {
        NORMAL = 0,
        FLIP = (byte)SpriteEffects.FlipHorizontally,
    }

    /// <summary>
    /// A character animation playing: the frames StartFrame.. of the expanded sprite list that an
    /// AnimationInfo names, each shown for AnimSpeed updates (or the custom timings), with the
    /// head drawn over (or under) each body frame where CharacterManager.HeadPositionFrames
    /// places one. Body frames are drawn at twice their size from the location's top left. The
    /// editing calls (FrameChange, SpeedChange, AddSFXOnFrame, ...) change the AnimationInfo.
    /// </summary>
    public class ActiveAnimation
    {
        public enum HeadVariant { Head1, Head2, Head3, Head4 }
        public const int MaxHeadVariant = (int)HeadVariant.Head4;
        private const int SCALE = 2;

        private AnimationInfo info;
        private List<int> customTimings;
        private int ticks;
        private int pauseTicks;
        private bool reverse;
        private static Dictionary<long, int> headStarts = new Dictionary<long, int>();

        public bool looping;
        public BodyVariant body;
        public HeadVariant head { get; private set; }
        /// <summary>Updates a looping animation waits on its last frame before starting again.</summary>
        public int PauseBetweenLoops;
        public int CurrentFrame { get; private set; }
        public bool Finished { get; private set; }

        public ActiveAnimation(AnimationInfo info, bool looping = true)
        {
            this.info = info;
            this.looping = looping;
        }

        public int StartFrame { get { return info.StartFrame; } }
        public int TotalFrames { get { return Math.Max(1, info.TotalFrameCount); } }
        public int AnimSpeed { get { return info.AnimationSpeed; } set { info.AnimationSpeed = Math.Max(1, value); } }
        public bool HorizontalFlip { get { return info.HorizontalFlip; } }
        public Dictionary<int, List<Point>> AnchorPoints { get { return info.AnchorPoints; } }

        private int FrameLength(int frame)
        {
            if (customTimings != null && frame < customTimings.Count)
                return Math.Max(1, customTimings[frame]);
            return Math.Max(1, info.AnimationSpeed);
        }

        /// <summary>
        /// One update: moves to the next frame when the frame's time is up (backwards when
        /// reversed), calling onKeyFrame with the frame and its sound when it lands on a frame that
        /// has one. A looping animation waits PauseBetweenLoops at the end; another stops on its
        /// last frame and is Finished.
        /// </summary>
        public void Update(Action<int, string> onKeyFrame = null)
        {
            if (Finished)
                return;
            ticks++;
            if (ticks < FrameLength(CurrentFrame))
                return;
            int last = reverse ? 0 : TotalFrames - 1;
            if (CurrentFrame == last)
            {
                if (!looping)
                {
                    Finished = true;
                    return;
                }
                if (pauseTicks++ < PauseBetweenLoops)
                    return;
                pauseTicks = 0;
                ticks = 0;
                CurrentFrame = reverse ? TotalFrames - 1 : 0;
            }
            else
            {
                ticks = 0;
                CurrentFrame += reverse ? -1 : 1;
            }
            if (onKeyFrame != null && HasSFXOnFrame(CurrentFrame))
                onKeyFrame(CurrentFrame, GetSFXForFrame(CurrentFrame));
        }

        public void Reset()
        {
            CurrentFrame = reverse ? TotalFrames - 1 : 0;
            ticks = 0;
            pauseTicks = 0;
            Finished = false;
        }

        public void SetReverse(bool reverse)
        {
            this.reverse = reverse;
            Reset();
        }

        /// <summary>
        /// Plays another state. The same state keeps playing; a different one starts again, unless
        /// both it and the state left have as many frames and neither is the character's default
        /// (defaultFrame, its idle start), so a turn while walking keeps the step.
        /// </summary>
        public void SetState(AnimationInfo newInfo, bool looping, List<int> timings = null, int defaultFrame = -1)
        {
            this.looping = looping;
            customTimings = timings;
            if (newInfo == info)
                return;
            bool keepFrame = newInfo.TotalFrameCount == info.TotalFrameCount && newInfo.StartFrame != defaultFrame && info.StartFrame != defaultFrame && !Finished;
            info = newInfo;
            if (keepFrame)
                CurrentFrame = Math.Min(CurrentFrame, TotalFrames - 1);
            else
                Reset();
        }

        public void SetCustomTimings(List<int> timings)
        {
            customTimings = timings;
        }

        /// <summary>
        /// Shows the frame an animation started ticks updates ago would be on.
        /// </summary>
        public void SetCurrentFrameBasedOnTicks(int ticks)
        {
            int length = 0;
            for (int i = 0; i < TotalFrames; i++)
                length += FrameLength(i);
            int t = length > 0 ? ((ticks % length) + length) % length : 0;
            CurrentFrame = 0;
            while (t >= FrameLength(CurrentFrame) && CurrentFrame < TotalFrames - 1)
            {
                t -= FrameLength(CurrentFrame);
                CurrentFrame++;
            }
            this.ticks = t;
        }

        public void SetCurrentFrame(int frame)
        {
            CurrentFrame = MathHelper.Clamp(frame, 0, TotalFrames - 1);
            ticks = 0;
        }

        /// <summary>Steps the shown frame by delta, wrapping round.</summary>
        public void FrameChange(int delta)
        {
            CurrentFrame = ((CurrentFrame + delta) % TotalFrames + TotalFrames) % TotalFrames;
            ticks = 0;
        }

        public void TotalFrameChange(int delta)
        {
            SetFrameCount(info.TotalFrameCount + delta);
        }

        public void SetFrameCount(int frames)
        {
            info.TotalFrameCount = Math.Max(1, frames);
            CurrentFrame = Math.Min(CurrentFrame, TotalFrames - 1);
        }

        public void SpeedChange(int delta)
        {
            AnimSpeed = info.AnimationSpeed + delta;
        }

        public void SetSpeed(int speed)
        {
            AnimSpeed = speed;
        }

        /// <summary>Lengthens or shortens the pause between loops.</summary>
        public void AnimTimerChange(int delta)
        {
            PauseBetweenLoops = Math.Max(0, PauseBetweenLoops + delta);
        }

        public void SetLoopPause(int updates)
        {
            PauseBetweenLoops = Math.Max(0, updates);
        }

        public void SetStartFrame(int frame)
        {
            info.StartFrame = frame;
        }

        public void ToggleHorizontalFlip()
        {
            info.HorizontalFlip = !info.HorizontalFlip;
        }

        /// <summary>Shows another state's flip while keeping this state's frames (for checking a state).</summary>
        public void DebugFlipState(AnimationInfo other)
        {
            info.HorizontalFlip = other.HorizontalFlip;
        }

        /// <summary>Takes the frame count, speed and flip of another state.</summary>
        public void SetInfoBasedOnState(AnimationInfo other)
        {
            info.StartFrame = other.StartFrame;
            info.TotalFrameCount = other.TotalFrameCount;
            info.AnimationSpeed = other.AnimationSpeed;
            info.HorizontalFlip = other.HorizontalFlip;
        }

        public void AdjustOffset(int x, int y)
        {
            info.DrawOffset += new Point(x, y);
        }

        public Point GetDrawOffset()
        {
            return info.DrawOffset;
        }

        public void AddAnchorPoint(Point point, int frame)
        {
            if (info.AnchorPoints == null)
                info.AnchorPoints = new Dictionary<int, List<Point>>();
            if (!info.AnchorPoints.ContainsKey(frame))
                info.AnchorPoints[frame] = new List<Point>();
            info.AnchorPoints[frame].Add(point);
        }

        public bool HasSFXOnFrame(int frame)
        {
            return info.AudioKeyFrames != null && info.AudioKeyFrames.ContainsKey(frame);
        }

        public string GetSFXForFrame(int frame)
        {
            return HasSFXOnFrame(frame) ? info.AudioKeyFrames[frame] : null;
        }

        public void AddSFXOnFrame(int frame, string sound)
        {
            info.AddKeyframe(frame, sound);
        }

        public void RemoveSFXOnFrame(int frame)
        {
            if (info.AudioKeyFrames != null)
                info.AudioKeyFrames.Remove(frame);
        }

        public void SetHeadType(HeadVariant head, bool restart = true)
        {
            this.head = head;
            if (restart)
                Reset();
        }

        /// <summary>
        /// The first sprite of a body's head sheet: the texture "Heads_{body}_{variant number}" cut
        /// into the expanded list; -1 when there is none (no head is drawn).
        /// </summary>
        public static int GetHeadStart(BodyVariant body, HeadVariant head)
        {
            long key = ((long)body << 8) | (long)head;
            int start;
            if (headStarts.TryGetValue(key, out start))
                return start;
            start = -1;
            int texture = -1;
            for (int i = 0; i < BaseGame.BackgroundTextureCount && texture < 0; i++)
                if (System.IO.Path.GetFileNameWithoutExtension(BaseGame.GetTexture(i).FilePath) == "Heads_" + body + "_" + ((int)head + 1))
                    texture = i;
            if (texture >= 0 && BaseGame.allSprites != null)
                start = BaseGame.allSprites.expandedSprites.FindIndex(s => s.OverallImageIndex == texture);
            headStarts[key] = start;
            return start;
        }

        public int GetHeadStart()
        {
            return GetHeadStart(body, head);
        }

        /// <summary>Where the head goes on the current body frame (null when it has no head).</summary>
        public HeadPositionSetup GetHeadPosition()
        {
            HeadPositionSetup setup;
            return CharacterManager.HeadPositionFrames.TryGetValue(StartFrame + CurrentFrame, out setup) ? setup : null;
        }

        public SpriteFrame GetSpriteFrame()
        {
            return SpriteSheets.GetSpriteFrame(StartFrame + CurrentFrame, SpriteTypes.Expanded);
        }

        /// <summary>
        /// Draws one sprite of the expanded list at twice its size; source cuts it (null for all of
        /// it), and a palette swap recolours it.
        /// </summary>
        private static void DrawFrame(int spriteIndex, Rectangle destination, Color color, PaletteSwapInstance palette, SpriteEffects effects, Rectangle? source = null)
        {
            Sprite sprite = BaseGame.allSprites.GetExpandedSprite(spriteIndex);
            if (sprite == null)
                return;
            int textureIndex = sprite.OverallImageIndex == -1 ? sprite.SourceImageIndex : sprite.OverallImageIndex;
            if (textureIndex < 0 || textureIndex >= BaseGame.BackgroundTextureCount)
                return;
            Texture2D texture = BaseGame.GetBackgroundTexture(textureIndex);
            PaletteSwapInstance swap = palette ?? Renderer.ActivePaletteSwap;
            if (swap != null)
                texture = swap.Apply(texture);
            Rectangle src = source ?? sprite.sourcerect;
            Renderer.StaticSpriteBatch.Draw(texture, destination, src, color, 0, Vector2.Zero, effects, 0);
        }

        private static Point FrameSize(int spriteIndex)
        {
            Sprite sprite = BaseGame.allSprites.GetExpandedSprite(spriteIndex);
            return sprite != null ? sprite.sourcerect.Size * new Point(SCALE) : Point.Zero;
        }

        private void DrawHead(BaseGame game, AnimationInfo drawInfo, int frame, Rectangle location, Color color, PaletteSwapInstance palette, bool flip, bool behind)
        {
            HeadPositionSetup setup = null;
            int headStart = GetHeadStart();
            if (headStart < 0 || !CharacterManager.HeadPositionFrames.TryGetValue(drawInfo.StartFrame + frame, out setup) || setup.DrawLast == behind)
                return;
            Point offset = flip ? new Point(location.Width - 64 - setup.headoffset.X, setup.headoffset.Y) : setup.headoffset;
            int headSprite = headStart + setup.headFrame;
            DrawFrame(headSprite, new Rectangle(location.Location + offset, FrameSize(headSprite)), color, palette,
                flip || setup.HorizontalFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
        }

        private void DrawState(BaseGame game, AnimationInfo drawInfo, int frame, Rectangle location, Color color, PaletteSwapInstance palette, bool useOffset, bool flip, SpriteEffects extra = SpriteEffects.None)
        {
            if (useOffset)
                location.Offset(drawInfo.DrawOffset);
            int sprite = drawInfo.StartFrame + Math.Min(frame, Math.Max(0, drawInfo.TotalFrameCount - 1));
            DrawHead(game, drawInfo, frame, location, color, palette, flip, true);
            DrawFrame(sprite, new Rectangle(location.Location, FrameSize(sprite)), color, palette, (flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | extra);
            DrawHead(game, drawInfo, frame, location, color, palette, flip, false);
        }

        /// <summary>
        /// Draws the current frame from the location's top left (plus the state's draw offset when
        /// useOffset).
        /// </summary>
        public void Draw(BaseGame game, Rectangle location, Color color, PaletteSwapInstance palette = null, bool useOffset = false)
        {
            DrawState(game, info, CurrentFrame, location, color, palette, useOffset, HorizontalFlip);
        }

        /// <summary>Draws in the middle of the screen, for the animation viewers.</summary>
        public void Draw(BaseGame game)
        {
            Point size = FrameSize(StartFrame + CurrentFrame);
            Draw(game, new Rectangle(BaseGame.PixelWindowRect.Center - size / new Point(2), size), Color.White, null, true);
        }

        /// <summary>Draws another state's frame at this animation's current frame (a layer of the character).</summary>
        public void DrawOtherState(BaseGame game, AnimationInfo other, Rectangle location, Color color, PaletteSwapInstance palette, bool useOffset)
        {
            if (other != null)
                DrawState(game, other, CurrentFrame, location, color, palette, useOffset, other.HorizontalFlip);
        }

        /// <summary>Draws the frame upside down, as a reflection below the location.</summary>
        public void DrawInverted(BaseGame game, Rectangle location, Color color)
        {
            int sprite = StartFrame + CurrentFrame;
            DrawFrame(sprite, new Rectangle(location.Location, FrameSize(sprite)), color, null,
                SpriteEffects.FlipVertically | (HorizontalFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None));
        }

        /// <summary>
        /// Draws a pose (another state at this frame) as seen in a mirror: at half size, moved by
        /// offset, flipped when flip.
        /// </summary>
        public void DrawMirrorMirror(BaseGame game, AnimationInfo pose, Rectangle location, Point offset, Color color, PaletteSwapInstance palette, bool flip, bool useOffset)
        {
            AnimationInfo drawInfo = pose ?? info;
            Point at = location.Location + offset;
            if (useOffset)
                at += new Point(drawInfo.DrawOffset.X / SCALE, drawInfo.DrawOffset.Y / SCALE);
            int sprite = drawInfo.StartFrame + Math.Min(CurrentFrame, Math.Max(0, drawInfo.TotalFrameCount - 1));
            DrawFrame(sprite, new Rectangle(at, FrameSize(sprite) / new Point(SCALE)), color, palette, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
        }

        /// <summary>Draws the frame with mistHeight screen pixels cut off its bottom.</summary>
        public void DrawPartial(BaseGame game, Rectangle location, Color color, int mistHeight)
        {
            int spriteIndex = StartFrame + CurrentFrame;
            Sprite sprite = BaseGame.allSprites.GetExpandedSprite(spriteIndex);
            if (sprite == null)
                return;
            Rectangle source = sprite.sourcerect;
            source.Height -= mistHeight / SCALE;
            if (source.Height <= 0)
                return;
            location.Offset(info.DrawOffset);
            DrawFrame(spriteIndex, new Rectangle(location.Location, source.Size * new Point(SCALE)), color, null, HorizontalFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, source);
        }

        /// <summary>Where EditorDraw puts the frame: standing on point (its bottom middle).</summary>
        public Rectangle GetEditorDrawLocation(Point point)
        {
            Point size = FrameSize(StartFrame + CurrentFrame);
            return new Rectangle(point.X - size.X / 2 + info.DrawOffset.X, point.Y - size.Y + info.DrawOffset.Y, size.X, size.Y);
        }

        public void EditorDraw(BaseGame game, Point point)
        {
            Rectangle location = GetEditorDrawLocation(point);
            DrawState(game, info, CurrentFrame, location, Color.White, null, false, HorizontalFlip);
        }
    }
}
