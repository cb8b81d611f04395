/*
 * Splits its work over two calls. Load starts the named cutscene, and Run reports InProgress for
 * as long as the game is in cutscene mode, then Success, so the tree holds at this node until the
 * cutscene ends.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class StartCutscene : Behaviour
	{
		public StartCutscene.BehaviourData Data;

		public StartCutscene(BehaviourTree tree, StartCutscene.BehaviourData data) : base(tree, BehaviourType.StartCutscene, data)
		{
			Data = data;
		}

		public override BehaviourStatus Load()
		{
			GameStatePlayGame.StartCutscene(Data.Cutscene, false);
			return BehaviourStatus.Success;
		}

		public override BehaviourStatus Run()
		{
			if (GameStatePlayGame.CutsceneMode)
			{
				return BehaviourStatus.InProgress;
			}
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("The name of the cutscene to start.")]
			public string Cutscene;

			public BehaviourData() : base(BehaviourType.StartCutscene)
			{
			}
		}
	}
}
