/*
 * Adds one enemy type with its kill count to a kill-enemies task and sets whether the legendary
 * sword is required; other task kinds throw.
 */
using System;
using MonoProtoFramework;
using TopDownEditor.Combat;

namespace TopDownEditor
{
	public class TriggerDetailKilledEnemy : TriggerDetailBase
	{
		public CombatEntityType EnemyType = CombatEntityType.Dummy;

		/// <summary>
		/// Counter marks 1 to 100 as the range for this value.
		/// </summary>
		[Counter(1, 100)]
		public int Quantity = 1;

		public bool NeedsLegendarySword;

		internal override void AdjustTask(NoticeboardTask task)
		{
			NoticeboardKillEnemiesTask noticeboardKillEnemiesTask = task as NoticeboardKillEnemiesTask;
			if (noticeboardKillEnemiesTask != null)
			{
				// Max and Remaining both start at Quantity, so a quantity of 3 adds an item
				// needing 3 kills with 3 still left.
				noticeboardKillEnemiesTask.Items.Add(new KillEnemiesTaskItem{EnemyType = this.EnemyType, Max = this.Quantity, Remaining = this.Quantity});
				// This is a plain assignment: if several details touch the same task, the last one
				// applied decides the flag.
				noticeboardKillEnemiesTask.NeedsLegendarySword = this.NeedsLegendarySword;
				return;
			}

			throw new Exception();
		}

		internal override string GetDisplayInfo()
		{
			return string.Format("Kill {0} x{1}", this.EnemyType, this.Quantity);
		}
	}
}
