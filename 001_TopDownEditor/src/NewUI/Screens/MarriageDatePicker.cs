/*
 * Shows a modal diary where the player picks a wedding day in the current or the next season. Open
 * adds a new root that closes on an outside click, then builds and centres the picker. The left
 * page holds two season blocks of 14 day boxes, and the right page holds eight reusable entry
 * rows. Hovering a selectable day fills those rows with known birthdays and then events for that
 * day. Clicking a day writes it into the given IngameTime and asks for confirmation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using static MonoProtoFramework.NewUI.UIElementBase;
using static MonoProtoFramework.NewUI.UIFeature_Pressable;
using static MonoProtoFramework.NewUI.UIManagerBase;
using static MonoProtoFramework.NewUI.UIRoot;

namespace TopDownEditor.NewUI.Screens
{
    internal class MarriageDatePicker : UIElementBase
    {
        private const string GROUP = "UI/MarriageDate";

        /// <summary>
        /// Fixed pool of eight rows built once; each new hover hides them all and refills from the
        /// top, so at most eight items show.
        /// </summary>
        private List<UICalendarEntry> events;
        
        /// <summary>
        /// Last hovered day (1-based) and season, kept so re-hovering the same box skips the
        /// rebuild; the initial 0 never matches a real day.
        /// </summary>
        private int selectedDate;
        private int selectedSeason;

        private IngameTime marriageDate;

        /// <summary>
        /// Static scratch buffers shared by every picker instance; filled during a hover and
        /// cleared at its end.
        /// </summary>
        private static List<ScriptSimBase> temp_birthdays = new List<ScriptSimBase>();
        private static List<CalendarEvent> temp_events = new List<CalendarEvent>();

        /// <summary>
        /// The caller keeps the passed IngameTime, which a click on a day changes in place.
        /// </summary>
        public static void Open(IngameTime marriageDate)
        {
            var root = Instance.AddNewRoot(false, true, true, SoundSets.Select, null);
            root.ClickOutsideAction = ClickOutsideActions.Close;

            var diary = new MarriageDatePicker(root, marriageDate);
            diary.Align(Aligns.Center);
        }

        private MarriageDatePicker(UIElementBase parent, IngameTime marriageDate) : base(parent, new Rectangle(0, 0, 482, 245), false) 
        {
            this.marriageDate = marriageDate;

            var slice_left = new UINineSlice(this, UINineSlice.Types.DiaryLeft, new Rectangle(0,0, 241,245));
            var slice_right = new UINineSlice(this, UINineSlice.Types.DiaryRight, new Rectangle(0, 0, 241, 245));
            slice_right.Align(Aligns.TopRight);

            var left_paper = new UISprite(this, GROUP, "PaperLeft", new Point(8));
            var label_title = new UILabel(left_paper, "Wedding date", new Point(0, 12), UILabel.TextHAlignments.Start, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.BigTitle);
            label_title.Align(Aligns.TopCenter);

            int lineDist = 88;
            var calendarDates = new UIEmpty(left_paper, new Rectangle(20, 40, 210, 2 * lineDist));
            // The first block is the current season, and the second is the next one, wrapping from
            // 4 back to 1.
            int dateSeason = GameStatePlayGame.CURRENT_SEASON;
            for (int lines = 0; lines < 2; lines++)
            {
                var label_season = new UILabel(calendarDates, TextManager.GetSeason(dateSeason), new Point(0, 2 + lines * lineDist), UILabel.TextHAlignments.Start, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.BigTitle, false);
                label_season.Align(Aligns.TopCenter);

                for (int lines2 = 0; lines2 < 2; lines2++)
                {
                    for (int col = 0; col < 7; col++)
                    {
                        // Zero-based index 0–13; the label and callbacks use date + 1, so lines2 =
                        // 1 and col = 3 give index 10 and day 11.
                        int date = lines2 * 7 + col;
                        // Every day in the second block is selectable, but in the first block only
                        // days with CURRENT_DAY < index are; with CURRENT_DAY 5, indices 6–13
                        // (days 7–14) are selectable.
                        bool isFuture = lines > 0 || GameStatePlayGame.CURRENT_DAY < date;

                        // Boxes are 24 px on a 28 px grid, and the second season block starts 88
                        // px lower.
                        var calendarDate = new UIEmpty(calendarDates, new Rectangle(new Point(col * 28, 20 + lines * lineDist + (lines2) * 28), new Point(24)));
                        calendarDate.Selectable = true;

                        var boxSprite = new UISprite(calendarDate, GROUP, isFuture ? "date" : "date_disabled", Point.Zero);

                        var labelWhite = new UILabel(boxSprite, StringCache.Get(date + 1), new Point(0, 2), UILabel.TextHAlignments.Start, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, isFuture ? TextStyleEnum.BigTitle : TextStyleEnum.BtnDisabled, false);
                        labelWhite.Align(Aligns.Center);

                        if (isFuture)
                        {
                            var pressable = calendarDate.AddFeature(new UIFeature_Pressable(calendarDate, Actions.Select, null, MouseClicks.Left)) as UIFeature_Pressable;
                            // Copied because dateSeason changes after the inner loops and a lambda
                            // captures variables, not values; date is already declared fresh on
                            // each pass.
                            int thisSeason = dateSeason;
                            pressable.StateChanged += () => HoverDate(date + 1, thisSeason, pressable.State, boxSprite);
                            pressable.Clicked += () => SelectDate(date+1, thisSeason);
                        }
                    }
                }

                dateSeason += 1;
                if (dateSeason > 4)
                    dateSeason = 1;
            }

            var rightHandPage = new UISprite(this, GROUP, "PaperRight", new Point(-8, 8));
            rightHandPage = rightHandPage.Align(Aligns.TopRight) as UISprite;

            var title2 = new UILabel(rightHandPage, TextManager.Get("UI_MarriagePicker_EventsOnThatDay"), new Point(0, 12), UILabel.TextHAlignments.Start, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.BigTitle);
            title2.Align(Aligns.TopCenter);

            events = new List<UICalendarEntry>(8);
            for (int i = 0; i < 8; i++)
                events.Add(new UICalendarEntry(rightHandPage, 48 + i * 22));

            new UI_ControlHint(Root, Corners.TopRight, "UI_MarriagePicker_AcceptDate", Actions.Select);
        }

        private void HoverDate(int date, int season, States state, UISprite sprite)
        {
            // Undoes the 1 px press nudge on every state change.
            sprite.Offset.Y = 0;
            switch (state)
            {
                case States.Hover:
                    if (date == selectedDate && season == selectedSeason)
                        break;

                    this.selectedDate = date;
                    this.selectedSeason = season;
                    GameStatePlayGame.player.GetKnownBirthdatesForDate(date, season, temp_birthdays);
                    UI_Calendar.GetEventsOnDate(date, season, temp_events);
                    foreach (var ev in events)
                        ev.Visible = false;

                    int done = 0;
                    // Staggers the rows: the first gets 2 and each later row gets time less, so
                    // three items give 2, 1.5, 1. With no items this is infinity, but neither loop
                    // then runs.
                    float time = 1.5f / (temp_birthdays.Count + temp_events.Count);
                    for (int i = 0; i < temp_birthdays.Count; i++)
                    {
                        // Birthdays take rows first; events fill only what is left of the eight.
                        if (done == events.Count)
                            break;
                        events[done].Set(temp_birthdays[i]);
                        events[done].AnimateIn(AnimationTypes.SlideFromRight, 2f - (done) * time, -0.5f);
                        done++;
                    }
                    for (int i = 0; i < temp_events.Count; i++)
                    {
                        if (done == events.Count)
                            break;
                        events[done].Set(temp_events[i]);
                        events[done].AnimateIn(AnimationTypes.SlideFromRight, 2f - (done) * time, -0.5f);
                        done++;
                    }

                    temp_birthdays.Clear();
                    temp_events.Clear();

                    break;

                case States.Pressed:
                    // A pressed box sinks by one pixel.
                    sprite.Offset.Y = 1;
                    break;
            }
        }

        private void SelectDate(int date, int season)
        {
            // The day is stored as soon as it is clicked, before the player answers; Yes then
            // closes all roots.
            marriageDate.Day = date;
            marriageDate.Season = season;

            // The confirmation text receives the formatted date, and a click outside closes the
            // box.
            var box = PopUpBoxPrefab.PopUpSimpleText("UI_MarriagePicker_Confirm", "UI_Yes", Manager.RequestCloseAllRoots, 0, ClickOutsideActions.Close, 180, StringCache.GetDate(date, season));
            box.AddCancelButton("UI_No", null);
        }
    }
}
