/*
 * A date task that completes when a date ends with the target sim, which is SimID when set and the
 * task giver otherwise. It needs no items, and Update does nothing because completion comes only
 * through OnDateFinished.
 */
using Microsoft.Xna.Framework;
using TopDownEditor.Combat;

namespace TopDownEditor
{
    /// <summary>
    /// A task requiring a sim to go on a date with the player. Not Date with a capital D.
    /// </summary>
    public class NoticeboardDateTask : NoticeboardTask
    {
        /// <summary>
        /// Example: SimID -1 and TaskGiverID 12 give 12, while SimID 7 gives 7 whatever the giver
        /// is.
        /// </summary>
        public int TargetSimID
        {
            get
            {
                if(SimID != -1)
                {
                    return SimID;
                }
                return TaskGiverID;
            }
        }
        public int SimID = -1;
        public NoticeboardDateTask()
        {

        }
        public NoticeboardDateTask(int triggerUID) : base(triggerUID) { }
        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.Date;
        }
        internal override void LogTaskComplete()
        {
        }
        internal override bool RequiresItemDelivery()
        {
            return false;
        }
        /// <summary>
        /// Dates with any other sim are ignored and leave Completed unchanged.
        /// </summary>
        internal override void OnDateFinished(ScriptSimBase sim)
        {
            if (sim.UniqueID == TargetSimID)
            {
                Completed = true;
            }
        }
        internal override void Update()
        {
        }
        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
