/*
 * Static combat and dungeon tuning tables, the lookups that read them, and private builders that
 * fill the drop and prize tables when the type is initialized. The entity, move and item
 * dictionaries start empty, so until they hold an entry for a type the lookups fall back to null,
 * false, Melee or an empty list. Part, Misc, Arrows and Prizes turn each min and max into one
 * MinMaxRange per difficulty level through PerLevel, so every list they generate has
 * COMBAT_MAX_DIFFICULTY entries. Spawn weights and elites are read directly or through
 * GetDungeonWhereEnemySpawns and GetEliteSpawnsForDungeon, and room counts through
 * GetDungeonRoomTypeData.
 */
using System.Collections.Generic;

namespace TopDownEditor.Combat
{
    /// <summary>
    /// The combat design data. The per-entity tables (stats, moves, wards and charms, items,
    /// swords) are filled from the json files by CombatDataManager.Load; the dungeon tables
    /// (layouts, spawns, drops, wishing well) are set here. Per-level lists hold one entry per
    /// difficulty level, index 0 being level 1, up to CombatGenerator.COMBAT_MAX_DIFFICULTY.
    /// </summary>
    static class CombatData
    {
        /// <summary>
        /// Tier of a wishing well reward; every entry in WishingWellDropData is placed in exactly
        /// one of the three, so adding a reward type means picking its tier there.
        /// </summary>
        public enum WishingWellValue
        {
            Low,
            Medium,
            High
        }

        /// <summary>
        /// Per-entity stats and tags. EntityTypeHasTag, GetAllEntityTypesWithTag and
        /// GetEntityCategory all read it and treat a missing key as no tags and Melee rather than
        /// throwing.
        /// </summary>
        public static Dictionary<CombatEntityType, CombatEntityData> EntityStatsData = new Dictionary<CombatEntityType, CombatEntityData>();
        /// <summary>
        /// Each entity's moves in list order. GetMoveData returns the first entry whose
        /// CharacterMoveType matches, so a second entry for the same move on one entity is never
        /// reached.
        /// </summary>
        public static Dictionary<CombatEntityType, List<CombatMoveData>> MoveData = new Dictionary<CombatEntityType, List<CombatMoveData>>();
        /// <summary>
        /// Keyed by item, so each item has at most one ward or charm, combat use and sword entry in
        /// these three tables; none of the helpers here reads them.
        /// </summary>
        public static Dictionary<ItemLookup, CombatWardCharmData> WardsCharmsData = new Dictionary<ItemLookup, CombatWardCharmData>();
        public static Dictionary<ItemLookup, CombatItemData> ItemData = new Dictionary<ItemLookup, CombatItemData>();
        public static Dictionary<ItemLookup, CombatSwordBaseStats> SwordData = new Dictionary<ItemLookup, CombatSwordBaseStats>();

        /// <summary>
        /// How many rooms of each type a run through the dungeon has.
        /// </summary>
        public static Dictionary<CombatDungeonType, List<CombatDungeonRoomTypeData>> DungeonLayout = new Dictionary<CombatDungeonType, List<CombatDungeonRoomTypeData>>()
        {
            { CombatDungeonType.Simplewood, new List<CombatDungeonRoomTypeData>() { new CombatDungeonRoomTypeData(CombatRoomType.Combat, 8), new CombatDungeonRoomTypeData(CombatRoomType.Campfire, 1), new CombatDungeonRoomTypeData(CombatRoomType.Challenge, 1), new CombatDungeonRoomTypeData(CombatRoomType.Interactive, 1) } },
            { CombatDungeonType.Midwood, new List<CombatDungeonRoomTypeData>() { new CombatDungeonRoomTypeData(CombatRoomType.Combat, 10), new CombatDungeonRoomTypeData(CombatRoomType.Campfire, 1), new CombatDungeonRoomTypeData(CombatRoomType.Challenge, 1), new CombatDungeonRoomTypeData(CombatRoomType.Interactive, 2) } },
            { CombatDungeonType.Toughwood, new List<CombatDungeonRoomTypeData>() { new CombatDungeonRoomTypeData(CombatRoomType.Combat, 12), new CombatDungeonRoomTypeData(CombatRoomType.Campfire, 1), new CombatDungeonRoomTypeData(CombatRoomType.Challenge, 2), new CombatDungeonRoomTypeData(CombatRoomType.Interactive, 2) } },
            { CombatDungeonType.Jabberwock, new List<CombatDungeonRoomTypeData>() { new CombatDungeonRoomTypeData(CombatRoomType.Combat, 1) } },
        };

