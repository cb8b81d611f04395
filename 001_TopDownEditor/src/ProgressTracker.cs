using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// The test modes' view of the player's progress: every task they have with how far along it
    /// is, and the task money waiting to be collected. Up and Down move the highlight.
    /// </summary>
    internal class ProgressTracker
    {
        private const int ROW_HEIGHT = 30;
        private int selected;

        public void Update()
        {
            int count = GameStatePlayGame.player.ptm.GameTasks.Count;
            if (BaseGame.WasKeyPressed_Old(Keys.Down, false) && selected < count - 1)
            {
                selected++;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.Up, false) && selected > 0)
            {
                selected--;
            }
        }

        public void Draw(BaseGame game)
        {
            PlayerTaskManager ptm = GameStatePlayGame.player.ptm;
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White * 0.9f);
            game.DrawString("Tasks " + ptm.GetCompletedTasks() + "/" + ptm.GameTasks.Count + " complete, " + ptm.CompletedTaskMoneyToCollect + " brass to collect", new Vector2(40, 20), Color.Black);
            for (int i = 0; i < ptm.GameTasks.Count; i++)
            {
                ptm.GameTasks[i].Draw(game, 40, 60 + i * ROW_HEIGHT, i == selected);
            }
        }
    }
}
