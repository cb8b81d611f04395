using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework {
    /// <summary>
    /// Prompts for a number and keeps it as text; the caller reads currentName once ReadyToGo is
    /// set.
    /// </summary>
    public class GameStateEnterNumber {
        public string currentName="";
        public string initString = "Number is:";
        public bool ReadyToGo = false;

        public void Update() {
            //Since the number won't be too long... doesn't use the width limit:
            currentName = BaseGame.CheckForNumberInput(currentName, 32);
            if (BaseGame.WasKeyPressed(Keys.Enter, false)) {
                // Enter also ends text input mode, even on an empty entry, so the caller must cope
                // with an empty string.
                BaseGame.IsInputtingText = false;
                ReadyToGo = true;
            }
        }

        public void Draw(BaseGame game) {            
            // The backdrop has a fixed height because the number is drawn on a single unwrapped
            // line.
            game.DrawColoredRectangle(new Rectangle(0, 250, BaseGame.GameWindowWidth, 100), Color.Black);
            game.DrawNumberString(initString, new Vector2(120, 300), Color.White);
            game.DrawNumberString(currentName, new Vector2(300, 300), Color.Red);
        }

        /// <summary>
        /// Resets without setting the IsInputtingText.
        /// </summary>
        public void Reset(string name) {
            this.currentName = name;
            this.ReadyToGo = false;
        }

        /// <summary>
        /// Prepares to enter a new number.  Assumes the keyboard wasn't already in text input mode.
        /// </summary>
        public void EnterMode(string name) {
            this.currentName = name;
            this.ReadyToGo = false;
            BaseGame.IsInputtingText = true;
        }
    }
}
