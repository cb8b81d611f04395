/*
 * Adds one mining goal, made of an item type, a count and a dialogue key, to a mine task. It then
 * passes the follower flag to SetTaskSimFollower with -1 as the last argument.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
	public class TriggerDetailMine : TriggerDetailBase
	{
		[Item]
		public int ItemID = 1;

		[Counter(1, 100)]
		public int Quantity;

		public string DialogueKey = "";

		public bool CheckTargetSimFollower;

		internal override void AdjustTask(NoticeboardTask task)
		{
			NoticeboardMineTask noticeboardMineTask = task as NoticeboardMineTask;
			if (noticeboardMineTask != null)
			{
				noticeboardMineTask.Items.Add(new NoticeboardMineTaskItem
				{
					ItemType = (ItemLookup)this.ItemID,
					Remaining = this.Quantity,
					DialogueKey = this.DialogueKey
				});
				this.SetTaskSimFollower(noticeboardMineTask, this.CheckTargetSimFollower, -1);
				return;
			}

			throw new Exception();
		}

		internal override string GetDisplayInfo()
		{
			// The item name is read from LootManager.FullItemLookup, indexed by ItemID.
			return string.Format("Mine {0} x{1}", LootManager.FullItemLookup[this.ItemID].Name, this.Quantity);
		}
	}
}
