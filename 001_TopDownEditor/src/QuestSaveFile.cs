/*
 * Tracks goals for each life in a family line. KynseedPersonInfo keeps a history of PersonInfo
 * records, sends game events to the current person's three challenges, and reports met goals to
 * the current year of the save data's KynseedTree. PersonInfo.Create sets targets that grow with
 * the history's length, and SyncWithPlayer copies appearance, birthdate, spouse and children from
 * PlayerData. PlayerChallenge picks a challenge type not already taken and a target from a
 * five-step table. Almost every method reads GameStatePlayGame.saveData, so that data must be
 * loaded first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
namespace TopDownEditor
{
	public class KynseedPersonInfo
	{
		/// <summary>
		/// Newest first, with the live person at index 0. The list is empty after construction, so
		/// currentPerson throws until a record is inserted.
		/// </summary>
		public List<PersonInfo> personHistory;

		public PersonInfo currentPerson { get { return personHistory[0]; } }
		public KynseedPersonInfo()
		{
			personHistory = new List<PersonInfo>();
		}
		/// <summary>
		/// The outgoing person keeps the tree. A new record is put in front and filled from player
		/// data. Create reads the save data's history count before the insert, so the new targets
		/// are based on the length of the history before this person is added.
		/// </summary>
		internal void ArchivePlayerAndCreateNew(KynseedTree tree)
		{
			currentPerson.Tree = tree;
			personHistory.Insert(0, PersonInfo.Create(false, null));
			currentPerson.SyncWithPlayer();
		}
		/// <summary>
		/// Event types with no case fall to default and are ignored. POP maps to PigPopper, which
		/// GetRandomChallenge never assigns.
		/// </summary>
		internal void CheckForChallengeEvent(GameEvent gameEvent)
		{
			switch (gameEvent.type)
			{
				case EventType.MAKE:
					HandleEventOccured(ChallengeType.Chef);
					break;
				case EventType.CUT_GRASS:
					HandleEventOccured(ChallengeType.GrassCutter);
					break;
				case EventType.POP:
					HandleEventOccured(ChallengeType.PigPopper);
					break;
				case EventType.GOT_MARRIED:
					HandleEventOccured(ChallengeType.WeddingMad);
					break;
				case EventType.CAUGHT_FISH:
					HandleEventOccured(ChallengeType.Fisherman);
					break;
				case EventType.AMAZING_WHEEL:
					HandleEventOccured(ChallengeType.GoodLover);
					break;
				case EventType.BAD_WHEEL:
					HandleEventOccured(ChallengeType.BadLover);
					break;
				case EventType.OWNED_PET:
					HandleEventOccured(ChallengeType.AnimalLover);
					break;
				case EventType.STATUE_SMASHED:
					HandleEventOccured(ChallengeType.StatueSmasher);
					break;
				case EventType.PLANT_N_HARVEST:
					HandleEventOccured(ChallengeType.Gardener);
					break;
				case EventType.GIFTED_NPC:
					HandleEventOccured(ChallengeType.Generous);
					break;
				case EventType.WON_RACE:
					HandleEventOccured(ChallengeType.AnimalRace);
					break;
				case EventType.CRAFTED_AT_BS:
					HandleEventOccured(ChallengeType.Crafter);
					break;
				case EventType.SOLD_ITEM:
					HandleEventOccured(ChallengeType.Salesman);
					break;
				case EventType.POTION_MIXED:
					HandleEventOccured(ChallengeType.PotionMixer);
					break;
				case EventType.MONSTER_SLAYED:
					HandleEventOccured(ChallengeType.MonsterSlayer);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// The challenge is reported only when the total crosses the target: below it before the
		/// addition, at or above it after. Example: target 15000, earned 14000, delta 2000 reports
		/// once, and later deltas do not.
		/// </summary>
		internal void EarnedMoney(int brassDelta)
		{
			if (currentPerson.MoneyEarned < currentPerson.MoneyTarget && currentPerson.MoneyEarned + brassDelta >= currentPerson.MoneyTarget)
			{
				GameStatePlayGame.saveData.PlayerData.KynseedTree.CurrentYear.AddCompleteChallenge(KynseedTree.YearData.ChallengeTypes.Stamina);
			}
			currentPerson.MoneyEarned += brassDelta;
		}
		/// <summary>
		/// Same crossing rule as EarnedMoney, applied to reputation and reported as Stat.
		/// </summary>
		internal void EarnedRep(int repDelta)
		{
			if (currentPerson.RepEarned < currentPerson.RepTarget && currentPerson.RepEarned + repDelta >= currentPerson.RepTarget)
			{
				GameStatePlayGame.saveData.PlayerData.KynseedTree.CurrentYear.AddCompleteChallenge(KynseedTree.YearData.ChallengeTypes.Stat);
			}
			currentPerson.RepEarned += repDelta;
		}
		/// <summary>
		/// The count always grows. GivenRelationshipReward makes the Fairweather report happen only
		/// once per person.
		/// </summary>
		internal void LovedRelationshipReached()
		{
			currentPerson.RelationshipsEarned++;
			if (!currentPerson.GivenRelationshipReward && currentPerson.RelationshipsEarned >= currentPerson.RelationshipsTarget)
			{
				currentPerson.GivenRelationshipReward = true;
				GameStatePlayGame.saveData.PlayerData.KynseedTree.CurrentYear.AddCompleteChallenge(KynseedTree.YearData.ChallengeTypes.Fairweather);
			}
		}
		/// <summary>
		/// Events count only after the Kynseed is planted. Create gives the three challenges
		/// different types, so at most one matches. The || short-circuit therefore never skips a
		/// matching increment.
		/// </summary>
		internal void HandleEventOccured(ChallengeType challengeEvent)
		{
			if (!GameStatePlayGame.saveData.PlayerData.KynseedPlanted)
				return;
			if (currentPerson.challenge1.HasCompletedChallenge(challengeEvent)
				|| currentPerson.challenge2.HasCompletedChallenge(challengeEvent)
				|| currentPerson.challenge3.HasCompletedChallenge(challengeEvent))
			{
				GameStatePlayGame.saveData.PlayerData.KynseedTree.CurrentYear.AddCompleteChallenge(KynseedTree.YearData.ChallengeTypes.Stat);
			}
		}
	}
	public class PersonInfo
	{
		public string Name;

		public int RepEarned;
		public int RepTarget;
		public int MoneyEarned;
		public int MoneyTarget;
		public int RelationshipsEarned;
		public int RelationshipsTarget;
		public bool GivenRelationshipReward;
		public PlayerChallenge challenge1;
		public PlayerChallenge challenge2;
		public PlayerChallenge challenge3;

		public int BodyType;
		public int Head;
		public int Hair;
		public int Skin;
		public int Spouse;
		public Birthdate Birthdate;
		public IngameTime Deathdate;
		public KynseedTree Tree;

		internal PlayerChild ChildObjectFromData(int index)
		{
			// A row holds gender, head variant, hair, skin, and age in years. DOB is rebuilt from
			// the age: age 3 gives Birthdate(-3 * DAYS_IN_YEAR).
			List<int> childList = ChildData[index];
			return new PlayerChild()
			{
				gender = (Gender)childList[0],
				headtype = (ActiveAnimation.HeadVariant)childList[1],
				HairColor = childList[2],
				SkinColor = childList[3],
				DOB = new Birthdate(-childList[4] * GameStatePlayGame.DAYS_IN_YEAR),
			};
		}


		/// <summary>
		/// These lists run in parallel, with the same index for the same child. SyncWithPlayer
		/// grows both together.
		/// </summary>
		public List<List<int>> ChildData = new List<List<int>>();
		public List<string> ChildNames = new List<string>();

		/// <summary>
		/// The Existing list keeps the three challenge types different. Random features are body
		/// 0–1, head 0–3, hair 0–7 and skin 0–7; otherwise they stay 0.
		/// </summary>
		internal static PersonInfo Create(bool randomFeatures, string name = null)
		{
			PersonInfo newPerson = new PersonInfo();
			if (name != null)
				newPerson.Name = name;
			newPerson.RepEarned = 0;
			newPerson.RepTarget = GetRepTarget();
			newPerson.MoneyEarned = 0;
			newPerson.MoneyTarget = GetMoneyTarget();
			newPerson.RelationshipsEarned = 0;
			newPerson.RelationshipsTarget = GetRelationshipsTarget();
			List<ChallengeType> Existing = new List<ChallengeType>();
			newPerson.challenge1 = PlayerChallenge.GetRandomChallenge(Existing);
			Existing.Add(newPerson.challenge1.challengeType);
			newPerson.challenge2 = PlayerChallenge.GetRandomChallenge(Existing);
			Existing.Add(newPerson.challenge2.challengeType);
			newPerson.challenge3 = PlayerChallenge.GetRandomChallenge(Existing);

			if (randomFeatures)
			{
				newPerson.BodyType = BaseGame.randgenerator.Next(2);
				newPerson.Head = BaseGame.randgenerator.Next(4);
				newPerson.Hair = BaseGame.randgenerator.Next(8);
				newPerson.Skin = BaseGame.randgenerator.Next(8);
			}

			return newPerson;
		}

		/// <summary>
		/// Reputation target by history count: 0→5000, 1→6000, 2→7000, 3→8000, 4 or more→10000.
		/// </summary>
		static private int GetRepTarget()
		{
			if (GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count == 0)
				return 5000;
			if (GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count == 1)
				return 6000;
			if (GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count == 2)
				return 7000;
			if (GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count == 3)
				return 8000;
			return 10000;
		}
		/// <summary>
		/// Money target by history count: 0→15000, 1→25000, 2→50000, 3→75000, then 100000.
		/// </summary>
		static private int GetMoneyTarget()
		{
			if (GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count == 0)
				return 15000;
			if (GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count == 1)
				return 25000;
			if (GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count == 2)
				return 50000;
			if (GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count == 3)
				return 75000;
			return 100000;
		}

		/// <summary>
		/// Relationships target by history count: 0→30, 1→40, 2→50, 3→60, then 70.
		/// </summary>
		static private int GetRelationshipsTarget()
		{
			if (GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count == 0)
				return 30;
			if (GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count == 1)
				return 40;
			if (GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count == 2)
				return 50;
			if (GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count == 3)
				return 60;
			return 70;
		}

		/// <summary>
		/// The child lists only grow. Records beyond the player's current child count keep their
		/// old values. Age as of today is stored, not the date of birth.
		/// </summary>
		internal void SyncWithPlayer()
		{
			PlayerSavedData data = GameStatePlayGame.saveData.PlayerData;
			Name = data.Name;
			BodyType = (int)data.playerGender;
			Head = data.Head;
			Hair = data.currentHairColor;
			Skin = data.skinColor;
			Birthdate = data.Date;
			Spouse = data.Partner;
			for (int i = 0; i < GameStatePlayGame.saveData.PlayerData.Children.Count; i++)
			{
				if (i >= ChildData.Count)
				{
					ChildData.Add(new List<int>() { 0, 0, 0, 0, 0 });
					ChildNames.Add("");
				}

				PlayerChild child = GameStatePlayGame.saveData.PlayerData.Children[i];
				ChildData[i][0] = (int)child.gender;
				ChildData[i][1] = (int)child.headtype;
				ChildData[i][2] = child.HairColor;
				ChildData[i][3] = child.SkinColor;
				ChildData[i][4] = child.DOB.GetCurrentAgeAsOfToday();

				ChildNames[i] = child.Name;
			}
		}
	}

	public class PlayerChallenge
	{
		public ChallengeType challengeType;
		public int Current;
		public int Target;

		/// <summary>
		/// Draws a random index up to the enum's value count and casts it to ChallengeType. It
		/// keeps drawing while the type is in existing or is PigPopper.
		/// </summary>
		internal static PlayerChallenge GetRandomChallenge(List<ChallengeType> existing)
		{
			PlayerChallenge newChallenge = new PlayerChallenge();
			do
			{
				newChallenge.challengeType = (ChallengeType)BaseGame.randgenerator.Next(UtilityFunctions.GetEnumValueList(typeof(ChallengeType)).Count);
			}
			while (existing.Contains(newChallenge.challengeType) || newChallenge.challengeType == ChallengeType.PigPopper);

			newChallenge.Current = 0;
			newChallenge.Target = GetTargetBasedOnChallenge(newChallenge.challengeType);
			return newChallenge;
		}

		/// <summary>
		/// The table column is the history count, capped at 4. Example: with a history count of 2,
		/// Chef gets 100. Types not in the table get a random target from 20 to 29, since Next
		/// excludes its upper bound.
		/// </summary>
		private static int GetTargetBasedOnChallenge(ChallengeType challengeType)
		{
			if (targets.ContainsKey(challengeType))
			{
				return targets[challengeType][Math.Min(4, GameStatePlayGame.saveData.PlayerData.KynseedInfo.personHistory.Count)];
			}
			return BaseGame.randgenerator.Next(20, 30);
		}

		static Dictionary<ChallengeType, List<int>> targets = new Dictionary<ChallengeType, List<int>>()
		{
			{ChallengeType.Salesman, new List<int>(){500, 750, 1000, 1250, 1500} },
			{ChallengeType.Fisherman, new List<int>(){500, 550, 600, 650, 750} },
			{ChallengeType.WeddingMad, new List<int>(){5, 6, 7, 8, 10} },
			{ChallengeType.GrassCutter, new List<int>(){5000, 6000, 7000, 8000, 10000} },
			{ChallengeType.GoodLover, new List<int>(){15, 20, 25, 30, 40} },
			{ChallengeType.Chef, new List<int>(){50, 75, 100, 125, 150} },
			{ChallengeType.MonsterSlayer, new List<int>(){250,300,350,400,500} },
			{ChallengeType.BadLover, new List<int>(){15, 20, 25, 30, 40} },
			{ChallengeType.AnimalLover, new List<int>(){100, 200, 300, 400, 500} },
			{ChallengeType.Generous, new List<int>(){250,300,350,400,500} },
			{ChallengeType.Gardener, new List<int>(){500, 550, 600, 650, 750} },
			{ChallengeType.StatueSmasher, new List<int>(){100,150,200,250,300} },
			{ChallengeType.AnimalRace, new List<int>(){25,50,75,100,150} },
			{ChallengeType.PotionMixer, new List<int>(){50,75,100,125,150} },
			{ChallengeType.Crafter, new List<int>(){50,75,100,125,150} },
		};
		/// <summary>
		/// Only the matching type advances. In challenge debug mode a banner shows progress. It
		/// returns true only when Current equals Target exactly, so completion is reported once and
		/// later events keep counting without reporting again.
		/// </summary>
		internal bool HasCompletedChallenge(ChallengeType challengeEvent)
		{
			if (challengeEvent == challengeType)
			{
				Current++;
				if (GameStatePlayGame.DebugDrawMode == DisplayedDebugInfo.Challenges)
				{
					if (Current < Target)
					{
						BaseGame.AddBanner("Challenge Progress" + challengeType.ToString() + String.Format("{0}/{1}", Current, Target));
					}
					else
					{
						BaseGame.AddBanner("Challenge Complete!" + challengeType.ToString() + String.Format("{0}/{1}", Current, Target));
					}
				}
				if (Current == Target)
					return true;
			}
			return false;
		}
	}
}
