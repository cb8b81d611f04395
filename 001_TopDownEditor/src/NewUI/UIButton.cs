/*
 * Wraps UIButtonBase with three pass-through constructors. The text constructor also builds a
 * nine-slice background of the given width and height in the neutral style. Small helpers expose
 * the label text, force a press from code, and add a pointer to the nine-slice. The down and up
 * click sounds play only when Sound is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
namespace TopDownEditor.NewUI
{
    class UIButton : UIButtonBase
    { 
        public UIButton(UIElementBase parent, Rectangle offset, string group, string neutral, string hover, string press, string disabled = null, bool sound = true, UIFeature_Pressable.ActiveModes activeMode = UIFeature_Pressable.ActiveModes.Select, Buttons? button = null)
            : base(parent, offset, group, neutral, hover, press, disabled, sound, activeMode, button)
        {
        }

        public UIButton(UIElementBase parent, Point offset, string group, string neutral, string hover, string press, string disabled = null, bool sound = true, UIFeature_Pressable.ActiveModes activeMode = UIFeature_Pressable.ActiveModes.Select, Buttons? button = null)
            : base(parent, offset, group, neutral, hover, press, disabled, sound, activeMode, button)
        {
        }

        /// <summary>A text button on a panel whose type follows the state (neutral, hover, pressed).</summary>
        public UIButton(UIElementBase parent, int x, int y, int width, string text, int height = 32, UINineSlice.Types neutral = UINineSlice.Types.Button_Neutral, UINineSlice.Types hover = UINineSlice.Types.Button_Hover, UINineSlice.Types press = UINineSlice.Types.Button_Press, bool sound = true, UIFeature_Pressable.ActiveModes activeMode = UIFeature_Pressable.ActiveModes.Select, Buttons? button = null)
            : base(parent, x, y, width, text, height, (int)neutral, (int)hover, (int)press, sound, activeMode, button)
        {
            // The base receives the style types as ints, and this nine-slice gives the button its
            // starting neutral look at the requested size.
            NineSlice = new UINineSlice(this, neutral, new Rectangle(0, 0, width, height));
        }

        public string GetLabelText()
        {
            // Returns null when the button has no label.
            return Label != null ? Label.RawText : null;
        }

        /// <summary>Presses the button from code this frame, as if its action were held.</summary>
        public void OverridePress()
        {
            Pressable.OverridePress();
        }

        /// <summary>
        /// The cast needs NineSlice to be a UINineSlice, as the text constructor creates. The
        /// method returns the button so calls can be chained.
        /// </summary>
        public UIButton AddPointer(UIElementBase.Directions direction)
        {
            ((UINineSlice)NineSlice).SetPointer(direction);
            return this;
        }

        protected override void PlayDownClickSound()
        {
            if ( Sound)
            {
                SoundManager.Play("UI-ButtonDown");
            }

        }

        protected override void PlayUpClickSound()
        {
            if (Sound)
            {
                SoundManager.Play("UI-ButtonUp");
            }
        }
    }
}
