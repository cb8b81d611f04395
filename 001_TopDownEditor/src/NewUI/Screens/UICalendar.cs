/*
 * Draws a two-page seasonal calendar: a 14-day grid with season tabs on the left, a list of that
 * day's birthdays and events below it, and a detail page on the right for the chosen entry.
 * Switching tabs runs SelectSeason, which redraws the star markers on every day box, and then
 * SelectDate, which rebuilds the entry list for selectedDate and selects its first entry. Select
 * fills and shows either the birthday or the event panel, and Update re-applies highlighting every
 * frame. List entries and star sprites are pooled and reused, and the entry lists are static, so
 * they are shared by every calendar instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor.NewUI.Screens
{
    class UICalendar : UIElementBase
    {
        /// <summary>
        /// Each season name serves as tab id, label and tooltip at once; index is season number
        /// minus one, so season 1 maps to keys[0].
        /// </summary>
        static string[] keys = new string[] { "Spring", "Summer", "Autumn", "Winter" };
        /// <summary>
        /// Scratch buffers filled by the birthday and event lookups and cleared after use, so each
        /// refresh does not allocate new lists.
        /// </summary>
        static List<ScriptSimBase> temp_birthdays = new List<ScriptSimBase>();
        static List<CalendarEvent> temp_events = new List<CalendarEvent>();
        /// <summary>
        /// Entries shown in the event list, in display order: birthdays first, then events;
        /// ScrollEvents walks this order.
        /// </summary>
        static List<UICalendarEntry> calendarEntries = new List<UICalendarEntry>();
        /// <summary>
        /// Detached entries waiting for reuse; SelectDate moves every shown entry here and
        /// GetCalendarEntry takes them back from the end.
        /// </summary>
        static List<UICalendarEntry> calendarEntriesPool = new List<UICalendarEntry>();
        /// <summary>
        /// Number of entries placed by the last SelectDate; ScrollEvents only wraps around when
        /// this is above one.
        /// </summary>
        int countEntries;
        UIScrollableBox eventList;
        TabbedPanels sideTabs;
        UICalendarEntry currentEntry;
        /// <summary>
        /// Fourteen day boxes; index is day minus one, laid out as two rows of seven.
        /// </summary>
        UISprite[] dateBoxes;
        /// <summary>
        /// Star sprite pool shared by all day boxes; a star whose Parent is null is free for reuse.
        /// </summary>
        List<UISprite> stars;
        UINineSlice nineSlicePaper;
        UILabel event_location;
        UILabel event_text;
        UILabel birthday_name;
        UILabel birthday_age;
        UILabel birthday_location;
        UINineSlice panelEvent;
        UINineSlice panelBirthday;
        LikesDislikesDisplay birthday_likes;
        LikesDislikesDisplay birthday_dislikes;
        /// <summary>
        /// One-based day of the shown date; stays 0 until a day is picked, and then no day box gets
        /// focus.
        /// </summary>
        int selectedDate;

        /// <summary>
        /// Builds the whole layout once; the event and birthday panels sit on top of each other on
        /// the right page, and Select shows at most one of them.
        /// </summary>
        public UICalendar(UIElementBase mainElement, UIElementBase taskPanel): base(mainElement, false)
        {
            this.sideTabs = new TabbedPanels(taskPanel, new Point(1, 10), TabbedPanels.Styles.Side, null);

            UINineSlice leftSlice = new UINineSlice(taskPanel, UINineSlice.Types.DiaryLeft, new Rectangle(0, 0, (mainElement.Offset.Width / 2), mainElement.Offset.Height), UINineSlice.Modes.Normal, false, ScrollBar.Styles.Inventory);
            UINineSlice rightSlice = new UINineSlice(taskPanel, UINineSlice.Types.DiaryRight, new Rectangle(0, 0, (mainElement.Offset.Width / 2), mainElement.Offset.Height), UINineSlice.Modes.Normal, true, ScrollBar.Styles.Inventory).Align(Aligns.BottomRight) as UINineSlice;
            nineSlicePaper = new UINineSlice(rightSlice, UINineSlice.Types.Paper_Diary, new Rectangle(0, 8, (rightSlice.Offset.Width - 7), (rightSlice.Offset.Height - 15)), UINineSlice.Modes.Normal, false, ScrollBar.Styles.Inventory);
            panelEvent = new UINineSlice(nineSlicePaper, UINineSlice.Types.Invisible, new Rectangle(0, 16, nineSlicePaper.WidthSubPadding, nineSlicePaper.HeightSubPadding), UINineSlice.Modes.Small, false, ScrollBar.Styles.Inventory);
            event_location = new UILabel(panelEvent, "", new Rectangle(0, 0, panelEvent.WidthSubPadding, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Name, true, true).Align(Aligns.MiddleTop) as UILabel;
            event_text = new UILabel(panelEvent, "", new Rectangle(0, 20, panelEvent.WidthSubPadding, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Name, false, true);
            panelBirthday = new UINineSlice(nineSlicePaper, UINineSlice.Types.Invisible, new Rectangle(0, 16, nineSlicePaper.WidthSubPadding, nineSlicePaper.HeightSubPadding), UINineSlice.Modes.Small, false, ScrollBar.Styles.Inventory);
            birthday_name = new UILabel(panelBirthday, "", new Rectangle(0, 0, panelEvent.WidthSubPadding, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Name, true, true) { LineHeight = 16, SpaceParagraphs = false }.Align(Aligns.MiddleTop) as UILabel;
            birthday_age = new UILabel(panelBirthday, "", new Rectangle(0, 16, panelEvent.WidthSubPadding, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Name, true, true) { LineHeight = 16, SpaceParagraphs = false }.Align(Aligns.MiddleTop) as UILabel;
            birthday_location = new UILabel(panelBirthday, "", new Rectangle(0, 36, panelEvent.WidthSubPadding, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Name, false, true).Align(Aligns.MiddleTop) as UILabel;
            birthday_likes = new LikesDislikesDisplay(panelBirthday, new Point(0, 60), LikesDislikesDisplay.Types.Likes, false, false).Align(Aligns.MiddleTop) as LikesDislikesDisplay;
            birthday_dislikes = new LikesDislikesDisplay(panelBirthday, new Point(0, 124), LikesDislikesDisplay.Types.Dislikes, false, false).Align(Aligns.MiddleTop) as LikesDislikesDisplay;

            // Top half of the left page holds the year label, the today label and the day grid;
            // the event list fills the lower half.
            UINineSlice paper = new UINineSlice(leftSlice, UINineSlice.Types.Paper_DiaryFlip, new Rectangle(-9, -8, (leftSlice.Offset.Width - 7), ((leftSlice.Offset.Height - 15) / 2)), UINineSlice.Modes.Normal, false, ScrollBar.Styles.Inventory);
            // The 23 passed here matches the 23-pixel step SelectDate uses between entries.
            this.eventList = new UIScrollableBox(leftSlice, new Rectangle(-8, leftSlice.Offset.Height / 2 - 4, 232, 93), UINineSlice.Types.Invisible, true, false, 23, true, ScrollBar.Styles.Inventory);

            this.sideTabs.AddTabWithoutPanel(keys[0], keys[0], keys[0], null, TabbedPanels.SideColors.Green, null);
            this.sideTabs.AddTabWithoutPanel(keys[1], keys[1], keys[1], null, TabbedPanels.SideColors.Yellow, null);
            this.sideTabs.AddTabWithoutPanel(keys[2], keys[2], keys[2], null, TabbedPanels.SideColors.Red, null);
            this.sideTabs.AddTabWithoutPanel(keys[3], keys[3], keys[3], null, TabbedPanels.SideColors.Blue, null);

            // Order matters: SelectSeason runs first so the stars match the new season before
            // SelectDate rebuilds the list for it.
            this.sideTabs.ChangeTab += this.SelectSeason;
            this.sideTabs.ChangeTab += this.SelectDate;

            UIElementBase date_label = new UILabel(paper, string.Format("{0} {1}", TextManager.Get("UI_Year", null), GameStatePlayGame.CURRENT_YEAR), new Point(0, 4), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Name, false, null, true) { Selectable = true }.Align(Aligns.MiddleTop);
            // Clicking the "today" line jumps the calendar to the current game day and season
            // through SetToday.
            UIElementBase todayLabel = new UILabel(paper, TextManager.Get("UI_Calendar_TodayIs", null) + " " + StringCache.GetDate(GameStatePlayGame.CURRENT_DAY, GameStatePlayGame.CURRENT_SEASON), new Point(0, -10), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Name, true, null, true) { Selectable = true }.Align(Aligns.MiddleTop);
            (todayLabel.AddFeature(new UIFeature_Pressable(todayLabel, UIManagerBase.Actions.Action, null, UIFeature_Pressable.MouseClicks.Left), true) as UIFeature_Pressable).Clicked += () =>
            {
                this.SetToday();
            };

            this.dateBoxes = new UISprite[14];
            for (int i = 0; i < dateBoxes.Length; i++)
            {
                // Column is i % 7 at 28 px, row is i / 7 at 32 px below a 24 px header; for
                // example box 9 lands at (56, 56).
                UISprite box = new UISprite(paper, "UI/Calendar", "date", new Point((i % 7) * 28, 24 + ((i / 7) * 32))) { Selectable = true };
                // Down and Up on a day box step through the event list instead of moving between
                // rows.
                box.BlockScrolling(Directions.Down, NextEvent, true);
                box.BlockScrolling(Directions.Up, PreviousEvent, true);

                // Left and Right wrap across the two rows: box 0 goes to 13, 6 to 7, 7 to 6 and 13
                // to 0.
                switch(i)
                {
                    case 0:
                        box.BlockScrolling(Directions.Left, () =>
                        {
                            Root.SelectElement(dateBoxes[13]);
                        }, true);
                        break;
                    case 6:
                        box.BlockScrolling(Directions.Right, () =>
                        {
                            Root.SelectElement(dateBoxes[7]);
                        }, true);
                        break;
                    case 7:
                        box.BlockScrolling(Directions.Left, () =>
                        {
                            Root.SelectElement(dateBoxes[6]);
                        }, true);
                        break;
                    case 13:
                        box.BlockScrolling(Directions.Right, () =>
                        {
                            Root.SelectElement(dateBoxes[0]);
                        }, true);
                        break;

                }

                // This empty child must stay children[0]; SelectSeason and SetBoxStar hang the
                // star markers on it.
                new UIEmpty(box).Align(Aligns.TopLeft);
                new UILabel(box, StringCache.Get(i + 1), new Point(0, 2), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, Int32.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.Name, false, null, true).Align(Aligns.MiddleCenter);
                UIFeature_Pressable pressable = box.AddFeature(new UIFeature_Pressable(box, UIManagerBase.Actions.Action, null, UIFeature_Pressable.MouseClicks.Left), true) as UIFeature_Pressable;
                // A fresh local per loop pass, so each closure keeps its own day number rather
                // than the final value of i.
                int date = i + 1;
                pressable.Clicked += () =>
                {
                    selectedDate = date;
                    SelectDate();
                };
                // With a gamepad or keyboard, moving focus onto a box is enough to pick its day;
                // with the mouse only a click does.
                box.Selected += () =>
                {
                    if (!Manager.UsingMouse)
                    {
                        selectedDate = date;
                        SelectDate();
                    }
                };
                this.dateBoxes[i] = box;
            }

            // Draws the stars for the season tab that is open at start.
            this.SelectSeason();

            // Clears the player's d-pad highlight when the calendar closes.
            OnClose += () =>
            {
                GameStatePlayGame.player.HighlightForDpad = HighlightingDpad.None;
            };
        }

        /// <summary>
        /// Shows the current game day by setting selectedDate, switching to its season tab, and
        /// rebuilding the entry list.
        /// </summary>
        public void SetToday()
        {
            this.selectedDate = GameStatePlayGame.CURRENT_DAY;
            // CURRENT_SEASON is one-based, so season 1 selects keys[0].
            this.sideTabs.SelectPanelOrTab(keys[GameStatePlayGame.CURRENT_SEASON-1], false, false, TabbedPanels.RunActions.OnUpdate);
            this.SelectDate();
        }

        void PreviousEvent()
        {
            ScrollEvents(false);
        }

        void NextEvent()
        {
            ScrollEvents(true);
        }

        /// <summary>
        /// True steps to the next entry, false to the previous; both wrap at the ends of the list.
        /// </summary>
        void ScrollEvents(bool direction)
        {
            bool found = false;
            for (int i = 0; i < calendarEntries.Count; i++)
            {
                // An entry without a parent is detached, so the shown part of the list ends here.
                if (calendarEntries[i].Parent == null)
                    break;
                
                // Here i is the index just after currentEntry: forward selects it, backward
                // selects i - 2; from index 0 (i = 1) backward wraps to the last entry.
                if(found)
                {
                    if (direction) Select(calendarEntries[i]);
                    else
                    {
                        if (i - 2 >= 0) Select(calendarEntries[i-2]);
                        else Select(calendarEntries[calendarEntries.Count-1]);
                    }
                    return;
                }

                if (calendarEntries[i] == this.currentEntry)
                    found = true;
            }
            // Reached when currentEntry is last or not found; with three entries and the third
            // selected, forward wraps to index 0 and backward picks index 1 (Count - 2).
            if (this.countEntries > 1)
            {
                if (!direction && found)
                    Select(calendarEntries[Math.Max(0, calendarEntries.Count - 2)]);
                else Select(calendarEntries[direction ? 0 : calendarEntries.Count -1]);
            }
        }

        /// <summary>
        /// Resets every shared entry when the calendar is destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            foreach (var entry in calendarEntries)
            {
                entry.Reset();
            }
        }

        /// <summary>
        /// Re-applies entry and day-box highlighting on every frame.
        /// </summary>
        protected override void Update()
        {
            HighlightSelectedEntry();
        }

        /// <summary>
        /// Makes entry the current one and fills the right page from it; null hides both panels and
        /// leaves the page empty.
        /// </summary>
        void Select(UICalendarEntry entry)
        {
            this.currentEntry = entry;
            // Both panels are hidden first so at most one is visible after the switch below.
            this.panelBirthday.Visible = false;
            this.panelEvent.Visible = false;
            if (currentEntry != null)
            {
                this.eventList.Content.ScrollToChildElement(entry, false);
                this.nineSlicePaper.AnimateIn(AnimationTypes.Scale2D, 2f, 1f, 0, false, null, null);

                switch (currentEntry.Type)
                {
                    case UICalendarEntry.Types.Birthday:
                        this.panelBirthday.Visible = true;
                        // With no sim, only the name line is set; the age, location and likes keep
                        // what they showed before.
                        if (entry.BirthdaySim == null)
                            this.birthday_name.SetText(TextManager.Get("UI_Calendar_UnknownBirthday", null), false);
                        else
                        {
                            this.birthday_name.SetText(entry.BirthdaySim.DisplayName + "'s", false);
                            this.birthday_age.SetText(TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_Calendar_Birthday", StringCache.GetOrdinal(entry.BirthdaySim.GetAgeWillTurnThisYear()), null), false);
                            // The location text comes from the map entry of the sim's associated
                            // level.
                            this.birthday_location.SetText(GameStatePlayGame.Overview.MapLookup[currentEntry.BirthdaySim.AssociatedLevel].LevelName, false);
                            this.birthday_likes.SetSim(entry.BirthdaySim);
                            this.birthday_dislikes.SetSim(entry.BirthdaySim);
                        }
                        break;
                    case UICalendarEntry.Types.Event:
                        this.panelEvent.Visible = true;
                        if(currentEntry.CalendarEvent == null)
                        {
                            this.event_text.SetText("", false);
                            this.event_location.SetText("", false);
                        }
                        else
                        {
                            this.event_text.SetText(currentEntry.CalendarEvent.Description, false);
                            this.event_location.SetText(currentEntry.CalendarEvent.GetLocationInfo(), false);
                        }
                        break;
                }
            }

            // The paper sound plays only after the first frame has run, so a selection made before
            // then is silent.
            if (Root.Frames > 0)
                SoundManager.PlaySound("UI_Paper_Open", 1f, 0f, false, 0);
        }

        /// <summary>
        /// Marks the current entry in the list and gives the selected day box its highlighted
        /// sprite; instant is passed to the entry's highlight call.
        /// </summary>
        void HighlightSelectedEntry(bool instant = false)
        {
            if (currentEntry != null)
                this.currentEntry.SelectableListItem.SetIsSelectedOne(true, instant);

            for (int i = 0; i < dateBoxes.Length; i++)
            {
                // The highlighted day sprite is shown only in mouse mode; otherwise every box uses
                // the plain sprite.
                this.dateBoxes[i].SetSprite("UI/Calendar", Manager.UsingMouse && this.selectedDate == i +1 ? "date_selected" : "date");
            }
        }

        /// <summary>
        /// Reads the open tab, frees every star, then gives each day one red star per known
        /// birthday and one yellow star per event.
        /// </summary>
        void SelectSeason()
        {
            int i;
            int selectedSeason;

            // Tab ids start at 0, seasons at 1.
            selectedSeason = sideTabs.CurrentPanelId + 1;
            
            // Created on first use, then reused across season changes.
            if (stars == null) stars = new List<UISprite>(32);
            foreach (UISprite star in stars)
                star.SetParent(null, false);

            for (i = 0; i < dateBoxes.Length; i++)
            {
                int countStars = 0;

                // The birthday and event lookups both take the one-based day and season and fill
                // the static scratch lists.
                GameStatePlayGame.player.GetKnownBirthdatesForDate(i + 1, selectedSeason, temp_birthdays, true);
                UI_Calendar.GetEventsOnDate(i + 1, selectedSeason, temp_events);

                foreach (ScriptSimBase birthday in temp_birthdays)
                {
                    SetBoxStar(dateBoxes[i].children[0], "star_red", ref countStars);
                }
                foreach (CalendarEvent calendarEvent in temp_events)
                {
                    SetBoxStar(dateBoxes[i].children[0], "star_yellow", ref countStars);
                }

                temp_events.Clear();
                temp_birthdays.Clear();

                // Centers the stars: they sit 6 px apart, so shifting the holder by 3 - 3n centers
                // n stars; with two stars at 0 and 6 the holder moves to -3, placing them at -3
                // and 3.
                dateBoxes[i].children[0].Offset.X = 3 + (countStars * -3);
            }
        }

        /// <summary>
        /// Takes the first free star from the pool or creates one, attaches it to box, and places
        /// it at countStars * 6 before incrementing the count.
        /// </summary>
        UISprite SetBoxStar(UIElementBase box, string sprite, ref int countStars)
        {
            UISprite star = null;

            foreach (UISprite child in stars)
            {
                if (child.Parent == null)
                {
                    star = child;
                    break;
                }
            }

            // A new star is created without a parent and stored in the pool before being attached
            // below.
            if (star == null)
            {
                star = new UISprite(null, "UI/Calendar", sprite, Point.Zero).Align(Aligns.MiddleCenter) as UISprite;
                stars.Add(star);
            }

            star.SetParent(box, false);
            star.SetSprite("UI/Calendar", sprite);
            star.Offset.X = countStars * 6;

            countStars++;

            return star;
        }

        /// <summary>
        /// Rebuilds the event list for selectedDate in the open season, then selects and animates
        /// the first entry.
        /// </summary>
        void SelectDate()
        {
            int selectedSeason;

            selectedSeason = sideTabs.CurrentPanelId + 1;

            // Every shown entry is reset and returned to the pool before the list is built again.
            foreach (var entry in calendarEntries)
            {
                entry.Reset();
                calendarEntriesPool.Add(entry);
            }

            calendarEntries.Clear();
            int y = 0;
            countEntries = 0;

            GameStatePlayGame.player.GetKnownBirthdatesForDate(this.selectedDate, selectedSeason, temp_birthdays, true);
            for (int i = 0; i < temp_birthdays.Count; i++)
            {
                // Each entry is placed 23 px below the previous one; the closure captures this
                // pass's entry so selecting it in the list opens it.
                UICalendarEntry entry = GetCalendarEntry(eventList, y);
                entry.SelectableListItem.Selected += () =>
                {
                    Select(entry);
                };
                entry.Set(temp_birthdays[i]);
                y += 23;
                countEntries++;
            }

            UI_Calendar.GetEventsOnDate(selectedDate, selectedSeason, temp_events);
            for (int i = 0; i < temp_events.Count; i++)
            {
                UICalendarEntry entry = GetCalendarEntry(eventList, y);
                
                entry.SelectableListItem.Selected += () =>
                {
                    Select(entry);
                };
                entry.Set(temp_events[i]);
                y += 23;
                countEntries++;
            }

            // Selects the first birthday if there is one, otherwise the first event; an empty day
            // passes null and clears the right page.
            Select(countEntries > 0 ? calendarEntries[0] : null);

            // Entries get staggered values dropping by 1.5 / n per row: with three entries they
            // are 2.0, 1.5 and 1.0. With zero entries the division gives infinity, but the loop
            // does not run.
            float delayAdd = 1.5f / countEntries;
            for (int i = 0; i < countEntries; i++)
                calendarEntries[i].AnimateIn(AnimationTypes.MoveX, 2f - (i * delayAdd), -0.5f, 0, false, null, null);

            HighlightSelectedEntry(true);

            // Empties the birthday scratch list so the next lookup starts from nothing.
            temp_birthdays.Clear();

            // Gives UI focus to the box for the shown day; no box has focus while no day is
            // chosen.
            if (selectedDate > 0)
                Root.Select(dateBoxes[selectedDate - 1]);
        }

        /// <summary>
        /// Returns an entry placed at y in parent and appended to calendarEntries, reusing the last
        /// pooled entry when there is one.
        /// </summary>
        UICalendarEntry GetCalendarEntry(UIElementBase parent, int y)
        {
            UICalendarEntry entry = null;
            if (calendarEntriesPool.Count > 0)
            {
                entry = calendarEntriesPool[calendarEntriesPool.Count - 1];
                calendarEntries.Add(entry);
                calendarEntriesPool.Remove(entry);
            }
            else
            {
                // New entries cannot take focus themselves or be picked manually; the list is
                // navigated through the day boxes' Up and Down handlers.
                entry = new UICalendarEntry(eventList, y, true);
                entry.Selectable = false;
                entry.SelectableListItem.IsManuallySelectable = false;
                calendarEntries.Add(entry);
            }
            entry.Offset.Y = y;
            entry.SetParent(parent, false);

            return entry;
        }
    }
}
