/*
 * Draws a text label inside a frame of three sprites: a left end cap, a middle piece stretched to
 * the text width, and a right end cap. The element's width is the label's rendered width plus both
 * caps, and each Update re-derives it so the frame follows text changes. Center or right aligned
 * text is then moved within that width.
 */
namespace TopDownEditor.NewUI
{
    using Microsoft.Xna.Framework;
    using MonoProtoFramework.NewUI;
    using MonoProtoFramework;

    internal class UIFancyLabel : UIElementBase
    {
        public UILabel Label { get; private set; }

        private UISprite leftSprite;
        private UISprite midSprite;
        private UISprite rightSprite;

        /// <summary>
        /// Combined width of both end-cap sprites, added to the text width to get the element's
        /// total width.
        /// </summary>
        private int extraWidth = 0;

        public UIFancyLabel(UIElementBase parent, Point position, string text, UILabel.TextHAlignments alignment = UILabel.TextHAlignments.Center, TextStyleEnum textStyle = TextStyleEnum.WithBackgroundWrap, StickDirection direction = StickDirection.UP)
            : base(parent, new Rectangle(position, Point.Zero))
        {
            this.Label = new UILabel(this, text, Point.Zero, alignment, UILabel.TextVAlignments.Left, int.MaxValue, UILabel.WriteStyles.Left, textStyle);

            this.leftSprite = new UISprite(this, "UI/LabelPointer", "labelpointer_endleft", new Point(0, -15)).Align(Aligns.Left) as UISprite;
            this.midSprite = new UISprite(this, "UI/LabelPointer", "labelpointer_mid", new Point(7, -15)).SetWidth(this.Label.RenderedWidth).Align(Aligns.Left) as UISprite;
            this.rightSprite = new UISprite(this, "UI/LabelPointer", "labelpointer_endright", new Point(0, -15)).Align(Aligns.Right) as UISprite;

            this.extraWidth += this.leftSprite.Offset.Size.X + this.rightSprite.Offset.Size.X;

            // Height comes from the left cap sprite, not from the text.
            this.Offset.Size = new Point(this.Label.RenderedWidth + this.extraWidth, this.leftSprite.Offset.Size.Y);
        }

        protected override void Update()
        {
            this.Offset.Size = new Point(this.Label.RenderedWidth + this.extraWidth, this.Offset.Size.Y);
            this.midSprite.SetWidth(this.Label.RenderedWidth);


            switch (this.Label.TextHAlignment)
            {
                // For example, a width of 100 puts the label's X at 50; Update leaves X unchanged
                // for left alignment.
                case UILabel.TextHAlignments.Center: this.Label.Offset.X = this.Offset.Width / 2; break;
                case UILabel.TextHAlignments.Right: this.Label.Offset.X = this.Offset.Width; break;
            }
        }
    }
}
