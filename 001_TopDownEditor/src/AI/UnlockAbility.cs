/*
 * Turns on one game feature chosen by UnlockAbility. CAT_BUYING sets the player's save-data flag
 * for buying cats, SIBLINGRPS sets a flag on GameStatePlayGame, and any other value changes
 * nothing. It always reports Success.
 */
using TopDownEditor.Editor;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class UnlockAbility : Behaviour
	{
		public UnlockAbility.BehaviourData Data;

		public UnlockAbility(BehaviourTree tree, UnlockAbility.BehaviourData data) : base(tree, BehaviourType.UnlockAbility, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			switch (Data.UnlockAbility)
			{
			case UnlockAbilityType.CAT_BUYING:
				GameStatePlayGame.saveData.PlayerData.CanBuyCats = true;
				break;
			case UnlockAbilityType.SIBLINGRPS:
				GameStatePlayGame.SiblingRPSGame = true;
				break;
			}
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("MISSING.")]
			public UnlockAbilityType UnlockAbility;

			public BehaviourData() : base(BehaviourType.UnlockAbility)
			{
			}
		}
	}
}
