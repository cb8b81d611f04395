/*
 * Applies an editor-chosen level to one of two task types: a visit task takes the LevelLookup
 * value itself, a lost-item task takes it as an int ID, and any other type throws.
 */
using System;

namespace TopDownEditor
{
    public class TriggerDetailLevelLookup : TriggerDetailBase
    {
        public LevelLookup Level;

        internal override void AdjustTask(NoticeboardTask task)
        {
            if (task is NoticeboardVisitLevelDuringEventTask)
            {
                NoticeboardVisitLevelDuringEventTask visit = task as NoticeboardVisitLevelDuringEventTask;
                visit.Level = Level;
            }
            else if (task is NoticeboardLostItemTask)
            {
                NoticeboardLostItemTask lost = task as NoticeboardLostItemTask;
                // The cast stores the enum's underlying number as the level ID.
                lost.LevelID = (int)Level;
            }
            else
            {
                throw new Exception();
            }
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Level {0}", Level);
        } 
    }
}
