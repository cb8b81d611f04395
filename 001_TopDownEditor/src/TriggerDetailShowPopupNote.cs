/*
 * Copies its text into the ShowPopup field of any task, with no check on the task kind.
 */
namespace TopDownEditor
{
	public class TriggerDetailShowPopupNote : TriggerDetailBase
	{
		public string Text = "";

		internal override string GetDisplayInfo()
		{
			return "Show popup text " + this.Text;
		}

		internal override void AdjustTask(NoticeboardTask task)
		{
			task.ShowPopup = this.Text;
		}
	}
}