        /// <summary>
        /// The weight of each enemy in a dungeon's random spawns at each level; 0 keeps it out.
        /// </summary>
        public static Dictionary<CombatDungeonType, Dictionary<CombatEntityType, List<int>>> SpawnRarityByDungeonLevel = new Dictionary<CombatDungeonType, Dictionary<CombatEntityType, List<int>>>()
        {
            { CombatDungeonType.Simplewood, new Dictionary<CombatEntityType, List<int>>()
                {
                    { CombatEntityType.Hob, new List<int>() { 10, 10, 9, 8, 7, 6, 6, 5, 5, 5 } },
                    { CombatEntityType.Lob, new List<int>() { 6, 6, 6, 5, 5, 5, 4, 4, 4, 4 } },
                    { CombatEntityType.Nob, new List<int>() { 0, 2, 3, 4, 5, 6, 6, 7, 7, 8 } },
                    { CombatEntityType.Nymph, new List<int>() { 0, 0, 2, 3, 4, 4, 5, 5, 6, 6 } },
                    { CombatEntityType.ForestHag, new List<int>() { 0, 0, 0, 1, 2, 2, 3, 3, 4, 4 } },
                }
            },
            { CombatDungeonType.Midwood, new Dictionary<CombatEntityType, List<int>>()
                {
                    { CombatEntityType.Croaker, new List<int>() { 10, 10, 9, 8, 7, 6, 6, 5, 5, 5 } },
                    { CombatEntityType.Spriggan, new List<int>() { 6, 6, 6, 6, 5, 5, 5, 4, 4, 4 } },
                    { CombatEntityType.Fachen, new List<int>() { 0, 2, 3, 4, 5, 6, 6, 7, 7, 8 } },
                    { CombatEntityType.GreaterNob, new List<int>() { 0, 0, 2, 3, 4, 4, 5, 5, 6, 6 } },
                    { CombatEntityType.WaterHag, new List<int>() { 0, 0, 0, 1, 2, 2, 3, 3, 4, 4 } },
                }
            },
            { CombatDungeonType.Toughwood, new Dictionary<CombatEntityType, List<int>>()
                {
                    { CombatEntityType.Barghest, new List<int>() { 10, 10, 9, 8, 7, 6, 6, 5, 5, 5 } },
                    { CombatEntityType.Remnant, new List<int>() { 6, 6, 6, 6, 5, 5, 5, 4, 4, 4 } },
                    { CombatEntityType.Ogyr, new List<int>() { 0, 2, 3, 4, 5, 6, 6, 7, 7, 8 } },
                    { CombatEntityType.NightHag, new List<int>() { 0, 0, 2, 3, 4, 4, 5, 5, 6, 6 } },
                    { CombatEntityType.Banshee, new List<int>() { 0, 0, 0, 1, 2, 2, 3, 3, 4, 4 } },
                }
            },
            { CombatDungeonType.Jabberwock, new Dictionary<CombatEntityType, List<int>>()
                {
                    { CombatEntityType.Jabberwocky, new List<int>() { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 } },
                }
            },
        };

