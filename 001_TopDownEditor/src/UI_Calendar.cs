/*
 * Runs the calendar overlay screen, which shows one of three views chosen by Mode: the player's
 * tasks, which can be pinned; a grid of the season's days with known-event counts and an hour
 * column; or a list of reminders with their details. Update reads bumpers or Tab to cycle views,
 * Enter or A to pin tasks, and the stick or keys to move the selection. While a direction is held,
 * moves repeat every HELD_TIME_TILL_MOVE seconds. Draw then renders the active view from the same
 * selection fields. OnEnteredCalendar puts the date cursor on today, and ResolutionChange rescales
 * the day grid.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class UI_Calendar : UI_ScreenBase
    {
        /// <summary>
        /// 1-based day of the season under the cursor in the DATE view. The Move methods keep it
        /// between 1 and GameStatePlayGame.DAYS_IN_SEASON.
        /// </summary>
        int selectedDate = 1;

        Color TextColor = Color.Black;
        Color Background = Color.SaddleBrown;
        Color SelectedBackground = Color.Gold;
        Color UnselectedBackground = Color.SandyBrown;

        Color TaskRectColor = Color.DarkRed;

        /// <summary>
        /// Index into the player's task list. It can be -1 after MoveUp on an empty list, so each
        /// use either range-checks it or only compares it for equality.
        /// </summary>
        private int selectedTask = 0;
        private int selectedReminder = 0;

        private CalendarMode Mode = CalendarMode.TASK;
        /// <summary>
        /// Game time in seconds before which held directional input is ignored. A value of -1 means
        /// nothing is held, so the next press moves at once.
        /// </summary>
        private double heldDelay = -1;

        /// <summary>
        /// Seconds between repeated moves while a direction stays held.
        /// </summary>
        private double HELD_TIME_TILL_MOVE = 0.2;

        /// <summary>
        /// Grid sizes in pixels. Each size-with-margin minus the box size gives the gap between
        /// neighbouring boxes: 150 - 146 = 4 horizontally and 80 - 70 = 10 vertically.
        /// ResolutionChange overwrites the first four of these.
        /// </summary>
        int DAY_BOX_WIDTH = 146;
        int DAY_BOX_WITH_MARGIN = 150;
        int BOX_HEIGHT = 70;
        int BOX_HEIGHT_WITH_MARGIN = 80;
        int START_Y_MARGIN = 120;
        int START_X_MARGIN = 100;
        int DAYS_PER_WEEK = 7;

        /// <summary>
        /// Left edge of the 24-slot hour column drawn beside the DATE grid. ResolutionChange leaves
        /// it unchanged.
        /// </summary>
        int DAY_X_MARGIN = 1200;

        public UI_Calendar(PlayerEntity parent) : base(parent)
        {
        }

        public void OnEnteredCalendar()
        {
            
            // Each time the calendar is entered, the date cursor resets to the current day.
            selectedDate = GameStatePlayGame.CURRENT_DAY;

        }

        internal override void Update()
        {
            BaseGame.EnableBlur = true;

            // Right bumper or Tab steps to the next view and wraps at MAX back to TASK. Left
            // bumper steps back and wraps from TASK to REMINDERS.
            if (BaseGame.WasButtonPressed(Buttons.RightShoulder) || BaseGame.WasButtonPressed(Buttons.LeftShoulder) || BaseGame.WasKeyPressed(Keys.Tab, false))
            {
                if (BaseGame.WasButtonPressed(Buttons.LeftShoulder))
                {
                    if (Mode == CalendarMode.TASK)
                        Mode = CalendarMode.REMINDERS;
                    else
                        Mode--;
                }
                else
                {
                    Mode++;
                    if (Mode == CalendarMode.MAX)
                    {
                        Mode = CalendarMode.TASK;
                    }
                }

                SoundManager.PlaySound("UITick");
            }

            if (Mode == CalendarMode.TASK)
            {
                // The bounds check covers an empty task list and an index left out of range after
                // the list shrank.
                if ((BaseGame.WasKeyPressed(Keys.Enter, false) || BaseGame.WasButtonPressed(Buttons.A))
                    && selectedTask >= 0 && selectedTask < GameStatePlayGame.player.ptm.GameTasks.Count)
                {
                    // Only reached when selectedTask is valid for the current list.
                    GameStatePlayGame.player.ptm.GameTasks[selectedTask].TogglePinned();
                    SoundManager.PlaySound("UITick");

                    // Only pinning, not unpinning, spawns the particle burst and steps the cursor
                    // to the next task. The emitter sits on the row drawn in Draw, where row i is
                    // at START_Y_MARGIN + i * 30. For example, task 2 gives (100 + 38, 120 + 60 +
                    // 5) = (138, 185).
                    if (GameStatePlayGame.player.ptm.GameTasks[selectedTask].Pinned)
                    {
                        GameStatePlayGame.pengine.AddOverlayEmitter(new ParticleEmitter(new Vector2(START_X_MARGIN + 38, START_Y_MARGIN + selectedTask * 30 + 5), new Vector2(0, -1), .5f, 20, 90, 90, 10, Color.White,
                            200, true, false));
                        MoveDown();
                    }
                }
            }

            // Directional moves only run once heldDelay has passed. This gives one move per press,
            // then a repeat every HELD_TIME_TILL_MOVE seconds while the direction stays held. Left
            // and right only act in the DATE view; up and down act in every view.
            if (BaseGame.gametime.TotalGameTime.TotalSeconds > heldDelay)
            {
                StickDirection dir = BaseGame.GetLeftStickAsDirection();
                switch (dir)
                {
                    case StickDirection.LEFT:
                        if (Mode == CalendarMode.DATE)
                            MoveLeft();
                        break;
                    case StickDirection.RIGHT:
                        if (Mode == CalendarMode.DATE)
                            MoveRight();
                        break;
                    case StickDirection.UP:
                        MoveUp();
                        break;
                    case StickDirection.DOWN:
                        MoveDown();
                        break;
                    case StickDirection.NONE:
                        break;
                }

                if (BaseGame.IsKeyDown(Keys.Down) || BaseGame.IsKeyDown(Keys.S))
                    MoveDown();

                if (BaseGame.IsKeyDown(Keys.Up) || BaseGame.IsKeyDown(Keys.W))
                    MoveUp();

                if (BaseGame.IsKeyDown(Keys.Left) || BaseGame.IsKeyDown(Keys.A))
                {
                    if (Mode == CalendarMode.DATE)
                        MoveLeft();
                }

                if (BaseGame.IsKeyDown(Keys.Right) || BaseGame.IsKeyDown(Keys.D))
                {
                    if (Mode == CalendarMode.DATE)
                        MoveRight();
                }


                // Any active stick direction or counted key rearms the delay, even a direction the
                // view ignores, such as stick left in the TASK view. Releasing everything resets
                // the delay to -1. The tick sounds for any stick direction in the DATE view, for
                // vertical stick in the TASK view, or for a key that MovementKeyDown counts.
                if (dir != StickDirection.NONE || MovementKeyDown())
                {
                    if (dir != StickDirection.NONE && Mode == CalendarMode.DATE || ((dir == StickDirection.UP || dir == StickDirection.DOWN) && Mode == CalendarMode.TASK) || MovementKeyDown())
                        SoundManager.PlaySound("UITick");
                    heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + HELD_TIME_TILL_MOVE;
                }
                else
                    heldDelay = -1;
            }

            
        }

        /// <summary>
        /// In the DATE view the cursor moves a week later only if that day exists. With a 28-day
        /// season, day 21 goes to 28 but day 22 stays. The task and reminder lists wrap from their
        /// last entry to 0, and an empty list also yields 0.
        /// </summary>
        private void MoveDown()
        {
            if (Mode == CalendarMode.DATE)
            {
                if (selectedDate <= GameStatePlayGame.DAYS_IN_SEASON - DAYS_PER_WEEK)
                    selectedDate += DAYS_PER_WEEK;
                
            }
            else if (Mode == CalendarMode.TASK)
            {
                if (selectedTask >= _parent.ptm.GameTasks.Count - 1)
                    selectedTask = 0;
                else
                    selectedTask++;
            }
            else if (Mode == CalendarMode.REMINDERS)
            {
                if (selectedReminder >= _parent.Reminders.Count - 1)
                    selectedReminder = 0;
                else
                    selectedReminder++;
            }
        }

        /// <summary>
        /// In the DATE view the cursor moves a week earlier only from day 8 on, so day 8 goes to 1
        /// and day 7 stays. The lists wrap from 0 to the last index, which is -1 for an empty list.
        /// </summary>
        private void MoveUp()
        {
            if (Mode == CalendarMode.DATE)
            {
                if (selectedDate > DAYS_PER_WEEK)
                    selectedDate -= DAYS_PER_WEEK;
            }
            else if (Mode == CalendarMode.TASK)
            {
                if (selectedTask == 0)
                    selectedTask = _parent.ptm.GameTasks.Count - 1;
                else
                    selectedTask--;
            }
            else if (Mode == CalendarMode.REMINDERS)
            {
                if (selectedReminder == 0)
                    selectedReminder = _parent.Reminders.Count - 1;
                else
                    selectedReminder--;
            }

        }

        /// <summary>
        /// Steps one day forward and wraps from the season's last day to 1. The other views ignore
        /// it.
        /// </summary>
        private void MoveRight()
        {
            if (Mode == CalendarMode.DATE)
            {
                if (selectedDate < GameStatePlayGame.DAYS_IN_SEASON)
                    selectedDate++;
                else
                    selectedDate = 1;
            }
        }

        /// <summary>
        /// Steps one day back and wraps from 1 to the season's last day.
        /// </summary>
        private void MoveLeft()
        {
            if (Mode == CalendarMode.DATE)
            {
                if (selectedDate > 1)
                    selectedDate--;
                else
                    selectedDate = GameStatePlayGame.DAYS_IN_SEASON;
            }
        }

        /// <summary>
        /// Vertical keys count in every view and horizontal keys only in the DATE view, matching
        /// which keys can move the cursor. Update uses the result for the tick sound and the repeat
        /// delay.
        /// </summary>
        bool MovementKeyDown()
        {
            return BaseGame.IsKeyDown(Keys.Up) || BaseGame.IsKeyDown(Keys.Down) || BaseGame.IsKeyDown(Keys.W) || BaseGame.IsKeyDown(Keys.S)
                || ((BaseGame.IsKeyDown(Keys.Left) || BaseGame.IsKeyDown(Keys.Right) || BaseGame.IsKeyDown(Keys.A) || BaseGame.IsKeyDown(Keys.D)) && Mode == CalendarMode.DATE);
        }

        internal override void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight), Background);
            
            // The tabs sit around the window's horizontal centre: Task starts 55 pixels left of
            // it, Date starts at it, and Reminders starts 55 pixels right of it. Only the active
            // view's tab is highlighted.
            DrawHeading(game, "Task", new Rectangle(BaseGame.GameWindowWidth / 2 - 55, 45, 50, 30), Mode == CalendarMode.TASK);
            DrawHeading(game, "Date", new Rectangle(BaseGame.GameWindowWidth / 2, 45, 50, 30), Mode == CalendarMode.DATE);
            DrawHeading(game, "Reminders", new Rectangle(BaseGame.GameWindowWidth / 2 +55, 45, 90, 30), Mode == CalendarMode.REMINDERS);

            game.DrawString(_parent.Name + ": " + _parent.Age + " years old", new Vector2(10, 30), TextColor, GlobalFonts.HeadingsFont, false);
            string date = _parent.parent.GetDateString();
            game.DrawOutlinedString(date, new Vector2(BaseGame.GameWindowWidth / 2, 30), TextColor, Color.White, GlobalFonts.HeadingsFont, true);

            if (Mode == CalendarMode.DATE)
            {
                for (int i = 0; i < GameStatePlayGame.DAYS_IN_SEASON; i++)
                {
                    // Days fill rows of seven. Day 10 (i = 9) is week 1, column 2, so with the
                    // default sizes its box is at x = 2 * 150 + 100 = 400 and y = 120 + 1 * 80 =
                    // 200.
                    int week = i / DAYS_PER_WEEK;
                    int day = i % DAYS_PER_WEEK;

                    int x = day * DAY_BOX_WITH_MARGIN + START_X_MARGIN;
                    int y = START_Y_MARGIN + week * BOX_HEIGHT_WITH_MARGIN;

                    Color bgcolor = Color.Gray;
                    // Days before today are grey; today and later days use the season's colour.
                    if (GameStatePlayGame.CURRENT_DAY <= i + 1)
                        bgcolor = GetColorForSeason();

                    game.DrawColoredRectangle(new Rectangle(x, y, DAY_BOX_WIDTH, BOX_HEIGHT), bgcolor);

                    if (i + 1 == selectedDate)
                    {
                        game.DrawRectOutline(Color.White, new Rectangle(x, y, DAY_BOX_WIDTH, BOX_HEIGHT), 1);
                    }

                    game.DrawString((i + 1).ToString(), new Vector2(x + DAY_BOX_WIDTH - 25, y + 5), TextColor);
                    game.DrawString("Afternoon", new Vector2(x + 5, y + BOX_HEIGHT - 45), TextColor);
                    game.DrawString("Trader", new Vector2(x + 5, y + BOX_HEIGHT - 25), TextColor);

                    // Labels the seventh box (day 7), drawn 25 pixels above it.
                    if (i == 6)
                    {
                        game.DrawString("LAST DEMO DAY", new Vector2(x + 5, y - 25), TextColor);
                    }

                    // Counts only events the player already knows of, for this day in the current
                    // season.
                    int eventcount = GetEventsOnDate(i + 1, GameStatePlayGame.CURRENT_SEASON);

                    if (eventcount > 0)
                        game.DrawString(eventcount + " events found", new Vector2(x + 5, y + 5), TextColor);

                }

                // One slot per hour, with slot tops 25 pixels apart. The slot whose index equals
                // TimeOfDay gets a gold outline.
                for (int i = 0; i < 24; i++)
                {
                    game.DrawColoredRectangle(new Rectangle(DAY_X_MARGIN, 50 + (i * 25), 120, 22), Color.PaleGoldenrod);

                    if (i == GameStatePlayGame.TimeOfDay)
                    {
                        game.DrawRectOutline(Color.Gold, new Rectangle(DAY_X_MARGIN, 50 + (i * 25), 120, 22), 3);
                    }
                }


            }
            else if (Mode == CalendarMode.TASK)
            {
                // Rows are 30 pixels apart, matching the pin emitter position computed in Update.
                int y = START_Y_MARGIN;
                for (int i = 0; i < _parent.ptm.GameTasks.Count; i++)
                {
                    game.DrawColoredRectangle(new Rectangle(START_X_MARGIN, y, BaseGame.GameWindowWidth - START_X_MARGIN * 2, 24), i == selectedTask ? SelectedBackground : TaskRectColor);
                    _parent.ptm.GameTasks[i].Draw(game, START_X_MARGIN, y, false);
                    y += 30;
                }
            }
            else if (Mode == CalendarMode.REMINDERS)
            {
                int y = START_Y_MARGIN;
                for (int i = 0; i < _parent.Reminders.Count; i++)
                {
                    new UI_Border(new Rectangle(START_X_MARGIN - 20, y - 15, 160, 48), i == selectedReminder ? SelectedBackground : TaskRectColor).Draw(game);
                    game.DrawString(_parent.Reminders[i].Name, new Vector2(START_X_MARGIN, y), TextColor);

                    // Only the selected reminder draws the large details panel to the right. Its
                    // text is the gamepad or keyboard version, chosen by the last used input
                    // unless MouseOverride is set.
                    if (selectedReminder == i)
                    {
                        new UI_Border(new Rectangle(START_X_MARGIN + 135, START_Y_MARGIN - 20, BaseGame.GameWindowWidth - START_X_MARGIN - 170, BaseGame.GameWindowHeight - START_Y_MARGIN * 2), Color.SaddleBrown).Draw(game);
                        if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
                            game.DrawWrappedString(_parent.Reminders[i].GamepadDetails, new Vector2(START_X_MARGIN + 150, START_Y_MARGIN), TextColor, BaseGame.GameWindowWidth - START_X_MARGIN - 190);
                        else
                            game.DrawWrappedString(_parent.Reminders[i].PCDetails, new Vector2(START_X_MARGIN + 150, START_Y_MARGIN), TextColor, BaseGame.GameWindowWidth - START_X_MARGIN - 190);
                    }

                    y += 30;
                }
            }

            // The footer hint follows the same input choice as the reminder details.
            if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
                game.DrawOutlinedString("Bumpers to change view, Thumbstick - change selection, A to pin tasks, B to exit menu", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 30), Color.White, Color.Black, true);
            else
                game.DrawOutlinedString("Tab to change view, WASD or Cursor Keys to change selection, B to exit menu", new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 30), Color.White, Color.Black, true);
        }

        /// <summary>
        /// Fills the tab and writes its label. When selected, it adds a 3-pixel outline in the
        /// unselected colour.
        /// </summary>
        private void DrawHeading(BaseGame game, string text, Rectangle box, bool selected)
        {
            game.DrawColoredRectangle(box, selected ? SelectedBackground : UnselectedBackground);
            game.DrawString(text, new Vector2(box.X + 5, box.Y + 5), TextColor);
            if (selected)
                game.DrawRectOutline(UnselectedBackground, box, 3);
        }

        /// <summary>
        /// Counts entries in the player's KnownEvents whose day and season both match. The DATE
        /// grid calls it once per day box every frame.
        /// </summary>
        internal static int GetEventsOnDate(int day, int season)
        {
            int count = 0;
            foreach (CalendarEvent ce in GameStatePlayGame.player.KnownEvents)
            {
                if (ce.Day == day && ce.Season == season)
                    count++;
            }

            return count;
        }

        /// <summary>Fills events (cleared first) with the player's known events on that date.</summary>
        internal static void GetEventsOnDate(int day, int season, List<CalendarEvent> events)
        {
            events.Clear();
            foreach (CalendarEvent ce in GameStatePlayGame.player.KnownEvents)
            {
                if (ce.Day == day && ce.Season == season)
                    events.Add(ce);
            }
        }

        /// <summary>Whether the player knows of an event on today's date.</summary>
        internal static bool HasCalendarEventToday()
        {
            return GetEventsOnDate(GameStatePlayGame.CURRENT_DAY, GameStatePlayGame.CURRENT_SEASON) > 0;
        }

        /// <summary>
        /// Maps season numbers 1 to 4 to a colour; any other value gives black.
        /// </summary>
        Color GetColorForSeason()
        {
            if (GameStatePlayGame.CURRENT_SEASON == 1)
                return Color.Green;
            if (GameStatePlayGame.CURRENT_SEASON == 2)
                return Color.YellowGreen;
            if (GameStatePlayGame.CURRENT_SEASON == 3)
                return Color.Brown;
            if (GameStatePlayGame.CURRENT_SEASON == 4)
                return Color.LightBlue;
            return Color.Black;
        }

        internal override void ResolutionChange()
        {

            // The day grid's column width is a ninth of the window width, with boxes 10 pixels
            // narrower. At 1280 by 720 a column is 142 pixels with a 132-pixel box. Boxes are 120
            // pixels high, and row tops are 144 pixels apart. The start margins stay fixed.
            DAY_BOX_WITH_MARGIN = BaseGame.GameWindowWidth / 9;
            DAY_BOX_WIDTH = DAY_BOX_WITH_MARGIN - 10;
            BOX_HEIGHT = BaseGame.GameWindowHeight / 6;
            BOX_HEIGHT_WITH_MARGIN = BaseGame.GameWindowHeight / 5;

        }

    }
}
