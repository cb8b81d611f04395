/*
 * Draws one sprite frame stretched along one axis as three parts: a start cap from the frame's
 * leading part, a one-pixel row or column stretched to fill the middle, and an end cap from the
 * frame's trailing part or, when mirrored, the start cap flipped. The constructor sizes the
 * element from the frame and can create a centred UILabel through SetText. DrawUnique rebuilds all
 * three parts from the current Position on each draw, with locations in doubled units.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace TopDownEditor.NewUI
{
    class ThreeSlice : UIElementBase
    {
        public UILabel Label { get; private set; }
        /// <summary>
        /// Empty until a label exists; after SetText(null) the label is only hidden, so this still
        /// returns the last text set.
        /// </summary>
        public string RawText {
            get {
                return this.Label != null ? this.Label.RawText : "";
            }
        }

        bool vertical;
        string group;
        SpriteFrame frame;
        TextStyleEnum textStyle;
        bool bold;
        Color textSolidBackground;
        int textOffsetY;
        bool mirrorSecondHalf;
        bool doNotQueueText;

        /// <summary>
        /// The initial 8px thickness is replaced by the sprite's own size once the frame is loaded.
        /// A size of 0 takes the sprite's own length (twice, less the shared column, when mirrored).
        /// </summary>
        public ThreeSlice(UIElementBase parent, string group, string sprite, Point position = default(Point), int size = 0, string text = null, int textOffsetY = 0, bool vertical = false, bool mirrorSecondHalf = false, TextStyleEnum textStyle = TextStyleEnum.GrayWhite, bool bold = true, bool doNotQueueText = false, Color? textSolidBackground = null) : base(parent, new Rectangle(position, new Point(vertical ? 8 : size, vertical ? size : 8)), false) {
            this.group = group;
            this.textOffsetY = textOffsetY;
            this.vertical = vertical;
            this.mirrorSecondHalf = mirrorSecondHalf;
            this.textSolidBackground = textSolidBackground == null ? Color.Transparent : textSolidBackground.Value;
            this.doNotQueueText = doNotQueueText;
            // The frame is loaded before the size is resolved, because both a size of 0 and the
            // element's thickness come from its SourceSize.
            this.frame = SpriteSheets.GetSpriteFrame(group, sprite, false);
            if (size <= 0) {
                int length = vertical ? this.frame.SourceSize.Y : this.frame.SourceSize.X;
                // For example, a 9-pixel source gives 9 unmirrored, or 17 mirrored: eight columns,
                // the shared middle column, then eight flipped columns.
                size = mirrorSecondHalf ? length * 2 - 1 : length;
            }
            if (vertical) {
                this.Offset = new Rectangle(position, new Point(this.frame.SourceSize.X, size));
            } else {
                this.Offset = new Rectangle(position, new Point(size, this.frame.SourceSize.Y));
            }

            // These are set before the SetText call below because the first non-null SetText
            // builds the label from them.
            this.textStyle = textStyle;
            this.bold = bold;

            if (text != null) {
                this.SetText(text);
            }
        }

        /// <summary>
        /// Swaps only the frame; Offset keeps the size worked out from the constructor's sprite, as
        /// it does in SetSprite.
        /// </summary>
        public void SetSpriteFrame(string sprite) {
            this.frame = SpriteSheets.GetSpriteFrame(this.group, sprite, false);
        }

        public void SetText(string text) {
            // Null hides an existing label rather than removing it, and does nothing if there is
            // no label yet.
            if (text == null) {
                if (this.Label != null) {
                    this.Label.Visible = false;
                }
                return;
            }
            if (this.Label == null) {
                // The first text creates a label centred in the strip and moved down by
                // textOffsetY; its style, bold, background and queueing are fixed here and kept by
                // later calls.
                this.Label = new UILabel(this, text, new Point(0, this.textOffsetY), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Center, int.MaxValue, UILabel.WriteStyles.Normal, this.textStyle, this.bold, null, true) { SolidBackground = this.textSolidBackground, DoNotQueue = this.doNotQueueText }.Align(Aligns.Center) as UILabel;
            } else {
                this.Label.SetText(text);
                this.Label.Visible = true;
                // Resets the label's box width to the rendered width of the new text.
                this.Label.Offset.Width = this.Label.RenderedWidth;
            }
        }

        public void SetSprite(string name) {
            this.frame = SpriteSheets.GetSpriteFrame(this.group, name, false);
        }

        protected override void DrawUnique(BaseGame game, Color color) {
            if (this.frame == null) {
                return;
            }

            // Locations and the middle stretch factor are multiplied by this to reach doubled
            // units.
            Point doubled = new Point(2);

            if (this.vertical) {
                int height = this.frame.SourceSize.Y;
                // Cap length is half the sprite; when the second half is mirrored the first cap is
                // drawn at all but the last row, which serves as the stretched middle, and reused flipped.
                int target = this.mirrorSecondHalf ? height - 1 : Math.Min(base.Position.Height / 2, (int)Math.Floor(height / 2f));

                this.frame.DrawPartial(new Rectangle(base.Position.Location * doubled, new Point(base.Position.Width, target)), color, new Rectangle(0, 0, this.frame.Frame.Width, target));
                if (base.Position.Height > target * (this.mirrorSecondHalf ? 1 : 2)) {
                    this.frame.DrawPartial(new Rectangle(base.Position.Location * doubled + new Point(0, target) * doubled, Point.Zero), color, new Rectangle(0, target, this.frame.Frame.Width, 1), 0, null, SpriteEffects.None, true, false, null, new Vector2(1, base.Position.Height - target * 2) * 2);
                }

                if (this.mirrorSecondHalf) {
                    this.frame.DrawPartial(new Rectangle(base.Position.Location * doubled + new Point(0, base.Position.Height - target) * doubled, new Point(base.Position.Width, target)), color, new Rectangle(0, 0, this.frame.Frame.Width, target), 0f, null, SpriteEffects.FlipVertically, true, false, null, null);
                } else {
                    this.frame.DrawPartial(new Rectangle(base.Position.Location * doubled + new Point(0, base.Position.Height - target) * doubled, new Point(base.Position.Width, target)), color, new Rectangle(0, height - target, this.frame.Frame.Width, target), 0f, null, SpriteEffects.None, true, false, null, null);
                }
            } else {
                int width = this.frame.SourceSize.X;
                // Unmirrored, a 9-pixel source gives 4-column caps (0-3 and 5-8) around middle
                // column 4; mirrored, it gives 8, with column 8 as the middle.
                int target = this.mirrorSecondHalf ? width - 1 : (int)Math.Floor(width / 2f);
                // Caps are capped at half the element's width, so a 6-wide element with a 9-pixel
                // source uses 3-column caps and draws no middle.
                target = Math.Min(this.Offset.Width / 2, target);

                this.frame.DrawPartial(new Rectangle(base.Position.Location * doubled, new Point(target, base.Position.Height)), color, new Rectangle(0, 0, target, this.frame.Frame.Height));
                if (base.Position.Width > target * (this.mirrorSecondHalf ? 1 : 2)) {
                    // For a 40-wide element with 4-column caps, the middle column is scaled by (40
                    // - 8) * 2 = 64 doubled units and fills x 4 to 35.
                    this.frame.DrawPartial(new Rectangle(base.Position.Location * doubled + new Point(target, 0) * doubled, Point.Zero), color, new Rectangle(target, 0, 1, this.frame.Frame.Height), 0, null, SpriteEffects.None, true, false, null, new Vector2(base.Position.Width - target * 2, 1) * 2);
                }

                if (this.mirrorSecondHalf) {
                    // With the default mirrored size of 17 and target 8, the flipped cap starts at
                    // x 9, right after the one-column middle.
                    this.frame.DrawPartial(new Rectangle(base.Position.Location * doubled + new Point(base.Position.Width - target, 0) * doubled, new Point(target, base.Position.Height)), color, new Rectangle(0, 0, target, this.frame.Frame.Height), 0f, null, SpriteEffects.FlipHorizontally, true, false, null, null);
                } else {
                    // Unmirrored, the end cap is the last target columns of the source,
                    // right-aligned to the element.
                    this.frame.DrawPartial(new Rectangle(base.Position.Location * doubled + new Point(base.Position.Width - target, 0) * doubled, new Point(target, base.Position.Height)), color, new Rectangle(width - target, 0, target, this.frame.Frame.Height), 0f, null, SpriteEffects.None, true, false, null, null);
                }
            }
        }
    }
}
