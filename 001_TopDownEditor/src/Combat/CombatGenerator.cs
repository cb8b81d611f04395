/*
 * Builds the room sequence, enemy spawns and loot for dungeon runs, and also runs a quick
 * stat-only simulation that turns an npc's strength and toughness into a loot result.
 * GenerateLayout produces the ordered list of room types once per run. GetNextRoom then reads that
 * list one room at a time by the combat's 1-based CurrentRoomNumber, filling combat slots through
 * AddCombatSpawn, GetLocationSpawn and GetLootForSpawn. Every loot roll draws on the shared _rng,
 * static scratch lists and the player's buffs reached through CurrentCombat, so CurrentCombat must
 * be assigned before loot is rolled. The run-wide flags _hasUsedCampfire and HasJackpot persist in
 * static state between rooms; Reset clears only the campfire flag. WishingWellReward applies its
 * reward at once to the player, the weather or the jackpot flag.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor.Weather;

namespace TopDownEditor.Combat
{
    /// <summary>
    /// All state here is static, so concurrent runs would share the campfire flag, the jackpot
    /// flag, the random generator and every scratch list.
    /// </summary>
    internal static class CombatGenerator
    {
        /// <summary>
        /// Highest difficulty level; GetNextRoom compares CurrentLevel + 3 against it, and the
        /// jackpot loop also uses it as the number of jackpot items, so changing it changes both
        /// behaviours.
        /// </summary>
        public const int COMBAT_MAX_DIFFICULTY = 10;
        public const int CAMPFIRE_ADD_DIFFICULTY = 3;

        /// <summary>
        /// Combat whose Player is read for buffs by the loot and wishing-well methods; they
        /// dereference it directly, even where a combat argument is also passed in, so it must be
        /// assigned first.
        /// </summary>
        internal static Combat CurrentCombat;
        /// <summary>
        /// Set once a campfire room is generated and cleared only by Reset; while it is false and
        /// the level is high enough, GetNextRoom pulls the campfire forward to the current room.
        /// </summary>
        private static bool _hasUsedCampfire;

        /// <summary>
        /// Fixed opponent sequences for GetFamilyCombatRunLoot, fought strictly in list order;
        /// repeated entries mean the same kind of foe must be beaten again, and each list needs at
        /// least one entry because index 0 is read before any count check.
        /// </summary>
        private static readonly Dictionary<CombatDungeonType, List<FamilyCombatEncounter>> FamilyCombatEncounters = new Dictionary<CombatDungeonType, List<FamilyCombatEncounter>>()
        {
            {
                CombatDungeonType.Simplewood, new List<FamilyCombatEncounter>()
                {
                    new FamilyCombatEncounter(CombatEntityType.Lob, 3, 3),
                    new FamilyCombatEncounter(CombatEntityType.Hob, 5, 4),
                    new FamilyCombatEncounter(CombatEntityType.Hob, 5, 4),
                    new FamilyCombatEncounter(CombatEntityType.Hob, 5, 4),
                    new FamilyCombatEncounter(CombatEntityType.Hob, 5, 4),
                    new FamilyCombatEncounter(CombatEntityType.Nob, 10, 8),
                    new FamilyCombatEncounter(CombatEntityType.Nob, 10, 8),
                    new FamilyCombatEncounter(CombatEntityType.Nob, 10, 8),
                    new FamilyCombatEncounter(CombatEntityType.Nob, 10, 8),
                    new FamilyCombatEncounter(CombatEntityType.Nymph, 9, 7),
                    new FamilyCombatEncounter(CombatEntityType.Nymph, 9, 7),
                    new FamilyCombatEncounter(CombatEntityType.ForestHag, 11, 11),
                    new FamilyCombatEncounter(CombatEntityType.ForestHag, 11, 11)
                }
            },
            {
                CombatDungeonType.Midwood, new List<FamilyCombatEncounter>()
                {
                    new FamilyCombatEncounter(CombatEntityType.Croaker, 5, 5),
                    new FamilyCombatEncounter(CombatEntityType.Spriggan, 6, 6),
                    new FamilyCombatEncounter(CombatEntityType.Spriggan, 6, 6),
                    new FamilyCombatEncounter(CombatEntityType.Spriggan, 6, 6),
                    new FamilyCombatEncounter(CombatEntityType.Spriggan, 6, 6),
                    new FamilyCombatEncounter(CombatEntityType.Fachen, 10, 9),
                    new FamilyCombatEncounter(CombatEntityType.Fachen, 10, 9),
                    new FamilyCombatEncounter(CombatEntityType.Fachen, 10, 9),
                    new FamilyCombatEncounter(CombatEntityType.Fachen, 10, 9),
                    new FamilyCombatEncounter(CombatEntityType.GreaterNob, 11, 10),
                    new FamilyCombatEncounter(CombatEntityType.GreaterNob, 11, 10),
                    new FamilyCombatEncounter(CombatEntityType.WaterHag, 12, 13),
                    new FamilyCombatEncounter(CombatEntityType.WaterHag, 12, 13)
                }
            },
            {
                CombatDungeonType.Toughwood, new List<FamilyCombatEncounter>()
                {
                    new FamilyCombatEncounter(CombatEntityType.Barghest, 7, 8),
                    new FamilyCombatEncounter(CombatEntityType.Barghest, 7, 8),
                    new FamilyCombatEncounter(CombatEntityType.Barghest, 7, 8),
                    new FamilyCombatEncounter(CombatEntityType.Remnant, 8, 7),
                    new FamilyCombatEncounter(CombatEntityType.Remnant, 8, 7),
                    new FamilyCombatEncounter(CombatEntityType.Remnant, 8, 7),
                    new FamilyCombatEncounter(CombatEntityType.Remnant, 8, 7),
                    new FamilyCombatEncounter(CombatEntityType.Ogyr, 12, 13),
                    new FamilyCombatEncounter(CombatEntityType.Ogyr, 12, 13),
                    new FamilyCombatEncounter(CombatEntityType.NightHag, 14, 14),
                    new FamilyCombatEncounter(CombatEntityType.NightHag, 14, 14),
                    new FamilyCombatEncounter(CombatEntityType.Banshee, 15, 15),
                    new FamilyCombatEncounter(CombatEntityType.Banshee, 15, 15)
                }
            }
        };

        /// <summary>
        /// Only the campfire rule is reset for a new run; HasJackpot and CurrentCombat keep their
        /// values.
        /// </summary>
        public static void Reset()
        {
            _hasUsedCampfire = false;
        }

        /// <summary>
        /// Simulates a three-heart run through the dungeon's encounter list without real combat.
        /// The npc's strength and toughness are computed once from age and spirit effect. A foe is
        /// beaten when the npc's strength exceeds its toughness or the npc's toughness exceeds its
        /// strength; each win adds one loot roll and the foe's entity type to the result. Otherwise
        /// a heart is lost and the same foe is weakened by 2 in both stats, so it is eventually
        /// beaten if hearts last. The run ends when hearts reach zero or the list is exhausted.
        /// </summary>
        public static FamilyCombatResult GetFamilyCombatRunLoot(CombatDungeonType dungeonType, ScriptSim_NPC npc)
        {
            List<DungeonItemDropData> dropData = CombatData.DungeonDropData[dungeonType];
            int playerStrength = npc.stats.GetStrength(npc.GetCurrentAge(), npc.GetSpiritEffect(StatType.STRENGTH));
            int playerToughness = npc.stats.GetToughness(npc.GetCurrentAge(), npc.GetSpiritEffect(StatType.TOUGHNESS));

            FamilyCombatResult result = new FamilyCombatResult();
            // Three failed matchups end the run; HeartsLeft reports what remains, with 0 meaning
            // the run stopped before the end of the list.
            int heartsLeft = 3;

            int encounterIndex = 0;
            // Dungeon types without an encounter table, Jabberwock among them, get the result as
            // constructed, before HeartsLeft or any loot is set.
            if (!FamilyCombatEncounters.TryGetValue(dungeonType, out List<FamilyCombatEncounter> encounters))
            {
                return result;
            }

            // The foe's stats are copied into locals so that failures lower only these copies and
            // the shared table is never changed.
            FamilyCombatEncounter encounter = encounters[encounterIndex];
            int enemyStrength = encounter.Strength;
            int enemyToughness = encounter.Toughness;
            while (heartsLeft > 0 && encounterIndex < encounters.Count)
            {
                // Example: an npc with strength 6 and toughness 4 against a foe with Strength 10
                // and Toughness 8: 6 > 8 and 4 > 10 both fail, so a heart goes and the foe drops
                // to 8/6; that fails again, leaving 6/4; now 6 > 4 wins with one heart left.
                if (playerStrength > enemyToughness || playerToughness > enemyStrength)
                {
                    // Only plain items are candidates: entries with a special drop type, or with
                    // no item type, are skipped.
                    _tempFamilyDropList.Clear();
                    foreach (DungeonItemDropData drop in dropData)
                    {
                        if (!drop.SpecialDropType.HasValue && drop.ItemType.HasValue)
                        {
                            _tempFamilyDropList.Add(drop);
                        }
                    }

                    DungeonItemDropData randomItem = _tempFamilyDropList.GetRandomItem(_rng);
                    // Stars and quantity default to 1 and read only the first level's range, so a
                    // simulated run always rolls loot as difficulty level 1.
                    int starDrop = 1;
                    if (randomItem.RatingRangePerLevel != null && randomItem.RatingRangePerLevel.Count >= 1)
                    {
                        MinMaxRange quantityRange = randomItem.RatingRangePerLevel[0];
                        starDrop = quantityRange.GetRandomValue(_rng);
                    }

                    int quantity = 1;
                    if (randomItem.QuantityRangePerLevel != null && randomItem.QuantityRangePerLevel.Count >= 1)
                    {
                        MinMaxRange quantityRange = randomItem.QuantityRangePerLevel[0];
                        quantity = quantityRange.GetRandomValue(_rng);
                    }

                    result.Loot.Add(new CombatLootDrop()
                    {
                        ItemType = randomItem.ItemType,
                        StarRating = starDrop,
                        Quantity = quantity
                    });

                    result.DefeatedEntityTypes.Add(encounter.EntityType);
                    // Advancing loads the next foe's table stats; after the last foe the index
                    // equals Count and the loop ends with the remaining hearts intact.
                    encounterIndex++;

                    if (encounterIndex < encounters.Count)
                    {
                        encounter = encounters[encounterIndex];
                        enemyStrength = encounter.Strength;
                        enemyToughness = encounter.Toughness;
                    }
                }
                else
                {
                    // Weakening applies to the current foe only; the next encounter starts again
                    // from its table values.
                    enemyStrength -= 2;
                    enemyToughness -= 2;

                    heartsLeft--;
                }
            }

            result.HeartsLeft = heartsLeft;

            return result;
        }

        /// <summary>
        /// Scratch list returned by GetNonCombatRoomList; the same instance comes back on every
        /// call, so GenerateLayout's removals and shuffle act on it until the next clear.
        /// </summary>
        private static readonly List<CombatRoomType> _tempDungeonRoomTypeList = new List<CombatRoomType>();

        /// <summary>
        /// Expands the dungeon's layout table into one entry per non-combat room; a room type with
        /// Count 2 is added twice. Jabberwock gets an empty list because its layout is a single
        /// fight.
        /// </summary>
        private static List<CombatRoomType> GetNonCombatRoomList(CombatDungeonType dungeonType)
        {
            _tempDungeonRoomTypeList.Clear();
            if (dungeonType == CombatDungeonType.Jabberwock)
            {
                return _tempDungeonRoomTypeList;
            }

            List<CombatDungeonRoomTypeData> roomTypeData = CombatData.DungeonLayout[dungeonType];
            foreach (CombatDungeonRoomTypeData roomData in roomTypeData)
            {
                if (roomData.RoomType != CombatRoomType.Combat)
                {
                    for (int count = 0; count < roomData.Count; count++)
                    {
                        _tempDungeonRoomTypeList.Add(roomData.RoomType);
                    }
                }
            }

            return _tempDungeonRoomTypeList;
        }

        /// <summary>
        /// Builds a run's room order: all combat rooms in a row, the campfire at the middle, each
        /// other non-combat room inserted after combatRoomBreak further combat rooms, then a rescue
        /// room at the end and elite rooms from the back as tasks require.
        /// </summary>
        public static List<CombatRoomType> GenerateLayout(CombatDungeonType dungeonType)
        {
            List<CombatRoomType> roomLayout = new List<CombatRoomType>();
            if (dungeonType == CombatDungeonType.Jabberwock)
            {
                roomLayout.Add(CombatRoomType.Combat);
                return roomLayout;
            }

            CombatDungeonRoomTypeData combatRoomData = CombatData.GetDungeonRoomTypeData(dungeonType, CombatRoomType.Combat);
            List<CombatRoomType> nonCombatData = GetNonCombatRoomList(dungeonType);

            // Spacing between non-combat rooms, counted in combat rooms, uses the count including
            // the campfire. Example: 8 combat rooms with Campfire, Puzzle and Trap gives 8 / 3 =
            // 2. With fewer combat rooms than non-combat ones the spacing is 0.
            int combatRoomBreak = combatRoomData.Count / nonCombatData.Count;
            for (int count = 0; count < combatRoomData.Count; count++)
            {
                roomLayout.Add(CombatRoomType.Combat);
            }

            // The campfire goes at index Count / 2; with 8 combat rooms it lands at index 4,
            // giving C C C C F C C C C.
            roomLayout.Insert(roomLayout.Count / 2, CombatRoomType.Campfire);

            // Remove deletes only the first campfire entry, so any further campfire in the table
            // would be spaced like an ordinary room.
            nonCombatData.Remove(CombatRoomType.Campfire);
            nonCombatData.Shuffle();

            // Rooms are taken from the end of the shuffled list. Continuing the example with
            // Puzzle then Trap: Trap is scanned from index 0, the second combat room is at index
            // 1, so Trap goes to index 2; Puzzle is scanned from index 2, reaches its second
            // combat room at index 4 and goes to index 5, giving C C T C C P F C C C C.
            int lastInsertPosition = 0;
            while (nonCombatData.Count > 0)
            {
                int lastPosition = nonCombatData.Count - 1;

                int combatCount = 0;
                // The combat count restarts for each room and the scan begins at the room just
                // inserted. With a spacing of 0 the test passes at once, placing each room
                // straight after the previous one. If the scan runs off the end first, the room is
                // removed below without being placed.
                for (int layoutNumber = lastInsertPosition; layoutNumber < roomLayout.Count; layoutNumber++)
                {
                    CombatRoomType roomType = roomLayout[layoutNumber];
                    if (roomType == CombatRoomType.Combat)
                    {
                        combatCount++;
                    }

                    if (combatCount >= combatRoomBreak)
                    {
                        lastInsertPosition = layoutNumber + 1;
                        roomLayout.Insert(lastInsertPosition, nonCombatData[lastPosition]);
                        break;
                    }
                }

                nonCombatData.RemoveAt(lastPosition);
            }

            // A pending rescue task overwrites whatever room is last, whether a combat room or a
            // placed non-combat room.
            if (GameStatePlayGame.player.ptm.HasRescueTaskForCombatLevel())
            {
                roomLayout[roomLayout.Count - 1] = CombatRoomType.RescueRoom;
            }

            // Each elite task converts one combat room, walking from the end, so elite rooms sit
            // near the finish; tasks beyond the number of combat rooms change nothing. The pooled
            // task list is emptied before it goes back to the pool.
            List<GameTask> eliteTasks = GameStatePlayGame.player.ptm.GetCombatEliteTasks(dungeonType);
            for (int count = roomLayout.Count - 1; count >= 0; count--)
            {
                if (eliteTasks.Count == 0)
                {
                    break;
                }

                CombatRoomType roomType = roomLayout[count];
                if (roomType == CombatRoomType.Combat)
                {
                    roomLayout[count] = CombatRoomType.EliteCombat;
                    eliteTasks.RemoveAt(eliteTasks.Count - 1);
                }
            }

            GlobalObjectPool.Return(eliteTasks);
            return roomLayout;
        }

        private static readonly List<CombatEntityType> _tempEntityTypeList = new List<CombatEntityType>();

        /// <summary>
        /// An entity with no ValidSpawns list is never chosen by GetLocationSpawn for any slot.
        /// </summary>
        private static bool CanSpawnInLocation(CombatEntityType entityType, CharacterNode.Locations location)
        {
            CombatEntityData entityData = CombatData.EntityStatsData[entityType];
            if (entityData.ValidSpawns == null)
            {
                return false;
            }

            return entityData.ValidSpawns.Contains(location);
        }

        /// <summary>
        /// Shared by every roll that receives it; the GetRandomItem and Shuffle calls made without
        /// an argument cannot use it, since it is private to this class.
        /// </summary>
        private static Random _rng = new Random();

        /// <summary>
        /// Scratch lists reused by the loot methods; each is cleared at the start of the method
        /// that fills it, and _tempRoomDropList is itself what GetCurrentRoomLootDrops returns.
        /// </summary>
        private static readonly List<DungeonItemDropData> _tempMonsterPartsDropList = new List<DungeonItemDropData>();
        private static readonly List<DungeonItemDropData> _tempMiscDropList = new List<DungeonItemDropData>();
        private static readonly List<DungeonItemDropData> _tempDropList = new List<DungeonItemDropData>();
        private static readonly List<DungeonItemDropData> _tempFamilyDropList = new List<DungeonItemDropData>();
        private static readonly List<CombatLootDrop> _tempRoomDropList = new List<CombatLootDrop>();
        /// <summary>
        /// Set by the JackpotOnDungeonClear wishing-well reward and read by GetNextRoom when the
        /// final room is built; nothing here clears it.
        /// </summary>
        internal static bool HasJackpot = false;

        /// <summary>
        /// Product of three factors: every temporary loot-multiplier buff on the player, 2 during a
        /// BloodMoon event, and the buff for the given enemy type if there is one. Example: one
        /// double-loot buff, a BloodMoon and an enemy buff of 3 give 2 × 2 × 3 = 12. Without an
        /// enemy type the third factor is 1.
        /// </summary>
        private static int GetLootQuantityMultiplier(CombatEntityType? enemyType = null)
        {
            int additionalMultiplier = 1;
            List<CombatBuffTempLootMultiplier> tempMultipliers = CombatBuffManager.GetAllBuffs<CombatBuffTempLootMultiplier>(CurrentCombat.Player);
            foreach (CombatBuffTempLootMultiplier buff in tempMultipliers)
            {
                additionalMultiplier *= buff.Multipler;
            }
            GlobalObjectPool.Return(tempMultipliers);

            int eclipseMultiplier = 1;
            if (ScriptedEventManager.IsScriptedEventActive(ScriptedEventType.BloodMoon))
            {
                eclipseMultiplier = 2;
            }

            int enemyMultiplier = 1;
            if (enemyType.HasValue)
            {
                CombatBuffLootMultiplier buff = CombatBuffManager.GetEnemyTypeBuffEffect<CombatBuffLootMultiplier>(enemyType.Value);
                if (buff != null)
                {
                    enemyMultiplier = buff.Multipler;
                }
            }

            return additionalMultiplier * eclipseMultiplier * enemyMultiplier;
        }

        /// <summary>
        /// Rolls the drop carried by one spawned enemy. A goddess no-loot chance can cancel it;
        /// otherwise a drop is picked from that enemy's parts or the dungeon's general drops, and
        /// stars and quantity are rolled for the 1-based difficulty level.
        /// </summary>
        private static CombatLootDrop? GetLootForSpawn(CombatDungeonType dungeonType, CombatEntityType spawnType, int difficultyLevel)
        {
            CombatBuffGoddessChanceNoLoot chanceNoLootBuff = CombatBuffManager.GetBuff<CombatBuffGoddessChanceNoLoot>(CurrentCombat.Player);
            if (chanceNoLootBuff != null)
            {
                // Next(0, 100) yields 0 to 99, so a Chance of 25 cancels loot on 25 of the 100
                // possible values.
                if (_rng.Next(0, 100) < chanceNoLootBuff.Chance)
                {
                    // Goddess Blessing activated re: No Loot
                    return null;
                }
            }

            List<DungeonItemDropData> dropData = CombatData.DungeonDropData[dungeonType];
            // During an Eclipse, each rare part this enemy drops is added ten extra times, giving
            // it eleven times the weight of an ordinary part in the pool.
            int eliteMonsterChance = 0;

            if (ScriptedEventManager.IsScriptedEventActive(ScriptedEventType.Eclipse))
            {
                eliteMonsterChance = 10;
            }

            _tempMonsterPartsDropList.Clear();
            _tempMiscDropList.Clear();
            foreach (DungeonItemDropData drop in dropData)
            {
                // Drops tied to another entity type go into neither list; drops tied to no entity
                // form the general pool.
                if (drop.DroppedByEntityType != null)
                {
                    if (drop.DroppedByEntityType.Value == spawnType)
                    {
                        _tempMonsterPartsDropList.Add(drop);
                        if (drop.ItemType != null)
                        {
                            if (CombatData.RareMonsterParts.Contains(drop.ItemType.Value))
                            {
                                for (int chanceEliteCount = 0; chanceEliteCount < eliteMonsterChance; chanceEliteCount++)
                                {
                                    _tempMonsterPartsDropList.Add(drop);
                                }
                            }
                        }
                    }
                }
                else
                {
                    _tempMiscDropList.Add(drop);
                }
            }

            DungeonItemDropData randomItem;
            int monsterPartChance = 75;
            if (_tempMonsterPartsDropList.Count > 0 && _rng.Next(0, 100) < monsterPartChance)
            {
                // 75% chance to get a monster parts instead of misc loot as long as there are parts to get
                randomItem = _tempMonsterPartsDropList.GetRandomItem(_rng);
            }
            else
            {
                // Used when the enemy has no parts or the 75 in 100 roll fails.
                randomItem = _tempMiscDropList.GetRandomItem(_rng);
            }

            int? starDrop = null;
            if (randomItem.RatingRangePerLevel != null)
            {
                // difficultyLevel is 1-based, so level 1 reads index 0, and the per-level lists
                // need an entry for every level in use. Next excludes its upper bound, hence Max +
                // 1: a range of 2 to 4 yields 2, 3 or 4.
                MinMaxRange dropRange = randomItem.RatingRangePerLevel[difficultyLevel - 1];

                starDrop = _rng.Next(dropRange.Min, dropRange.Max + 1);
            }

            int quantity = 1;
            if (randomItem.QuantityRangePerLevel != null)
            {
                MinMaxRange dropRange = randomItem.QuantityRangePerLevel[difficultyLevel - 1];

                quantity = _rng.Next(dropRange.Min, dropRange.Max + 1);
            }

            // This check only applies to drops that have an ItemType.
            // Perk 01 takes priority over 02, so at most one extra item is added.
            if (GameStatePlayGame.IsEvening() && randomItem.ItemType.HasValue)
            {
                // Both perks also need a monster-drop item; perk 01 covers common parts and perk
                // 02 rare ones, and each logs its trigger together with the item.
                if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.ExoticCures))
                {
                    if (GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.AP_Exotic_EveningHunt01) &&
                        LootManager.GetItemType(randomItem.ItemType.Value) == PickupType.MONSTER_DROP &&
                        PickupableObject.GetRarity(randomItem.ItemType.Value) == PickupRarity.Common)
                    {
                        quantity += 1;
                        GameStatePlayGame.log.AddEntry(LogEntryType.SHOP_PERK_TRIGGERED, 92, (int)randomItem.ItemType.Value);
                        Command.Print("Extra item drop triggered with Evening Hunt 01 - " + randomItem.ItemType.Value);
                    }
                    else if (GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.AP_Exotic_EveningHunt02) &&
                             LootManager.GetItemType(randomItem.ItemType.Value) == PickupType.MONSTER_DROP &&
                             PickupableObject.GetRarity(randomItem.ItemType.Value) == PickupRarity.Rare)
                    {
                        quantity += 1;
                        GameStatePlayGame.log.AddEntry(LogEntryType.SHOP_PERK_TRIGGERED, 93, (int)randomItem.ItemType.Value);
                        Command.Print("Extra item drop triggered with Evening Hunt 02 - " + randomItem.ItemType.Value);
                    }
                }
            }

            CombatBuffGoddessLootLoseStars loseStarsBuff = CombatBuffManager.GetBuff<CombatBuffGoddessLootLoseStars>(CurrentCombat.Player);
            if (loseStarsBuff != null)
            {
                if (starDrop != null)
                {
                    // Stars drop by the buff amount but stay within 1 to 5; a 2-star roll with
                    // Amount 3 becomes 1 rather than -1. Drops without a star rating are
                    // untouched.
                    starDrop = MathHelper.Clamp(starDrop.Value - loseStarsBuff.Amount, 1, 5);
                }
            }

            // The quantity is scaled last, so perk bonuses are multiplied too: a rolled 2 plus an
            // evening perk makes 3, and a multiplier of 2 then makes 6.
            return new CombatLootDrop()
            {
                ItemType = randomItem.ItemType,
                SpecialDropType = randomItem.SpecialDropType,
                StarRating = starDrop,
                Quantity = quantity * GetLootQuantityMultiplier(spawnType)
            };
        }

        /// <summary>
        /// Chooses a random enemy for one slot by weighted lottery: each eligible entity is added
        /// to the scratch list as many times as its rarity for the current level, so weights of 3
        /// and 1 give the first a 3 in 4 chance. An entity is eligible only while the room holds
        /// fewer of it than MaxPerRoom and the slot is among its ValidSpawns; with none eligible,
        /// null leaves the slot empty.
        /// </summary>
        private static CombatRoomSpawn? GetLocationSpawn(Combat combat, CharacterNode.Locations location, Dictionary<CharacterNode.Locations, CombatRoomSpawn> currentSpawns)
        {
            _tempEntityTypeList.Clear();
            // Jabberwock slots are fixed: the boss on the left and CombatEntityType.All on any
            // other slot asked for, and neither gets rolled loot.
            if (combat.DungeonType == CombatDungeonType.Jabberwock)
            {
                if (location == CharacterNode.Locations.OpponentLeft)
                {
                    return new CombatRoomSpawn(CombatEntityType.Jabberwocky);
                }

                return new CombatRoomSpawn(CombatEntityType.All);
            }

            foreach (KeyValuePair<CombatEntityType, List<int>> rarityValue in CombatData.SpawnRarityByDungeonLevel[combat.DungeonType])
            {
                CombatEntityType entityType = rarityValue.Key;
                CombatEntityData entityData = CombatData.EntityStatsData[entityType];

                // A rarity of 0 for this level keeps the entity out of the lottery.
                int spawnRarity = rarityValue.Value[combat.CurrentLevel - 1];

                int currentMonsterCount = 0;
                // Counts spawns already placed in this room, so slots filled earlier (left, top,
                // bottom, then right in GetNextRoom) use up MaxPerRoom for later ones.
                foreach (KeyValuePair<CharacterNode.Locations, CombatRoomSpawn> currentSpawnKvp in currentSpawns)
                {
                    if (currentSpawnKvp.Value.EntityType == entityType)
                    {
                        currentMonsterCount++;
                    }
                }

                if (currentMonsterCount < entityData.MaxPerRoom)
                {
                    if (CanSpawnInLocation(entityType, location))
                    {
                        for (int spawnChance = 0; spawnChance < spawnRarity; spawnChance++)
                        {
                            _tempEntityTypeList.Add(entityType);
                        }
                    }
                }
            }

            if (_tempEntityTypeList.Count == 0)
            {
                return null;
            }

            CombatEntityType spawnType = _tempEntityTypeList.GetRandomItem(_rng);
            CombatLootDrop? lootDrop = GetLootForSpawn(combat.DungeonType, spawnType, combat.CurrentLevel);

            return new CombatRoomSpawn()
            {
                EntityType = spawnType,
                LootDrop = lootDrop
            };
        }

        /// <summary>
        /// Fills one slot of nextRoom by priority: an elite slot takes the enemy from the first
        /// elite kill task, else a random dungeon elite; a normal slot uses a fixed set spawn when
        /// one matches the level and room number, else the weighted random pick.
        /// </summary>
        private static void AddCombatSpawn(CharacterNode.Locations location, CombatRoom nextRoom, Combat combat, bool elite)
        {
            if (elite)
            {
                List<GameTask> eliteTasks = GameStatePlayGame.player.ptm.GetCombatEliteTasks(combat.DungeonType);
                // Only the first task and its first item decide the enemy.
                if ((eliteTasks.Count > 0) && (eliteTasks[0].TryGetNoticeboardTask(out NoticeboardKillEnemiesTask eliteTask)))
                {
                    CombatEntityType enemyType = eliteTask.Items[0].EnemyType;
                    nextRoom.Spawns.Add(location, new CombatRoomSpawn()
                    {
                        EntityType = enemyType,
                        LootDrop = GetLootForSpawn(combat.DungeonType, enemyType, combat.CurrentLevel)
                    });
                    GlobalObjectPool.Return(eliteTasks);
                    return;
                }

                List<CombatEntityType> eliteSpawnData = CombatData.GetEliteSpawnsForDungeon(combat.DungeonType);
                CombatEntityType eliteType = eliteSpawnData.GetRandomItem(_rng);
                nextRoom.Spawns.Add(location, new CombatRoomSpawn()
                {
                    EntityType = eliteType,
                    LootDrop = GetLootForSpawn(combat.DungeonType, eliteType, combat.CurrentLevel)
                });
                // The elite candidate list is a pooled list and goes back to the pool after the
                // pick.
                GlobalObjectPool.Return(eliteSpawnData);

                return;
            }

            // Custom spawns
            if (CombatData.SetDungeonSpawns.TryGetValue(combat.DungeonType, out List<CombatDungeonSetRoomSpawnData> spawnDataList))
            {
                foreach (CombatDungeonSetRoomSpawnData spawnData in spawnDataList)
                {
                    // The first entry matching both level and room number decides this slot: its
                    // spawn for the location is used, and if it has none for this slot the method
                    // returns with the slot empty instead of falling back to a random enemy.
                    if (spawnData.DifficultyLevel == combat.CurrentLevel &&
                        spawnData.RoomNumber == combat.CurrentRoomNumber)
                    {
                        foreach (CombatDungeonSetSpawnData spawn in spawnData.Spawns)
                        {
                            if (spawn.Location == location)
                            {
                                nextRoom.Spawns.Add(location, new CombatRoomSpawn
                                {
                                    EntityType = spawn.EntityType,
                                    LootDrop = GetLootForSpawn(combat.DungeonType, spawn.EntityType, combat.CurrentLevel)
                                });
                                return;
                            }
                        }

                        return;
                    }
                }
            }

            CombatRoomSpawn? locationSpawn = GetLocationSpawn(combat, location, nextRoom.Spawns);
            if (locationSpawn != null)
            {
                nextRoom.Spawns.Add(location, locationSpawn.Value);
            }
        }

        /// <summary>
        /// Builds the room for combat.CurrentRoomNumber, which is 1-based and indexes DungeonLayout
        /// at number - 1; once the number exceeds the layout's length, null marks the run as over.
        /// Each call also advances CombatBuffManager to the next room.
        /// </summary>
        public static CombatRoom GetNextRoom(Combat combat)
        {
            if (combat.CurrentRoomNumber > combat.DungeonLayout.Count)
            {
                // Combat Over
                return null;
            }

            // At level 7 or above (7 + 3 reaches the maximum of 10), and before any campfire this
            // run, the campfire is pulled to the current room: the first campfire in the layout
            // takes the current room's type and the current slot becomes Campfire. Example: at
            // room 2 of C C C C F C C C C the layout becomes C F C C C C C C C.
            if (!_hasUsedCampfire && (combat.CurrentLevel + 3) >= COMBAT_MAX_DIFFICULTY)
            {
                CombatRoomType currentRoomType = combat.DungeonLayout[combat.CurrentRoomNumber - 1];
                for (int i = 0; i < combat.DungeonLayout.Count; i++)
                {
                    if (combat.DungeonLayout[i] == CombatRoomType.Campfire)
                    {
                        combat.DungeonLayout[i] = currentRoomType;
                        break;
                    }
                }

                combat.DungeonLayout[combat.CurrentRoomNumber - 1] = CombatRoomType.Campfire;
            }

            CombatRoomType roomType = combat.DungeonLayout[combat.CurrentRoomNumber - 1];
            CombatRoom nextRoom = new CombatRoom
            {
                RoomType = roomType
            };

            // Marking use here means the pull-forward above happens at most once until Reset,
            // whether the campfire was reached in order or pulled forward.
            if (roomType == CombatRoomType.Campfire)
            {
                _hasUsedCampfire = true;
            }

            switch (roomType)
            {
                case CombatRoomType.Combat:
                case CombatRoomType.EliteCombat:
                case CombatRoomType.RescueRoom:

                    bool eliteLeft = false;
                    bool eliteTop = false;
                    bool eliteBottom = false;
                    bool eliteRight = false;
                    // During an Eclipse the left slot is always elite, the top from room 6 and the
                    // bottom from room 9; the right slot is elite only in EliteCombat rooms,
                    // because eliteRight is never set here.
                    if (ScriptedEventManager.IsScriptedEventActive(ScriptedEventType.Eclipse))
                    {
                        eliteLeft = true;
                        if (combat.CurrentRoomNumber >= 6) eliteTop = true;
                        if (combat.CurrentRoomNumber >= 9) eliteBottom = true;
                    }

                    // Jabberwock rooms fill only the left slot, and never as an elite.
                    if (combat.DungeonType == CombatDungeonType.Jabberwock)
                    {
                        AddCombatSpawn(CharacterNode.Locations.OpponentLeft, nextRoom, combat, false);
                    }
                    else
                    {
                        AddCombatSpawn(CharacterNode.Locations.OpponentLeft, nextRoom, combat, eliteLeft);
                        AddCombatSpawn(CharacterNode.Locations.OpponentTop, nextRoom, combat, eliteTop);
                        AddCombatSpawn(CharacterNode.Locations.OpponentBottom, nextRoom, combat, eliteBottom);
                        AddCombatSpawn(CharacterNode.Locations.OpponentRight, nextRoom, combat, eliteRight || (roomType == CombatRoomType.EliteCombat));
                    }

                    // A special rescue target replaces whatever was rolled on the left; the
                    // indexer assignment also works when that slot was left empty.
                    if (roomType == CombatRoomType.RescueRoom)
                    {
                        NoticeboardRescueTask rescueTask = GameStatePlayGame.player.ptm.GetRelevantRescueTask();
                        if (rescueTask.IsSpecial)
                        {
                            nextRoom.Spawns[CharacterNode.Locations.OpponentLeft] = new CombatRoomSpawn(rescueTask.GetSpecial())
                            {
                                rescueTask = rescueTask,
                            };
                        }
                    }
                    break;

                // Puzzle and trap rooms place three fixed objects on the left, top and bottom
                // slots, with no loot rolled.
                case CombatRoomType.Puzzle:
                    nextRoom.Spawns.Add(CharacterNode.Locations.OpponentLeft, new CombatRoomSpawn(CombatEntityType.SimonSaysMushroom));
                    nextRoom.Spawns.Add(CharacterNode.Locations.OpponentTop, new CombatRoomSpawn(CombatEntityType.SimonSaysMushroom));
                    nextRoom.Spawns.Add(CharacterNode.Locations.OpponentBottom, new CombatRoomSpawn(CombatEntityType.SimonSaysMushroom));
                    break;

                case CombatRoomType.Trap:
                    nextRoom.Spawns.Add(CharacterNode.Locations.OpponentLeft, new CombatRoomSpawn(CombatEntityType.FireStatue));
                    nextRoom.Spawns.Add(CharacterNode.Locations.OpponentTop, new CombatRoomSpawn(CombatEntityType.FireStatue));
                    nextRoom.Spawns.Add(CharacterNode.Locations.OpponentBottom, new CombatRoomSpawn(CombatEntityType.FireStatue));
                    break;

                case CombatRoomType.Campfire:
                case CombatRoomType.Objective:
                default:
                    break;
            }

            // The jackpot pays out only while building the last room of the layout: 100 to 750
            // brass (Next excludes 751), then the first ten items of the freshly shuffled jackpot
            // list, each with 1 to 5 stars lowered by any lose-stars buff. The jackpot list
            // therefore needs at least COMBAT_MAX_DIFFICULTY entries, and the shuffle reorders
            // that shared list in place.
            if (HasJackpot)
            {
                if (combat.CurrentRoomNumber == combat.DungeonLayout.Count)
                {
                    nextRoom.BonusDrops.Add(new CombatLootDrop() { ItemType = ItemLookup.Brass, Quantity = _rng.Next(100, 751) });

                    CombatData.JackpotDropData.Shuffle(_rng);
                    for (int i = 0; i < COMBAT_MAX_DIFFICULTY; i++)
                    {
                        int starValue = _rng.Next(1, 6);

                        CombatBuffGoddessLootLoseStars loseStarsBuff = CombatBuffManager.GetBuff<CombatBuffGoddessLootLoseStars>(CurrentCombat.Player);
                        if (loseStarsBuff != null)
                        {
                            starValue = MathHelper.Clamp(starValue - loseStarsBuff.Amount, 1, 5);
                        }

                        ItemLookup item = CombatData.JackpotDropData[i];
                        nextRoom.BonusDrops.Add(new CombatLootDrop() { ItemType = item, StarRating = starValue });
                    }
                }
            }

            // This runs after every loot roll above, so this room's loot uses the buffs as they
            // stood before the advance.
            CombatBuffManager.NextRoom();

            return nextRoom;
        }

        /// <summary>
        /// Rolls at most one prize for the current room: from the dungeon's prize table for the
        /// room type, only entries of the requested rarity are eligible, and one is picked at
        /// random. The returned list is the shared _tempRoomDropList, cleared on each call, so
        /// callers must copy it before calling again; a dungeon, room type or rarity with no
        /// entries returns it empty.
        /// </summary>
        public static List<CombatLootDrop> GetCurrentRoomLootDrops(Combat combat, CombatDropRarity rarity)
        {
            _tempRoomDropList.Clear();
            _tempDropList.Clear();

            if (CombatData.PrizeDropData.TryGetValue(combat.DungeonType, out var prizeDropData))
            {
                if (prizeDropData.TryGetValue(combat.CurrentRoom.RoomType, out var roomDownProps))
                {
                    foreach (DungeonItemDropData prop in roomDownProps)
                    {
                        if (prop.Rarity == rarity)
                        {
                            _tempDropList.Add(prop);
                        }
                    }

                    if (_tempDropList.Count == 0)
                    {
                        return _tempRoomDropList;
                    }

                    DungeonItemDropData item = _tempDropList.GetRandomItem();

                    int? starDrop = null;
                    if (item.RatingRangePerLevel != null)
                    {
                        // Same 1-based level indexing and inclusive Max + 1 roll as monster loot.
                        MinMaxRange ratingRange = item.RatingRangePerLevel[combat.CurrentLevel - 1];
                        starDrop = _rng.Next(ratingRange.Min, ratingRange.Max + 1);
                    }

                    int quantity = 1;
                    if (item.QuantityRangePerLevel != null)
                    {
                        MinMaxRange dropRange = item.QuantityRangePerLevel[combat.CurrentLevel - 1];
                        quantity = _rng.Next(dropRange.Min, dropRange.Max + 1);
                    }

                    // Same 1 to 5 clamp as monster loot; the quantity below gets no enemy factor
                    // because no enemy type is passed.
                    CombatBuffGoddessLootLoseStars loseStarsBuff = CombatBuffManager.GetBuff<CombatBuffGoddessLootLoseStars>(CurrentCombat.Player);
                    if (loseStarsBuff != null)
                    {
                        if (starDrop != null)
                        {
                            starDrop = MathHelper.Clamp(starDrop.Value - loseStarsBuff.Amount, 1, 5);
                        }
                    }

                    _tempRoomDropList.Add(new CombatLootDrop()
                    {
                        ItemType = item.ItemType,
                        SpecialDropType = item.SpecialDropType,
                        StarRating = starDrop,
                        Quantity = quantity * GetLootQuantityMultiplier()
                    });
                }
            }

            return _tempRoomDropList;
        }

        private static readonly List<WishingWellRewardType> _tempWishingWellRewardList = new List<WishingWellRewardType>();

        /// <summary>
        /// Picks a random reward among those whose drop data has the requested value tier, applies
        /// it at once and returns the chosen type with its drop data. Stat rewards add a permanent
        /// buff of 1 to 5 points, since Next excludes 6; StatsUp rolls each of its seven stats
        /// separately.
        /// </summary>
        public static KeyValuePair<WishingWellRewardType, WishingWellDrop> WishingWellReward(CombatData.WishingWellValue value)
        {
            _tempWishingWellRewardList.Clear();
            foreach (KeyValuePair<WishingWellRewardType, WishingWellDrop> kvp in CombatData.WishingWellDropData)
            {
                if (kvp.Value.Value == value)
                {
                    _tempWishingWellRewardList.Add(kvp.Key);
                }
            }

            WishingWellRewardType randomReward = _tempWishingWellRewardList.GetRandomItem();
            WishingWellDrop drop = CombatData.WishingWellDropData[randomReward];

            switch (randomReward)
            {
                case WishingWellRewardType.SlightHeal:
                    // Heals 1 to 25, as Next excludes 26.
                    int healAmount = _rng.Next(1, 26);
                    CurrentCombat.Player.Heal(healAmount);
                    break;
                case WishingWellRewardType.TriggerRain:
                    // Rain is started at 50 only when it is not already raining, so an existing
                    // rain keeps its current setting.
                    if (!GameStatePlayGame.Weather.Rainy)
                    {
                        GameStatePlayGame.Weather.SetRain(50, Weather.WeatherSim.SetSpeed.Normal);
                    }
                    break;
                case WishingWellRewardType.RestockArrows:
                    // Arrows are set to the maximum, not increased by a fixed amount.
                    CurrentCombat.Player.Arrows = CurrentCombat.Player.MaxArrows;
                    break;
                case WishingWellRewardType.IntelligenceUp:
                    CombatStats intStats = new CombatStats() { Intelligence = _rng.Next(1, 6) };
                    CombatBuffManager.AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, intStats, CombatBuffType.WishingWellStats));
                    break;
                case WishingWellRewardType.DoubleLootNextBattle:
                    // This 2× buff is one of the factors in GetLootQuantityMultiplier's product of
                    // temporary multipliers.
                    CombatBuffManager.AddBuffToCharacter(new CombatBuffTempLootMultiplier(CurrentCombat.Player, CombatBuffType.TempDoubleLoot, 2));
                    break;
                case WishingWellRewardType.ConstitutionUp:
                    CombatStats conStats = new CombatStats() { Constitution = _rng.Next(1, 6) };
                    CombatBuffManager.AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, conStats, CombatBuffType.WishingWellStats));
                    break;
                case WishingWellRewardType.TemporaryShield:
                    CombatBuffManager.AddBuffToCharacter(new CombatBuffTemporaryShield(CurrentCombat.Player));
                    break;
                case WishingWellRewardType.DoubleDamageNextBattle:
                    CombatBuffManager.AddBuffToCharacter(new CombatBuffTempDoubleDamage(CurrentCombat.Player));
                    break;
                case WishingWellRewardType.StaminaUp:
                    CombatStats staminaStats = new CombatStats() { StaminaRechargeRate = _rng.Next(1, 6) };
                    CombatBuffManager.AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, staminaStats, CombatBuffType.WishingWellStats));
                    break;
                case WishingWellRewardType.AccuracyUp:
                    CombatStats accStats = new CombatStats() { Accuracy = _rng.Next(1, 6) };
                    CombatBuffManager.AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, accStats, CombatBuffType.WishingWellStats));
                    break;
                case WishingWellRewardType.BowTempLevel:
                    CombatBuffManager.AddBuffToCharacter(new CombatBuffTempBowLevel(CurrentCombat.Player));
                    break;
                case WishingWellRewardType.StrengthUp:
                    CombatStats strStats = new CombatStats() { Strength = _rng.Next(1, 6) };
                    CombatBuffManager.AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, strStats, CombatBuffType.WishingWellStats));
                    break;
                case WishingWellRewardType.StatsUp:
                    CombatStats allStats = new CombatStats()
                    {
                        Strength = _rng.Next(1, 6),
                        Speed = _rng.Next(1, 6),
                        Toughness = _rng.Next(1, 6),
                        Constitution = _rng.Next(1, 6),
                        Intelligence = _rng.Next(1, 6),
                        Accuracy = _rng.Next(1, 6),
                        StaminaRechargeRate = _rng.Next(1, 6)
                    };
                    CombatBuffManager.AddBuffToCharacter(new CombatBuffStatsPermanent(CurrentCombat.Player, allStats, CombatBuffType.WishingWellStats));
                    break;
                case WishingWellRewardType.SwordTempLevel:
                    CombatBuffManager.AddBuffToCharacter(new CombatBuffTempSwordLevel(CurrentCombat.Player));
                    break;
                case WishingWellRewardType.JackpotOnDungeonClear:
                    // No buff is added; GetNextRoom reads the flag when the final room is built.
                    HasJackpot = true;
                    break;
            }

            return new KeyValuePair<WishingWellRewardType, WishingWellDrop>(randomReward, drop);
        }

        /// <summary>
        /// Multiplies the quantity of every loot drop already held by the room's opponents, so 3
        /// with a multiplier of 2 becomes 6. Opponents with null or empty loot are skipped. Each
        /// drop is read, changed and assigned back to its slot, which keeps the change in the list
        /// even if drops are value types.
        /// </summary>
        public static void CurrentRoomLootMultiplier(Combat combat, int multiplier)
        {
            foreach (Character opponent in combat.opponents)
            {
                if (!(opponent.Loot == null || opponent.Loot.Count == 0))
                {
                    for (int i = 0; i < opponent.Loot.Count; i++)
                    {
                        CombatLootDrop drop = opponent.Loot[i];
                        drop.Quantity *= multiplier;
                        opponent.Loot[i] = drop;
                    }
                }
            }
        }
    }
}
