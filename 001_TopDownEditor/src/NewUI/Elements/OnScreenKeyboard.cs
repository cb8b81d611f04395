/*
 * Provides an on-screen keyboard for controller players, attached to a UITextInputFull that it
 * types into. The constructor lays out Key children in five staggered rows. Each Key calls its
 * Press handler when the Interact1 action is used on it, and that handler edits the text input.
 * All keys share one shiftOn flag, which lives on the keyboard. Update shows or hides the whole
 * keyboard depending on whether a controller was last used, and re-parents it to the root on every
 * frame.
 */
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Linq;
using ww = Microsoft.Xna.Framework;

namespace TopDownEditor.NewUI.Elements
{
    partial class OnScreenKeyboard: UIElementBase
    {
        private const int KEY_WIDTH = 18;
        private const int  KEY_HEIGHT = 20;

        UITextInputFull textInput;
        /// <summary>
        /// The G key, kept so that SelectCentre can give focus to the middle of the keyboard.
        /// </summary>
        Key central;

        /// <summary>
        /// Back, OemMinus and LeftShift sit at the row ends. Back and LeftShift get their own
        /// sprites and behaviour in Key, while OemMinus is treated as a normal character key.
        /// </summary>
        Keys[] NumRow = new Keys[] { Keys.D1, Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9, Keys.D0, Keys.Back };
        Keys[] TopRow = new Keys[] { Keys.Q, Keys.W, Keys.E, Keys.R, Keys.T, Keys.Y, Keys.U, Keys.I, Keys.O, Keys.P, Keys.OemMinus };
        Keys[] MidRow = new Keys[] { Keys.A, Keys.S, Keys.D, Keys.F, Keys.G, Keys.H, Keys.J, Keys.K, Keys.L, Keys.LeftShift };
        Keys[] BotRow = new Keys[] { Keys.Z, Keys.X, Keys.C, Keys.V, Keys.B, Keys.N, Keys.M, Keys.OemComma, Keys.OemPeriod };

        public OnScreenKeyboard(UITextInputFull parent) : base(parent, new ww.Rectangle(0, -32, 208, 84), false)
        {
            textInput = parent;
            // Keys are 19 px apart and rows are 21 px apart. Rows are shifted right by 0, 6, 12
            // and 18 px, so Q sits at (6, 21) and P at (177, 21).
            for (int i = 0; i < NumRow.Length; i++)
                new Key(this, new ww.Point(i * 19, 0), NumRow[i], textInput);
            for (int i = 0; i < TopRow.Length; i++)
                new Key(this, new ww.Point(6 + i * 19, 1 * 21), TopRow[i], textInput);
            for (int i = 0; i < MidRow.Length; i++)
            {
                Key k =  new Key(this, new ww.Point(12 + i * 19, 2 * 21), MidRow[i], textInput);
                if (MidRow[i] == Keys.G)
                    central = k;
            }
            for (int i = 0; i < BotRow.Length; i++)
                new Key(this, new ww.Point(9 + 9 + i * 19, 3 * 21), BotRow[i], textInput);

            // The space bar sits alone on a fifth row, 43 px in.
            new Key(this, new ww.Point(0 + 43, 4 * 21), Keys.Space, textInput );

            // An empty text box starts with shift on, so the first letter is capitalised.
            if (parent.Text.Length == 0)
                this.ShiftOn();

            // When the last input was not a controller, the keyboard starts hidden; Update
            // animates it in once a controller is used.
            if (!BaseGame.LastUsedController)
                Visible = false;

            Align(Aligns.BottomCenter);
        }

        public void SelectCentre()
        {
            Root.Select(central);
        }

        public void ShiftOn()
        {
            this.shiftOn = true;
        }

        protected void ShiftOff()
        {
            this.shiftOn = false;
        }

        protected override void Update()
        {
            // Runs on every frame, so switching between controller and mouse or keyboard slides
            // the keyboard in or out as it happens.
            if(BaseGame.LastUsedController)
                AnimateIn(AnimationTypes.Both, 3, 1, 0, true);
            else
                AnimateOut(AnimationTypes.Both, 3, 1, 0, false, false, true);

            //always on top
            SetParent(Root);

        }

