/*
 * Adds a pickup-type request to a request task, and FitsDetail tests items against that exact
 * pickup type.
 */
using System;

namespace TopDownEditor
{
	public class TriggerDetailMatchesPickupType : TriggerDetailBase
	{
		public PickupType PickupType;

		internal override void AdjustTask(NoticeboardTask task)
		{
			NoticeboardRequestTask noticeboardRequestTask = task as NoticeboardRequestTask;
			if (noticeboardRequestTask != null)
			{
				noticeboardRequestTask.requests.Add(new ItemRequest{PickupType = this.PickupType});
				return;
			}

			throw new Exception();
		}

		protected override bool FitsDetail(int i)
		{
			// The index i points into LootManager.EAItems. An item qualifies only when the player
			// has found it, it is suitable as a wanted item, and it has exactly this pickup type.
			return GameStatePlayGame.saveData.PlayerData.ItemsFound.Contains(LootManager.EAItems[i].UniqueID) && LootManager.EAItems[i].IsSuitableWantedItem() && LootManager.EAItems[i].typeOfPickup == this.PickupType;
		}

		internal override string GetDisplayInfo()
		{
			return string.Format("Player needs to find item type {0}", this.PickupType);
		}
	}
}
