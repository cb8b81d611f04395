/*
 * Draws one trait row for the apothecary results window as a three-part label that widens from
 * nothing to MaxSize when shown. The owning window sets MaxSize, the vertical slot and the
 * horizontal start after creating the row, then calls Show. Update then advances the opening each
 * frame, delayed by the row id, and sets FinishedAnimating so the window knows when to move on.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;

namespace TopDownEditor.NewUI.Apothecary
{
    class TraitLabel : UIElementBase
    {
        /// <summary>
        /// Set once the opening has reached its end and never cleared.
        /// </summary>
        public bool FinishedAnimating
        {
            get;
            private set;
        }

        public int MaxSize
        {
            get;
            set;
        }

        private bool open;
        private bool playedSound;

        /// <summary>
        /// Opening progress, raised by 0.02 per frame after Show; the row's own progress is lerp
        /// minus id * 0.3.
        /// </summary>
        private float lerp;

        private int emptySize;

        private int id;

        private int originalOffsetX;

        private UILabel label;
        private UISprite middleSprite;

        public TraitLabel(UIElementBase parent, string text, int id, Types type)
            : base(parent, new Rectangle(Point.Zero, new Point(0, 20)), false)
        {
            this.id = id;

            var side = ApothecaryRatingWindow.Sides.Left;
            switch (type)
            {
                case Types.Left:
                    side = ApothecaryRatingWindow.Sides.Left;
                    break;
                case Types.Right:
                    side = ApothecaryRatingWindow.Sides.Right;
                    break;
            }

            // Left-column rows align right and right-column rows align left, mirroring the
            // columns; the text inset below is mirrored the same way.
            HAlign = side == ApothecaryRatingWindow.Sides.Left ? HAligns.Right : HAligns.Left;
            VAlign = VAligns.Top;

            string trait;
            switch (type)
            {
                case Types.Left:
                    trait = "leftlabel_";
                    break;
                default:
                    trait = "rightlabel_";
                    break;
            }

            UISprite leftSprite = new UISprite(this, "UI_Apothecary/Traits", trait + "left", Point.Zero);
            leftSprite.HAlign = HAligns.Left;
            middleSprite = new UISprite(this, "UI_Apothecary/Traits", trait + "middle", Point.Zero);
            middleSprite.HAlign = HAligns.Centre;
            UISprite rightSprite = new UISprite(this, "UI_Apothecary/Traits", trait + "right", Point.Zero);
            rightSprite.HAlign = HAligns.Right;

            emptySize = 32;

            Visible = false;

            label = new UILabel(this, text, new Point(side == ApothecaryRatingWindow.Sides.Left ? 12 : -16, 1), side == ApothecaryRatingWindow.Sides.Left ? UILabel.TextHAlignments.Left : UILabel.TextHAlignments.Right, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Typewriter, TextStyleEnum.ListItem_label) { HAlign = side == ApothecaryRatingWindow.Sides.Left ? HAligns.Left : HAligns.Right, DoNotQueue = true };

            // Starts as the text width plus 32 for the end caps; the window later overwrites it
            // with the widest row's value.
            MaxSize = label.RenderedWidth + emptySize;
        }

        public void SetOffsetOfTopItem(int y)
        {
            // Rows are 20 high and placed 21 apart, so id 2 with a top of 16 sits at y 58.
            Offset.Y = y + id * 21;
        }

        public void SetStartOffsetX(int x)
        {
            Offset.X = x;
            originalOffsetX = x;
        }

        public void Show()
        {
            open = true;
        }

        protected override void Update()
        {
            if (open)
            {
                // Row id 2 waits 30 frames (0.6 / 0.02) before it starts and finishes when lerp
                // passes 1.6, about 80 frames after Show; id 0 finishes after about 50.
                float offset = id * 0.3f;

                lerp += 0.02f;

                if (lerp > offset + 1f)
                {
                    lerp = offset + 1f;
                    FinishedAnimating = true;
                }

                if (!playedSound)
                {
                    // The slide sound plays once, on the first frame that this row's own progress
                    // is above zero.
                    if (lerp - offset > 0)
                    {
                        SoundManager.PlaySound("UI_Paper_Slide", 1f, id * 0.1f);
                        playedSound = true;
                    }
                }

                // Progress before the row's delay is clamped to 0, and the row only becomes
                // visible once the eased width is above zero.
                int width = (int)PennerDoubleAnimation.BackEaseOut(Math.Max(0, lerp - offset), 0, MaxSize);

                if (width > 0)
                {
                    Visible = true;
                }

                Offset.Width = width;

                middleSprite.SetWidth(width - emptySize);
            }
        }

        public enum Types
        {
            Left,
            Complete,
            Right
        }

    }
}
