/*
 * A calendar list row, 208 by 22, that shows either a calendar event or a sim's birthday. A Set
 * overload fills the label and star and records which kind the row holds, Update swaps the
 * background between normal and selected sprites, and Reset detaches the row and clears what it
 * held.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor.NewUI.Screens
{
    class UICalendarEntry : UIElementBase
    {
        #region Fields and Properties
        public enum Types { Birthday, Event }
        public Types Type { get; private set; }
        public ScriptSimBase BirthdaySim { get; private set; }
        public CalendarEvent CalendarEvent { get; private set; }
        public UIFeature_SelectableListItem SelectableListItem { get; private set; }
        /// <summary>
        /// Inner holder one pixel down that carries every visual and is the element the selectable
        /// feature wraps.
        /// </summary>
        UIElementBase empty;
        ThreeSlice threeSlice;
        UISprite star;
        UILabel label;
        #endregion

        #region Init!
        public UICalendarEntry(UIElementBase parent, int y, bool selectable = true) : base(parent, new Rectangle(16, y, 208, 22), selectable)
        {
            empty = new UIEmpty(this, new Point(0, 1));

            if (selectable)
            {
                // The feature is created only for selectable rows; otherwise SelectableListItem
                // stays null.
                SelectableListItem = AddFeature(new UIFeature_SelectableListItem(this, empty, refocusOnClose: true)) as UIFeature_SelectableListItem;
            }

            // Background is 8 narrower than the row, 200 for the fixed width of 208, and starts 2
            // in from the left.
            threeSlice = new ThreeSlice(empty, "UI/Tasks", "entry", new Point(2, 0), this.Offset.Width - 8);
            label = new UILabel(threeSlice, "", new Point(16, 2), style: TextStyleEnum.Task_LabelSmall);
            // The star sits at the left of the strip, and the label starts at x 16 to its right.
            star = new UISprite(threeSlice, "UI/Calendar", "star_yellow", new Point(4, 5));
        }
        #endregion

        #region Updates

        protected override void Update()
        {
            if (Selectable)
            {
                // The row shows as selected while it is either focused or held down, so a press
                // shows the selected sprite even before selection moves to the row.
                bool isSelected = SelectableListItem.IsSelected || SelectableListItem.Pressable.Pressed;

                if (isSelected)
                {
                    threeSlice.SetSprite("entry_selected");
                }
                else
                {
                    threeSlice.SetSprite("entry");
                }
            }
        }
        #endregion

        #region Methods

        public void Reset()
        {
            // Leaves the row detached with no event or sim; Type, label text and star keep their
            // last values until the next Set.
            this.SetParent(null);
            this.BirthdaySim = null;
            this.CalendarEvent = null;
            SelectableListItem?.ClearSelectedActions();
        }

        public void Set(CalendarEvent calendarEvent)
        {
            Type = Types.Event;
            this.CalendarEvent = calendarEvent;
            label.SetText(calendarEvent.EventName);
            star.SetSprite("UI/Calendar", "star_yellow");
        }
        public void Set(ScriptSimBase birthday)
        {
            Type = Types.Birthday;
            this.BirthdaySim = birthday;
            // The birthday text comes from a text group, with the sim's display name substituted
            // in.
            label.SetText(TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_Calendar_Birthday", BirthdaySim.DisplayName));
            star.SetSprite("UI/Calendar", "star_red");
        }

        #endregion
    }
}
