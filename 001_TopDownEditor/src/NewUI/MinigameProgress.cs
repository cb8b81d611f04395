/*
 * Shows a banner after a minigame stage is cleared or finished, sized to fit its translated text,
 * and advances the minigame once the banner is dismissed. Accept or Back starts the slide-out
 * animation. Update then sees that the banner is no longer visible and asks the manager to close
 * the root, once only. The root's AfterClose event runs Progress, which advances either the
 * cooking minigame or the given blacksmith element. PopUp builds a fresh root with no close
 * animation and always uses the cooking purpose.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Linq;
using TopDownEditor;
using TopDownEditor.NewUI.Blacksmith;
using TopDownEditor.NewUI.Cooking;

namespace TopDownEditor.NewUI
{
    class MinigameProgress : UIElementBase
    {
        public enum Purposes
        {
            Cooking,
            Blacksmith
        }

        /// <summary>
        /// Only Good selects the "minigame_good" slice; the aliases take their parent's value, so
        /// Great and Crit draw the good style and Okay and Normal draw the ok style.
        /// </summary>
        public enum Types
        {
            OK,
            Good,

            Okay = OK,
            Normal = OK,
            Great = Good,
            Crit = Good,
        }

        public enum States
        {
            StageClear,
            Complete
        }
        /// <summary>
        /// Chooses which progress call runs after the popup's root closes.
        /// </summary>
        private Purposes purpose;
        /// <summary>
        /// Read only by the Blacksmith branch of Progress.
        /// </summary>
        private UIElementBase progressElement;
        private ThreeSlice threeSlice;
        private UIElementBase container;
        /// <summary>
        /// Set after the first close request so later frames don't request it again.
        /// </summary>
        private bool done;

        public MinigameProgress(Purposes purpose, UIElementBase parent, Types type, States state, string key, string substitute = null, string substitute2 = null, UIElementBase progressElement = null) : base(parent)
        {
            this.progressElement = progressElement;
            this.purpose = purpose;
            // These keys are measured translated, as the label below draws them, so the width
            // tracks the drawn text's length.
            var stageString = state == States.Complete ? "UI_MinigameProgress_Complete" : "UI_MinigameProgress_StageClear";
            var width = (int)(GlobalFonts.CleanPixelFontNative.MeasureString(TextManager.Get(stageString)).X);
            // Null when no key is given; substitute2 is only used when substitute is also
            // non-null.
            var keyString = key == null ? null : (substitute == null ? TextManager.Get(key) : TextManager.GetSub(key, substitute, substitute2));
            if (keyString != null)
            {
                // The banner fits the wider text: with stage text 120 wide and key text 150 wide,
                // width becomes 150 and the slice is 150 + 48 = 198 wide.
                width = Math.Max(width, (int)GlobalFonts.CleanPixelFontNative.MeasureString(keyString).X);
            }
            threeSlice = new ThreeSlice(this, "UI/ThreeSlice", type == Types.Good ? "minigame_good" : "minigame_ok", Point.Zero, width + 48, null, 0, false, true, TextStyleEnum.Title2, true).Align(Aligns.Screen) as ThreeSlice;
            threeSlice.AnimateIn(AnimationTypes.ExtraInput);
            // Matches the slice's size and clips its children so the labels don't draw outside the
            // banner.
            container = new UIEmpty(threeSlice, new Rectangle(0, 0, threeSlice.Offset.Width, threeSlice.Offset.Height)).Align(Aligns.Center);
            container.ScissorChildren = true;
            // With no key, a single label sits at the top, aligned to the screen; otherwise the
            // stage text and key text stack at y 10 and y 30.
            if (keyString == null)
            {
                new UILabel(container, TextManager.Get(stageString), new Point(0, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Title3).Align(Aligns.Screen);
            }
            else
            {
                new UILabel(container, TextManager.Get(stageString), new Point(0, 10), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Title3).Align(Aligns.Center);
                new UILabel(container, keyString, new Point(0, 30), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Title3).Align(Aligns.Center);
            }

            // Accept and Back both start only the slide-out; the root is closed later by Update.
            var feature = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Interact1, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.Open), true) as UIFeature_Pressable;
            feature.Clicked += AnimateOut;
            var feature2 = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Back, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.Open), true) as UIFeature_Pressable;
            feature2.Clicked += AnimateOut;

            // Progress is tied to the root closing, so game progress advances only after the popup
            // is fully gone.
            Root.AfterClose += Progress;
        }

        private void AnimateOut()
        {
            // The root is not closed here; Update closes it once the slice is no longer visible.
            threeSlice.AnimateOut(AnimationTypes.ExtraInput, closeRootOnComplete: false);
        }

        protected override void Update()
        {
            // Checked every frame so the clipping area stays 24 pixels narrower than the slice.
            container.Offset.Width = threeSlice.Offset.Width - 24;
            if (!done && !done && !threeSlice.Visible)
            {
                // Closing the root raises AfterClose, which runs Progress.
                Manager.RequestCloseRoot();
                done = true;
            }
        }

        private void Progress()
        {
            switch (purpose)
            {
                case Purposes.Cooking:
                    CookingManager.Progress();
                    break;
                case Purposes.Blacksmith:
                    (progressElement as Blacksmith.Blacksmith).Progress();
                    break;
                default:
                    break;
            }
        }

        public static void PopUp(Types type, States state, string key = null)
        {
            SoundManager.Play("UI_Accept", 1, 0, 0);
            var root = UIManagerBase.Instance.AddNewRoot(false, false, true, UIRoot.SoundSets.DefaultSounds);
            // With no close animation, the root closes as soon as the slice has finished animating
            // out.
            root.SetCloseAnimation(AnimationTypes.None, 0, 0);
            // Always uses the cooking purpose with no progress element, so popups made this way
            // only drive CookingManager.
            new MinigameProgress(Purposes.Cooking, root, type, state, key);
        }
    }
}
