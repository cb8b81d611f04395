/*
 * Puts a lost-item task on a random level from the editor-chosen region, passed as an int region
 * index; any other task type throws a bare Exception.
 */
using System;

namespace TopDownEditor
{
    public class TriggerDetailRegion : TriggerDetailBase
    {
        public RegionRep region;

        internal override void AdjustTask(NoticeboardTask task)
        {
            if (task is NoticeboardLostItemTask)
            {
                NoticeboardLostItemTask lost = task as NoticeboardLostItemTask;
                // A new level is drawn on each call.
                lost.LevelID = GameStatePlayGame.GetRandomLevelInRegion((int)region);
            }
            else
            {
                throw new Exception();
            }           
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Region involved is {0}", region);
        }
    }
}
