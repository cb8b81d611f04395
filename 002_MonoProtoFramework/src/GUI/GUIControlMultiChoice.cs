/*
 * Lets the user step through a fixed list of strings with arrow buttons at the control's left and
 * right edges, showing the current string over a background cut from the GUI texture by
 * choicerect. Each arrow click moves index by one within the list's bounds and then calls
 * UpdateActiveButtons. That method disables the arrow at whichever end index sits on and raises
 * ChoiceChanged, even when a click at an end left index unchanged. From outside, SetChoice changes
 * the selection and ignores indices outside the list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MonoProtoFramework.GUI
{
    /// <summary>
    /// A classic slider bar. Has selector on left and right of the the chosen text.
    /// </summary>
    public class GUIControlMultiChoice : GUIControlBase
    {
        /// <summary>
        /// This is static and public, so the counter control draws its background from the same
        /// texture region.
        /// </summary>
        public static Rectangle choicerect = new Rectangle(128, 0, 496, 64);

        public int Index { get { return index; } }

        public string CurrentOption { get { return options[index]; } }

        int index;
        string[] options;

        GUIControlButton leftbutton;
        GUIControlButton rightbutton;

        public Action ChoiceChanged;

        /// <summary>
        /// A new Multichoice.
        /// </summary>
        /// <param name="loc">The location of the MultiChoice.</param>
        /// <param name="text">The text displayed below the Multichoice.</param>
        /// <param name="choices">The choices ingame.</param>
        /// <param name="initialchoice">The index of the default option.</param>
        public GUIControlMultiChoice(Rectangle loc, string text, string[] choices, int initialchoice)
        {
            controlRect = loc;
            name = text;
            options = choices;
            // The text starts a quarter of the width in and a third of the height down;
            // UpdateLocation recomputes it the same way.
            namelocation = new Vector2(loc.X + loc.Width / 4, loc.Y + loc.Height / 3);

            leftbutton = new GUIControlButton(new Rectangle(0, 0, 32, 64), new Rectangle(loc.X, loc.Y, 32, loc.Height));
            leftbutton.Clicked += HandleLeftOptionEvent;

            rightbutton = new GUIControlButton(new Rectangle(32, 0, 32, 64), new Rectangle(loc.X + loc.Width - 32, loc.Y, 32, loc.Height));
            rightbutton.Clicked += HandleRightOptionEvent;

            index = initialchoice;
            // ChoiceChanged is a public field that no caller can have set yet, so this call only
            // sets the arrow states.
            UpdateActiveButtons();
        }

        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;
            leftbutton.UpdateLocation(x, y);
            rightbutton.UpdateLocation(x + controlRect.Width - 32, y);
            namelocation.X = x + controlRect.Width / 4;
            namelocation.Y = y + controlRect.Height / 3;
        }

        public override void Update()
        {
            if (BaseGame.mouseInput.MousePosition.Intersects(controlRect))
            {
                mouseover = true;
            }
            else
            {
                mouseover = false;

            }

            leftbutton.Update();
            rightbutton.Update();

        }

        public override void Draw(BaseGame game, SpriteFont font = null)
        {
            game.DrawGUITexture(choicerect, controlRect, Color.White);
            leftbutton.Draw(game);
            rightbutton.Draw(game);
            game.DrawSmallString(options[index], namelocation, Color.Black);
        }

        void HandleLeftOptionEvent(object sender)
        {
            if (index > 0)
            {
                index--;
            }
            UpdateActiveButtons();
        }

        void HandleRightOptionEvent(object sender)
        {
            if (index < options.Length - 1)
            {
                index++;
            }
            UpdateActiveButtons();
        }

        /// <summary>
        /// Sets the selected option to an index.
        /// </summary>
        /// <param name="newindex">The new index.</param>
        public void SetChoice(int newindex)
        {
            // Out-of-range values leave index, the arrows and ChoiceChanged untouched; for
            // example, SetChoice(3) on three options does nothing.
            if (newindex >= 0 && newindex < options.Length)
            {
                index = newindex;
                UpdateActiveButtons();
            }
        }

        /// <summary>
        /// Resets the active state of the left and right options.
        /// </summary>
        private void UpdateActiveButtons()
        {
            // With a single option, index 0 is both ends, so both arrows are disabled; with three
            // options and index 1, both are active.
            leftbutton.Active = !(index == 0);
            rightbutton.Active = !(index == options.Length - 1);

            if (ChoiceChanged != null)
            {
                ChoiceChanged();
            }

        }
    }
}
