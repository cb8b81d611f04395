/*
 * Links the UI framework's abstract actions to the game's keybinding entries and answers the base
 * manager's input and styling queries through them. The constructor registers one MappingLookup
 * value per action, ends registration, then initializes LabelHelper. Each input query walks
 * Mappings for the action, casts the stored int back to MappingLookup and asks
 * GameStatePlayGame.keybindings for the key, button or pressed state. Unregistered actions fall
 * back to null, Keys.None or Buttons.A, depending on the method.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor;

namespace TopDownEditor.NewUI
{
    class UIManager : UIManagerBase
    {
        public UIManager() : base()
        {
            // All mappings must be registered before EndRegistration. Backpack and Inventory both
            // use GAME_INVENTORY, so they share one binding.
            RegisterGameSpecificMapping(Actions.Start, (int)MappingLookup.GAME_PAUSE);
            RegisterGameSpecificMapping(Actions.Interact1, (int)MappingLookup.UI_ACCEPT);
            RegisterGameSpecificMapping(Actions.Interact2, (int)MappingLookup.UI_ALT);
            RegisterGameSpecificMapping(Actions.Up, (int)MappingLookup.UI_UP);
            RegisterGameSpecificMapping(Actions.Down, (int)MappingLookup.UI_DOWN);
            RegisterGameSpecificMapping(Actions.Left, (int)MappingLookup.UI_LEFT);
            RegisterGameSpecificMapping(Actions.Right, (int)MappingLookup.UI_RIGHT);
            RegisterGameSpecificMapping(Actions.Back, (int)MappingLookup.UI_CANCEL);
            RegisterGameSpecificMapping(Actions.Crouch, (int)MappingLookup.UI_ALT2);
            RegisterGameSpecificMapping(Actions.Backpack, (int)MappingLookup.GAME_INVENTORY);
            RegisterGameSpecificMapping(Actions.Map, (int)MappingLookup.GAME_MAP);
            RegisterGameSpecificMapping(Actions.Inventory, (int)MappingLookup.GAME_INVENTORY);
            RegisterGameSpecificMapping(Actions.Journal, (int)MappingLookup.GAME_STATUS);
            RegisterGameSpecificMapping(Actions.Skills, (int)MappingLookup.GAME_SKILLS);
            EndRegistration();

            // Runs only after registration has ended.
            LabelHelper.Init();
        }

        /// <summary>
        /// Returns null for an unregistered action, unlike ButtonMapping, which falls back to
        /// Buttons.A.
        /// </summary>
        public Buttons? GetButton(Actions action)
        {
            // A linear scan where the first entry for the action wins.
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
            // The small flag only switches between the Shadow_Small and Shadow types; every other
            // setting is the same.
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
            // An action with no registered mapping reports no key.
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
            // An action with no registered mapping reports the A button.
            return Buttons.A;
        }

        /// <summary>
        /// The int is the MappingLookup value stored at registration, cast back for the keybinding
        /// query.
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

        /// <summary>
        /// Left empty, so closing every root triggers nothing here.
        /// </summary>
        protected override void AllRootsClosed()
        {
            
        }
    }
}
