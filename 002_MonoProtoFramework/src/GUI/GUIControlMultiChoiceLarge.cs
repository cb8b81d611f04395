/*
 * Shows one picture button per choice in a horizontal row and keeps the selected choice's button
 * inactive. When arrows are enabled, it pages the row so that only optionsonscreen buttons are
 * visible, starting at displayindex. Both constructors first call CommonInit, which stores the
 * settings, creates the arrows and works out the gap, how many buttons fit and the first slot's X.
 * They then build the buttons, laying out the first optionsonscreen and giving the rest an empty
 * rectangle. A click on a choice goes through HandleChoiceClickEvent to SetChoice, which raises
 * ChangedIndex, and then Clicked fires. Arrow clicks only move displayindex and lay the row out
 * again through ShowFromDisplayIndex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework.GUI
{
    /// <summary>
    /// Row of picture buttons, one per choice; the selected one is kept inactive, and optional left
    /// and right arrows move displayindex, the first choice shown.
    /// </summary>
    public class GUIControlMultiChoiceLarge : GUIControlBase
    {
        public static Rectangle choicerect = new Rectangle(0, 0, 32, 32);

        public int Index { get { return index; } }

        public int Count { get { return options.Length; } }

        /// <summary>
        /// Returns the sprite index held by the matching button; idx must be within the list.
        /// </summary>
        public int GetSpriteIndex(int idx) { return buttons[idx].sprite; }

        public string CurrentOption { get { return options[index]; } }

        int index;
        int displayindex;
        int optionsonscreen;
        string[] options;

        GUIControlButton leftbutton;
        GUIControlButton rightbutton;

        List<GUIControlButton> buttons;
        bool EnableLeftRight;

        public Action ChangedIndex;
        /// <summary>
        /// Raised when any of the choices is clicked, after the choice is made.
        /// </summary>
        public event GUIControlButton.EventHandler Clicked;

        Color fill = Color.White;

        /// <summary>
        /// Starts at 1 and is overwritten by CommonInit; ShowFromDisplayIndex and UpdateLocation
        /// derive slot spacing from it.
        /// </summary>
        int OptionWidth = 1;

        public GUIControlMultiChoiceLarge(Rectangle loc, string text, string[] choices, List<Rectangle> sourceImages, int initialchoice, int optionwidth, int optionheight, bool EnableLeftRight, Color fillColor)
        {

            int optiongap;
            int startx;
            CommonInit(loc, text, choices, initialchoice, optionwidth, EnableLeftRight, fillColor, out optiongap, out startx);

            buttons = new List<GUIControlButton>();
            int i = 0;

            // This runs after CommonInit has already stored the choices, so a mismatch throws
            // before any button exists.
            if (choices.Length != sourceImages.Count)
            {
                throw (new Exception("Choice count doesn't match source images"));
            }

            foreach (Rectangle sourceImage in sourceImages)
            {
                if (i < optionsonscreen)
                {
                    buttons.Add(new GUIControlButton(sourceImage, new Rectangle(startx + (optionwidth + optiongap) * i, loc.Y, optionwidth, optionheight), choices[i]));

                }
                else
                {
                    // Choices past the visible count still get a button, hidden by an empty
                    // rectangle, so buttons keeps the same indices as options.
                    buttons.Add(new GUIControlButton(sourceImage, new Rectangle(0, 0, 0, 0), choices[i]));
                }
                buttons[i].Clicked += HandleChoiceClickEvent;

                i++;
                
            }

            // initialchoice must be a valid index into choices, or this line throws; disabling its
            // button marks the starting selection.
            buttons[index].Active = false;


        }

        public GUIControlMultiChoiceLarge(Rectangle loc, string text, string[] choices, List<int> sourceSprites, int initialchoice, int optionwidth, int optionheight, bool EnableLeftRight, Color fillColor)
        {

            int optiongap;
            int startx;
            CommonInit(loc, text, choices, initialchoice, optionwidth, EnableLeftRight, fillColor, out optiongap, out startx);

            buttons = new List<GUIControlButton>();
            int i = 0;

            // Works like the rectangle overload but uses sprite indices. There is no count check,
            // so sourceSprites needs at least as many entries as choices. Here i and j move
            // together.
            for (int j = 0; j < choices.Length; j++)
            {
                if (i < optionsonscreen)
                {
                    buttons.Add(new GUIControlButton(sourceSprites[j], new Rectangle(startx + (optionwidth + optiongap) * i, loc.Y, optionwidth, optionheight), choices[j]));

                }
                else
                {
                    buttons.Add(new GUIControlButton(sourceSprites[j], new Rectangle(0, 0, 0, 0), choices[j]));
                }
                buttons[i].Clicked += HandleChoiceClickEvent;

                i++;

            }
            

            buttons[index].Active = false;


        }

        void CommonInit(Rectangle loc, string text, string[] choices, int initialchoice, int optionwidth, bool EnableLeftRight, Color fillColor, out int optiongap, out int startx)
        {
            controlRect = loc;
            name = text;
            options = choices;
            fill = fillColor;
            namelocation = new Vector2(loc.X + loc.Width / 3, loc.Y + loc.Height + 6);
            OptionWidth = optionwidth;
            this.EnableLeftRight = EnableLeftRight;

            if (EnableLeftRight)
            {
                leftbutton = new GUIControlButton(new Rectangle(0, 0, 32, 64), new Rectangle(loc.X, loc.Y, 32, loc.Height));
                leftbutton.Clicked += HandleLeftOptionEvent;

                rightbutton = new GUIControlButton(new Rectangle(32, 0, 32, 64), new Rectangle(loc.X + loc.Width - 32, loc.Y, 32, loc.Height));
                rightbutton.Clicked += HandleRightOptionEvent;
            }

            index = initialchoice;

            // Spacing example: an option width of 64 gives a gap of 16, so each slot takes 80
            // pixels.
            optiongap = optionwidth / 4;

            int remainingedge = loc.Width - 10;
            if (EnableLeftRight)
            {
                remainingedge -= leftbutton.Location.Width + rightbutton.Location.Width;
            }
            // Example: a width of 400 with two 32-pixel arrows leaves 400 - 10 - 64 = 326, and 326
            // / 80 floors to 4 buttons. The cap below lowers this to the choice count when there
            // are fewer choices.
            optionsonscreen = (int)Math.Floor((double)(remainingedge) / (optionwidth + optiongap));

            if (choices.Length < optionsonscreen)
            {
                optionsonscreen = choices.Length;
            }

            startx = 0;
            if (EnableLeftRight)
            {
                startx = loc.X + leftbutton.Location.Width + 10;
                // These starting arrow states are based on index, the selected choice. The right
                // arrow starts disabled when all choices from index onward fit; for example, 4
                // choices, index 1 and 4 on screen gives 4 <= 5.
                if (index == 0)
                {
                    leftbutton.Active = false;
                }
                if (options.Length <= index + optionsonscreen)
                {
                    rightbutton.Active = false;
                }
            }
            else
            {
                startx = loc.X + 10;
            }
        }

        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;
            // When EnableLeftRight is set, CommonInit below builds new arrow buttons from
            // controlRect, so the arrows end up with its positions and active states rather than
            // those set by these two calls.
            if (leftbutton != null)
            {
                leftbutton.UpdateLocation(leftbutton.Location.X, y);
            }
            if (rightbutton != null)
            {
                rightbutton.UpdateLocation(rightbutton.Location.X, y);
            }

            int optiongap;
            int startx;
            CommonInit(controlRect, name, options, index, OptionWidth, EnableLeftRight, fill, out optiongap, out startx);

            int i = 0;
            foreach (GUIControlButton button in buttons)
            {
                // Every button is repositioned here, including those hidden with an empty
                // rectangle; the shown ones count their slots from displayindex.
                button.UpdateLocation(startx + (OptionWidth + optiongap) * (i - displayindex), y);
                i++;
            }

            namelocation = new Vector2(controlRect.X + controlRect.Width / 3, controlRect.Y + controlRect.Height + 6);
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

            if (EnableLeftRight)
            {
                leftbutton.Update();
                rightbutton.Update();
            }
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].Update();
            }



        }

        public override void Draw(BaseGame game, SpriteFont font = null)
        {
            game.DrawColoredRectangle(controlRect, fill);
            if (EnableLeftRight)
            {
                leftbutton.Draw(game);
                rightbutton.Draw(game);
            }
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].Draw(game);
            }
        }

        void HandleLeftOptionEvent(object sender)
        {
            // The arrows move displayindex, not the selected index, and the shown buttons with it.
            if (displayindex > 0)
            {
                displayindex--;
                // The button that was first on screen, now at displayindex + 1, gives the first
                // slot's rectangle. The row keeps its origin while every visible button shifts one
                // slot right.
                ShowFromDisplayIndex(buttons[displayindex + 1].Location);
            }
            if (displayindex == 0)
            {
                leftbutton.Active = false;
            }
            rightbutton.Active = true;

        }

        void HandleRightOptionEvent(object sender)
        {
            // The bound is the last option, not the last full page, so with 6 options and 4 on
            // screen displayindex can reach 5, leaving only the last button visible.
            if (displayindex < options.Length - 1)
            {
                displayindex++;
                ShowFromDisplayIndex(buttons[displayindex - 1].Location);
            }
            if (displayindex == options.Length - 1)
            {
                rightbutton.Active = false;
            }
            leftbutton.Active = true;
        }

        /// <summary>
        /// Lays the optionsonscreen buttons from displayindex on into the slots, the first slot being
        /// firstslot (where the first shown button was), and gives the others an empty rectangle.
        /// </summary>
        void ShowFromDisplayIndex(Rectangle firstslot)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                // Example with displayindex 2 and 4 on screen: buttons 2 to 5 fill slots 0 to 3.
                // They are spaced by OptionWidth plus a quarter of it, which matches CommonInit's
                // gap.
                bool shown = i >= displayindex && i < displayindex + optionsonscreen;
                buttons[i].UpdatePosition(shown ? new Rectangle(firstslot.X + (OptionWidth + OptionWidth / 4) * (i - displayindex), firstslot.Y, firstslot.Width, firstslot.Height) : Rectangle.Empty);
            }
        }

        void HandleChoiceClickEvent(object sender)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                // The sender is matched by reference. After the loop only the clicked button stays
                // inactive, because SetChoice re-enables the old selection and the else branch
                // re-enables every other button.
                if (buttons[i] == (GUIControlButton)sender)
                {
                    buttons[i].Active = false;
                    SetChoice(i);
                }
                else
                {
                    buttons[i].Active = true;
                }
            }
            // Clicked passes this control rather than the clicked button, and fires after
            // ChangedIndex.
            if (Clicked != null)
                Clicked(this);
        }

        /// <summary>
        /// Sets the selected option to an index.
        /// </summary>
        /// <param name="newindex">The new index.</param>
        public void SetChoice(int newindex)
        {
            if (newindex >= 0 && newindex < options.Length)
            {
                // The old button is re-enabled before index changes, so exactly one button, the
                // new selection, ends up inactive.
                buttons[index].Active = true;
                index = newindex;
                buttons[index].Active = false;
                if (ChangedIndex != null)
                {
                    ChangedIndex();
                }
                UpdateActiveButtons();
                
            }
        }

        /// <summary>
        /// Resets the active state of the left and right options.
        /// </summary>
        private void UpdateActiveButtons()
        {
            if (EnableLeftRight)
            {
                // These states follow displayindex, the first shown choice, as the arrow handlers
                // do, not the index-based rule CommonInit uses at setup.
                leftbutton.Active = !(displayindex == 0);
                rightbutton.Active = !(displayindex == options.Length - 1);
            }
        }
    }
}
