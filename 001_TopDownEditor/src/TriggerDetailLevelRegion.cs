/*
 * Fixes a lost-item task to a level and a named region within it. Any other task type throws.
 */
using System;

namespace TopDownEditor
{
    public class TriggerDetailLevelRegion : TriggerDetailBase
    {
        public LevelLookup Level;
        public string LevelRegionName;

        internal override string GetDisplayInfo()
        {
            return string.Format("Level region {0} in {1}", LevelRegionName, Level);
        }

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardLostItemTask lostItem = task as NoticeboardLostItemTask;
            if (lostItem != null)
            {
                // Setting LevelID here means CreateTask does not replace it with a random level in
                // the region, because that only happens while LevelID is still -1.
                lostItem.LevelID = (int)Level;
                lostItem.LevelRegionName = LevelRegionName;
            }
            else
            {
                throw new Exception();
            }
        }
    }
}
