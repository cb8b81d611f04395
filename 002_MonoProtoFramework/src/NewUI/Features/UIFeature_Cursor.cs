using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// The selection cursor of a root: four bouncing corner brackets ("UI/Misc" "cursor") that
    /// glide to the selected element. It shows while keys or a pad are in use, or for elements
    /// that ask for it under the mouse (ShowCursorForMouse), or always with AlwaysVisible.
    /// </summary>
    public class UIFeature_Cursor : UIFeatureBase
    {
        public enum BounceDirections { TopLeft, TopRight, BottomLeft, BottomRight }

        /// <summary>The cursor may show at all on this root.</summary>
        public bool CanBeVisible = true;
        /// <summary>Shows even while the mouse is in use.</summary>
        public bool AlwaysVisible;
        public Color Color = Color.White;

        /// <summary>Where the cursor is now (UI pixels).</summary>
        public Rectangle Rect { get; private set; }
        public Point Position { get { return Rect.Location; } }

        Vector2 location, size;
        Rectangle? overrideRect;
        bool snapNext = true;
        int flashFrames;
        UIElementBase lastTarget;

        public UIFeature_Cursor(UIElementBase element) : base(element) { }

        /// <summary>Corner offset in screen pixels for the bounce at this frame.</summary>
        public static Point Bounce(BounceDirections direction, int frames)
        {
            int amount = (int)Math.Round((Math.Sin(frames * 0.15) + 1) * 1.5);
            switch (direction)
            {
                case BounceDirections.TopLeft: return new Point(-amount, -amount);
                case BounceDirections.TopRight: return new Point(amount, -amount);
                case BounceDirections.BottomLeft: return new Point(-amount, amount);
                default: return new Point(amount, amount);
            }
        }

        /// <summary>Jumps to the next target instead of gliding.</summary>
        public void SnapNext() { snapNext = true; }

        /// <summary>Flashes the cursor for a moment.</summary>
        public void Flash() { flashFrames = 20; }

        /// <summary>Puts the cursor on this rectangle (UI pixels) this frame; an element's PositionCursor calls it.</summary>
        public void SetCursor(Rectangle rect) { overrideRect = rect; }

        UIElementBase Target
        {
            get
            {
                UIRoot root = Element as UIRoot ?? Element.Root;
                return root == null ? null : root.SelectedElement;
            }
        }

        bool Showing
        {
            get
            {
                UIElementBase target = Target;
                if (!CanBeVisible || target == null || !target.OwnVisibleProperty || target.IsDestroyed) return false;
                UIManagerBase m = Element.Manager;
                if (AlwaysVisible || m == null || !m.UsingMouse) return true;
                return target.ShowCursorForMouse;
            }
        }

        protected override void EnabledUpdate(bool awaitClose)
        {
            if (flashFrames > 0) flashFrames--;
            UIElementBase target = Target;
            if (target == null) { snapNext = true; return; }

            overrideRect = null;
            target.PositionCursor(this);
            Rectangle goal = overrideRect ?? target.Position;
            if (!overrideRect.HasValue) goal.Inflate(target.CursorInflate, target.CursorInflate);

            if (snapNext || target != lastTarget && !Showing)
            {
                location = goal.Location.ToVector2();
                size = goal.Size.ToVector2();
                snapNext = false;
            }
            else
            {
                location = Vector2.Lerp(location, goal.Location.ToVector2(), 0.4f);
                size = Vector2.Lerp(size, goal.Size.ToVector2(), 0.4f);
            }
            lastTarget = target;
            Rect = new Rectangle((int)Math.Round(location.X), (int)Math.Round(location.Y), (int)Math.Round(size.X), (int)Math.Round(size.Y));
        }

        protected internal override void Draw(BaseGame game, Color color)
        {
            if (!Showing) return;
            SpriteFrame frame = SpriteSheets.GetSpriteFrame("UI/Misc", "cursor", false);
            if (frame == null) return;

            Vector2 scale = UIElementBase.Scale.ToVector2();
            Vector2 origin = frame.SourceSize.ToVector2() / 2;
            Color drawColor = new Color(Color.ToVector4() * color.ToVector4());
            if (flashFrames > 0 && flashFrames / 3 % 2 == 0) drawColor = Color.White * (drawColor.A / 255f);
            int frames = Element.Root != null ? Element.Root.Frames : 0;
            Rectangle r = Rect;

            DrawCorner(frame, new Vector2(r.Left + 3, r.Top + 3), scale, origin, drawColor, BounceDirections.TopLeft, frames, SpriteEffects.None);
            DrawCorner(frame, new Vector2(r.Right - 3, r.Top + 3), scale, origin, drawColor, BounceDirections.TopRight, frames, SpriteEffects.FlipHorizontally);
            DrawCorner(frame, new Vector2(r.Left + 3, r.Bottom - 3), scale, origin, drawColor, BounceDirections.BottomLeft, frames, SpriteEffects.FlipVertically);
            DrawCorner(frame, new Vector2(r.Right - 3, r.Bottom - 3), scale, origin, drawColor, BounceDirections.BottomRight, frames, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically);
        }

        static void DrawCorner(SpriteFrame frame, Vector2 at, Vector2 scale, Vector2 origin, Color color, BounceDirections direction, int frames, SpriteEffects effects)
        {
            frame.Draw(at * scale + Bounce(direction, frames).ToVector2(), Renderer.StaticSpriteBatch, color, 0, origin, scale, effects);
        }
    }
}
