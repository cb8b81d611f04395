using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.GUI
{
    /// <summary>
    /// A dropdown.
    /// </summary>
    public class GUIControlDropdown : GUIControlBase
    {
        public int Index { get { return index; } }
        public int CurrentIndex { get { return index; } }
        public int OptionCount { get { return options.Length; } }
        public string GetOption(int i) { return options[i]; }

        /// <summary>
        /// Throws when options is empty, since index cannot be valid then.
        /// </summary>
        public string CurrentOption { get { return options[index]; } }

        private GUIControlButton dropdownButton;
        GUIControlScrollBar scrollBar;

        /// <summary>
        /// The option panel shows at most 200 pixels, eight 25 pixel rows; longer lists scroll.
        /// </summary>
        private static int MAX_DROPDOWN_HEIGHT = 200;
        private static int OPTION_HEIGHT = 25;
        private static int OPTION_TEXT_YMARGIN = 10;
        private static int SCROLLBAR_WIDTH = 10;

        int index;
        string[] options;

        /// <summary>
        /// Told the new index whenever the choice changes.
        /// </summary>
        public Action<int> ChangedIndex;
        public Action ChangedDropDown;
        public Action RightClicked;
        /// <summary>
        /// Told the chosen option's text and AssociatedObject whenever the choice changes in Update.
        /// </summary>
        public Action<string, object> setValue;
        /// <summary>
        /// Height of the open option panel when above 0, in place of the 200 pixel default.
        /// </summary>
        public int OverrideHeight;
        private int PanelHeight { get { return OverrideHeight > 0 ? OverrideHeight : MAX_DROPDOWN_HEIGHT; } }

        /// <summary>
        /// The option indices the open panel lists, in display order: all of them unless sorted
        /// or filtered. index always stays an index into options.
        /// </summary>
        List<int> shown = new List<int>();
        bool sorted;
        Func<int, bool> customFilter;
        /// <summary>
        /// Text typed while the panel is open and the mouse is over it; only options containing it
        /// are listed.
        /// </summary>
        string filterText = "";

        public bool ShowingDropdown;
        bool SelectedSomething;

        public bool HideDropDownOnClick = true;

        /// <summary>
        /// Stores drawing info for the selected option, regardless of how many exist. Prevents duplicate drawing.
        /// </summary>
        Rectangle selectedRect = new Rectangle(0, 0, 0, 0);

        /// <summary>
        /// A new dropdown.
        /// </summary>
        /// <param name="loc">The location of the dropdown.</param>
        /// <param name="text">Dropdown text of dropdown.</param>
        /// <param name="choices">The different options you can select.</param>
        /// <param name="initialchoice">The index of the initial option.</param>
        /// <param name="overrideHeight">The open panel's height; -1 keeps the default.</param>
        /// <param name="flag">A flag later callers pass; what it selects is not known, and the
        /// dropdown works the same whatever it says.</param>
        public GUIControlDropdown(Rectangle loc, string text, string[] choices, int initialchoice = 0, int overrideHeight = -1, bool flag = false)
        {
            controlRect = loc;
            name = text;
            options = choices;
            namelocation = new Vector2(loc.X + (loc.Width / 2), loc.Y + 5);
            index = initialchoice;
            OverrideHeight = overrideHeight;
            // The highlight spans the panel width minus the scroll bar column.
            selectedRect.Width = controlRect.Width - SCROLLBAR_WIDTH;
            selectedRect.Height = OPTION_HEIGHT;

            dropdownButton = new GUIControlButton(DROPDOWN, new Rectangle(loc.X + loc.Width - 20, loc.Y, 20, loc.Height));
            dropdownButton.Clicked += DropdownButton_Clicked;

            // The scroll bar sits in the right 10 pixels just below the closed box; its panel
            // height is replaced on the first Update call.
            scrollBar = new GUIControlScrollBar(new Rectangle(loc.X + loc.Width - SCROLLBAR_WIDTH, loc.Y + loc.Height, SCROLLBAR_WIDTH, MAX_DROPDOWN_HEIGHT), 15);
            scrollBar.ChangedScrollPosition += ChangedScrollPosition;

            UpdateLocation(loc.X, loc.Y);
            RefreshShown();
        }

        /// <summary>
        /// Rebuilds the listed options from the custom filter, the typed text and the sort.
        /// </summary>
        private void RefreshShown()
        {
            shown = Enumerable.Range(0, options.Length).Where(i => (customFilter == null || customFilter(i))
                && options[i].IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            if (sorted)
                shown = shown.OrderBy(i => options[i], StringComparer.OrdinalIgnoreCase).ToList();
        }

        public void SortAlphabetically()
        {
            sorted = true;
            RefreshShown();
        }

        /// <summary>
        /// Lists only the options whose index passes filter.
        /// </summary>
        public void SetCustomFilter(Func<int, bool> filter)
        {
            customFilter = filter;
            RefreshShown();
        }

        public void ClearFilterText()
        {
            filterText = "";
            RefreshShown();
        }

        public void SetChoices(string[] choices)
        {
            UpdateChoices(choices);
        }

        /// <summary>
        /// Whether the open panel has the mouse, so clicks there belong to the dropdown.
        /// </summary>
        public bool IsMouseInUse()
        {
            return ShowingDropdown && new Rectangle(controlRect.X, controlRect.Y, controlRect.Width, controlRect.Height + PanelHeight).Intersects(BaseGame.mouseInput.MousePosition);
        }

        public override bool IsFocused { get { return IsMouseInUse(); } }

       

        public override void UpdateLocation(int x, int y)
        {
            controlRect.X = x;
            controlRect.Y = y;
            selectedRect.X = controlRect.X;
            dropdownButton.UpdateLocation(controlRect.X + controlRect.Width - 20, y);
            scrollBar.UpdateLocation(controlRect.X + controlRect.Width - SCROLLBAR_WIDTH, controlRect.Y + controlRect.Height);
            namelocation.X = x + (controlRect.Width) / 2;
            namelocation.Y = y + 5;
        }

        private void ChangedScrollPosition()
        {
            // The offset is read back from the scroll bar each frame by Update and Draw.
            int percent = scrollBar.OffsetPixels;
        }

        /// <summary>
        /// Updates the options in the dropdown. Resets the index if it overflows.
        /// </summary>
        /// <param name="choices">The new choices.</param>
        public void UpdateChoices(string[] choices)
        {
            options = choices;
            // An empty list leaves index unchanged, so CurrentOption would throw until choices are
            // added.
            if (index >= options.Length && options.Length != 0)
            {
                index = 0;
            }
            RefreshShown();

        }

        /// <summary>
        /// Sets the index of the current option.
        /// </summary>
        /// <param name="newindex"></param>
        /// <returns>False if out of range.</returns>
        public bool SetCurrentOption(int newindex)
        {
            if (newindex < options.Length && newindex >= 0)
            {
                index = newindex;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the index of the current option.
        /// </summary>
        /// <param name="optionName">The name of the option to select.</param>
        /// <returns>False if does not exist.</returns>
        public bool SetCurrentOption(string optionName)
        {
            for (int i = 0; i < options.Length; ++i)
            {
                if (options[i].Equals(optionName))
                {
                    index = i;
                    return true;
                }
            }

            return false;
        }

        private void DropdownButton_Clicked(object sender)
        {
        }

        private void SetDropdown(bool dropdownShowing)
        {
            ShowingDropdown = dropdownShowing;
            if (ChangedDropDown != null)
                ChangedDropDown();
        }

        public override void Update()
        {
            if (!active)
            {
                return;
            }
            int oldIndex = index;

            if (ShowingDropdown && IsMouseInUse())
            {
                bool typed;
                string newFilter = BaseGame.CheckForTextInput(filterText, out typed);
                if (typed && newFilter != filterText)
                {
                    filterText = newFilter;
                    RefreshShown();
                }
            }

            if (BaseGame.mouseInput.MousePosition.Intersects(controlRect))
            {
                mouseover = true;
                if (BaseGame.mouseInput.mouseRightClicked && RightClicked != null)
                    RightClicked();

                // Comma, a wheel scroll down or D-pad down moves to the previous option, stopping
                // at the first.
                if ((BaseGame.WasKeyPressed(Keys.OemComma)) || (BaseGame.mouseInput.GetScrollWheelDifference() < 0) || BaseGame.WasButtonPressed(Buttons.DPadDown))
                {
                    if (index > 0)
                    {
                        index--;
                        if (ChangedIndex != null)
                            ChangedIndex(index);
                    }
                   
                }
                // Period or D-pad up moves to the next option, stopping at the last.
                if ((BaseGame.WasKeyPressed(Keys.OemPeriod)) || (BaseGame.WasButtonPressed(Buttons.DPadUp)))
                {
                    if (index < (options.Length - 1))
                    {
                        index++;
                        if (ChangedIndex != null)
                            ChangedIndex(index);
                    }
                }
            }
            else
            {
                mouseover = false;
            }

            dropdownButton.Update();

            if (SelectedSomething || ShowingDropdown)
            {
                // Moving the mouse left of the box closes the panel and clears the highlight.
                if (BaseGame.mouseInput.MousePosition.X < controlRect.X) //far left of dropbox
                {
                    SelectedSomething = false;
                    SetDropdown(false);
                }
            }

            //open close dropdown on mouse click
            if (mouseover)
            {
                // Toggles the panel, so a second click on the closed box closes it again.
                if (BaseGame.mouseInput.mouseLeftClicked || BaseGame.WasButtonPressed(Buttons.A))
                {
                    SetDropdown(!ShowingDropdown);
                }
            }


            // The mouse counts as over the panel from the top margin down to the maximum panel
            // height, even when the list is shorter.
            if (ShowingDropdown && //if the dropdown is showing
                BaseGame.mouseInput.MousePosition.X >= controlRect.X && //if the mouse is near and
                BaseGame.mouseInput.MousePosition.X <= controlRect.Right && //if the mouse is near and
                BaseGame.mouseInput.MousePosition.Y >= controlRect.Bottom + OPTION_TEXT_YMARGIN && //if the mouse is under the top of the box and
                BaseGame.mouseInput.MousePosition.Y <= controlRect.Bottom + PanelHeight) //if the mouse is above the bottom of the box
            {
                SelectedSomething = true;
                //calc the y position of the box the mouse was hovering on
                int mousedOption = (BaseGame.mouseInput.MousePosition.Y - (controlRect.Bottom + scrollBar.OffsetPixels)) / OPTION_HEIGHT;
                // Row top on screen; rows scrolled above the box fail the check below and are not
                // highlighted.
                int optionY = controlRect.Y + controlRect.Height + (mousedOption * OPTION_HEIGHT) + scrollBar.OffsetPixels;

                if ((mousedOption < shown.Count) && (optionY >= controlRect.Bottom)) //if its within the range of the options and is below the bottom of the dropdown
                {

                    selectedRect.Y = optionY; //draw a yellow rect
                    if (BaseGame.mouseInput.mouseLeftClickedOnScreen || BaseGame.WasButtonPressed(Buttons.A))
                    {
                        // Clicks in the scroll bar column move the bar and do not select an
                        // option.
                        if (BaseGame.mouseInput.MousePosition.X < controlRect.Right - SCROLLBAR_WIDTH) //if its in the selection field of the dropdown
                        {
                            if (index != shown[mousedOption]) //if the option we just clicked wasn't the one that was already selected
                            {
                                // Input is cleared before changing the index so the same click or
                                // A press is not handled again this frame by another control.
                                BaseGame.ClearOldGamepadInput();
                                BaseGame.mouseInput.ClearLeftClickedStatus();

                                index = shown[mousedOption];
                                if (HideDropDownOnClick)
                                {
                                    SetDropdown(false);
                                }
                              
                                
                                if (ChangedIndex != null)
                                    ChangedIndex(index);
                            }
                        }


                    }
                }

                // Only runs while the mouse is over the panel, so the bar cannot be dragged from
                // outside it.
                scrollBar.Update(shown.Count * OPTION_HEIGHT, PanelHeight);
            }

            if (index != oldIndex && setValue != null && options.Length > 0)
                setValue(CurrentOption, AssociatedObject);
        }

        /// <summary>
        /// Sets the dropdown to the next option.
        /// </summary>
        public void DownList()
        {

            // Unlike the keyboard steps in Update, this wraps from the last option back to the
            // first.
            index++;
            if (index >= options.Length)
            {
                index = 0;

            }
            if (ChangedIndex != null)
                ChangedIndex(index);
        }
        /// <summary>
        /// Sets the dropdown to the previous option.
        /// </summary>
        public void UpList()
        {

            // Wraps from the first option to the last; with an empty list index becomes -1.
            index--;
            if (index < 0)
            {
                index = options.Length - 1;
            }
            if (ChangedIndex != null)
                ChangedIndex(index);
        }

        public override int GetHeight()
        {
            int heightSum = base.GetHeight();
            if (ShowingDropdown)
            {
                return heightSum + GetDropdownHeight();
            }
            else
            {
                return heightSum;
            }
        }

        private int GetDropdownHeight()
        {
            // E.g. 3 options give 75 pixels, 20 options are capped at 200.
            return Math.Min(PanelHeight, shown.Count * OPTION_HEIGHT);
        }

        public override void Draw(BaseGame game, SpriteFont font = null)
        {
            //base
            game.DrawColoredRectangle(controlRect, Color.White);

            //dropdown option name
            if (!String.IsNullOrEmpty(name) && (font == null))
            {
                game.DrawSmallString(name, namelocation, Color.Gray, true);
            }


            // Nothing after this point may run with an empty list, because CurrentOption would
            // throw.
            if (options.Length == 0)
                return;

            //selected option
            game.DrawSmallString(filterText.Length > 0 && ShowingDropdown ? "[" + filterText + "]" : CurrentOption, new Vector2(controlRect.X + 25, controlRect.Y + (controlRect.Height / 2)), Color.Black, false);
            dropdownButton.Draw(game);
           

            if (ShowingDropdown)
            {
                //backfrop
                game.DrawColoredRectangle(new Rectangle(controlRect.X, controlRect.Y + controlRect.Height, controlRect.Width - scrollBar.Width, GetDropdownHeight()), Color.DimGray);

                if (SelectedSomething) //just to prevent yellow rect flash
                {
                    game.DrawColoredRectangle(selectedRect, Color.Yellow);
                }

                for (int i = 0; i < shown.Count; ++i) //for each option, calc position.
                {                                        //if its out of view, don't draw it. It draws behind the option selection rect if its in the selection rect.
                    int drawPos = controlRect.Y + controlRect.Height + OPTION_TEXT_YMARGIN + (i * OPTION_HEIGHT) + scrollBar.OffsetPixels;
                    // Only rows whose text falls inside the panel are drawn, so scrolled rows do
                    // not spill over the box.
                    if (drawPos > (controlRect.Y + controlRect.Height) && drawPos < (controlRect.Y + controlRect.Height + PanelHeight))
                    {
                        game.DrawSmallString(options[shown[i]], new Vector2(controlRect.X + 25, drawPos), Color.Black, false);
                    }
                    
                }
                scrollBar.Draw(game);
                

                

            }
            DrawTooltip(game);
        }
    }
}