        /// <summary>
        /// The elite enemies that elite rooms and elite tasks of each dungeon draw from.
        /// </summary>
        public static Dictionary<CombatDungeonType, List<CombatEntityType>> EliteSpawns = new Dictionary<CombatDungeonType, List<CombatEntityType>>()
        {
            { CombatDungeonType.Simplewood, new List<CombatEntityType>() { CombatEntityType.EliteForestHag } },
            { CombatDungeonType.Midwood, new List<CombatEntityType>() { CombatEntityType.EliteWaterHag, CombatEntityType.EliteFachen } },
            { CombatDungeonType.Toughwood, new List<CombatEntityType>() { CombatEntityType.EliteNightHag, CombatEntityType.EliteOgyr, CombatEntityType.EliteBanshee } },
            { CombatDungeonType.Jabberwock, new List<CombatEntityType>() { CombatEntityType.Jabberwocky } },
        };

        /// <summary>
        /// Fixed spawns for given rooms: the first room of a Simplewood run at level 1 is a
        /// lone Hob, so a new player meets one enemy first.
        /// </summary>
        public static Dictionary<CombatDungeonType, List<CombatDungeonSetRoomSpawnData>> SetDungeonSpawns = new Dictionary<CombatDungeonType, List<CombatDungeonSetRoomSpawnData>>()
        {
            { CombatDungeonType.Simplewood, new List<CombatDungeonSetRoomSpawnData>()
                {
                    new CombatDungeonSetRoomSpawnData() { DifficultyLevel = 1, RoomNumber = 1, Spawns = new List<CombatDungeonSetSpawnData>() { new CombatDungeonSetSpawnData(CharacterNode.Locations.OpponentLeft, CombatEntityType.Hob) } },
                }
            },
        };

        /// <summary>
        /// Monster parts that an Eclipse makes more likely.
        /// </summary>
        public static HashSet<ItemLookup> RareMonsterParts = new HashSet<ItemLookup>() { ItemLookup.Hag_s_Eye, ItemLookup.Hag_s_Hair, ItemLookup.Hag_s_Tooth, ItemLookup.Ogyr_Blood };

        /// <summary>
        /// What enemies of each dungeon drop: monster parts tied to the enemy that carries them,
        /// and misc loot (DroppedByEntityType null) any enemy may drop.
        /// </summary>
        public static Dictionary<CombatDungeonType, List<DungeonItemDropData>> DungeonDropData = new Dictionary<CombatDungeonType, List<DungeonItemDropData>>()
        {
            { CombatDungeonType.Simplewood, new List<DungeonItemDropData>()
                {
                    Part(ItemLookup.Hob_Tooth, CombatEntityType.Hob, CombatDropRarity.Common),
                    Part(ItemLookup.Hob_Tooth, CombatEntityType.Lob, CombatDropRarity.Common),
                    Part(ItemLookup.Nob_Eye, CombatEntityType.Nob, CombatDropRarity.Common),
                    Part(ItemLookup.Nymph_Wing, CombatEntityType.Nymph, CombatDropRarity.Uncommon),
                    Part(ItemLookup.Hag_s_Tooth, CombatEntityType.ForestHag, CombatDropRarity.Rare),
                    Part(ItemLookup.Hag_s_Tooth, CombatEntityType.EliteForestHag, CombatDropRarity.Rare),
                    Misc(ItemLookup.Brass, 1, 1, 5, 20),
                    Misc(ItemLookup.Healing_Cream, 1, 3, 1, 1),
                    Arrows(2, 4),
                }
            },
            { CombatDungeonType.Midwood, new List<DungeonItemDropData>()
                {
                    Part(ItemLookup.Spriggan_Ear, CombatEntityType.Spriggan, CombatDropRarity.Common),
                    Part(ItemLookup.Nob_Eye, CombatEntityType.GreaterNob, CombatDropRarity.Common),
                    Part(ItemLookup.Nymph_Wing, CombatEntityType.Fachen, CombatDropRarity.Uncommon),
                    Part(ItemLookup.Nymph_Wing, CombatEntityType.EliteFachen, CombatDropRarity.Uncommon),
                    Part(ItemLookup.Hag_s_Hair, CombatEntityType.WaterHag, CombatDropRarity.Rare),
                    Part(ItemLookup.Hag_s_Hair, CombatEntityType.EliteWaterHag, CombatDropRarity.Rare),
                    Misc(ItemLookup.Brass, 1, 1, 10, 30),
                    Misc(ItemLookup.Healing_Cream, 2, 4, 1, 2),
                    Misc(ItemLookup.Flame_Phial, 1, 3, 1, 1),
                    Arrows(2, 5),
                }
            },
            { CombatDungeonType.Toughwood, new List<DungeonItemDropData>()
                {
                    Part(ItemLookup.Ogyr_Blood, CombatEntityType.Ogyr, CombatDropRarity.Rare),
                    Part(ItemLookup.Ogyr_Blood, CombatEntityType.EliteOgyr, CombatDropRarity.Rare),
                    Part(ItemLookup.Hag_s_Eye, CombatEntityType.NightHag, CombatDropRarity.Rare),
                    Part(ItemLookup.Hag_s_Eye, CombatEntityType.EliteNightHag, CombatDropRarity.Rare),
                    Part(ItemLookup.Hag_s_Eye, CombatEntityType.Banshee, CombatDropRarity.Rare),
                    Part(ItemLookup.Hag_s_Eye, CombatEntityType.EliteBanshee, CombatDropRarity.Rare),
                    Misc(ItemLookup.Brass, 1, 1, 20, 50),
                    Misc(ItemLookup.Tough_Skin_Powder, 2, 4, 1, 2),
                    Misc(ItemLookup.Stink_Bomb, 2, 4, 1, 1),
                    Arrows(3, 6),
                }
            },
            { CombatDungeonType.Jabberwock, new List<DungeonItemDropData>()
                {
                    Misc(ItemLookup.Brass, 1, 1, 100, 200),
                }
            },
        };

