/*
 * Shows a pressable button's state either by swapping sprites from a group or by switching the
 * panel type of a nine-slice behind a text label. Each constructor builds the sprite or the label
 * and then adds a Pressable feature. That feature's down-click and click events call the
 * overridable sound hooks, and its StateChanged calls ApplyState. ApplyState picks the look from
 * the Pressable's state and Disabled and records what it showed. Update and DisabledUpdate compare
 * against that record every frame, so a change of Disabled also redraws the button.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// A pressable button: either three sprites of a group (neutral, hover, pressed, and
    /// optionally disabled), or a text on a panel whose type (the game's nine-slice Types value)
    /// follows the state. The game class supplies the panel (NineSlice) and the click sounds.
    /// </summary>
    public abstract class UIButtonBase : UIElementBase
    {
        public UIFeature_Pressable Pressable { get; private set; }
        public UILabel Label { get; private set; }
        public UISprite Sprite { get; private set; }
        /// <summary>The button plays its click sounds.</summary>
        public bool Sound = true;

        string group, neutral, hover, press, disabledSprite;
        readonly int neutralType, hoverType, pressType;
        UINineSliceBase nineSlice;

        /// <summary>The panel behind a text button; setting it fits it to the button and puts it behind the text.</summary>
        protected UINineSliceBase NineSlice
        {
            get { return nineSlice; }
            set
            {
                nineSlice = value;
                // A null panel is stored as none, and ApplyState then skips its branch.
                if (value == null) return;
                // Reparents only when the panel belongs elsewhere, so setting the same panel twice
                // leaves the child list alone.
                if (value.Parent != this) value.SetParent(this);
                value.Offset = new Rectangle(Point.Zero, Offset.Size);
                value.IgnoreMouseover = true;
                // Moving the panel to the back of the children keeps the label in front of it.
                SendChildToBack(value);
                // Gives the new panel the current state's type and size at once instead of waiting
                // for the next state change.
                ApplyState();
            }
        }

        public SpriteEffects SpriteEffect
        {
            get { return Sprite != null ? Sprite.SpriteEffect : SpriteEffects.None; }
            set { if (Sprite != null) Sprite.SpriteEffect = value; }
        }

        /// <summary>A button of sprites from a group; its size is the neutral sprite's.</summary>
        protected UIButtonBase(UIElementBase parent, Rectangle offset, string group, string neutral, string hover, string press, string disabled = null, bool sound = true, UIFeature_Pressable.ActiveModes activeMode = UIFeature_Pressable.ActiveModes.Select, Buttons? button = null)
            : base(parent, offset, true)
        {
            this.group = group;
            this.neutral = neutral;
            this.hover = hover;
            this.press = press;
            // An empty name counts as no disabled sprite, so ApplyState falls back to the state
            // sprites.
            disabledSprite = string.IsNullOrEmpty(disabled) ? null : disabled;
            Sound = sound;
            // The sprite ignores the mouse so hover and presses land on the button itself.
            Sprite = new UISprite(this, group, neutral) { IgnoreMouseover = true };
            // A zero size means taking the neutral sprite's size; the Point constructor always
            // passes Point.Zero. originalOffset gets the same size so it matches Offset.
            if (offset.Width == 0 && offset.Height == 0)
            {
                Offset.Size = Sprite.Offset.Size;
                originalOffset.Size = Offset.Size;
            }
            CreatePressable(activeMode, button);
        }

        protected UIButtonBase(UIElementBase parent, Point offset, string group, string neutral, string hover, string press, string disabled = null, bool sound = true, UIFeature_Pressable.ActiveModes activeMode = UIFeature_Pressable.ActiveModes.Select, Buttons? button = null)
            : this(parent, new Rectangle(offset, Point.Zero), group, neutral, hover, press, disabled, sound, activeMode, button)
        {
        }

        /// <summary>A text button at (x, y) of the given size; the three types are the panel's for each state.</summary>
        protected UIButtonBase(UIElementBase parent, int x, int y, int width, string text, int height = 32, int neutralType = 0, int hoverType = 0, int pressType = 0, bool sound = true, UIFeature_Pressable.ActiveModes activeMode = UIFeature_Pressable.ActiveModes.Select, Buttons? button = null)
            : base(parent, new Rectangle(x, y, width, height), true)
        {
            this.neutralType = neutralType;
            this.hoverType = hoverType;
            this.pressType = pressType;
            Sound = sound;
            // The label covers the whole button, centred both ways, and cuts long text with an
            // ellipsis.
            Label = new UILabel(this, text, new Rectangle(0, 0, width, height), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Middle, 1, UILabel.WriteStyles.Instant, TextStyleEnum.ButtonText) { TruncateWithEllipsis = true };
            CreatePressable(activeMode, button);
        }

        void CreatePressable(UIFeature_Pressable.ActiveModes activeMode, Buttons? button)
        {
            Pressable = AddFeature(new UIFeature_Pressable(this, Actions.Interact1, button, MouseClicks.Left, activeMode), true) as UIFeature_Pressable;
            Pressable.DownClicked += PlayDownClickSound;
            Pressable.Clicked += PlayUpClickSound;
            Pressable.StateChanged += ApplyState;
        }

        public void SetText(string text)
        {
            if (Label != null) Label.SetText(text);
        }

        /// <summary>Changes the sprites of a sprite button.</summary>
        public void SetSprites(string group, string neutral, string hover, string press, string disabled = null)
        {
            this.group = group;
            this.neutral = neutral;
            this.hover = hover;
            this.press = press;
            disabledSprite = string.IsNullOrEmpty(disabled) ? null : disabled;
            ApplyState();
        }

        protected virtual void PlayDownClickSound() { }
        protected virtual void PlayUpClickSound() { }

        /// <summary>
        /// Cast from -1 so it is unlikely to equal the Pressable's state, and the first Update
        /// applies the look.
        /// </summary>
        UIFeature_Pressable.States shownState = (UIFeature_Pressable.States)(-1);
        DisabledValues shownDisabled;

        void ApplyState()
        {
            UIFeature_Pressable.States state = Pressable == null ? UIFeature_Pressable.States.Idle : Pressable.State;
            shownState = state;
            shownDisabled = Disabled;
            if (Sprite != null)
            {
                // The disabled sprite wins only when the button is disabled and one was given.
                // Otherwise Pressed picks press and Hover picks hover, and any other state picks
                // neutral. For example, a disabled button with no disabled sprite that is hovered
                // shows hover.
                string name = Disabled != DisabledValues.None && disabledSprite != null ? disabledSprite
                    : state == UIFeature_Pressable.States.Pressed ? press
                    : state == UIFeature_Pressable.States.Hover ? hover : neutral;
                // An empty name leaves the current sprite in place.
                if (!string.IsNullOrEmpty(name)) Sprite.SetSprite(group, name);
            }
            if (nineSlice != null)
            {
                // The panel type follows the same state choice, but Disabled plays no part in it.
                nineSlice.SetType(state == UIFeature_Pressable.States.Pressed ? pressType : state == UIFeature_Pressable.States.Hover ? hoverType : neutralType);
                // Resizing here lets a resized button carry its panel and label along on the next
                // ApplyState.
                nineSlice.Offset.Size = Offset.Size;
            }
            if (Label != null)
            {
                Label.Offset.Size = Offset.Size;
                // A pressed text button drops its label by one pixel.
                Label.Offset.Y = state == UIFeature_Pressable.States.Pressed ? 1 : 0;
            }
        }

        protected override void Update()
        {
            // Checks both the state and Disabled every frame, so a change that raised no
            // StateChanged still updates the look.
            if (Pressable != null && (Pressable.State != shownState || Disabled != shownDisabled)) ApplyState();
        }

        protected override void DisabledUpdate()
        {
            // The same check runs while the element is disabled, so its look keeps following.
            if (Pressable != null && (Pressable.State != shownState || Disabled != shownDisabled)) ApplyState();
        }
    }
}
