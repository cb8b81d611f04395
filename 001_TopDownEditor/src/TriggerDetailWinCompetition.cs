/*
 * Sets the competition type and the sim to beat on a win-competition task; other task kinds throw.
 * The sim to beat is either the NPC-picked ID, which defaults to -1, or the task's own giver.
 */
using System;

namespace TopDownEditor
{
	public class TriggerDetailWinCompetition : TriggerDetailBase
	{
		public AnnualCompetitionType CompetitionType;

		[NPC(true)]
		public int DefeatSimID = -1;

		public bool DefeatTaskGiver;

		internal override void AdjustTask(NoticeboardTask task)
		{
			NoticeboardWinCompetitionTask noticeboardWinCompetitionTask = task as NoticeboardWinCompetitionTask;
			if (noticeboardWinCompetitionTask != null)
			{
				noticeboardWinCompetitionTask.CompetitionType = this.CompetitionType;
				noticeboardWinCompetitionTask.DefeatSimID = this.DefeatSimID;
				// When the flag is set it overrides the picked ID, so a DefeatSimID of 5 with
				// DefeatTaskGiver true ends as the task giver's ID.
				if (this.DefeatTaskGiver)
				{
					noticeboardWinCompetitionTask.DefeatSimID = task.TaskGiverID;
				}
				return;
			}

			throw new Exception();
		}

		internal override string GetDisplayInfo()
		{
			return string.Format("Win the {0} competition and defeat sim ID {1}", this.CompetitionType, this.DefeatSimID);
		}
	}
}
