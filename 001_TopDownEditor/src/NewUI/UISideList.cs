/*
 * Draws a one-line option picker: an optional caption on the left and a right-aligned ThreeSlice
 * button showing the current entry of a fixed string list. Left/right input, or a click on the
 * button's left or right half, steps Value through Slide. Slide wraps or clamps at the ends. On a
 * real change it updates the text, calls the setAction callback, plays a sound and bobs the text.
 * Update records which half the mouse is over and picks sprites, text styles and highlight colours
 * from the press state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Runtime.CompilerServices;

namespace TopDownEditor.NewUI
{
    internal class UISideList : UIElementBase
    {
        UISideList.Styles style;
        string SpriteGroup = "UI/SideList";

        MonoProtoFramework.NewUI.UILabel label, selectedLabel;
        MonoProtoFramework.NewUI.UIFeature_Pressable pressable;
        ThreeSlice threeSlice;
        List<string> values;

        /// <summary>
        /// Not updated while the pressable is Pressed, so the click handler uses the half recorded
        /// before the press.
        /// </summary>
        bool mouseOnRight;

        public int Value { get; private set; }
        /// <summary>
        /// Whether stepping past either end wraps to the other end or stops there.
        /// </summary>
        bool canWrap;

        /// <summary>
        /// Called with the new Value on every successful Slide and on Set.
        /// </summary>
        System.Action<int> SetAction;

        public enum Styles
        {
            Default,
            Paper
        }

        public UISideList(UIElementBase parent, string label, List<string> values, Point offset, int width, int defaultState, System.Action<int> setAction, Styles style = Styles.Default, int buttonSize = 128, bool canWrap = true) : base(parent, new Rectangle(offset.X, offset.Y, width, 16))
        {
            this.style = style;
            this.canWrap = canWrap;

            // The caption is created only for a non-empty label and gets the width left over after
            // the button. Otherwise label stays null, which is why later code checks it.
            if (label != null && label.Length > 0)
            {
                this.label = new UILabel(this, "", new Rectangle(0, 0, width - buttonSize, 0), style: style == Styles.Paper ? MonoProtoFramework.TextStyleEnum._labelPaperHeadline : TextStyleEnum.Font40) { TruncateWithEllipsis = true };
                this.label.SetText(label);
            }

            if (style == Styles.Paper)
            {
                SpriteGroup = "UI/SideList/Paper";
            }

            CursorInflate = 2;

            BlockScrolling(Directions.Left, Left, true);
            BlockScrolling(Directions.Right, Right, true);

            // A mouse-up click steps by the half under the mouse: right half forward, left half
            // back.
            pressable = AddFeature(new UIFeature_Pressable(this, action: Actions.Interact1, mouseClick: UIFeature_Pressable.MouseClicks.UP), true) as UIFeature_Pressable;
            pressable.Clicked += () =>
            {
                if (mouseOnRight)
                {
                    Right();
                }
                else
                {
                    Left();
                }
            };

            SetAction = setAction;
            Value = defaultState;
            threeSlice = new ThreeSlice(this, SpriteGroup, "off", Point.Zero, buttonSize).Align(Aligns.TopRight) as ThreeSlice;
            // defaultState must be a valid index into values, because it is read here before the
            // list is copied.
            selectedLabel = new UILabel(threeSlice, values[defaultState], Point.Zero, MonoProtoFramework.NewUI.UILabel.TextHAlignments.Center, MonoProtoFramework.NewUI.UILabel.TextVAlignments.Top, int.MaxValue, MonoProtoFramework.NewUI.UILabel.WriteStyles.Immediate, style == Styles.Paper ? TextStyleEnum._labelPaperHeadlineWhite : TextStyleEnum.Font40).Align(Aligns.Center) as UILabel;
            // A copy is kept, so later changes to the caller's list do not change the entries
            // shown.
            this.values = new List<string>(values.Count);
            this.values.AddRange(values);
        }

        void DownClicked()
        {
            SoundManager.Play("UI-ButtonDown");
        }

        /// <summary>
        /// The bob offset sign follows the step direction. Nothing animates when Slide refuses the
        /// move.
        /// </summary>
        public void Left()
        {
            if (Slide(-1))
            {
                selectedLabel.AnimateIn(AnimationTypes.Bob, 2, 1.5f);
            }
        }

        public void Right()
        {
            if (Slide(1))
            {
                selectedLabel.AnimateIn(AnimationTypes.Bob, 2, -1.5f);
            }
        }

        /// <summary>
        /// direction is ±1, so testing for -1 and values.Count is enough. Example with three
        /// entries at Value 2, stepping Right: 3 wraps to 0. Without wrapping, Value is set back to
        /// 2 and the method returns false, skipping the label update, callback and sound.
        /// </summary>
        bool Slide(int direction)
        {
            Value += direction;
            if (Value < 0)
            {
                if (canWrap)
                {
                    Value = values.Count - 1;
                }
                else
                {
                    Value = 0;
                    return false;
                }
            }
            if (Value == values.Count)
            {
                if (canWrap)
                {
                    Value = 0;
                }
                else
                {
                    Value = values.Count - 1;
                    return false;
                }
            }
            SetLabel();
            SetAction(Value);
            SoundManager.Play("UI-ButtonUp", 1, direction > 0 ? 0.25f : -0.25f);

            return true;
        }

        /// <summary>
        /// Unlike Slide, this does no wrapping, clamping or sound. value must be a valid index,
        /// because SetLabel reads values[Value].
        /// </summary>
        public void Set(int value)
        {
            Value = value;
            SetLabel();
            SetAction(value);
        }

        void SetLabel()
        {
            selectedLabel.SetText(values[Value]);
        }

        protected override void Update()
        {
            if (pressable.State != UIFeature_Pressable.States.Pressed)
            {
                mouseOnRight = threeSlice.MousePositionInside.X > threeSlice.Offset.Width / 2;
            }

            #region Visuals
            // Reset each frame; the Pressed case below lowers the text by one pixel.
            selectedLabel.Offset.Y = 0;
            switch (pressable.State)
            {
                case UIFeature_Pressable.States.Hovered:
                    // The both-arrows hover sprite is used in gamepad display mode or without a
                    // mouse. Otherwise the arrow matches mouseOnRight.
                    threeSlice.SetSprite(UIManagerBase.GamepadDisplayMode || !Manager.UsingMouse ? "off_hover_arrows" : mouseOnRight ? "off_hover_arrows_right" : "off_hover_arrows_left");
                    if (style == Styles.Paper)
                    {
                        // Paper style shows hover by switching to the non-white headline style
                        // instead of yellow colouring.
                        selectedLabel.TextStyleEnum = MonoProtoFramework.TextStyleEnum._labelPaperHeadline;
                    }
                    else
                    {
                        if (label != null)
                        {
                            label.OverrideInnerColor = Color.Yellow;
                        }

                        selectedLabel.OverrideInnerColor = Color.Yellow;
                    }
                    break;

                case UIFeature_Pressable.States.Pressed:

                    if (Manager.UsingMouse && mouseOnRight)
                    {
                        threeSlice.SetSprite("off_press_arrows_right");
                    }
                    else if (Manager.UsingMouse)
                    {
                        threeSlice.SetSprite("off_press_arrows_left");
                    }
                    else
                    {
                        threeSlice.SetSprite("off_press");
                    }

                    selectedLabel.Offset.Y = 1;
                    if (style == Styles.Paper)
                    {
                        selectedLabel.TextStyleEnum = MonoProtoFramework.TextStyleEnum._labelPaperHeadlineWhite;
                    }
                    break;

                default:
                    threeSlice.SetSprite("off");
                    if (label != null)
                    {
                        label.OverrideInnerColor = null;
                    }

                    selectedLabel.OverrideInnerColor = null;

                    if (style == Styles.Paper)
                    {
                        selectedLabel.TextStyleEnum = MonoProtoFramework.TextStyleEnum._labelPaperHeadlineWhite;
                    }
                    break;
            }
            selectedLabel.UpdatePosition();

            // The default branch clears the caption colour. For keyboard or gamepad navigation, it
            // is set yellow again while the list is selected but neither hovered nor pressed.
            if (!Manager.UsingMouse && IsSelfSelected && pressable.State == UIFeature_Pressable.States.None && style == Styles.Default && label != null)
            {
                label.OverrideInnerColor = Color.Yellow;
            }
            #endregion
        }
    }
}
