/*
 * Holds the game's action-to-input table and answers queries against it. LoadMappings must run
 * first: it fills BindingLookup from Keybinding.xml, or from the built-in defaults when that file
 * is absent, and until then every query finds no entry and returns false. Entries read from disk
 * are merged with GetHardcodedMappings, so any default action missing from the file gets the
 * default entry. Queries look an action up and defer to its Mapping object, and SaveMappings
 * writes the list back and raises Remapped. Other helpers register bound keys with
 * BaseGame.inputManager, read the thumbsticks with ConfigSetup's swap and invert options, and
 * build a separate default set from the data folder.
 */
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System;
using Microsoft.Xna.Framework;
using System.Xml;

namespace TopDownEditor {
    public class Keybindings
    {
        /// <summary>
        /// One serializer for List&lt;Mapping&gt;, shared by every instance and used for reading
        /// and writing both Keybinding.xml and DefaultKeybindings.xml.
        /// </summary>
        private static XmlSerializer deserializer = new XmlSerializer(typeof(List<Mapping>));

        /// <summary>
        /// Raised only by SaveMappings, after the file has been written.
        /// </summary>
        public event Action Remapped;

        /// <summary>
        /// Values are the same Mapping objects held in SavedMappings, so edits made through this
        /// dictionary, for example by RestoreDefaultBinding, are what SaveMappings writes. When the
        /// list holds one lookup more than once, only the first entry is placed here.
        /// </summary>
        public Dictionary<MappingLookup, Mapping> BindingLookup = new Dictionary<MappingLookup, Mapping>();
        
        /// <summary>
        /// The full list as loaded or built. This list, not BindingLookup, is what gets serialized,
        /// and it stays null until LoadMappings runs.
        /// </summary>
        private List<Mapping> SavedMappings;

        /// <summary>
        /// A bare file name, so the path is resolved against the process's current working
        /// directory.
        /// </summary>
        private string GetFileName()
        {
            return "Keybinding.xml";
        }
        
        /// <summary>
        /// Rebuilds BindingLookup from scratch. Clearing it first means a reload drops any
        /// in-memory change that was not saved.
        /// </summary>
        public void LoadMappings()
        {
            BindingLookup.Clear();
            
            string path = GetFileName();
            if (File.Exists(path)) {
                using (XmlReader reader = XmlReader.Create(path, new XmlReaderSettings())) {
                    SavedMappings = (List<Mapping>)deserializer.Deserialize(reader);
                }
                // Patching runs only on data read from disk, because the hardcoded list is already
                // complete.
                PatchMappingsForChanges();
            }
            else {
                // With no file yet, SavedMappings is the default list, so the first SaveMappings
                // call creates the file from it.
                SavedMappings = GetHardcodedMappings();
            }
            
            foreach (var item in SavedMappings) {
                // The first entry wins for a repeated lookup; Dictionary.Add would throw on a
                // duplicate key.
                if (!BindingLookup.ContainsKey(item.lookup)) {
                    BindingLookup.Add(item.lookup, item);
                }
            }
        }

        

        /// <summary>
        /// Picks the stick chosen by SwitchThumbsticks and flips axes by multiplying by plus or
        /// minus one. For example, a left stick at (0.5, 0.8) with only InvertY on gives (0.5,
        /// -0.8).
        /// </summary>
        public Vector2 PrimaryThumbstick() {
            return (ConfigSetup.SwitchThumbsticks ? BaseGame.currentGamePadState.ThumbSticks.Right : BaseGame.currentGamePadState.ThumbSticks.Left) * new Vector2(ConfigSetup.InvertX ? -1 : 1, ConfigSetup.InvertY ? -1 : 1);
        }
        
        /// <summary>
        /// The other stick from PrimaryThumbstick, with the same axis inversion.
        /// </summary>
        public Vector2 SecondaryThumbstick() {
            return (ConfigSetup.SwitchThumbsticks ? BaseGame.currentGamePadState.ThumbSticks.Left : BaseGame.currentGamePadState.ThumbSticks.Right) * new Vector2(ConfigSetup.InvertX ? -1 : 1, ConfigSetup.InvertY ? -1 : 1);
        }