        /// <summary>
        /// The prizes of the non-combat rooms, by the rarity a room's prize is rolled at.
        /// </summary>
        public static Dictionary<CombatDungeonType, Dictionary<CombatRoomType, List<DungeonItemDropData>>> PrizeDropData = new Dictionary<CombatDungeonType, Dictionary<CombatRoomType, List<DungeonItemDropData>>>()
        {
            { CombatDungeonType.Simplewood, Prizes(ItemLookup.Healing_Cream, ItemLookup.Flame_Phial, ItemLookup.Nymph_Wing) },
            { CombatDungeonType.Midwood, Prizes(ItemLookup.Flame_Phial, ItemLookup.Tough_Skin_Powder, ItemLookup.Hag_s_Hair) },
            { CombatDungeonType.Toughwood, Prizes(ItemLookup.Tough_Skin_Powder, ItemLookup.Stink_Bomb, ItemLookup.Ogyr_Blood) },
        };

        /// <summary>
        /// The jackpot's items; a jackpot takes the first COMBAT_MAX_DIFFICULTY of them after a
        /// shuffle, so the list holds at least that many.
        /// </summary>
        public static List<ItemLookup> JackpotDropData = new List<ItemLookup>()
        {
            ItemLookup.Hob_Tooth, ItemLookup.Nob_Eye, ItemLookup.Nymph_Wing, ItemLookup.Spriggan_Ear, ItemLookup.Ogyr_Blood, ItemLookup.Hag_s_Tooth,
            ItemLookup.Hag_s_Hair, ItemLookup.Hag_s_Eye, ItemLookup.Healing_Cream, ItemLookup.Flame_Phial, ItemLookup.Tough_Skin_Powder, ItemLookup.Stink_Bomb
        };

