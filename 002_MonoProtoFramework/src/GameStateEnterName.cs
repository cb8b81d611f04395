using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework {
    public class GameStateEnterName {
        public static WindowsSpecific.ClipboardWorkContainer clipboardThing = new WindowsSpecific.ClipboardWorkContainer();    //the system clipboard
        public string currentName="";
        public string introString = "Name is:";
        private int HeightPerLine = 50;
        public bool ReadyToGo = false;
        /// <summary>
        /// The longest text Update accepts when it is given no limit.
        /// </summary>
        public int MaxLength = 32;
        /// <summary>
        /// The entered text trimmed, without characters the font cannot draw.
        /// </summary>
        public string SanitisedResult { get { return BaseGame.GetValidInputFromString(currentName.Trim()); } }
        float cursorAlpha;

        /// <summary>
        /// name is the starting text; null, which every caller passes, keeps it empty.
        /// </summary>
        public GameStateEnterName(string name = null) {
            if (name != null) {
                currentName = name;
            }
        }

        public void Update(int maxlength = -1) {
            bool anyTyped;
            currentName = BaseGame.CheckForTextInput(currentName, out anyTyped, maxlength < 0 ? MaxLength : maxlength);
            if (anyTyped) {
                // Typing sets alpha to 0.9, which keeps the cursor visible for several frames
                // after a keystroke.
                cursorAlpha = 0.9f;
            }
            if (BaseGame.WasKeyPressed(Keys.Enter, false)) {
                BaseGame.IsInputtingText = false;
                ReadyToGo = true;
            }
            // The alpha climbs 0.01 per update and wraps from above 1 to 0, so the cursor shows
            // whenever alpha is above 0.65, about a third of each cycle.
            cursorAlpha += 0.01f;
            if (cursorAlpha > 1)cursorAlpha = 0;
        }

        public void Draw(BaseGame game) {
            Vector2 cursorpos;
            cursorpos = new Vector2();
            // Wrapping width matches the one used when drawing the name, so the cursor lands at
            // the end of the wrapped text.
            BaseGame.WrapTextAndGetCursorPos(GlobalFonts.NumbersFont, currentName, BaseGame.GameWindowWidth - 350, out cursorpos);
            // The backdrop grows with the wrapped height so long names stay on black.
            game.DrawColoredRectangle(new Rectangle(0, 250, BaseGame.GameWindowWidth, (int)(cursorpos.Y) + 100), Color.Black);
            game.DrawNumberString(introString, new Vector2(120, 300), Color.White);
            game.DrawWrappedNumberString(currentName, new Vector2(300, 300), Color.Red,BaseGame.GameWindowWidth-350);
            if (cursorAlpha > 0.65) {
                // Offset 290 sits the cursor just left of the text drawn at x 300.
                game.DrawColoredRectangle(new Rectangle(290 + (int)cursorpos.X, 300 + (int)cursorpos.Y, 4, 36), Color.White);
            }
        }

        /// <summary>
        /// Resets without setting the IsInputtingText.
        /// </summary>
        public void Reset(string name) {
            this.currentName = name;
            this.ReadyToGo = false;
        }

        /// <summary>
        /// Prepares to enter a new name.  Assumes the keyboard wasn't already in text input mode.
        /// </summary>
        public void EnterMode(string name) {
            this.currentName = name;
            this.ReadyToGo = false;
            BaseGame.IsInputtingText = true;
        }
    }
}
