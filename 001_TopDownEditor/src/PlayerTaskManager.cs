/*
 * Holds the player's tasks in one list, `GameTasks`, and runs them. Each `Update` passes the
 * frame's events to every task and then drops expired noticeboard, date and marriage tasks. At the
 * start of a day, `SetupTasksForDay` pays out completed tasks into `CompletedTaskMoneyToCollect`
 * and drops unfinished non-weekly ones. When the week number changes it offers task types 3, 4 and
 * 6, then it offers the day's rota. Chore types go through `AddTask(GameTask)`, which skips a type
 * already held or one that `CanComplete` rejects after scanning the current map. Other tasks go
 * through the overload that skips duplicates and can set the active or story task. Those two are
 * held as references and mirrored as indices into `GameTasks` for saving.
 */
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.Combat;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    public class PlayerTaskManager
    {
        /// <summary>
        /// `AddTask(GameTask)` puts daily chores at the front and appends weekly ones.
        /// `ActiveTaskIndex` and `StoryTaskIndex` are positions in this list.
        /// </summary>
        public List<GameTask> GameTasks = new List<GameTask>();
        /// <summary>
        /// Starts at -1, which no `CURRENT_DAY / 7` value equals, so the first `SetupTasksForDay`
        /// always counts as a new week.
        /// </summary>
        private int CurrentWeek = -1;
        /// <summary>
        /// Rewards of tasks completed by the end of each day add up here. Nothing in this class
        /// resets it.
        /// </summary>
        public int CompletedTaskMoneyToCollect = 0;
        private int LastDayTaskCount = 0;
        /// <summary>
        /// How many tasks `SetupTasksForDay` added after the day's clearing, shown by
        /// `GetNewDayString`.
        /// </summary>
        private int AddedTasks = 0;
        private List<TaskRotaDay> TaskRotaForDaysInSeason = new List<TaskRotaDay>();
        /// <summary>
        /// Every day offers types 0, 1 and 2, plus one of 5, 7, 8 or 9 that varies by day.
        /// </summary>
        public PlayerTaskManager()
        {
            // One entry per day of the season (DAYS_IN_SEASON, 20); CURRENT_DAY runs from 1, so
            // AddEverydayTasks reads its day at CURRENT_DAY - 1.
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 8 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 5 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 7 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 9 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 5 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 8 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 7 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 9 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 5 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 7 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 8 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 9 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 5 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 7 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 8 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 9 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 5 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 7 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 8 }));
            TaskRotaForDaysInSeason.Add(new TaskRotaDay(new List<int>() { 0, 1, 2, 9 }));
        }

        /// <param name="immediate">True when a screen calls this right after adding an event, outside the game update; the tasks update the same way.</param>
        internal void Update(EventList eventsInCurrentFrame, bool immediate = false)
        {
            // Tasks read this frame's events before expiry is checked. A noticeboard task that
            // completes now is kept, because only unfinished noticeboard tasks expire.
            for (int i = 0; i < GameTasks.Count; i++)
            {
                GameTasks[i].Update(eventsInCurrentFrame);
            }
            RemoveExpiredTasks();
        }

        internal void DebugCompleteTasks()
        {
            for (int i = 0; i < GameTasks.Count; i++)
            {
                // Marks every held task complete whatever its state.
                GameTasks[i].DebugSetComplete();
            }
        }

        internal void DrawPinnedTasks(BaseGame game)
        {
            // Pinned tasks are drawn down from (20,20), 20 pixels apart, so the order in
            // `GameTasks` sets their order on screen.
            int startx = 20;
            int starty = 20;
            for (int i = 0; i < GameTasks.Count; i++)
            {
                if (GameTasks[i].Pinned)
                {
                    GameTasks[i].DrawPinned(game, startx, starty);
                    starty += 20;
                }
            }
        }

        internal int GetCompletedTasks()
        {
            int count = 0;
            // Counts completed tasks still in the list. `RewardAndClearTasksForDay` removes them
            // at the end of each day.
            for (int i = 0; i < GameTasks.Count; i++)
            {
                if (GameTasks[i].IsCompleted)
                    count++;
            }
            return count;
        }

        internal void AddTaskOverride(GameTask gameTask)
        {
            // Adds without the duplicate, map or active-task checks of the other `AddTask`
            // overloads.
            GameTasks.Add(gameTask);
        }
        internal void AddTask(GameTask gameTask)
        {
            // Tasks past the daily chores are added as the other tasks are
            if (gameTask.taskType > TaskType.CURE_ILLNESS)
            {
                AddTask(gameTask, false);
                return;
            }
            // Types up to `CURE_ILLNESS` in enum order are added only when no task of the type is
            // held and the current map lets it be completed.
            if (!HasTaskTypeAlready((int)gameTask.taskType) && CanComplete((int)gameTask.taskType))
            {
                if (gameTask.Weekly)
                    GameTasks.Add(gameTask);
                else
                    GameTasks.Insert(0, gameTask);
            }
        }

        internal void RewardAndClearTasksForDay()
        {
            // The loop runs backwards so that `RemoveAt` doesn't skip entries. A completed task
            // raises `COMPLETED_TASK`, adds its Reward and is removed. An unfinished non-weekly
            // task is removed with no reward, and an unfinished weekly task stays.
            for (int i = GameTasks.Count - 1; i >= 0; i--)
            {
                if (GameTasks[i].IsCompleted || (!GameTasks[i].Weekly))
                {
                    if (GameTasks[i].IsCompleted)
                    {
                        GameStatePlayGame.player.eventsController.Add(EventType.COMPLETED_TASK, 0);
                        CompletedTaskMoneyToCollect += GameTasks[i].Reward;
                    }
                    GameTasks.RemoveAt(i);
                }
            }
        }

        internal void SetupTasksForDay()
        {

            {
                // Taken before the clearing, so it holds the count at the end of the previous day.
                LastDayTaskCount = GameTasks.Count;
                RewardAndClearTasksForDay();

                // Taken after the clearing, so `AddedTasks` counts only what this call adds. For
                // example, if 3 tasks survive and the week and rota add 5, the list grows to 8 and
                // `AddedTasks` is 5.
                int taskCountYesterday = GameTasks.Count;

                // Integer division puts days 1–6 in week 0 and days 7–13 in week 1, so a new week
                // starts on day 7, 14 and so on, besides the first call.
                if (CurrentWeek != GameStatePlayGame.CURRENT_DAY / 7)
                {
                    CurrentWeek = GameStatePlayGame.CURRENT_DAY / 7;

                    AddTask(new GameTask(3, 1));
                    AddTask(new GameTask(4, 1));
                    AddTask(new GameTask(6, 1));

                }
                // `CURRENT_DAY` must be 1 to 20 here, because the rota is read at `CURRENT_DAY -
                // 1` and has twenty entries.
                AddEverydayTasks();

                AddedTasks = GameTasks.Count - taskCountYesterday;
            }
        }

        private void AddEverydayTasks()
        {
            // add the rest of the tasks to the everyday based on the mappings generated
            foreach (int i in TaskRotaForDaysInSeason[GameStatePlayGame.CURRENT_DAY - 1].taskIds)
            {
                AddTask(new GameTask(i, 1));
            }
        }

        private void GenerateNewTask()
        {
            // Returns early when as many tasks are held as there are completable types.
            int completableTasks = GetCompletableTasks();

            if (GameTasks.Count >= completableTasks)
                return;

            // Random types are drawn until one is neither held nor blocked by `CanComplete`. The
            // task gets a second argument of 1 to 4, since the upper bound of `Next` is exclusive.
            int newTask = BaseGame.randgenerator.Next(GameTask.TASK_COUNT);
            while (HasTaskTypeAlready(newTask) || !CanComplete(newTask))
            {
                newTask = BaseGame.randgenerator.Next(GameTask.TASK_COUNT);
            }
            if (CanComplete(newTask))
                AddTask(new GameTask(newTask, BaseGame.randgenerator.Next(1, 5)));
        }

        private int GetCompletableTasks()
        {
            int tasksComplete = 0;
            // Counts the types from 0 to `TASK_COUNT - 1` that `CanComplete` lets through on the
            // current map.
            for (int i = 0; i < GameTask.TASK_COUNT; i++)
            {
                if (CanComplete(i))
                    tasksComplete++;
            }
            return tasksComplete;
        }

        private bool CanComplete(int tasktype)
        {
            // Types 3, 5, 6 and 8 depend on objects on the current map, type 10 never passes, and
            // every other type passes. For example, type 3 needs a trough with `CollectLevel`
            // under 50, and type 6 a beehive with `CollectLevel` over 50.
            switch (tasktype)
            {
                case 3:
                    for (int i = 0; i < GameStatePlayGame.currentMap.GameObjects.Count; i++)
                    {
                        InteractableObject inObject = GameStatePlayGame.currentMap.GameObjects[i] as InteractableObject;
                        if (inObject != null && inObject.type == InteractType.Trough && inObject.CollectLevel < 50)
                        {
                            return true;
                        }
                    }
                    return false;
                case 5:
                    for (int i = 0; i < GameStatePlayGame.currentMap.GameObjects.Count; i++)
                    {
                        InteractableObject inObject = GameStatePlayGame.currentMap.GameObjects[i] as InteractableObject;
                        if (inObject != null && inObject.type == InteractType.FarmableArea)
                        {
                            if (inObject.IsWaterRequired())
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                case 6:
                    for (int i = 0; i < GameStatePlayGame.currentMap.GameObjects.Count; i++)
                    {
                        InteractableObject inObject = GameStatePlayGame.currentMap.GameObjects[i] as InteractableObject;
                        if (inObject != null && inObject.type == InteractType.BeeHive && inObject.CollectLevel > 50)
                        {
                            return true;
                        }
                    }
                    return false;
                case 8:
                    for (int i = 0; i < GameStatePlayGame.currentMap.GameObjects.Count; i++)
                    {
                        InteractableObject inObject = GameStatePlayGame.currentMap.GameObjects[i] as InteractableObject;
                        if (inObject != null && inObject.IsRipe())
                        {
                            return true;
                        }
                    }
                    return false;
                case 10:
                    return false;
            }
            return true;
        }


        private bool HasTaskTypeAlready(int tasktype)
        {
            for (int i = 0; i < GameTasks.Count; i++)
            {
                // Compares the enum value as an int, so the argument is a raw task type number.
                if ((int)GameTasks[i].taskType == tasktype)
                    return true;
            }
            return false;
        }

        internal int GetRandomUncompletedTask()
        {
            // Returns the index of the first unfinished task in list order, or -1 when every task
            // is done or none is held.
            for (int i = 0; i < GameTasks.Count; i++)
            {
                if (!GameTasks[i].IsCompleted)
                    return i;
            }

            return -1;
        }

        internal string GetNewDayString()
        {
            return $"{CompletedTaskMoneyToCollect} Brass waiting to collect!\n{AddedTasks} new tasks added for the day";
        }

        internal bool HasTask(int v)
        {
            for (int i = 0; i < GameTasks.Count; i++)
            {
                if (GameTasks[i].taskType == TaskType.CURE_ILLNESS)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Whether a task of the type is held, for the target when one is given (-1 for any).
        /// </summary>
        internal bool HasTask(TaskType type, int targetID = -1)
        {
            return GameTasks.Exists(task => task.taskType == type && (targetID == -1 || task.TargetID == targetID));
        }

        #region Active, story, sequence, date and marriage tasks
        /// <summary>
        /// Indices of the active and story tasks in GameTasks, kept for saving by PrepForSave.
        /// </summary>
        public int ActiveTaskIndex = -1;
        public int StoryTaskIndex = -1;
        private GameTask _activeTask;
        private GameTask _storyTask;

        [System.Xml.Serialization.XmlIgnore]
        public GameTask activeTask
        {
            // Reads the saved index lazily, so after loading a save the first read brings the
            // reference back. An index outside the list gives null.
            get { return _activeTask ?? (_activeTask = ActiveTaskIndex >= 0 && ActiveTaskIndex < GameTasks.Count ? GameTasks[ActiveTaskIndex] : null); }
            // `IndexOf` gives -1 for null or for a task not in the list, so the task has to be
            // added before it is assigned here.
            set { _activeTask = value; ActiveTaskIndex = GameTasks.IndexOf(value); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public GameTask storyTask
        {
            get { return _storyTask ?? (_storyTask = StoryTaskIndex >= 0 && StoryTaskIndex < GameTasks.Count ? GameTasks[StoryTaskIndex] : null); }
            set { _storyTask = value; StoryTaskIndex = GameTasks.IndexOf(value); }
        }

        internal void SetActiveTask(GameTask task)
        {
            activeTask = task;
        }

        /// <summary>
        /// Adds a task unless the same one is held already, optionally making it the active or the
        /// story task and telling the player.
        /// </summary>
        internal void AddTask(GameTask gameTask, bool makeActive, bool isStoryTask = false, bool showPopup = false)
        {
            foreach (GameTask held in GameTasks)
            {
                // Duplicates are the same object; for a noticeboard task, one with the same
                // noticeboard task; otherwise an unfinished non-noticeboard task with the same
                // type, `UniqueID` and `Name`. A completed match doesn't block adding again.
                if (held == gameTask || (gameTask.noticeboardTask != null ? held.noticeboardTask == gameTask.noticeboardTask
                    : held.noticeboardTask == null && held.taskType == gameTask.taskType && held.UniqueID == gameTask.UniqueID && held.Name == gameTask.Name && !held.IsCompleted))
                {
                    return;
                }
            }

            gameTask.IsStoryTask = isStoryTask;
            GameTasks.Add(gameTask);
            if (isStoryTask)
            {
                // Set after the `Add` so the setter's `IndexOf` finds the task.
                storyTask = gameTask;
            }
            if (makeActive)
            {
                activeTask = gameTask;
            }
            if (showPopup)
            {
                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "New Task!", gameTask.GetFormattedDisplayText(), 3);
            }
        }

        internal void RemoveTask(GameTask task)
        {
            // Removing shifts the later entries down. For example, an active task at index 4 is at
            // 3 after index 1 goes, and the reassignments below rewrite the indices to match.
            GameTasks.Remove(task);
            if (activeTask == task)
            {
                activeTask = null;
            }
            if (storyTask == task)
            {
                storyTask = null;
            }
            // The indices of the others may have moved
            activeTask = _activeTask;
            storyTask = _storyTask;
        }

        internal void RemoveTask(int taskType)
        {
            // Only the first task of the type in list order is removed.
            GameTask task = GetTask((TaskType)taskType);
            if (task != null)
            {
                RemoveTask(task);
            }
        }

        /// <summary>
        /// Drops noticeboard, date and marriage tasks whose time has run out, after their cleanup.
        /// </summary>
        private void RemoveExpiredTasks()
        {
            // The loop runs backwards so removals don't skip entries. Completed noticeboard tasks
            // never expire here, but date and marriage tasks are dropped on expiry whether
            // completed or not.
            for (int i = GameTasks.Count - 1; i >= 0; i--)
            {
                GameTask task = GameTasks[i];
                if (task.noticeboardTask != null && !task.IsCompleted && task.noticeboardTask.HasExpired())
                {
                    // Each expired task runs its own cleanup before it leaves the list.
                    task.noticeboardTask.ExpireCleanup();
                    RemoveTask(task);
                }
                else if (task.dateTask != null && task.dateTask.HasExpired())
                {
                    task.dateTask.ExpireCleanup();
                    RemoveTask(task);
                }
                else if (task.marriageTask != null && task.marriageTask.HasExpired())
                {
                    task.marriageTask.ExpireCleanup();
                    RemoveTask(task);
                }
            }
        }

        internal GameTask GetTask(TaskType type)
        {
            // The first task of the type in list order, or null.
            return GameTasks.Find(task => task.taskType == type);
        }

        /// <summary>
        /// The noticeboard task made from the trigger, null when there is none.
        /// </summary>
        internal GameTask GetTask(NoticeboardTaskTrigger trigger)
        {
            return GameTasks.Find(task => task.noticeboardTask != null && task.noticeboardTask.TriggerUID == trigger.UID);
        }

        internal int GetActiveTasksOfType(TaskType type)
        {
            // Counts only unfinished tasks of the type.
            return GameTasks.Count(task => task.taskType == type && !task.IsCompleted);
        }

        internal int GetActiveTasksOfType(TriggerTaskType type)
        {
            return GameTasks.Count(task => task.noticeboardTask != null && task.noticeboardTask.GetTaskType() == type && !task.IsCompleted);
        }

        internal void CompleteTask(TaskType type)
        {
            // Does nothing when no task of the type is held, and completes only the first one.
            GetTask(type)?.SetComplete();
        }

        internal void CompleteTask(DateTask date)
        {
            // Completes the task that carries this date, if any.
            GameTasks.Find(task => task.dateTask == date)?.SetComplete();
        }

        internal bool IsTaskPresentAndComplete(int taskType)
        {
            // False when no task of the type is held.
            GameTask task = GetTask((TaskType)taskType);
            return task != null && task.IsCompleted;
        }

        internal void SetTaskStep(TaskType type, int step)
        {
            // Only the first task of the type gets the step.
            GameTask task = GetTask(type);
            if (task != null)
            {
                task.CurrentTaskStep = step;
            }
        }

        internal void SetLevelForTask(TaskType type, int levelID)
        {
            GameTask task = GetTask(type);
            if (task != null)
            {
                task.LevelID = levelID;
            }
        }

        internal void SetLevelForTask(int sequenceID, int levelID)
        {
            // A sequence task is found by its `UniqueID`.
            GameTask task = GetSequenceTask(sequenceID);
            if (task != null)
            {
                task.LevelID = levelID;
            }
        }

        internal GameTask GetSequenceTask(int sequenceID)
        {
            return GameTasks.Find(task => task.taskType == TaskType.SEQUENCE && task.UniqueID == sequenceID);
        }

        internal GameTask GetSequenceTask(string nameKey)
        {
            // A sequence task is found by its `Name`.
            return GameTasks.Find(task => task.taskType == TaskType.SEQUENCE && task.Name == nameKey);
        }

        internal void CompleteSequenceTask(string nameKey)
        {
            GetSequenceTask(nameKey)?.SetComplete();
        }

        internal void RemoveSequenceTask(string nameKey)
        {
            GameTask task = GetSequenceTask(nameKey);
            if (task != null)
            {
                RemoveTask(task);
            }
        }

        internal void CompleteBabyTask()
        {
            CompleteTask(TaskType.BABY);
        }

        /// <summary>
        /// The NPC's story task, from the noticeboard or the generations story; by default only an
        /// unfinished one.
        /// </summary>
        internal GameTask GetNPCStoryTask(NPCLookup npc, bool onlyUnfinished = true)
        {
            // Matches either the generations NPC or the NPC named by the noticeboard's story text.
            return GameTasks.Find(task => task.IsNPCStory && (!onlyUnfinished || !task.IsCompleted)
                && (task.GenerationsNPCID == (int)npc || (task.noticeboardTask != null && task.noticeboardTask.StoryTaskTextNPCID == (int)npc)));
        }

        /// <summary>
        /// An unfinished rescue task for the map the player is on.
        /// </summary>
        internal NoticeboardRescueTask GetRelevantRescueTask()
        {
            foreach (GameTask task in GameTasks)
            {
                // Only noticeboard tasks of the rescue kind are tried, and the first unfinished
                // one for the current map wins.
                if (!task.IsCompleted && task.TryGetNoticeboardTask(out NoticeboardRescueTask rescue) && rescue.GetMapID() == GameStatePlayGame.GetCurrentMapID())
                {
                    return rescue;
                }
            }
            return null;
        }

        internal bool HasRescueTaskForCombatLevel()
        {
            return GetRelevantRescueTask() != null;
        }

        internal List<GameTask> GetCombatTasks(CombatDungeonType dungeonType)
        {
            // Unfinished noticeboard tasks for that dungeon type.
            return GameTasks.FindAll(task => !task.IsCompleted && task.noticeboardTask != null && task.noticeboardTask.GetDungeonType() == dungeonType);
        }

        internal List<GameTask> GetCombatEliteTasks(CombatDungeonType dungeonType)
        {
            // Keeps the kill-enemies tasks flagged as witch-hunter elite.
            return GetCombatTasks(dungeonType).FindAll(task => task.noticeboardTask is NoticeboardKillEnemiesTask kill && kill.IsWitchHunterEliteTask);
        }

        internal void OnCombatCounter(CombatDungeonType dungeonType)
        {
            // These calls reach every noticeboard task, completed or not. Tasks without a
            // noticeboard task are passed over by `?.`.
            GameTasks.ForEach(task => task.noticeboardTask?.OnCombatCounter(dungeonType));
        }

        internal void OnCombatCombo(CombatDungeonType dungeonType)
        {
            GameTasks.ForEach(task => task.noticeboardTask?.OnCombatCombo(dungeonType));
        }

        internal void OnCompetitionFinished(AnnualCompetitionType type, List<CompetitionResult> results)
        {
            GameTasks.ForEach(task => task.noticeboardTask?.OnCompetitionFinished(type, results));
        }

        internal void OnDateFinished(ScriptSimBase sim)
        {
            GameTasks.ForEach(task => task.noticeboardTask?.OnDateFinished(sim));
        }

        internal void MadeBlacksmithItem(PickupableObject result)
        {
            GameTasks.ForEach(task => task.noticeboardTask?.CraftedItem(result));
        }

        /// <summary>
        /// The illness quest waits on the cure being mixed while on its third step.
        /// </summary>
        internal bool IsIllnessCraftCureRequired()
        {
            GameTask task = GetTask(TaskType.CURE_ILLNESS);
            return task != null && !task.IsCompleted && task.CurrentTaskStep == 3;
        }

        internal DateTask GetDateTask(int simID)
        {
            // The date task with that NPC, or null.
            return GameTasks.Find(task => task.dateTask != null && task.dateTask.NPC_ID == simID)?.dateTask;
        }

        internal void RemoveDate(DateTask date)
        {
            GameTask task = GameTasks.Find(held => held.dateTask == date);
            if (task != null)
            {
                RemoveTask(task);
            }
        }

        internal bool HasDateOnDay(IngameTime day)
        {
            // Dates without a `TimeLimit` are passed over.
            return GameTasks.Exists(task => task.dateTask != null && task.dateTask.TimeLimit != null && task.dateTask.TimeLimit.MatchesDate(day));
        }

        /// <summary>
        /// The calendar line for a day of this season: who the date is with, or empty.
        /// </summary>
        internal string GetDateForCalendar(int day)
        {
            // The day must fall in the current season and year.
            GameTask task = GameTasks.Find(held => held.dateTask != null && held.dateTask.TimeLimit != null && held.dateTask.TimeLimit.Day == day
                && held.dateTask.TimeLimit.Season == GameStatePlayGame.CURRENT_SEASON && held.dateTask.TimeLimit.Year == GameStatePlayGame.CURRENT_YEAR);
            return task != null ? task.dateTask.GetDisplayText() : "";
        }

        internal MarriageTask GetMarriageTask(int simID)
        {
            // The marriage task with that NPC, or null.
            return GameTasks.Find(task => task.marriageTask != null && task.marriageTask.NPC_ID == simID)?.marriageTask;
        }

        internal void RemoveMarriage(MarriageTask marriage)
        {
            GameTask task = GameTasks.Find(held => held.marriageTask == marriage);
            if (task != null)
            {
                RemoveTask(task);
            }
        }

        private MarriageTask GetMarriage()
        {
            // Only the first marriage task in list order is looked at by the marriage checks
            // below.
            return GameTasks.Find(task => task.marriageTask != null)?.marriageTask;
        }

        internal bool CanGiveBindingBand()
        {
            // False when there is no marriage task.
            return GetMarriage()?.IsReadyToReceiveBindingBand() ?? false;
        }

        /// <summary>
        /// Accepting the band moves the marriage task on a step.
        /// </summary>
        internal bool ShouldGiveBindingBand()
        {
            return GetMarriage()?.IsMarriageOfferingAccepted() ?? false;
        }

        internal bool IsMarriageTime()
        {
            return GetMarriage()?.IsMarriageTime() ?? false;
        }

        internal int GetMarriagePartnerCharacterID()
        {
            // -1 when there is no marriage task.
            return GetMarriage()?.NPC_ID ?? -1;
        }

        /// <summary>
        /// True while the player is out on a date at a place with the sim, or on the sim's marriage
        /// step.
        /// </summary>
        internal bool IsMarriageVisitPlaceTime(int simID)
        {
            DateTask date = GetDateTask(simID);
            // A date in progress at its visit-place step is checked first, then a marriage task
            // that involves the sim.
            if (date != null && date.InProgress && date.GetCurrentDateStep() == DateOption.VISIT_PLACE)
            {
                return true;
            }
            MarriageTask marriage = GetMarriageTask(simID);
            return marriage != null && marriage.InvolvesNPC(simID);
        }

        /// <summary>
        /// True when a task has the sim following the player: a noticeboard task's follower or a
        /// date in progress.
        /// </summary>
        internal bool PlayerTaskNeedsSimToFollow(ScriptSimBase sim)
        {
            // Finished tasks never ask a sim to follow.
            return GameTasks.Exists(task => !task.IsCompleted && ((task.noticeboardTask != null && task.noticeboardTask.SimFollow && task.noticeboardTask.SimFollowID == sim.UniqueID)
                || (task.dateTask != null && task.dateTask.InProgress && task.dateTask.NPC_ID == sim.UniqueID)));
        }

        /// <summary>
        /// The text key of the gossip the sim has about an unfinished favour done for them, or null.
        /// </summary>
        internal string GetKeyForSpecialTaskGossip(ScriptSimBase sim)
        {
            GameTask task = GameTasks.Find(held => !held.IsCompleted && held.NPCFavourToAffect == sim.UniqueID);
            string key = task != null ? "Chat_SpecialTask_" + task.taskType : null;
            // The key is built from the task type's enum name and returned only when that text
            // exists.
            return key != null && TextManager.DoesTextExist(key) ? key : null;
        }

        /// <summary>
        /// Records which tasks are active and hands the tasks to the save data.
        /// </summary>
        internal void PrepForSave()
        {
            // Indices are refreshed before saving because `GameTasks` can change without going
            // through the setters, as in `RewardAndClearTasksForDay`.
            ActiveTaskIndex = GameTasks.IndexOf(activeTask);
            StoryTaskIndex = GameTasks.IndexOf(storyTask);
            // The save data gets a reference to this manager itself.
            GameStatePlayGame.saveData.PlayerData.PlayerTasks = this;
        }
        #endregion
    }
}
