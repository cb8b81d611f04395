/*
 * Adds a fake note to a region's noticeboard. It fetches the task list for the configured region,
 * builds a NoticeboardFakeTask whose heading and description are resolved from text keys, and
 * inserts it at a random position. A region that returns no list reports Failure.
 */
using System.Collections.Generic;
using MonoProtoFramework;
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class SetupNoticeboardNote : Behaviour
	{
		public SetupNoticeboardNote.BehaviourData Data;

		public SetupNoticeboardNote(BehaviourTree tree, SetupNoticeboardNote.BehaviourData data) : base(tree, BehaviourType.SetupNoticeboardNote, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			List<NoticeboardTask> tasksForNoticeboard = GameStatePlayGame.GetTasksForNoticeboard(Data.Region);
			if (tasksForNoticeboard == null)
			{
				return BehaviourStatus.Failure;
			}
			// The insert index comes from randgenerator.Next(Count). With four entries and a draw
			// of 2, the note becomes the third entry and the later entries move up by one.
			tasksForNoticeboard.Insert(BaseGame.randgenerator.Next(tasksForNoticeboard.Count), new NoticeboardFakeTask
			{
				Description = TextManager.Get(Data.Details, null),
				NoticeboardText = TextManager.Get(Data.Heading, null),
				Text = "N/A",
				worldEventType = WorldEventType.NONE
			});
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("Text key for heading")]
			[TextAttribute]
			public string Heading;

			[EditorTooltip("Text key for details")]
			[TextAttribute]
			public string Details;

			public RegionRep Region;

			public BehaviourData() : base(BehaviourType.SetupNoticeboardNote)
			{
			}
		}
	}
}
