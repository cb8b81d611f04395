/*
 * Builds and runs a task diary screen. Open creates a new UI root with Tasks and Calendar top
 * tabs. CreateTasksUI lays out a left page with fixed story and active task slots above a
 * scrollable list, plus a right paper page, and PopulateTasks fills that list. All state lives in
 * static fields shared by every method, so Open must run before PopulateTasks or RemoveTask, and
 * Close, hooked to the root's OnClose, drops those references and empties the cached list. The
 * list is built lazily from the player's incomplete game tasks and is filtered again by category
 * whenever a side tab changes, while three bottom-right hints pin, activate or remove whichever
 * task SelectedTask holds.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
    static class Tasks
    {
        /// <summary>
        /// Task the three action hint handlers work on; the pin and active toggles do nothing while
        /// it is null, and removal checks for null before acting.
        /// </summary>
        public static UITask SelectedTask = null;
        public static UITask ActiveTask = null;
        public static UI_ControlHint hintRemove = null;
        public static UI_ControlHint hintActive = null;
        public static UI_ControlHint hintPin = null;
        /// <summary>
        /// Holds all tasks ere for easy traversing.
        /// </summary>
        static List<UITask> allTasks = null;
        /// <summary>
        /// Header above the scrollable list; PopulateTasks rewrites its text to match the current
        /// side tab.
        /// </summary>
        static UILabel allTasksTitle;
        /// <summary>
        /// Container that PopulateTasks attaches the filtered UITask rows to.
        /// </summary>
        static UIElementBase scrollableTasks = null;
        static TabbedPanels sideTabs = null;
        static UINineSlice nineSlicePaper = null;
        public static void Open()
        {
            // The list is a static that outlives each opening, so it is reused and emptied here;
            // an empty list is what makes PopulateTasks rebuild it from the player's tasks.
            if (allTasks == null)
            {
                allTasks = new List<UITask>(64);
            }
            else
            {
                allTasks.Clear();
            }

            // Close is hooked to the root's OnClose so the static references set below are
            // released when this root closes.
            UIRoot uiRoot = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.None, null);
            uiRoot.OnClose += Close;
            // The main area is 520 by 245; CreateTasksUI sizes each diary page to half of that
            // width, 260.
            UIElementBase uiRootMain = new UIEmpty(uiRoot, new Rectangle(16, -16, 520, 245)).Align(UIElementBase.Aligns.Bottom);

            TabbedPanels topTabs = new TabbedPanels(uiRootMain, Point.Zero, TabbedPanels.Styles.Top, new Point(2, 1));
            var tasks = topTabs.AddPanel("Tasks", "taskstop", "UI_Calendar_Tasks", null, 0, 0, true, TabbedPanels.SideColors.Green);
            // Runs right after the Tasks panel is added, and this also performs the first
            // PopulateTasks, before the action hints below exist.
            CreateTasksUI(uiRootMain, tasks);
            var calendarTab = topTabs.AddPanel("Calendar", "calendar", "UI_Calendar_Calendar", null, 0, 0, true, TabbedPanels.SideColors.Green);
            UICalendar calendar = new UICalendar(uiRootMain, calendarTab);
            // The lambda reads the static hint fields only when a tab changes, so it uses the
            // hints created further down in this method. On Calendar the calendar is reset to
            // today and the three action hints are hidden; any other tab shows them again.
            topTabs.ChangeTab += () => {
                if (topTabs.CurrentPanelKey == "Calendar")
                {
                    calendar.SetToday();
                    hintRemove.Visible = false;
                    hintActive.Visible = false;
                    hintPin.Visible = false;
                }
                else
                {
                    hintRemove.Visible = true;
                    hintActive.Visible = true;
                    hintPin.Visible = true;
                }
            };

            UI_ControlHint close = new UI_ControlHint(uiRoot, UIRoot.Corners.TopRight, "UI_Close", UIManagerBase.Actions.Ypple, null, false, false);
            close.Activated += uiRoot.Manager.RequestCloseRoot;

            // All three action hints share the bottom-right corner and start hidden, becoming
            // visible only when the top tab change handler shows them.
            hintRemove = new UI_ControlHint(uiRoot, UIRoot.Corners.BottomRight, "UI_Calendar_Tasks_Remove", UIManagerBase.Actions.Yb, null, false, true);
            hintRemove.Activated += RemoveCurrent;
            hintActive = new UI_ControlHint(uiRoot, UIRoot.Corners.BottomRight, "UI_Calendar_Tasks_SetActive", UIManagerBase.Actions.Ya, null, false, false);
            hintActive.Activated += ToggleActiveCurrent;
            hintPin = new UI_ControlHint(uiRoot, UIRoot.Corners.BottomRight, "UI_Calendar_Tasks_Pin", UIManagerBase.Actions.Yy, null, false, false);
            hintPin.Activated += TogglePinCurrent;
            hintRemove.Visible = false;
            hintActive.Visible = false;
            hintPin.Visible = false;
        }

        static void CreateTasksUI(UIElementBase mainElement, UIElementBase taskPanel)
        {
            // Side tabs sit on the task panel beside the two pages and carry no panels of their
            // own, acting purely as category filters for the list.
            sideTabs = new TabbedPanels(taskPanel, new Point(1, 10), TabbedPanels.Styles.Side);
            var leftPage = new UINineSlice(taskPanel, UINineSlice.Types.DiaryLeft, new Rectangle(0, 0, mainElement.Offset.Width / 2, mainElement.Offset.Height), scrollBar: ScrollBar.Styles.Inventory);
            UINineSlice rightPage = new UINineSlice(taskPanel, UINineSlice.Types.DiaryRight, new Rectangle(0, 0, mainElement.Offset.Width / 2, mainElement.Offset.Height), UINineSliceBase.Modes.Visible, true, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Right) as UINineSlice;
            // Paper inset inside the right page by 8 from the top, 7 narrower and 15 shorter; it
            // is handed to every UITask, including the list rows built in PopulateTasks.
            nineSlicePaper = new UINineSlice(rightPage, UINineSlice.Types.Paper_Diary, new Rectangle(0, 8, rightPage.Offset.Width - 7, rightPage.Offset.Height - 15), scrollBar: ScrollBar.Styles.Inventory);
            new UISprite(nineSlicePaper, "UI/Tasks", "wonkypaper", new Point(nineSlicePaper.Offset.Right - 19, 0));

            Color solidBackground = new Color(64, 30, 57);

            // yWalker tracks the next free y on the left page. Each section adds a pinned header
            // strip's height plus 2, places its title 16 above the new y so it lies over that
            // strip, then puts its content there. With a 20 pixel strip, yWalker goes from -4 to
            // 18, the title sits at 2 and the story task at 18.
            int yWalker = 0;
            yWalker += -4;
            yWalker += new ThreeSlice(leftPage, "UI/ThreeSlice", "diary_pinned", new Point(0, yWalker), leftPage.WidthSubPadding).Offset.Height + 2;
            new UILabel(leftPage, TextManager.Get("UI_Calendar_StoryTask"), new Point(0, yWalker - 16), UILabel.TextHAlignments.Center, style: TextStyleEnum.Task_DiaryHeader) { DoNotQueue = true, SolidBackground = solidBackground }.Align(UIElementBase.Aligns.Center);
            // Both fixed slots are built with no GameTask and a Special mode, unlike list rows,
            // which are always built with a game task.
            UITask storyTask = new UITask(leftPage, new Point(-8, yWalker), null, nineSlicePaper, UITask.Special.Story);
            yWalker += storyTask.Offset.Height + 2;

            yWalker += new ThreeSlice(leftPage, "UI/ThreeSlice", "diary_pinned", new Point(0, yWalker), leftPage.WidthSubPadding).Offset.Height + 2;
            new UILabel(leftPage, TextManager.Get("UI_Calendar_ActiveTask"), new Point(0, yWalker - 16), UILabel.TextHAlignments.Center, style: TextStyleEnum.Task_DiaryHeader) { DoNotQueue = true, SolidBackground = solidBackground }.Align(UIElementBase.Aligns.Center);
            UITask activeTask = new UITask(leftPage, new Point(-8, yWalker), null, nineSlicePaper, UITask.Special.AlwaysActiveTask);
            yWalker += activeTask.Offset.Height + 2;

            yWalker += new ThreeSlice(leftPage, "UI/ThreeSlice", "diary_pinned", new Point(0, yWalker), leftPage.WidthSubPadding).Offset.Height + 2;
            // Kept in a field so PopulateTasks can retitle it for each side tab.
            allTasksTitle = new UILabel(leftPage, TextManager.Get("UI_Calendar_AllTasks"), new Point(0, yWalker - 16), UILabel.TextHAlignments.Center, style: TextStyleEnum.Task_DiaryHeader) { DoNotQueue = true, SolidBackground = solidBackground }.Align(UIElementBase.Aligns.Center) as UILabel;
            // Fixed at 132 high, so rows stacked past that height scroll.
            scrollableTasks = new UIScrollableBox(leftPage, new Rectangle(-8, yWalker, leftPage.Offset.Width - leftPage.Padding, 132), UINineSlice.Types.Invisible, true, false, 22, true, ScrollBar.Styles.Inventory);

            //REGION FOR STOLEN SIDE TABS
            sideTabs.AddTabWithoutPanel("All", "task_all", "", null, TabbedPanels.SideColors.Green);
            sideTabs.AddTabWithoutPanel("Story", "task_story", "", null, TabbedPanels.SideColors.Purple);
            sideTabs.AddTabWithoutPanel("Noticeboard", "task_noticeboard", "", null, TabbedPanels.SideColors.Orange);
            sideTabs.AddTabWithoutPanel("NPC", "task_npc", "", null, TabbedPanels.SideColors.Green);
            sideTabs.AddTabWithoutPanel("Event", "task_event", "", null, TabbedPanels.SideColors.Blue);
            sideTabs.AddTabWithoutPanel("Misc", "misc", "", null, TabbedPanels.SideColors.White);
            // Switching any side tab rebuilds the visible list. The keys are the first arguments
            // above, and "All" matches none of the category filters in PopulateTasks, so every
            // cached task shows under it.
            sideTabs.ChangeTab += () => {
                PopulateTasks(scrollableTasks, nineSlicePaper, sideTabs);
            };

            // Fills the list once for the side tab that starts selected.
            PopulateTasks(scrollableTasks, nineSlicePaper, sideTabs);
        }

        /// <summary>
        /// Destroys every UI row bound to the given task, drops those rows from the cache, then
        /// rebuilds the list. If that leaves the cache empty, PopulateTasks rebuilds it from the
        /// player's incomplete tasks.
        /// </summary>
        public static void RemoveTask(GameTask task)
        {
            foreach (var item in allTasks)
            {
                if (item.Task == task)
                {
                    item.Destroy();
                }
            }
            allTasks.RemoveAll((UITask t) => { return t.Task == task; });
            PopulateTasks(scrollableTasks, nineSlicePaper, sideTabs);
        }

        public static void PopulateTasks(UIElementBase parent, UINineSlice taskBase, TabbedPanels sideTabs)
        {
            // The cache is built only when it is empty, so tasks the player gains afterwards are
            // not listed until the list is emptied again. New rows start with no parent and are
            // attached below.
            if (allTasks.Count == 0)
            {
                allTasks.Clear();
                foreach (var item in GameStatePlayGame.player.ptm.GameTasks)
                {
                    if (!item.IsCompleted)
                    {
                        allTasks.Add(new UITask(null, new Point(0, 0), item, taskBase));
                    }
                }
            }

            // Any key not listed here, including "All", falls back to the all tasks title.
            switch (sideTabs.CurrentPanelKey)
            {
                case "Story":
                    allTasksTitle.SetText(TextManager.Get("UI_Calendar_Tasks_StoryTitle"));
                    break;
                case "Noticeboard":
                    allTasksTitle.SetText(TextManager.Get("UI_Calendar_Tasks_NoticeboardTitle"));
                    break;
                case "NPC":
                    allTasksTitle.SetText(TextManager.Get("UI_Calendar_Tasks_NPCTitle"));
                    break;
                case "Event":
                    allTasksTitle.SetText(TextManager.Get("UI_Calendar_Tasks_EventTitle"));
                    break;
                case "Misc":
                    allTasksTitle.SetText(TextManager.Get("UI_Calendar_Tasks_MiscTitle"));
                    break;
                default:
                    allTasksTitle.SetText(TextManager.Get("UI_Calendar_Tasks_AllTitle"));
                    break;
            }

            // Every row is detached first, so rows filtered out by the current tab end up with no
            // parent. Kept rows are stacked from y 0 with a 2 pixel gap; rows 22 high land at 0,
            // 24 and 48.
            int taskStackWalker = 0;
            foreach (var item in allTasks)
            {
                item.SetParent(null, false);
                if (sideTabs.CurrentPanelKey == "Story" && item.Task.GetTaskCategory() != GameTask.TaskCategories.Story)
                {
                    continue;
                }
                if (sideTabs.CurrentPanelKey == "Noticeboard" && item.Task.GetTaskCategory() != GameTask.TaskCategories.Noticeboard)
                {
                    continue;
                }
                if (sideTabs.CurrentPanelKey == "NPC" && item.Task.GetTaskCategory() != GameTask.TaskCategories.NPC)
                {
                    continue;
                }
                if (sideTabs.CurrentPanelKey == "Event" && item.Task.GetTaskCategory() != GameTask.TaskCategories.Event)
                {
                    continue;
                }
                if (sideTabs.CurrentPanelKey == "Misc" && item.Task.GetTaskCategory() != GameTask.TaskCategories.Misc)
                {
                    continue;
                }

                item.SetParent(parent, false);
                item.Offset.Y = taskStackWalker;
                item.ResetLerp();
                taskStackWalker += item.Offset.Height + 2;
            }

            // Only attached rows get an update and position pass, so their layout is current
            // before one of them is selected.
            foreach (var item in allTasks)
            {
                if (item.Parent != null)
                {
                    item.Update(item.Manager.Game);
                    item.UpdatePosition(true);
                }
            }

            //Select the first task in list. It will elsewise default to diary story task.
            foreach (var item in allTasks)
            {
                if (item.Parent != null && item.Task != null)
                {
                    item.Root.Select(item);
                    if (UIManagerBase.Instance.UsingMouse)
                    {
                        item.SetClickedToMouseSelect();
                    }
                    break;
                }
            }

            // Falls back to the element nearest the cursor when nothing is selected or the
            // selection has no parent, for example when the filter left the list empty and a now
            // detached row was still selected.
            if (parent.Root.SelectedElement?.Parent == null)
            {
                parent.Root.SelectItemClosestToCursor(false);
            }

            // Whatever task ends up selected is opened, which may be one of the fixed story or
            // active slots rather than a list row.
            if (parent.Root.SelectedElement is UITask task)
            {
                task.Open();
            }
        }

        static void TogglePinCurrent()
        {
            SelectedTask?.TogglePinned();
        }

        static void ToggleActiveCurrent()
        {
            SelectedTask?.ToggleActive();
        }

        static void RemoveCurrent()
        {
            // Removal needs both a selection and approval from the task's own CanDelete.
            if (SelectedTask != null && SelectedTask.Task.CanDelete())
            {
                SelectedTask?.Remove();
            }
        }

        static void Close()
        {
            // Clearing the statics lets the next Open start fresh, and emptying the cache makes
            // the next PopulateTasks rebuild it. allTasksTitle is left as it is and is replaced on
            // the next Open.
            SelectedTask = null;
            ActiveTask = null;
            scrollableTasks = null;
            sideTabs = null;
            nineSlicePaper = null;
            hintActive = null;
            hintPin = null;
            hintRemove = null;
            allTasks.Clear();
        }
    }
}
