using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    /// <summary>
    /// Daily tasks go to the front of GameTasks and weekly ones to the back; weekly tasks stay
    /// until they are completed, daily ones are cleared every day.
    /// </summary>
    public class PlayerTaskManager
    {
        public List<GameTask> GameTasks = new List<GameTask>();
        private int CurrentWeek = -1;
        public int CompletedTaskMoneyToCollect = 0;
        private int LastDayTaskCount = 0;
        private int AddedTasks = 0;
        private List<TaskRotaDay> TaskRotaForDaysInSeason = new List<TaskRotaDay>();
        public PlayerTaskManager()
        {
            // One entry per day, indexed directly by CURRENT_DAY, so there are days 0 to 19 only;
            // a later day is out of range in AddEverydayTasks.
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

        internal void Update(EventList eventsInCurrentFrame)
        {
            for (int i = 0; i < GameTasks.Count; i++)
            {
                GameTasks[i].Update(eventsInCurrentFrame);
            }
        }

        internal void DebugCompleteTasks()
        {
            for (int i = 0; i < GameTasks.Count; i++)
            {
                GameTasks[i].DebugSetComplete();
            }
        }

        internal void DrawPinnedTasks(BaseGame game)
        {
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
            for (int i = 0; i < GameTasks.Count; i++)
            {
                if (GameTasks[i].IsCompleted)
                    count++;
            }
            return count;
        }

        internal void AddTaskOverride(GameTask gameTask)
        {
            GameTasks.Add(gameTask);
        }
        internal void AddTask(GameTask gameTask)
        {
            // A task is skipped if one of the same type is already listed or the map gives no way
            // to complete it, so the same type never appears twice through this path.
            if (!HasTaskTypeAlready(gameTask.taskType) && CanComplete(gameTask.taskType))
            {
                if (gameTask.Weekly)
                    GameTasks.Add(gameTask);
                else
                    GameTasks.Insert(0, gameTask);
            }
        }

        internal void RewardAndClearTasksForDay()
        {
            for (int i = GameTasks.Count - 1; i >= 0; i--)
            {
                // Completed tasks pay their reward, and unfinished daily tasks are dropped without
                // pay; unfinished weekly tasks carry over.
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
                // LastDayTaskCount is set here but not read anywhere in this class.
                LastDayTaskCount = GameTasks.Count;
                RewardAndClearTasksForDay();

                // Counted after clearing, so AddedTasks counts only the tasks added today, not
                // those carried over.
                int taskCountYesterday = GameTasks.Count;

                // Weekly tasks are added once per 7-day block: days 0 to 6 are week 0, day 7
                // starts week 1.
                if (CurrentWeek != GameStatePlayGame.CURRENT_DAY / 7)
                {
                    CurrentWeek = GameStatePlayGame.CURRENT_DAY / 7;

                    AddTask(new GameTask(3, 1));
                    AddTask(new GameTask(4, 1));
                    AddTask(new GameTask(6, 1));

                }
                AddEverydayTasks();

                AddedTasks = GameTasks.Count - taskCountYesterday;
            }
        }

        private void AddEverydayTasks()
        {
            // add the rest of the tasks to the everyday based on the mappings generated
            foreach (int i in TaskRotaForDaysInSeason[GameStatePlayGame.CURRENT_DAY].taskIds)
            {
                AddTask(new GameTask(i, 1));
            }
        }

        /// <summary>
        /// Unused in this class. The loop only ends once a type is found that is neither held nor
        /// blocked; the count check above is meant to leave such a type.
        /// </summary>
        private void GenerateNewTask()
        {
            int completableTasks = GetCompletableTasks();

            if (GameTasks.Count >= completableTasks)
                return;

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
            for (int i = 0; i < GameTask.TASK_COUNT; i++)
            {
                if (CanComplete(i))
                    tasksComplete++;
            }
            return tasksComplete;
        }

        /// <summary>
        /// Types not listed here can always be completed; type 10 never can, so AddTask never adds
        /// it.
        /// </summary>
        private bool CanComplete(int tasktype)
        {
            switch (tasktype)
            {
                case 3:
                    for (int i = 0; i < GameStatePlayGame.currentMap.GameObjects.Count; i++)
                    {
                        InteractableObject inObject = GameStatePlayGame.currentMap.GameObjects[i] as InteractableObject;
                        // A trough task is offered only while some trough on the current map is
                        // below 50.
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
                        // A beehive task needs a hive above 50, i.e. with something to collect.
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
                if (GameTasks[i].taskType == tasktype)
                    return true;
            }
            return false;
        }

        internal int GetRandomUncompletedTask()
        {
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

        /// <summary>
        /// The argument is ignored; this only reports whether a task of type 10 is held.
        /// </summary>
        internal bool HasTask(int v)
        {
            for (int i = 0; i < GameTasks.Count; i++)
            {
                if (GameTasks[i].taskType == 10)
                    return true;
            }

            return false;
        }
    }
}
