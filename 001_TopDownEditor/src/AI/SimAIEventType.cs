/*
 * Declares the enumerations the AI layer is built from: event kinds, node run states, node kinds
 * and their categories, and the option sets that single node kinds take, such as comparison
 * operators, spawn and teleport modes and list element types. None of them sets an explicit value,
 * so each member's number is its position counted from zero. Reordering, inserting or removing
 * anywhere but the end renumbers every member after that point. The first member of each enum is
 * also what a default-initialised field of that type holds.
 */
namespace TopDownEditor.AI
{
	//************************************************
	// AI Events
	//************************************************
	public enum AIEventType
	{
		/// <summary>
		/// None is 0, so an AIEventType field that was never assigned reads as None rather than as
		/// a real event.
		/// </summary>
		None,
		DayChanged,
		HourChanged,
		RouteFailed,
		OnEnterLevel,
		OnEventBegin,
		OnBrounieOffering,
		OnGoddessOffering,
		OnTreeBegin,
		OnLetterRead,
		OnSimHitBySlingshot,
		OnSimSayLine
	}

	//************************************************
	// Behaviour Control
	//************************************************
	public enum BehaviourStatus
	{
		/// <summary>
		/// Startup is 0, the value of a freshly defaulted status; InProgress, Success and Failure
		/// follow as 1, 2 and 3.
		/// </summary>
		Startup,
		InProgress,
		Success,
		Failure
	}

	//************************************************
	// Behaviour Types
	//************************************************
	public enum BehaviourType
	{
		/// <summary>
		/// Chooser is 0 and each later member is one more than the one above it, and blank lines do
		/// not change that; CutsceneJustFinished is 114, IsPlayerInTrigger after the gap is 115,
		/// and PlayerHasLetter, the last, is 182.
		/// </summary>
		Chooser,
		IsPickupableObjectWithinDistance,
		EventListener,
		GoToPickupableObject,
		GoToPosition,
		AlwaysTrue,
		GoToPlayer,
		GivePickupableObjectToPlayer,
		RemovePickupableObjectFromMap,
		Any,
		And,
		IsHungry,
		Not,
		EatPickupableObject,
		IsLevelMarkerWithinDistance,
		GoToLevelMarker,
		IsPlayerWithinDistance,
		WaitUntil,
		IsSleepy,
		IsHour,
		CompareVariableInt,
		CreatePickupableObject,
		SetTreeSim,
		CreateTempSim,
		RemoveTempSim,
		SetTreeSimAsVariable,
		IsYear,
		IsSeason,
		SetVariableInt,
		IsDate,
		IsPlayerMode,
		SendPlayerLetter,
		SimSayLine,
		SimJustTalked,
		GivePlayerItem,
		EndScriptedEvent,
		WasSimGifted,
		DetectedEvent,
		PlayerHasItem,
		IsCurrentLevel,
		IsSimFriendshipRating,
		IsSandbox,
		WasLetterRead,
		IsSimThingToSay,
		AddCalendarEvent,
		AddPlayerTask,
		AddPlayerSequenceTask,
		AddPlayerMoney,
		ChangeExitState,
		SimAutoTalk,
		ClearSimLines,
		ClearNPCRoutineOverride,
		CompletePlayerSequenceTask,
		CompletePlayerTask,
		GiveFamilySecretCode,
		RemoveNoticeboardNote,
		RemovePlayerSequenceTask,
		RemovePlayerTask,
		SetPlayerBlacksmithApprentice,
		OverrideNPCRoutine,
		SetTaskLevel,
		UpdatePlayerTask,
		UnlockAbility,
		SetupNoticeboardNote,
		IsFollowingPlayer,
		Wait,
		IsAnimalOwnedByPlayer,
		ExitLevel,
		SetSimCanInteract,
		IsRouteFailed,
		Parallel,
		CompareVariableBool,
		SetVariableBool,
		AlwaysFalse,
		LoopUntil,
		AddPickupableObjectToMap,
		SetSimPositionVariable,
		IsDay,
		AddVariableInt,
		/// <summary>
		/// The DEPRECATED_ entries still hold their slots, so every member after them keeps its
		/// number; deleting one would shift all later values down by one.
		/// </summary>
		DEPRECATED_CompareSharedVariableInt,
		DEPRECATED_SetSharedVariableInt,
		ResetTree,
		IsGoddessOfferingActive,
		ToggleAnnualCompetition,
		ToggleEventWeather,
		IsAnnualCompetitionActive,
		IsPickupableObjectType,
		IsPickupableObjectRating,
		IsCompetitionPlayerEntryComplete,
		StartCutscene,
		ShowPopup,
		SetVariableAnnualCompetitionTheme,
		ShowCompetitionThemePopup,
		SetVariableTempSim,
		SetSpecialDialogueKey,
		SetRandomInt,
		IsCompetitionCompleteValid,
		IsAnimalType,
		CreatePermanentSim,
		TeleportToLevel,
		CancelParallel,
		SetRandomPlayerPickupableObject,
		RemovePlayerPickupableObject,
		RemovePermanentSim,
		StopSimMovement,
		PlaySimAnimation,
		SetSimStopByPlayerTarget,
		SetPlayerMovementLocked,
		LoopXTimes,
		AddVariableToList,
		GetVariableFromList,
		ListIsEmpty,
		RandomWander,
		CanSeePlayer,
		CutsceneJustFinished,

