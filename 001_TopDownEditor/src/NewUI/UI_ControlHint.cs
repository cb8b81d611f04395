/*
 * Shows an action's localized text together with its key, either docked in a corner of a root or
 * placed at a point in a parent. Both constructors format the text with substitute when one is
 * given. They also subscribe UpdateControls to keybinding remaps and unsubscribe on close, so a
 * closed hint stops reacting. UpdateControls shows the specific key if one is set, otherwise the
 * key bound to the first mapping, shortening "Escape" to "Esc". Presses play paper button sounds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
    class UI_ControlHint : UIControlHintBase
    {
        /// <summary>A small icon shown beside the text (e.g. an important dialogue option's mark).</summary>
        public UISprite miniIcon;

        /// <summary>The root's "Back" hint in the bottom-right corner, on the cancel action.</summary>
        public UI_ControlHint(UIRoot root) : this(root, UIRoot.Corners.BottomRight, "UI_Back", UIManagerBase.Actions.Cancel)
        {
        }

        public UI_ControlHint(UIRoot root, UIRoot.Corners corner, string key, UIManagerBase.Actions mapping,Buttons? specificButton=null, bool defaultCancel = false, bool requiresHold = false,bool gamePadOnly=false,Modes mode=Modes.Normal,Keys? specificKey=null,string substitute=null) : base(root, 
            Point.Zero,
            substitute==null?TextManager.Get(key):string.Format(TextManager.Get(key),substitute),
            mapping, 
            corner == UIRoot.Corners.BottomRight ? UIControlHintBase.ButtonPosition.Left : UIControlHintBase.ButtonPosition.Right,
            specificButton,
            defaultCancel,
            requiresHold,
            gamePadOnly,
            mode,
            specificKey)
        {
            // Registers the hint with the root's corner so the root places it.
            root.AddCornerControlHint(corner, this);
            GameStatePlayGame.keybindings.Remapped +=UpdateControls;
            OnClose += CloseAction;
        }

        public UI_ControlHint(UIElementBase parent, Point location, string key, UIManagerBase.Actions mapping,Buttons? specificButton = null, bool defaultCancel=false, bool requiresHold = false, bool gamePadOnly =false, Modes mode = Modes.Normal, ButtonPosition buttonPosition = ButtonPosition.Left,string substitute=null) : base(parent, location, 
            substitute==null? TextManager.Get(key):string.Format(TextManager.Get(key),substitute), 
            mapping, 
            buttonPosition,
            specificButton, 
            defaultCancel,
            requiresHold,
            gamePadOnly,
            mode)
        {
            GameStatePlayGame.keybindings.Remapped +=UpdateControls;
            OnClose += CloseAction;
        }
        protected override void UpdateControls()
        {
            string keyName;
            if ( pressable.specificKey.HasValue )
            {
                keyName= StringCache.GetKeyName(pressable.specificKey.Value);
            }
            else
            {
                // Only the first mapping is looked up, so a hint bound to several actions shows
                // just that first key.
                keyName = StringCache.GetKeyName(GameStatePlayGame.keybindings.GetKey((MappingLookup)Manager.GetGameSpecificMapping(mappings[0])));
            }
            if (keyName == "Escape")
            {
                keyName = "Esc";
            }
            labelKey.SetText(keyName);
        }

        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Detaches from Remapped when the hint closes so the keybinding event no longer holds it.
        /// </summary>
        void CloseAction()
        {
            GameStatePlayGame.keybindings.Remapped -=UpdateControls;
        }

        protected override void PlayDownClickSound()
        {
            SoundManager.Play("UI-ButtonDown-Paper");
        }

        protected override void PlayUpClickSound()
        {
            SoundManager.Play("UI-ButtonUp-Paper");
        }
    }

}