        /// <summary>
        /// Resets either the gamepad pair or the keyboard pair of one action to its hardcoded
        /// values, editing the existing Mapping in place. A default with no alternative sets the
        /// alternative to None. A hardcoded action with no entry in BindingLookup makes the indexer
        /// throw KeyNotFoundException. Nothing is written to disk here; SaveMappings persists the
        /// change.
        /// </summary>
        public void RestoreDefaultBinding(MappingLookup mapping, bool gamepad) {
            List<Mapping> hardcoded = GetHardcodedMappings();
            foreach (var item in GetHardcodedMappings()) {
                if (item.lookup == mapping) {
                    
                    if (gamepad) {
                        BindingLookup[mapping].mappedButton = item.mappedButton;
                        BindingLookup[mapping].alternativeMappedButton = item.alternativeMappedButton;
                    }
                    else {
                        BindingLookup[mapping].mappedkey = item.mappedkey;
                        BindingLookup[mapping].alternativeMappedKey = item.alternativeMappedKey;
                    }
                }
            }
        }

        /// <summary>
        /// Merges the defaults into a loaded list. Each hardcoded action missing from the file is
        /// appended. For an action already present, only an empty primary button is filled from the
        /// default, and keys and alternatives stay as saved. For example, a file with GAME_MAP
        /// bound to M and no button gets DPadRight, and a file lacking HOTBAR_4 gains the default
        /// D4 entry.
        /// </summary>
        private void PatchMappingsForChanges()
        {
            List<Mapping> hardcoded = GetHardcodedMappings();
            for (int i = 0; i < hardcoded.Count; i++) {
                bool found = false;
                for (int k = 0; k < SavedMappings.Count; k++) {
                    // Only the first saved entry with this lookup is examined, because of the
                    // break below.
                    if (hardcoded[i].lookup == SavedMappings[k].lookup) {
                        if (SavedMappings[k].mappedButton == Buttons.None && hardcoded[i].MappedButton != Buttons.None) {
                            SavedMappings[k].MappedButton = hardcoded[i].MappedButton;
                        }
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    SavedMappings.Add(hardcoded[i]);
                }
            }
        }

        /// <summary>
        /// Builds a new list on every call, so callers may edit the returned objects without
        /// affecting other copies. Fields left out keep their enum default, None, which the queries
        /// treat as unbound. The same input is shared across the GAME, UI and COMBAT groups; for
        /// example, E is GAME_INTERACT, UI_ACCEPT and COMBAT_ITEM.
        /// </summary>
        private static List<Mapping> GetHardcodedMappings() {
            List<Mapping> hardcoded = new List<Mapping>();
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_UP, mappedkey = Keys.W, alternativeMappedKey = Keys.Up, MappedButton = Buttons.LeftThumbstickUp } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_DOWN, mappedkey = Keys.S, alternativeMappedKey = Keys.Down, MappedButton = Buttons.LeftThumbstickDown } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_LEFT, mappedkey = Keys.A, alternativeMappedKey = Keys.Left, MappedButton = Buttons.LeftThumbstickLeft } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_RIGHT, mappedkey = Keys.D, alternativeMappedKey = Keys.Right, MappedButton = Buttons.LeftThumbstickRight } );
                                                                                           
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_SPEED_CHANGE, mappedkey = Keys.LeftShift, alternativeMappedKey = Keys.RightShift, MappedButton = Buttons.RightShoulder } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_BUBBLEHELP, mappedkey = Keys.F3, mappedButton = Buttons.RightStick } );                                                                                               
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_PAUSE, mappedkey = Keys.Escape, mappedButton = Buttons.Start } );                                                                                                                
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_INTERACT, mappedkey = Keys.E, MappedButton = Buttons.A } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_ACTION, mappedkey = Keys.Space, mappedButton = Buttons.RightTrigger } );                                                                                         
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_ALT_USE, mappedkey = Keys.F, MappedButton = Buttons.RightShoulder } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_DISMOUNT, mappedkey = Keys.Tab, mappedButton = Buttons.LeftShoulder } );                                                                                         
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_STATUS, mappedkey = Keys.LeftControl, alternativeMappedKey = Keys.RightControl, mappedButton = Buttons.LeftTrigger } ); 
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_INVENTORY, mappedkey = Keys.I, mappedButton = Buttons.DPadUp } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_SKILLS, mappedkey = Keys.K, mappedButton = Buttons.Back } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_PLAYER_INFO, mappedkey = Keys.L, mappedButton = Buttons.DPadLeft } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_MAP, mappedkey = Keys.M, mappedButton = Buttons.DPadRight } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_CALENDAR, mappedkey = Keys.C, mappedButton = Buttons.DPadDown } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_THATTERWAY, mappedkey = Keys.F1, MappedButton = Buttons.LeftStick } );
            // This entry has no gamepad button, so it can only be triggered from the keyboard.
            hardcoded.Add(new Mapping() { lookup = MappingLookup.GAME_BUG_REPORT, mappedkey = Keys.Pause } );
                                                                                                                  
            hardcoded.Add(new Mapping() { lookup = MappingLookup.HOTBAR_1, mappedkey = Keys.D1, mappedButton = Buttons.X } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.HOTBAR_2, mappedkey = Keys.D2, mappedButton = Buttons.Y } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.HOTBAR_3, mappedkey = Keys.D3, mappedButton = Buttons.B } );
            // Slots 4 to 10 have keys only, and slot 10 uses D0.
            hardcoded.Add(new Mapping() { lookup = MappingLookup.HOTBAR_4, mappedkey = Keys.D4 } );                                            
            hardcoded.Add(new Mapping() { lookup = MappingLookup.HOTBAR_5, mappedkey = Keys.D5 } );                                            
            hardcoded.Add(new Mapping() { lookup = MappingLookup.HOTBAR_6, mappedkey = Keys.D6 } );                                            
            hardcoded.Add(new Mapping() { lookup = MappingLookup.HOTBAR_7, mappedkey = Keys.D7 } );                                            
            hardcoded.Add(new Mapping() { lookup = MappingLookup.HOTBAR_8, mappedkey = Keys.D8 } );                                            
            hardcoded.Add(new Mapping() { lookup = MappingLookup.HOTBAR_9, mappedkey = Keys.D9 } );                                            
            hardcoded.Add(new Mapping() { lookup = MappingLookup.HOTBAR_10, mappedkey = Keys.D0 } );                                           
                                                                                                                  
                                                                                                                  
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_ACCEPT, mappedkey = Keys.E, MappedButton = Buttons.A } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_ALT, mappedkey = Keys.R, MappedButton = Buttons.X } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_ALT2, mappedkey = Keys.F, MappedButton = Buttons.Y } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_CANCEL, mappedkey = Keys.Q, alternativeMappedKey = Keys.Escape, MappedButton = Buttons.B } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_UP, mappedkey = Keys.W, alternativeMappedKey = Keys.Up, MappedButton = Buttons.LeftThumbstickUp, alternativeMappedButton = Buttons.DPadUp } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_DOWN, mappedkey = Keys.S, alternativeMappedKey = Keys.Down, MappedButton = Buttons.LeftThumbstickDown, alternativeMappedButton = Buttons.DPadDown } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_LEFT, mappedkey = Keys.A, alternativeMappedKey = Keys.Left, MappedButton = Buttons.LeftThumbstickLeft, alternativeMappedButton = Buttons.DPadLeft } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_RIGHT, mappedkey = Keys.D, alternativeMappedKey = Keys.Right, MappedButton = Buttons.LeftThumbstickRight, alternativeMappedButton = Buttons.DPadRight } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_TAB_NEXT, mappedkey = Keys.Tab, MappedButton = Buttons.RightShoulder } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_TAB_PREV, mappedkey = Keys.Oem8, MappedButton = Buttons.LeftShoulder } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_SECONDARYTAB_NEXT, mappedkey = Keys.G, MappedButton = Buttons.RightTrigger } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_SECONDARYTAB_PREV, mappedkey = Keys.T, MappedButton = Buttons.LeftTrigger } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.UI_HELP, mappedkey = Keys.F1, MappedButton = Buttons.LeftStick } );
                                                                                                             
            hardcoded.Add(new Mapping() { lookup = MappingLookup.COMBAT_TOGGLE_WEAPON, mappedkey = Keys.Tab, MappedButton = Buttons.DPadRight } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.COMBAT_UP, mappedkey = Keys.W, MappedButton = Buttons.LeftThumbstickUp } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.COMBAT_DOWN, mappedkey = Keys.S, MappedButton = Buttons.LeftThumbstickDown } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.COMBAT_BLOCK, mappedkey = Keys.Space, MappedButton = Buttons.LeftTrigger } );
            // Keys.None leaves COMBAT_BOW with no keyboard binding, so only the right trigger
            // reaches it.
            hardcoded.Add(new Mapping() { lookup = MappingLookup.COMBAT_BOW, mappedkey = Keys.None, MappedButton = Buttons.RightTrigger } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.COMBAT_EFFIGY, mappedkey = Keys.Q, MappedButton = Buttons.RightShoulder } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.COMBAT_ENEMY_BOTTOM, mappedkey = Keys.C, MappedButton = Buttons.A } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.COMBAT_ENEMY_LEFT, mappedkey = Keys.F, MappedButton = Buttons.X } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.COMBAT_ENEMY_TOP, mappedkey = Keys.R, MappedButton = Buttons.Y } );
            hardcoded.Add(new Mapping() { lookup = MappingLookup.COMBAT_ITEM, mappedkey = Keys.E, MappedButton = Buttons.B } );

            
            return hardcoded;
        }

        /// <summary>
        /// Registers one or two KeyBindings with BaseGame.inputManager under the same UID and
        /// action: the primary key always, and the alternative key only when it is not None. The
        /// keys are read at call time from GameStatePlayGame.keybindings, not from this instance.
        /// Gamepad buttons are not registered.
        /// </summary>
        internal void SetInputManagerAction(int UID, MappingLookup mapping, KeyBindingType keybindingType, Action actionToLink, double helddelay = 0.2) {
            BaseGame.inputManager.AddKeyAction(new KeyBinding(UID, GameStatePlayGame.keybindings.BindingLookup[mapping].mappedkey, keybindingType, helddelay), actionToLink);
            if (GameStatePlayGame.keybindings.BindingLookup[mapping].alternativeMappedKey != Keys.None) {
                BaseGame.inputManager.AddKeyAction(new KeyBinding(UID, GameStatePlayGame.keybindings.BindingLookup[mapping].alternativeMappedKey, keybindingType, helddelay), actionToLink);
            }
        }

        /// <summary>
        /// Passes the keys bound at the moment of the call, so running it after a remap passes
        /// different keys from those SetInputManagerAction registered.
        /// </summary>
        internal void RemoveInputManagerAction(int UID, MappingLookup mapping, Action actionToLink) {
            BaseGame.inputManager.RemoveKeyAction(UID, GameStatePlayGame.keybindings.BindingLookup[mapping].mappedkey, actionToLink);
            if (GameStatePlayGame.keybindings.BindingLookup[mapping].alternativeMappedKey != Keys.None) {
                BaseGame.inputManager.RemoveKeyAction(UID, GameStatePlayGame.keybindings.BindingLookup[mapping].alternativeMappedKey, actionToLink);
            }
        }

        /// <summary>
        /// Serializes SavedMappings over Keybinding.xml, then raises Remapped. If writing throws,
        /// the event is not raised. LoadMappings must run before this call.
        /// </summary>
        public void SaveMappings() {
            string path = GetFileName();
            using (XmlWriter writer = XmlWriter.Create(path, new XmlWriterSettings())) {
				deserializer.Serialize(writer, SavedMappings);
			}
            Remapped?.Invoke();
        }


        /// <summary>
        /// Returns the primary key only, and Keys.None both for an unknown action and for one with
        /// no key.
        /// </summary>
        public Keys GetKey(MappingLookup lookup)
        {
            Mapping m;
            BindingLookup.TryGetValue(lookup, out m);
            if (m == null) {
                return Keys.None;
            }
            return m.mappedkey;
        }
        
        /// <summary>
        /// An unknown action yields Buttons.Back, while a known action with no button yields None.
        /// The value is the stored button, before any thumbstick swap.
        /// </summary>
        public Buttons GetButton(MappingLookup lookup)
        {
            Mapping m;
            BindingLookup.TryGetValue(lookup, out m);
            if (m == null) {
                return Buttons.Back;
            }
            return m.mappedButton;
        }

        /// <summary>
        /// False for an unknown action; otherwise a press on any of the four bound inputs counts.
        /// </summary>
        public bool WasMappingPressed(MappingLookup lookup)
        {
            return BindingLookup.ContainsKey(lookup) && BindingLookup[lookup].WasPressed();
        }

        /// <summary>
        /// True when the action was pressed, unless the press came only from a primary button that
        /// BaseGame.IsThumbstickDirection reports as a stick direction. Example for UI_UP
        /// (LeftThumbstickUp, alternative DPadUp): a stick flick makes both WasPressed and
        /// WasButtonPressed true, and DPadUp was not pressed, so the result is false. Pressing W or
        /// DPadUp returns true.
        /// </summary>
        public bool WasMappingPressedExcludingThumbstick(MappingLookup lookup) {
            return BindingLookup.ContainsKey(lookup) && 
                (BindingLookup[lookup].WasPressed() && 
                (!BaseGame.IsThumbstickDirection(BindingLookup[lookup].mappedButton) || !BindingLookup[lookup].WasButtonPressed() ||
                (BindingLookup[lookup].alternativeMappedButton != Buttons.None && BaseGame.WasButtonPressed(BindingLookup[lookup].alternativeMappedButton))));
        }
        
        /// <summary>
        /// True only for a key press. Any button press, primary or alternative, makes it false even
        /// if a key was also pressed.
        /// </summary>
        public bool WasNonButtonMappingPressed(MappingLookup lookup) {
            return BindingLookup.ContainsKey(lookup) && (BindingLookup[lookup].WasPressed() && !BindingLookup[lookup].WasButtonPressed());
        }
        
        /// <summary>
        /// Returns 0 when the action is not held. When the controller was used last and the primary
        /// button is a trigger, it returns the trigger depth; otherwise it returns 1. Example:
        /// COMBAT_BLOCK held with the left trigger at 0.4 on the controller returns 0.4, and held
        /// with Space while LastUsedController is false returns 1.
        /// </summary>
        public float MappingAnalogue(MappingLookup lookup)
        {
            if (IsMappingDown(lookup)) {

                if (BaseGame.LastUsedController) {
                    var button = GetButton(lookup);
                    switch (button) {
                        case Buttons.LeftTrigger:   return BaseGame.currentGamePadState.Triggers.Left;
                        case Buttons.RightTrigger:  return BaseGame.currentGamePadState.Triggers.Right;
                        default:
                            break;
                    }

                }
                return 1f;
            }
            return 0;
        }

        public bool IsMappingDown(MappingLookup lookup)
        {
            return BindingLookup.ContainsKey(lookup) && BindingLookup[lookup].IsDown();
        }
        
        public bool IsMappingDownLastFrame(MappingLookup lookup)
        {
            return BindingLookup.ContainsKey(lookup) && BindingLookup[lookup].IsDownLastFrame();
        }
        
        /// <summary>
        /// Mapping.IsUp is true when any bound input is up, so this result is not the negation of
        /// IsMappingDown.
        /// </summary>
        public bool IsMappingUp(MappingLookup lookup)
        {
            return BindingLookup.ContainsKey(lookup) && BindingLookup[lookup].IsUp();
        }

        public bool IsMappingJustDown(MappingLookup lookup)
        {
            if (BindingLookup.ContainsKey(lookup)) {
                if (BindingLookup[lookup].IsJustDown())
                    return true;

                return false;
            }
            return false ;
        }

        /// <summary>
        /// Reads GameStatePlayGame.keybindings rather than this instance, and is true when any of
        /// the four GAME movement actions is held.
        /// </summary>
        internal bool IsMovementKeyDown()
        {
            return GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.GAME_DOWN) ||
                   GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.GAME_UP)   ||
                   GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.GAME_LEFT) ||
                   GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.GAME_RIGHT);
        }

        /// <summary>
        /// Builds a separate dictionary and leaves BindingLookup and SavedMappings untouched. It
        /// reads DefaultKeybindings.xml under BaseGame.DataPath if that file exists, otherwise the
        /// hardcoded list, and keeps the first entry for each action. Unlike LoadMappings, it does
        /// not patch the file's list, so actions missing from that file have no entry.
        /// </summary>
        internal static Dictionary<MappingLookup, Mapping> GetDefaultBindings() {

            Dictionary<MappingLookup, Mapping> outMappings = new Dictionary<MappingLookup, Mapping>();

            List<Mapping> defaults;


            string path = Path.Combine(BaseGame.DataPath, "DefaultKeybindings.xml");
            if (File.Exists(path)) {
                using (XmlReader reader = XmlReader.Create(path, new XmlReaderSettings())) {
                    defaults = (List<Mapping>)deserializer.Deserialize(reader);
                }
            }
            else {
                defaults = GetHardcodedMappings();
            }

            


            foreach (var item in defaults) {
                if (!outMappings.ContainsKey(item.lookup)) {
                    outMappings.Add(item.lookup, item);
                }
            }

            return outMappings;
        }

        /// <summary>
        /// Checks keyboard keys only, primary and alternative, across every action. Passing
        /// Keys.None returns true whenever any action leaves a key slot empty.
        /// </summary>
        internal bool HasMapping(Keys key) {


            foreach (var item in BindingLookup) {

                if (item.Value.mappedkey == key ||
                    item.Value.alternativeMappedKey == key) {
                        return true;
                }
            }

            return false;
        }
    }
}