        /// <summary>
        /// Which well value each reward belongs to, and the item it gives where it gives one.
        /// </summary>
        public static Dictionary<WishingWellRewardType, WishingWellDrop> WishingWellDropData = new Dictionary<WishingWellRewardType, WishingWellDrop>()
        {
            { WishingWellRewardType.SlightHeal, new WishingWellDrop() { Value = WishingWellValue.Low } },
            { WishingWellRewardType.FlamePhial, new WishingWellDrop() { Value = WishingWellValue.Low, Item = ItemLookup.Flame_Phial } },
            { WishingWellRewardType.HealingCream, new WishingWellDrop() { Value = WishingWellValue.Low, Item = ItemLookup.Healing_Cream } },
            { WishingWellRewardType.ToughnessPowder, new WishingWellDrop() { Value = WishingWellValue.Low, Item = ItemLookup.Tough_Skin_Powder } },
            { WishingWellRewardType.StinkBomb, new WishingWellDrop() { Value = WishingWellValue.Low, Item = ItemLookup.Stink_Bomb } },
            { WishingWellRewardType.TriggerRain, new WishingWellDrop() { Value = WishingWellValue.Medium } },
            { WishingWellRewardType.RestockArrows, new WishingWellDrop() { Value = WishingWellValue.Medium } },
            { WishingWellRewardType.IntelligenceUp, new WishingWellDrop() { Value = WishingWellValue.Medium } },
            { WishingWellRewardType.DoubleLootNextBattle, new WishingWellDrop() { Value = WishingWellValue.Medium } },
            { WishingWellRewardType.ConstitutionUp, new WishingWellDrop() { Value = WishingWellValue.Medium } },
            { WishingWellRewardType.TemporaryShield, new WishingWellDrop() { Value = WishingWellValue.Medium } },
            { WishingWellRewardType.DoubleDamageNextBattle, new WishingWellDrop() { Value = WishingWellValue.High } },
            { WishingWellRewardType.StaminaUp, new WishingWellDrop() { Value = WishingWellValue.High } },
            { WishingWellRewardType.AccuracyUp, new WishingWellDrop() { Value = WishingWellValue.High } },
            { WishingWellRewardType.BowTempLevel, new WishingWellDrop() { Value = WishingWellValue.High } },
            { WishingWellRewardType.StrengthUp, new WishingWellDrop() { Value = WishingWellValue.High } },
            { WishingWellRewardType.StatsUp, new WishingWellDrop() { Value = WishingWellValue.High } },
            { WishingWellRewardType.SwordTempLevel, new WishingWellDrop() { Value = WishingWellValue.High } },
            { WishingWellRewardType.JackpotOnDungeonClear, new WishingWellDrop() { Value = WishingWellValue.High } },
        };

        /// <summary>
        /// Linear search of the entity's move list; the result is null when the entity has no list
        /// or no move matches, so callers must check it before use.
        /// </summary>
        public static CombatMoveData GetMoveData(CombatEntityType entityType, CombatMoves move)
        {
            if (MoveData.TryGetValue(entityType, out List<CombatMoveData> moves))
            {
                foreach (CombatMoveData data in moves)
                {
                    if (data.CharacterMoveType == move)
                    {
                        return data;
                    }
                }
            }
            return null;
        }

        public static bool EntityTypeHasTag(CombatEntityType entityType, CombatEntityTagType tag)
        {
            // Short-circuits in this order so a missing entry or a null Tags list yields false
            // instead of throwing.
            return EntityStatsData.TryGetValue(entityType, out CombatEntityData data) && data.Tags != null && data.Tags.Contains(tag);
        }

        public static List<CombatEntityType> GetAllEntityTypesWithTag(CombatEntityTagType tag)
        {
            // A fresh list each call, unlike GetEliteSpawnsForDungeon, so the caller owns it and
            // need not return it to a pool; it is empty when no entity has the tag.
            List<CombatEntityType> result = new List<CombatEntityType>();
            // The result follows the dictionary's enumeration order, so callers should not rely on
            // any particular order.
            foreach (KeyValuePair<CombatEntityType, CombatEntityData> kvp in EntityStatsData)
            {
                // Entities loaded without tags (Tags null) are skipped rather than throwing.
                if (kvp.Value.Tags != null && kvp.Value.Tags.Contains(tag))
                {
                    result.Add(kvp.Key);
                }
            }
            return result;
        }

        public static CombatEntityCategory GetEntityCategory(CombatEntityType entityType)
        {
            // An entity with no stats entry reports Melee, so an unloaded type cannot be told
            // apart from a real melee one here.
            return EntityStatsData.TryGetValue(entityType, out CombatEntityData data) ? data.Category : CombatEntityCategory.Melee;
        }

