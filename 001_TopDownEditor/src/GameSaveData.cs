/*
 * Holds a whole saved game as public fields. XmlSerializer writes these fields to one XML file and
 * reads them back, and static helpers pick the save name and then load, test, write or move save
 * files. Save copies live player state, event counters and manager data into the object before
 * serializing it, and loading goes through one cached serializer. Most instance methods query or
 * update the SavedShops list, matching ownership through the home ids in PlayerData.ShopsOwned, or
 * refill per-game lists such as pets for sale, noticeboard tasks, witch-hunter tasks and
 * Fairweather items. The static SaveName and SaveGameTime are shared between the two directions:
 * LoadSave sets them from the file name, and Save reads them when building the output path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using MonoProtoFramework;
using static TopDownEditor.GameStatePlayGame;
using System.Linq;
using TopDownEditor.Combat;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    public class GameSaveData
    {
        /// <summary>
        /// Static fields are left out by XmlSerializer, so this value is not stored in the file.
        /// Save copies it into SaveVersion, and it is also the starting value of SaveVersion and
        /// OriginalSaveVersion.
        /// </summary>
        public static int LATEST_SAVE_VERSION = 28;
        /// <summary>
        /// Holds a base name with no folder and no extension. LoadSave and CanSaveLoad overwrite it
        /// from the file they open, and AutoSave writes back under it.
        /// </summary>
        internal static string SaveName = "Autosave";
        /// <summary>
        /// Backing field for Deserializer. It is built on first use and then reused for every load
        /// and save.
        /// </summary>
        private static XmlSerializer deserializer;

        public int CurrentDay;
        public int CurrentSeason;
        public int CurrentYear;
        public int TimeOfDay;
        public Point PlayerPosition;
        public Vector2 PlayerFacing;
        public bool SleepingInBed;
        public string MapName;
        public string BuildVersion = "";
        public string OriginalBuildVersion = "";

        public int SaveVersion = LATEST_SAVE_VERSION;
        /// <summary>
        /// Save refreshes SaveVersion every time, but no method here assigns OriginalSaveVersion. A
        /// file therefore keeps the value it was first written with. XmlSerializer builds the
        /// object through the constructor, so a file that lacks this element loads with the latest
        /// version.
        /// </summary>
        public int OriginalSaveVersion = LATEST_SAVE_VERSION;

        /// <summary>
        /// Each list holds three offers once filled. GetAvailablePets tops the lists up, and
        /// RefreshPetsToBuy replaces them.
        /// </summary>
        public List<SavedAnimalInfo> CatsToBuy = new List<SavedAnimalInfo>();
        public List<SavedAnimalInfo> DogsToBuy = new List<SavedAnimalInfo>();
        public PlayerProgress PlayerProgress = new PlayerProgress();
        public PlayerSavedData PlayerData;
        public UIData UIData = new UIData();
        public WeatherData WeatherData;
        public ItemCooldown ItemCooldown;
        public Orphanage orphanage;
        public List<int> AvailableFairweatherItems = new List<int>();
        public string PortalLevelMarker = "";
        public int PortalLevelID;
        public List<Shop> SavedShops = new List<Shop>();
        public SerializableDictionary<int, List<ScriptableGameObject>> RememberedGameObjectsPerLevel = new SerializableDictionary<int, List<ScriptableGameObject>>();
        public SerializableDictionary<int, SimSaveData> SavedSimData = new SerializableDictionary<int, SimSaveData>();
        public SerializableDictionary<int, SecretBoxData> SavedSecretBoxes = new SerializableDictionary<int, SecretBoxData>();
        /// <summary>
        /// Indexed by region number: RefreshNoticeboardTasks passes each list's index to
        /// CreateTasksForRegion as the region.
        /// </summary>
        public List<List<NoticeboardTask>> NoticeboardInfoPerRegion = new List<List<NoticeboardTask>>();
        public List<SimRoutineOverride> simRoutineOverrides = new List<SimRoutineOverride>();
        public SerializableDictionary<FriendshipRating, List<int>> NPCStoryDialogueTriggered = new SerializableDictionary<FriendshipRating, List<int>>();

        /// <summary>
        /// Not saved. When true, Save appends the in-game date to the file name. LoadSave turns it
        /// on only when BaseGame.IsDebugEnabled is set and the loaded name is date-stamped.
        /// </summary>
        public static bool SaveGameTime = false;
        public static bool IsLatestSaveVersionUpdateSafe = true;

        public int LastEndOfYearLetterYear;
        public int HookfingersSpawnDay;
        public int HookfingersSpawnStart;
        public int HookfingersSpawnEnd;
        public int MagicBeansPlanted;

        public long TotalTimePlayed;

        /// <summary>
        /// These are the saved totals of the player's event counts. The live counts stay in the
        /// player's events controller until AdjustStatsForSaving folds them in, which is why the
        /// Get methods below add the two together.
        /// </summary>
        public int pigsPopped;
        public int cropsGathered;
        public int lateNights;
        public int happyfeelings;
        public int sadfeelings;
        public int tasksCompleted;
        public int gathering;
        public int SiblingInteractLines;
        public int SiblingInteractLinesForDay;
        public int UncleInteractLines;
        public int UncleInteractLinesForDay;
        public bool WoemarshWandererTalked;
        public bool WoemarshFriendly;
        public string FairweatherText;
        public SerializableDictionary<int, GenerationsSimData> GenerationsSimSaveData = new SerializableDictionary<int, GenerationsSimData>();
        public HashSet<int> SimsMarriedByPlayer = new HashSet<int>();
        public SerializableDictionary<int, GenerationsSimHouseData> GenerationsHouseSaveData = new SerializableDictionary<int, GenerationsSimHouseData>();
        public SerializableDictionary<int, GenerationsEventLog> GenerationsEventsByYear = new SerializableDictionary<int, GenerationsEventLog>();
        public List<NoticeboardTask> WitchHunterTasks = new List<NoticeboardTask>();
        public HashSet<int> NPCStoriesCompleted = new HashSet<int>();
        public List<EventGameModifier> EventGameModifiers = new List<EventGameModifier>();
        public HashSet<int> SummertideChosen = new HashSet<int>();
        public SerializableDictionary<int, List<int>> NPCLikedItemsGifted = new SerializableDictionary<int, List<int>>();
        public ActiveEventList ActiveEventList = new ActiveEventList();
        public SerializableDictionary<AchievementType, long> TimePerAchievement = new SerializableDictionary<AchievementType, long>();

        /// <summary>
        /// Sets the values for a new game. XmlSerializer also builds loaded saves through this
        /// constructor and then overwrites each field the file contains.
        /// </summary>
        public GameSaveData()
        {
            this.CurrentDay = 1;
            this.CurrentSeason = 2;
            this.CurrentYear = 1;
            this.TimeOfDay = 12;
            this.PlayerData = new PlayerSavedData();
            this.UIData = new UIData();
            this.WeatherData = new WeatherData();
            this.ItemCooldown = new ItemCooldown();
            this.orphanage = new Orphanage();
        }

        public void AmendSaveData()
        {
            // Only an empty person history is touched, and it gets one default entry; an existing
            // history is left as it is.
            if (this.PlayerData.KynseedInfo.personHistory.Count == 0)
            {
                this.PlayerData.KynseedInfo.personHistory.Add(PersonInfo.Create(false, null));
            }

            // Registers the fixed shops of each level. AddShopIfNew matches on HomeID and LevelID,
            // so running this again on a save that already has these shops refreshes their price
            // and loot table instead of adding copies.
            Shop apothecary1 = new Shop(ShopType.Apothecary);
            apothecary1.Name = "Queasy Does It";
            apothecary1.LevelID = 2;
            apothecary1.HomeID = 21;
            apothecary1.LootTableID = 10;
            apothecary1.ShopPrice = 500;
            this.AddShopIfNew(apothecary1);

            Shop blacksmith1 = new Shop(ShopType.Blacksmith);
            blacksmith1.Name = "Jeremie's Irons";
            blacksmith1.LevelID = 2;
            blacksmith1.HomeID = 9;
            blacksmith1.LootTableID = 11;
            blacksmith1.ShopPrice = 500;
            this.AddShopIfNew(blacksmith1);

            Shop goods1 = new Shop(ShopType.GoodsStore);
            goods1.Name = "Moon & Sons Emporium";
            goods1.LevelID = 2;
            goods1.HomeID = 8;
            goods1.LootTableID = 9;
            goods1.ShopPrice = 500;
            this.AddShopIfNew(goods1);

            // Inns set no LootTableID here, so AddShopIfNew copies whatever the Shop constructor
            // leaves onto an existing inn of that home.
            Shop tavern1 = new Shop(ShopType.Inn);
            tavern1.Name = "Flailing Arms Tavern";
            tavern1.LevelID = 2;
            tavern1.HomeID = 7;
            tavern1.ShopPrice = 500;
            this.AddShopIfNew(tavern1);

            Shop apothecary2 = new Shop(ShopType.Apothecary);
            apothecary2.Name = "High Fevers";
            apothecary2.LevelID = 21;
            apothecary2.HomeID = 30;
            apothecary2.LootTableID = 23;
            apothecary2.ShopPrice = 750;
            this.AddShopIfNew(apothecary2);

            Shop blacksmith2 = new Shop(ShopType.Blacksmith);
            blacksmith2.Name = "Hammer & Nails";
            blacksmith2.LevelID = 21;
            blacksmith2.HomeID = 29;
            blacksmith2.LootTableID = 22;
            blacksmith2.ShopPrice = 750;
            this.AddShopIfNew(blacksmith2);

            Shop goods2 = new Shop(ShopType.GoodsStore);
            goods2.Name = "Pastry Faced";
            goods2.LevelID = 21;
            goods2.HomeID = 28;
            goods2.LootTableID = 21;
            goods2.ShopPrice = 750;
            this.AddShopIfNew(goods2);

            Shop tavern2 = new Shop(ShopType.Inn);
            tavern2.Name = "House of Vision";
            tavern2.LevelID = 20;
            tavern2.HomeID = 24;
            tavern2.ShopPrice = 750;
            this.AddShopIfNew(tavern2);

            Shop apothecary3 = new Shop(ShopType.Apothecary);
            apothecary3.Name = "Bruised Foresight";
            apothecary3.LevelID = 27;
            apothecary3.HomeID = 46;
            apothecary3.LootTableID = 45;
            apothecary3.ShopPrice = 2000;
            this.AddShopIfNew(apothecary3);

            Shop blacksmith3 = new Shop(ShopType.Blacksmith);
            blacksmith3.Name = "Peddle to the Metal";
            blacksmith3.LevelID = 27;
            blacksmith3.HomeID = 42;
            blacksmith3.LootTableID = 44;
            blacksmith3.ShopPrice = 2000;
            this.AddShopIfNew(blacksmith3);

            Shop goods3 = new Shop(ShopType.GoodsStore);
            goods3.Name = "Trading Blows";
            goods3.LevelID = 27;
            goods3.HomeID = 44;
            goods3.LootTableID = 43;
            goods3.ShopPrice = 2000;
            this.AddShopIfNew(goods3);

            Shop tavern3 = new Shop(ShopType.Inn);
            tavern3.Name = "The Decapitated Arms";
            tavern3.LevelID = 27;
            tavern3.HomeID = 45;
            tavern3.ShopPrice = 2000;
            this.AddShopIfNew(tavern3);

            // The fourth set of shops is added only when the map overview is loaded and knows
            // level 42. Otherwise any saved entries for these homes stay untouched.
            if (Overview != null && Overview.MapLookup.ContainsKey(42))
            {
                Shop apothecary4 = new Shop(ShopType.Apothecary);
                apothecary4.Name = "Absolutely Balmy";
                apothecary4.LevelID = 42;
                apothecary4.HomeID = 53;
                apothecary4.LootTableID = 45;
                apothecary4.ShopPrice = 2000;
                this.AddShopIfNew(apothecary4);

                Shop blacksmith4 = new Shop(ShopType.Blacksmith);
                blacksmith4.Name = "Solid Metal Gear";
                blacksmith4.LevelID = 42;
                blacksmith4.HomeID = 50;
                blacksmith4.LootTableID = 146;
                blacksmith4.ShopPrice = 2000;
                this.AddShopIfNew(blacksmith4);

                Shop goods4 = new Shop(ShopType.GoodsStore);
                goods4.Name = "Swamp Boutique";
                goods4.LevelID = 42;
                goods4.HomeID = 51;
                goods4.LootTableID = 148;
                goods4.ShopPrice = 2000;
                this.AddShopIfNew(goods4);

                Shop tavern4 = new Shop(ShopType.Inn);
                tavern4.Name = "Toad-in-Watering-Hole";
                tavern4.LevelID = 42;
                tavern4.HomeID = 52;
                tavern4.ShopPrice = 2000;
                this.AddShopIfNew(tavern4);
            }

            // Runs the daily accounting update once for each shop the player owns, after the shop
            // list has been brought up to date.
            this.UpdateShopAccounting();
        }

        internal void AddSummertideChosen(int simid)
        {
            // The sim id is recorded before the hidden-character refresh and the
            // GenerationsManager kill call. Adding an id already in the set leaves the set
            // unchanged but still repeats both calls.
            SummertideChosen.Add(simid);
            UI_NPCOverview.RefreshHiddenCharacters();

            GameStatePlayGame.GenerationsManager.KillNPC(simid);
        }

        internal void UpdateShopAccounting()
        {
            // Ownership is tested by HomeID only, because PlayerData.ShopsOwned stores home ids
            // and not level ids.
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                if (this.PlayerData.ShopsOwned.Contains(this.SavedShops[i].HomeID))
                {
                    this.SavedShops[i].UpdateAccountingDaily();
                }
            }
        }

        private void AddShopIfNew(Shop newshop)
        {
            // A shop counts as the same one when both HomeID and LevelID match. For a shop the
            // player does not own, the name is reset to the given one and the staff list is
            // emptied; an owned shop keeps its name and workers. Price and loot table are
            // refreshed in both cases. With no match, the given instance itself is appended.
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                if (this.SavedShops[i].HomeID == newshop.HomeID && this.SavedShops[i].LevelID == newshop.LevelID)
                {
                    if (!this.PlayerData.ShopsOwned.Contains(newshop.HomeID))
                    {
                        this.SavedShops[i].Name = newshop.Name;
                        this.SavedShops[i].Workers.Clear();
                    }
                    this.SavedShops[i].ShopPrice = newshop.ShopPrice;
                    this.SavedShops[i].LootTableID = newshop.LootTableID;
                    return;
                }
            }
            this.SavedShops.Add(newshop);
        }

        /// <summary>
        /// The in-game date for time-stamped save names, in the _Y, _S and _D form Load looks for.
        /// </summary>
        private static string GetSaveTime()
        {
            IngameTime now = new IngameTime();
            // Year 2, season 1, day 5 gives "Y2_S1_D5". Save puts an underscore in front, which
            // yields the "_Y", "_S" and "_D" markers.
            return string.Format("Y{0}_S{1}_D{2}", now.Year, now.Season, now.Day);
        }

        internal static void SetSaveName(string newSaveName)
        {
            SaveName = newSaveName;
        }

        internal static string GetSaveName()
        {
            return SaveName;
        }

        internal bool OwnsShopOfType(ShopType shopType)
        {
            if (shopType == ShopType.ANY)
            {
                // For ANY this counts only shops in the list that the player owns.
                return this.SavedShops.Any(s => this.PlayerData.ShopsOwned.Contains(s.HomeID));
            }

            // Any other type needs an owned shop of exactly that type, and the first such shop
            // returns true.
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                if (this.SavedShops[i].typeOfShop == shopType && this.PlayerData.ShopsOwned.Contains(this.SavedShops[i].HomeID))
                {
                    return true;
                }
            }
            return false;
        }

        internal Shop GetShopTypeInCurrentLevel(ShopType type)
        {
            // Uses the map that is currently loaded as the level, so the result changes as the
            // player moves between maps.
            return this.GetShopTypeInLevel(type, TopDownEditor.GameStatePlayGame.GetCurrentMapID());
        }

        internal Shop GetShopTypeInLevel(ShopType type, int LevelID)
        {
            // Returns the first match in list order, or null when the level has no shop of that
            // type.
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                if (this.SavedShops[i].typeOfShop == type && this.SavedShops[i].LevelID == LevelID)
                {
                    return this.SavedShops[i];
                }
            }

            return null;
        }

        internal Shop GetShopTypeInRegion(int region, ShopType shopType)
        {
            // Casts the number to RegionRep and uses the overload below.
            return this.GetShopTypeInRegion((RegionRep)region, shopType);
        }

        internal Shop GetShopTypeInRegion(RegionRep region, ShopType shopType)
        {
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                // Each shop's region is looked up from its LevelID through the map overview. A
                // region that spans several levels is therefore searched across all of them, and
                // the first match in list order wins.
                if (this.SavedShops[i].typeOfShop == shopType && GameStatePlayGame.Overview.GetRegionForLevel(this.SavedShops[i].LevelID) == (RegionRep)region)
                {
                    return this.SavedShops[i];
                }
            }

            return null;
        }

        internal void OverrideNPCRoutine(int NPC_ID, NPCRoutineOverride ROUTINE_ID)
        {
            // Each call appends an entry, even when the same sim and routine pair is already
            // present. ClearNPCRoutineOverride removes every copy.
            this.simRoutineOverrides.Add(new SimRoutineOverride(NPC_ID, (int)ROUTINE_ID));

            // Only a sim already in the permanent lookup is told to recheck now; otherwise there
            // is no object here to notify.
            if (SimManager.PermanentSimLookup.ContainsKey(NPC_ID))
            {
                SimManager.PermanentSimLookup[NPC_ID].CheckForRoutineOverride();
            }
        }

        public void ClearNPCRoutineOverride(int npc, NPCRoutineOverride ROUTINE_ID)
        {
            // Removes every matching entry. The i-- after RemoveAt makes the loop look again at
            // the element that shifted into slot i; without it, the second of two adjacent matches
            // would be skipped.
            for (int i = 0; i < this.simRoutineOverrides.Count; i++)
            {
                if (this.simRoutineOverrides[i].SimID == npc && this.simRoutineOverrides[i].OverrideRoutineID == (int)ROUTINE_ID)
                {
                    this.simRoutineOverrides.RemoveAt(i);
                    i--;
                }
            }

            if (SimManager.PermanentSimLookup.ContainsKey(npc))
            {
                SimManager.PermanentSimLookup[npc].CheckForRoutineOverride();

                // A sim outside the current map also has its orders rebuilt through
                // UpdateOrders(true). A sim in the current map only rechecks the override.
                if (SimManager.PermanentSimLookup[npc].CurrentLevel != TopDownEditor.GameStatePlayGame.GetCurrentMapID())
                {
                    SimManager.PermanentSimLookup[npc].UpdateOrders(true);
                }
            }
        }

        internal void RemovePetFromNPCSale(int uniqueID)
        {
            // Cats are searched before dogs, and only the first entry with the id is removed.
            for (int i = 0; i < this.CatsToBuy.Count; i++)
            {
                if (this.CatsToBuy[i].UniqueID == uniqueID)
                {
                    this.CatsToBuy.RemoveAt(i);
                    return;
                }
            }

            for (int i = 0; i < this.DogsToBuy.Count; i++)
            {
                if (this.DogsToBuy[i].UniqueID == uniqueID)
                {
                    this.DogsToBuy.RemoveAt(i);
                    return;
                }
            }
        }

        internal List<ScriptSimBase> GetAvailablePets(AnimalType animalType)
        {
            List<ScriptSimBase> animalsForSale = new List<ScriptSimBase>();
            List<SavedAnimalInfo> addTo = null;
            // Only cats and dogs have offer lists. Any other type returns an empty list without
            // creating anything.
            if (animalType == AnimalType.Cat)
            {
                addTo = this.CatsToBuy;
            }
            else if (animalType == AnimalType.Dog)
            {
                addTo = this.DogsToBuy;
            }
            if (addTo != null)
            {
                // Fills the list up to three offers. A list that already holds three or more is
                // left as it is.
                while (addTo.Count < 3)
                {
                    addTo.Add(this.CreateNewAnimal(animalType, addTo));
                }

                for (int i = 0; i < addTo.Count; i++)
                {
                    // Reuses the live sim only when it is a ScriptSim_Animal that still has the
                    // saved name and is still assigned to level 10.
                    ScriptSim_Animal existingAnimal = SimManager.PermanentSimLookup.ContainsKey(addTo[i].UniqueID) ? SimManager.PermanentSimLookup[addTo[i].UniqueID] as ScriptSim_Animal : null;

                    //recreate if no animal or if the animal name or level has been changed
                    if (existingAnimal == null || existingAnimal.Name != addTo[i].Name || existingAnimal.AssociatedLevel != 10)
                    {
                        // Otherwise the pet is rebuilt from its recreate string and given a new
                        // unique id. That id is written back to the saved entry so the next call
                        // finds this sim, and the saved DOB is copied so the rebuilt animal keeps
                        // its age.
                        ScriptSimBase petObject = SimManager.CreateSim(addTo[i].RecreateString, false);
                        petObject.UniqueID = SimManager.GetUniqueIDForGeneratedSim();
                        addTo[i].UniqueID = petObject.UniqueID;
                        petObject.saveData.DOB = addTo[i].DOB;
                        petObject.HandleCharacterSprite();
                        petObject.AssociatedLevel = 10;
                        SimManager.SetSimToLevel(petObject, 10);
                        SimManager.AddPermanentSim(petObject, true);
                    }

                    // Reads the sim by the id, which may have just been updated. After a rebuild,
                    // this lookup depends on AddPermanentSim having registered the new id.
                    animalsForSale.Add(SimManager.PermanentSimLookup[addTo[i].UniqueID]);
                }
            }
            return animalsForSale;
        }

        private static string GetName(AnimalType animalType)
        {
            switch (animalType)
            {
                case AnimalType.Cat:
                    return "Leo";
                case AnimalType.Dog:
                    return "Spot";
                default:
                    return "Unsupported";
            }
        }

        internal void RefreshPetsToBuy()
        {
            // Discards all current offers and makes three new ones per type. Passing in the list
            // being filled keeps names unique within that list.
            this.CatsToBuy.Clear();
            for (int i = 0; i < 3; i++)
            {
                this.CatsToBuy.Add(this.CreateNewAnimal(AnimalType.Cat, this.CatsToBuy));
            }
            this.DogsToBuy.Clear();
            for (int i = 0; i < 3; i++)
            {
                this.DogsToBuy.Add(this.CreateNewAnimal(AnimalType.Dog, this.DogsToBuy));
            }
        }

        private SavedAnimalInfo CreateNewAnimal(AnimalType animalType, List<SavedAnimalInfo> existing)
        {
            SavedAnimalInfo ret = new SavedAnimalInfo();
            ret.DOB = AuctionEventData.GetAnimalDOB(animalType);

            // Names already in the list are collected so the random name avoids them. Each list is
            // checked on its own, so a cat and a dog can still share a name.
            HashSet<string> existingNames = new HashSet<string>();
            for (int i = 0; i < existing.Count; i++)
            {
                existingNames.Add(existing[i].Name);
            }

            string name = "";
            // For a type other than cat or dog, the name stays empty and the species stays
            // BlackCat.
            AnimalSpecies species = AnimalSpecies.BlackCat;
            if (animalType == AnimalType.Cat)
            {
                name = AnimalNameManager.GetRandomNameExcludingExisting("Cat", existingNames);
                species = ScriptSim_Animal.GetRandomCat();
            }
            else if (animalType == AnimalType.Dog)
            {
                name = AnimalNameManager.GetRandomNameExcludingExisting("Dog", existingNames);
                species = ScriptSim_Animal.GetRandomDog();
            }
            ret.Name = name;
            // Embeds the animal type, the chosen name and the species number. GetAvailablePets
            // passes this string to SimManager.CreateSim to rebuild the pet.
            ret.RecreateString = string.Format("A {0} Name:{1}| 0,0|None|0|-1|{2}|1|M|0", animalType, name, (int)species);

            return ret;
        }

        public static XmlSerializer Deserializer
        {
            get
            {
                // Constructing an XmlSerializer for a type is costly, so one instance is made
                // lazily and shared by loading and saving.
                if (GameSaveData.deserializer == null)
                {
                    GameSaveData.deserializer = new XmlSerializer(typeof(GameSaveData));
                }
                return GameSaveData.deserializer;
            }
        }

        public static bool CanSaveLoad(string filename)
        {
            GameSaveData gameSaveData = null;
            // Sets SaveName from the path, as LoadSave does for relative paths: SavePath plus
            // "\Farm.xml" gives "Farm". The deserialized result is not kept; the method only tells
            // whether the file deserializes.
            GameSaveData.SaveName = filename.Replace(".xml", "").Replace(BaseGame.SavePath + "\\", "");
            if (!File.Exists(filename))
            {
                BaseGame.AddTempText(new MovingText(string.Format("Save file {0} not found", filename), new Vector2(500f, 100f), TextDirection.RIGHT, 2.0, false, TextStyles.Get(TextStyleEnum.Outlined).Inner, null));
                gameSaveData = new GameSaveData();
            }
            else
            {
                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    using (XmlReader reader = XmlReader.Create(filename, settings))
                    {
                        gameSaveData = (GameSaveData)GameSaveData.Deserializer.Deserialize(reader);
                    }
                }
                catch (Exception)
                {
                    // Any exception while opening, reading or deserializing the file returns
                    // false.
                    return false;
                }
            }
            return true;
        }

        public static GameSaveData LoadSave(string filename)
        {
            GameSaveData gameSaveData = null;
            // A colon marks a path with a drive letter, which is reduced to its file name without
            // extension; for example, C:\Saves\Farm.xml gives "Farm". Other names are treated as
            // relative to SavePath: the ".xml" suffix and the SavePath prefix with its backslash
            // are removed.
            if (filename.Contains(':'))
            {
                GameSaveData.SaveName = Path.GetFileNameWithoutExtension(filename);
            }
            else
            {
                GameSaveData.SaveName = filename.Replace(".xml", "").Replace(BaseGame.SavePath + "\\", "");
            }

            // With debug enabled, a name carrying "_Y", "_S" and "_D" is a date-stamped save.
            // SaveGameTime is switched on and SaveName is cut at "_Y", so "Farm_Y2_S1_D5" becomes
            // "Farm". Later saves then write new date-stamped files instead of overwriting the
            // loaded one.
            if (filename.Contains("_Y") && filename.Contains("_S") && filename.Contains("_D") && BaseGame.IsDebugEnabled)
            {
                GameSaveData.SaveGameTime = true;
                BaseGame.AddBanner("Turning on save game time filenames, save will not overwrite");
                GameSaveData.SaveName = GameSaveData.SaveName.Remove(GameSaveData.SaveName.IndexOf("_Y"));
            }

            // A missing file shows a message and returns a new default save rather than null.
            if (!File.Exists(filename))
            {
                BaseGame.AddTempText(new MovingText(string.Format("Save file {0} not found", filename), new Vector2(500f, 100f), TextDirection.RIGHT, 2.0, false, TextStyles.Get(TextStyleEnum.Outlined).Inner, null));
                gameSaveData = new GameSaveData();
            }
            else
            {
                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    using (XmlReader reader = XmlReader.Create(filename, settings))
                    {
                        gameSaveData = (GameSaveData)GameSaveData.Deserializer.Deserialize(reader);
                    }
                }
                catch (Exception e)
                {
                    // A file that fails to parse shows a red banner and logs the exception message
                    // to the console. It then returns null, since nothing was assigned.
                    BaseGame.AddBanner("Error loading save game file " + filename, Color.Red);
                    Console.WriteLine(e.Message);
                    return gameSaveData;
                }
            }
            return gameSaveData;
        }

        internal void Save(string filename, string extension = ".xml")
        {
            // Creates the save folder on first use; Directory.CreateDirectory also creates any
            // missing parent folders.
            if (!Directory.Exists(BaseGame.SavePath))
            {
                Directory.CreateDirectory(BaseGame.SavePath);
            }

            if (SaveGameTime)
            {
                // With date stamps on, "Autosave" becomes for example "Autosave_Y1_S2_D3", so each
                // in-game day gets its own file.
                filename = filename + "_" + GetSaveTime();
            }

            // Player position, facing and sleeping state are read from the live player object at
            // save time, just before serializing.
            this.PlayerPosition = GameStatePlayGame.player.MovementComp.Location.Location;
            this.PlayerFacing = GameStatePlayGame.player.MovementComp.FacingDirection;
            this.SleepingInBed = GameStatePlayGame.player.IsSleepingInBed();
            this.PlayerData.PrepForSave();

            BuildVersion = UI_ScreenBase.VERSION_NUMBER;
            // OriginalBuildVersion is filled only while it is empty, so it keeps the build that
            // first saved this game. BuildVersion always holds the latest build.
            if (OriginalBuildVersion == "")
            {
                OriginalBuildVersion = BuildVersion;
            }

            SaveVersion = LATEST_SAVE_VERSION;
            // Must run before Serialize, because it moves the live event counts into the saved
            // totals and clears them.
            this.AdjustStatsForSaving();
            // SimManager, the player's ptm and AnnualCompetitionManager prepare their save data
            // here, before the object is serialized.
            SimManager.SetupDataToSave();

            GameStatePlayGame.player.ptm.PrepForSave();
            AnnualCompetitionManager.SetSaveData();

            // Writes indented XML to SavePath combined with the name and extension.
            // XmlWriter.Create replaces an existing file of that name.
            var settings = new XmlWriterSettings { Indent = true };
            using (var xwriter = XmlWriter.Create(Path.Combine(BaseGame.SavePath, filename + extension), settings))
            {
                GameSaveData.Deserializer.Serialize(xwriter, this);
            }

            if (BaseGame.IsDebugEnabled)
            {
                Command.Print("Saved to file " + filename);
            }
        }

        internal bool ShouldBeWorkingInShop(int npcID, int hour)
        {
            // The first shop that lists the npc decides, using that shop's working hours for the
            // given hour. An npc listed in no shop is treated as not working.
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                if (this.SavedShops[i].HasWorker(npcID))
                {
                    return this.SavedShops[i].IsWorkerWorking(npcID, hour);
                }
            }

            return false;
        }

        internal void AutoSave()
        {
            // Writes under the current SaveName, which LoadSave set, and then adds the autosave
            // notice to the item collection overlay.
            this.Save(SaveName);

            NewUI.Overlays.MainOverlay.ItemCollection.AddBlock(NewUI.Overlays.ItemCollection.Specials.Autosaved, false, null, -1);
        }

        internal string BugSave(string bugId)
        {
            // Goes through the normal Save path with a ".bug" extension and returns the full path,
            // built the same way.
            this.Save(bugId, ".bug");

            return Path.Combine(BaseGame.SavePath, bugId + ".bug");
        }

        internal void BugDelete(string bugId)
        {
            // File.Delete does nothing when the file does not exist.
            File.Delete(Path.Combine(BaseGame.SavePath, bugId + ".bug"));
        }

        internal Shop GetShopForHomeID(int homeID)
        {
            // Returns the first shop with the home id, or null. HomeID alone identifies the shop
            // here, regardless of level.
            foreach (Shop shop in this.SavedShops)
            {
                if (shop.HomeID == homeID)
                {
                    return shop;
                }
            }

            return null;
        }

        internal Shop GetShopForWorker(int uniqueID)
        {
            foreach (Shop shop in this.SavedShops)
            {
                if (shop.HasWorker(uniqueID))
                {
                    return shop;
                }
            }

            return null;
        }

        internal int GetPigsPopped()
        {
            // Adds the live count not yet folded in to the saved total. With 10 saved and 3 live
            // this returns 13; after a save there are 13 saved and 0 live, which still gives 13.
            return GameStatePlayGame.player.eventsController.GetEventCount(EventType.POP) + this.pigsPopped;
        }

        private void AdjustStatsForSaving()
        {
            // Each count is added to its saved total and the live counter is cleared, so it is
            // not counted twice on the next save.
            this.pigsPopped = GameStatePlayGame.player.eventsController.GetEventCountAndClear(EventType.POP) + this.pigsPopped;
            this.cropsGathered = GameStatePlayGame.player.eventsController.GetEventCountAndClear(EventType.HARVEST) + this.cropsGathered;
            this.lateNights = GameStatePlayGame.player.eventsController.GetEventCountAndClear(EventType.LATE_NIGHT) + this.lateNights;
            this.happyfeelings = GameStatePlayGame.player.eventsController.GetEventCountAndClear(EventType.POSITIVE) + this.happyfeelings;
            this.sadfeelings = GameStatePlayGame.player.eventsController.GetEventCountAndClear(EventType.NEGATIVE) + this.sadfeelings;
            this.tasksCompleted = GameStatePlayGame.player.eventsController.GetEventCountAndClear(EventType.COMPLETED_TASK) + this.tasksCompleted;
        }

        internal int GetCropsGathered()
        {
            return GameStatePlayGame.player.eventsController.GetEventCount(EventType.HARVEST) + this.cropsGathered;
        }

        internal int GetLateNights()
        {
            return GameStatePlayGame.player.eventsController.GetEventCount(EventType.LATE_NIGHT) + this.lateNights;
        }

        internal int GetShopRankHighestForType(ShopType shopType)
        {
            // Starts at 0, so a result of 0 means the player owns no shop of the type. Otherwise
            // it is the highest world shop level among the owned shops of that type.
            int shopLevel = 0;
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                if (this.SavedShops[i].typeOfShop == shopType && this.SavedShops[i].IsPlayerOwned() && this.SavedShops[i].GetWorldShopLevel() > shopLevel)
                {
                    shopLevel = this.SavedShops[i].GetWorldShopLevel();
                }
            }
            return shopLevel;
        }

        internal int GetHappyfeelings()
        {
            return GameStatePlayGame.player.eventsController.GetEventCount(EventType.POSITIVE) + this.happyfeelings;
        }

        internal bool WorkingInShop(int associatedHome)
        {
            // A home the player owns counts as not a workplace. Any other home that appears in
            // SavedShops counts as one.
            if (this.PlayerData.ShopsOwned.Contains(associatedHome))
            {
                return false;
            }

            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                if (this.SavedShops[i].HomeID == associatedHome)
                {
                    return true;
                }
            }

            return false;
        }

        internal int GetSadfeelings()
        {
            return GameStatePlayGame.player.eventsController.GetEventCount(EventType.NEGATIVE) + this.sadfeelings;
        }

        internal int GetTasksCompleted()
        {
            return GameStatePlayGame.player.eventsController.GetEventCount(EventType.COMPLETED_TASK) + this.tasksCompleted;
        }

        internal int GetPlacesMapped()
        {
            int output = 0;
            // Counts the map nodes whose HasMap is set.
            for (int i = 0; i < this.PlayerData.MapNodes.Count; i++)
            {
                if (this.PlayerData.MapNodes[i].HasMap)
                {
                    output++;
                }
            }
            return output;
        }

        internal bool HasShopSpecialisationActive(ShopSpecialisation specialisation)
        {
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                // True when any player-owned shop has the specialisation active; shops the player
                // does not own are ignored.
                if (this.SavedShops[i].IsPlayerOwned() && this.SavedShops[i].IsSpecialisationActive(specialisation))
                {
                    return true;
                }
            }
            return false;
        }

        internal void ShopsHandleNewDay()
        {
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                this.SavedShops[i].HandleNewDay();
            }
        }

        internal void ShopsHandleNewHour()
        {
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                this.SavedShops[i].HandleNewHour();
            }

            // Outside the afternoon, the greengrocer perk item is reset to -1 on every hourly
            // tick.
            if (!GameStatePlayGame.IsAfternoon())
            {
                this.PlayerData.shopData.GreengrocerPerkQualityGoodsPerkActiveItem = -1;
            }
        }

        internal void PrepShopsForSkippingDays()
        {
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                this.SavedShops[i].PrepForSkippingDays();
            }
        }

        internal void ShopsHandleYearAbsent()
        {
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                // Only owned shops are processed, and each one's daily accounting is updated
                // before its year-absent handling.
                if (this.SavedShops[i].IsPlayerOwned())
                {
                    this.SavedShops[i].UpdateAccountingDaily();
                    this.SavedShops[i].HandleYearAbsent();
                }
            }
        }

        internal int AcquireCodeForSecretBox(int homeID)
        {
            // Each home gets its own box record the first time it is asked for.
            if (!this.SavedSecretBoxes.ContainsKey(homeID))
            {
                this.SavedSecretBoxes.Add(homeID, new SecretBoxData());
            }

            // Up to three digits are drawn, each from 0 to 9 via Next(10), and each call adds one
            // until three exist. For example, calls one to three might return 4, 0 and 7, and
            // every later call returns 7 again.
            if (this.SavedSecretBoxes[homeID].NumbersFound.Count < 3)
            {
                this.SavedSecretBoxes[homeID].NumbersFound.Add(BaseGame.randgenerator.Next(10));
                Command.Print("Found number " + this.SavedSecretBoxes[homeID].NumbersFound[this.SavedSecretBoxes[homeID].NumbersFound.Count - 1]);
            }

            return this.SavedSecretBoxes[homeID].NumbersFound[this.SavedSecretBoxes[homeID].NumbersFound.Count - 1];
        }

        internal bool HiredInAShop(int simID)
        {
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                if (this.SavedShops[i].HasWorker(simID))
                {
                    return true;
                }
            }
            return false;
        }

        internal void HandleWorkerEaten(int uniqueID, PickupableObject pickupableGameObject)
        {
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                // Only the first shop employing the worker is adjusted. Energy rises by four per
                // star, so a 3-star item gives 12.
                Employee worker = this.SavedShops[i].GetWorker(uniqueID);
                if (worker != null)
                {
                    worker.AdjustEnergy(pickupableGameObject.StarRating * 4, this.SavedShops[i]);
                    return;
                }
            }
        }

        /// <summary>Whether a shop already employs a worker of the name.</summary>
        internal bool HiredInAnotherShop(string workerName)
        {
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                // Names are compared with ==, which is an exact, case-sensitive match.
                if (this.SavedShops[i].Workers.Exists(worker => worker.Name == workerName))
                {
                    return true;
                }
            }
            return false;
        }

        internal void RemoveWorkerFromAllShops(int uID)
        {
            // Checks every shop, so the worker is removed from all shops that list them, one entry
            // per shop.
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                Employee worker = this.SavedShops[i].GetWorker(uID);
                if (worker != null)
                {
                    this.SavedShops[i].Workers.Remove(worker);
                }
            }
        }

        /// <summary>
        /// How many tasks a region's noticeboard is given at each refresh.
        /// </summary>
        public const int NOTICEBOARD_TASKS_PER_REGION = 3;

        /// <summary>
        /// New tasks for the region's noticeboard, each from a different trigger unless the
        /// trigger allows repeats, and for different characters; fewer when the triggers run out.
        /// </summary>
        private static List<NoticeboardTask> CreateTasksForRegion(int region)
        {
            List<NoticeboardTask> tasks = new List<NoticeboardTask>();
            // charactersUsed collects each chosen task giver so later picks in the same refresh
            // avoid that character. triggersUsed is only passed through to GetTask here.
            HashSet<int> charactersUsed = new HashSet<int>();
            HashSet<int> triggersUsed = new HashSet<int>();
            for (int i = 0; i < NOTICEBOARD_TASKS_PER_REGION; i++)
            {
                NoticeboardTask task = NoticeboardTaskManager.GetTask(region, charactersUsed, triggersUsed);
                // A null task means nothing else is available for the region, and the list stays
                // shorter than NOTICEBOARD_TASKS_PER_REGION.
                if (task == null)
                {
                    break;
                }
                charactersUsed.Add(task.TaskGiverID);
                tasks.Add(task);
            }
            return tasks;
        }

        internal void RefreshNoticeboardTasks()
        {
            for (int i = 0; i < NoticeboardInfoPerRegion.Count; i++)
            {
                // Entries that are NoticeboardFakeTask survive each refresh and all others are
                // removed; the j-- re-examines the element that shifted down. New tasks for region
                // i are then appended after the kept entries.
                for (int j = 0; j < NoticeboardInfoPerRegion[i].Count; j++)
                {
                    if (!(NoticeboardInfoPerRegion[i][j] is NoticeboardFakeTask))
                    {
                        NoticeboardInfoPerRegion[i].RemoveAt(j);
                        j--;
                    }
                }
                NoticeboardInfoPerRegion[i].AddRange(CreateTasksForRegion(i));
            }
        }

        internal void RefreshWitchhunterTasks()
        {
            // Draws up to count tasks for one dungeon type, all tagged with the region the player
            // is in now. Each chosen trigger is removed from its list, so one trigger is not used
            // twice in a refresh.
            void AddDungeonTasks(CombatDungeonType dungeonType, int count, List<NoticeboardTask> addToTasks, Dictionary<CombatDungeonType, List<NoticeboardTaskTrigger>> triggersLookup)
            {
                RegionRep currentRegion = GetCurrentRegionEnum();

                for (int i = 0; i < count; i++)
                {
                    // A dungeon type with no triggers left, or fewer triggers than requested,
                    // yields fewer tasks and no error. Entries are created only for types that
                    // have some triggers, so a missing entry counts as none left.
                    if (!triggersLookup.ContainsKey(dungeonType) || triggersLookup[dungeonType].Count == 0)
                    {
                        break;
                    }

                    NoticeboardTaskTrigger targetTrigger = triggersLookup[dungeonType].GetRandomItem();
                    triggersLookup[dungeonType].Remove(targetTrigger);

                    NoticeboardTask newTask = targetTrigger.CreateTask((int)currentRegion);

                    addToTasks.Add(newTask);
                }
            }

            // The previous witch-hunter tasks are dropped entirely before new ones are drawn.
            this.WitchHunterTasks.Clear();

            List<NoticeboardTaskTrigger> triggers = NoticeboardTaskManager.GetTriggers(false, true, false, false);
            // The dictionary comes from a shared pool and may still hold entries from an earlier
            // user, hence the Clear. It goes back to the pool at the end, while the trigger lists
            // inside are made anew on each call.
            Dictionary<CombatDungeonType, List<NoticeboardTaskTrigger>> dungeonTypeToTriggers = GlobalObjectPool<Dictionary<CombatDungeonType, List<NoticeboardTaskTrigger>>>.Rent();
            dungeonTypeToTriggers.Clear();

            foreach (var trigger in triggers)
            {
                if (trigger.IsWitchHunterTask)
                {
                    CombatDungeonType? dungeonType = trigger.GetDungeonType();

                    // Witch-hunter triggers without a dungeon type are skipped.
                    if (dungeonType == null)
                        continue;

                    if (!dungeonTypeToTriggers.TryGetValue(dungeonType.Value, out var dungeonTriggers))
                    {
                        dungeonTriggers = new List<NoticeboardTaskTrigger>();
                        dungeonTypeToTriggers.Add(dungeonType.Value, dungeonTriggers);
                    }
                    dungeonTriggers.Add(trigger);
                }
            }

            // Asks for up to one Simplewood, two Midwood and three Toughwood tasks, six at most in
            // all.
            AddDungeonTasks(CombatDungeonType.Simplewood, 1, this.WitchHunterTasks, dungeonTypeToTriggers);
            AddDungeonTasks(CombatDungeonType.Midwood, 2, this.WitchHunterTasks, dungeonTypeToTriggers);
            AddDungeonTasks(CombatDungeonType.Toughwood, 3, this.WitchHunterTasks, dungeonTypeToTriggers);

            GlobalObjectPool.Return(dungeonTypeToTriggers);
        }

        internal void UpdateFairweatherItemsOnceYearly()
        {
            // Item 0 is kept whenever it is eligible, then the list is filled to three with random
            // picks, each removed from options so none repeats. Eligible {0, 4, 7, 9} gives 0 plus
            // two of 4, 7 and 9; eligible {5} gives just 5.
            this.AvailableFairweatherItems.Clear();
            List<int> options = this.GetEligibleFairweatherItems();

            if (options.Contains(0))
            {
                this.AvailableFairweatherItems.Add(0);
                options.Remove(0);
            }

            while (options.Count != 0 && this.AvailableFairweatherItems.Count < 3)
            {
                int item = BaseGame.randgenerator.Next(options.Count);
                this.AvailableFairweatherItems.Add(options[item]);
                options.RemoveAt(item);
            }
        }

        internal List<int> GetEligibleFairweatherItems()
        {
            List<int> allowed = new List<int>();
            // Skips items the player already has. The rest qualify when they need no earlier item
            // (RequiresItemID -1) or the player already has the required one; an item requiring 3
            // is offered only once 3 is owned.
            foreach (var item in FairweatherItemChoice.allItems)
            {
                if (this.PlayerData.FairweatherItems.Contains(item.Key))
                {
                    continue;
                }
                if (item.Value.RequiresItemID == -1 || this.PlayerData.FairweatherItems.Contains(item.Value.RequiresItemID))
                {
                    allowed.Add(item.Key);
                }
            }

            return allowed;
        }

        internal FilterForItems GetPlayerProverbBias()
        {
            // Returns APOTH_CRAFTING as soon as any owned home id belongs to an apothecary in
            // SavedShops, and ANY otherwise.
            foreach (int item in this.PlayerData.ShopsOwned)
            {
                if (GetShopForHomeID(item).typeOfShop == ShopType.Apothecary)
                {
                    return FilterForItems.APOTH_CRAFTING;
                }
            }

            return FilterForItems.ANY;
        }

        internal void ProcessDayChange()
        {
            this.PlayerData.shopData.NewDay();

            this.ActiveEventList.NewDay();

            this.PlayerData.MealBreak.Clear();
            this.PlayerData.StoryProgress.UpdateStoryKeyDaily();
        }

        internal void FindAndRemoveAnimalForSale(int petID)
        {
            for (int i = 0; i < this.SavedShops.Count; i++)
            {
                // Only player-owned shops are checked, and every one that has the pet for sale
                // drops it.
                if (this.SavedShops[i].IsPlayerOwned() && this.SavedShops[i].HasPetForSale(petID))
                {
                    this.SavedShops[i].RemovePetForSale(petID);
                }
            }
        }

        static internal void CheckForOldSaves()
        {
            if (!Directory.Exists(BaseGame.SavePath))
            {
                Directory.CreateDirectory(BaseGame.SavePath);
            }

            {
                string[] filePaths = Directory.GetFiles(BaseGame.SavePath, "*.xml");
                for (int i = 0; i < filePaths.Length; i++)
                {
                    bool isEA = false;
                    // The using block closes the reader before the file is moved.
                    using (StreamReader file = new StreamReader(filePaths[i]))
                    {
                        string line;
                        int iterations = 0;
                        while ((line = file.ReadLine()) != null && iterations < 20)
                        {
                            if (line.Contains("OriginalSaveVersion"))
                            {
                                isEA = true;
                                break;
                            }
                            iterations++;
                        }
                    }

                    if (!isEA)
                    {
                        if (!Directory.Exists(BaseGame.EASavePath))
                        {
                            Directory.CreateDirectory(BaseGame.EASavePath);
                        }

                        File.Move(filePaths[i], GetEADestinationPath(Path.GetFileName(filePaths[i])));
                    }
                }
            }
        }

        private static string GetEADestinationPath(string filename)
        {
            // Same file name, inside EASavePath.
            string filePath = Path.Combine(BaseGame.EASavePath, filename);
            return filePath;
        }
    }
}
