using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TopDownEditor;
using Xunit;
using static Tests.GameDriver;

namespace Tests.GameProgram
{
    /// <summary>
    /// The player's daily tasks from the season's rota, on an empty map; the game is started
    /// (on its menu) as GameStatePlayGame's statics need it. Then the demo's game (D on the menu,
    /// with debug on): a cutscene's weather row and a portal's lantern focus.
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

        [Fact]
        public void WeatherEventThatDoesNotRevertKeepsItsWeatherOnItsLastTick()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                driver.Frames(3);
                driver.Press(Keys.D);
                // A cutscene's weather row with full rain for ticks 0 to 10, not reverting at its
                // end, played tick by tick as the cutscene mode does: the row, then the weather.
                TimelineWeatherData row = new TimelineWeatherData();
                row.keyEvents.Add(new WeatherKeyEvent { StartTick = 0, Duration = 10, Rain = 100, Snap = true });
                for (int tick = 0; tick <= 10; tick++)
                {
                    row.Update(tick);
                    GameStatePlayGame.Weather.Update();
                }
                Assert.Equal(1f, GameStatePlayGame.Weather.RainValue);
            }
        }

        [Fact]
        public void PortalIgnoresTheMouseFocusWithoutTheDarklight()
        {
            using (GameDriver driver = new GameDriver(ProjectFolder("001_TopDownEditor"), true, () => new Game1()))
            {
                driver.Frames(3);
                driver.Press(Keys.D);
                bool focusPoint = InteractableObject.OnFocusPoint;
                bool sandbox = GameStatePlayGame.saveData.PlayerData.EnteredSandbox;
                try
                {
                    // A Tir na nOg portal just ahead of the player with the lantern's focus on it,
                    // past the sandbox (portals react on any map); the demo's player has no darklight.
                    GameStatePlayGame.saveData.PlayerData.EnteredSandbox = true;
                    InteractableObject.OnFocusPoint = true;
                    MovementComponent movement = GameStatePlayGame.player.MovementComp;
                    Point ahead = (movement.Centre + movement.FacingDirection * 20).ToPoint();
                    InteractableObject portal = new InteractableObject { type = InteractType.Teleporter, Location = new Rectangle(ahead.X - 8, ahead.Y - 8, 16, 16) };
                    portal.Init(2);
                    Assert.True(GameStatePlayGame.player.IsLanternIntersecting(portal));
                    Assert.False(GameStatePlayGame.player.HasLanternAndDarklightOn());
                    portal.Update();
                    Assert.False(portal.focusComp.Active);
                }
                finally
                {
                    InteractableObject.OnFocusPoint = focusPoint;
                    GameStatePlayGame.saveData.PlayerData.EnteredSandbox = sandbox;
                }
            }
        }
    }
}
