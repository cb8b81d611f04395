/*
 * Turns a kill-elite trigger into a single kill target on a kill-enemies task. It picks one random
 * elite type from those that spawn in the configured dungeon, and it also reports that dungeon
 * through GetDungeonType.
 */
using System;
using MonoProtoFramework;
using TopDownEditor.Combat;

namespace TopDownEditor
{
	public class TriggerDetailKillEliteMonster : TriggerDetailBase
	{
		public CombatDungeonType DungeonType;

		internal override void AdjustTask(NoticeboardTask task)
		{
			NoticeboardKillEnemiesTask noticeboardKillEnemiesTask = task as NoticeboardKillEnemiesTask;
			if (noticeboardKillEnemiesTask != null)
			{
				// The list comes from the global object pool and is handed back once the random
				// pick is made.
				var eliteTypesForDungeon = CombatData.GetEliteSpawnsForDungeon(DungeonType);

				// The elite flag mirrors the task's own witch hunter flag.
				noticeboardKillEnemiesTask.IsWitchHunterEliteTask = task.IsWitchHunterTask;
				noticeboardKillEnemiesTask.DungeonType = DungeonType;
				noticeboardKillEnemiesTask.Items.Add(new KillEnemiesTaskItem {
					EnemyType = eliteTypesForDungeon.GetRandomItem(), Max = 1, Remaining = 1
				});
				GlobalObjectPool.Return(eliteTypesForDungeon);
				return;
			}

			throw new Exception();
		}

		internal override string GetDisplayInfo()
		{
			return string.Format("Kill an elite in the {0} dungeon.", this.DungeonType);
		}

		public override CombatDungeonType? GetDungeonType()
		{
			return this.DungeonType;
		}
	}
}
