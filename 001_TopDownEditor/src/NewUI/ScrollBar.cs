/*
 * A themed scroll bar built on ScrollBarBase. The constructor makes it 12 pixels thick across the
 * chosen direction and picks sprite names for the style. It then builds up and down arrow buttons
 * with a three-piece bar (top, middle, bottom); BookGold instead gets a single sliced bar with end
 * caps and notches and no buttons. The base class supplies the bar's position, size, hover and
 * grab state and the scrolling itself, and the buttons drive it through Scroll. Each frame Update
 * pins a vertical bar to its parent's right edge. DrawUnique then lays out the bar pieces from
 * BarPosition and BarSize, or draws the BookGold track, caps and notches by hand.
 */
namespace TopDownEditor.NewUI
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MonoProtoFramework;
    using MonoProtoFramework.NewUI;
    using System;
    #endregion

    internal class ScrollBar : ScrollBarBase
    {
        #region Public Enumerations

        public enum Styles
        {
            Blank,
            Inventory,
            TextBox,
            BookGold,
            Paper
        }

        #endregion

        #region Private Fields

        private const string SpriteGroup = "UI/ScrollBar";
        /// <summary>
        /// Thickness of the bar across its scroll direction, and the size forced onto the arrow
        /// buttons in the themed styles.
        /// </summary>
        private const int    DefaultWidth = 12;

        /// <summary>
        /// Both stay null for BookGold, which creates no arrow buttons.
        /// </summary>
        private UIButton upButton, downButton;
        /// <summary>
        /// barTop, barMiddle and barBottom are set in every style except BookGold; barButton,
        /// endSprite and notchSprite are set only in BookGold. DrawUnique picks its path by whether
        /// barTop is null.
        /// </summary>
        private UISprite track, notchSprite, endSprite, barTop, barMiddle, barBottom, barButton;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Vertical bars are 12 wide and size tall; horizontal bars are size wide and 12 tall.
        /// </summary>
        public ScrollBar(UIElementBase parent, Point offset, int size, IUIScrollable scrollableElement, int scrollPerClick, Styles style, Directions direction = Directions.Vertical, bool hideWhenFull = false) :
            base(parent, offset, direction == Directions.Vertical ? DefaultWidth : size, direction == Directions.Vertical ? size : DefaultWidth, scrollableElement, scrollPerClick, hideWhenFull)
        {
            IgnoreParentChildOffset = true;

            string upNormal   = "";
            string upHover    = "";
            string upActive   = "";
            bool   showButton = true;

            // Paper, Inventory and TextBox use one sprite for all three button states; Blank falls
            // to the default case with separate normal, hover and pressed sprites.
            switch (style)
            {
                case Styles.BookGold: showButton = false; break;
                case Styles.Paper:
                    upNormal = "paper_button";
                    upHover  = "paper_button";
                    upActive = "paper_button";
                    break;
                case Styles.Inventory:
                    upNormal = "inventory_button";
                    upHover  = "inventory_button";
                    upActive = "inventory_button";
                    break;
                case Styles.TextBox:
                    upNormal = "textbox_button";
                    upHover  = "textbox_button";
                    upActive = "textbox_button";
                    break;
                default:
                    upNormal = "button_normal";
                    upHover  = "button_hover";
                    upActive = "button_pressed";
                    break;
            }

            if (showButton)
            {
                upButton   = new UIButton(this, Point.Zero, SpriteGroup, upNormal, upHover, upActive, "") { Selectable = false };

                // The down button sits one button length before the far end, with coordinates
                // swapped for horizontal bars: size 100 gives (0, 88) vertically and (88, 0)
                // horizontally.
                Point downPosition = new Point( 0, size - DefaultWidth);

                if (direction == Directions.Horizontal)
                    downPosition = new Point(downPosition.Y, downPosition.X);

                downButton = new UIButton(this, downPosition, SpriteGroup, upNormal, upHover, upActive, "") { Selectable = false };
                // The down button reuses the up sprite, flipped along the scroll axis so its arrow
                // faces the other way.
                downButton.SpriteEffect = direction == Directions.Horizontal ? SpriteEffects.FlipHorizontally : SpriteEffects.FlipVertically;

                upButton.Activated   += () => Scroll(-ScrollAmount);
                downButton.Activated += () => Scroll( ScrollAmount);

                buttonSize = upButton.Offset.Width;
            }

            // Start of the track along the bar: just after the up button, or 0 when there are no
            // buttons.
            int location = upButton == null ? 0 : upButton.Offset.Width;

            switch (style)
            {
                case Styles.BookGold:
                    track      = new UISprite(this, SpriteGroup, "gold_track", new Point(location, 0));
                    barButton  = new UISprite(this, SpriteGroup, "gold_bar");
                    // Splits the sprite into three frames side by side; DrawUnique shows frame 0
                    // normally, 1 on hover and 2 while grabbed.
                    barButton.Sprite.Slice(3, 1);
                    height     = barButton.Offset.Height;
                    // location is 0 here because BookGold has no buttons, so buttonSize becomes
                    // -3; the notch positions in DrawUnique start from it.
                    buttonSize = location - 3;

                    // Passes the width of one frame, not of the whole sheet, to LockBarSize.
                    LockBarSize(barButton.Sprite.SliceSize.X);

                    // Both are created hidden; DrawUnique positions and draws them explicitly.
                    endSprite  = new UISprite(this, SpriteGroup, "gold_end")  { Visible = false };
                    notchSprite = new UISprite(this, SpriteGroup, "gold_notch") { Visible = false };
                    break;
                case Styles.Paper:
                    // The track starts 6 pixels in and is sent to the back, so the bar pieces and
                    // buttons draw over it.
                    track      = new UISprite(this, SpriteGroup, "paper_track",  new Point(0, 6)) { HAlign = HAligns.Middle }.SendSelfToBack() as UISprite;
                    barTop     = new UISprite(this, SpriteGroup, "paper_top",    Point.Zero)      { HAlign = HAligns.Middle };
                    barMiddle  = new UISprite(this, SpriteGroup, "paper_middle", Point.Zero)      { HAlign = HAligns.Middle };
                    barBottom  = new UISprite(this, SpriteGroup, "paper_bottom", Point.Zero)      { HAlign = HAligns.Middle };

                    // Centre the buttons, nudge the up button by 3 on X and the down button by (3,
                    // 4), then force both to 12 by 12; Inventory and TextBox repeat the same
                    // adjustment.
                    upButton.Align(Aligns.Middle);
                    downButton.Align(Aligns.Middle);

                    upButton.Offset.Location   += new Point(3, 0);
                    downButton.Offset.Location += new Point(3, 4);
                    downButton.Offset.Size      = new Point(DefaultWidth, DefaultWidth);
                    upButton.Offset.Size        = new Point(DefaultWidth, DefaultWidth);
                    break;
                case Styles.Inventory:
                    track      = new UISprite(this, SpriteGroup, "inventory_track",  new Point(0, 6)) { HAlign = HAligns.Middle }.SendSelfToBack() as UISprite;
                    barTop     = new UISprite(this, SpriteGroup, "inventory_top",    Point.Zero)      { HAlign = HAligns.Middle };
                    barMiddle  = new UISprite(this, SpriteGroup, "inventory_middle", Point.Zero)      { HAlign = HAligns.Middle };
                    barBottom  = new UISprite(this, SpriteGroup, "inventory_bottom", Point.Zero)      { HAlign = HAligns.Middle };

                    upButton.Align(Aligns.Middle);
                    downButton.Align(Aligns.Middle);

                    upButton.Offset.Location   += new Point(3, 0);
                    downButton.Offset.Location += new Point(3, 4);
                    downButton.Offset.Size      = new Point(DefaultWidth, DefaultWidth);
                    upButton.Offset.Size        = new Point(DefaultWidth, DefaultWidth);
                    break;
                case Styles.TextBox:
                    track      = new UISprite(this, SpriteGroup, "textbox_track",      new Point(0, 6)) { HAlign = HAligns.Middle }.SendSelfToBack() as UISprite;
                    barTop     = new UISprite(this, SpriteGroup, "textbox_bar_top",    Point.Zero)      { HAlign = HAligns.Middle };
                    barMiddle  = new UISprite(this, SpriteGroup, "textbox_bar_middle", Point.Zero)      { HAlign = HAligns.Middle };
                    barBottom  = new UISprite(this, SpriteGroup, "textbox_bar_bottom", Point.Zero)      { HAlign = HAligns.Middle };

                    upButton.Align(Aligns.Middle);
                    downButton.Align(Aligns.Middle);

                    upButton.Offset.Location   += new Point(3, 0);
                    downButton.Offset.Location += new Point(3, 4);
                    downButton.Offset.Size      = new Point(DefaultWidth, DefaultWidth);
                    upButton.Offset.Size        = new Point(DefaultWidth, DefaultWidth);
                    break;
                default:
                    // Blank reuses the inventory track but leaves the bar pieces unaligned and the
                    // buttons where they were placed above.
                    track      = new UISprite(this, SpriteGroup, "inventory_track", new Point(0, 6)) { HAlign = HAligns.Middle }.SendSelfToBack() as UISprite;
                    barTop     = new UISprite(this, SpriteGroup, "top",    Point.Zero);
                    barMiddle  = new UISprite(this, SpriteGroup, "middle", Point.Zero);
                    barBottom  = new UISprite(this, SpriteGroup, "bottom", Point.Zero);
                    break;
            }

            // Only three-piece bars are turned for horizontal use: each piece is rotated by -π/2
            // and shifted down by the 12-pixel thickness to make up for the turn.
            if (barButton == null && direction == Directions.Horizontal && barTop != null)
            {
                barTop.Rotation    = -MathHelper.PiOver2;
                barMiddle.Rotation = -MathHelper.PiOver2;
                barBottom.Rotation = -MathHelper.PiOver2;

                barTop.Offset.Y    = DefaultWidth;
                barMiddle.Offset.Y = DefaultWidth;
                barBottom.Offset.Y = DefaultWidth;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Feeds the base class the secondary thumbstick reading from GameStatePlayGame's
        /// keybindings.
        /// </summary>
        protected override Vector2 SecondaryThumbstick() => GameStatePlayGame.keybindings.SecondaryThumbstick();

        protected override void Update()
        {
            // Re-pins a vertical bar each frame to the parent's right edge while keeping its
            // original shift: parent width 200 and original X 0 give X = 188.
            if (direction == Directions.Vertical)
                Offset.X = Parent.Offset.Width - DefaultWidth + originalOffset.X;

            base.Update();
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            // barTop is null only for BookGold, so this branch draws the sliced bar, track, caps
            // and notches.
            if (barTop == null)
            {
                barButton.Offset.X         = BarPosition;
                // Hover wins over grab, so hovering shows frame 1 even while the bar is grabbed.
                barButton.Sprite.CurrentSliceX = HoverBar ? 1 : Grabbed ? 2 : 0;

                // The track is stretched to the full width, marked hidden, then drawn here
                // directly after its position is refreshed.
                track.Offset.Width = Offset.Width;

                track.Visible      = false;
                track.UpdatePosition(true);
                track.Draw(game, this, Color.White, instant: true);

                if (endSprite  != null)
                {
                    // One end sprite serves as both caps: it is drawn unflipped just left of the
                    // bar, then flipped at the right edge, which is the state it keeps afterwards.
                    endSprite.Offset.X      = -endSprite.Offset.Width;
                    endSprite.SpriteEffect  = SpriteEffects.None;
                    endSprite.UpdatePosition(true);
                    endSprite.Draw(game, this, Color.White, instant: true);
                    endSprite.Offset.X      = Offset.Width;
                    endSprite.SpriteEffect  = SpriteEffects.FlipHorizontally;
                    endSprite.UpdatePosition(true);
                    endSprite.Draw(game, this, Color.White, instant: true);
                }

                if (notchSprite != null)
                {
                    // Spacing between notches is the bar's travel (ScrollArea minus bar width)
                    // split into one fewer gap than there are scroll steps. For example,
                    // ScrollArea 100, bar 10, content width 50 and ScrollAmount 10 give 5 steps
                    // and 90 / 4 = 22.5 pixels.
                    float changeEveryPixels = (ScrollArea - barButton.Offset.Width) / ((float)ScrollableElement.ContentSize.X / ScrollAmount - 1);

                    for (int i = 0; i < (ScrollableElement.ContentSize.X / ScrollAmount); i++)
                    {
                        Rectangle check = notchSprite.Offset;
                        // Centres notch i under the bar's middle at step i; with buttonSize -3,
                        // bar 10 and notch 4, step 1 gives floor(-3 + 5 + 22.5 - 2) = 22.
                        notchSprite.Offset.X = (int)Math.Floor(buttonSize + barButton.Offset.Width / 2f + i * changeEveryPixels - notchSprite.Offset.Width / 2f);

                        // The screen position is recomputed only when the offset moved, since the
                        // same sprite is redrawn for every notch.
                        if (check != notchSprite.Offset) notchSprite.UpdatePosition(true);

                        notchSprite.Draw(game, this, Color.White, instant: true);
                    }
                }
            }
            else
            {
                switch (direction)
                {
                    case Directions.Vertical:
                    {
                        // Stacks the three pieces to cover BarPosition through BarPosition +
                        // BarSize: position 20, size 40 and caps 4 tall put the top at 20, the
                        // middle at 24 with height 32, and the bottom at 56.
                        barTop.Offset.Y = BarPosition;
                        barMiddle.Offset.Y = BarPosition + barTop.Offset.Height;
                        barMiddle.SetHeight(BarSize - barTop.Offset.Height - barBottom.Offset.Height);
                        barBottom.Offset.Y = BarPosition + BarSize - barBottom.Offset.Height;

                        Rectangle oldRect = track.Offset;
                        // The track stops 12 pixels short of the bar's height, and its position is
                        // refreshed only when that changes.
                        track.Offset.Height = Offset.Height - DefaultWidth;

                        if (oldRect != track.Offset) track.UpdatePosition(true);
                    }
                    break;

                    case Directions.Horizontal:
                        // The pieces' heights serve as lengths along X because the pieces were
                        // rotated a quarter turn; the track is not resized in this direction.
                        barTop.Offset.X    = BarPosition;
                        barMiddle.Offset.X = BarPosition + barTop.Offset.Height;
                        barMiddle.SetHeight(BarSize - barTop.Offset.Height - barBottom.Offset.Height);
                        barBottom.Offset.X = BarPosition + BarSize - barBottom.Offset.Height;
                        break;
                }
            }
        }

        #endregion
    }
}
