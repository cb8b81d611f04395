/*
 * Completes a noticeboard task once a chosen sim works in one of the player's shops. Each Update
 * scans every worker of every owned shop and sets Completed at the first worker whose LinkedNPC
 * has a UniqueID equal to SimID. TriggerDetailHireSim fills SimID from its editor field.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class NoticeboardHireSimTask : NoticeboardTask
    {
        public int SimID = 8;

        public NoticeboardHireSimTask() : base() { }
        public NoticeboardHireSimTask(int triggerUID) : base(triggerUID) { }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.HireSim;
        }

        internal override void LogTaskComplete()
        {

        }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        internal override void Update()
        {
            // The scan repeats on every Update until a match is found. It returns at the first
            // match, so the remaining shops are skipped.
            for (int i = 0; i < GameStatePlayGame.player.OwnedShops.Count; i++)
            {
                for (int a = 0; a < GameStatePlayGame.player.OwnedShops[i].Workers.Count; a++)
                {
                    if (GameStatePlayGame.player.OwnedShops[i].Workers[a].LinkedNPC.UniqueID == SimID)
                    {
                        Completed = true;
                        return;
                    }
                }
            }
        }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
