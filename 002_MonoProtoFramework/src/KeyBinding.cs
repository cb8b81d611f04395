/*
 * Describes one input trigger, which is a keyboard key, a gamepad button or thumbstick direction,
 * or a mouse button, together with the mode it fires in. InputManager stores the callback and
 * passes it to Update each frame. Update routes to the mouse, pad or key check, and each of these
 * maps PRESSED, JUST_DOWN and DOWN onto BaseGame's matching input queries. DOWN repeats while
 * held, at most once per HELD_INTERVAL seconds, timed against BaseGame.gametime through
 * NextHeldTime, a single field shared by all three checks.
 */
using Microsoft.Xna.Framework.Input;
using System;

namespace MonoProtoFramework
{
    public class KeyBinding
    {
        public Keys key;
        /// <summary>
        /// NONE here, and null in button, mean the binding does not use the mouse or the pad.
        /// </summary>
        MouseButton mousebutton = MouseButton.NONE;
        Buttons? button;

        /// <summary>
        /// The id the binding was added under: a screen removes the bindings it added by it.
        /// </summary>
        public int ID;
        KeyBindingType bindingtype = KeyBindingType.PRESSED;

        double HELD_INTERVAL = 0.2; //in seconds, set initial interval to something reasonable

        /// <summary>
        /// Game time in seconds before which a held DOWN binding may not fire again. Starting at -1
        /// lets the first held frame fire at once, since total game time is never below 0. Example
        /// with the 0.2 default: held from 3.0 s, it fires at 3.0, then on the first frame after
        /// 3.2, and so on.
        /// </summary>
        double NextHeldTime = -1;


        public KeyBinding(Keys inKey, KeyBindingType intype, double HeldInterval = 0.2)
        {
            this.key = inKey;
            this.bindingtype = intype;
            this.HELD_INTERVAL = HeldInterval;
        }

        /// <summary>
        /// The key field keeps its default, Keys.None, so Update stops after the mouse check.
        /// </summary>
        public KeyBinding(MouseButton button, KeyBindingType intype, double HeldInterval = 0.2)
        {
            this.mousebutton = button;
            this.bindingtype = intype;
            this.HELD_INTERVAL = HeldInterval;
        }

        public KeyBinding(int inID, Keys inKey, KeyBindingType intype = KeyBindingType.PRESSED, double HeldInterval = 0.2) : this(inKey, intype, HeldInterval)
        {
            this.ID = inID;
        }

        /// <summary>
        /// Chains with Keys.None so Update stops after the pad check and runs no keyboard test.
        /// </summary>
        public KeyBinding(int inID, Buttons inButton, KeyBindingType intype = KeyBindingType.PRESSED, double HeldInterval = 0.2) : this(Keys.None, intype, HeldInterval)
        {
            this.ID = inID;
            this.button = inButton;
        }

        /// <summary>
        /// A stick pushed one way, read as the pad's thumbstick buttons; the plain directions are
        /// the left stick. NONE never fires.
        /// </summary>
        public KeyBinding(int inID, StickDirection direction, KeyBindingType intype = KeyBindingType.PRESSED, double HeldInterval = 0.2) : this(Keys.None, intype, HeldInterval)
        {
            this.ID = inID;
            switch (direction)
            {
                case StickDirection.LEFT: case StickDirection.LEFT_LEFT: button = Buttons.LeftThumbstickLeft; break;
                case StickDirection.RIGHT: case StickDirection.LEFT_RIGHT: button = Buttons.LeftThumbstickRight; break;
                case StickDirection.UP: case StickDirection.LEFT_UP: button = Buttons.LeftThumbstickUp; break;
                case StickDirection.DOWN: case StickDirection.LEFT_DOWN: button = Buttons.LeftThumbstickDown; break;
                case StickDirection.RIGHT_LEFT: button = Buttons.RightThumbstickLeft; break;
                case StickDirection.RIGHT_RIGHT: button = Buttons.RightThumbstickRight; break;
                case StickDirection.RIGHT_UP: button = Buttons.RightThumbstickUp; break;
                case StickDirection.RIGHT_DOWN: button = Buttons.RightThumbstickDown; break;
            }
        }

