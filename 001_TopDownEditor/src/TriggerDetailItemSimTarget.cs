/*
 * Copies one configured sim ID onto whichever of five noticeboard task kinds it is applied to.
 * Request, item-wanted and date tasks take it as their SimID, while mine and go-to-regions tasks
 * take it as SimFollowID. Any other task kind makes AdjustTask throw.
 */
using System;

namespace TopDownEditor
{
	public class TriggerDetailItemSimTarget : TriggerDetailBase
	{
		[NPC]
		public int SimID = 8;

		internal override void AdjustTask(NoticeboardTask task)
		{
			NoticeboardRequestTask noticeboardRequestTask = task as NoticeboardRequestTask;
			if (noticeboardRequestTask != null)
			{
				// The type checks run in order and each match returns at once, so exactly one
				// field is written per call.
				noticeboardRequestTask.SimID = this.SimID;
				return;
			}

			NoticeboardItemWantedTask noticeboardItemWantedTask = task as NoticeboardItemWantedTask;
			if (noticeboardItemWantedTask != null)
			{
				noticeboardItemWantedTask.SimID = this.SimID;
				return;
			}

			NoticeboardDateTask noticeboardDateTask = task as NoticeboardDateTask;
			if (noticeboardDateTask != null)
			{
				noticeboardDateTask.SimID = this.SimID;
				return;
			}
			
			NoticeboardMineTask noticeboardMineTask = task as NoticeboardMineTask;
			if (noticeboardMineTask != null)
			{
				// Mine tasks store the same ID in their follower field rather than a target field.
				noticeboardMineTask.SimFollowID = this.SimID;
				return;
			}
			
			NoticeboardGoToRegionsTask noticeboardGoToRegionsTask = task as NoticeboardGoToRegionsTask;
			if (noticeboardGoToRegionsTask != null)
			{
				noticeboardGoToRegionsTask.SimFollowID = this.SimID;
				return;
			}

			// Reached only when the task is none of the five handled kinds.
			throw new Exception();
		}

		internal override string GetDisplayInfo()
		{
			return string.Format("Give item to sim {0}", this.SimID);
		}
	}
}
