/*
 * Sets which game to play on a play-game task and forwards the task-giver follower flag to
 * SetTaskSimFollower; any other task kind throws.
 */
using System;

namespace TopDownEditor
{
	public class TriggerDetailPlayGame : TriggerDetailBase
	{
		public PlayGameType PlayGameType;

		public bool CheckTaskGiverFollower;

		internal override string GetDisplayInfo()
		{
			return string.Format("Play a game of {0}", this.PlayGameType);
		}

		internal override void AdjustTask(NoticeboardTask task)
		{
			NoticeboardPlayGameTask noticeboardPlayGameTask = task as NoticeboardPlayGameTask;
			if (noticeboardPlayGameTask != null)
			{
				noticeboardPlayGameTask.PlayGameType = this.PlayGameType;
				// This is called after the game type is set, with -1 as the final argument, as in
				// the mine trigger.
				this.SetTaskSimFollower(noticeboardPlayGameTask, this.CheckTaskGiverFollower, -1);
				return;
			}

			throw new Exception();
		}
	}
}
