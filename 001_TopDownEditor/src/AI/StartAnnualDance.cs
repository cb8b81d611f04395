/*
 * Starts the annual dance selected by DanceType through AnnualDanceManager. Success is returned at
 * once, so the tree does not wait for the dance.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class StartAnnualDance : Behaviour
	{
		public StartAnnualDance.BehaviourData Data;

		public StartAnnualDance(BehaviourTree tree, StartAnnualDance.BehaviourData data) : base(tree, BehaviourType.StartAnnualDance, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			AnnualDanceManager.Start(Data.DanceType);
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("Which dance to start.")]
			public AnnualDanceType DanceType;

			public BehaviourData() : base(BehaviourType.StartAnnualDance)
			{
			}
		}
	}
}
