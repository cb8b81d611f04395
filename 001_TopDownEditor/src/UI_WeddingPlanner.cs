/*
 * A two-page planner for a wedding: page 1 picks a date, page 2 shows the location choice. On page
 * 1 up and down move the day within a 14-day season, left and right move the season, and a click
 * picks a hovered future day. A side panel lists known events, birthdays and dates for the chosen
 * day. Draw sets the mouse hover state that the next Update reads. DateToSet is never created
 * here, so SetDate must run before Update or Draw. Its Day is assigned through the property, so
 * IngameTime is a reference type and the caller's object is changed in place.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class UI_WeddingPlanner : UI_ScreenBase
    {
        /// <summary>
        /// Date being edited; shared with the caller of SetDate.
        /// </summary>
        public IngameTime DateToSet { get; private set; }

        /// <summary>
        /// 1 for the date page, 2 for the location page; accept moves from 1 to 2, then finishes.
        /// </summary>
        private int PageShowing = 1;

        /// <summary>
        /// Day 1 to 14 under the mouse on the date page, or -1. Draw resets it every frame, so on
        /// page 2 it stays -1.
        /// </summary>
        private int mouseoverDate = -1;

        /// <summary>
        /// Game-time second after which a held direction may act again; -1 means the next press
        /// acts at once.
        /// </summary>
        internal double heldDelay = -1;
        private bool mouseOverAccept;

        public UI_WeddingPlanner(PlayerEntity parent) : base(parent)
        {
        }

        internal override void Update()
        {
            if (PageShowing == 1)
            {
                // Key repeat: directions are only read once the hold delay has passed.
                if (BaseGame.gametime.TotalGameTime.TotalSeconds > heldDelay)
                {
                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN))
                    {
                        PressDown();
                    }

                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP))
                    {
                        PressUp();
                    }

                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_LEFT))
                    {
                        PressLeft();
                    }

                    if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_RIGHT))
                    {
                        PressRight();
                    }

                    // Any movement key restarts the repeat delay and ticks, even when the handler
                    // made no change; releasing clears the delay.
                    if (GameStatePlayGame.keybindings.IsMovementKeyDown())
                    {
                        SoundManager.PlaySound("UITick", 1f);
                        heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + UI_ItemBox.INVENTORY_HELD_TIME_TILL_MOVE;
                    }
                    else
                    {
                        heldDelay = -1;
                    }
                }
            }

            // The accept key, the A button or a click on the accept indicator advances the page;
            // on page 2 it closes the screen.
            if(GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || BaseGame.WasButtonPressed(Buttons.A) || (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                if(PageShowing == 1)
                {
                    PageShowing = 2;
                }
                else
                {
                    Finished = true;
                }
            }

            // Draw only offers days that have not passed and are not today, so a click cannot pick
            // those.
            if(mouseoverDate != -1 && GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                DateToSet.Day = mouseoverDate;
            }
        }

        private void PressRight()
        {
            // Moving forward in seasons has no limit beyond AdjustSeason itself.
            if (PageShowing != 1) return;
            DateToSet.AdjustSeason(1);
            //Seasons can swap easily
        }

        private void PressLeft()
        {
            if (PageShowing != 1) return;
            //Cannot go to the past
            if(DateToSet.Year == GameStatePlayGame.CURRENT_YEAR || (GameStatePlayGame.CURRENT_SEASON == 4 && GameStatePlayGame.CURRENT_DAY == 14 && GameStatePlayGame.CURRENT_YEAR+1 == DateToSet.Year && DateToSet.Season == 1))
            {
                // Refuses to go back when the date is already in the earliest selectable season.
                // That is the current season, or the next one when today is day 14, the last day.
                // The winter-to-spring case handles day 14 of season 4 with the date in season 1
                // of next year. Example: season 2, day 14, date in season 3 of this year: blocked.
                if (DateToSet.Season == GameStatePlayGame.CURRENT_SEASON || (GameStatePlayGame.CURRENT_DAY == 14 && DateToSet.Season == GameStatePlayGame.CURRENT_SEASON + 1) || (GameStatePlayGame.CURRENT_SEASON == 4 && GameStatePlayGame.CURRENT_DAY == 14 && GameStatePlayGame.CURRENT_YEAR+1 == DateToSet.Year && DateToSet.Season == 1))
                {
                    return;
                }
            }
            DateToSet.AdjustSeason(-1);
            // After stepping back into the current season, the day jumps to tomorrow so a past day
            // is never selected.
            if (DateToSet.Season == GameStatePlayGame.CURRENT_SEASON && DateToSet.Year == GameStatePlayGame.CURRENT_YEAR)
            {
                DateToSet.Day = GameStatePlayGame.CURRENT_DAY + 1;
            }
        }

        private void PressUp()
        {
            if (PageShowing != 1) return;
            // Blocks going back when GetHoursLeft reports under 24, or when the previous day would
            // be today. Example: today is day 5 and the date is day 6, so day 6 stays the earliest
            // choice.
            if(DateToSet.GetHoursLeft() < 24 || (DateToSet.Day-1 == GameStatePlayGame.CURRENT_DAY && DateToSet.Season == GameStatePlayGame.CURRENT_SEASON && DateToSet.Year == GameStatePlayGame.CURRENT_YEAR))
            {
                return;
            }
            if(DateToSet.Day > 1)
            {
                DateToSet.Day--;
            }
        }

        private void PressDown()
        {
            if (PageShowing != 1) return;
            // Days run 1 to 14, so 14 is the cap.
            if (DateToSet.Day < 14)
            {
                DateToSet.Day++;
            }
        }

        internal override void Draw(BaseGame game)
        {
            UI_TileBox backingRect = new MonoProtoFramework.UI_TileBox(UIPositionManager.MarriagePlannerDateBox.OnScreenRect, GameStatePlayGame.PaperTileBoxSource);
            backingRect.Draw(game);
            // Cleared each frame so only the day hovered now is clickable in Update.
            mouseoverDate = -1;
            if (PageShowing == 1)
            {
                game.DrawStyledString("Year " + DateToSet.Year, new Vector2(150, 80), TextStyleEnum.C1, TextAlignment.MIDDLE);
                game.DrawStyledString(GameStatePlayGame.ConvertSeasonToName(DateToSet.Season), new Vector2(150, 110), TextStyleEnum.C1, TextAlignment.MIDDLE);

                int xpos = 40;
                int ypos = 150;
                // Lays out days 1 to 14 in two columns of seven, 35 px apart. Style precedence:
                // selected C5, then passed C9, then hovered C3, each overriding the last.
                for (int i = 1; i < 15; i++)
                {
                    // A temporary date per cell is used for the passed, today and hover tests.
                    IngameTime newDate = new IngameTime();
                    newDate.Day = i;
                    newDate.Season = DateToSet.Season;
                    newDate.Year = DateToSet.Year;
                    TextStyleEnum type = TextStyleEnum.C1;
                    if (newDate.Day == DateToSet.Day)
                    {
                        type = TextStyleEnum.C5;
                    }
                    if (newDate.HasDatePassed())
                    {
                        type = TextStyleEnum.C9;
                    }

                    if(new Rectangle(xpos,ypos,150,30).Intersects(BaseGame.mouseInput.MousePosition) && !newDate.HasDatePassed() && !newDate.MatchesCurrentDate())
                    {
                        mouseoverDate = i;
                        type = TextStyleEnum.C3;
                    }
                    game.DrawStyledString(newDate.MatchesCurrentDate() ? "TODAY" : "Day " + i, new Vector2(xpos, ypos), type, TextAlignment.MIDDLE);
                    // After day 7 the layout moves to the second column and back to the top row.
                    if (i == 7)
                    {
                        xpos = 260;
                        ypos = 150;
                    }
                    else
                    {
                        ypos += 35;
                    }
                }

                DrawEventsForDate(game);
            }
            else
            {
                int MAINBOX_XLOC = 50;
                game.DrawStyledString("Choose your location", new Vector2(MAINBOX_XLOC, 110), TextStyleEnum.C1, TextAlignment.MIDDLE);
                game.DrawStyledString("Frogmarsh (Unavailable)", new Vector2(MAINBOX_XLOC, 170), TextStyleEnum.C1, TextAlignment.MIDDLE);
                game.DrawStyledString("Parade of Wraiths (Unavailable)", new Vector2(MAINBOX_XLOC, 200), TextStyleEnum.C1, TextAlignment.MIDDLE);
                game.DrawStyledString("Loverwood", new Vector2(MAINBOX_XLOC, 230), TextStyleEnum.C5, TextAlignment.MIDDLE);
                game.DrawStyledString("Aurore's Tears (Unavailable)", new Vector2(MAINBOX_XLOC, 260), TextStyleEnum.C1, TextAlignment.MIDDLE);
                
                // Location page: only Loverwood is drawn highlighted, and its perks show in the
                // side box.
                UI_TileBox eventBox = new MonoProtoFramework.UI_TileBox(UIPositionManager.MarriagePlannerEventBox.OnScreenRect, GameStatePlayGame.PaperTileBoxSource);
                eventBox.Draw(game);

                MAINBOX_XLOC = eventBox.Location.X + 40;
                game.DrawStyledString("Spouse Friendship Pts +++", new Vector2(MAINBOX_XLOC, 150), TextStyleEnum.C1, TextAlignment.MIDDLE);
                game.DrawStyledString("Attendee Friendship Pts +++", new Vector2(MAINBOX_XLOC, 200), TextStyleEnum.C1, TextAlignment.MIDDLE);
                game.DrawStyledString("7 Attendees Allowed", new Vector2(MAINBOX_XLOC, 250), TextStyleEnum.C1, TextAlignment.MIDDLE);

            }

            // On keyboard the label shows the key currently bound to UI accept; the hover result
            // feeds Update.
            mouseOverAccept = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), PageShowing == 1 ? "Accept Date" : "Accept Location", UIPositionManager.MarriagePlanner_AcceptCI.OnScreenPosition);
        }

        /// <summary>
        /// Collects the player's known events whose Day equals day.
        /// </summary>
        internal List<CalendarEvent> GetEventsOnDate(int day, int season)
        {
            List<CalendarEvent> foundEvents = new List<CalendarEvent>();
            foreach(CalendarEvent evnt in GameStatePlayGame.player.KnownEvents)
            {
                if(evnt.Day == day)
                {
                    foundEvents.Add(evnt);
                }
            }
            return foundEvents;
        }

        private void DrawEventsForDate(BaseGame game)
        {
            List<CalendarEvent> events = GetEventsOnDate(DateToSet.Day, DateToSet.Season);
            UI_TileBox eventBox = new MonoProtoFramework.UI_TileBox(UIPositionManager.MarriagePlannerEventBox.OnScreenRect, GameStatePlayGame.PaperTileBoxSource);
            // Heading sits at Y+30 and entries start at Y+80; each entry adds 30.
            int ypos = eventBox.Location.Y + 30;
            eventBox.Draw(game);
            game.DrawStyledString("Events on that day", new Vector2(eventBox.Location.X + 64, ypos), TextStyleEnum.C1, TextAlignment.MIDDLE, GlobalFonts.HeadingsFont);
            ypos += 50;
            for (int i = 0; i < events.Count; i++)
            {
                game.DrawStyledString(events[i].EventName, new Vector2(eventBox.Location.X + 64, ypos), TextStyleEnum.C1, TextAlignment.MIDDLE);
                ypos += 30;
            }
            if(DateToSet.Day == 14 && DateToSet.Season == 2)
            {
                game.DrawStyledString("It's your birthday!", new Vector2(eventBox.Location.X + 64, ypos), TextStyleEnum.C1, TextAlignment.MIDDLE);
                ypos += 30;
            }
            List<ScriptSimBase> knownBirthdaySims = GameStatePlayGame.player.GetKnownBirthdatesForDate(DateToSet.Day, DateToSet.Season);
            for(int i = 0; i < knownBirthdaySims.Count; i++)
            {
                // Age shown is the sim's current age plus one, plus the years between now and the
                // chosen year. Example: age 20 with a date two years ahead shows 23.
                game.DrawStyledString(knownBirthdaySims[i].Name + " is " + (knownBirthdaySims[i].GetCurrentAge() + 1 + (DateToSet.Year-GameStatePlayGame.CURRENT_YEAR)) + " years old this day", new Vector2(eventBox.Location.X + 64, ypos), TextStyleEnum.C1, TextAlignment.MIDDLE);
                ypos += 30;
            }
            if (_parent.ptm.HasDateOnDay(DateToSet))
            {
                game.DrawStyledString(_parent.ptm.GetDateForCalendar(DateToSet.Day), new Vector2(eventBox.Location.X + 64, ypos), TextStyleEnum.C1, TextAlignment.MIDDLE);
                ypos += 30;
            }

            // ypos is still Y+80 only when no entry was drawn, so this shows the empty-day
            // message.
            if(ypos == eventBox.Location.Y + 80)
            {
                game.DrawStyledString("No information gathered for this day", new Vector2(eventBox.Location.X + 64, ypos), TextStyleEnum.C1, TextAlignment.MIDDLE);
            }
        }

        internal override void ResolutionChange()
        {
        }

        internal void SetDate(IngameTime marriageDate)
        {
            // Stores the caller's object; later edits change it directly.
            DateToSet = marriageDate;
        }
    }
}
