using System;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// Logic of a scroll bar for an IUIScrollable: where the bar sits and how long it is along
    /// the track, dragging it with the mouse, the mouse wheel and the second stick. A game class
    /// draws it (buttons and bar pieces) from BarPosition and BarSize.
    /// </summary>
    public abstract class ScrollBarBase : UIElementBase
    {
        /// <summary>Vertical or Horizontal.</summary>
        protected Directions direction;
        public IUIScrollable ScrollableElement { get; private set; }
        /// <summary>How far one click of a button or the wheel scrolls.</summary>
        public int ScrollAmount;
        /// <summary>Length the buttons take at each end of the track.</summary>
        protected int buttonSize;
        /// <summary>Thickness of the bar across the track.</summary>
        protected int height;
        /// <summary>A vertical scroll of the content runs the other way to the bar.</summary>
        public bool InvertVertical;
        /// <summary>The second stick scrolls even when nothing in the scrolled element is selected.</summary>
        public bool AlwaysScrollWithSecondaryThumbstick;
        /// <summary>The owner shows and hides the bar; otherwise it hides itself when everything fits.</summary>
        public bool ManuallySetVisibility;

        readonly bool hideWhenFull;
        int lockedBarSize;
        int grabOffset;

        public bool Grabbed { get; private set; }
        public bool HoverBar { get; private set; }

        protected ScrollBarBase(UIElementBase parent, Point offset, int width, int height, IUIScrollable scrollableElement, int scrollPerClick, bool hideWhenFull = false)
            : base(parent, new Rectangle(offset, new Point(width, height)), false)
        {
            ScrollableElement = scrollableElement;
            ScrollAmount = scrollPerClick;
            this.hideWhenFull = hideWhenFull;
            direction = height >= width ? Directions.Vertical : Directions.Horizontal;
            this.height = direction == Directions.Vertical ? width : height;
        }

        bool Vertical { get { return direction != Directions.Horizontal; } }
        int Length { get { return Vertical ? Offset.Height : Offset.Width; } }
        int Content { get { return ScrollableElement == null ? 0 : Vertical ? ScrollableElement.ContentSize.Y : ScrollableElement.ContentSize.X; } }
        int View { get { return ScrollableElement == null ? 0 : Vertical ? ScrollableElement.ViewPortSize.Y : ScrollableElement.ViewPortSize.X; } }
        float Scrolled { get { return ScrollableElement == null ? 0 : Vertical ? ScrollableElement.ScrollPosition.Y : ScrollableElement.ScrollPosition.X; } }

        /// <summary>Length of track the bar moves along (between the buttons).</summary>
        public int ScrollArea { get { return Math.Max(0, Length - buttonSize * 2); } }

        /// <summary>Length of the bar: the share of the content that shows, or the locked size.</summary>
        public int BarSize
        {
            get
            {
                if (lockedBarSize > 0) return lockedBarSize;
                if (Content <= 0 || View >= Content) return ScrollArea;
                return Math.Max(8, (int)(ScrollArea * (View / (float)Content)));
            }
        }

        /// <summary>Start of the bar along the track, from the start of the element.</summary>
        public int BarPosition
        {
            get
            {
                float range = Content - View;
                float t = range <= 0 ? 0 : MathHelper.Clamp(Math.Abs(Scrolled) / range, 0, 1);
                return buttonSize + (int)Math.Round((ScrollArea - BarSize) * t);
            }
        }

        /// <summary>Fixes the bar's length (e.g. a bar drawn from one sprite).</summary>
        protected void LockBarSize(int size) { lockedBarSize = size; }

        /// <summary>Scrolls the content by amount along the bar's direction.</summary>
        public void Scroll(int amount)
        {
            if (ScrollableElement == null) return;
            if (Vertical) ScrollableElement.Scroll(new Vector2(0, InvertVertical ? -amount : amount));
            else ScrollableElement.Scroll(new Vector2(amount, 0));
        }

        /// <summary>The second stick of the pad (the game reads it); zero when there is none.</summary>
        protected virtual Vector2 SecondaryThumbstick() { return Vector2.Zero; }

        protected override void Update()
        {
            if (ScrollableElement == null) return;
            if (!ManuallySetVisibility && hideWhenFull) Visible = Content > View;
            if (!OwnVisibleProperty) { Grabbed = false; return; }

            int mouseAlong = Vertical ? MousePositionInside.Y : MousePositionInside.X;
            bool over = MouseOver();
            HoverBar = over && mouseAlong >= BarPosition && mouseAlong < BarPosition + BarSize;
            MouseInput mouse = BaseGame.mouseInput;

            if (mouse != null && over && mouse.MouseLeftButtonJustPressed && mouseAlong >= buttonSize && mouseAlong < Length - buttonSize)
            {
                Grabbed = true;
                grabOffset = HoverBar ? mouseAlong - BarPosition : BarSize / 2;
            }
            if (Grabbed)
            {
                if (mouse == null || !mouse.mouseLeftPressed) Grabbed = false;
                else
                {
                    float free = ScrollArea - BarSize;
                    float t = free <= 0 ? 0 : MathHelper.Clamp((mouseAlong - grabOffset - buttonSize) / free, 0, 1);
                    float target = t * Math.Max(0, Content - View);
                    Vector2 position = ScrollableElement.ScrollPosition;
                    if (Vertical) position.Y = target;
                    else position.X = target;
                    ScrollableElement.SetScroll(position, true);
                }
            }

            // Mouse wheel over the scrolled element or the bar.
            UIElementBase scrolled = ScrollableElement as UIElementBase;
            if (mouse != null && (over || (scrolled != null && scrolled.MouseOver())))
            {
                int wheel = mouse.GetScrollWheelDifference();
                if (wheel != 0) Scroll(wheel > 0 ? -ScrollAmount : ScrollAmount);
            }

            // Second stick, while the scrolled element (or something in it) is selected.
            if (AlwaysScrollWithSecondaryThumbstick || (scrolled != null && scrolled.IsSelfOrChildSelected))
            {
                Vector2 stick = SecondaryThumbstick();
                float along = Vertical ? -stick.Y : stick.X;
                if (Math.Abs(along) > 0.3f && Frames % 4 == 0) Scroll(along > 0 ? ScrollAmount : -ScrollAmount);
            }
        }
    }
}
