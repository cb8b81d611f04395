/*
 * Adds an item-filter request to a request task. Through FitsDetail it also tells whether the
 * entry at a given index in LootManager.EAItems matches that filter.
 */
using System;

namespace TopDownEditor
{
	public class TriggerDetailMatchesItemFilter : TriggerDetailBase
	{
		public FilterForItems FilterForItems = FilterForItems.FRUITNVEG;

		internal override void AdjustTask(NoticeboardTask task)
		{
			NoticeboardRequestTask noticeboardRequestTask = task as NoticeboardRequestTask;
			if (noticeboardRequestTask != null)
			{
				noticeboardRequestTask.requests.Add(new ItemRequest{ItemFilter = this.FilterForItems});
				return;
			}

			throw new Exception();
		}

		protected override bool FitsDetail(int i)
		{
			// An item fits only if the player has already found it, it counts as a suitable wanted
			// item, and it passes the inventory filter. The checks short-circuit left to right, so
			// the filter is tested last.
			return GameStatePlayGame.saveData.PlayerData.ItemsFound.Contains(LootManager.EAItems[i].UniqueID) && LootManager.EAItems[i].IsSuitableWantedItem() && Component_Inventory.MatchesFilter(LootManager.EAItems[i], this.FilterForItems, false);
		}

		internal override string GetDisplayInfo()
		{
			return string.Format("Player needs to find item type {0}", this.FilterForItems);
		}
	}
}