        /// <summary>
        /// A list from GlobalObjectPool; the caller returns it when done.
        /// </summary>
        public static List<CombatEntityType> GetEliteSpawnsForDungeon(CombatDungeonType dungeonType)
        {
            // Rented rather than allocated; the elites are copied into it below, so returning it
            // to the pool later never changes EliteSpawns itself.
            List<CombatEntityType> result = GlobalObjectPool<List<CombatEntityType>>.Rent();
            // A dungeon without an elite entry leaves the rented list without additions instead of
            // throwing.
            if (EliteSpawns.TryGetValue(dungeonType, out List<CombatEntityType> elites))
            {
                // AddRange appends in EliteSpawns order, so for Toughwood the list gets
                // EliteNightHag, EliteOgyr, EliteBanshee.
                result.AddRange(elites);
            }
            return result;
        }

        /// <summary>
        /// The first dungeon whose random or elite spawns include the enemy; null if none does.
        /// </summary>
        public static CombatDungeonType? GetDungeonWhereEnemySpawns(CombatEntityType entityType)
        {
            // Random spawn tables are searched before elites. With the tables above, Jabberwocky
            // is found here under Jabberwock, while EliteForestHag is in no spawn table and falls
            // through to the elite loop, giving Simplewood.
            foreach (KeyValuePair<CombatDungeonType, Dictionary<CombatEntityType, List<int>>> kvp in SpawnRarityByDungeonLevel)
            {
                // An enemy whose weight is 0 at every level does not count as spawning there; one
                // nonzero level is enough, so Nob counts for Simplewood despite its 0 at level 1.
                if (kvp.Value.TryGetValue(entityType, out List<int> rarity) && rarity.Exists(r => r > 0))
                {
                    return kvp.Key;
                }
            }
            // Reached only when no random spawn table has a nonzero weight for the enemy.
            foreach (KeyValuePair<CombatDungeonType, List<CombatEntityType>> kvp in EliteSpawns)
            {
                // Jabberwocky also appears in Jabberwock's elites, but the first loop has already
                // returned it, so this loop only decides elites that have no spawn weights.
                if (kvp.Value.Contains(entityType))
                {
                    return kvp.Key;
                }
            }
            // Null rather than a default dungeon, so callers can tell an enemy that spawns
            // nowhere.
            return null;
        }

        public static CombatDungeonRoomTypeData GetDungeonRoomTypeData(CombatDungeonType dungeonType, CombatRoomType roomType)
        {
            // Indexing rather than TryGetValue means a dungeon missing from DungeonLayout throws
            // KeyNotFoundException.
            foreach (CombatDungeonRoomTypeData data in DungeonLayout[dungeonType])
            {
                if (data.RoomType == roomType)
                {
                    // The first matching entry wins; each layout above lists each room type once.
                    return data;
                }
            }
            // A room type absent from the layout returns a new entry with a count of 0 instead of
            // null, as Jabberwock does for Campfire; nothing is added to DungeonLayout.
            return new CombatDungeonRoomTypeData(roomType, 0);
        }

        /// <summary>
        /// One range per difficulty level, growing from min to max over the levels.
        /// </summary>
        private static List<MinMaxRange> PerLevel(int min, int max)
        {
            List<MinMaxRange> ranges = new List<MinMaxRange>();
            // One range per level index, 0 to COMBAT_MAX_DIFFICULTY - 1, matching the per-level
            // layout the class uses for spawn weights.
            for (int level = 0; level < CombatGenerator.COMBAT_MAX_DIFFICULTY; level++)
            {
                // Integer division rounds down, so the ranges step unevenly. With 10 levels, min 1
                // and max 5: index 0 gives 1 to 1, index 2 gives 1 to 2, index 5 gives 3 to 3 and
                // index 9 gives 4 to 5.
                int low = min + (max - min) * level / CombatGenerator.COMBAT_MAX_DIFFICULTY;
                // Each upper bound equals the next level's lower bound, and the last level's upper
                // bound is exactly max, since level + 1 reaches COMBAT_MAX_DIFFICULTY; when min
                // equals max every range is min to min.
                ranges.Add(new MinMaxRange(low, min + (max - min) * (level + 1) / CombatGenerator.COMBAT_MAX_DIFFICULTY));
            }
            // Empty if COMBAT_MAX_DIFFICULTY is 0 or less, which would leave every drop without
            // per-level ranges.
            return ranges;
        }

