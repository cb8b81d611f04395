/*
 * Shows a speech bubble: a nine-slice with a pointer holds a clipped, typewritten label sized for
 * a set number of lines and pops in with a Big animation. SetText queues text and replays the
 * appear animation when the bubble is hidden or still appearing. Update hands the queued text to
 * the label once animation stops.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
    class DialogueBubble : UIElementBase
    {
        private UINineSlice nineSlice;
        private UILabel label;
        private int width;
        private int lines;
        private string nextText;
        public bool EndOfText
        {
            get { return label.FinishedTypewriter; }
        }
        public DialogueBubble(UIElementBase parent, Point location, int width = 300, int lines = 3, Directions pointerDirection = Directions.Up)
            : base(parent, new Rectangle(location.X, location.Y, width, 32))
        {
            this.width = width;
            this.lines = lines;

            label = new UILabel(null, null, new Rectangle(0, 2, width - 32, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, lines, UILabel.WriteStyles.Auto, TextStyleEnum.BlackHaeretReduced, false, true)
            {
                HAlign = HAligns.Center,
                VAlign = VAligns.Top
            };

            // The height is one line height per line plus 48, so with a line height of 16 and 3
            // lines it is 96.
            Offset.Height = label.LineHeight * lines + 48;

            nineSlice = (new UINineSlice(this, UINineSlice.Types.Dialogue_Square, UINineSlice.Modes.Three).SetPointer(pointerDirection)).Align(Aligns.Center) as UINineSlice;

            if (pointerDirection == Directions.Up)
            {
                OffsetChildren.Y = 16;
            }

            label.ScissorChildren = true;
            // The label is created without a parent and attached once the nine-slice exists.
            label.SetParent(nineSlice, false);
            AnimateIn(AnimationTypes.Big, 1f, 1f, 0f, false);
        }
        public void SetText(string text)
        {
            if (!Visible || Animation == Animations.Appearing)
            {
                AnimateIn(AnimationTypes.Big, 1f, 1f, 0f, false);
            }
            nextText = text;
        }

        protected override void Update()
        {
            if (!Animating && nextText != null)
            {
                label.SetText(nextText, false);
                nextText = null;
            }
            // Keeps the nine-slice 32 pixels shorter than the bubble every frame.
            nineSlice.Offset.Height = Offset.Height - 32;
        }
    }
}
