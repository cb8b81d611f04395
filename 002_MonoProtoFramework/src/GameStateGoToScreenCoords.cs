/*
 * Collects two integers typed one after another, first X and then Y, and sets ReadyToGo once both
 * are entered. X and Y use -1 to mean "not yet entered", so Update and Draw both branch on X ==
 * -1, and Reset restores that state before reuse.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework {
    //This game state inputs manual XY coordinates.
    public class GameStateGoToScreenCoords {
        string currentNumber = "";
        public int X=-1;
        public int Y=-1;
        public bool ReadyToGo = false;

        public void Update() {
            //Since the number won't be too long... doesn't use the width limit:
            currentNumber = BaseGame.CheckForNumberInput(currentNumber, 32);
            if (BaseGame.WasKeyPressed(Keys.Enter, false)) {
                // Enter on an empty field is ignored, so neither coordinate can be left blank.
                if (currentNumber != "") {
                    if (X == -1) {
                        X = int.Parse(this.currentNumber);
                        // The buffer is cleared so the same text field can be reused for typing Y.
                        this.currentNumber = "";
                    } else {
                        this.Y = int.Parse(this.currentNumber);
                        this.ReadyToGo = true;
                    }
                }
            }
        }

        public void Draw(BaseGame game) {            
            game.DrawColoredRectangle(new Rectangle(0, 250, BaseGame.GameWindowWidth, 100), Color.Black);
            game.DrawNumberString("GO TO ...", new Vector2(120, 300), Color.Red);
            // Once X is fixed it is shown beside the Y still being typed, e.g. "120 , 4".
            if (X != -1)
                game.DrawNumberString(String.Format("{0} , {1}", X, currentNumber), new Vector2(300, 300), Color.Red);
            else
                game.DrawNumberString(currentNumber, new Vector2(300, 300), Color.Red);
        }

        public void Reset() {
            X = -1;
            Y = -1;
            this.currentNumber = "";
            this.ReadyToGo = false;
        }
    }
}
