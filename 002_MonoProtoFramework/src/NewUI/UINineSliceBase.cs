using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// A panel drawn from nine slices of one sprite frame (corners fixed, edges and centre
    /// stretched or repeated). The game class picks the image, the slice table (Source, indexed
    /// by Parts; a negative width or height marks a slice drawn mirrored), Margin, Padding and
    /// decorations. Children sit inside Margin + Padding; Grow panels grow to fit their children
    /// and Scrolling panels clip them and scroll, with a scroll bar the game class adds.
    /// </summary>
    public abstract class UINineSliceBase : UIElementBase, IUIScrollable
    {
        public enum Modes
        {
            /// <summary>Fixed size; children are not clipped.</summary>
            Simple,
            /// <summary>Fixed size; the art is stretched rather than repeated.</summary>
            Stretch,
            /// <summary>Grows its height to fit its children.</summary>
            Grow,
            /// <summary>Clips its children and scrolls them when they do not fit.</summary>
            Scrolling,
            /// <summary>Clips its children; they scroll only when told to (SetScroll, ScrollToChildElement).</summary>
            Clip,

            Normal = Simple, Default = Simple, Regular = Simple, Standard = Simple, None = Simple, Static = Simple,
            Absolute = Simple, Visible = Simple, Rough = Simple, LOOSE = Simple, DrawOutside = Simple,
            DrawOutsideWithoutScrollBar = Simple, UseWidthAndHeight = Simple, DrawSetSize = Simple, ConnectingPin = Simple,
            BlockAll = Simple, BlockSelect = Simple, InnerSizeIsOffset = Simple, OuterSizeIsOffset = Simple, FullSize = Simple,
            Small = Simple, Three = Simple, Shadow = Simple, Contour = Simple, Padded = Simple,
            Stretched = Stretch, StretchVertical = Stretch, Scale = Stretch, AutoTile = Simple,
            GrowR = Grow, SizeToContent = Grow, Fit_Content = Grow, ExtendOnly = Grow, CreateDefaultPlus = Grow,
            DrawOutsideWithScrollBar = Scrolling, WatermarkWithHighlight = Scrolling, Auto = Scrolling, Inside = Clip, Mask = Clip,
        }

        /// <summary>Simple stretches the edges; Hardmode repeats them at their own size.</summary>
        public enum BorderLengthModes { Simple, Hardmode }

        public enum Parts { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

        public Modes Mode;
        public BorderLengthModes BorderLengthMode;
        /// <summary>The slices of the image, indexed by Parts (null draws nothing).</summary>
        public Rectangle[] Source;
        /// <summary>Inset of the children from the border.</summary>
        public int Margin;
        /// <summary>Further inset of the children inside the margin.</summary>
        public int Padding;
        /// <summary>The game's value of its Types enum for this panel.</summary>
        public int TypeId = -1;
        /// <summary>Pixels one scroll step moves the content.</summary>
        public int ScrollNotchSize = 16;
        public ScrollBarBase ScrollBar;
        /// <summary>Step scrolling stops on whole notches (multiples of ScrollNotchSize).</summary>
        public bool SnapToNotches = true;

        /// <summary>The children sit on the margin with no padding inside it.</summary>
        public bool NoPadding { get { return Padding == 0; } set { Padding = value ? 0 : 4; } }

        /// <summary>Name of the sprite frame in ImageGroup.</summary>
        protected abstract string ImageName { get; }
        protected virtual string ImageGroup { get { return "UI/NineSlice"; } }

        SpriteFrame decoration, pointer;
        Directions pointerDirection;
        Point cornerSize, farCornerSize;
        Vector2 scroll, scrollTarget;

        protected UINineSliceBase(UIElementBase parent, Modes mode = Modes.Simple, bool noPadding = false)
            : this(parent, Rectangle.Empty, mode, noPadding)
        {
        }

        protected UINineSliceBase(UIElementBase parent, Rectangle rect, Modes mode = Modes.Simple, bool noPadding = false)
            : base(parent, rect, false)
        {
            Mode = mode;
            Padding = noPadding ? 0 : 4;
            ScissorChildren = mode == Modes.Scrolling || mode == Modes.Clip;
        }

        /// <summary>Changes the panel's look to the game's Types value.</summary>
        public abstract void SetType(int typeEnum);

        /// <summary>Adds the scroll bar a Scrolling panel shows when its children do not fit.</summary>
        protected virtual void AddScrollBar() { }

        /// <summary>Art drawn centred on the top edge.</summary>
        public void SetDecoration(SpriteFrame frame) { decoration = frame; }

        /// <summary>A pointer (speech tail) drawn out from the middle of the edge in that direction.</summary>
        public void SetPointer(SpriteFrame frame, Directions direction)
        {
            pointer = frame;
            pointerDirection = direction;
        }

        /// <summary>Works out the corner sizes from Source; after a change of Source.</summary>
        public void SetDrawOffsets(bool andLayout = true)
        {
            if (Source == null) { cornerSize = farCornerSize = Point.Zero; }
            else
            {
                Rectangle tl = Source[(int)Parts.TopLeft], br = Source[(int)Parts.BottomRight];
                cornerSize = new Point(Math.Abs(tl.Width), Math.Abs(tl.Height));
                farCornerSize = new Point(Math.Abs(br.Width), Math.Abs(br.Height));
            }
            if (andLayout) UpdatePosition(true);
        }

        int Inset { get { return Margin + Padding; } }
        public int WidthSubPadding { get { return Offset.Width - Inset * 2; } }
        public int HeightSubPadding { get { return Offset.Height - Inset * 2; } }

        protected override Rectangle ChildArea
        {
            get
            {
                Rectangle area = basePosition;
                area.Inflate(-Inset, -Inset);
                return area;
            }
        }

        #region Scrolling

        public Point ContentSize { get { return new Point(WidthSubPadding, LowestChildBottom()); } }
        public Point ViewPortSize { get { return new Point(WidthSubPadding, HeightSubPadding); } }
        public Vector2 ScrollPosition { get { return -scroll; } }
        int MaxScroll { get { return Math.Max(0, ContentSize.Y - ViewPortSize.Y); } }

        /// <summary>Moves the content by amount (positive moves it down, showing what is above).</summary>
        public void Scroll(Vector2 amount, bool snap = false)
        {
            float y = MathHelper.Clamp(scrollTarget.Y + amount.Y, -MaxScroll, 0);
            if (SnapToNotches && ScrollNotchSize > 0 && y > -MaxScroll) y = (float)Math.Round(y / ScrollNotchSize) * ScrollNotchSize;
            scrollTarget = new Vector2(0, y);
            if (snap) scroll = scrollTarget;
        }

        /// <summary>Scrolls so that value (0 = top) is the first row shown.</summary>
        public void SetScroll(Vector2 value, bool snap = false)
        {
            scrollTarget = new Vector2(0, -MathHelper.Clamp(value.Y, 0, MaxScroll));
            if (snap) scroll = scrollTarget;
        }

        public void ResetScroll() { scroll = scrollTarget = Vector2.Zero; }

        /// <summary>Scrolls the least amount that shows the element (a child or a deeper descendant); snap skips the easing.</summary>
        public void ScrollToChildElement(UIElementBase element, bool snap = false)
        {
            if (element == null || !IsAncestorOf(element)) return;
            int top = element.Position.Y - (ChildArea.Y + OffsetChildren.Y);
            float shown = -scrollTarget.Y;
            if (top < shown) SetScroll(new Vector2(0, top), snap);
            else if (top + element.Position.Height > shown + ViewPortSize.Y) SetScroll(new Vector2(0, top + element.Position.Height - ViewPortSize.Y), snap);
        }

        #endregion

        protected override void Update()
        {
            if (Mode == Modes.Grow)
            {
                int height = Math.Max(originalOffset.Height, LowestChildBottom() + Inset * 2);
                if (height != Offset.Height) { Offset.Height = height; UpdatePosition(); }
            }
            if (Mode == Modes.Scrolling || Mode == Modes.Clip)
            {
                if (Mode == Modes.Scrolling && ScrollBar == null && MaxScroll > 0) AddScrollBar();
                scrollTarget.Y = MathHelper.Clamp(scrollTarget.Y, -MaxScroll, 0);
                scroll = Vector2.Lerp(scroll, scrollTarget, 0.35f);
                if (Math.Abs(scroll.Y - scrollTarget.Y) < 0.5f) scroll = scrollTarget;
                OffsetChildren = new Point(0, (int)Math.Round(scroll.Y));
            }
        }

        protected override void DisabledUpdate()
        {
            Update();
        }

        #region Draw

        protected override void DrawUnique(BaseGame game, Color color)
        {
            if (Source == null) return;
            SpriteFrame frame = SpriteSheets.GetSpriteFrame(ImageGroup, ImageName, false);
            if (frame == null || frame.Texture == null) return;
            if (cornerSize == Point.Zero) SetDrawOffsets(false);

            Rectangle r = ScaledPosition;
            Point s = Scale;
            int left = cornerSize.X * s.X, top = cornerSize.Y * s.Y, right = farCornerSize.X * s.X, bottom = farCornerSize.Y * s.Y;
            int midW = Math.Max(0, r.Width - left - right), midH = Math.Max(0, r.Height - top - bottom);

            DrawPart(frame, Parts.TopLeft, new Rectangle(r.X, r.Y, left, top), color);
            DrawPart(frame, Parts.Top, new Rectangle(r.X + left, r.Y, midW, top), color);
            DrawPart(frame, Parts.TopRight, new Rectangle(r.Right - right, r.Y, right, top), color);
            DrawPart(frame, Parts.Left, new Rectangle(r.X, r.Y + top, left, midH), color);
            DrawPart(frame, Parts.Center, new Rectangle(r.X + left, r.Y + top, midW, midH), color);
            DrawPart(frame, Parts.Right, new Rectangle(r.Right - right, r.Y + top, right, midH), color);
            DrawPart(frame, Parts.BottomLeft, new Rectangle(r.X, r.Bottom - bottom, left, bottom), color);
            DrawPart(frame, Parts.Bottom, new Rectangle(r.X + left, r.Bottom - bottom, midW, bottom), color);
            DrawPart(frame, Parts.BottomRight, new Rectangle(r.Right - right, r.Bottom - bottom, right, bottom), color);

            if (decoration != null && decoration.Texture != null)
            {
                Point size = decoration.Frame.Size * s;
                Renderer.StaticSpriteBatch.Draw(decoration.Texture, new Rectangle(r.Center.X - size.X / 2, r.Y - size.Y / 2, size.X, size.Y), decoration.Frame, color);
            }
            if (pointer != null && pointer.Texture != null)
            {
                Point size = pointer.Frame.Size * s;
                Rectangle dest;
                SpriteEffects effects = SpriteEffects.None;
                switch (pointerDirection)
                {
                    case Directions.Up: dest = new Rectangle(r.Center.X - size.X / 2, r.Y - size.Y + s.Y, size.X, size.Y); effects = SpriteEffects.FlipVertically; break;
                    case Directions.Left: dest = new Rectangle(r.X - size.X + s.X, r.Center.Y - size.Y / 2, size.X, size.Y); effects = SpriteEffects.FlipHorizontally; break;
                    case Directions.Right: dest = new Rectangle(r.Right - s.X, r.Center.Y - size.Y / 2, size.X, size.Y); break;
                    default: dest = new Rectangle(r.Center.X - size.X / 2, r.Bottom - s.Y, size.X, size.Y); break;
                }
                Renderer.StaticSpriteBatch.Draw(pointer.Texture, dest, pointer.Frame, color, 0, Vector2.Zero, effects, 0);
            }
        }

        void DrawPart(SpriteFrame frame, Parts part, Rectangle dest, Color color)
        {
            if (dest.Width <= 0 || dest.Height <= 0) return;
            Rectangle slice = Source[(int)part];
            SpriteEffects effects = SpriteEffects.None;
            if (slice.Width < 0) effects |= SpriteEffects.FlipHorizontally;
            if (slice.Height < 0) effects |= SpriteEffects.FlipVertically;
            Rectangle source = new Rectangle(frame.Frame.X + slice.X, frame.Frame.Y + slice.Y, Math.Abs(slice.Width), Math.Abs(slice.Height));
            if (source.Width == 0 || source.Height == 0) return;

            bool edge = part == Parts.Top || part == Parts.Bottom || part == Parts.Left || part == Parts.Right || part == Parts.Center;
            if (!edge || BorderLengthMode == BorderLengthModes.Simple || Mode == Modes.Stretch)
            {
                Renderer.StaticSpriteBatch.Draw(frame.Texture, dest, source, color, 0, Vector2.Zero, effects, 0);
                return;
            }

            // Hardmode: repeat the slice at its own size, the last tile cut to fit.
            int tileW = source.Width * Scale.X, tileH = source.Height * Scale.Y;
            for (int y = dest.Y; y < dest.Bottom; y += tileH)
                for (int x = dest.X; x < dest.Right; x += tileW)
                {
                    int w = Math.Min(tileW, dest.Right - x), h = Math.Min(tileH, dest.Bottom - y);
                    Rectangle src = new Rectangle(source.X, source.Y, Math.Max(1, w / Scale.X), Math.Max(1, h / Scale.Y));
                    Renderer.StaticSpriteBatch.Draw(frame.Texture, new Rectangle(x, y, w, h), src, color, 0, Vector2.Zero, effects, 0);
                }
        }

        #endregion
    }
}
