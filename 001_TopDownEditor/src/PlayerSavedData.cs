/*
 * Holds one player's saved game state as public fields: looks, stats, family, animals, maps,
 * skills, mail, calendar events, gathers and many progress flags. It also offers helpers that read
 * or change that state. Most lookups scan a list in order and act on the first entry whose ID
 * matches. Many helpers reach into the static GameStatePlayGame, SimManager and SkillTreeManager
 * to create sims, raise events or read balance values. Children go from SetupForBaby or
 * SetupForTwins, which record unborn PlayerChild entries, to SpawnBabies, which turns due ones
 * into permanent NPC sims, and then to SetPlayerBasedOnChild, which makes one child the new player
 * and clears the family.
 */
using System.Collections.Generic;
using TopDownEditor.Combat.UI;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
namespace TopDownEditor
{
	/// <summary>
	/// Most reference fields start as new, empty instances, so callers can add to them straight
	/// away. larder, grandmasterProgress, GluttonTroughStock, CurrentBuff and the four
	/// CompetitionSaveData fields start null and must be checked before use.
	/// </summary>
	public class PlayerSavedData
	{
		public string Name = "Robin";

		public Gender playerGender;

		public CharacterStats characterStats = new CharacterStats();

		/// <summary>
		/// -1 means no partner, which is what HasPartner tests. Any other value is compared with a
		/// sim's UniqueID by IsPartner and looked up by GetPartner.
		/// </summary>
		public int Partner = -1;

		public Birthdate WeddingDate = new Birthdate();

		/// <summary>
		/// -1 means no choice has been made. Values 0 to 4 pick ACCURACY, BARTER, INTELLIGENCE,
		/// SPEED or STRENGTH in IsAncientSpiritStat.
		/// </summary>
		public int AncientSpiritChoice = -1;

		public NewLarder newLarder = new NewLarder();

		/// <summary>
		/// AddToLarderOverflow reuses the first entry flagged larderOverflow and adds a new entry
		/// only when none is flagged.
		/// </summary>
		public List<GatheringResult> gatheringResults = new List<GatheringResult>();

		public List<string> openLevelExits = new List<string>();

		public List<PetRecord> PetHistory = new List<PetRecord>();

		public KynseedTree KynseedTree = new KynseedTree();

		public ChatHistory ChatHistory = new ChatHistory();

		public Stock MealBreak = new Stock();

		public StoryProgress StoryProgress = new StoryProgress();

		public LoadoutSaveData CombatLoadout = new LoadoutSaveData();

		public int EquippedPendant = -1;

		public int LastOfferedQuality = 1;

		public OutstandingTax tax = new OutstandingTax();

		public bool KynseedPlanted;

		public Larder larder;

		public GrandmasterProgress grandmasterProgress;

		public NewSkillsData NewSkillsData = new NewSkillsData();

		public ShopData shopData = new ShopData();

		public Birthdate Date = new Birthdate();

		public int siblingHairColor = -1;

		public int siblingSkinColor = -1;

		public KynseedPersonInfo KynseedInfo = new KynseedPersonInfo();

		public List<int> DayReminders = new List<int>();

		/// <summary>
		/// Ten slots, indexed 0 to 9 by SetPlayerBasedOnChild, which adds each successor's gained
		/// points into the matching slot.
		/// </summary>
		public int[] PointsGained = new int[10];

		public HashSet<int> MailsFound = new HashSet<int>();

		public HashSet<int> MailsOpened = new HashSet<int>();

		public HashSet<int> ItemsFound = new HashSet<int>();

		public HashSet<int> KnownItemTraits = new HashSet<int>();

		public HashSet<int> KnownRecipes = new HashSet<int>();

		public HashSet<int> UnlockedSpecialisations = new HashSet<int>();

		public List<ShopMail> shopMails = new List<ShopMail>();

		public List<GiftMail> giftMails = new List<GiftMail>();

		/// <summary>Bags of items waiting for the player, handed over front first by UI_Sack.</summary>
		public List<Stock> sack = new List<Stock>();

		/// <summary>The spouse's routine for each day of the week, edited in the housekeeping book.</summary>
		public SimRoutine[] SpouseWeekRoutine = { new SimRoutine(), new SimRoutine(), new SimRoutine(), new SimRoutine(), new SimRoutine(), new SimRoutine(), new SimRoutine() };

		public List<CalendarEvent> KnownEvents = new List<CalendarEvent>();

		public List<MapNode> MapNodes = new List<MapNode>();

		public List<ClaimedLoot> PickedUpThings = new List<ClaimedLoot>();

		public List<RatingInfo> KnownItemRatingInfo = new List<RatingInfo>();

		public HashSet<int> PickedUpBooks = new HashSet<int>();

		/// <summary>
		/// Holds SkillID values cast to int; HasSkill casts back the same way.
		/// </summary>
		public HashSet<int> AcquiredSkills = new HashSet<int>();

		/// <summary>
		/// FindMatchForSkillProgress adds entries on demand and ClearSkillProgress removes them, so
		/// after those calls a tree ID has at most one entry.
		/// </summary>
		public List<SkillProgress> SkillProgresses = new List<SkillProgress>();

		public HashSet<int> FairweatherItems = new HashSet<int>();

		public HashSet<int> DateLocationsDiscovered = new HashSet<int>();

		public Component_Inventory Inventory = new Component_Inventory();

		public PlayerTaskManager PlayerTasks = new PlayerTaskManager();

		public ButtonSlots SavedSlots = new ButtonSlots();

		public SerializableDictionary<int, KnownNPCInfo> KnownInfo = new SerializableDictionary<int, KnownNPCInfo>();

		public HashSet<int> AcquiredInsects = new HashSet<int>();

		/// <summary>
		/// GetToolLevel adds a missing entry for any non-zero tool type the first time that type is
		/// asked for.
		/// </summary>
		public List<ToolLevel> ToolLevelling = new List<ToolLevel>();

		public List<MiniScriptedSequence> ActiveSequences = new List<MiniScriptedSequence>();

		public List<MiniScriptedSequence> PotentialSequences = new List<MiniScriptedSequence>();

		public List<MiniScriptedSequence> CompletedOrRemovedSequences = new List<MiniScriptedSequence>();

		public List<ScriptedEventProgress> EventProgress = new List<ScriptedEventProgress>();

		public HashSet<InteractType> WottyzitTypesCompleted = new HashSet<InteractType>();

		public NewLarder GluttonTroughLarder = new NewLarder();

		public List<Stock> GluttonTroughStock;

		public List<SavedAnimalInfo> Animals = new List<SavedAnimalInfo>();

