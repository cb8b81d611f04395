/*
 * Moves one of the player's sequence tasks to a given step, finding the task through the owning
 * tree's LegacyMappingID.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class UpdatePlayerSequenceTask : Behaviour
	{
		public UpdatePlayerSequenceTask.BehaviourData Data;

		public UpdatePlayerSequenceTask(BehaviourTree tree, UpdatePlayerSequenceTask.BehaviourData data) : base(tree, BehaviourType.UpdatePlayerSequenceTask, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			int legacyMappingID = Tree.BaseData.LegacyMappingID;
			GameTask sequenceTask = GameStatePlayGame.player.ptm.GetSequenceTask(legacyMappingID);
			// A mapping ID with no sequence task reports Failure and sets no step. Otherwise
			// NewTaskStep is written exactly as given.
			if (sequenceTask != null)
			{
				sequenceTask.CurrentTaskStep = Data.NewTaskStep;
				return BehaviourStatus.Success;
			}
			return BehaviourStatus.Failure;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			public int NewTaskStep;

			public BehaviourData() : base(BehaviourType.UpdatePlayerSequenceTask)
			{
			}
		}
	}
}
