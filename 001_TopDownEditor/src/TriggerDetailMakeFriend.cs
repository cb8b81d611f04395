/*
 * Sets the sim to befriend on a make-friend task from the NPC-picked SimID, which defaults to 8;
 * any other task kind throws.
 */
using System;

namespace TopDownEditor
{
	public class TriggerDetailMakeFriend : TriggerDetailBase
	{
		[NPC]
		public int SimID = 8;

		internal override void AdjustTask(NoticeboardTask task)
		{
			NoticeboardMakeFriendTask noticeboardMakeFriendTask = task as NoticeboardMakeFriendTask;
			if (noticeboardMakeFriendTask != null)
			{
				noticeboardMakeFriendTask.SimID = this.SimID;
				return;
			}

			throw new Exception();
		}

		internal override string GetDisplayInfo()
		{
			return string.Format("Make friends with sim {0}", this.SimID);
		}
	}
}
