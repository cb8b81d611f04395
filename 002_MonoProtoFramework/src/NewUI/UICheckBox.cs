/*
 * A 16-pixel-high tick box: a dark square holds a yellow inner square that shows while checked,
 * with a label after it. A left click on it, or Interact1 while it is selected, calls Toggle,
 * which flips the state and passes it to the action.
 */
using System;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>A tick box with a text; pressing it flips the state and passes it to the action.</summary>
    public class UICheckBox : UIElementBase
    {
        const int BoxSize = 12;

        public bool Checked { get; private set; }
        public UILabel Label { get; private set; }
        public UIFeature_Pressable Pressable { get; private set; }

        readonly Action<bool> setAction;
        readonly UIEmpty box;
        readonly UISolidColor tick;

        public UICheckBox(UIElementBase parent, string text, Point offset, int width, bool state, Action<bool> setAction)
            : base(parent, new Rectangle(offset, new Point(width, 16)), true)
        {
            this.setAction = setAction;
            Checked = state;
            box = new UIEmpty(this, new Rectangle(2, 2, BoxSize, BoxSize)) { FillColor = new Color(40, 28, 24), IgnoreMouseover = true };
            // The tick is 6 pixels square at 3,3 inside the 12-pixel box, so it is centred with 3
            // pixels on each side.
            tick = new UISolidColor(box, new Rectangle(3, 3, BoxSize - 6, BoxSize - 6), new Color(255, 206, 84)) { Visible = state, IgnoreMouseover = true };
            // The label starts 20 pixels in; a width of 100 leaves it 80, and longer text ends in
            // an ellipsis.
            Label = new UILabel(this, text, new Rectangle(BoxSize + 8, 0, width - BoxSize - 8, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Middle, 1, UILabel.WriteStyles.Instant, TextStyleEnum.Default) { TruncateWithEllipsis = true };
            Pressable = AddFeature(new UIFeature_Pressable(this, Actions.Interact1, null, MouseClicks.Left, ActiveModes.Select, false, Toggle)) as UIFeature_Pressable;
        }

        public void SetChecked(bool state, bool runAction = false)
        {
            Checked = state;
            tick.Visible = state;
            // Calls from code leave the action alone unless they ask; only Toggle passes true.
            if (runAction) setAction?.Invoke(state);
        }

        void Toggle() { SetChecked(!Checked, true); }
    }
}
