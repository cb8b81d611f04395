/*
 * Runs a vertical debug menu of MenuItem objects that is driven by keyboard, D-pad and mouse.
 * Items are stacked from (15, 15), each one placed below the last by that item's Height. Update
 * passes Back, Enter, clicks and arrow input to the highlighted item, and moves the highlight
 * itself only when InterpretUp or InterpretDown returns false. A held direction repeats on an
 * interval that shortens with each repeat. GetMouseOverMenuItem and Draw stack the items the same
 * way, so hit tests line up with what is drawn.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework.Debug
{
	public class DebugMenu
	{
        private static int START_POS_X = 15;
        private static int START_POS_Y = 15;

        /// <summary>
        /// Back, Enter and every direction handler index menuItems with this, so at least one item
        /// must be added before Update runs.
        /// </summary>
        private int highlightedoption;
        private List<MenuItem> menuItems = new List<MenuItem>();
        private double optionheldtickstart;
        /// <summary>
        /// Seconds until the next repeat while a direction is held; it resets to 0.25 once every
        /// direction input is released.
        /// </summary>
        private double optionheldticklength = 0.25;
        private bool optionheld;
        /// <summary>
        /// Set when the first repeat fires; from then until release the single-press handler is
        /// skipped.
        /// </summary>
        private bool tickedonce;

        /// <summary>
        /// The last clicked section or variable, used to close what was open when a click lands
        /// outside it.
        /// </summary>
        private MenuItem activeState;

		public DebugMenu()
        {

		}

        public void Update(GameTime gametime)
        {
            // Back closes the highlighted item only if it is an open MenuSection; Selected is
            // cleared before the toggle and set again after it.
            if (BaseGame.WasKeyPressed(Keys.Back, true))
            {
                menuItems[highlightedoption].Selected = false;
                if (menuItems[highlightedoption] is MenuSection && ((MenuSection)menuItems[highlightedoption]).SectionOpen)
                    ((MenuSection)menuItems[highlightedoption]).ToggleSectionOpen();

                menuItems[highlightedoption].Selected = true;
            }

            if (BaseGame.WasKeyPressed(Keys.Enter, true))
            {
                menuItems[highlightedoption].InterpretRight();
            }

            // A click sends InterpretRight to the item under the mouse. If an earlier active item
            // neither is nor contains the new one, it gets InterpretLeft. So does each parent
            // above it, until one contains the new item or the top is reached, and activeState
            // climbs along. Only sections and variables become the new activeState.
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                MenuItem item = GetMouseOverMenuItem();
                if (item != null)
                {
                    item.InterpretRight();
                    if (activeState != null && item != activeState && !activeState.IsChild(item))
                    {
                        activeState.InterpretLeft();
                        if (activeState.Parent != null)
                        {
                            while (activeState.Parent != null && !activeState.Parent.IsChild(item))
                            {
                                activeState.Parent.InterpretLeft();
                                activeState = activeState.Parent;
                            }
                        }
                    }

                    if (item is MenuSection || item is MenuVariable)
                        activeState = item;
                }
            }


            // The first repeat fires 0.25 s after the press; the interval then drops to 0.15, 0.1
            // and 0.08, and stays at 0.05. With a press at t = 10.0, repeats come just after
            // 10.25, 10.40, 10.50 and 10.58. optionheldtickstart advances by the interval rather
            // than jumping to the current time.
            bool hold = false;
            if (BaseGame.IsKeyDown(Keys.Up, true) || BaseGame.IsKeyDown(Keys.Down, true) || BaseGame.IsKeyDown(Keys.Left, true) || BaseGame.IsKeyDown(Keys.Right, true) ||
                BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadDown) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadUp) ||
                BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadRight) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadLeft))
            {
                hold = true;
                //If time elapsed since press occurred has gone over tick length
                if (!optionheld)
                {
                    optionheld = true;
                    optionheldtickstart = gametime.TotalGameTime.TotalSeconds;
                }

                if (optionheldtickstart + optionheldticklength < gametime.TotalGameTime.TotalSeconds)
                {
                    ReactToKeyHeld();
                    optionheldtickstart += optionheldticklength;
                    tickedonce = true;

                    if (optionheldticklength > 0.15)
                        optionheldticklength = 0.15;
                    else if (optionheldticklength > 0.1)
                        optionheldticklength = 0.1;
                    else if (optionheldticklength > 0.08)
                        optionheldticklength = 0.08;
                    else if (optionheldticklength > 0.05)
                        optionheldticklength = 0.05;
                }
            }

            // Single presses, including the first frame of a hold, are handled here until the
            // first repeat fires.
            if (!tickedonce)
                ReactToKeyPressedQuick();

            if (!hold)
            {
                tickedonce = false;
                optionheld = false;
                optionheldticklength = 0.25;
            }
        }

        /// <summary>
        /// Returns the first item, in drawing order, that reports a hit at its stacked position, or
        /// null.
        /// </summary>
        private MenuItem GetMouseOverMenuItem()
        {
            MenuItem underMouse = null;
            int posx = START_POS_X;
            int posy = START_POS_Y;
            foreach (MenuItem m in menuItems)
            {
                underMouse = m.GetMouseOverItem(posx, posy);
                if (underMouse != null)
                    break;

                posy += m.Height;
            }
            return underMouse;
        }

		/// <summary>
		/// Checks Up, Down, Left, Right in that order, so only one direction acts per repeat. The
		/// item gets Up or Down first; only if it returns false does the highlight move, wrapping
		/// at either end.
		/// </summary>
		private void ReactToKeyHeld()
		{
            if (BaseGame.IsKeyDown(Keys.Up, true) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadUp))
            {
                if (!menuItems[highlightedoption].InterpretUp())
                {
                    menuItems[highlightedoption].Selected = false;
                    if (highlightedoption > 0)
                    {
                        highlightedoption--;
                    }
                    else
                    {
                        highlightedoption = menuItems.Count - 1;
                    }
                    menuItems[highlightedoption].Selected = true;
                }

            }
            else if (BaseGame.IsKeyDown(Keys.Down, true) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadDown))
            {
                if (!menuItems[highlightedoption].InterpretDown())
                {
                    menuItems[highlightedoption].Selected = false;
                    if (highlightedoption < menuItems.Count - 1)
                    {
                        highlightedoption++;
                    }
                    else
                    {
                        highlightedoption = 0;
                    }
                    menuItems[highlightedoption].Selected = true;
                }
            }
            else if (BaseGame.IsKeyDown(Keys.Left, true) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadLeft))
            {
                menuItems[highlightedoption].InterpretLeft();
            }
            else if (BaseGame.IsKeyDown(Keys.Right, true) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadRight))
            {
                menuItems[highlightedoption].InterpretRight();
            }
		}

        /// <summary>
        /// Same as ReactToKeyHeld, but triggered on the frame a key or D-pad button goes down.
        /// </summary>
        private void ReactToKeyPressedQuick()
        {
            if (BaseGame.WasKeyPressed(Keys.Up, true) || BaseGame.WasButtonPressed(Buttons.DPadUp))
            {
                if (!menuItems[highlightedoption].InterpretUp())
                {
                    menuItems[highlightedoption].Selected = false;
                    if (highlightedoption > 0)
                    {
                        highlightedoption--;
                    }
                    else
                    {
                        highlightedoption = menuItems.Count - 1;
                    }
                    menuItems[highlightedoption].Selected = true;
                }

            }
            else if (BaseGame.WasKeyPressed(Keys.Down, true) || BaseGame.WasButtonPressed(Buttons.DPadDown))
            {
                if (!menuItems[highlightedoption].InterpretDown())
                {
                    menuItems[highlightedoption].Selected = false;
                    if (highlightedoption < menuItems.Count - 1)
                    {
                        highlightedoption++;
                    }
                    else
                    {
                        highlightedoption = 0;
                    }


                    menuItems[highlightedoption].Selected = true;
                }
            }
            else if (BaseGame.WasKeyPressed(Keys.Left, true) || BaseGame.WasButtonPressed(Buttons.DPadLeft))
            {
                menuItems[highlightedoption].InterpretLeft();
            }
            else if (BaseGame.WasKeyPressed(Keys.Right, true) || BaseGame.WasButtonPressed(Buttons.DPadRight))
            {
                menuItems[highlightedoption].InterpretRight();
            }
        }

        /// <summary>
        /// The hold-repeat timing is left as it is.
        /// </summary>
        public void ClearMenuItems()
        {
            menuItems.Clear();
            highlightedoption = 0;
            activeState = null;
        }

		/// <summary>
		/// The first item added is marked Selected, matching highlightedoption starting at 0.
		/// </summary>
		public void AddMenuItem(MenuItem mitem)
		{
            menuItems.Add(mitem);
            if (menuItems.Count == 1)
                mitem.Selected = true;
		}

        /// <summary>
        /// Looks for a top-level MenuSection with this name; an item with the name that is not a
        /// section is passed over. If none matches, a new section is appended, so the first call
        /// for a name creates the section and later calls add to it.
        /// </summary>
        public void AddMenuItem(string sectionName, MenuItem mitem)
        {
            for (int i = 0; i < menuItems.Count; i++)
            {
                if (menuItems[i].Name == sectionName)
                {
                    MenuSection msection = menuItems[i] as MenuSection;
                    if (msection != null)
                    {
                        msection.AddSubsection(mitem);
                        return;
                    }
                }
            }
            MenuSection section = new MenuSection(sectionName, new List<MenuItem>());
            section.AddSubsection(mitem);
            AddMenuItem(section);
            return;
        }

        public void Draw(BaseGame game)
		{
			int posx = START_POS_X; 
			int posy = START_POS_Y;

            foreach (MenuItem m in menuItems)
            {
                m.Draw(game, posx, posy);

                posy += m.Height;
            }

            // The 8 by 8 white square marking the mouse is drawn after the items so it stays on
            // top.
            game.DrawColoredRectangle(new Rectangle(BaseGame.mouseInput.MousePosition.Location, new Point(8)), Color.White);
		}
	}
}
