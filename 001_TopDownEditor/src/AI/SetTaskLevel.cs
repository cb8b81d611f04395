/*
 * Assigns a level to one of the player's tasks, picking the task from the owning tree's
 * LegacyMappingID, and always reports Success.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class SetTaskLevel : Behaviour
	{
		public SetTaskLevel.BehaviourData Data;

		public SetTaskLevel(BehaviourTree tree, SetTaskLevel.BehaviourData data) : base(tree, BehaviourType.SetTaskLevel, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			int legacyMappingID = Tree.BaseData.LegacyMappingID;
			// Two mapping IDs are translated to named task types: 1 selects GET_SICKLE and 6
			// selects CURE_ILLNESS. Any other ID, such as 4, goes through as a raw number to the
			// int overload.
			if (legacyMappingID == 1)
			{
				GameStatePlayGame.player.ptm.SetLevelForTask(TaskType.GET_SICKLE, Data.LevelID);
			}
			else if (legacyMappingID == 6)
			{
				GameStatePlayGame.player.ptm.SetLevelForTask(TaskType.CURE_ILLNESS, Data.LevelID);
			}
			else
			{
				GameStatePlayGame.player.ptm.SetLevelForTask(legacyMappingID, Data.LevelID);
			}
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			[Level]
			public int LevelID;

			public BehaviourData() : base(BehaviourType.SetTaskLevel)
			{
			}
		}
	}
}
