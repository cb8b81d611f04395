/*
 * Passes the chosen home ID to the prank-family task's Load method; any other task kind throws.
 */
using System;

namespace TopDownEditor
{
	public class TriggerDetailPrankFamily : TriggerDetailBase
	{
		[Home]
		public int HomeID;

		internal override void AdjustTask(NoticeboardTask task)
		{
			NoticeboardPrankFamilyTask noticeboardPrankFamilyTask = task as NoticeboardPrankFamilyTask;
			if (noticeboardPrankFamilyTask != null)
			{
				noticeboardPrankFamilyTask.Load(this.HomeID);
				return;
			}

			throw new Exception();
		}

		internal override string GetDisplayInfo()
		{
			return string.Format("Prank family at home {0}", this.HomeID);
		}
	}
}
