using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
namespace TopDownEditor.NewUI
{
    class UIButton : UIButtonBase
    { 
        /// <summary>
        /// Returns this so the call can be chained after construction. The cast fails if NineSlice
        /// is not a UINineSlice.
        /// </summary>
        public UIButton AddPointer(UIElementBase.Directions direction)
        {
            ((UINineSlice)NineSlice).SetPointer(direction);
            return this;
        }

        protected override void PlayDownClickSound()
        {
            // Button sounds play only when Sound is set. Control hints play their paper sounds
            // without that check.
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
