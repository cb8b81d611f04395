using System.Linq;
using TopDownEditor;
using Xunit;
using static Tests.GameDriver;

namespace Tests.GameProgram
{
    /// <summary>
    /// The player's daily tasks from the season's rota, on an empty map; the game is started
    /// (on its menu) as GameStatePlayGame's statics need it.
    /// </summary>
    [Collection("Games")]
    public class PlayerTaskTests
    {
        [Fact]
        public void LastDayOfTheSeasonGetsItsRotaTasks()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                driver.Frames(3);
                int day = GameStatePlayGame.CURRENT_DAY;
                TopDownMap map = GameStatePlayGame.currentMap;
                try
                {
                    GameStatePlayGame.CURRENT_DAY = GameStatePlayGame.DAYS_IN_SEASON;
                    GameStatePlayGame.currentMap = new TopDownMap();
                    PlayerTaskManager tasks = new PlayerTaskManager();
                    tasks.SetupTasksForDay();
                    // Day 20's rota: feed pigs, cat and dog, make a recipe; and the week's seeds task.
                    Assert.Equal(new[] { TaskType.MAKE_RECIPE, TaskType.FEED_DOG, TaskType.FEED_CAT, TaskType.FEED_PIGS, TaskType.PLANT_N_HARVEST },
                        tasks.GameTasks.Select(task => task.taskType));
                }
                finally
                {
                    GameStatePlayGame.CURRENT_DAY = day;
                    GameStatePlayGame.currentMap = map;
                }
            }
        }
    }
}
