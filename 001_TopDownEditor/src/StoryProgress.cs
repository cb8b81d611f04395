/*
 * Holds one story key for a set number of days: SetNewStoryKey stores it with an end date, and
 * UpdateStoryKeyDaily clears both once that date has passed, which makes IsValid false.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
	public class StoryProgress
	{
		public string StoryKey;
		public Birthdate LastDayForMention;

		public bool IsValid { get { return StoryKey != null; } }
		public void UpdateStoryKeyDaily()
		{
			if (LastDayForMention != null && LastDayForMention.HasPassed())
			{
				StoryKey = null;
				LastDayForMention = null;
			}
		}

		public void SetNewStoryKey(string key, int daysActive)
		{
			StoryKey = key;
			LastDayForMention = new Birthdate(daysActive);
		}
	}
}