        /// <summary>
        /// Shift state shared by every Key. It is toggled by the shift key and cleared after each
        /// character is typed.
        /// </summary>
        bool shiftOn = false;
        partial class Key : UIElementBase
        {
            UISprite sprite;
            UILabel label;
            UIFeature_Pressable pressable;
            Keys key;
            OnScreenKeyboard keyboard;
            UITextInputFull textInput;

            /// <summary>
            /// Starts with a zero size, then takes the size of its sprite. The label is sized to
            /// that new size so the text is centred on the key.
            /// </summary>
            public Key(OnScreenKeyboard keyboard, ww.Point location, Keys key, UITextInputFull textInput)
                : base(keyboard, new ww.Rectangle(location, ww.Point.Zero), true)
            {
                this.keyboard = keyboard;
                this.key = key;
                this.textInput = textInput;
                // Space, shift and backspace each use their own button art; every other key uses
                // the generic key sprite.
                sprite = new UISprite(this, "UI/Buttons", key == Keys.Space ? "OnScreenSpace" : key == Keys.LeftShift ? "OnScreenShift" : key == Keys.Back ? "OnScreenBackspace" : "OnScreenKey");
                SetSizeAndOriginalSize(sprite.Offset.Size);
                label = new UILabel(this, "", new ww.Rectangle(ww.Point.Zero, Offset.Size), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Middle, 1, UILabel.WriteStyles.Instant, TextStyleEnum.ButtonText);
                // A click bound to the Interact1 action calls Press.
                pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Interact1)) as UIFeature_Pressable;
                pressable.Clicked += Press;
            }

            /// <summary>
            /// Types the key into the text box as the keyboard would. Shift lasts for one letter;
            /// a leading space is refused, as in UITextInputFull.TextInput.
            /// </summary>
            void Press()
            {
                switch (key)
                {
                    case Keys.LeftShift:
                        keyboard.shiftOn = !keyboard.shiftOn;
                        break;
                    case Keys.Back:
                        textInput.Backspace();
                        break;
                    case Keys.Space:
                        if (textInput.Text.Length > 0)
                            textInput.AddCharacter(' ');
                        break;
                    default:
                        string character = Character;
                        if (character.Length > 0)
                            textInput.AddCharacter(character[0]);
                        // Shift is cleared even when the key name was empty and nothing was typed.
                        keyboard.ShiftOff();
                        break;
                }
            }
            string Character
            {
                get
                {
                    // With shift on, the key name is used as StringCache returns it; otherwise it
                    // is lower-cased.
                    return this.keyboard.shiftOn ? StringCache.GetKeyName(key) : StringCache.GetKeyName(key).ToLowerInvariant();
                }
            }


            protected override void Update()
            {
                // Chooses the pressed ("_down") sprite while the key is held. The shift key
                // instead shows its down sprite for as long as shift is latched.
                switch(key)
                {
                    case Keys.Space:
                        sprite.SetSprite("UI/Buttons", pressable.State == UIFeature_Pressable.States.Pressed ? "OnScreenSpace_down" : "OnScreenSpace");
                        break;
                    case Keys.LeftShift:
                        sprite.SetSprite("UI/Buttons", keyboard.shiftOn ? "OnScreenShift_down" : "OnScreenShift");
                        break;
                    case Keys.Back:
                        sprite.SetSprite("UI/Buttons", pressable.State == UIFeature_Pressable.States.Pressed ? "OnScreenBackspace_down" : "OnScreenBackspace");
                        break;
                    default:
                        sprite.SetSprite("UI/Buttons", pressable.State == UIFeature_Pressable.States.Pressed ? "OnScreenKey_down" : "OnScreenKey");
                        // The label is refreshed on every frame so the letters change case as soon
                        // as shift is toggled; a pressed key's text drops 2 px.
                        label.SetText(Character);
                        label.Offset.Y = pressable.State == UIFeature_Pressable.States.Pressed ? 2 : 0;
                        break;

                }
            }
        }
    }
}