        public override string ToString()
        {
            // Names the pad button when one is set and the key otherwise, followed by the mode. A
            // PRESSED binding for Keys.Space reads "Space PRESSED", and a mouse binding reads
            // "None" followed by its mode.
            return (button != null ? button.ToString() : this.key.ToString()) + " " + bindingtype.ToString();
        }

        /// <summary>
        /// A null callback does nothing. Mouse and pad bindings are checked first; they keep
        /// Keys.None and stop at the key check.
        /// </summary>
        internal void Update(Action value)
        {
            if (value == null)
                return;

            if (mousebutton != MouseButton.NONE)
            {
                CheckMouseUpdate(value);
            }

            if (button != null)
            {
                CheckButtonUpdate((Buttons)button, value);
            }

            if (key == Keys.None)
                return;

            // Each mode asks BaseGame a different question about the key. Only DOWN is throttled;
            // the other two call straight through whenever their check is true.
            switch (bindingtype)
            {
                case KeyBindingType.JUST_DOWN:
                    if (BaseGame.IsKeyJustDown(key))
                        value();
                    break;
                case KeyBindingType.DOWN:
                    if (BaseGame.IsKeyDown(key))
                    {
                        // The comparison is strictly less-than, so a frame whose time equals
                        // NextHeldTime still waits.
                        if (NextHeldTime < BaseGame.gametime.TotalGameTime.TotalSeconds)
                        {
                            value();
                            NextHeldTime = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_INTERVAL;
                        }
                    }
                    break;
                case KeyBindingType.PRESSED:
                    if (BaseGame.WasKeyPressed(key))
                        value();
                    break;
            }

        }

        /// <summary>
        /// The pad's counterpart of the key checks.
        /// </summary>
        private void CheckButtonUpdate(Buttons b, Action value)
        {
            switch (bindingtype)
            {
                case KeyBindingType.JUST_DOWN:
                    if (BaseGame.IsButtonJustDown(b))
                        value();
                    break;
                case KeyBindingType.DOWN:
                    if (BaseGame.currentGamePadState.IsButtonDown(b))
                    {
                        if (NextHeldTime < BaseGame.gametime.TotalGameTime.TotalSeconds)
                        {
                            value();
                            NextHeldTime = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_INTERVAL;
                        }
                    }
                    break;
                case KeyBindingType.PRESSED:
                    if (BaseGame.WasButtonPressed(b))
                        value();
                    break;
            }
        }

        private void CheckMouseUpdate(Action value)
        {
            // Only MouseButton.LEFT is tested in every mode, so a binding made for another mouse
            // button never calls its action. JUST_DOWN reads the press edge, DOWN reads the held
            // flag, and PRESSED reads the flag MouseInput sets on the frame the button is
            // released.
            switch (bindingtype)
            {
                case KeyBindingType.JUST_DOWN:
                    if (BaseGame.mouseInput.MouseLeftButtonJustPressed && mousebutton == MouseButton.LEFT)
                        value();
                    break;
                case KeyBindingType.DOWN:
                    if (BaseGame.mouseInput.mouseLeftPressed && mousebutton == MouseButton.LEFT )
                    {
                        if (NextHeldTime < BaseGame.gametime.TotalGameTime.TotalSeconds)
                        {
                            value();
                            NextHeldTime = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_INTERVAL;
                        }
                    }
                    break;
                case KeyBindingType.PRESSED:
                    if (BaseGame.mouseInput.mouseLeftClicked && mousebutton == MouseButton.LEFT)
                        value();
                    break;
            }
        }

        /// <summary>
        /// Equality looks only at key and ignores ID, mode and the mouse or pad button, so every
        /// mouse and pad binding, all holding Keys.None, equals every other one. The cast throws
        /// InvalidCastException for an argument that is not a KeyBinding.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ((KeyBinding)obj).key == this.key;
        }

        /// <summary>
        /// Takes effect from the next firing; a repeat already scheduled in NextHeldTime keeps its
        /// old time.
        /// </summary>
        public void SetInterval(double value)
        {
            HELD_INTERVAL = value;
        }
    }
}
