/*
 * Starts or stops the annual competition selected by Competition: true calls Start with null,
 * false calls Stop. It always reports Success.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class ToggleAnnualCompetition : Behaviour
	{
		public ToggleAnnualCompetition.BehaviourData Data;

		public ToggleAnnualCompetition(BehaviourTree tree, ToggleAnnualCompetition.BehaviourData data) : base(tree, BehaviourType.ToggleAnnualCompetition, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			if (Data.ToggleValue)
			{
				AnnualCompetitionManager.GetCompetition(Data.Competition).Start(null);
			}
			else
			{
				AnnualCompetitionManager.GetCompetition(Data.Competition).Stop();
			}
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("Which competition to toggle?")]
			public AnnualCompetitionType Competition;

			[EditorTooltip("True to turn the competition on, false to turn it off.")]
			public bool ToggleValue;

			public BehaviourData() : base(BehaviourType.ToggleAnnualCompetition)
			{
			}
		}
	}
}