		public HashSet<int> GoddessStatuePlacesVisited = new HashSet<int>();

		public HashSet<int> MonumentsVisited = new HashSet<int>();

		public HashSet<int> ShopsOwned = new HashSet<int>();

		public HashSet<int> CreatedCookingRecipes = new HashSet<int>();

		public GoddessOffering offeringData = new GoddessOffering();

		public List<GatherInfo> ActiveGathers = new List<GatherInfo>();

		/// <summary>
		/// Order matters: GetChildID reports a 1-based position, and SetupForTwins and
		/// GetLatestChild read the last entry as the newest child.
		/// </summary>
		public List<PlayerChild> Children = new List<PlayerChild>();

		public List<ItemTrait> PermanentTraits = new List<ItemTrait>();

		public bool FinishedFatherIntro;

		public bool CalendarTutorialCompleted;

		public bool MapStoneTutorialCompleted;

		public bool PowderTutorialCompleted;

		public bool CreamTutorialCompleted;

		public bool PotionTutorialCompleted;

		public bool GoddessStatueTutorialCompleted;

		public bool CanLeaveHouse;

		public bool ExplorerMasterUnlocked;

		public bool DandelionTutorialCompleted;

		public bool PottTutorialCompleted;

		public bool KynseedTreeTutorialCompleted;

		public int PlayerOuthouse;

		/// <summary>
		/// A bit mask of IntroQuestionAnswers flags, kept by AddIntroAnswer, RemoveIntroAnswer and
		/// IntroAnswerContains.
		/// </summary>
		public int PlayerIntroAnswers;

		/// <summary>
		/// Counts down by one in HandleNewHour until it reaches 0, so it works as a number of
		/// hours.
		/// </summary>
		public int InspectingCooldown;

		public bool LearntToCook;

		public bool BlacksmithApprentice;

		public bool ApothApprentice;

		public bool VirilityEffectActive;

		public int BrassCount;

		public int StoredMapID;

		public Point StoredLocation;

		/// <summary>
		/// Kept between 0 and 6 by AdjustCurseLevel and compared with CurseLevel values in
		/// IsHomeCurseActive.
		/// </summary>
		public int HomeCurseLevel;

		public bool SmithingTutorialCompleted;

		public bool CanBuyCats;

		public bool CanOpenFarmDoors;

		public bool MadeOffering;

		public bool CompletedGrottoSequence;

		public bool EnteredSandbox;

		public bool SquealTutorialDone;

		public bool CombatTutorialCompleted;

		public bool RangedTutorialCompleted;

		public int FaeOreMinedForDay;

		public bool SiblingHidden;

		public int offeringWeeksMissed;

		public int currentHairColor;

		public int siblingHead;

		public int skinColor;

		public int clothingColor1;

		public int clothingColor2;

		public int Head;

		public int ExtraStaminaOrbCount;

		public BuffEffect CurrentBuff;

		public bool IsLegacyEventProgressTransferred;

		public CompetitionSaveData BakeOffSaveData;

		public CompetitionSaveData FlowerShowSaveData;

		public CompetitionSaveData FishingCompSaveData;

		public CompetitionSaveData VegetableShowSaveData;

		/// <summary>
		/// Sets the starting base stats. SetPlayerBasedOnChild later replaces characterStats as a
		/// whole with the child's stats.
		/// </summary>
		public PlayerSavedData()
		{
			characterStats.BASE_CHARM = 4;
			characterStats.BASE_STAMINA = 9;
			characterStats.BASE_STRENGTH = 5;
			characterStats.BASE_INTELLIGENCE = 5;
			characterStats.BASE_BARTER = 4;
			characterStats.BASE_SPEED = 9;
			characterStats.BASE_ACCURACY = 6;
			characterStats.BASE_CONSTITUTION = 6;
			characterStats.BASE_TOUGHNESS = 5;
			characterStats.BASE_VIRILITY = 6;
		}

		/// <summary>
		/// Matches by substring: the first node whose Name occurs in mapName decides the result, so
		/// list order matters. For example, if a node "Wood" comes before "Woodland", a mapName of
		/// "Woodland" returns the "Wood" node's Visited flag.
		/// </summary>
		internal bool HasVisitedMap(string mapName)
		{
			foreach (MapNode item in MapNodes)
			{
				if (mapName.Contains(item.Name))
				{
					return item.Visited;
				}
			}
			return false;
		}

		/// <summary>
		/// Exact ID match. Returns the first matching node's Visited flag, and false when no node
		/// has that ID.
		/// </summary>
		internal bool HasVisitedMap(int ID)
		{
			foreach (MapNode item in MapNodes)
			{
				if (item.MapID == ID)
				{
					return item.Visited;
				}
			}
			return false;
		}

		/// <summary>
		/// All the answer's bits must be set. With PlayerIntroAnswers 5 (binary 101), an answer of
		/// 4 gives 5 &amp; 4 = 4 and returns true, while an answer of 2 gives 0 and returns false.
		/// </summary>
		public bool IntroAnswerContains(IntroQuestionAnswers answer)
		{
			return (PlayerIntroAnswers & (int)answer) == (int)answer;
		}

		internal void AddIntroAnswer(IntroQuestionAnswers answer)
		{
			PlayerIntroAnswers |= (int)answer;
		}

		/// <summary>
		/// Subtracts only when every bit of the answer is present, so the subtraction clears
		/// exactly those bits and never borrows from the others. For example, 5 minus 4 leaves 1.
		/// Removing an absent answer does nothing.
		/// </summary>
		internal void RemoveIntroAnswer(IntroQuestionAnswers answer)
		{
			if (IntroAnswerContains(answer))
			{
				PlayerIntroAnswers -= (int)answer;
			}
		}

		/// <summary>
		/// Appends a fixed starting pig record with UniqueID 1. Nothing checks Animals for that ID
		/// first, so a second call adds a second entry.
		/// </summary>
		internal void SetupTruffles()
		{
			Animals.Add(new SavedAnimalInfo
			{
				Name = "Truffles",
				UniqueID = 1,
				RecreateString = "A Pig Name:Truffles|5900,2620|None|0|0|4|4|M|0|1",
				DOB = new Birthdate(3, 3, -3)
			});
		}

		internal void CreatedRecipe(int resultItemId)
		{
			CreatedCookingRecipes.Add(resultItemId);
		}

		internal bool HasCreatedRecipe(int resultItemId)
		{
			return CreatedCookingRecipes.Contains(resultItemId);
		}

