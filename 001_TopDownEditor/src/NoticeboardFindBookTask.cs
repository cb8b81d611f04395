/*
 * A task whose Update does nothing, so it never sets Completed itself. It tells navigation whether
 * to guide only to a region or to an exact spot, and the exact target it returns is the zero
 * vector.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class NoticeboardFindBookTask : NoticeboardTask
    {
        public int BookID;
        public bool CanRead;

        public NoticeboardFindBookTask()
        { }

        public NoticeboardFindBookTask(int triggerUID) : base(triggerUID)
        { }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.FindBook;
        }

        internal override void LogTaskComplete()
        { }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        internal override void Update()
        { }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }

        /// <summary>
        /// Returns false only when the player's current map equals the task's map. For example,
        /// task map 5 on map 5 gives false, on map 3 gives true, and an unknown map (-1) always
        /// gives true.
        /// </summary>
        internal override bool ShouldOnlyLeadToRegion()
        {
            int level = GetMapID();
            if (level == -1)
            {
                return true;
            }

            return (GameStatePlayGame.GetCurrentMapID() != level) ? true : false;
        }

        internal override Vector2 GetExactThatterwayTarget()
        {
            return Vector2.Zero;
        }
    }
}