        private static DungeonItemDropData Part(ItemLookup item, CombatEntityType droppedBy, CombatDropRarity rarity)
        {
            // Every monster part, whatever its rarity, gets ratings rising from 1 to 5 and
            // quantities from 1 to 2 over the levels; only DroppedByEntityType ties it to one
            // enemy.
            return new DungeonItemDropData() { ItemType = item, DroppedByEntityType = droppedBy, Rarity = rarity, RatingRangePerLevel = PerLevel(1, 5), QuantityRangePerLevel = PerLevel(1, 2) };
        }

        private static DungeonItemDropData Misc(ItemLookup item, int minStars, int maxStars, int minQuantity, int maxQuantity)
        {
            // DroppedByEntityType is left unset, which the DungeonDropData summary treats as loot
            // any enemy may drop, and Rarity is always Common. Misc(Brass, 1, 1, 5, 20) gives a
            // rating of 1 at every level while the quantity range climbs from 5 up to 20.
            return new DungeonItemDropData() { ItemType = item, Rarity = CombatDropRarity.Common, RatingRangePerLevel = PerLevel(minStars, maxStars), QuantityRangePerLevel = PerLevel(minQuantity, maxQuantity) };
        }

        private static DungeonItemDropData Arrows(int minQuantity, int maxQuantity)
        {
            // Sets neither ItemType nor RatingRangePerLevel, so this drop is identified only by
            // SpecialDropType Arrow; its quantities grow from minQuantity to maxQuantity as for
            // other drops.
            return new DungeonItemDropData() { SpecialDropType = CombatSpecialDropType.Arrow, Rarity = CombatDropRarity.Common, QuantityRangePerLevel = PerLevel(minQuantity, maxQuantity) };
        }

        /// <summary>
        /// Each non-combat room offers a common, an uncommon and a rare prize.
        /// </summary>
        private static Dictionary<CombatRoomType, List<DungeonItemDropData>> Prizes(ItemLookup common, ItemLookup uncommon, ItemLookup rare)
        {
            // Only the six room types below get prizes; Combat and Campfire have no key in the
            // result, and Jabberwock has no entry in PrizeDropData at all.
            Dictionary<CombatRoomType, List<DungeonItemDropData>> prizes = new Dictionary<CombatRoomType, List<DungeonItemDropData>>();
            // Each room type gets the same three tiers, with overlapping ratings (common 1 to 3,
            // uncommon 2 to 4, rare 3 to 5); PerLevel(1, 1) makes a rare prize always a single
            // item.
            foreach (CombatRoomType roomType in new[] { CombatRoomType.Challenge, CombatRoomType.Interactive, CombatRoomType.Puzzle, CombatRoomType.Trap, CombatRoomType.Objective, CombatRoomType.EliteCombat })
            {
                // A new list and new drop entries for each room type, so changing one room type's
                // prizes at run time does not alter the others even though they start identical.
                prizes.Add(roomType, new List<DungeonItemDropData>()
                {
                    new DungeonItemDropData() { ItemType = common, Rarity = CombatDropRarity.Common, RatingRangePerLevel = PerLevel(1, 3), QuantityRangePerLevel = PerLevel(1, 2) },
                    new DungeonItemDropData() { ItemType = uncommon, Rarity = CombatDropRarity.Uncommon, RatingRangePerLevel = PerLevel(2, 4), QuantityRangePerLevel = PerLevel(1, 2) },
                    new DungeonItemDropData() { ItemType = rare, Rarity = CombatDropRarity.Rare, RatingRangePerLevel = PerLevel(3, 5), QuantityRangePerLevel = PerLevel(1, 1) },
                });
            }
            return prizes;
        }
    }
}
