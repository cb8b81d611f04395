/*
 * Holds a 64-pixel-tall strip with two rows of effect labels. Above effects run rightward from the
 * top-left. Below effects run leftward from a right-aligned anchor near the bottom. Each new label
 * is offset by the summed widths of the labels already in its row.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;

namespace TopDownEditor.NewUI
{
    class NameAndEffects : UIElementBase
    {
        private UITextInputPreview textInput;
        private List<UIFancyLabel> aboveEffects;
        private List<UIFancyLabel> belowEffects;

        public NameAndEffects(UIElementBase parent, string name, Point location, int width) : base(parent, new Rectangle(location.X, location.Y, width, 64))
        {
            aboveEffects = new List<UIFancyLabel>();
            belowEffects = new List<UIFancyLabel>();
        }

        public void AddAboveEffect(string effect)
        {
            // Labels 40 and 30 wide put the third above effect at x 70.
            var x = EffectListWidth(aboveEffects);
            var label = new UIFancyLabel(this, new Point(x, 0), effect, UILabel.TextHAlignments.Left);
            label.HAlign = HAligns.Left;
            label.VAlign = VAligns.Top;
            label.IgnoreSizeAndPosition = true;
            aboveEffects.Add(label);
        }

        public void AddBelowEffect(string effect)
        {
            var x = EffectListWidth(belowEffects);
            // The first below label sits at x 60; each later one moves left by the widths already
            // placed, e.g. 60 - 40 = 20 after a 40-wide label.
            var label = new UIFancyLabel(this, new Point(-x + 60, 30), effect, UILabel.TextHAlignments.Right);
            label.HAlign = HAligns.Right;
            label.VAlign = VAligns.Bottom;
            label.IgnoreSizeAndPosition = true;
            belowEffects.Add(label);
        }

        /// <summary>
        /// An empty list gives 0, so the first label in a row uses the base position.
        /// </summary>
        private int EffectListWidth(List<UIFancyLabel> list)
        {
            int x = 0;
            foreach (var item in list)
            {
                x += item.Offset.Width;
            }
            return x;
        }
    }
}
