/*
 * Attaches a throw-item-in-water condition to the most recently added region of a go-to-regions
 * task. It copies the item ID, check type, filter, star rating and special condition onto that
 * region. Because it edits only the last region, the order in which details are applied decides
 * which region gets the condition.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
	public class TriggerDetailRegionThrowItemInWater : TriggerDetailBase
	{
		[Item]
		public int ItemID = 1;

		public CheckItemType CheckItemType;

		public FilterForItems ItemFilter;

		[Counter(1, 5)]
		public int StarRating = 1;

		public RegionThrowItemInWaterSpecialCondition SpecialCondition;

		internal override void AdjustTask(NoticeboardTask task)
		{
			NoticeboardGoToRegionsTask noticeboardGoToRegionsTask = task as NoticeboardGoToRegionsTask;
			if (noticeboardGoToRegionsTask != null)
			{
				// With no regions there is nothing to attach to, so the detail returns quietly
				// instead of throwing.
				if (noticeboardGoToRegionsTask.Regions.Count <= 0)
				{
					return;
				}
				// Only the last region changes: with three regions, the one at index 2 receives
				// the condition.
				GoToRegionsTaskItem goToRegionsTaskItem = noticeboardGoToRegionsTask.Regions[noticeboardGoToRegionsTask.Regions.Count - 1];
				goToRegionsTaskItem.ItemThrownInWaterCheckItemType = this.CheckItemType;
				goToRegionsTaskItem.ItemThrownInWaterID = this.ItemID;
				goToRegionsTaskItem.ItemThrownInWaterItemFilter = this.ItemFilter;
				goToRegionsTaskItem.ItemThrownInWaterStarRating = this.StarRating;
				goToRegionsTaskItem.ItemThrownInWaterSpecialCondition = this.SpecialCondition;
				goToRegionsTaskItem.IgnorePlayerLocation = true;
				return;
			}

			throw new Exception();
		}

		internal override string GetDisplayInfo()
		{
			return string.Format("Throw a {0}* {1} in the water.", this.StarRating, LootManager.FullItemLookup[this.ItemID].Name);
		}
	}
}
