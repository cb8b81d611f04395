/*
 * Copies an hour window onto a visit-level-during-event task, its only accepted type; anything
 * else throws a bare Exception.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerDetailHourRange : TriggerDetailBase
    {
        /// <summary>
        /// Start and End are copied unchecked, so their order and range are whatever the editor
        /// set.
        /// </summary>
        public int Start;
        public int End;

        internal override void AdjustTask(NoticeboardTask task)
        {
            if (task is NoticeboardVisitLevelDuringEventTask)
            {
                NoticeboardVisitLevelDuringEventTask t = task as NoticeboardVisitLevelDuringEventTask;
                t.StartHour = Start;
                t.EndHour = End;
            }
            else
            {
                throw new Exception();
            }
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Between the hours of {0} to {1}", Start, End);
        }
    }
}
