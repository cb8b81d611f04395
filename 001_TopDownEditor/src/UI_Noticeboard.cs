/*
 * Shows a noticeboard screen of tasks, built either from the noticeboard list or the witch-hunter
 * list, depending on Mode. InitForUse fills the list, registers left/right input and lays out one
 * tile box per task. Fake tasks advertising local calendar events are mixed in at random
 * positions. Draw renders the boxes and the details panel and records which task or hint the mouse
 * is over, and Update reads those flags on a later frame. The first accept opens the details of
 * the selected task, and a second accept hands it to HandleTask and removes it from the list.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    /// <summary>
    /// Its state is the task list, the selected index and per-frame mouse-hover flags, shared
    /// between Draw, which writes the hover flags, and Update, which reads them.
    /// </summary>
    public class UI_Noticeboard : UI_ScreenBase
    {
        /// <summary>
        /// Chooses which task source CalculateNoticeboardContents reads; region calendar events are
        /// added only in Noticeboard mode.
        /// </summary>
        public enum NoticeboardMode
        {
            Noticeboard,
            Witchhunter,
        }

        /// <summary>
        /// Real tasks and NoticeboardFakeTask event notices together; each entry gets its taskbox
        /// assigned in InitForUse before Draw uses it.
        /// </summary>
        public List<NoticeboardTask> tasks;

        /// <summary>
        /// Index into tasks; PressLeft and PressRight wrap it, and RemoveSelectedFromList pulls it
        /// back when it would point past the end.
        /// </summary>
        int selectedTask;

        /// <summary>
        /// Set by Draw from the control-hint hit tests and read by Update to treat a mouse click as
        /// exit or accept.
        /// </summary>
        bool mouseOverExit;
        bool mouseOverAccept;

        /// <summary>
        /// True while the details panel of the selected task is open; exit closes this panel before
        /// it closes the screen.
        /// </summary>
        bool showingDetails;

        /// <summary>
        /// Reset at the start of every Draw and set when the mouse is over any task box, so a click
        /// on a task only counts on the frame after it was drawn under the cursor.
        /// </summary>
        bool mouseOverTask;

        public NoticeboardMode Mode;

        public UI_Noticeboard(PlayerEntity parent)
            : base(parent)
        { }

        /// <summary>
        /// The returned value is true only when there is at least one task to show, so an empty
        /// board pairs with ErrorTitle and ErrorMessage below.
        /// </summary>
        public override bool InitForUse()
        {
            CalculateNoticeboardContents();

            SetupKeys();

            // Boxes are laid out left to right with random gaps and random vertical jitter for a
            // pinned-paper look, wrapping to a new row when the next box would cross the right
            // margin.
            int x = 70;
            int ypos = 60;
            int yPosMax = 60;

            for (int i = 0; i < tasks.Count; i++)
            {
                // The rectangle is created with the current ypos, so each box takes the y computed
                // on the previous iteration (60 for the first task).
                tasks[i].taskbox = new UI_TileBox(new Rectangle(x, ypos, 280, 80), tasks[i] is NoticeboardFakeTask ? GameStatePlayGame.NoticeboardFakeTileBoxSource : GameStatePlayGame.NoticeboardTaskTileBoxSource);
			    // Width is the text width plus 35 to 59 pixels of padding; the 280 passed above is
			    // only a placeholder until this line runs.
			    tasks[i].taskbox.Location.Width = BaseGame.GetStringWidth(tasks[i].GetNoticeboardText(),null) + BaseGame.randgenerator.Next(35,60);
				tasks[i].taskbox.SetSource(null);

                // Next box starts after this one plus 20 to 69 pixels, e.g. x 70 with width 200
                // gives a next x between 290 and 339.
                x += tasks[i].taskbox.Location.Width + 20 + BaseGame.randgenerator.Next(50);
                // Vertical jitter stays within 0 to 39 pixels below the current row baseline
                // yPosMax.
                ypos = Math.Max(yPosMax, yPosMax + BaseGame.randgenerator.Next(40));

                // Wrap test uses 280 as a nominal box width, so a row ends once x passes the
                // window width minus 420.
                if (x + 280 > BaseGame.GameWindowWidth - 140)
                {
                    // After a wrap the next box takes ypos + 100, e.g. a jittered 75 becomes 175,
                    // and the row baseline moves from 60 to 190 for the boxes after it.
                    x = 70+BaseGame.randgenerator.Next(30);
                    ypos += 100;
                    yPosMax += 130;
                }
            }

            return tasks.Count > 0;
        }

        public void CalculateNoticeboardContents()
        {
            // Selection resets to the first task whenever the contents are rebuilt.
            selectedTask = 0;

            if (Mode == NoticeboardMode.Noticeboard)
            {
                this.tasks = GameStatePlayGame.GetTasksForNoticeboard(); 
            }
            else if (Mode == NoticeboardMode.Witchhunter)
            {
                this.tasks = GameStatePlayGame.GetTasksForWitchHunter(); 
            }

            // Drops tasks whose TaskGiverID is -1; the i-- keeps the loop on the element that
            // shifted into the removed slot.
            for (int i = 0; i < tasks.Count; i++)
            {
                if (tasks[i].TaskGiverID == -1)
                {
                    tasks.RemoveAt(i);
                    i--;
                    continue;
                }
            }


            // Calendar notices depend on location; the village map is checked before the region
            // checks, so it wins if both would match.
            if (Mode == NoticeboardMode.Noticeboard)
            {
                if (GameStatePlayGame.IsCurrentMap(LevelLookup.Candlewych_Village))
                {
                    // The day argument is the first day of the event; HandleTask registers the
                    // same event on that day and seven days later, e.g. pig racing on days 4 and
                    // 11.
                    AddEventToNoticeboard(CalendarEventType.PIG_RACING, 4, TextManager.GiveMeTextFromSingleLineGroup("PigRacingEvent",null,true,""), WorldEventType.PIGRACING);
                    AddEventToNoticeboard(CalendarEventType.PIG_AUCTION, 6, TextManager.GiveMeTextFromSingleLineGroup("PigMarketEvent", null, true, ""), WorldEventType.PIGMARKET);
                    AddEventToNoticeboard(CalendarEventType.GOODS_MARKET, 3, TextManager.GiveMeTextFromSingleLineGroup("GoodsMarketEvent", null, true, ""), WorldEventType.GOODSMARKET);
                    AddEventToNoticeboard(CalendarEventType.DRUIDA_DAY, 7, TextManager.GiveMeTextFromSingleLineGroup("DruidaDayEvent", null, true, ""), WorldEventType.DRUIDA);
                }
                else if (GameStatePlayGame.IsCurrentRegion(RegionRep.MELLOWFIELDS))
                {
                    AddEventToNoticeboard(CalendarEventType.SHEEP_AUCTION, 5, TextManager.GiveMeTextFromSingleLineGroup("SheepMarketEvent", null, true, ""), WorldEventType.SHEEPMARKET);
                    AddEventToNoticeboard(CalendarEventType.SHEEP_RACING, 3, TextManager.GiveMeTextFromSingleLineGroup("SheepRacingEvent", null, true, ""), WorldEventType.SHEEPRACING);
                }
                else if (GameStatePlayGame.IsCurrentRegion(RegionRep.SUMMERDOWN))
                {
                    AddEventToNoticeboard(CalendarEventType.CHICKEN_RACING, 2, TextManager.GiveMeTextFromSingleLineGroup("ChickenRacingEvent", null, true, ""), WorldEventType.CHICKENRACING);
                    AddEventToNoticeboard(CalendarEventType.CHICKEN_AUCTION, 1, TextManager.GiveMeTextFromSingleLineGroup("ChickenMarketEvent", null, true, ""), WorldEventType.CHICKENMARKET);
                }
            }
        }

        /// <summary>
        /// Adds one fake task advertising a calendar event, unless the player already knows the
        /// event for that day or the list already holds a fake task of the same world event type.
        /// </summary>
        void AddEventToNoticeboard(CalendarEventType eventtype, int day, string noticeboardtext, WorldEventType type)
        {
            if (!GameStatePlayGame.player.HasKnownEvent(eventtype, day))
            {
                for (int i = 0; i < tasks.Count; i++)
                {
                    NoticeboardFakeTask noticeboardFakeTask;
                    if (((noticeboardFakeTask = (tasks[i] as NoticeboardFakeTask)) != null))
                    {
                        if (noticeboardFakeTask.worldEventType == type)
                            return;
                    }
                }

                // The notice text receives the event text and both days, e.g. day 3 substitutes
                // "3" and "10".
                string desc = TextManager.GiveMeRandomTextFromGroupWithSubstitution("NoticeboardEvent", noticeboardtext, day.ToString(), (day + 7).ToString(), null);
                // The insert index is drawn from 0 to Count - 1, which scatters the notice among
                // the existing tasks and never puts it after the last one.
                tasks.Insert(BaseGame.randgenerator.Next(tasks.Count), new NoticeboardFakeTask{Description = desc, NoticeboardText = noticeboardtext, Text = desc, worldEventType = type});
            }
        }
        public override string ErrorTitle
        {
            get { return "Noticeboard Empty"; }
        }

        public override string ErrorMessage
        {
            get { return "No tasks to choose from"; }
        }

        /// <summary>
        /// Removes the input actions that SetupKeys registered under the same ID, after the base
        /// cleanup.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            ClearKeys();
        }

        /// <summary>
        /// The D-pad, left stick and mapped UI_LEFT/UI_RIGHT actions all route to PressLeft and
        /// PressRight under one ID, so ClearKeys can remove them together.
        /// </summary>
        void SetupKeys()
        {
            BaseGame.inputManager.AddKeyAction(new KeyBinding(14, Buttons.DPadLeft, KeyBindingType.JUST_DOWN, 0.2), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(14, Buttons.DPadRight, KeyBindingType.JUST_DOWN, 0.2), PressRight);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(14, StickDirection.LEFT, KeyBindingType.JUST_DOWN, 0.2), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(14, StickDirection.RIGHT, KeyBindingType.JUST_DOWN, 0.2), PressRight);

            GameStatePlayGame.keybindings.SetInputManagerAction(14, MappingLookup.UI_LEFT, KeyBindingType.JUST_DOWN, PressLeft, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(14, MappingLookup.UI_RIGHT, KeyBindingType.JUST_DOWN, PressRight, 0.2);
        }

        void ClearKeys()
        {
            BaseGame.inputManager.RemoveAllKeyActionsForID(14);
        }

        /// <summary>
        /// Wraps around, e.g. with three tasks, left from index 0 selects index 2.
        /// </summary>
        void PressLeft()
        {
            SetSelectedTask(selectedTask == 0 ? tasks.Count - 1 : selectedTask - 1);
        }

        /// <summary>
        /// Wraps around, e.g. with three tasks, right from index 2 selects index 0.
        /// </summary>
        void PressRight()
        {
            SetSelectedTask(selectedTask == tasks.Count - 1 ? 0 : selectedTask + 1);
        }

        internal override void Update()
        {
            // An empty list also enters this branch, so the screen finishes once the last task has
            // been taken.
            if (IsExitKeyPressed() || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked()) || tasks.Count == 0)
            {
                if (showingDetails)
                    showingDetails = false;
                else
                    Finished = true;
            }

            if (tasks.Count > 0 && selectedTask < tasks.Count)
            {
                // Accept comes from the A button, the E key, a click on the accept hint, or a
                // click on a task box while no details panel is open.
                if (BaseGame.IsButtonJustDown_Old(Buttons.A) || BaseGame.IsKeyJustDown_Old(Keys.E) || (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked()) || (mouseOverTask && !showingDetails && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                {
                    // A two-step accept: the first press only opens the details, and the second
                    // claims the selected task.
                    if (!showingDetails)
                        showingDetails = true;
                    else
                    {
                        // HandleTask runs before the removal because RemoveSelectedFromList
                        // changes which entry selectedTask points at.
                        HandleTask(tasks[selectedTask]);
                        RemoveSelectedFromList();
                        showingDetails = false;
                    }
                }
            }
        }

        /// <summary>
        /// Fake tasks add calendar entries or start specific story tasks instead of a player task,
        /// and real tasks are wrapped in a GameTask and announced with a banner and sound.
        /// </summary>
        internal void HandleTask(NoticeboardTask task)
        {
            NoticeboardFakeTask fakeTask;
            if ((fakeTask = (task as NoticeboardFakeTask)) != null)
            {
                switch (fakeTask.worldEventType)
                {
                    case WorldEventType.DRUIDA:
                        GameStatePlayGame.player.AddDruidaEvent(true);
                        break;
                    case WorldEventType.GOODSMARKET:
                        GameStatePlayGame.player.AddGoodsMarketEvent(true);
                        break;
                    case WorldEventType.PIGRACING:
                        // Each event is registered twice, a week apart, using the same day as its
                        // advertisement, with different final flags on the first and second entry.
                        GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(4, 2, "PigRacingDesc", LevelLookup.Festival_Green, CalendarEventType.PIG_RACING), false, true);
                        GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(11, 2, "PigRacingDesc", LevelLookup.Festival_Green, CalendarEventType.PIG_RACING), false, false);
                        break;
                    case WorldEventType.PIGMARKET:
                        GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(6, 2, "PigMarketDesc", LevelLookup.Festival_Green, CalendarEventType.PIG_AUCTION), false, true);
                        GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(13, 2, "PigMarketDesc", LevelLookup.Festival_Green, CalendarEventType.PIG_AUCTION), false, false);
                        break;
                    case WorldEventType.CHICKENRACING:
                        GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(2, 2, "ChickenRacingDesc", LevelLookup.FestField, CalendarEventType.CHICKEN_RACING), false, true);
                        GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(9, 2, "ChickenRacingDesc", LevelLookup.FestField, CalendarEventType.CHICKEN_RACING), false, false);
                        break;
                    case WorldEventType.CHICKENMARKET:
                        GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(1, 2, "ChickenMarketDesc", LevelLookup.FestField, CalendarEventType.CHICKEN_AUCTION), false, true);
                        GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(8, 2, "ChickenMarketDesc", LevelLookup.FestField, CalendarEventType.CHICKEN_AUCTION), false, false);
                        break;
                    case WorldEventType.SHEEPMARKET:
                        GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(5, 2, "SheepMarketDesc", LevelLookup.FineFayre, CalendarEventType.SHEEP_AUCTION), false, true);
                        GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(12, 2, "SheepMarketDesc", LevelLookup.FineFayre, CalendarEventType.SHEEP_AUCTION), false, false);
                        break;
                    case WorldEventType.SHEEPRACING:
                        GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(3, 2, "SheepRacingDesc", LevelLookup.FineFayre, CalendarEventType.SHEEP_RACING), false, true);
                        GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(10, 2, "SheepRacingDesc", LevelLookup.FineFayre, CalendarEventType.SHEEP_RACING), false, false);
                        break;
                    // These event types are accepted but change nothing.
                    case WorldEventType.FAEMARKET:
                    case WorldEventType.FAIRYRING:
                        break;
                    case WorldEventType.NONE:
                        // Event-less fake tasks are told apart only by their exact NoticeboardText
                        // string.
                        if (fakeTask.NoticeboardText == "Birthday Present Wanted")
                        {
                            GameStatePlayGame.player.ptm.AddTask(new GameTask(TaskType.UNCLE_BIRTHDAY, 1), false, false, true);
                        }
                        else if (fakeTask.NoticeboardText == "Chickens missing")
                        {
                            // The same notice starts the missing-chickens task in the Vale and
                            // moves it to step 5 in Summerdown or step 9 in Mellowfields; other
                            // regions do nothing.
                            if (GameStatePlayGame.IsCurrentRegion(RegionRep.VALE))
                            {
                                GameStatePlayGame.player.ptm.AddTask(new GameTask(TaskType.MISSING_CHICKENS, 1), false, false, true);
                            }
                            else if (GameStatePlayGame.IsCurrentRegion(RegionRep.SUMMERDOWN))
                            {
                                GameStatePlayGame.player.ptm.SetTaskStep(TaskType.MISSING_CHICKENS,5);
                            }
                            else if (GameStatePlayGame.IsCurrentRegion(RegionRep.MELLOWFIELDS))
                            {
                                GameStatePlayGame.player.ptm.SetTaskStep(TaskType.MISSING_CHICKENS,9);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                GameStatePlayGame.player.ptm.AddTask(new GameTask(task), false, false, true);
                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, task.GetTaskDisplayText(), "Added Noticeboard Task", 3.0, -1, -1, true, false, false);
                SoundManager.Play("UI_Accept");
            }
        }

        /// <summary>
        /// When the removed task was the last entry, the selection steps back, e.g. three tasks
        /// with index 2 selected leave two tasks with index 1; an emptied list leaves the index at
        /// 0.
        /// </summary>
        internal void RemoveSelectedFromList()
        {
            this.tasks.RemoveAt(selectedTask);

            if (selectedTask > 0 && selectedTask >= tasks.Count)
                selectedTask--;
        }

        /// <summary>
        /// Removes by reference, without adjusting selectedTask.
        /// </summary>
        internal void RemoveFromList(NoticeboardTask task)
        {
            this.tasks.Remove(task);
        }

        /// <summary>
        /// Runs HandleTask for every entry in order but leaves the list itself unchanged.
        /// </summary>
        internal void ClaimNoticeboardContents()
        {
            for (int i = 0; i < tasks.Count; i++)
                HandleTask(tasks[i]);
        }

        internal override void Draw(BaseGame game)
        {
            // The full-window backdrop box is rebuilt every frame so it follows the current window
            // size.
            UI_TileBox baseDesc = new UI_TileBox(new Rectangle(10, 10, BaseGame.GameWindowWidth - 20, BaseGame.GameWindowHeight - 20),GameStatePlayGame.NoticeboardBackdropTileBoxSource);
            baseDesc.Draw(game);

            mouseOverTask = false;

            for (int i = 0; i < tasks.Count; i++)
            {
                tasks[i].taskbox.Draw(game);
                // Real-task text is raised 6 pixels to leave room for the sprite drawn 6 pixels
                // below the centre; the unselected tasks use the non-selected style.
                game.DrawStyledString(tasks[i].GetNoticeboardText(), tasks[i].taskbox.Location.Center.ToVector2() - new Vector2(0, tasks[i] is NoticeboardFakeTask ? 0 : 6), selectedTask == i ? TextStyleEnum.TASTY_TITLE_SELECTED : TextStyleEnum.TASTY_TITLE, TextAlignment.CENTER, null, 0, selectedTask == i ? 1f : 0.3f);

                if (tasks[i] is NoticeboardCookingTask)
                {
                    // Cooking tasks show a fixed sprite, while lost-item and item-wanted tasks
                    // show the sprite of their item from the loot lookup.
                    UI_Helpers.DrawSprite(game, 28, tasks[i].taskbox.Location.Center + new Point(-10, 6)); 
                }
                else
                {
                    NoticeboardLostItemTask lostItemTask;
                    if ((lostItemTask = (tasks[i] as NoticeboardLostItemTask)) != null)
                    {
					    UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[lostItemTask.LostItemID].GetInGameSprite(), tasks[i].taskbox.Location.Center + new Point(-10, 6));
                    }
                    else
                    {
                        NoticeboardItemWantedTask itemWantedTask;
                        if ((itemWantedTask = (tasks[i] as NoticeboardItemWantedTask)) != null)
                        {
                            UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[itemWantedTask.WantedItemID].GetInGameSprite(), tasks[i].taskbox.Location.Center + new Point(-10, 6));
                        }
                    }
                }

                // Hover is ignored while the controller was the last input, so the mouse cursor
                // does not override D-pad selection.
                if (!BaseGame.LastUsedController && tasks[i].taskbox.Location.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    mouseOverTask = true;

                    // Hover moves the selection only when the mouse has actually moved and no
                    // details panel is open, so a resting cursor does not fight keyboard or pad
                    // navigation.
                    if (BaseGame.mouseInput.HasMouseLocationChanged(false) && !showingDetails)
                        SetSelectedTask(i);
                }
            }

            // The bounds check guards the index because the list can shrink between frames.
            if (tasks.Count > 0 && selectedTask < tasks.Count && showingDetails)
            {
                UI_TileBox descbox = new UI_TileBox(UIPositionManager.NoticeboardDetails.OnScreenRect, (tasks[selectedTask] is NoticeboardFakeTask) ? GameStatePlayGame.MarriagePaperTileBoxSource : GameStatePlayGame.NoticeboardTaskTileBoxSource);
                descbox.Draw(game);

                if (tasks[selectedTask] is NoticeboardFakeTask)
                {
                       // Fake tasks show only their description on a different paper style, with
                       // wider 20-pixel margins.
                       game.DrawStyledString(tasks[selectedTask].GetDisplayDescription(), new Vector2(descbox.Location.X + 20, descbox.Location.Y + 40),
                        TextStyleEnum.TASTY_TITLE_SELECTED,
                        TextAlignment.TYPEWRITER, null, descbox.Location.Width - 40);
                }
                else
                {
                    if (tasks[selectedTask].TimeLimit != null)
                    {
                        // Only tasks with a TimeLimit get the deadline line, which sits above the
                        // reward text near the bottom of the panel.
                        game.DrawStyledString("Complete by " + GameStatePlayGame.GetTimeOfDayString(tasks[selectedTask].TimeLimit.Hour) + " of day " + tasks[selectedTask].TimeLimit.Day,
                        new Vector2(descbox.Location.X + 10, descbox.Location.Bottom - 85), TextStyleEnum.TASTY_NEUTRAL,
                        TextAlignment.TYPEWRITER, null, descbox.Location.Width - 20);
                    }

                    game.DrawStyledString(tasks[selectedTask].GetDisplayDescription(),
                        new Vector2(descbox.Location.X + 10, descbox.Location.Y + 20), TextStyleEnum.TASTY_TITLE_SELECTED,
                        TextAlignment.TYPEWRITER, null, descbox.Location.Width - 20);
                    game.DrawStyledString(tasks[selectedTask].GetRewardText(),
                        new Vector2(descbox.Location.X + 10, descbox.Location.Bottom - 60), TextStyleEnum.TASTY_TITLE_SELECTED,
                        TextAlignment.TYPEWRITER, null, descbox.Location.Width - 20);
                }
            }

            // Hint hit tests feed mouseOverAccept and mouseOverExit for the next Update; which
            // hints appear depends on whether details are open and on the task kind.
            if (!showingDetails)
            {
                mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.NoticeboardSelect,
                    MappingLookup.UI_ACCEPT);
                mouseOverExit = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.NoticeboardClose,
                MappingLookup.UI_CANCEL);
            }
            else
            {
                if (tasks[selectedTask] is NoticeboardFakeTask)
                {
                    mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.NoticeboardAddToCalendar,
                        MappingLookup.UI_ACCEPT);
                }
                else
                {
                    mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.NoticeboardAccept,
                        MappingLookup.UI_ACCEPT);
                    mouseOverExit = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.NoticeboardCancel,
                    MappingLookup.UI_CANCEL);
                }
            }
        }

        /// <summary>
        /// Calls Debump on the previous task and Bump on the new one, checking each index against
        /// the list, and does nothing when the index is unchanged.
        /// </summary>
        void SetSelectedTask(int i)
        {
            if (this.selectedTask != i)
            {
                if (tasks.Count > this.selectedTask && this.selectedTask >= 0)
                    tasks[this.selectedTask].Debump();

                this.selectedTask = i;

                if (tasks.Count > this.selectedTask && this.selectedTask >= 0)
                    tasks[this.selectedTask].Bump();
            }
        }

        internal override void ResolutionChange()
        {
        }
    }
}
