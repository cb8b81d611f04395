using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// A control hint: the key or button of an action in a small box, next to what it does.
    /// Pressing the action (or clicking the hint) raises Activated. The game class names the key
    /// (UpdateControls) and plays the sounds.
    /// </summary>
    public abstract class UIControlHintBase : UIElementBase
    {
        /// <summary>Which side of the text the key box is on.</summary>
        public enum ButtonPosition { Left, Right }

        public enum Modes
        {
            Normal, Press, Hold, MenuNavigate, RegisterBlocks,
            Default = Normal, Full = Normal, FreeOneKey = Normal, PressAndHold = Hold,
        }

        const int Spacing = 4, Height = 16;

        protected UIFeature_Pressable pressable;
        public UIFeature_Pressable Pressable { get { return pressable; } }
        protected UIFeature_Pressable cancelPressable;
        /// <summary>The actions the hint answers to; the first is the one shown.</summary>
        protected Actions[] mappings;
        /// <summary>The key's name, in the key box.</summary>
        protected UILabel labelKey;
        public UILabel Label { get; private set; }
        protected UIEmpty keyBox;
        protected readonly ButtonPosition buttonPosition;
        protected readonly Modes mode;
        protected readonly bool gamePadOnly;
        /// <summary>Drawn only while its root takes input.</summary>
        public bool OnlyDrawIfCurrentRoot;

        bool controlsSet;
        int minimumTextWidth;

        protected UIControlHintBase(UIElementBase parent, Point location, string text, Actions mapping, ButtonPosition buttonPosition = ButtonPosition.Left, Buttons? specificButton = null, bool defaultCancel = false, bool requiresHold = false, bool gamePadOnly = false, Modes mode = Modes.Normal, Keys? specificKey = null)
            : base(parent, new Rectangle(location, new Point(0, Height)), false)
        {
            mappings = new[] { mapping };
            this.buttonPosition = buttonPosition;
            this.mode = mode;
            this.gamePadOnly = gamePadOnly;

            keyBox = new UIEmpty(this, new Rectangle(0, 0, Height, Height)) { FillColor = new Color(40, 28, 24), IgnoreMouseover = true };
            labelKey = new UILabel(keyBox, "", new Rectangle(0, 0, Height, Height), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Middle, 1, UILabel.WriteStyles.Instant, TextStyleEnum.Button_White);
            Label = new UILabel(this, text, new Point(0, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Middle, 1, UILabel.WriteStyles.Instant, TextStyleEnum.ButtonText) { };
            Label.Offset.Height = Height;

            pressable = AddFeature(new UIFeature_Pressable(this, mapping, specificButton, MouseClicks.Left, ActiveModes.RootActive, requiresHold || mode == Modes.Hold), true) as UIFeature_Pressable;
            pressable.specificKey = specificKey;
            pressable.DownClicked += PlayDownClickSound;
            pressable.Clicked += PlayUpClickSound;
            if (defaultCancel && mapping != Actions.Back)
            {
                cancelPressable = AddFeature(new UIFeature_Pressable(this, Actions.Back, null, MouseClicks.None, ActiveModes.RootActive), true) as UIFeature_Pressable;
                cancelPressable.Clicked += PlayUpClickSound;
            }
            Layout();
        }

        /// <summary>Shows the key of the first action in the key box (the game class names keys its own way).</summary>
        protected virtual void UpdateControls()
        {
            if (pressable.specificKey.HasValue) labelKey.SetText(pressable.specificKey.Value.ToString());
            else if (Manager != null) labelKey.SetText(Manager.KeyMapping(mappings[0]).ToString());
            Layout();
        }

        public void SetText(string text)
        {
            Label.SetText(text);
            Layout();
        }

        /// <summary>The text takes at least this width, so hints side by side line up.</summary>
        public void SetMinimumTextWidth(int width)
        {
            minimumTextWidth = width;
            Layout();
        }

        /// <summary>Key box and text side by side; the hint takes their total size.</summary>
        protected void Layout()
        {
            int keyWidth = Math.Max(Height, labelKey.RenderedWidth + 6);
            keyBox.Offset.Width = keyWidth;
            labelKey.Offset.Width = keyWidth;
            int textWidth = Math.Max(Label.RenderedWidth, minimumTextWidth);
            if (buttonPosition == ButtonPosition.Left)
            {
                keyBox.Offset.X = 0;
                Label.Offset.X = keyWidth + Spacing;
            }
            else
            {
                Label.Offset.X = 0;
                keyBox.Offset.X = textWidth + Spacing;
            }
            Offset.Width = keyWidth + Spacing + textWidth;
            Offset.Height = Height;
        }

        protected virtual void PlayDownClickSound() { }
        protected virtual void PlayUpClickSound() { }

        protected override void Update()
        {
            if (!controlsSet)
            {
                controlsSet = true;
                UpdateControls();
            }
            if (gamePadOnly && Manager != null) Visible = !Manager.UsingMouse;
            Layout();
        }

        public override void Draw(BaseGame game, UIElementBase parent, Color color, bool instant = false)
        {
            if (OnlyDrawIfCurrentRoot && (Root == null || !Root.IsCurrentRootOrOverlay)) return;
            base.Draw(game, parent, color, instant);
        }
    }
}
