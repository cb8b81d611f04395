/*
 * Runs a generational village simulation over sims stored in the game's save data. It seeds a
 * first generation from the permanent NPCs, and each NewDay it kills sims whose death date has
 * come, moves children into their next life stage, fills empty homes, pairs single residents with
 * partners and adds babies to married couples. All state lives in GameStatePlayGame.saveData,
 * which the properties read straight through, and Load must run first because it creates RNG and
 * loads the name lists that generation relies on. Deaths, births, arrivals and marriages go into a
 * per-year event log, which ReplaceEndOfYearContent turns into the end-of-year letter. Hour and
 * level hooks separately spawn temporary death-dog and stork NPCs at house postboxes.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TopDownEditor
{
	public class GenerationsManager
	{
		/// <summary>
		/// Like the properties below, this reads from the current GameStatePlayGame.saveData on
		/// every access, so it always reflects the loaded save and fails with a null reference if
		/// no save is loaded.
		/// </summary>
		public SerializableDictionary<int, GenerationsSimData> GenerationsSimSaveData
		{
			get { return GameStatePlayGame.saveData.GenerationsSimSaveData; }
		}

		public SerializableDictionary<int, GenerationsSimHouseData> GenerationsHouseSaveData
		{
			get { return GameStatePlayGame.saveData.GenerationsHouseSaveData; }
		}

		public SerializableDictionary<int, GenerationsEventLog> GenerationsEventsByYear
		{
			get { return GameStatePlayGame.saveData.GenerationsEventsByYear; }
		}

		public int CurrentDay
		{
			get { return GameStatePlayGame.CURRENT_DAY; }
		}

		public int CurrentSeason
		{
			get { return GameStatePlayGame.CURRENT_SEASON; }
		}

		public int CurrentYear
		{
			get { return GameStatePlayGame.CURRENT_YEAR; }
		}

		/// <summary>
		/// Sentinel stored in SpouseID, Parent1ID and Parent2ID to mean no linked sim; IsNPCAlive
		/// treats it as not alive.
		/// </summary>
		public const int NPC_NULL_ID = -1;

		/// <summary>
		/// Inclusive death-age range: callers pass MAX_DEATH_AGE + 1 to Random.Next, whose upper
		/// bound is exclusive, so a roll yields 75 through 120.
		/// </summary>
		public const int MIN_DEATH_AGE = 75;
		public const int MAX_DEATH_AGE = 120;
		public const int NPCBornChance = 2;
		/// <summary>
		/// NewDay compares a 0–99 roll against this, and a lone adult seeks a partner when the roll
		/// is above it, so on 93 of the 100 outcomes (7 through 99).
		/// </summary>
		public const int NPCMarriageChance = 6;

		public GenerationsNames GenerationsNames;
		/// <summary>
		/// Created by Load; NewDay treats a null RNG as the sign that Load has not run yet.
		/// </summary>
		public Random RNG;		
		/// <summary>
		/// Set at the end of Load so later Load calls return at once.
		/// </summary>
		public bool IsLoaded;

		/// <summary>
		/// Formats the date as day/season/year, e.g. day 3 of season 2 in year 5 gives "3/2/5".
		/// </summary>
		public static string GetCurrentDateString()
		{
			return $"{GameStatePlayGame.CURRENT_DAY}/{GameStatePlayGame.CURRENT_SEASON}/{GameStatePlayGame.CURRENT_YEAR}";
		}

		/// <summary>
		/// The exclude check compares references, so only that exact record is skipped and a null
		/// exclude skips nobody; the result is a new list, not a pooled one.
		/// </summary>
		public static List<GenerationsSimData> GetOtherAdultSimsInHome(GenerationsSimData exclude, int houseID)
		{
			//Get a list of all alive sims mapped to this house ID, excluding the argument one
			List<GenerationsSimData> others = new List<GenerationsSimData>();
			foreach(var kvp in GameStatePlayGame.saveData.GenerationsSimSaveData)
			{
				if(kvp.Value != exclude && !kvp.Value.IsDead && kvp.Value.HouseID == houseID && kvp.Value.IsAdult)
				{
					others.Add(kvp.Value);
				}
			}

			return others;
		}

		/// <summary>
		/// Scratch set of house IDs that CheckDeathDogSpawns and OnEnterLevel use to allow one
		/// spawn per house; each pass clears it before filling it.
		/// </summary>
		public HashSet<int> SharedHashSetInt = new HashSet<int>();
		/// <summary>
		/// Death dogs currently in the world, kept so ClearDeathDogs can remove them and
		/// OnHourChanged can tell whether any are out.
		/// </summary>
		public List<ScriptSim_NPC> DeathDogs = new List<ScriptSim_NPC>();
		/// <summary>
		/// KillNPC removes a sim's NPC from this list when the sim dies.
		/// </summary>
		public List<ScriptSim_NPC> CurrentLivingGenerationsNPCs = new List<ScriptSim_NPC>();

		/// <summary>
		/// Buying a shop can change what that home's adults should be doing, so their routines are
		/// rebuilt.
		/// </summary>
		public void OnBuyShop(BuyShopMessage message)
		{
			UpdateRolesForHouseAdults(message.Shop.HomeID);
		}

		/// <summary>
		/// Rebuilds the routine of each living adult whose HouseID matches; children and dead sims
		/// keep theirs. Called after moves, deaths and shop purchases.
		/// </summary>
		public void UpdateRolesForHouseAdults(int houseID)
		{
			foreach(var kvp in GameStatePlayGame.saveData.GenerationsSimSaveData)
			{
				if(!kvp.Value.IsDead && kvp.Value.HouseID == houseID &&  kvp.Value.IsAdult)
				{
					kvp.Value.GetNewRoutine(false);
				}
			}
		}

		/// <summary>
		/// Loads only once, since a non-null GenerationsNames means the lists are already in
		/// memory; TypeNameHandling.Auto lets type names written in the JSON choose concrete types
		/// for polymorphic members.
		/// </summary>
		public void LoadNames()
		{
			if (GenerationsNames != null)
			{
				return;
			}

			JsonSerializer serializer = new JsonSerializer
			{
				TypeNameHandling = TypeNameHandling.Auto
			};

			using (FileStream s = File.OpenRead(GenerationsNames.FilePath))
			{
				using (StreamReader sr = new StreamReader(s))
				{
					using (JsonTextReader reader = new JsonTextReader(sr))
					{
						GenerationsNames = serializer.Deserialize<GenerationsNames>(reader);
					}
				}
			}
		}

		/// <summary>
		/// Order matters: names and RNG must exist before SetupFirstGenerationSims or
		/// GenerateNewNPC run. Sims are only set up when both saveData and Overview exist, because
		/// seeding looks homes up in Overview.HomeLookup; the subscription and IsLoaded are set
		/// either way.
		/// </summary>
		public void Load()
		{
			if (IsLoaded)
			{
				return;
			}

			LoadNames();
			RNG = new Random();
			if (GameStatePlayGame.saveData != null && GameStatePlayGame.Overview != null)
			{
                // An empty sim table means a fresh save, so the first generation is seeded before
                // NPCs are created for it.
                if(GenerationsSimSaveData.Count == 0)
                {
                    SetupFirstGenerationSims();
                }
                
                CreateSims();
			}

			GlobalMessageService.Subscribe<BuyShopMessage>(this, OnBuyShop);
			IsLoaded = true;
		}

		/// <summary>
		/// Drops the shop-purchase subscription made by Load, and does nothing if Load never
		/// completed.
		/// </summary>
		public void Unload()
		{
			if(!IsLoaded)
			{
				return;
			}

			GlobalMessageService.Unsubscribe<BuyShopMessage>(this);
		}

		/// <summary>
		/// Finds the sim's home postbox, takes the tile one row below its centre (+1 in Y) and asks
		/// the map for the nearest valid tile; spawn stays Point.Zero and false is returned when
		/// there is no postbox or no valid tile.
		/// </summary>
		public bool TryGetPostboxSpawn(GenerationsSimData simData, out Point spawn)
		{
			spawn = Point.Zero;
			InteractableObject postbox = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Postbox, simData.HouseID);
			if (postbox == null)
			{
				return false;
			}

			Point tileSpawn;
			bool foundGoodSpot = TopDownMap.TryGetNearestValidTile(TopDownMap.ToTilePoint(postbox.Location.Center) + new Point(0, 1), out tileSpawn);
			if (!foundGoodSpot)
			{
				return false;
			}

			spawn = TopDownMap.ToWorldPoint(tileSpawn, true);
			return true;
		}

		/// <summary>
		/// Does nothing in daylight. For each living adult on the current map whose death is not
		/// today but whose DayDiffCurrentDate is 7 or less, spawns one non-interactive "Black
		/// Shuck" NPC at that home's postbox, with at most one per house.
		/// </summary>
		public void CheckDeathDogSpawns()
		{
			if (!GameStatePlayGame.IsDark())
			{
				return;
			}

			List<GenerationsSimData> livingAdults = GetLivingAdults();
			// Cleared before use because OnEnterLevel fills the same set.
			SharedHashSetInt.Clear();
			foreach (var simData in livingAdults)
			{
				if (simData.NPC.CurrentLevel != GameStatePlayGame.GetCurrentMapID())
				{
					continue;
				}

				// If today is their death date, let them die and play their funeral rather than have spawn a death dog
				if (simData.DeathDate.IsToday())
				{
					continue;
				}

				// A DayDiffCurrentDate of 8 or more skips the sim; 7 or less still allows a dog.
				if(simData.DeathDate.DayDiffCurrentDate() > 7)
				{
					continue;
				}

				//Only one death dog per house
				if(SharedHashSetInt.Contains(simData.HouseID))
				{
					continue;
				}

				Point spawn;
				if (!TryGetPostboxSpawn(simData, out spawn))
				{
					continue;
				}

				// Registered through AddTemporarySim and tracked in DeathDogs so ClearDeathDogs
				// can remove it later.
				ScriptSim_NPC deathDog = SimManager.CreateScriptedNPC(spawn, ScriptedBehaviours.None, Gender.Male, CharacterManager.GetCharacter("Black Shuck"));
				deathDog.CanInteract = false;
				deathDog.CanTalk = false;
				SimManager.AddTemporarySim(deathDog);
				SharedHashSetInt.Add(simData.HouseID);
				DeathDogs.Add(deathDog);
			}

			// The list was rented from GlobalObjectPool by GetLivingSims, so it is handed back
			// here and must not be used afterwards.
			GlobalObjectPool.Return(livingAdults);
		}

		/// <summary>
		/// Removes each tracked dog from SimManager, then empties the list so the next dark hour
		/// may spawn again.
		/// </summary>
		public void ClearDeathDogs()
		{
			foreach (var deathDog in DeathDogs)
			{
				SimManager.RemoveTemporarySim(deathDog);
			}

			DeathDogs.Clear();
		}

		/// <summary>
		/// While dark, spawning is tried only when no dog is out, so dogs appear once per night
		/// rather than every hour; the first hour that is not dark removes any that remain.
		/// </summary>
		public void OnHourChanged()
		{
            if(GameStatePlayGame.IsDark())
            {
                if (DeathDogs.Count > 0)
                {
                    return;
                }

                CheckDeathDogSpawns();
            }
            //make sure any left over death dogs get cleared out at dawn
            else
            {
                if (DeathDogs.Count > 0)
                {
                    ClearDeathDogs();
                }

            }
		}

		/// <summary>
		/// On a level change the previous map's dogs are discarded and the dog check reruns for the
		/// new map; that check itself does nothing in daylight. A non-interactive "Stork" is then
		/// spawned at the postbox of each house on this map with a baby born today. Storks go in as
		/// temporary sims but not into DeathDogs, so ClearDeathDogs does not remove them.
		/// </summary>
		public void OnEnterLevel()
		{
			ClearDeathDogs();
			CheckDeathDogSpawns();

			List<GenerationsSimData> livingBabies = GetLivingBabies();
			// Clearing again drops the house IDs recorded for death dogs, so one house can get
			// both a dog and a stork.
			SharedHashSetInt.Clear();
			foreach (var simData in livingBabies)
			{
				if (simData.NPC.CurrentLevel != GameStatePlayGame.GetCurrentMapID())
				{
					continue;
				}

				if (!simData.Birthdate.IsToday())
				{
					continue;
				}

				//Only one stork per house
				if (SharedHashSetInt.Contains(simData.HouseID))
				{
					continue;
				}

				Point spawn;
				if (!TryGetPostboxSpawn(simData, out spawn))
				{
					continue;
				}

				ScriptSim_NPC stork = SimManager.CreateScriptedNPC(spawn, ScriptedBehaviours.None, Gender.Male, CharacterManager.GetCharacter("Stork"));
				stork.CanInteract = false;
				stork.CanTalk = false;
				SimManager.AddTemporarySim(stork);
				SharedHashSetInt.Add(simData.HouseID);
			}

			// The pooled list from GetLivingBabies goes back to the pool here.
			GlobalObjectPool.Return(livingBabies);
		}

		/// <summary>
		/// Creates the in-world NPC for each saved sim whose ID is not yet in
		/// SimManager.PermanentSimLookup, so each ID gets a single NPC; the returned NPC is not
		/// used here.
		/// </summary>
		public void CreateSims()
		{
			if (GameStatePlayGame.saveData == null)
			{
				return;
			}

			foreach (var kvp in GenerationsSimSaveData)
			{
				if(SimManager.PermanentSimLookup.ContainsKey(kvp.Key))
				{
					continue;
				}

				var scriptSimNPC = kvp.Value.CreateNPC(false);
            }
            
		}

		/// <summary>
		/// Both public overloads resolve the save record and share the private KillNPC below.
		/// </summary>
		public void KillNPC(int id)
		{
			GenerationsSimData data = GenerationsSimData.FromID(id);
			KillNPC(data);
		}

		public void KillNPC(ScriptSim_NPC npc)
		{
			GenerationsSimData data = GenerationsSimData.FromNPC(npc, false);
			KillNPC(data);
		}

		/// <summary>
		/// A sim already dead returns at once, so repeated calls change nothing. Otherwise both NPC
		/// and record are marked dead, the surviving spouse is unlinked, the game is notified, the
		/// NPC leaves CurrentLivingGenerationsNPCs and the remaining adults in the house get new
		/// routines.
		/// </summary>
		void KillNPC(GenerationsSimData data)
		{
			if (data.IsDead)
			{
				return;
			}

			ScriptSim_NPC npc = data.NPC;
			npc.Dead = true;
			npc.Active = false;
			data.IsDead = true;

			// Only the partner's link is reset; the dead sim's own SpouseID keeps its old value.
			if(data.SpouseID != NPC_NULL_ID)
			{
				GenerationsSimData spouse = GenerationsSimData.FromID(data.SpouseID);
				spouse.SpouseID = NPC_NULL_ID;
			}

			GameStatePlayGame.HandleNPCDied(data.ID);
			CurrentLivingGenerationsNPCs.Remove(data.NPC);

			UpdateRolesForHouseAdults(data.HouseID);
		}

		/// <summary>
		/// Builds one new sim record, stores it in GenerationsSimSaveData and creates its NPC.
		/// Family name and house come from parent1, else parent2, else a random family name and the
		/// given house. A null gender is picked by RNG.Next(0, 10) &gt;= 5: rolls 5–9 give male,
		/// rolls 0–4 give female.
		/// </summary>
		GenerationsSimData GenerateNewNPC(bool isAdult, GenerationsSimHouseData house, Gender? gender, int? parent1ID, int? parent2ID)
		{
			Gender actualGender = gender ?? (RNG.Next(0, 10) >= 5 ? Gender.Male : Gender.Female);
			string name = "";
			string family = "";
			int houseID = house.ID;

			if (parent1ID.HasValue)
			{
				GenerationsSimData data = GenerationsSimSaveData[parent1ID.Value];
				family = data.FamilyName;
				houseID = data.HouseID;
			}
			else if(parent2ID.HasValue)
			{
				GenerationsSimData data = GenerationsSimSaveData[parent2ID.Value];
				family = data.FamilyName;
				houseID = data.HouseID;
			}

			if(family.Length == 0)
			{
				family = GenerationsNames.FamilyNames.GetRandomItem(RNG);
			}

			// The first name is the first shuffled name whose full "First Family" form no living
			// sim holds; if every name is taken, a random one is used and may match an existing
			// sim.
			List<string> names = (actualGender == Gender.Male) ? GenerationsNames.MaleFirstNames : GenerationsNames.FemaleFirstNames;
			names.Shuffle(RNG);
			foreach (string first in names)
			{
				if (name.Length > 0)
				{
					break;
				}

				if (IsNameAvailable($"{first} {family}"))
				{
					name = first;
				}
			}

			if(name.Length == 0)
			{
				name = names.GetRandomItem(RNG);
			}

			// Adults get an age from ScriptSim_NPC.AdultChange up to 39, since Next excludes 40;
			// babies are age 0 and born today.
			int age = isAdult ? RNG.Next(ScriptSim_NPC.AdultChange, 40) : 0;

			List<GenerationsPersonalityType> personalities = Enum.GetValues(typeof(GenerationsPersonalityType)).Cast<GenerationsPersonalityType>().ToList();
			List<SimPersonalities> simPersonalities = Enum.GetValues(typeof(SimPersonalities)).Cast<SimPersonalities>().ToList();
			List<AgingSetup> agingSetups = CharacterManager.GetAgingSetupsByGender(actualGender);
            AgingSetup aging = agingSetups.GetRandomItem(RNG);

			// The default skin colour is 1–5. With both parents known it is inherited: equal
			// colours are copied, otherwise a value between them inclusive, e.g. parents 2 and 4
			// give Next(2, 5), so 2, 3 or 4.
			int skinColor = RNG.Next(1, 6);
            if(parent1ID != null && parent2ID != null)
            {
                GenerationsSimData parent1 = GenerationsSimSaveData[parent1ID.Value];
                GenerationsSimData parent2 = GenerationsSimSaveData[parent2ID.Value];
                if(parent1.SkinColor == parent2.SkinColor)
                {
                    skinColor = parent1.SkinColor;
                }
                else
                {
                    int min = Math.Min(parent1.SkinColor, parent2.SkinColor);
                    int max = Math.Max(parent1.SkinColor, parent2.SkinColor);
                    skinColor = RNG.Next(min, max + 1);
                }
            }

            // Aging setups without skin tone variants force colour 0, overriding any inherited
            // value.
            if(!aging.HasSkinToneVariants)
            {
                skinColor = 0;
            }

			// Hair is 3 for rolls 0–4 and 4 for rolls 5–9; a skin colour of 2 or below replaces
			// that with any value of AgingSetup.HairColors.
			int hairColor = RNG.Next(0, 10) <= 4 ? 3 : 4;
			if (skinColor <= 2)
			{
				List<AgingSetup.HairColors> hairColors = Enum.GetValues(typeof(AgingSetup.HairColors)).Cast<AgingSetup.HairColors>().ToList();
				hairColor = (int)hairColors.GetRandomItem(RNG);
			}

			GenerationsSimData newData = new GenerationsSimData()
			{
				ID = SimManager.GetUniqueIDForGeneratedSim(),
				FirstName = name,
				FamilyName = family,
				Parent1ID = parent1ID ?? NPC_NULL_ID,
				Parent2ID = parent2ID ?? NPC_NULL_ID,
				HouseID = houseID,
				Gender = actualGender,
				SpawnPosition = house.Spawn,
				GenerationsPersonalityType = personalities.GetRandomItem(RNG),
				AdultSpriteID = aging.AdultID,
                SkinColor = skinColor,
                HairColor = hairColor,
				ClothesColor = RNG.Next(aging.ClothingChoices)
			};

			// Fills SimPersonalities up to two entries, and removing each pick from the candidate
			// list keeps the two distinct.
			while (newData.SimPersonalities.Count < 2)
			{
				SimPersonalities personality = simPersonalities.GetRandomItem(RNG);
				simPersonalities.Remove(personality);
				newData.SimPersonalities.Add(personality);
			}
            

			// CreateStoryData receives the record with names, family, house and personality
			// already filled.
			newData.StoryData = GenerationsStoryManager.CreateStoryData(newData);

			if (age == 0)
			{
				newData.Birthdate = new Birthdate(GameStatePlayGame.CURRENT_DAY, GameStatePlayGame.CURRENT_SEASON, GameStatePlayGame.CURRENT_YEAR);
			}
			else
			{
				// Adults get a random day and season in year CURRENT_YEAR minus age, e.g. age 25
				// in year 30 gives a birth year of 5.
				newData.Birthdate = new Birthdate(BaseGame.randgenerator.Next(1, GameStatePlayGame.DAYS_IN_SEASON + 1), BaseGame.randgenerator.Next(1, GameStatePlayGame.SEASONS_IN_YEAR + 1), GameStatePlayGame.CURRENT_YEAR - age);
			}

			// The death year is the birth year plus 75–120, e.g. born in year 5 with a roll of 80
			// dies in year 85, on a random day and season.
			newData.DeathDate = new Birthdate(BaseGame.randgenerator.Next(1, GameStatePlayGame.DAYS_IN_SEASON + 1), BaseGame.randgenerator.Next(1, GameStatePlayGame.SEASONS_IN_YEAR + 1), newData.Birthdate.year + RNG.Next(MIN_DEATH_AGE, MAX_DEATH_AGE + 1));

			// RelatedFamilies collects both parents' family names and the sim's own without
			// duplicates; NewDay later passes it to GetUnmarriedAdults to keep partners outside
			// these families.
			if (parent1ID.HasValue)
			{
				GenerationsSimData parent1 = GenerationsSimSaveData[parent1ID.Value];
				string parent1Family = parent1.FamilyName;
				newData.RelatedFamilies.Add(parent1Family);
			}

			if(parent2ID.HasValue)
			{
				GenerationsSimData parent2 = GenerationsSimSaveData[parent2ID.Value];
				string parent2Family = parent2.FamilyName;
				if(!newData.RelatedFamilies.Contains(parent2Family))
				{
					newData.RelatedFamilies.Add(parent2Family);
				}
			}

			if(!newData.RelatedFamilies.Contains(newData.FamilyName))
			{
				newData.RelatedFamilies.Add(newData.FamilyName);
			}

			// Three likes come from the personality type; the likes are passed in when the three
			// hates are chosen. Both are stored as ints.
			newData.Likes = GenerationsPersonalityManager.GetLikes(newData.GenerationsPersonalityType, 3).Select(t => (int)t).ToList();
			newData.Hates = GenerationsPersonalityManager.GetHates(newData.GenerationsPersonalityType, newData.Likes, 3).Select(t => (int)t).ToList();

			// The record joins the saved table before its NPC is created, and the method returns
			// the record, not the NPC.
			GenerationsSimSaveData.Add(newData.ID, newData);

			ScriptSim_NPC npc = newData.CreateNPC(true);
			return newData;
		}

		/// <summary>
		/// Sets HouseID and points the NPC's AssociatedLevel and AssociatedHome at the matching
		/// entry in Overview.HomeLookup. Callers rebuild roles themselves, and TotalNPCs is
		/// recounted later in NewDay.
		/// </summary>
		public void SetNPCHouse(GenerationsSimData npc, int houseID)
		{
			npc.HouseID = houseID;
			SimHome home = GameStatePlayGame.Overview.HomeLookup[houseID];
			npc.HouseID = houseID;
			npc.NPC.AssociatedLevel = home.HomeLevel;
			npc.NPC.AssociatedHome = home.UID;
		}

		/// <summary>
		/// Returns living sims of any age whose HouseID matches, in a new list.
		/// </summary>
		public List<GenerationsSimData> GetNPCsByHouse(int id)
		{
			List<GenerationsSimData> simsInHome = new List<GenerationsSimData>();
			foreach (var kvp in GenerationsSimSaveData)
			{
				if (kvp.Value.IsDead)
				{
					continue;
				}

				if (kvp.Value.HouseID == id)
				{
					simsInHome.Add(kvp.Value);
				}
			}

			return simsInHome;
		}

		/// <summary>
		/// True for a shared family name or a direct parent–child link in either direction; other
		/// kinship with a different family name, such as a grandparent, returns false.
		/// </summary>
		public bool AreSameFamily(GenerationsSimData sim1, GenerationsSimData sim2)
		{
			if(sim1.FamilyName == sim2.FamilyName)
			{
				return true;
			}

			if(sim1.Parent1ID == sim2.ID || sim2.Parent1ID == sim1.ID)
			{
				return true;
			}

			if (sim1.Parent2ID == sim2.ID || sim2.Parent2ID == sim1.ID)
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// Marriage candidates must be living, have a death date, take part in the life simulation,
        /// be able to move house, match the gender, fall outside excludeFamilyNames, be unmarried
        /// and be adult. With excludeSim set, that sim and anyone AreSameFamily with it are dropped
        /// too.
        /// </summary>
        public List<GenerationsSimData> GetUnmarriedAdults(Gender gender, List<string> excludeFamilyNames = null, GenerationsSimData excludeSim = null)
        {
            List<GenerationsSimData> unmarriedSimsByGender = new List<GenerationsSimData>();

            foreach (var kvp in GenerationsSimSaveData)
            {
                var simData = kvp.Value;
                if(simData.IsDead || simData.DeathDate == null || simData.ExcludeLifeSim)
                {
                    continue;
                }

                if(!simData.CanMoveHouse)
                {
                    continue;
                }

                if (excludeSim != null)
                {
                    if (simData.ID == excludeSim.ID)
                    {
                        continue;
                    }

                    if (AreSameFamily(excludeSim, simData))
                    {
                        continue;
                    }
                }

                if (simData.Gender != gender)
                {
                    continue;
                }

                if (excludeFamilyNames != null && excludeFamilyNames.Contains(simData.FamilyName))
                {
                    continue;
                }

                if (simData.SpouseID != NPC_NULL_ID)
                {
                    continue;
                }

                if(!simData.IsAdult)
                {
                    continue;
                }

                unmarriedSimsByGender.Add(kvp.Value);
            }

            return unmarriedSimsByGender;
		}

        /// <summary>
        /// Returns living, unmarried, movable adults with a death date, taken only from homes whose
        /// stored TotalNPCs is above 1, so a move does not take a home's last recorded resident.
        /// TotalNPCs is the count saved by NewDay, not a live count.
        /// </summary>
        public List<GenerationsSimData> GetNPCsForEmptyHouse()
        {
            List<GenerationsSimData> npcs = new List<GenerationsSimData>();

            foreach (var v in GenerationsSimSaveData)
            {
                GenerationsSimData data = v.Value;
                if (data.IsDead)
                {
                    continue;
                }

                if(data.DeathDate == null)
                {
                    continue;
                }

                if(!data.CanMoveHouse)
                {
                    continue;
                }

                if (data.SpouseID != NPC_NULL_ID)
                {
                    continue;
                }

                if (!data.IsAdult)
                {
                    continue;
                }

                if(GenerationsHouseSaveData[data.HouseID].TotalNPCs <= 1)
                {
                    continue;
                }

                npcs.Add(data);
            }

            return npcs;
        }

		public List<GenerationsSimData> GetNPCsNearlyReadyForEmptyHouse()
		{
			// A child qualifies when they are at most 1 year short of ScriptSim_NPC.AdultChange.
			// Children further from adulthood than that are skipped.
			int age = 1;

			List<GenerationsSimData> npcs = new List<GenerationsSimData>();

			foreach (var v in GenerationsSimSaveData)
			{
				GenerationsSimData data = v.Value;
				if (data.IsDead)
				{
					continue;
				}

				if (data.DeathDate == null)
				{
					continue;
				}

				if (!data.CanMoveHouse)
				{
					continue;
				}

				if (data.SpouseID != NPC_NULL_ID)
				{
					continue;
				}

				if (data.IsAdult)
				{
					continue;
				}

				// A child one year short of AdultChange has ageDiff 1 and qualifies; one two years
				// short has 2 and is skipped. NewDay uses the count to hold back new adults for
				// empty homes.
				int ageDiff = ScriptSim_NPC.AdultChange - data.CurrentAge;
				if (ageDiff > age)
				{
					continue;
				}

				if (GenerationsHouseSaveData[data.HouseID].TotalNPCs <= 1)
				{
					continue;
				}

				npcs.Add(data);
			}

			return npcs;
		}

		/// <summary>
		/// Living sims in the house whose spouse is still alive, so a married couple contributes
		/// both partners and counts as 2.
		/// </summary>
		public List<GenerationsSimData> GetMarriedNPCsInHouse(int houseID)
		{
			List<GenerationsSimData> npcs = new List<GenerationsSimData>();

			foreach (var v in GenerationsSimSaveData)
			{
				GenerationsSimData data = v.Value;
				if (data.IsDead)
				{
					continue;
				}

				if (data.DeathDate == null)
				{
					continue;
				}

				if(data.HouseID != houseID)
				{
					continue;
				}

				if(data.SpouseID == NPC_NULL_ID)
				{
					continue;
				}

				if(!IsNPCAlive(data.SpouseID))
				{
					continue;
				}

				npcs.Add(data);
			}

			return npcs;
		}

		/// <summary>
		/// False for NPC_NULL_ID, for IDs with no saved record and for dead sims.
		/// </summary>
		public bool IsNPCAlive(int id)
		{
			if(id == NPC_NULL_ID)
			{
				return false;
			}

			GenerationsSimData data;
			//has the ID not been generated yet, but is baked into a bio
			if(!GenerationsSimSaveData.TryGetValue(id, out data))
			{
				return false;
			}

			return !data.IsDead;
		}

		/// <summary>
		/// Living sims in the house with no spouse, children included; a widowed sim counts here
		/// because KillNPC reset their SpouseID.
		/// </summary>
		public List<GenerationsSimData> GetUnmarriedNPCsInHouse(int houseID)
		{
			List<GenerationsSimData> npcs = new List<GenerationsSimData>();

			foreach (var v in GenerationsSimSaveData)
			{
				GenerationsSimData data = v.Value;
				if (data.IsDead)
				{
					continue;
				}

				if (data.DeathDate == null)
				{
					continue;
				}

				if (data.HouseID != houseID)
				{
					continue;
				}

				if (data.SpouseID != NPC_NULL_ID)
				{
					continue;
				}

				npcs.Add(data);
			}

			return npcs;
		}

		/// <summary>
		/// The daily step runs in order: deaths and coming of age, then per-house moves, marriages
		/// and births, then a TotalNPCs recount for every house.
		/// </summary>
		public void NewDay()
		{
			//If for some reason we never loaded up the sim data before starting a new day
			if(RNG == null)
			{
				Load();
			}

            //first day, create the first generation of sims
            if(GenerationsSimSaveData.Count == 0)
            {
                SetupFirstGenerationSims();
                // Returns right after seeding, so no deaths, moves or births happen that day.
                return;
            }

			GenerationsEventLog log;
			// The current year's log is created the first time it is needed.
			if (!GenerationsEventsByYear.TryGetValue(GameStatePlayGame.CURRENT_YEAR, out log))
			{
				log = new GenerationsEventLog();
				GenerationsEventsByYear.Add(GameStatePlayGame.CURRENT_YEAR, log);
			}

			foreach (var v in GenerationsSimSaveData)
			{
				GenerationsSimData data = v.Value;
				if (!data.IsDead)
				{
					if (data.DeathDate != null)
					{
						// A death date that is today or already past kills the sim, queues a
						// funeral dated today and logs the age at death; continue skips the
						// coming-of-age check for them.
						if (data.DeathDate.IsToday() || data.DeathDate.HasPassed())
						{
							KillNPC(data);
							GameStatePlayGame.saveData.ActiveEventList.Funerals.Add(new FuneralEvent(data.ID, IngameCalendarDate.CreateToday()));
							log.AddSimDied(data.ID, data.CurrentAge);
							continue;
						}
					}

					//sim coming of age
					if ((data.SimRoleType == SimRoleType.Baby && !data.IsBaby) ||
						((data.SimRoleType == SimRoleType.GoodChild || data.SimRoleType == SimRoleType.BadChild) && !data.IsKid))
					{
						// A role still set to Baby or a child type after the age flags have moved
						// on gets a new routine, then the sprite and character setup are refreshed
						// for the new age.
						data.GetNewRoutine(true);
						data.NPC.HandleCharacterSprite();
						data.NPC.SetupBasedOnCharacterInfo();
					}
				}
			}

			// Counts empty homes found this day for which no existing adult could be moved in.
			int houseIDWithNoSims = 0;

			foreach (var kvpHouse in GenerationsHouseSaveData)
			{
				int houseID = kvpHouse.Key;
				GenerationsSimHouseData house = kvpHouse.Value;
				List<GenerationsSimData> npcsInThisHouse = GetNPCsByHouse(houseID);

				//Households with a sim excluded from the life simulation are left untouched
				bool excludeHouseLifeRestriction = false;
				foreach(GenerationsSimData npc in npcsInThisHouse)
				{
					if(npc.ExcludeLifeSim)
					{
						excludeHouseLifeRestriction = true;
					}
				}

				if (!excludeHouseLifeRestriction)
				{
					if (npcsInThisHouse.Count == 0)
					{
						//Add someone new to replace the empty home, use other people
						List<GenerationsSimData> npcsWithoutAHome = GetNPCsForEmptyHouse();
						if (npcsWithoutAHome.Count > 0)
						{
							// A random eligible adult moves in, and roles are rebuilt both in the
							// home they left and the one they entered.
							GenerationsSimData newlyReady = npcsWithoutAHome.GetRandomItem(RNG);
							int oldHome = newlyReady.HouseID;
							SetNPCHouse(newlyReady, houseID);
							UpdateRolesForHouseAdults(oldHome);
							UpdateRolesForHouseAdults(newlyReady.HouseID);
							log.AddSimMovedIntoHouse(newlyReady.ID, houseID);
						}
						//if no one is available to move in, generate a totally new person
						else
						{
							houseIDWithNoSims++;

							//only create new people if we aren't getting too many new sims that are too close together in age
							List<GenerationsSimData> npcsReadyButNoHome = GetNPCsNearlyReadyForEmptyHouse();
							// New adults are generated only while nearly grown children number
							// fewer than the empty homes found so far; with 2 such children, the
							// first two empty homes wait and the third gets a new adult.
							if (npcsReadyButNoHome.Count < houseIDWithNoSims)
							{
								GenerationsSimData newNPC = GenerateNewNPC(true, house, null, null, null);
								log.AddNewSimCreated(newNPC.ID, houseID);
								SetNPCHouse(newNPC, houseID);
								UpdateRolesForHouseAdults(houseID);
								log.AddSimMovedIntoHouse(newNPC.ID, houseID);
							}
						}
					}
					else if (npcsInThisHouse.Count < house.TotalBeds)
					{
						// Below its bed count, a house with exactly one living married couple may
						// get a baby, and a house with a single occupant may get a partner.
						List<GenerationsSimData> marriedNPCs = GetMarriedNPCsInHouse(houseID);

						//Room for offspring!
						if (marriedNPCs.Count == 2)
						{
							// Births are tried only on days 1 and 8, and only while fewer than two
							// unmarried sims live in the house.
							if (GameStatePlayGame.CURRENT_DAY == 1 || GameStatePlayGame.CURRENT_DAY == 8)
							{
								List<GenerationsSimData> unmarriedNPCs = GetUnmarriedNPCsInHouse(houseID);
								if (unmarriedNPCs.Count < 2)
								{
									GenerationsSimData n1 = marriedNPCs[0];
									GenerationsSimData n2 = marriedNPCs[1];

									// The chance is the sum of both partners' virility at their
									// current ages, e.g. 30 + 25 = 55 means rolls 1–55 out of
									// 1–100 produce a baby.
									int virility = n1.NPC.stats.GetVirility((int)n1.CurrentAge, 100) + n2.NPC.stats.GetVirility((int)n2.CurrentAge, 100);
									if (RNG.Next(1, 101) <= virility)
									{
										GenerationsSimData babyData = GenerateNewNPC(false, house, null, n1.ID, n2.ID);

										log.AddSimBorn(n1.ID, n2.ID, babyData.ID);
									}
								}
							}
						}
						//Otherwise, maybe add a single person to an empty spot if they want?
						else if (npcsInThisHouse.Count == 1)
						{
							GenerationsSimData resident = npcsInThisHouse[0];

							// The lone resident must be an adult; with NPCMarriageChance at 6 the
							// roll passes on 7 through 99.
							if (resident.IsAdult && RNG.Next(0, 100) > NPCMarriageChance)
							{
								Gender genderMatch = resident.Gender == Gender.Male ? Gender.Female : Gender.Male;

								//Male-male and Female-female relationships
								if (RNG.Next(0, 100) < 20)
								{
									// Rolls 0–19, so 20 in 100, switch the match to the resident's
									// own gender.
									genderMatch = resident.Gender == Gender.Male ? Gender.Male : Gender.Female;
								}

								// Excludes the resident, anyone AreSameFamily with them and every
								// family in their RelatedFamilies.
								List<GenerationsSimData> unmarriedNPCs = GetUnmarriedAdults(genderMatch, resident.RelatedFamilies, resident);

								GenerationsSimData spouse;

								if (unmarriedNPCs.Count > 0)
								{
									spouse = unmarriedNPCs.GetRandomItem(RNG);
									int oldHome = spouse.HouseID;
									SetNPCHouse(spouse, houseID);
									UpdateRolesForHouseAdults(oldHome);
									UpdateRolesForHouseAdults(spouse.HouseID);
									log.AddSimMovedIntoHouse(spouse.ID, houseID);
								}
								else
								{
									spouse = GenerateNewNPC(true, house, genderMatch, null, null);
									log.AddNewSimCreated(spouse.ID, houseID);
									SetNPCHouse(spouse, houseID);
									UpdateRolesForHouseAdults(houseID);
									log.AddSimMovedIntoHouse(spouse.ID, houseID);
								}

								// Both sides are linked so GetMarriedNPCsInHouse sees a pair and
								// the house can try for a baby on later birth days.
								spouse.SpouseID = resident.ID;
								resident.SpouseID = spouse.ID;
								log.AddMarriage(spouse.ID, resident.ID);                             
							}
						}
					}

					// Recounted at once so houses later in this loop see the new count in
					// GetNPCsForEmptyHouse.
					house.TotalNPCs = GetNPCsByHouse(houseID).Count;
				}
			}

			// The final pass recounts every house, including those skipped for ExcludeLifeSim and
			// homes that lost a resident to a move made later in the loop.
			foreach (var kvpHouse in GenerationsHouseSaveData)
			{
				GenerationsSimHouseData house = kvpHouse.Value;
				List<GenerationsSimData> npcsInHouse = GetNPCsByHouse(house.ID);
				house.TotalNPCs = npcsInHouse.Count;
			}
		}

        //Creates the sim data for the existing NPCs that live in a home
        public void SetupFirstGenerationSims()
        {
            // Each qualifying permanent NPC becomes a saved sim, with its home's record created
            // and its beds counted along the way.
            foreach (var i in SimManager.PermanentSims)
            {
                if (i is ScriptSim_NPC)
                {
                    ScriptSim_NPC npc = (ScriptSim_NPC)i;
                    // Skips NPCs with no home (-1 or 0), members of the player family and masters.
                    if (npc.AssociatedHome == -1 || npc.AssociatedHome == 0 ||
                        npc.IsPlayerFamily() ||
                        npc.IsMaster())
                    {
                        continue;
                    }

                    string[] names = npc.Name.Split(' ');
                    // Names must have two or three space-separated parts and the last part becomes
                    // the family name, e.g. "A B C" gives first name A and family C.
                    if (names.Length != 2 && names.Length != 3)
                    {
                        continue;
                    }

                    GenerationsSimData createGenerationsSimData = GenerationsSimData.FromNPC(npc, true);
					SimHome thisSimHome = GameStatePlayGame.Overview.HomeLookup[npc.AssociatedHome];

					// Rolls 75–120, then clamps to at least the NPC's age + 10, e.g. age 70 with a
					// roll of 76 gives 80.
					int deathAge = MathHelper.Clamp(RNG.Next(MIN_DEATH_AGE, MAX_DEATH_AGE + 1), npc.Age + 10, MAX_DEATH_AGE);

					if (npc.IsAdult())
					{
						// Seeded adults stay in their homes, because GetUnmarriedAdults and
						// GetNPCsForEmptyHouse pass over sims that cannot move.
						createGenerationsSimData.CanMoveHouse = false;
					}

					// This NPC is flagged ExcludeLifeSim, which keeps its household out of
					// NewDay's house step and keeps it out of marriage candidates.
					if (npc.UniqueID == 105)
					{
						createGenerationsSimData.ExcludeLifeSim = true;
					}

					//If the setup has custom values for spouses/death, use them
					GenerationsSimHouseData homeData;
					// A preset inside the list's range overrides the death age and any spouse or
					// parent that is not NPC_NULL_ID; a negative preset death age later leaves
					// DeathDate null.
					if (npc.NPCInfoPreset >= 0 && npc.NPCInfoPreset < NPCInfoManager.InfoPresets.Count)
                    {
						NPCInfo predefined = NPCInfoManager.InfoPresets[npc.NPCInfoPreset];
                        deathAge = predefined.DeathAge;
						if (predefined.SpouseID != NPC_NULL_ID)
						{
							createGenerationsSimData.SpouseID = predefined.SpouseID;							
						}

						if (predefined.Parent1ID != NPC_NULL_ID)
						{
							createGenerationsSimData.Parent1ID = predefined.Parent1ID;
						}

						if (predefined.Parent2ID != NPC_NULL_ID)
						{
							createGenerationsSimData.Parent2ID = predefined.Parent2ID;
						}
					}

					// A house record is created for its first resident, and TotalBeds grows by one
					// per seeded resident; NewDay treats that count as the house's capacity.
					if (!GenerationsHouseSaveData.TryGetValue(npc.AssociatedHome, out homeData))
                    {
						homeData = new GenerationsSimHouseData()
						{
							ID = npc.AssociatedHome,
							Name = thisSimHome.Name,
							TotalBeds = 0,
							Spawn = thisSimHome.Position
						};

						GenerationsHouseSaveData.Add(homeData.ID, homeData);
                    }
					homeData.TotalBeds++;

                    createGenerationsSimData.FirstName = names[0];
                    createGenerationsSimData.FamilyName = names[1];
                    if (names.Length == 3)
                    {
                        createGenerationsSimData.FamilyName = names[2];
                    }

                    createGenerationsSimData.SimPersonalities.AddRange(i.saveData.Personalities);

					// With a null DeathDate NewDay never kills the sim, and GetLivingSims, the
					// marriage query and the moving queries all leave it out.
					if (deathAge < 0)
                    {
						createGenerationsSimData.DeathDate = null;
                    }
                    else
                    {
						createGenerationsSimData.DeathDate = new Birthdate(BaseGame.randgenerator.Next(1, GameStatePlayGame.DAYS_IN_SEASON + 1), BaseGame.randgenerator.Next(1, GameStatePlayGame.SEASONS_IN_YEAR + 1), createGenerationsSimData.Birthdate.year + deathAge);
					}
                }
            }
        }

        /// <summary>
        /// Checks against the full Name of living sims only, so a dead sim's name can be reused.
        /// </summary>
        public bool IsNameAvailable(string name)
        {
            foreach (var simDataKvp in GenerationsSimSaveData)
            {
                GenerationsSimData simData = simDataKvp.Value;
                if (simData.IsDead)
                {
                    continue;
                }

                if (simData.Name == name)
                {
                    return false;
                }
            }

            return true;
        }

        internal string GetRandomFirstName(Gender gender)
        {
            List<string> names = (gender == Gender.Male) ? GenerationsNames.MaleFirstNames : GenerationsNames.FemaleFirstNames;

            return names.GetRandomItem(null);
        }

        /// <summary>
        /// Returns a list rented from GlobalObjectPool, which the caller owns and should give back
        /// with GlobalObjectPool.Return, as CheckDeathDogSpawns and OnEnterLevel do. Clear is
        /// needed because a rented list may still hold earlier items. Sims without a DeathDate are
        /// left out.
        /// </summary>
        public List<GenerationsSimData> GetLivingSims(int excludeSimID = -1)
        {
            List<GenerationsSimData> outSims = GlobalObjectPool<List<GenerationsSimData>>.Rent();
            outSims.Clear();

            foreach (var kvpSim in GenerationsSimSaveData)
            {
                var simData = kvpSim.Value;
                if (simData.IsDead)
                {
                    continue;
                }

                if (simData.DeathDate == null)
                {
                    continue;
                }

                if (simData.ID == excludeSimID)
                {
                    continue;
                }

                outSims.Add(simData);
            }

            return outSims;
        }

        public List<GenerationsSimData> GetLivingAdults(int excludeSimID = -1)
        {
            List<GenerationsSimData> livingSims = GetLivingSims(excludeSimID);
            // Filters the pooled list in place, walking backwards so RemoveAt does not shift items
            // not yet visited.
            for (int i = livingSims.Count - 1; i >= 0; i--)
            {
                if (!livingSims[i].IsAdult)
                {
                    livingSims.RemoveAt(i);
                }
            }

            return livingSims;
        }

        public List<GenerationsSimData> GetLivingKids(int excludeSimID = -1)
        {
            // Same in-place backward filter as GetLivingAdults, keeping only sims whose IsKid is
            // true.
            List<GenerationsSimData> livingSims = GetLivingSims(excludeSimID);
            for (int i = livingSims.Count - 1; i >= 0; i--)
            {
                if (!livingSims[i].IsKid)
                {
                    livingSims.RemoveAt(i);
                }
            }

            return livingSims;
        }

        public List<GenerationsSimData> GetLivingBabies(int excludeSimID = -1)
        {
            // Same in-place backward filter, keeping only babies; OnEnterLevel uses it to find
            // newborns for storks.
            List<GenerationsSimData> livingSims = GetLivingSims(excludeSimID);
            for (int i = livingSims.Count - 1; i >= 0; i--)
            {
                if (!livingSims[i].IsBaby)
                {
                    livingSims.RemoveAt(i);
                }
            }

            return livingSims;
        }

        /// <summary>
        /// Returns without sending when the current year has no log or the log has no births,
        /// deaths, newcomers or marriages. LoadMails runs last so the mailbox picks up the changed
        /// found and opened sets.
        /// </summary>
        public void SendEndOfYearLetter()
        {
            GenerationsEventLog log;
            if (!GameStatePlayGame.saveData.GenerationsEventsByYear.TryGetValue(GameStatePlayGame.CURRENT_YEAR, out log))
            {
                return;
            }

            if (log.SimsBorn.Count == 0 &&
                    log.SimsDied.Count == 0 &&
                    log.NewSimsCreated.Count == 0 &&
                    log.Marriages.Count == 0)
            {
                return;
            }

            int letterIndex = 26; // hard coded index of the end of year letter
            GameStatePlayGame.saveData.LastEndOfYearLetterYear = GameStatePlayGame.CURRENT_YEAR; // ReplaceEndOfYearContent uses this to pick the year's events

            // Mark the letter as found and unread
            GameStatePlayGame.saveData.PlayerData.MailsOpened.Remove(letterIndex);
            GameStatePlayGame.saveData.PlayerData.MailsFound.Add(letterIndex);

            GameStatePlayGame.player.ui_Mailbox.LoadMails();
        }

        /// <summary>
        /// Fills the letter template. Text containing &lt;Title&gt; is replaced whole by the
        /// localized title, and other text gets &lt;Content&gt; swapped for sections built from the
        /// LastEndOfYearLetterYear log. Empty text and a missing log both yield an empty string.
        /// </summary>
        public string ReplaceEndOfYearContent(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }

            if (text.Contains("<Title>"))
            {
                return TextManager.Get("Letter_EndOfYear", null);
            }

            GenerationsEventLog log;
            if (!GameStatePlayGame.saveData.GenerationsEventsByYear.TryGetValue(GameStatePlayGame.saveData.LastEndOfYearLetterYear, out log))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            // Each section is a localized header line, then one line per event with name
            // placeholders replaced.
            if (log.SimsBorn.Count > 0)
            {
                string births = TextManager.GetLinesByKey("END_OF_YEAR_BIRTHS", "")[0].String;
                string birth = TextManager.GetLinesByKey("END_OF_YEAR_BIRTH", "")[0].String;
                sb.AppendLine(births);
                foreach (SimBornEvent be in log.SimsBorn)
                {
                    GenerationsSimData baby = GenerationsSimData.FromID(be.SimID);
                    GenerationsSimData parent1 = GenerationsSimData.FromID(be.Parent1ID);
                    GenerationsSimData parent2 = GenerationsSimData.FromID(be.Parent2ID);

                    sb.AppendLine(birth.Replace("<BabyName>", baby.Name).Replace("<Parent1Name>", parent1.Name).Replace("<Parent2Name>", parent2.Name));
                }
            }

            if (log.NewSimsCreated.Count > 0)
            {
                // A blank line goes only between sections, never before the first.
                if (sb.Length > 0)
                {
                    sb.AppendLine("");
                }

                string newPeople = TextManager.GetLinesByKey("END_OF_YEAR_NEWCOMERS", "")[0].String;
                string newPerson = TextManager.GetLinesByKey("END_OF_YEAR_NEWCOMER", "")[0].String;
                sb.AppendLine(newPeople);
                foreach (NewSimCreatedEvent ne in log.NewSimsCreated)
                {
                    GenerationsSimData npc = GenerationsSimData.FromID(ne.SimID);

                    sb.AppendLine(newPerson.Replace("<NPCName>", npc.Name));
                }
            }

            if (log.SimsDied.Count > 0)
            {
                if (sb.Length > 0)
                {
                    sb.AppendLine("");
                }

                string deaths = TextManager.GetLinesByKey("END_OF_YEAR_DEATHS", "")[0].String;
                string death = TextManager.GetLinesByKey("END_OF_YEAR_DEATH", "")[0].String;
                sb.AppendLine(deaths);
                foreach (SimDiedEvent se in log.SimsDied)
                {
                    GenerationsSimData npc = GenerationsSimData.FromID(se.SimID);

                    // The age printed is the one logged at death, not recomputed from the birth
                    // date.
                    sb.AppendLine(death.Replace("<NPCName>", npc.Name).Replace("<DeathAge>", se.DeathAge.ToString()));
                }
            }

            if (log.Marriages.Count > 0)
            {
                if (sb.Length > 0)
                {
                    sb.AppendLine("");
                }

                string weddings = TextManager.GetLinesByKey("END_OF_YEAR_MARRIAGES", "")[0].String;
                string wedding = TextManager.GetLinesByKey("END_OF_YEAR_MARRIAGE", "")[0].String;
                sb.AppendLine(weddings);
                foreach (SimMarriageEvent me in log.Marriages)
                {
                    GenerationsSimData npc1 = GenerationsSimData.FromID(me.Sim1ID);
                    GenerationsSimData npc2 = GenerationsSimData.FromID(me.Sim2ID);

                    sb.AppendLine(wedding.Replace("<NPC1Name>", npc1.Name).Replace("<NPC2Name>", npc2.Name));
                }
            }

            return text.Replace("<Content>", sb.ToString());
        }
        
    }
}
