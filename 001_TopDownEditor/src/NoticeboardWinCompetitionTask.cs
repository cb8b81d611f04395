/*
 * Completes a noticeboard task from the results of an annual competition of the matching type.
 * OnCompetitionFinished treats each result's index in the list as its placing, so a lower index is
 * a better place. With DefeatSimID at -1 the player must be at index 0; otherwise the player must
 * appear before the target sim. Update does nothing.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class NoticeboardWinCompetitionTask : NoticeboardTask
    {
        public AnnualCompetitionType CompetitionType;

        /// <summary>
        /// The sim the player must beat. -1 means "just win".
        /// </summary>
        public int DefeatSimID = -1;

        public NoticeboardWinCompetitionTask() : base() { }
        public NoticeboardWinCompetitionTask(int triggerUID) : base(triggerUID) { }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.WinCompetition;
        }

        internal override void LogTaskComplete()
        {
        }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        internal override void OnCompetitionFinished(AnnualCompetitionType type, List<CompetitionResult> results)
        {
            if (type != CompetitionType)
                return;

            int playerPos = -1;
            int targetPos = -1;

            for (int i = 0; i < results.Count; i++)
            {
                CompetitionResult r = results[i];

                if (r.IsPlayer)
                {
                    playerPos = i;
                }
                else if (DefeatSimID != -1 && r.Sim.UniqueID == DefeatSimID)
                {
                    targetPos = i;
                }
            }

            // Nothing happens if the player is missing from the results, or if a target is
            // required but missing.
            if (playerPos == -1)
                return;

            if (DefeatSimID != -1 && targetPos == -1)
                return;

            if (DefeatSimID == -1 && playerPos == 0)
            {
                Completed = true;
                return;
            }

            // For example, the player at index 2 and the target at index 4 completes the task. The
            // player at index 4 and the target at index 2 does not.
            if (DefeatSimID != -1 && playerPos < targetPos)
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
