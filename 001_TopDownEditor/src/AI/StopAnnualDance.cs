/*
 * Stops the annual dance selected by DanceType through AnnualDanceManager and always reports
 * Success.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class StopAnnualDance : Behaviour
	{
		public StopAnnualDance.BehaviourData Data;

		public StopAnnualDance(BehaviourTree tree, StopAnnualDance.BehaviourData data) : base(tree, BehaviourType.StopAnnualDance, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			AnnualDanceManager.Stop(Data.DanceType);
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("Which dance to start.")]
			public AnnualDanceType DanceType;

			public BehaviourData() : base(BehaviourType.StopAnnualDance)
			{
			}
		}
	}
}
