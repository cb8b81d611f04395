/*
 * Builds a JSON picture of the game world for the wiki and writes it to World.json. Export first
 * groups permanent NPCs by level, by home and by region from the play-game overview. It then walks
 * every LevelLookup value that has a map in the editor overview and fills a LevelData using the
 * two per-level scan helpers and the game's managers. Havens are built next by matching each
 * region's name against the Haven strings already set on the levels, so level processing has to
 * finish first. Last, every book is listed with its non-blank paragraphs and the whole WorldData
 * is serialized.
 */
using MonoProtoFramework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.Combat;

namespace TopDownEditor.Wiki
{
    public static class WikiExportWorld
    {
        /// <summary>
        /// A bare ID and name pointing at a level, used for haven and insect location lists.
        /// </summary>
        public class SimpleLevel
        {
            public int ID;
            public string Name;
        }

        /// <summary>
        /// Maps fish spawn conditions to wiki text. LevelFish reads this through the indexer, so a
        /// condition missing from the table throws KeyNotFoundException during export.
        /// </summary>
        public static Dictionary<SimpleConditionType, string> FishConditionStrings = new Dictionary<SimpleConditionType, string>()
        {
            { SimpleConditionType.NotSpring, "Not Spring" },
            { SimpleConditionType.Night, "Night" },
            { SimpleConditionType.Morning, "Morning" },
            { SimpleConditionType.Evening, "Evening" },
            { SimpleConditionType.DuringRain, "When Raining" },
            { SimpleConditionType.NotSummer, "Not Summer" },
            { SimpleConditionType.EvenDays, "On Even Days" },
            { SimpleConditionType.DuringStorm, "During a Storm" },
            { SimpleConditionType.NotWinter, "Not Winter" },
            { SimpleConditionType.Windy, "When it's Windy" },
            { SimpleConditionType.NotAutumn, "Not Autumn" },
            { SimpleConditionType.Sunny, "When it's Sunny" },
            { SimpleConditionType.Daytime, "Daytime" },
            { SimpleConditionType.Afternoon, "Afternoon" }
        };
        /// <summary>
        /// Pairs an interactable object with the placed prefab entry it came from, because some
        /// data, such as a book's index, is read from the prefab's custom data and not from the
        /// object.
        /// </summary>
        public struct InteractableObjectPrefabTuple
        {
            public InteractableObject InteractableObject;
            public IPrefab Prefab;

            public InteractableObjectPrefabTuple(InteractableObject interactableObject, IPrefab prefab)
            {
                InteractableObject = interactableObject;
                Prefab = prefab;
            }
        }
        public class ShopItem : LevelItem
        {
            public int Price;

            public ShopItem(PickupableObject pickupableObject) : base(pickupableObject)
            {
                Price = pickupableObject.GetMoneyToSell(1);
            }
        }
        public class ShopData
        {
            public int ID;
            public string Name;
            public string Type;
            public string Haven;
            public string Location;
            public string House;
            public List<LevelNPC> People = new List<LevelNPC>();
            public List<ShopItem> Inventory = new List<ShopItem>();
        }
        public class HouseData
        {
            public int ID;
            public string Name;
            public string Haven;
            public string Location;
            public string Shop;
            public List<LevelNPC> People = new List<LevelNPC>();
        }
        /// <summary>
        /// One haven (region), holding the levels assigned to it and the people, houses and shops
        /// gathered from those levels.
        /// </summary>
        public class HavenData
        {
            public int ID;
            public string Name;
            public List<LevelNPC> People = new List<LevelNPC>();
            public List<SimpleLevel> Locations = new List<SimpleLevel>();
            public List<LevelHouse> Houses = new List<LevelHouse>();
            public List<LevelShop> Shops = new List<LevelShop>();
        }
        public class LevelBook
        {
            public int ID;
            public string Author;
            public string Title;
        }
        /// <summary>
        /// Each condition is translated through FishConditionStrings and kept once, so a spawn that
        /// lists Night twice gives one "Night" entry. A null condition list leaves Conditions
        /// empty.
        /// </summary>
        public class LevelFish : LevelItem
        {
            public List<string> Conditions = new List<string>();

