using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor;

namespace TopDownEditor.NewUI
{
    /// <summary>
    /// Bridges the shared UI framework's abstract actions to this game's keybinding table, so menus
    /// follow whatever keys and buttons the player has rebound.
    /// </summary>
    class UIManager : UIManagerBase
    {
        public UIManager() : base()
        {
            RegisterGameSpecificMapping(Actions.Start, (int)MappingLookup.Start);
            RegisterGameSpecificMapping(Actions.Interact1, (int)MappingLookup.Interact);
            RegisterGameSpecificMapping(Actions.Interact2, (int)MappingLookup.Interact2);
            RegisterGameSpecificMapping(Actions.Up, (int)MappingLookup.Up);
            RegisterGameSpecificMapping(Actions.Down, (int)MappingLookup.Down);
            RegisterGameSpecificMapping(Actions.Left, (int)MappingLookup.Left);
            RegisterGameSpecificMapping(Actions.Right, (int)MappingLookup.Right);
            RegisterGameSpecificMapping(Actions.Back, (int)MappingLookup.Back);
            RegisterGameSpecificMapping(Actions.Crouch, (int)MappingLookup.Crouch);
            RegisterGameSpecificMapping(Actions.Backpack, (int)MappingLookup.Backpack);
            RegisterGameSpecificMapping(Actions.Map, (int)MappingLookup.Map);
            RegisterGameSpecificMapping(Actions.Inventory, (int)MappingLookup.Inventory);
            RegisterGameSpecificMapping(Actions.Journal, (int)MappingLookup.Journal);
            RegisterGameSpecificMapping(Actions.Skills, (int)MappingLookup.Skills);
            // Registration must be closed before any lookup runs; the mappings above are the only
            // actions the UI can resolve.
            EndRegistration();

            LabelHelper.Init();
        }

        /// <summary>
        /// Unlike ButtonMapping, returns null for an unregistered action, so callers can tell "no
        /// binding" apart from a real button.
        /// </summary>
        public Buttons? GetButton(Actions action)
        {
            // Linear scan over about fourteen entries; first match wins, so a duplicate
            // registration for an action would be shadowed.
            foreach (var mapping in Mappings)
            {
                if (mapping.Key == action)
                {
                    return GameStatePlayGame.keybindings.GetButton((MappingLookup)mapping.Value);
                }
            }
            return null;
        }

        public override UINineSliceBase GetShadowNineSlice(bool small = false)
        {
            if (small)
            {
                return new UINineSlice(null, UINineSlice.Types.Shadow_Small, UINineSliceBase.Modes.Stretch, false, ScrollBar.Styles.Inventory);
            }
            else
            {
                return new UINineSlice(null, UINineSlice.Types.Shadow, UINineSliceBase.Modes.Stretch, false, ScrollBar.Styles.Inventory);
            }
        }

        public override Keys KeyMapping(Actions action)
        {
            foreach (var mapping in Mappings)
            {
                if (mapping.Key == action)
                {
                    return GameStatePlayGame.keybindings.GetKey((MappingLookup)mapping.Value);
                }
            }
            // Keys.None signals an action with no registered mapping.
            return Keys.None;
        }

        public override Buttons ButtonMapping(Actions action)
        {
            foreach (var mapping in Mappings)
            {
                if (mapping.Key == action)
                {
                    return GameStatePlayGame.keybindings.GetButton((MappingLookup)mapping.Value);
                }
            }
            // Falls back to Buttons.A for an unregistered action, which is indistinguishable from
            // a genuine A binding.
            return Buttons.A;
        }

        /// <summary>
        /// The int is the MappingLookup value stored at registration, cast back here.
        /// </summary>
        protected override bool JustDown(int gameSpecificMapping)
        {
            return GameStatePlayGame.keybindings.IsMappingJustDown((MappingLookup)gameSpecificMapping);
        }

        protected override bool Down(int gameSpecificMapping)
        {
            return GameStatePlayGame.keybindings.IsMappingDown((MappingLookup)gameSpecificMapping);
        }

        protected override bool Up(int gameSpecificMapping)
        {
            return GameStatePlayGame.keybindings.IsMappingUp((MappingLookup)gameSpecificMapping);
        }

        protected override void AllRootsClosed()
        {
            
        }
    }
}
