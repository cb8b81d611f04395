using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace MonoProtoFramework.GUI
{
    /// <summary>
    /// Box that shows its name. A click hands input to a GameStateEnterName until that reports
    /// ReadyToGo.
    /// </summary>
    public class GUIControlTextBox : GUIControlBase
    {
        private bool enterNameMode;
        private GameStateEnterName enterName = new GameStateEnterName();

        public Action<string> NameChanged;

        public int TextLimit = 100;

        /// <summary>
        /// A whole-number box keeps only digits, after a leading minus, as it is typed.
        /// </summary>
        private bool numbersOnly;

        public Action RightClicked;

        /// <summary>
        /// A label drawn before the text, naming the value the box holds; null for none.
        /// </summary>
        public string ValueVar;

        public bool EnterNameMode { get { return enterNameMode; } }

        /// <summary>
        /// The three flags are the ones later callers pass; numbersOnly is true for whole-number
        /// fields. What the other two select is not known, and this box edits the same way
        /// whatever they say.
        /// </summary>
        public GUIControlTextBox(Rectangle loc, string text = "", bool flagA = false, bool numbersOnly = false, bool flagC = false)
        {
            controlRect = loc;
            name = text;
            this.numbersOnly = numbersOnly;
            namelocation = new Vector2();
            UpdateLocation(loc.X, loc.Y);
        }

        public override void Draw(BaseGame game, SpriteFont font = null)
        {
            game.DrawColoredRectangle(controlRect, Color.RosyBrown);

            game.DrawString(ValueVar != null ? ValueVar + ": " + name : name, namelocation, Color.White);

            if (enterNameMode)
            {
                enterName.Draw(game);
            }
            DrawTooltip(game);
        }

        /// <summary>
        /// Starts editing the text, as a click on the box does.
        /// </summary>
        public void EnterTextEditMode()
        {
            enterName.EnterMode(name);
            enterNameMode = true;
        }

        /// <summary>
        /// Stops editing and keeps the text as it was.
        /// </summary>
        public void CancelTextEditMode()
        {
            enterNameMode = false;
            BaseGame.IsInputtingText = false;
        }

        public bool IsEditingText()
        {
            return enterNameMode;
        }

        public override bool IsFocused { get { return enterNameMode; } }

        public override void Update()
        {
            mouseover = BaseGame.mouseInput.MousePosition.Intersects(controlRect);
            if (mouseover && BaseGame.mouseInput.mouseRightClicked && RightClicked != null)
                RightClicked();
            // While inactive, editing neither starts nor advances. An edit already in progress is
            // paused, not cancelled.
            if (!Active)
            {
                return;
            }
            else if (enterNameMode)
            {
                enterName.Update(TextLimit);
                if (numbersOnly)
                {
                    string typed = enterName.currentName;
                    enterName.currentName = typed.StartsWith("-") ? "-" + new string(typed.Substring(1).Where(char.IsDigit).ToArray()) : new string(typed.Where(char.IsDigit).ToArray());
                }
                if (enterName.ReadyToGo)
                {
                    // NameChanged runs before SetName, so a handler reading name still sees the
                    // old text.
                    if (NameChanged != null)
                    {
                        NameChanged(enterName.currentName);
                    }
                    SetName(enterName.currentName);
                    enterNameMode = false;
                }

            }
            else
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed(Buttons.A))
                {
                    // Gamepad A also needs the cursor over the box to open editing.
                    if (BaseGame.mouseInput.MousePosition.Intersects(controlRect))
                    {
                        enterName.EnterMode(name);
                        enterNameMode = true;
                    }
                }
            }
        }

        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;

            namelocation.X = controlRect.X + 10;
            // The text is offset Height/50 px down by integer division, so 0 for boxes under 50 px
            // tall.
            namelocation.Y = controlRect.Y + controlRect.Height / 50;

        }

        /// <summary>
        /// Keeps the editor buffer matching name, so the next edit starts from this text.
        /// </summary>
        public void SetName(string text)
        {
            this.name = text;
            this.enterName.currentName = text;
        }
    }
}
