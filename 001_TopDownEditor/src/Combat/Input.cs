/*
 * Buffers combat input per frame and maps combat actions to keys and gamepad buttons. The static
 * constructor lists every Keys and Buttons value and gives each a counter. It then builds the
 * action table through SetBindings, which reads GameStatePlayGame.keybindings and must be called
 * again whenever those bindings change. Update must run once per frame: it sets a counter to 8 on
 * a fresh press and otherwise counts it down. The JustDown queries succeed on any nonzero counter
 * and reset it to 0, so a press is remembered for a few frames but reported only once. Held and
 * HeldRanged read live state without touching the buffers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor.Combat
{
    public static class Input
    {
        public enum Verticals
        {
            Top, Middle, Bottom, Any
        }

        public enum CombatActions
        {
            None,
            ToggleWeapon,
            OppTop,
            OppLeft,
            Item,
            Effigy,
            OppBottom,
            Block,
            Ranged
        }

        static MappingLookup[] availableInputs;
        /// <summary>
        /// Frames left in each key's press buffer; 0 means no pending press.
        /// </summary>
        static Dictionary<Keys, int> keyBuffer;
        static Dictionary<Buttons, int> buttonBuffer;
        static List<Keys> keys;
        static List<Buttons> buttons;
        /// <summary>
        /// A list of pairs rather than a dictionary, so one action can hold both a key entry and a
        /// button entry. Lookups scan it in order.
        /// </summary>
        static List<KeyValuePair<CombatActions, Mapping>> mappings;
        static Input()
        {
            
            keys = new List<Keys>();
            foreach (Keys k in Enum.GetValues(typeof(Keys)))
            {
                keys.Add(k);
            }
            keyBuffer = new Dictionary<Keys, int>();
            foreach (Keys k in keys)
            {
                keyBuffer.Add(k, 0);
            }
            buttons = new List<Buttons>();
            foreach (Buttons b in Enum.GetValues(typeof(Buttons)))
            {
                buttons.Add(b);
            }
            buttonBuffer = new Dictionary<Buttons, int>();
            foreach (Buttons b in buttons)
            {
                buttonBuffer.Add(b, 0);
            }

            SetBindings();
        }

        /// <summary>
        /// Each constructor sets exactly one of key or button. JustDown and Held treat any entry
        /// without a button as a key entry.
        /// </summary>
        struct Mapping
        {
            public Keys? key;
            public Buttons? button;

            public Mapping(Keys key)
            {
                this.key = key;
                this.button = null;
            }

            public Mapping(Buttons button)
            {
                this.button = button;
                this.key = null;
            }
        }
        /// <summary>
        /// Returns the button of the first button entry for the action, or null when there is none,
        /// as for None.
        /// </summary>
        public static Buttons? GetButtonMapping(CombatActions action)
        {
            foreach (KeyValuePair<CombatActions, Mapping> kvp in mappings)
            {
                if (kvp.Key == action)
                {
                    if (kvp.Value.button != null)
                    {
                        return (Buttons)kvp.Value.button;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Ranged has only a button entry, so it returns null here; GetButtonMapping is the
        /// counterpart.
        /// </summary>
        public static Keys? GetKeyMapping(CombatActions action)
        {
            foreach (KeyValuePair<CombatActions, Mapping> kvp in mappings)
            {
                if (kvp.Key == action)
                {
                    if (kvp.Value.key != null)
                    {
                        return (Keys)kvp.Value.key;
                    }
                }
            }
            return null;
        }

        public static void SetBindings()
        {
            Keybindings keybindings = GameStatePlayGame.keybindings;

            // The table is rebuilt whole on each call, so old entries never linger. Every action
            // but Ranged gets a key entry and a button entry, and None gets none.
            mappings = new List<KeyValuePair<CombatActions, Mapping>>()
            {
                new KeyValuePair<CombatActions, Mapping>(CombatActions.ToggleWeapon, new Mapping(keybindings.GetKey(MappingLookup.COMBAT_TOGGLE_WEAPON))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.ToggleWeapon, new Mapping(keybindings.GetButton(MappingLookup.COMBAT_TOGGLE_WEAPON))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.OppTop, new Mapping(keybindings.GetKey(MappingLookup.COMBAT_ENEMY_TOP))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.OppTop, new Mapping(keybindings.GetButton(MappingLookup.COMBAT_ENEMY_TOP))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.OppLeft, new Mapping(keybindings.GetKey(MappingLookup.COMBAT_ENEMY_LEFT))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.OppLeft, new Mapping(keybindings.GetButton(MappingLookup.COMBAT_ENEMY_LEFT))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.Item, new Mapping(keybindings.GetKey(MappingLookup.COMBAT_ITEM))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.Item, new Mapping(keybindings.GetButton(MappingLookup.COMBAT_ITEM))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.Effigy, new Mapping(keybindings.GetKey(MappingLookup.COMBAT_EFFIGY))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.Effigy, new Mapping(keybindings.GetButton(MappingLookup.COMBAT_EFFIGY))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.Block, new Mapping(keybindings.GetKey(MappingLookup.COMBAT_BLOCK))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.Block, new Mapping(keybindings.GetButton(MappingLookup.COMBAT_BLOCK))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.Ranged, new Mapping(keybindings.GetButton(MappingLookup.COMBAT_BOW))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.OppBottom, new Mapping(keybindings.GetKey(MappingLookup.COMBAT_ENEMY_BOTTOM))),
                new KeyValuePair<CombatActions, Mapping>(CombatActions.OppBottom, new Mapping(keybindings.GetButton(MappingLookup.COMBAT_ENEMY_BOTTOM))),
            };
        }

        /// <summary>
        /// Worked example: a key first pressed on frame N reads 8, then 7 through 1 over the next
        /// seven calls, and 0 on the eighth. A query within that span still sees the press.
        /// </summary>
        public static void Update()
        {
            foreach (Keys k in keys)
            {
                if (BaseGame.IsKeyJustDown(k))
                {
                    keyBuffer[k] = 8;
                }
                else
                {
                    keyBuffer[k] = Math.Max(0, keyBuffer[k] - 1);
                }
            }
            foreach (Buttons b in buttons)
            {
                if (BaseGame.IsButtonJustDown(b))
                {
                    buttonBuffer[b] = 8;
                }
                else
                {
                    buttonBuffer[b] = Math.Max(0, buttonBuffer[b] - 1);
                }
            }
        }

        /// <summary>
        /// This is a consuming read: the first caller to see a buffered press clears it. A second
        /// check of the same key before a new press returns false.
        /// </summary>
        public static bool KeyJustDown(Keys key)
        {
            if (keyBuffer[key] > 0)
            {
                keyBuffer[key] = 0;
                return true;
            }
            return false;
        }
        public static bool ButtonJustDown(Buttons button)
        {
            if (buttonBuffer[button] > 0)
            {
                buttonBuffer[button] = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Short-circuits, so once one attack fires, the other two buffers are left for later
        /// calls.
        /// </summary>
        public static bool AnyAttackJustDown()
        {
            return JustDown(CombatActions.OppLeft) || JustDown(CombatActions.OppTop) || JustDown(CombatActions.OppBottom);
        }

        /// <summary>
        /// Stops at the first mapped entry that fires, so only that entry's buffer is cleared. A
        /// key and a button pressed together can therefore give two reports.
        /// </summary>
        public static bool JustDown(CombatActions action)
        {
            foreach (KeyValuePair<CombatActions, Mapping> kvp in mappings)
            {
                if (kvp.Key == action)
                {
                    if (kvp.Value.button != null)
                    {
                        if (ButtonJustDown((Buttons)kvp.Value.button))
                        {
                            return true;
                        }
                    } else
                    {
                        if (KeyJustDown((Keys)kvp.Value.key))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only UP and DOWN have their own lookups; any other direction queries whatever the
        /// bindings return for MappingLookup.NONE. If the key fires, the button buffer is not
        /// consumed.
        /// </summary>
        public static bool JustDown(StickDirection direction)
        {
            MappingLookup ml = MappingLookup.NONE;
            switch (direction)
            {
                case StickDirection.UP:
                    ml = MappingLookup.COMBAT_UP;
                    break;
                case StickDirection.DOWN:
                    ml = MappingLookup.COMBAT_DOWN;
                    break;
            }
            return KeyJustDown(GameStatePlayGame.keybindings.GetKey(ml))
                || ButtonJustDown(GameStatePlayGame.keybindings.GetButton(ml));
        }

        /// <summary>
        /// Reads the live pressed state, so nothing is buffered or consumed.
        /// </summary>
        public static bool Held(CombatActions action)
        {
            foreach (KeyValuePair<CombatActions, Mapping> kvp in mappings)
            {
                if (kvp.Key == action)
                {
                    if (kvp.Value.button != null)
                    {
                        if (BaseGame.IsButtonDown((Buttons)kvp.Value.button))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (BaseGame.IsKeyDown((Keys)kvp.Value.key))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A right mouse press short-circuits, leaving any buffered Ranged button press for a later
        /// call.
        /// </summary>
        public static bool DownRanged() => BaseGame.mouseInput.MouseRightButtonJustPressed || JustDown(CombatActions.Ranged);

        /// <summary>
        /// Live version of DownRanged, with the same mouse-or-button rule.
        /// </summary>
        public static bool HeldRanged() => BaseGame.mouseInput.mouseRightPressed || Held(CombatActions.Ranged);
    }
}