            public LevelFish(PickupableObject pickupableObject, FishSpawn spawn) : base(pickupableObject)
            {
                if (spawn.conditions != null)
                {
                    foreach (SimpleConditionType condition in spawn.conditions)
                    {
                        string str = FishConditionStrings[condition];

                        if (!Conditions.Contains(str))
                        {
                            Conditions.Add(str);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Name goes through GetItemName, so recipes get their suffix. Description is the raw
        /// DisplayDescription with its newlines kept.
        /// </summary>
        public class LevelItem
        {
            public int ID;
            public string Name;
            public string Description;

            public LevelItem(PickupableObject pickupableObject)
            {
                ID = pickupableObject.UniqueID;
                Name = WikiExportUtil.GetItemName(pickupableObject);
                Description = pickupableObject.DisplayDescription;
            }
        }
        public class LevelNPC
        {
            public int ID;
            public string Name;
            public string House;
        }
        public class LevelHouse
        {
            public int ID;
            public string Name;
            public List<LevelNPC> People = new List<LevelNPC>();
        }
        public class LevelShop
        {
            public string Name;
            public string Type;
            public string House;
            public List<LevelNPC> People = new List<LevelNPC>();
        }
        public class LevelInsect
        {
            public int ID;
            public string Name;
            public string DayNight;
        }
        /// <summary>
        /// Everything exported for one level. Haven is an empty string for levels outside any
        /// haven, including combat levels and the levels Export excludes by name.
        /// </summary>
        public class LevelData
        {
            public int ID;
            public string Name;
            public string Haven;
            public bool IsCombatLevel;
            public List<LevelItem> Proverbs = new List<LevelItem>();
            public List<LevelBook> Books = new List<LevelBook>();
            public List<LevelFish> Fish = new List<LevelFish>();
            public List<LevelItem> Plants = new List<LevelItem>();
            public List<LevelItem> Ores = new List<LevelItem>();
            public List<LevelNPC> People = new List<LevelNPC>();
            public List<LevelHouse> Houses = new List<LevelHouse>();
            public List<LevelShop> Shops = new List<LevelShop>();
            public List<LevelInsect> Insects = new List<LevelInsect>();
            public List<string> LevelConnections = new List<string>();
            public List<string> CombatMonsters = new List<string>();
        }
        public class InsectData
        {
            public int ID;
            public string Name;
            public string DayNight;
            public List<SimpleLevel> Locations = new List<SimpleLevel>();
        }
        public class BookData : LevelBook
        {
            public List<string> Paragraphs = new List<string>();
        }
        /// <summary>
        /// Root object serialized to World.json.
        /// </summary>
        public class WorldData
        {
            public List<LevelData> Levels = new List<LevelData>();
            public List<HavenData> Havens = new List<HavenData>();
            public List<HouseData> Houses = new List<HouseData>();
            public List<ShopData> Shops = new List<ShopData>();
            public List<InsectData> Insects = new List<InsectData>();
            public List<BookData> Books = new List<BookData>();
        }
        /// <summary>
        /// Collects the distinct pickups of one type placed in a level, in order of first
        /// appearance. For each placed entry whose game object is a SimplePickupableObject, the
        /// custom data is looked up as an item ID in LootManager.FullItemLookup. Unknown IDs and
        /// other pickup types are skipped, and a second copy of the same item is dropped by
        /// UniqueID.
        /// </summary>
        public static List<PickupableObject> GetLevelPickupableObjects(int levelID, PickupType type)
        {
            List<PickupableObject> pickupableObjects = new List<PickupableObject>();
            HashSet<int> itemLookup = new HashSet<int>();

            foreach (var pair in GameStateGameModeEditor.currentOverview.eAItemChecklist.EAItemsPerLevel)
            {
                // Every level's entries are scanned. A match needs GetLevelIndexOf to return the
                // same number Export passes in, which is the LevelLookup value cast to int.
                int curLevelID = GameStateGameModeEditor.currentOverview.GetLevelIndexOf(pair.Key);

                if (curLevelID == levelID)
                {
                    foreach (var item in pair.Value)
                    {
                        if (item.GetGameObject() is SimplePickupableObject spo && LootManager.FullItemLookup.TryGetValue(item.GetCustomData(), out PickupableObject pickupableObject) && pickupableObject.typeOfPickup == type)
                        {
                            if (!itemLookup.Contains(pickupableObject.UniqueID))
                            {
                                itemLookup.Add(pickupableObject.UniqueID);

                                pickupableObjects.Add(pickupableObject);
                            }
                        }
                    }
                }
            }

            return pickupableObjects;
        }
        /// <summary>
        /// Returns every placed interactable of the given type in a level together with its prefab
        /// entry. Nothing is deduplicated here, so callers keep their own hash sets.
        /// </summary>
        public static List<InteractableObjectPrefabTuple> GetLevelInteractableObjects(int levelID, InteractType type)
        {
            List<InteractableObjectPrefabTuple> interactableObjects = new List<InteractableObjectPrefabTuple>();

            foreach (var pair in GameStateGameModeEditor.currentOverview.eAItemChecklist.EAItemsPerLevel)
            {
                int curLevelID = GameStateGameModeEditor.currentOverview.GetLevelIndexOf(pair.Key);

                if (curLevelID == levelID)
                {
                    foreach (var item in pair.Value)
                    {
                        if (item.GetGameObject() is InteractableObject interactableObject && interactableObject.type == type)
                        {
                            interactableObjects.Add(new InteractableObjectPrefabTuple(interactableObject, item));
                        }
                    }
                }
            }

            return interactableObjects;
        }
        /// <summary>
        /// The order of steps matters: the NPC lookups must exist before levels are built, and
        /// levels must hold their final Haven values before havens are grouped by name.
        /// </summary>
        public static void Export()
        {
            WorldData worldData = new WorldData();

            // These lookups are filled in one pass over permanent sims. They map level ID to NPCs,
            // level ID to home IDs, home ID to NPCs, and region to NPCs and homes. The home sets
            // keep a shared home only once.
            Dictionary<int, List<ScriptSim_NPC>> levelNPCLookup = new Dictionary<int, List<ScriptSim_NPC>>();
            Dictionary<int, HashSet<int>> levelHouseLookup = new Dictionary<int, HashSet<int>>();
            Dictionary<int, List<ScriptSim_NPC>> houseNPCLookup = new Dictionary<int, List<ScriptSim_NPC>>();

            Dictionary<RegionRep, List<ScriptSim_NPC>> havenNPCLookup = new Dictionary<RegionRep, List<ScriptSim_NPC>>();
            Dictionary<RegionRep, HashSet<int>> havenHouseLookup = new Dictionary<RegionRep, HashSet<int>>();

            foreach (var sim in SimManager.PermanentSims)
            {
                // An NPC is indexed only when its home and level both resolve in the play-game
                // overview and its level's region is a defined RegionRep. Any other NPC never
                // appears in levels, houses or shops.
                if (sim is ScriptSim_NPC npc && GameStatePlayGame.Overview.HomeLookup.TryGetValue(npc.AssociatedHome, out SimHome simHome) && GameStatePlayGame.Overview.MapLookup.TryGetValue(npc.AssociatedLevel, out OverviewMap npcLevel) && Enum.IsDefined(typeof(RegionRep), npcLevel.RegionID))
                {
                    levelNPCLookup.TryAddToDictionaryCollection(npc.AssociatedLevel, npc);
                    levelHouseLookup.TryAddToDictionaryCollection(npc.AssociatedLevel, npc.AssociatedHome);
                    houseNPCLookup.TryAddToDictionaryCollection(npc.AssociatedHome, npc);

                    RegionRep npcRegionRep = (RegionRep)npcLevel.RegionID;
                    // NONE and HUB are not havens, so their NPCs go only into the level and home
                    // lookups.
                    if (npcRegionRep != RegionRep.NONE && npcRegionRep != RegionRep.HUB)
                    {
                        havenNPCLookup.TryAddToDictionaryCollection(npcRegionRep, npc);
                        havenHouseLookup.TryAddToDictionaryCollection(npcRegionRep, npc.AssociatedHome);
                    }
                }
            }

            // Levels in this set are skipped entirely and get no entry in the export.
            HashSet<LevelLookup> nonRenderedLevels = new HashSet<LevelLookup>()
            {
                LevelLookup.TestJobs,
                LevelLookup.TestMap,
                LevelLookup.NavTestMap,
                LevelLookup.Terrarium,
                LevelLookup.Minigames,
                LevelLookup.Flickering_Grotto,
                LevelLookup.Daydream,
                LevelLookup.Tunt,
                LevelLookup.The_Feasting_Stones,
                LevelLookup.Aurore_s_Tears,
                LevelLookup.Grimghast,
                LevelLookup.Sagtyt,
                LevelLookup.Silent_Reach,
                LevelLookup.Hyalis_Gaze,
                LevelLookup.Laughing_Cavern,
            };
            // These levels keep their region, which fish selection still uses, but their Haven is
            // cleared so no haven lists them.
            HashSet<LevelLookup> nonHavenLevelLookup = new HashSet<LevelLookup>()
            {
                LevelLookup.Opal,
                LevelLookup.Deep_Mine,
                LevelLookup.The_Gathering,
            };

            foreach (LevelLookup levelLookup in Enum.GetValues(typeof(LevelLookup)))
            {
                if (nonRenderedLevels.Contains(levelLookup))
                {
                    continue;
                }

                // A level is exported only when the editor overview has a map for it and that
                // map's region is a defined RegionRep. Any other enum value is dropped without
                // notice.
                if (GameStateGameModeEditor.currentOverview.MapLookup.TryGetValue((int)levelLookup, out OverviewMap overviewMap) && Enum.IsDefined(typeof(RegionRep), overviewMap.RegionID))
                {
                    LevelData ld = new LevelData()
                    {
                        ID = (int)levelLookup,
                        Name = TextManager.Get(levelLookup),
                    };

                    RegionRep havenRegion = (RegionRep)overviewMap.RegionID;
                    // Set before the exclusion list and the combat check below, both of which may
                    // clear it again.
                    ld.Haven = WikiExportUtil.GetHavenName(havenRegion);
                    if (nonHavenLevelLookup.Contains(levelLookup))
                    {
                        ld.Haven = "";
                    }

                    List<PickupableObject> proverbs = GetLevelPickupableObjects(ld.ID, PickupType.PROVERB);
                    foreach (var proverb in proverbs)
                    {
                        LevelItem levelProverb = new LevelItem(proverb);
                        ld.Proverbs.Add(levelProverb);
                    }

                    List<InteractableObjectPrefabTuple> bookPrefabs = GetLevelInteractableObjects(ld.ID, InteractType.Book);
                    foreach (InteractableObjectPrefabTuple ioPrefab in bookPrefabs)
                    {
                        // The prefab's custom data is used as an index into BookManager.Books.
                        // Negative or too-large values are skipped instead of throwing.
                        int bookID = ioPrefab.Prefab.GetCustomData();

                        if (bookID >= 0 && bookID < BookManager.Books.Count)
                        {
                            Book book = BookManager.Books[bookID];

                            LevelBook lb = new LevelBook()
                            {
                                ID = bookID,
                                Author = book.Author,
                                Title = book.TitleWithoutAuthor,
                            };

                            ld.Books.Add(lb);
                        }
                    }

                    // Fish are not read from the ponds themselves. A single pond anywhere in the
                    // level lists every fish spawn allowed in the level's region, each UID once
                    // and only when it names a known item. A level with no pond gets no fish.
                    List<InteractableObjectPrefabTuple> pondPrefabs = GetLevelInteractableObjects(ld.ID, InteractType.Pond);
                    HashSet<int> fishForLevelLookup = new HashSet<int>();
                    if (pondPrefabs.Count > 0)
                    {
                        foreach (FishSpawn fishSpawn in FishSpawnManager.fishSpawn)
                        {
                            if (fishSpawn.CanSpawnInRegion(havenRegion) && !fishForLevelLookup.Contains(fishSpawn.UID) && LootManager.FullItemLookup.TryGetValue(fishSpawn.UID, out PickupableObject fishPickupableObject))
                            {
                                LevelFish fish = new LevelFish(fishPickupableObject, fishSpawn);

                                fishForLevelLookup.Add(fishSpawn.UID);

                                ld.Fish.Add(fish);
                            }
                        }
                    }

                    List<InteractableObjectPrefabTuple> plantGrowerPrefabs = GetLevelInteractableObjects(ld.ID, InteractType.AutoGrower);
                    HashSet<int> plantForLevelLookup = new HashSet<int>();
                    foreach (InteractableObjectPrefabTuple ioPrefab in plantGrowerPrefabs)
                    {
                        // The preset index is bounds-checked against
                        // GrowablePresetManager.presets, and the preset's result item is listed
                        // once per level.
                        int growingPreset = ioPrefab.InteractableObject.GrowingPreset;
                        if (growingPreset >= 0 && growingPreset < GrowablePresetManager.presets.Count)
                        {
                            GrowablePreset growablePreset = GrowablePresetManager.presets[growingPreset];

                            if (LootManager.FullItemLookup.TryGetValue(growablePreset.ResultLootID, out PickupableObject plantPickupableObject) && !plantForLevelLookup.Contains(plantPickupableObject.UniqueID))
                            {
                                LevelItem item = new LevelItem(plantPickupableObject);
                                ld.Plants.Add(item);

                                plantForLevelLookup.Add(plantPickupableObject.UniqueID);
                            }
                        }
                    }

                    List<InteractableObjectPrefabTuple> miningPointPrefabs = GetLevelInteractableObjects(ld.ID, InteractType.MiningPoint);
                    HashSet<int> oreForLevelLookup = new HashSet<int>();
                    foreach (InteractableObjectPrefabTuple ioPrefab in miningPointPrefabs)
                    {
                        InteractableObject interactableObject = ioPrefab.InteractableObject;

                        // A mining point counts only when its loot table index is in range and the
                        // table is of Mining type. Each LootPositions entry is then used as an
                        // item ID and listed once per level.
                        if (interactableObject.LootTableIdx >= 0 && interactableObject.LootTableIdx < LootManager.LootTables.Count)
                        {
                            LootTable lootTable = LootManager.LootTables[interactableObject.LootTableIdx];

                            if (lootTable.lootTableType == LootTableType.Mining)
                            {
                                foreach (int lootPosition in lootTable.LootPositions)
                                {
                                    if (!oreForLevelLookup.Contains(lootPosition) && LootManager.FullItemLookup.TryGetValue(lootPosition, out PickupableObject oreForLevelPickupableObject))
                                    {
                                        LevelItem item = new LevelItem(oreForLevelPickupableObject);
                                        ld.Ores.Add(item);

                                        oreForLevelLookup.Add(lootPosition);
                                    }
                                }
                            }
                        }
                    }

                    // People are the NPCs indexed to this level. House stays null when the NPC's
                    // home is not found.
                    if (levelNPCLookup.TryGetValue(ld.ID, out List<ScriptSim_NPC> npcs))
                    {
                        foreach (var npc in npcs)
                        {
                            LevelNPC levelNPC = new LevelNPC()
                            {
                                ID = npc.UniqueID,
                                Name = npc.DisplayName,
                            };

                            if (GameStatePlayGame.Overview.HomeLookup.TryGetValue(npc.AssociatedHome, out SimHome simHome))
                            {
                                levelNPC.House = WikiExportUtil.GetHouseName(simHome.DisplayName);
                            }

                            ld.People.Add(levelNPC);
                        }
                    }

                    // Each home ID appears once per level. Its People are every indexed NPC of
                    // that home, taken from houseNPCLookup, which is keyed by home alone and not
                    // by level.
                    if (levelHouseLookup.TryGetValue(ld.ID, out HashSet<int> houses))
                    {
                        foreach (var house in houses)
                        {
                            if (GameStatePlayGame.Overview.HomeLookup.TryGetValue(house, out SimHome simHome) && houseNPCLookup.TryGetValue(house, out List<ScriptSim_NPC> houseNPCs))
                            {
                                LevelHouse levelHouse = new LevelHouse()
                                {
                                    ID = house,
                                    Name = WikiExportUtil.GetHouseName(simHome.DisplayName),
                                };

                                foreach (var npc in houseNPCs)
                                {
                                    LevelNPC levelNPC = new LevelNPC()
                                    {
                                        ID = npc.UniqueID,
                                        Name = npc.DisplayName,
                                    };

                                    levelHouse.People.Add(levelNPC);
                                }

                                ld.Houses.Add(levelHouse);

                                // A null result means the home has no shop. Shops of type ANY are
                                // left out as well.
                                Shop shop = GameStatePlayGame.saveData.GetShopForHomeID(house);
                                if (shop != null)
                                {
                                    if (shop.typeOfShop != ShopType.ANY)
                                    {
                                        // House reuses the house label, which already carries any
                                        // " (House)" suffix.
                                        LevelShop levelShop = new LevelShop()
                                        {
                                            Name = WikiExportUtil.GetShopName(shop.Name),
                                            Type = TextManager.Get(shop.typeOfShop),
                                            House = levelHouse.Name,
                                        };

                                        // Only adults of the home are listed as shop people, while
                                        // the house entry above lists everyone in it.
                                        foreach (var npc in houseNPCs)
                                        {
                                            if (npc.IsAdult())
                                            {
                                                LevelNPC levelNPC = new LevelNPC()
                                                {
                                                    ID = npc.UniqueID,
                                                    Name = npc.DisplayName,
                                                };

                                                levelShop.People.Add(levelNPC);
                                            }
                                        }

                                        ld.Shops.Add(levelShop);
                                    }
                                }
                            }
                        }
                    }

                    // The day and night passes share one set, so an insect that is in both
                    // DayInsects and NightInsects is recorded once, as Day.
                    HashSet<int> insectLookup = new HashSet<int>();

                    if (overviewMap.DayInsects != null)
                    {
                        foreach (int insectUID in overviewMap.DayInsects)
                        {
                            if (!insectLookup.Contains(insectUID) && SimManager.InsectSpriteLookup.TryGetValue(insectUID, out SimManager.Insect insect))
                            {
                                LevelInsect li = new LevelInsect()
                                {
                                    ID = insect.UID,
                                    Name = TextManager.Get(insect.NameKey),
                                    DayNight = "Day",
                                };

                                ld.Insects.Add(li);
                                insectLookup.Add(insectUID);
                            }
                        }
                    }
                    if (overviewMap.NightInsects != null)
                    {
                        foreach (int insectUID in overviewMap.NightInsects)
                        {
                            if (!insectLookup.Contains(insectUID) && SimManager.InsectSpriteLookup.TryGetValue(insectUID, out SimManager.Insect insect))
                            {
                                LevelInsect li = new LevelInsect()
                                {
                                    ID = insect.UID,
                                    Name = TextManager.Get(insect.NameKey),
                                    DayNight = "Night",
                                };

                                ld.Insects.Add(li);
                                insectLookup.Add(insectUID);
                            }
                        }
                    }

                    // Only these exit types count as connections, and the destination must be a
                    // defined LevelLookup value. Connections are kept once each by destination
                    // name.
                    HashSet<LevelExitType> levelLinkAllowedLinks = new HashSet<LevelExitType>()
                    {
                        LevelExitType.DEFAULT,
                        LevelExitType.UNLOCKABLE,
                        LevelExitType.PORTAL,
                    };

                    if (overviewMap.LevelLinks != null)
                    {
                        foreach (ScriptObject_LevelExit levelExit in overviewMap.LevelLinks)
                        {
                            if (levelLinkAllowedLinks.Contains(levelExit.exitType) && Enum.IsDefined(typeof(LevelLookup), levelExit.DestinationID))
                            {
                                string destinationName = TextManager.Get((LevelLookup)levelExit.DestinationID);
                                if (!ld.LevelConnections.Contains(destinationName))
                                {
                                    ld.LevelConnections.Add(destinationName);
                                }
                            }
                        }
                    }

                    // Combat maps clear Haven after it was set above, so they never join a haven.
                    // They list each monster type that is a key in the spawn rarity table for
                    // their dungeon type. A dungeon type with no table gives no monsters.
                    if (overviewMap.CombatMap)
                    {
                        ld.Haven = "";
                        ld.IsCombatLevel = true;

                        CombatDungeonType dungeonType = CombatDataManager.GetDungeonType(levelLookup);
                        if (CombatData.SpawnRarityByDungeonLevel.TryGetValue(dungeonType, out Dictionary<CombatEntityType, List<int>> spawnRaritiesPerEntityType))
                        {
                            foreach (var pair in spawnRaritiesPerEntityType)
                            {
                                string combatMonsterName = TextManager.Get(pair.Key);
                                if (!ld.CombatMonsters.Contains(combatMonsterName))
                                {
                                    ld.CombatMonsters.Add(combatMonsterName);
                                }
                            }
                        }
                    }

                    worldData.Levels.Add(ld);
                }
            }

            // Every region except NONE and HUB becomes a haven, even one with no levels.
            foreach (RegionRep regionRep in Enum.GetValues(typeof(RegionRep)))
            {
                if (regionRep == RegionRep.NONE || regionRep == RegionRep.HUB)
                {
                    continue;
                }

                HavenData hd = new HavenData()
                {
                    ID = (int)regionRep,
                    Name = WikiExportUtil.GetHavenName(regionRep),
                };

                // Levels are matched by name string. A level whose Haven was cleared never
                // matches, and both sides use GetHavenName, so any " (Haven)" suffix agrees.
                var levels = worldData.Levels.Where(l => l.Haven == hd.Name).ToList();
                foreach (var level in levels)
                {
                    SimpleLevel sl = new SimpleLevel()
                    {
                        ID = level.ID,
                        Name = level.Name,
                    };
                    hd.Locations.Add(sl);

                    // People, houses and shops are the same object references held by the level
                    // entries, not copies.
                    hd.People.AddRange(level.People);

                    hd.Houses.AddRange(level.Houses);

                    hd.Shops.AddRange(level.Shops);
                }

                worldData.Havens.Add(hd);
            }

            // Book titles must be unique. A repeated TitleWithoutAuthor throws and stops the whole
            // export. Each check scans all the books added so far.
            foreach (var book in BookManager.Books)
            {
                if (worldData.Books.Where(b => b.Title == book.TitleWithoutAuthor).Any())
                {
                    throw new Exception("Duplicate book title: " + book.TitleWithoutAuthor);
                }

                BookData bd = new BookData()
                {
                    Author = book.Author,
                    Title = book.TitleWithoutAuthor,
                };

                foreach (var paragraph in book.Paragraphs)
                {
                    // Null, empty and whitespace-only paragraphs are dropped.
                    if (!string.IsNullOrWhiteSpace(paragraph))
                    {
                        bd.Paragraphs.Add(paragraph);
                    }
                }

                worldData.Books.Add(bd);
            }

            // The file is written only after every section is built, so an exception anywhere
            // above means nothing is written.
            SerializationUtil.WriteJSONToFile(worldData, "..\\WikiExport\\World.json");
        }
    }
}
