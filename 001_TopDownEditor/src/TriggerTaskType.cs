/*
 * Enumerates the kinds of trigger task and, separately, how often a trigger may fire.
 */
namespace TopDownEditor
{
	//************************************************
	// Trigger Tasks
	//************************************************
	public enum TriggerTaskType
	{
		Cook_Wanted,
		Lost_Item,
		Item_Wanted,
		Big_Request,
		Farm_Watering,
		TinkererBlacksmith,
		BuyShop,
		KillEnemies,

		PrankFamily,
		HireSim,
		GoToRegions,
		AutoComplete,

		PlayGame,
		Rescue,
		Date,
		Mine,
		FarmGrowing,
		MakeFriend,
		GiveSimItemTrait,
		BuyAllShopItems,
		WinCompetition,
		CombatCounters,
		CombatCombos,
		FindBook,

		ScriptedEvent,
		EventParticipation,
		VisitLevelDuringEvent,
		ClearWitchHunterTasks,
		AnnualDance,
		BuyFromGhostTrader,
		GoddessOffering
	}

	public enum TriggerFrequency
	{
		/// <summary>
		/// Trigger_Once is 0, so a frequency left unset reads as firing once.
		/// </summary>
		Trigger_Once,
		Trigger_Once_Till_Complete,
		Trigger_Can_Repeat
	}
}