		IsPlayerInTrigger,
		SetSimSpeedBoost,
		IsNPCWithinDistance,
		IsTimerElapsed,
		ResetTimer,
		IsGhostVisible,
		SetGrandmasterRepGoalActive,
		IsGrandmasterRepGoalComplete,
		UpdatePlayerSequenceTask,
		SetSiblingHiddenState,
		IsTaskActive,
		SimScriptedBehaviour,
		GivePlayerBook,
		AddEventCountToVariableInt,
		IsSimWithoutLines,
		RemoveSimLineToSay,
		SetPlayerSequenceTaskKey,
		OpenLevelExit,
		DEPRECATED_CanDDLSpawn,
		GiveMoneyReward,
		GiveFriendshipReward,
		SetFairweatherText,
		IsTaskOnStep,
		SetContextDialogueStoryKey,
		/// <summary>
		/// The two Reserved entries likewise occupy positions in the sequence, and appending new
		/// node kinds at the end leaves every existing number where it is.
		/// </summary>
		ReservedAlnenix9,
		ReservedAlnenix10,
		SetVariableString,
		CompareVariableString,
		SetVariableRegionList,
		SetVariableRegion,
		TeleportPlayer,
		IsInLanternLight,
		IsDark,
		TempSimExists,
		SetScriptedEventActive,
		IsNight,
		IsEveryXWeeks,
		IsScriptedEventActive,
		IsPlayerInLevelRegion,
		IsSimInLevelRegion,
		Branch,
		CompleteAchievement,
		SetCanTalk,
		PlayerHasSkill,
		AddDeathTax,
		IsNPCStoryTaskActive,
		CompleteNPCStoryTask,
		AddRescueRoomTask,
		IsNPCStoryComplete,
		IsSimInLevel,
		SetSimBehaviourTree,
		RandomBranch,
		Function,
		RunFunction,
		ParticipatedInEvent,
		ShowDeathTaxPopup,
		IsAnnualDanceActive,
		StartAnnualDance,
		StopAnnualDance,
		SetSimActive,
		SetSimGhost,
		PlayTempMusic,
		StopTempMusic,
		CheckSpecialCondition,
		ScriptedEventTrigger,
		ScareSimsAround,
		IsSimIntersectingPlayer,
		PlayerHasLetter
	}

	//************************************************
	// Behaviour type category
	//************************************************
	public enum BehaviourCategoryType
	{

		Condition,
		Action,
		Variable,
		FlowControl,
		Tree
	}

	//************************************************
	// IsCompareVariableInt Enums
	//************************************************
	public enum CompareVariableType
	{
		/// <summary>
		/// This order differs from ValueComparison in General.cs, so casting between the two by
		/// number misaligns them; LessThan is 1 here, and 1 cast to ValueComparison is
		/// Greater_Than.
		/// </summary>
		EqualTo,
		LessThan,
		LessThanOrEqualTo,
		GreaterThan,
		GreaterThanOrEqualTo
	}

	//************************************************
	// SetCreateSim Enums
	//************************************************
	public enum CreateSimType
	{
		TypeString,
		RandomNPC
	}

	//************************************************
	// GoToPlayer Enums
	//************************************************
	public enum GoToPlayerMode
	{
		AnySurrounding,
		SameTile,
		AnyInfront,
		AnyBehind,
		SteerTowards
	}

	//************************************************
	// SimpleBehaviourListVariable Enums
	//************************************************
	public enum ListVariableType
	{
		/// <summary>
		/// The trailing comma after PickupableObject is legal C# and adds no member; the three
		/// values are 0, 1 and 2.
		/// </summary>
		Int,
		LevelRegion,
		PickupableObject,
	}

	//************************************************
	// IsPickupableObjectMode
	//************************************************
	public enum PickupableObjectMode
	{
		ObjectLookup,
		FilterForItems
	}

	//************************************************
	// PlayerSequenceTaskThatterwayType
	//************************************************
	public enum PlayerSequenceTaskThatterwayType
	{
		None,
		TargetSimMailbox,
		PlayerJournal
	}

	//************************************************
	// ScriptedEventTriggerType
	//************************************************
	public enum ScriptedEventTriggerType
	{
		/// <summary>
		/// With a single member, LuckyStar is 0 and is also the default of any unassigned field of
		/// this type, so an unset trigger type has the same value as LuckyStar.
		/// </summary>
		LuckyStar
	}

	//************************************************
	// Spawning Enums
	//************************************************
	public enum SpawnSimType
	{
		Position,
		Region,
		Player
	}

	public enum TempSimSearchType
	{
		UniqueID
	}

	public enum TeleportPlayerType
	{
		Position,
		TilePosition,
		Region
	}
	public enum TeleportToLevelType
	{
		/// <summary>
		/// UseNearestEntry is 0, the value when no type has been set.
		/// </summary>
		UseNearestEntry,
		RandomOffCamera
	}
}
