/*
 * Lets the user pick a whole number between minvalue and maxvalue, drawing the value next to two
 * small buttons stacked in a 32-pixel column at the control's right edge: up on the top half and
 * down on the bottom half. Clicks on those buttons reach HandleUpOptionEvent and
 * HandleDownOptionEvent. These step the value by one within the range, raise ChangedIndex only
 * when the value moved, and switch off the arrow at whichever end was reached. SetValue, SetMin
 * and SetMax clamp the value instead and reset both arrows without raising ChangedIndex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MonoProtoFramework.GUI
{
    public class GUIControlCounter : GUIControlBase
    {

        public int CounterValue {  get { return countervalue; } }
        public int MinValue { get { return minvalue; } }
        public int MaxValue { get { return maxvalue; } }

        

        private int countervalue;
        private int minvalue;
        private int maxvalue;

        public Action ChangedIndex;
        public Action ClickedTextArea;


        Vector2 counterlocation;

        GUIControlButton upbutton;
        GUIControlButton downbutton;

        public GUIControlCounter(Rectangle loc, string text, int initialvalue, int minvalue, int maxvalue)
        {
            controlRect = loc;
            name = text;
            countervalue = initialvalue; //not clamped to min max, should be fun

            // The first rectangle picks the button's image and the second its place on screen;
            // UpdateLocation at the end of the constructor lays both buttons out again.
            downbutton = new GUIControlButton(new Rectangle(64, 32, 32, 32), new Rectangle(loc.X + loc.Width - 32, loc.Y + loc.Height / 2, 32, loc.Height / 2));
            downbutton.Clicked += HandleDownOptionEvent;

            upbutton = new GUIControlButton(new Rectangle(64, 0, 32, 32), new Rectangle(loc.X + loc.Width - 32, loc.Y, 32, loc.Height / 2));
            upbutton.Clicked += HandleUpOptionEvent;

            this.minvalue = minvalue;
            this.maxvalue = maxvalue;

            UpdateLocation(loc.X, loc.Y);
        }

        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;
            namelocation = new Vector2(controlRect.X + 10, controlRect.Y + controlRect.Height / 3);
            // The number sits 64 pixels in from the right edge, which leaves it clear of the
            // 32-pixel arrow column, and a tenth of the height down.
            counterlocation = new Vector2(controlRect.X + controlRect.Width - 32 - 32, controlRect.Y + controlRect.Height / 10);
            downbutton.UpdateLocation(x + Location.Width - 32, y + Location.Height / 2);
            upbutton.UpdateLocation(x + Location.Width - 32, y);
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
            // The check against the up button's X keeps clicks on the arrow column out of this
            // event, so an arrow click only steps the value.
            if (ClickedTextArea != null && BaseGame.mouseInput.mouseLeftClicked && mouseover && BaseGame.mouseInput.MousePosition.X < upbutton.Location.X)
            {
                ClickedTextArea();
            }
            upbutton.Update();
            downbutton.Update();
        }

        public override void Draw(BaseGame game, SpriteFont font = null)
        {
            game.DrawGUITexture(GUIControlMultiChoice.choicerect, controlRect, Color.White);
            upbutton.Draw(game);
            downbutton.Draw(game);
            game.DrawSmallString(name, namelocation, Color.Black);
            game.DrawString(countervalue.ToString(), counterlocation, Color.Black);
        }

        void HandleUpOptionEvent(object sender)
        {
            // Example with min 0 and max 3: at 2, a click raises the value to 3, raises
            // ChangedIndex and disables the up arrow; at 3 nothing changes. Either way there is
            // room to step down, so the down arrow is re-enabled.
            if (countervalue < maxvalue)
            {
                countervalue++;
                if (ChangedIndex != null)
                    ChangedIndex();
            }
            if (countervalue == maxvalue)
            {
                upbutton.Active = false;
            }
            downbutton.Active = true;
        }

        void HandleDownOptionEvent(object sender)
        {
            if (countervalue > minvalue)
            {
                countervalue--;
                if (ChangedIndex != null)
                    ChangedIndex();
            }
            if (countervalue == minvalue)
            {
                downbutton.Active = false;
            }
            upbutton.Active = true;
        }

        public void SetMin(int inMinvalue)
        {
            minvalue = inMinvalue;
            // Running SetValue on the current value pulls it into the new range and refreshes both
            // arrows. For example, a value of 7 with a new max of 5 becomes 5 and disables up.
            SetValue(countervalue);
        }
        public void SetMax(int inMaxvalue)
        {
            maxvalue = inMaxvalue;
            SetValue(countervalue);
        }

        public void SetValue(int newValue)
        {
            // The lower bound is tested first, so if minvalue ever exceeds maxvalue the value
            // lands on minvalue. Example with min 1 and max 5: 0 gives 1 with down disabled, 9
            // gives 5 with up disabled, and 3 stays 3 with both arrows active.
            if (newValue < minvalue)
            {
                countervalue = minvalue;
            }
            else if (newValue > maxvalue)
            {
                countervalue = maxvalue;
            }
            else
                countervalue = newValue;
            upbutton.Active = !(countervalue == maxvalue);
            downbutton.Active = !(countervalue == minvalue);
        }

        public void SetText(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Raises ChangedIndex by hand, since SetValue does not.
        /// </summary>
        public void IndexChangeEvent()
        {
            ChangedIndex?.Invoke();
        }
    }
}