		/// <summary>
		/// The Never_Rot skill turns off only the Rotten curse, and it is read from
		/// GameStatePlayGame.saveData.PlayerData, not from this instance. Any other curse is active
		/// once HomeCurseLevel reaches that curse's numeric value.
		/// </summary>
		public bool IsHomeCurseActive(CurseLevel curse)
		{
			if (curse == CurseLevel.Rotten && GameStatePlayGame.saveData.PlayerData.HasSkill(SkillID.Never_Rot))
			{
				return false;
			}
			return HomeCurseLevel >= (int)curse;
		}

		/// <summary>
		/// Ignored while time is being moved forward for tax. Otherwise the level is clamped: 5 + 3
		/// gives 6, and 1 - 4 gives 0.
		/// </summary>
		internal void AdjustCurseLevel(int change)
		{
			if (!GameStatePlayGame.MovingTimeForwardForTax)
			{
				HomeCurseLevel = MathHelper.Clamp(HomeCurseLevel + change, 0, 6);
			}
		}

		/// <summary>
		/// Exact ID match on the first matching node. Returns false when no node has that ID.
		/// </summary>
		internal bool HasMap(int uniqueID)
		{
			for (int i = 0; i < MapNodes.Count; i++)
			{
				if (MapNodes[i].MapID == uniqueID)
				{
					return MapNodes[i].HasMap;
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike VisitedMap, this does not stop at the first match: every node whose Name occurs
		/// in name gets HasMap. The same pass checks whether all nodes are mapped, so the
		/// achievement fires on the call that completes the set. It also fires on any later call,
		/// and when MapNodes is empty, because allMapped then stays true.
		/// </summary>
		internal void ObtainedMap(string name)
		{
			bool allMapped = true;
			foreach (MapNode item in MapNodes)
			{
				if (name.Contains(item.Name))
				{
					item.HasMap = true;
				}
				if (!item.HasMap)
				{
					allMapped = false;
				}
			}
			if (allMapped)
			{
				AchievementManager.CompleteAchievement(AchievementType.AllMappedOut);
			}
		}

		/// <summary>
		/// Marks only the first node whose Name occurs in name, using the same substring rule and
		/// list order as HasVisitedMap(string).
		/// </summary>
		internal void VisitedMap(string name)
		{
			foreach (MapNode item in MapNodes)
			{
				if (name.Contains(item.Name))
				{
					item.Visited = true;
					break;
				}
			}
		}

		internal bool HasAnimalID(int petID)
		{
			for (int i = 0; i < Animals.Count; i++)
			{
				if (Animals[i].UniqueID == petID)
				{
					return true;
				}
			}
			return false;
		}

		internal void RemoveAnimalID(int petID)
		{
			for (int i = 0; i < Animals.Count; i++)
			{
				if (Animals[i].UniqueID == petID)
				{
					Animals.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Ties the animal to home 0 and level 0, raises the OWNED_PET event and then records the
		/// animal through AddAnimal.
		/// </summary>
		internal void SetOwnedAnimal(ScriptSimBase animal)
		{
			animal.AssociatedHome = 0;
			animal.AssociatedLevel = 0;
			GameStatePlayGame.player.eventsController.Add(EventType.OWNED_PET, 0);
			AddAnimal(animal);
		}

		/// <summary>
		/// Saves the animal's ToString output as RecreateString, alongside its ID, name and the DOB
		/// from its save data.
		/// </summary>
		internal void AddAnimal(ScriptSimBase animal)
		{
			Animals.Add(new SavedAnimalInfo
			{
				UniqueID = animal.UniqueID,
				Name = animal.Name,
				RecreateString = animal.ToString(),
				DOB = animal.saveData.DOB
			});
			ScriptSim_Animal scriptSim_Animal = animal as ScriptSim_Animal;
			if (scriptSim_Animal != null)
			{
				// The last entry is the record just added. Only ScriptSim_Animal instances get a
				// passing date, which is based on their animalType.
				Animals[Animals.Count - 1].SetupPassingDate(scriptSim_Animal.animalType);
			}
		}

		/// <summary>
		/// Renames every saved entry with this ID, then renames the live permanent sim too if one
		/// is loaded.
		/// </summary>
		internal void SetAnimalName(int uid, string newName)
		{
			for (int i = 0; i < Animals.Count; i++)
			{
				if (Animals[i].UniqueID == uid)
				{
					Animals[i].Name = newName;
				}
			}
			if (SimManager.PermanentSimLookup.ContainsKey(uid))
			{
				SimManager.PermanentSimLookup[uid].Name = newName;
			}
		}

		/// <summary>
		/// Saved records win. Failing that, a loaded permanent sim of type "Pig" yields a new
		/// record holding just its name and ID; that record is not added to Animals. Anything else
		/// returns null.
		/// </summary>
		internal SavedAnimalInfo GetAnimal(int uniqueID)
		{
			for (int i = 0; i < Animals.Count; i++)
			{
				if (Animals[i].UniqueID == uniqueID)
				{
					return Animals[i];
				}
			}
			if (SimManager.PermanentSimLookup.ContainsKey(uniqueID) && SimManager.PermanentSimLookup[uniqueID].IsType("Pig"))
			{
				return new SavedAnimalInfo
				{
					Name = SimManager.PermanentSimLookup[uniqueID].Name,
					UniqueID = uniqueID
				};
			}
			return null;
		}

		internal bool IsAncientSpiritStat(StatType stattype)
		{
			switch (stattype)
			{
			case StatType.ACCURACY:
				return AncientSpiritChoice == 0;
			case StatType.BARTER:
				return AncientSpiritChoice == 1;
			case StatType.INTELLIGENCE:
				return AncientSpiritChoice == 2;
			case StatType.SPEED:
				return AncientSpiritChoice == 3;
			case StatType.STRENGTH:
				return AncientSpiritChoice == 4;
			default:
				return false;
			}
		}

		/// <summary>
		/// Gives a flat bonus of 3 for the chosen stat only. For example, with AncientSpiritChoice
		/// 3, SPEED gives 3 and STRENGTH gives 0.
		/// </summary>
		internal int GetSpiritEffect(StatType stattype)
		{
			if (IsAncientSpiritStat(stattype))
			{
				return 3;
			}
			return 0;
		}

		/// <summary>
		/// Adds the object's UniqueID, StarRating and Count to the shared overflow result, creating
		/// that result the first time.
		/// </summary>
		internal void AddToLarderOverflow(PickupableObject pickupableGameObject)
		{
			GatheringResult gatheringResult = null;
			foreach (GatheringResult overflowResult in gatheringResults)
			{
				if (overflowResult.larderOverflow)
				{
					gatheringResult = overflowResult;
					break;
				}
			}
			if (gatheringResult == null)
			{
				gatheringResult = new GatheringResult
				{
					larderOverflow = true
				};
				gatheringResults.Add(gatheringResult);
			}
			gatheringResult.AddObject(pickupableGameObject.UniqueID, pickupableGameObject.StarRating, pickupableGameObject.Count);
		}

		internal bool HasSkill(SkillID skillID)
		{
			return AcquiredSkills.Contains((int)skillID);
		}

		/// <summary>The progress of each skill tree's master towards their next skill, made the first time it is asked for.</summary>
		internal SkillProgress FindMatchForSkillProgress(int skillTreeID)
		{
			// List.Find returns the first match. The new entry is stored, so the same object comes
			// back on later calls.
			SkillProgress progress = SkillProgresses.Find(p => p.SkillID == skillTreeID);
			if (progress == null)
			{
				progress = new SkillProgress() { SkillID = skillTreeID };
				SkillProgresses.Add(progress);
			}
			return progress;
		}

		/// <summary>The tree's first skill line the player does not have yet; null when they have them all.</summary>
		internal SkillLine FindNextSkillToComplete(int skillTreeID)
		{
			SkillTree tree;
			// Returns null when the lookup is not built yet or has no tree with this ID.
			if (SkillTreeManager.SkillTreesLookup == null || !SkillTreeManager.SkillTreesLookup.TryGetValue(skillTreeID, out tree))
			{
				return null;
			}
			// Skill lines are checked in list order. Because of this, a later line the player
			// already has does not hide an earlier one they lack.
			return tree.skillLines.Find(line => !line.HasSkill());
		}

		/// <summary>The reward of the skill the tree's progress is towards (its next skill), -1 when none is left.</summary>
		internal int GetSkillProgressReward(int skillTreeID)
		{
			SkillLine next = FindNextSkillToComplete(skillTreeID);
			return next != null ? next.RewardUID : -1;
		}

		/// <summary>
		/// The text group told when that skill is learned: the master's name, "SKILL_" and the
		/// reward, as the first skills' groups are the name and "FIRST_SKILL".
		/// </summary>
		internal string GetSkillTag(int skillTreeID)
		{
			SkillTree tree;
			// An unknown tree gives no name prefix, and a finished tree gives a reward of -1. For
			// example, a tree named "Smith" whose next reward is 12 yields "SmithSKILL_12".
			string name = SkillTreeManager.SkillTreesLookup != null && SkillTreeManager.SkillTreesLookup.TryGetValue(skillTreeID, out tree) ? tree.Name : "";
			return name + "SKILL_" + GetSkillProgressReward(skillTreeID);
		}

		/// <summary>Forgets the items given towards the tree's next skill, once it is learned.</summary>
		internal void ClearSkillProgress(int skillTreeID)
		{
			// Removes every entry for the tree, so the next FindMatchForSkillProgress call starts
			// a fresh one.
			SkillProgresses.RemoveAll(p => p.SkillID == skillTreeID);
		}

		/// <summary>
		/// Also raises the global saveData.gathering counter. Nothing checks whether the NPC
		/// already has an active gather.
		/// </summary>
		internal void StartGather(GatherInfo gatherInfo)
		{
			ActiveGathers.Add(gatherInfo);
			GameStatePlayGame.saveData.gathering++;
		}

		internal bool IsGatherActive(int NPCID)
		{
			for (int i = 0; i < ActiveGathers.Count; i++)
			{
				if (ActiveGathers[i].GathererNPCID == NPCID)
				{
					return true;
				}
			}
			return false;
		}

		internal GatherInfo GetGather(int NPCID)
		{
			for (int i = 0; i < ActiveGathers.Count; i++)
			{
				if (ActiveGathers[i].GathererNPCID == NPCID)
				{
					return ActiveGathers[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Each active gather is updated once per hour. Finished gathers are removed, and i is
		/// stepped back so the gather that slides into the freed slot is not skipped.
		/// </summary>
		internal void HandleNewHour()
		{
			for (int i = 0; i < ActiveGathers.Count; i++)
			{
				if (ActiveGathers[i].UpdateAndCheckForDone())
				{
					ActiveGathers.RemoveAt(i);
					i--;
				}
			}
			// The cooldown stops at 0 and never goes negative.
			if (InspectingCooldown > 0)
			{
				InspectingCooldown--;
			}
		}

		/// <summary>
		/// Resets and removes every gather for this NPC, not just the first; stepping i back keeps
		/// the scan from skipping an entry.
		/// </summary>
		internal void DeactivateGatherForNPC(int npcID)
		{
			for (int i = 0; i < ActiveGathers.Count; i++)
			{
				if (ActiveGathers[i].GathererNPCID == npcID)
				{
					ActiveGathers[i].Reset();
					ActiveGathers.RemoveAt(i);
					i--;
				}
			}
		}

		internal RatingInfo GetItemRatingInfo(int itemid)
		{
			for (int i = 0; i < KnownItemRatingInfo.Count; i++)
			{
				if (KnownItemRatingInfo[i].UID == itemid)
				{
					return KnownItemRatingInfo[i];
				}
			}
			return null;
		}

		/// <summary>
		/// iteminfo.X is the item ID and iteminfo.Y is the piece of rating info learned. For the
		/// one special ID, a new record with pieces 1 to 4 set is always appended, with no check
		/// for an existing record and no overlay notice.
		/// </summary>
		internal void AddKnownItemRatingInfo(Point iteminfo)
		{
			if (iteminfo.X == 1168)
			{
				RatingInfo ratingInfo = new RatingInfo
				{
					UID = iteminfo.X,
					Info = 0
				};
				ratingInfo.SetKnowsInfo(1);
				ratingInfo.SetKnowsInfo(2);
				ratingInfo.SetKnowsInfo(3);
				ratingInfo.SetKnowsInfo(4);
				KnownItemRatingInfo.Add(ratingInfo);
				return;
			}
			// An item already known gains the new piece in place and returns early, so no notice
			// is shown.
			for (int i = 0; i < KnownItemRatingInfo.Count; i++)
			{
				RatingInfo ratingInfo = KnownItemRatingInfo[i];
				if (ratingInfo.UID == iteminfo.X)
				{
					ratingInfo.SetKnowsInfo(iteminfo.Y);
					return;
				}
			}
			RatingInfo newRatingInfo = new RatingInfo
			{
				UID = iteminfo.X,
				Info = 0
			};
			newRatingInfo.SetKnowsInfo(iteminfo.Y);
			KnownItemRatingInfo.Add(newRatingInfo);
			// Only a first-time item gets an overlay notice, and only when Settings.General is on.
			// The notice takes its display name from LootManager.FullItemLookup, which must
			// therefore hold the item.
			if (TopDownEditor.NewUI.Settings.General)
			{
				TopDownEditor.NewUI.Overlays.MainOverlay.ItemCollection.AddBlock(TopDownEditor.NewUI.Overlays.ItemCollection.Specials.ItemInfo, true, TextManager.GetSub("UI_Info_Rating", LootManager.FullItemLookup[iteminfo.X].DisplayName), iteminfo.X);
			}
		}

		/// <summary>
		/// Records an unborn child with random looks: Next(2) picks either gender with equal
		/// chance, the head variant runs from 0 to MaxHeadVariant, and hair and skin run from 0 to
		/// 7. It then adds a baby task.
		/// </summary>
		internal void SetupForBaby()
		{
			SetupPlayerHomeChildSpawnPosition();
			PlayerChild playerChild = new PlayerChild
			{
				DOB = new Birthdate(7),
				gender = ((BaseGame.randgenerator.Next(2) == 0) ? Gender.Male : Gender.Female),
				stats = CharacterStats.GenerateRandomChildStats(),
				headtype = (ActiveAnimation.HeadVariant)BaseGame.randgenerator.Next(ActiveAnimation.MaxHeadVariant + 1),
				HairColor = BaseGame.randgenerator.Next(8),
				SkinColor = BaseGame.randgenerator.Next(8)
			};
			playerChild.GenerateTraits();
			AddChild(playerChild);
			// The name is set after AddChild so the count includes this child. For example, the
			// third child becomes "Child3".
			playerChild.Name = "Child" + Children.Count;
			if ((int)playerChild.headtype > ActiveAnimation.MaxHeadVariant)
			{
				playerChild.headtype = ActiveAnimation.HeadVariant.Head1;
			}
			GameStatePlayGame.player.ptm.AddTask(GameTask.CreateBabyTask(playerChild), false, false, true);
		}

		internal void RecordAnimalDeath(PetRecord petRecord)
		{
			PetHistory.Add(petRecord);
		}

		/// <summary>
		/// The first baby is always made. Next(100) &lt; 25 means 25 of the 100 values (0 to 24)
		/// produce a copy of that baby with new stats. Otherwise a second, fully random baby is
		/// made through SetupForBaby, which also adds a second baby task.
		/// </summary>
		internal void SetupForTwins()
		{
			SetupForBaby();
			if (BaseGame.randgenerator.Next(100) < 25)
			{
				// Children's last entry is the baby just added by SetupForBaby, so the twin copies
				// its looks and birthdate.
				PlayerChild playerChild = new PlayerChild(Children[Children.Count - 1]);
				playerChild.stats = CharacterStats.GenerateRandomChildStats();
				AddChild(playerChild);
			}
			else
			{
				SetupForBaby();
			}
		}

		/// <summary>
		/// Gives the child a new UID before building its sim, so the sim, the permanent sim list,
		/// Children and the family tree's current year all use the same ID.
		/// </summary>
		internal void SetupForChild(PlayerChild kid, string name)
		{
			SetupPlayerHomeChildSpawnPosition();
			kid.UID = SimManager.GetUniqueIDForGeneratedSim();
			ScriptSim_NPC sim = GenerateNPCFromChildData(kid, name);
			SimManager.AddPermanentSim(sim, true);
			AddChild(kid);
			kid.Name = name;
			GameStatePlayGame.saveData.PlayerData.KynseedTree.CurrentYear.AddChild(sim.UniqueID);
		}

		/// <summary>
		/// Every way of adding a child goes through here, so the achievement event and the
		/// PlayerProgress.PlayerChildren counter stay in step with Children. Clearing Children in
		/// ResetForSuccessor does not lower that counter.
		/// </summary>
		internal void AddChild(PlayerChild child)
		{
			Children.Add(child);
			AchievementEventManager.OnAddChild();
			GameStatePlayGame.saveData.PlayerProgress.PlayerChildren++;
		}

		/// <summary>
		/// Moves home 0's position in the shared Overview, where child sims are placed before they
		/// are generated.
		/// </summary>
		internal static void SetupPlayerHomeChildSpawnPosition()
		{
			GameStatePlayGame.Overview.HomeLookup[0].Position = new Point(5150, 1630);
		}

		/// <summary>
		/// Builds an NPC for the child using home and level 0. It loads an existing save entry for
		/// that UID when there is one, and otherwise starts a fresh order rota. Likes are set up
		/// only when none were loaded. DOB, colours and traits always come from the child,
		/// replacing any loaded values. The sprite and character info are set up last, once all the
		/// data is in place.
		/// </summary>
		internal static ScriptSim_NPC GenerateNPCFromChildData(PlayerChild kid, string name)
		{
			// A UID of 0 means none has been assigned yet, so a new generated-sim ID is taken and
			// also stored on the child.
			if (kid.UID == 0)
			{
				kid.UID = SimManager.GetUniqueIDForGeneratedSim();
			}
			ScriptSim_NPC scriptSim_NPC = new ScriptSim_NPC(kid.GetSimToDraw().AnimComp.GetFirstCharacterInfo(), new SimRoutine());
			scriptSim_NPC.AnimComp.activeAnim.SetHeadType(kid.headtype, false);
			scriptSim_NPC.AnimComp.PaletteSwap = kid.GetSimToDraw().AnimComp.PaletteSwap;
			scriptSim_NPC.UniqueID = kid.UID;
			scriptSim_NPC.Name = name;
			scriptSim_NPC.AssociatedHome = 0;
			scriptSim_NPC.AssociatedLevel = 0;
			scriptSim_NPC.CurrentLevel = 0;
			scriptSim_NPC.SetAndUseStartLocation(scriptSim_NPC.GetHomeStartPosition());
			scriptSim_NPC.SetAsPlayerChild(kid);
			scriptSim_NPC.Age = kid.DOB.GetCurrentAgeAsOfToday();
			scriptSim_NPC.stats = kid.stats;
			scriptSim_NPC.stats.Init(scriptSim_NPC);
			scriptSim_NPC.SimGender = kid.gender;
			if (GameStatePlayGame.saveData.SavedSimData.ContainsKey(scriptSim_NPC.UniqueID))
			{
				scriptSim_NPC.LoadSaveData(GameStatePlayGame.saveData.SavedSimData[scriptSim_NPC.UniqueID]);
			}
			else
			{
				scriptSim_NPC.saveData.orderRota = new NPCOrderRota();
			}
			if (scriptSim_NPC.saveData.Likes.Count == 0)
			{
				scriptSim_NPC.saveData.SetupChildLikesDislikes();
			}
			scriptSim_NPC.saveData.DOB = kid.DOB;
			scriptSim_NPC.saveData.SkinColor = kid.SkinColor;
			scriptSim_NPC.saveData.HairColor = kid.HairColor;
			scriptSim_NPC.saveData.SetupTraits(kid.permtraits);
			scriptSim_NPC.HandleCharacterSprite();
			scriptSim_NPC.SetupBasedOnCharacterInfo();
			return scriptSim_NPC;
		}

		/// <summary>
		/// Sets the event type and level ID from the event's name. Names not listed here are left
		/// unchanged.
		/// </summary>
		internal void AdjustExistingEvents()
		{
			for (int i = 0; i < KnownEvents.Count; i++)
			{
				switch (KnownEvents[i].EventName)
				{
				case "Travelling Trader":
					KnownEvents[i].calendarEventType = CalendarEventType.TRAVELLING_TRADER;
					// Days 8 to 13 repeat the levels of days 1 to 6. Days 7, 14 and any other day
					// keep their current LevelID.
					switch (KnownEvents[i].Day)
					{
					case 1:
						KnownEvents[i].LevelID = 15;
						break;
					case 2:
						KnownEvents[i].LevelID = 2;
						break;
					case 3:
						KnownEvents[i].LevelID = 27;
						break;
					case 4:
						KnownEvents[i].LevelID = 29;
						break;
					case 5:
						KnownEvents[i].LevelID = 21;
						break;
					case 6:
						KnownEvents[i].LevelID = 20;
						break;
					case 8:
						KnownEvents[i].LevelID = 15;
						break;
					case 9:
						KnownEvents[i].LevelID = 2;
						break;
					case 10:
						KnownEvents[i].LevelID = 27;
						break;
					case 11:
						KnownEvents[i].LevelID = 29;
						break;
					case 12:
						KnownEvents[i].LevelID = 21;
						break;
					case 13:
						KnownEvents[i].LevelID = 20;
						break;
					}
					break;
				case "Goods Market":
					KnownEvents[i].calendarEventType = CalendarEventType.GOODS_MARKET;
					KnownEvents[i].LevelID = 14;
					break;
				case "Pig Market":
					KnownEvents[i].calendarEventType = CalendarEventType.PIG_AUCTION;
					KnownEvents[i].LevelID = 14;
					break;
				case "Pig Racing":
					KnownEvents[i].calendarEventType = CalendarEventType.PIG_RACING;
					KnownEvents[i].LevelID = 14;
					break;
				case "Druida day":
					KnownEvents[i].calendarEventType = CalendarEventType.DRUIDA_DAY;
					KnownEvents[i].LevelID = 14;
					break;
				case "Chicken Racing":
					KnownEvents[i].calendarEventType = CalendarEventType.CHICKEN_RACING;
					KnownEvents[i].LevelID = 22;
					break;
				case "Chicken Market":
					KnownEvents[i].calendarEventType = CalendarEventType.CHICKEN_AUCTION;
					KnownEvents[i].LevelID = 22;
					break;
				case "Sheep Racing":
					KnownEvents[i].calendarEventType = CalendarEventType.SHEEP_RACING;
					KnownEvents[i].LevelID = 30;
					break;
				case "Sheep Market":
					KnownEvents[i].calendarEventType = CalendarEventType.SHEEP_AUCTION;
					KnownEvents[i].LevelID = 30;
					break;
				}
			}
		}

		internal bool HasGiftMailOfID(int templateid)
		{
			for (int i = 0; i < giftMails.Count; i++)
			{
				if (giftMails[i].templateID == templateid)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies each loaded animal's cumulative happiness into its saved record. Animals without
		/// a loaded sim keep their last stored value.
		/// </summary>
		internal void PrepForSave()
		{
			for (int i = 0; i < Animals.Count; i++)
			{
				if (SimManager.PermanentSimLookup.ContainsKey(Animals[i].UniqueID))
				{
					Animals[i].HappinessCumulative = SimManager.PermanentSimLookup[Animals[i].UniqueID].saveData.HappinessCumulative;
				}
			}
			SavedSlots.PrepForSave();
		}

		/// <summary>
		/// Returns true when allItems is empty, as there is then no missing item to find.
		/// </summary>
		internal bool HasAllFairweatherItems()
		{
			foreach (KeyValuePair<int, FairweatherItem> allItem in TopDownEditor.NewUI.Screens.FairweatherItemChoice.allItems)
			{
				if (!FairweatherItems.Contains(allItem.Key))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The entry at i stays, and every other entry that Matches it is removed. Stepping j back
		/// rechecks the entry that slid into the removed slot.
		/// </summary>
		internal void CheckForDuplicateEvents()
		{
			for (int i = 0; i < KnownEvents.Count; i++)
			{
				for (int j = 0; j < KnownEvents.Count; j++)
				{
					if (i != j && KnownEvents[i].Matches(KnownEvents[j]))
					{
						KnownEvents.RemoveAt(j);
						j--;
					}
				}
			}
		}

		/// <summary>
		/// Records the current map ID and the centre of the player's movement rectangle.
		/// </summary>
		internal void StorePlace()
		{
			StoredMapID = GameStatePlayGame.GetCurrentMapID();
			StoredLocation = GameStatePlayGame.player.MovementComp.Location.Center;
		}

		/// <summary>
		/// Only unread gift mail counts, matched on the gift's UID.
		/// </summary>
		internal bool HasUnreadGiftItemID(int itemID)
		{
			for (int i = 0; i < giftMails.Count; i++)
			{
				if (!giftMails[i].Read && giftMails[i].gift.UID == itemID)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Creates the progress object the first time a goal is set. Until then GetRepGoal returns
		/// -1, and every AddGrandmasterRep or AddShopGrandmasterRep call does nothing.
		/// </summary>
		internal void SetRepGoal(int repGoalLevel)
		{
			if (grandmasterProgress == null)
			{
				grandmasterProgress = new GrandmasterProgress();
			}
			grandmasterProgress.Level = repGoalLevel;
		}

		internal int GetRepGoal()
		{
			if (grandmasterProgress == null)
			{
				return -1;
			}
			return grandmasterProgress.Level;
		}

		internal void AddGrandmasterRep(int repDelta, bool withRewardPopup = true)
		{
			if (grandmasterProgress != null)
			{
				grandmasterProgress.AddRep(repDelta, withRewardPopup, true);
			}
		}

		/// <summary>
		/// Shop reputation never shows the reward popup. The debug tracker is updated only when
		/// debug is on and a tracker exists.
		/// </summary>
		internal void AddShopGrandmasterRep(int repDelta, int shopID)
		{
			if (grandmasterProgress != null)
			{
				if (BaseGame.IsDebugEnabled && GameStatePlayGame.tracking != null)
				{
					GameStatePlayGame.tracking.UpdateShopRep(repDelta);
				}
				grandmasterProgress.AddRep(repDelta, false, true);
			}
		}

		/// <summary>
		/// The amount and popup choice both come from the source. Competition sources are tracked
		/// as other reputation and all remaining sources as NPC reputation.
		/// </summary>
		internal void AddGrandmasterRep(GrandmasterRepSource source)
		{
			if (grandmasterProgress != null)
			{
				if (BaseGame.IsDebugEnabled && GameStatePlayGame.tracking != null)
				{
					if (source == GrandmasterRepSource.Competition || source == GrandmasterRepSource.CompetitionWin)
					{
						GameStatePlayGame.tracking.UpdateOtherRep(GetRepForSource(source));
					}
					else
					{
						GameStatePlayGame.tracking.UpdateNPCRep(GetRepForSource(source));
					}
				}
				grandmasterProgress.AddRep(GetRepForSource(source), ShouldShowRewardPopup(source), true);
			}
		}

		/// <summary>
		/// NPC affection and gift sources add reputation without a popup. Competitions and any
		/// other source show one.
		/// </summary>
		private bool ShouldShowRewardPopup(GrandmasterRepSource source)
		{
			switch (source)
			{
			case GrandmasterRepSource.NPC_LikeLevelReached:
			case GrandmasterRepSource.NPC_LoveLevelReached:
			case GrandmasterRepSource.NPC_BirthdayGift:
			case GrandmasterRepSource.NPC_BirthdayGiftLiked:
			case GrandmasterRepSource.NPC_TraitGifting:
			case GrandmasterRepSource.NPC_DailyGift:
				return false;
			case GrandmasterRepSource.Competition:
			case GrandmasterRepSource.CompetitionWin:
				return true;
			default:
				return true;
			}
		}

		/// <summary>
		/// Amounts come from the balance settings. Any source not listed gives 1.
		/// </summary>
		private int GetRepForSource(GrandmasterRepSource source)
		{
			switch (source)
			{
			case GrandmasterRepSource.NPC_LikeLevelReached:
				return GameStatePlayGame.balance.GM_NPCLikeRep;
			case GrandmasterRepSource.NPC_LoveLevelReached:
				return GameStatePlayGame.balance.GM_NPCLoveRep;
			case GrandmasterRepSource.Competition:
				return GameStatePlayGame.balance.GM_Competition;
			case GrandmasterRepSource.CompetitionWin:
				return GameStatePlayGame.balance.GM_CompetitionWin;
			case GrandmasterRepSource.NPC_BirthdayGift:
				return GameStatePlayGame.balance.NPC_BirthdayGift;
			case GrandmasterRepSource.NPC_BirthdayGiftLiked:
				return GameStatePlayGame.balance.NPC_BirthdayGiftLiked;
			case GrandmasterRepSource.NPC_TraitGifting:
				return GameStatePlayGame.balance.NPC_TraitGifting;
			case GrandmasterRepSource.NPC_DailyGift:
				return GameStatePlayGame.balance.NPC_DailyGift;
			default:
				return 1;
			}
		}

		/// <summary>
		/// The lookup indexer is used directly, so the newest child must already have a permanent
		/// sim.
		/// </summary>
		internal ScriptSimBase GetLatestChild()
		{
			if (Children != null && Children.Count > 0)
			{
				return SimManager.PermanentSimLookup[Children[Children.Count - 1].UID];
			}
			return null;
		}

		/// <summary>
		/// Copies the child's looks, gender, stats, name and traits into the player, refreshes the
		/// customisations and adds the child's gained points to each of the ten PointsGained slots.
		/// ResetForSuccessor runs last because it clears the Children list.
		/// </summary>
		internal void SetPlayerBasedOnChild(PlayerChild child)
		{
			Date = child.DOB;
			skinColor = child.SkinColor;
			currentHairColor = child.HairColor;
			Head = (int)child.headtype;
			playerGender = child.gender;
			characterStats = child.stats;
			Name = child.Name;
			PermanentTraits = child.permtraits;
			GameStatePlayGame.player.UpdateCustomisations();
			for (int i = 0; i < 10; i++)
			{
				PointsGained[i] += child.statProgress.GetPointsGained(i);
			}
			ResetForSuccessor();
		}

		/// <summary>
		/// Divorces any partner, then marks every child's permanent sim as dead and reports each
		/// death, including the child just taken over, before emptying the list. Each child must
		/// have a permanent sim, as the indexer is used directly.
		/// </summary>
		private void ResetForSuccessor()
		{
			if (Partner != -1)
			{
				GameStatePlayGame.DivorcePartner(0);
			}
			for (int i = 0; i < Children.Count; i++)
			{
				SimManager.PermanentSimLookup[Children[i].UID].Dead = true;
				GameStatePlayGame.HandleNPCDied(Children[i].UID);
			}
			Children.Clear();
		}

		/// <summary>
		/// Archives the current tree through the global KynseedInfo, then starts a new, empty tree
		/// for the next generation.
		/// </summary>
		internal void RecordFamilyTree()
		{
			GameStatePlayGame.saveData.PlayerData.KynseedInfo.ArchivePlayerAndCreateNew(KynseedTree);
			KynseedTree = new KynseedTree();
		}

		internal bool HasKids()
		{
			return Children != null && Children.Count > 0;
		}

		internal bool IsChild(ScriptSimBase sim)
		{
			return IsChildID(sim.UniqueID);
		}

		internal bool IsChildID(int targetID)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				if (Children[i].UID == targetID)
				{
					return true;
				}
			}
			return false;
		}

		internal PlayerChild GetChild(int targetID)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				if (Children[i].UID == targetID)
				{
					return Children[i];
				}
			}
			return null;
		}

		internal bool HasPartner()
		{
			return Partner != -1;
		}

		internal bool IsPartner(ScriptSimBase sim)
		{
			return Partner == sim.UniqueID;
		}

		/// <summary>
		/// Returns null when there is no partner, or when the sim found is not a ScriptSim_NPC.
		/// </summary>
		internal ScriptSim_NPC GetPartner()
		{
			if (!HasPartner())
			{
				return null;
			}
			return SimManager.GetSimFromPermOrTempLists(Partner) as ScriptSim_NPC;
		}

		/// <summary>
		/// Applies only to a child with a loaded sim whose mood is not Bad. Halving at age 18 and
		/// over happens first, then Naida's blessing doubles and her JINX2 halves, and finally mood
		/// adds 3 for Excellent or 2 for Good. For example, 4 points for a 20-year-old become 2,
		/// then 4 with the blessing, then 7 in an Excellent mood.
		/// </summary>
		internal void AddPointsTowardStats(int uniqueID, StatType stat, decimal amount)
		{
			PlayerChild child = GetChild(uniqueID);
			ScriptSimBase value;
			SimManager.PermanentSimLookup.TryGetValue(uniqueID, out value);
			if (child != null && value != null)
			{
				if (value.saveData.orderRota.IsMood(Mood.Bad))
				{
					return;
				}
				decimal d = (child.DOB.GetCurrentAgeAsOfToday() >= 18) ? (amount / new decimal(2)) : amount;
				if (offeringData.IsGoddessOfferingActive(Goddess.Naida, GoddessOffering.GoddessEffect.BLESSING))
				{
					d *= new decimal(2);
				}
				if (offeringData.IsGoddessOfferingActive(Goddess.Naida, GoddessOffering.GoddessEffect.JINX2))
				{
					d /= new decimal(2);
				}
				if (value.saveData.orderRota.IsMood(Mood.Excellent))
				{
					d += new decimal(3);
				}
				else if (value.saveData.orderRota.IsMood(Mood.Good))
				{
					d += new decimal(2);
				}
				child.statProgress.AddPointsTowardsStat(stat, d, child.stats);
			}
		}

		/// <summary>
		/// Compares names case-sensitively with loaded permanent sims only. Animals whose sims are
		/// not loaded are not checked.
		/// </summary>
		internal bool HasAnimalName(string name)
		{
			for (int i = 0; i < Animals.Count; i++)
			{
				if (SimManager.PermanentSimLookup.ContainsKey(Animals[i].UniqueID) && string.Equals(SimManager.PermanentSimLookup[Animals[i].UniqueID].Name, name))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A missing non-zero tool type gets a new entry, which is returned. Tool type 0 returns
		/// null when absent.
		/// </summary>
		internal ToolLevel GetToolLevel(ToolLevellingType toolType)
		{
			for (int i = 0; i < ToolLevelling.Count; i++)
			{
				if (ToolLevelling[i].type == toolType)
				{
					return ToolLevelling[i];
				}
			}
			if (toolType != 0)
			{
				ToolLevelling.Add(new ToolLevel
				{
					type = toolType
				});
				return ToolLevelling[ToolLevelling.Count - 1];
			}
			return null;
		}

		internal bool HasSpecialisation(ShopSpecialisation specialisation)
		{
			return UnlockedSpecialisations.Contains((int)specialisation);
		}

		/// <summary>
		/// The specialisation must be unlocked and also set on at least one shop the player owns.
		/// </summary>
		internal bool HasSpecialisationActive(ShopSpecialisation specialisation)
		{
			if (HasSpecialisation(specialisation))
			{
				for (int i = 0; i < GameStatePlayGame.saveData.SavedShops.Count; i++)
				{
					if (GameStatePlayGame.saveData.SavedShops[i].IsPlayerOwned() && GameStatePlayGame.saveData.SavedShops[i].GetSpecialisation() == specialisation)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Counts only children not yet spawned whose birthday is today. Overdue children are
		/// handled by HasBabyOverdue.
		/// </summary>
		internal bool HasBabyToDeliver()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				if (!Children[i].ShouldSpawn() && Children[i].DOB.IsToday())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Spawns every unspawned child born today or earlier. Each one first gets a random first
		/// name, which the text prompt can then replace when pickRandomName is false.
		/// </summary>
		internal void SpawnBabies(bool pickRandomName)
		{
			int babiesSpawned = 0;
			for (int i = 0; i < Children.Count; i++)
			{
				if (!Children[i].ShouldSpawn() && (Children[i].DOB.IsToday() || Children[i].DOB.HasPassed()))
				{
					Children[i].Name = GameStatePlayGame.GenerationsManager.GetRandomFirstName(Children[i].gender);
					GameStatePlayGame.player.ptm.CompleteBabyTask();
					SetupPlayerHomeChildSpawnPosition();
					ScriptSim_NPC babySim = GenerateNPCFromChildData(Children[i], Children[i].Name);
					SimManager.AddPermanentSim(babySim, true);
					// The callback runs after the prompt closes, so it keeps its own copy of the
					// index to rename the right child, since i keeps changing.
					int capturedIndex = i;
					if (!pickRandomName)
					{
						// From the second baby of the same call onward, babiesSpawned is above zero
						// and the prompt gets the "another one" line in front.
						TopDownEditor.NewUI.PopUpBoxPrefab.PopUpTextInput(((babiesSpawned > 0) ? (TextManager.Get("UI_NameBaby_AnotherOne") + "\n") : "") + TextManager.Get((babySim.SimGender == Gender.Male) ? "UI_NameBaby_NameBoy" : "UI_NameBaby_NameGirl"), babySim.Name, babySim, 192, "UI_Accept",  delegate(string text)
						{
							babySim.Name = text;
							Children[capturedIndex].Name = text;
						});
					}
					GameStatePlayGame.saveData.PlayerData.KynseedTree.CurrentYear.AddChild(babySim.UniqueID);
					babySim.saveData.SetupBabyLikesDislikes();
					babiesSpawned++;
				}
			}
		}

		/// <summary>
		/// A baby is overdue once its birthday has passed, or on the day itself from hour 19.
		/// </summary>
		internal bool HasBabyOverdue()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				if (!Children[i].ShouldSpawn() && ((Children[i].DOB.IsToday() && GameStatePlayGame.TimeOfDay >= 19) || Children[i].DOB.HasPassed()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the skin colour of the first unspawned child due today, or -1 when there is
		/// none.
		/// </summary>
		internal int GetBabyToSpawnSkinColor()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				if (!Children[i].ShouldSpawn() && Children[i].DOB.IsToday())
				{
					return Children[i].SkinColor;
				}
			}
			return -1;
		}

		internal bool HasMaxKids()
		{
			// A family is full at three children.
			return Children.Count >= 3;
		}

		/// <summary>
		/// Gives a 1-based position, so the first child is 1. Returns -1 when the ID is not a
		/// child.
		/// </summary>
		internal int GetChildID(int uniqueID)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				if (Children[i].UID == uniqueID)
				{
					return i + 1;
				}
			}
			return -1;
		}

		/// <summary>
		/// True only when the tree exists in the lookup and its HasSkills check passes.
		/// </summary>
		internal bool HasCompleted(SkillTreeType skill)
		{
			return SkillTreeManager.SkillTreesLookup.ContainsKey((int)skill) && SkillTreeManager.SkillTreesLookup[(int)skill].HasSkills();
		}
	}
}
