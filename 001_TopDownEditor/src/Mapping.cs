/*
 * Binds one action to up to two keys and two gamepad buttons, and answers state queries for it
 * from BaseGame's current and previous-frame input. Each query ORs its four inputs and skips any
 * slot set to None. Buttons are first passed through SwapThumbsticks so that ConfigSetup's stick
 * swap and axis inversion apply. The public fields are what XmlSerializer reads and writes for
 * Keybindings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor {
    public class Mapping {
        public MappingLookup lookup;
        public Keys mappedkey;
        public Keys alternativeMappedKey;
        /// <summary>
        /// The primary button; the MappedButton property below wraps this same field.
        /// </summary>
        public Buttons mappedButton;
        public Buttons alternativeMappedButton;

        /// <summary>
        /// None marks an unused slot, and the queries skip such a slot rather than asking BaseGame
        /// about None.
        /// </summary>
        private bool buttonMapped {
            get { return mappedButton != Buttons.None; }
        }

        private bool alternativeButtonMapped {
            get { return alternativeMappedButton != Buttons.None; }
        }

        /// <summary>
        /// A property view of mappedButton, so setting either one changes the same value.
        /// </summary>
        public Buttons MappedButton {get {return mappedButton;} set{mappedButton = value;}}

        /// <summary>
        /// A parameterless constructor, which XmlSerializer needs in order to create instances.
        /// </summary>
        public Mapping() {

        }
 
        /// <summary>
        /// Copies all five values. They are enums, so the copy shares no state with the existing
        /// object. A null argument throws NullReferenceException.
        /// </summary>
        public Mapping(Mapping existing) {
            this.lookup = existing.lookup;
            this.mappedkey = existing.mappedkey;
            this.alternativeMappedKey = existing.alternativeMappedKey;
            this.mappedButton = existing.mappedButton;
            this.alternativeMappedButton = existing.alternativeMappedButton;
        }

        /// <summary>
        /// Runs the same four checks as IsDown, but against the previous frame's state.
        /// </summary>
        internal bool IsDownLastFrame() {
            if (mappedkey != Keys.None && BaseGame.IsKeyDownLastFrame(mappedkey))
                return true;
            if (alternativeMappedKey != Keys.None && BaseGame.IsKeyDownLastFrame(alternativeMappedKey))
                return true;

            if (buttonMapped && BaseGame.IsButtonDownLastFrame(SwapThumbsticks(mappedButton)))
                return true;
            if (alternativeButtonMapped && BaseGame.IsButtonDownLastFrame(SwapThumbsticks(alternativeMappedButton)))
                return true;

            return false;
        }

        internal bool IsDown()
        {
            if (mappedkey != Keys.None && BaseGame.IsKeyDown(mappedkey))
                return true;
            if (alternativeMappedKey != Keys.None && BaseGame.IsKeyDown(alternativeMappedKey))
                return true;

            if (buttonMapped && BaseGame.IsButtonDown(SwapThumbsticks(mappedButton)))
                return true;
            if (alternativeButtonMapped && BaseGame.IsButtonDown(SwapThumbsticks(alternativeMappedButton)))
                return true;
                
            return false;
        }

        /// <summary>
        /// True if any one bound input is up. For example, holding W while the Up arrow is released
        /// still gives true. A button counts as up when IsButtonDown reports false.
        /// </summary>
        internal bool IsUp()
        {
            if (mappedkey != Keys.None && BaseGame.IsKeyUp(mappedkey))
                return true;
            if (alternativeMappedKey != Keys.None && BaseGame.IsKeyUp(alternativeMappedKey))
                return true;

            if (buttonMapped && !BaseGame.IsButtonDown(SwapThumbsticks(mappedButton) ) )
                return true;
            if (alternativeButtonMapped && !BaseGame.IsButtonDown(SwapThumbsticks(alternativeMappedButton) ))
                return true;

            return false;
        }

        /// <summary>
        /// True when any bound input went down this frame, checked in the same order as IsDown.
        /// </summary>
        internal bool IsJustDown() {
            if (mappedkey != Keys.None && BaseGame.IsKeyJustDown(mappedkey) ||
               alternativeMappedKey != Keys.None && BaseGame.IsKeyJustDown(alternativeMappedKey) ||

               (buttonMapped && BaseGame.IsButtonJustDown(SwapThumbsticks(mappedButton))) ||
               (alternativeButtonMapped && BaseGame.IsButtonJustDown(SwapThumbsticks(alternativeMappedButton)))
               ) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A press from any of the four inputs counts.
        /// </summary>
        internal bool WasPressed() {
            
            if (CancelAltTab())
                return false;

            if (mappedkey != Keys.None && BaseGame.WasKeyPressed(mappedkey))
                return true;
            if (alternativeMappedKey != Keys.None && BaseGame.WasKeyPressed(alternativeMappedKey))
                return true;

            if (buttonMapped && BaseGame.WasButtonPressed(SwapThumbsticks(mappedButton)))
                return true;
            if (alternativeButtonMapped && BaseGame.WasButtonPressed(SwapThumbsticks(alternativeMappedButton)))
                return true;

            return false;
        }

        /// <summary>
        /// Maps a stored button to the one to poll. The stick swap runs first, then at most one
        /// axis flip, because each inversion case returns. Example with SwitchThumbsticks and
        /// InvertX on: LeftThumbstickLeft becomes RightThumbstickLeft, then RightThumbstickRight.
        /// Buttons that are not stick directions pass through unchanged.
        /// </summary>
        private Buttons SwapThumbsticks(Buttons button) {
            if (ConfigSetup.SwitchThumbsticks) {
                switch (button) {
                    case Buttons.LeftThumbstickRight:       button = Buttons.RightThumbstickRight; break;
                    case Buttons.LeftThumbstickDown:        button = Buttons.RightThumbstickDown; break;
                    case Buttons.LeftThumbstickLeft:        button = Buttons.RightThumbstickLeft; break;
                    case Buttons.LeftThumbstickUp:          button = Buttons.RightThumbstickUp; break;
                    case Buttons.RightThumbstickUp:         button = Buttons.LeftThumbstickUp; break;
                    case Buttons.RightThumbstickDown:       button = Buttons.LeftThumbstickDown; break;
                    case Buttons.RightThumbstickLeft:       button = Buttons.LeftThumbstickLeft; break;
                    case Buttons.RightThumbstickRight:      button = Buttons.LeftThumbstickRight; break;
                    default:
                        break;
                }
            }

            if (ConfigSetup.InvertX) {
                switch (button) {
                    case Buttons.LeftThumbstickLeft:        return Buttons.LeftThumbstickRight;
                    case Buttons.LeftThumbstickRight:       return Buttons.LeftThumbstickLeft;
                    case Buttons.RightThumbstickLeft:       return Buttons.RightThumbstickRight;
                    case Buttons.RightThumbstickRight:      return Buttons.RightThumbstickLeft;                                     
                }
            }

            if (ConfigSetup.InvertY) {
                switch (button) {
                    case Buttons.LeftThumbstickUp:          return Buttons.LeftThumbstickDown;
                    case Buttons.LeftThumbstickDown:        return Buttons.LeftThumbstickUp;
                    case Buttons.RightThumbstickUp:         return Buttons.RightThumbstickDown;
                    case Buttons.RightThumbstickDown:       return Buttons.RightThumbstickUp;
                }
            }
            return button;
        }

        private bool CancelAltTab() {
            return false;
        }

        /// <summary>
        /// Considers buttons only, which lets Keybindings tell button presses apart from key
        /// presses.
        /// </summary>
        internal bool WasButtonPressed() {
            return buttonMapped && BaseGame.WasButtonPressed(SwapThumbsticks(mappedButton)) || 
                alternativeButtonMapped && BaseGame.WasButtonPressed(SwapThumbsticks(alternativeMappedButton));
        }
    }
}
