/*
 * Tracks one NPC's gathering trip from start to return and turns it into stored results.
 * ActivateNewSystem records the gatherer, the three slot items and a region or combat area, and
 * SetNPC sets the starting stamina. UpdateAndCheckForDone is then polled and counts one step each
 * time GameStatePlayGame.TimeOfDay changes, until TotalDuration is reached. The call after that
 * computes XP, fills the results through GetItems, adds a GatheringResult to the player save data,
 * hands the items to the NPC, moves it home and calls Reset. Where both a region and a combat area
 * are set, the region is checked first and wins.
 */
namespace TopDownEditor
{
    using System;
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;

    using MonoProtoFramework;

    using TopDownEditor.Combat;

    public class GatherInfo
    {
        //=====================================================================================
        // Data
        //=====================================================================================

        // Constants

        // Mapping from constants to values within the editor
        private static readonly Dictionary<RegionRep, int> RegionDurations = new Dictionary<RegionRep, int>() 
        {
            { RegionRep.VALE, 18 },
            { RegionRep.SUMMERDOWN, 18 },
            { RegionRep.MELLOWFIELDS, 18 },
            { RegionRep.TIRNANOG, 18 },
            { RegionRep.EVERGREEN, 18 },
            { RegionRep.VOIDE, 18 },
            { RegionRep.WOEMARSH, 26 }
        };

        /// <summary>
        /// Trip lengths for combat areas, counted in the same TimeOfDay steps as RegionDurations.
        /// TotalDuration indexes this map directly, so any combat area used without a region needs
        /// a key here.
        /// </summary>
        private static readonly Dictionary<CombatDungeonType, int> CombatDurations = new Dictionary<CombatDungeonType, int>() 
        {
            { CombatDungeonType.Simplewood, 18 },
            { CombatDungeonType.Midwood, 26 },
            { CombatDungeonType.Toughwood, 26 },
        };

        // Original Data

        public int Slot1 = -1;

        /// <summary>
        /// The slot fields hold -1 until ActivateNewSystem copies a non-null item's UniqueID,
        /// StarRating and Count into them. GetItems reads Slot1 and Slot2 as tools, and Slot3
        /// drives meal effects and the XP stat boost.
        /// </summary>
        public int Slot1Rating = -1;

        public int Slot1Quantity = -1;

        public int Slot2 = -1;

        public int Slot2Rating = -1;

        public int Slot2Quantity = -1;

        public int Slot3 = -1;

        public int Slot3Rating = -1;

        public int Slot3Quantity = -1;

        /// <summary>
        /// Built by HandleSlot only when the third slot holds a food item; otherwise it is left
        /// unset.
        /// </summary>
        public TraitEffect MealEffects;

        /// <summary>
        /// Stored as an int so that -1 can mean no region. RegionEnum and CombatEnum turn these
        /// values back into nullable enums.
        /// </summary>
        public int Region = -1;

        public int CombatArea = -1;

        public int GathererNPCID = -1;

        /// <summary>
        /// The chosen place to gather at, an index into the gather balance's locations.
        /// </summary>
        public int GatherLocation;

        /// <summary>
        /// Counts the TimeOfDay changes seen by UpdateAndCheckForDone; the trip ends once this
        /// reaches TotalDuration.
        /// </summary>
        public int CurrentDuration = 0;

        public int CurrentHealth = 3;

        /// <summary>
        /// SetNPC overwrites both stamina fields with the NPC's stat-based value. The 100 here
        /// stays only if SetNPC is not called or the sim is not a ScriptSim_NPC.
        /// </summary>
        public double CurrentStamina = 100;

        public double StartStamina = 100;

        /// <summary>
        /// Compared against TimeOfDay, so each distinct hour value advances the trip only once.
        /// </summary>
        public int LastHourUpdated = -1;

        /// <summary>
        /// Set when the trip has run its full duration. The return itself happens on the next
        /// UpdateAndCheckForDone call, not on the call that sets this flag.
        /// </summary>
        public bool NeedToReturn = false;

        /// <summary>
        /// Filled by GetItems for non-combat trips and by AddLootFromTable. It is copied to the sim
        /// on return and then cleared by Reset.
        /// </summary>
        public List<Stock> GatheredItems = new List<Stock>();

        //=====================================================================================
        // Properties
        //=====================================================================================

        internal RegionRep? RegionEnum
        {
            get
            {
                // Any negative value, not only -1, reads as no region; CombatEnum treats
                // CombatArea the same way.
                if (this.Region >= 0)
                {
                    return (RegionRep)this.Region;
                }
                return null;
            }
        }

        internal CombatDungeonType? CombatEnum
        {
            get
            {
                if (this.CombatArea >= 0)
                {
                    return (CombatDungeonType)this.CombatArea;
                }
                return null;
            }
        }

        public int TotalDuration
        {
            get
            {
                // The region is looked up first. A region missing from RegionDurations shows a red
                // banner and falls back to 18. With no region, CombatArea must be set and present
                // in CombatDurations, because its Value and the indexer are used unchecked. For
                // example, Woemarsh gives 26 and Simplewood gives 18.
                if (this.RegionEnum.HasValue)
                {
                    if (RegionDurations.ContainsKey(this.RegionEnum.Value))
                    {
                        return RegionDurations[this.RegionEnum.Value];
                    }
                    else
                    {
                        BaseGame.AddBanner("Unknown region duration detected " + this.RegionEnum.Value, Color.Red);
                        return 18;
                    }
                }
                else
                {
                    return CombatDurations[this.CombatEnum.Value];
                }
            }
        }

        //=====================================================================================
        // Public API
        //=====================================================================================

        internal void ActivateNewSystem(ScriptSimBase sim, PickupableObject slot1Item, PickupableObject slot2Item, PickupableObject slot3Item, 
            RegionRep? region, CombatDungeonType? combat)
        {
            // The gatherer ID must be stored before the last line of this method, which marks that
            // sim inactive in the permanent lookup for the length of the trip.
            this.GathererNPCID = sim.UniqueID;

            if (slot1Item != null)
            {
                this.Slot1 = slot1Item.UniqueID;
                Slot1Rating = slot1Item.StarRating;
                Slot1Quantity = slot1Item.Count;
            }

            if (slot2Item != null)
            {
                this.Slot2 = slot2Item.UniqueID;
                Slot2Rating = slot2Item.StarRating;
                Slot2Quantity = slot2Item.Count;
            }

            if (slot3Item != null)
            {
                this.Slot3 = slot3Item.UniqueID;
                Slot3Rating = slot3Item.StarRating;
                Slot3Quantity = slot3Item.Count;

                // Only the third slot goes through HandleSlot, so only it can use up food from the
                // player's inventory and set MealEffects.
                this.HandleSlot(Slot3, Slot3Rating);
            }

            // A region and a combat area can both be recorded; later lookups prefer the region.
            if (region != null)
            {
                this.Region = (int)region.Value;
            }

            if (combat != null)
            {
                this.CombatArea = (int)combat.Value;
            }

            SimManager.PermanentSimLookup[GathererNPCID].Active = false;
        }

        private void HandleSlot(int slotitemID, int rating)
        {
            // A food item in the slot costs the player one item of that ID and rating, and the
            // same ID and rating build the TraitEffect.
            if (slotitemID != -1 && LootManager.FullItemLookup[slotitemID].IsFood())
            {
                GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(slotitemID, rating, null);

                MealEffects = new TraitEffect(LootManager.GetNewPickupableBasedOnID(slotitemID, rating));
            }
        }

        public static TopDownEditor.GatherLocation GetLocation(RegionRep? region, CombatDungeonType? combat)
        {
            // The region wins when both are given. A combat area is used only when no region value
            // exists, and VALE is returned when neither matches a case.
            if (region.HasValue)
            {
                switch (region.Value)
                {
                    case RegionRep.VALE:
                        return TopDownEditor.GatherLocation.VALE;
                    case RegionRep.SUMMERDOWN:
                        return TopDownEditor.GatherLocation.SUMMERDOWN;
                    case RegionRep.MELLOWFIELDS:
                        return TopDownEditor.GatherLocation.MELLOWFIELD;
                    case RegionRep.WOEMARSH:
                        return TopDownEditor.GatherLocation.WOEMARSH;
                    case RegionRep.TIRNANOG:
                        return TopDownEditor.GatherLocation.TNN;
                    case RegionRep.EVERGREEN:
                        return TopDownEditor.GatherLocation.EVERGREEN;
                    case RegionRep.VOIDE:
                        return TopDownEditor.GatherLocation.VOIDE;
                }
            }

            if (combat.HasValue)
            {
                switch (combat.Value)
                {
                    case CombatDungeonType.Simplewood:
                        return TopDownEditor.GatherLocation.SIMPLEWOOD;
                    case CombatDungeonType.Midwood:
                        return TopDownEditor.GatherLocation.MIDWOOD;
                    case CombatDungeonType.Toughwood:
                        return TopDownEditor.GatherLocation.TOUGHWOOD;
                }
            }

            return TopDownEditor.GatherLocation.VALE;
        }

        // Advance the trip, if appropriate, and return whether or not the adventurer has returned
        // home this tick
        internal bool UpdateAndCheckForDone()
        {
            // If the NPC has returned then let the system know, as that will trigger a new
            // update to the overview
            if (this.NeedToReturn)
            {
                // Return the NPC
                ScriptSimBase sim = SimManager.PermanentSimLookup[this.GathererNPCID];
                // XP is worked out from the sim's current stats and mood before GetItems, which
                // passes it into the GatheringResult.
                int gatherXP = GetXPForGather(sim as ScriptSim_NPC);

                // Items must be generated before they are copied into the sim's save data below,
                // and that copy must happen before Reset clears GatheredItems. A new List is made
                // so that clearing the tracker does not empty the sim's list.
                this.GetItems(gatherXP);

                // Change the NPC's routines
                GameStatePlayGame.saveData.OverrideNPCRoutine(this.GathererNPCID, NPCRoutineOverride.ReturnFromGather);

                // Give the sim all of the gathered items
                sim.saveData.GatheredItems = new List<Stock>(this.GatheredItems);

                // The sim is moved to level 0 and placed at the exit point returned for that
                // level, then a banner naming the sim is shown.
                Point ideal = GameStatePlayGame.Overview.GetNearestExitFromLevelToDestinationLevel(16, 0);
                SimManager.SetSimToLevel(sim as ScriptSim_NPC, 0);
                sim.moveComp.SetPosition(ideal.X, ideal.Y, false, true, false);

                ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral,
                    TextManager.Get("GATHERING_RETURN"),
                    TextManager.GetSub("GATHER_MESSAGE", sim.DisplayName),
                    3f);

                // Reset clears the per-trip return state. Returning true tells the caller that
                // this call completed the trip.
                this.Reset();

                return true;
            }
            else
            {
                // Advance the trip
                if (this.LastHourUpdated != GameStatePlayGame.TimeOfDay)
                {
                    // Storing the hour first means repeated calls within one TimeOfDay value do
                    // nothing. For example, in Vale (18) the 18th distinct hour change sets
                    // NeedToReturn, and the call after that returns the NPC.
                    this.LastHourUpdated = GameStatePlayGame.TimeOfDay;

                    ++this.CurrentDuration;

                    if (this.CurrentDuration >= this.TotalDuration)
                    {
                        this.NeedToReturn = true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// XP starts at 1 and adds a 0-3 bonus for each of two location stats and for mood, so it
        /// runs from 1 to 10. For example, stats 7 and 12 with mood 15 give 1 + 1 + 2 + 3 = 7.
        /// </summary>
        private int GetXPForGather(ScriptSim_NPC sim) //this is the style used by the previous version of gathering. It becomes harder in later regions due to character levelling.
        {
            int xp = 1;

            //Relevant stats in a province
            StatType stat1 = GetRelevantStat1();
            StatType stat2 = GetRelevantStat2();

            int sim_stat1 = sim.stats.GetStat(stat1);
            int sim_stat2 = sim.stats.GetStat(stat2);

            //grab from stat1 and stat2
            if (this.Slot3 != -1)
            {
                // The traits of the Slot3 item, built at its stored rating, shift both stats, and
                // each result is clamped to 0..20 before its bonus is looked up. An item with no
                // trait details changes nothing.
                ItemTraitDetails details = ItemTraitManager.GetTraitInfoForItem(Slot3);
                if (details != null)
                {
                    TraitEffect effect = new TraitEffect(Slot3Rating, details);
                    sim_stat1 = MathHelper.Clamp(sim_stat1 + effect.GetStatEffect(stat1), 0, 20);
                    sim_stat2 = MathHelper.Clamp(sim_stat2 + effect.GetStatEffect(stat2), 0, 20);
                }
            }

            xp += GetBonusForStat(sim_stat1);
            xp += GetBonusForStat(sim_stat2);

            xp += GetBonusForStat(sim.saveData.orderRota.Mood); //mood

            return xp;
        }

        private StatType GetRelevantStat1()
        {
            // Fae regions use Barter and Intelligence (see GetRelevantStat2), other regions use
            // Charm and Stamina, and combat areas use Strength and Toughness.
            if (RegionEnum.HasValue)
            {
                return GameStatePlayGame.IsFaeRegion(RegionEnum.Value) ? StatType.BARTER : StatType.CHARM;
            }
            else
            {
                return StatType.STRENGTH;
            }
        }

        private StatType GetRelevantStat2()
        {
            if (RegionEnum.HasValue)
            {
                return GameStatePlayGame.IsFaeRegion(RegionEnum.Value) ? StatType.INTELLIGENCE : StatType.STAMINA;
            }
            else
            {
                return StatType.TOUGHNESS;
            }
        }

        private int GetBonusForStat(int value)
        {
            // The bands are 0-5 for 0, 6-10 for 1, 11-14 for 2, and 15 or more for 3; negative
            // values give 0.
            if (value < 6)
            {
                return 0;
            }
            if (value < 11)
            {
                return 1;
            }
            if (value < 15)
            {
                return 2;
            }
            return 3;
        }

        private void AddLootFromTable(int loottableidx)
        {
            // Every roll is stored at rating 1. A roll whose UID is already stored at that rating
            // increments that entry's Count, so this method never adds a second entry for the same
            // UID.
            int uid = LootManager.LootTables[loottableidx].GetRandomLoot();
            int rating = 1;

            bool foundInList = false;

            for (int j = 0; j < GatheredItems.Count; ++j)
            {
                if (GatheredItems[j].UID == uid && GatheredItems[j].StarRating == rating)
                {
                    GatheredItems[j].Count++;
                    foundInList = true;
                    break;
                }
            }

            if (!foundInList)
            {
                GatheredItems.Add(new Stock()
                {
                    UID = uid,
                    StarRating = rating,
                    Count = 1,
                });
            }
        }

        internal void SetNPC(int partner)
        {
            this.GathererNPCID = partner;

            // Determine the starting stamina of the adventurer
            if (SimManager.PermanentSimLookup[this.GathererNPCID] is ScriptSim_NPC npc)
            {
                // Stamina is the NPC's stat value for its current age, with 100 as the second
                // argument, and StartStamina keeps that starting value. A sim that is not a
                // ScriptSim_NPC leaves both fields unchanged.
                this.CurrentStamina = npc.stats.GetStamina(npc.GetCurrentAge(), 100);
                this.StartStamina = this.CurrentStamina;
            }
        }

        internal void Reset()
        {
            this.LastHourUpdated = GameStatePlayGame.TimeOfDay;
            this.NeedToReturn = false;

            //reset
            this.LastHourUpdated = -1;
            this.GatheredItems.Clear();
        }

        private void GetItems(int experience)
        {
            ScriptSim_NPC sim = SimManager.PermanentSimLookup[this.GathererNPCID] as ScriptSim_NPC;

            // The branch is chosen from GetLocation, so a trip with a region set uses the tool
            // branch even if a combat area is also recorded.
            TopDownEditor.GatherLocation location = GetLocation(this.RegionEnum, this.CombatEnum);

            switch (location)
            {
                case TopDownEditor.GatherLocation.SIMPLEWOOD:
                case TopDownEditor.GatherLocation.MIDWOOD:
                case TopDownEditor.GatherLocation.TOUGHWOOD:
                    {
                        // Combat trips ignore the slot tools and GatheredItems. Loot, hearts and
                        // defeated enemies come from the combat run and go straight into the
                        // GatheringResult.
                        FamilyCombatResult results = CombatGenerator.GetFamilyCombatRunLoot((CombatDungeonType)this.CombatArea, SimManager.PermanentSimLookup[this.GathererNPCID] as ScriptSim_NPC);
                        GatheringResult gr = new GatheringResult(this.GathererNPCID, location, experience);
                        gr.hearts = results.HeartsLeft;

                        // With no hearts left, the XP passed in is replaced by 1, mood is set to 1
                        // and an angry reaction is added.
                        if (gr.hearts == 0)
                        {
                            gr.experience = 1; //small xp if you're dying
                            // same for mood, but it's handled elsewhere
                            sim.saveData.orderRota.Mood = 1; //mood
                            sim.Opinion.AddReaction(OpinionType.ANGRY, 1, false, false, -2); //opinion hit
                        }

                        if (gr.hearts < 3)
                        {
                            // Injury lasts 8 hours per heart lost below 3: 2 hearts give 8, 1
                            // gives 16 and 0 gives 24.
                            sim.saveData.InjuredState = (int)(Math.Abs((double)(gr.hearts - 3)) * 8);   // Represents hours injured
                        }

                        foreach (CombatLootDrop drop in results.Loot)
                        {
                            CombatLootDrop d = drop;

                            if (d.ItemType.HasValue)
                            {
                                // Drops with no item type are skipped, and a missing star rating
                                // counts as 1.
                                gr.AddObject((int)d.ItemType.Value, d.StarRating.HasValue ? d.StarRating.Value : 1, d.Quantity);
                            }
                        }

                        foreach (CombatEntityType enemy in results.DefeatedEntityTypes)
                        {
                            // Enemies are tallied by their integer type, one count per defeat.
                            int val = (int)enemy;
                            if (gr.enemies.ContainsKey(val))
                            {
                                gr.enemies[val] += 1;
                            }
                            else
                            {
                                gr.enemies[val] = 1;
                            }
                        }

                        GameStatePlayGame.saveData.PlayerData.gatheringResults.Add(gr);
                    }
                    break;
                default:
                    {
                        //Only 5 items, majority of the time. Either from the starting 5 or from the random gniades
                        for (int i = 0; i < 2; ++i)
                        {
                            // Only Slot1 and Slot2 are read as tools, and each tool branch adds
                            // five Stock entries without merging duplicates. The checks run in
                            // this order: fishing rod, pickaxe, a name containing Sickle, a name
                            // containing Shovel, and otherwise region items. An ID missing from
                            // the lookup yields a default PickupableObject.
                            int slot = i == 0 ? Slot1 : Slot2;
                            PickupableObject gatherType = LootManager.FullItemLookup.ContainsKey(slot) ? LootManager.FullItemLookup[slot] : new PickupableObject();

                            if (gatherType.IsItemID(ItemLookup.Fishing_Rod)) //fish
                            {
                                //all 5 spawns are fish
                                if (this.RegionEnum.HasValue)
                                {
                                    for (int k = 0; k < 5; k++)
                                    {
                                        // Use fish spawn because it's context sensitive and accounts for rain and moon
                                        this.GatheredItems.Add(new Stock(new PickupableObject(GetFishForRegion()) { StarRating = GetRandomRatingBasedOnLocation()}));
                                    }
                                    // continue skips the remaining checks for this slot. Without a
                                    // region, a rod instead falls through to the pickaxe and name
                                    // checks.
                                    continue;
                                }
                            }
                            if (gatherType.IsItemID(ItemLookup.Pickaxe)) //ore
                            {
                                //all 5 spawns are ore 
                                for (int j = 0; j < 5; ++j)
                                {
                                    GatheredItems.Add(new Stock(new PickupableObject(this.GetOreForRegion()) { StarRating = GetRandomRatingBasedOnLocation()}));
                                }
                            }
                            else if (gatherType.Name.Contains("Sickle")) //moss
                            {
                                //all 5 spawns are moss
                                for (int j = 0; j < 5; ++j)
                                {
                                    ItemLookup moss = ItemLookup.Milk_Moss;

                                    // Next(3) returns 0, 1 or 2: 0 gives Dank, 1 gives Sweet and 2
                                    // keeps Milk, each about a third of the time.
                                    switch (BaseGame.randgenerator.Next(3))
                                    {
                                        case 0:
                                            moss = ItemLookup.Dank_Moss;
                                            break;
                                        case 1:
                                            moss = ItemLookup.Sweet_Moss;
                                            break;
                                    }

                                    this.GatheredItems.Add(new Stock(moss, GetRandomRatingBasedOnLocation()));
                                }
                            }
                            else if (gatherType.Name.Contains("Shovel")) //digspots
                            {
                                for (int j = 0; j < 5; ++j)
                                {
                                    // The dug item depends on the shovel's own item lookup.
                                    this.GatheredItems.Add(new Stock(SlotMappingTool.GetRandomDigSpotItem(gatherType.GetItemLookup()), this.GetRandomRatingBasedOnLocation()));
                                }
                            }
                            else //we get region items if we've got no tools
                            {
                                // For example, a pickaxe in Slot1 and a non-tool item in Slot2
                                // give five ore and then five region items, while no tool in Slot1
                                // gives only five region items.
                                for (int j = 0; j < 5; ++j)
                                {
                                    this.GatheredItems.Add(new Stock(this.GetItemForRegion(), this.GetRandomRatingBasedOnLocation()));
                                }
                                break; // CARE: Only ever allows the first slot to be gathered
                            }
                        }

                        // Store the results of the gathering to the system
                        GatheringResult gr = new GatheringResult(this.GathererNPCID, location, experience);

                        // Each Stock becomes its own AddObject call, so repeated item and rating
                        // pairs are passed separately.
                        for (int k = 0; k < this.GatheredItems.Count; ++k)
                        {
                            Stock stock = this.GatheredItems[k];

                            gr.AddObject(stock.UID, stock.StarRating, stock.Count);
                        }

                        GameStatePlayGame.saveData.PlayerData.gatheringResults.Add(gr);
                    }
                    break;
            }
        }

        private ItemLookup GetFishForRegion()
        {
            if (RegionEnum.HasValue)
            {
                // Fish are picked by FishSpawnManager for the current region.
                return FishSpawnManager.GetRandomFishSpawnForGathering(RegionEnum.Value);
            }

            //other options here
            return ItemLookup.Pondlurker;
        }

        private ItemLookup GetOreForRegion()
        {
            if (RegionEnum.HasValue)
            {
                // Each region maps to one ore type; no region, or a region not listed, gives
                // Tin_Ore.
                switch (RegionEnum.Value)
                {
                    case RegionRep.VALE:
                        return ItemLookup.Tin_Ore;
                    case RegionRep.SUMMERDOWN:
                        return ItemLookup.Copper_Ore;
                    case RegionRep.MELLOWFIELDS:
                        return ItemLookup.Zinc_Ore;
                    case RegionRep.WOEMARSH:
                        return ItemLookup.Iron_Ore;
                    case RegionRep.TIRNANOG:
                        return ItemLookup.Luminium_Ore;
                    case RegionRep.EVERGREEN:
                        return ItemLookup.Shadderwryth_Ore;
                    case RegionRep.VOIDE:
                        return ItemLookup.Hyalite_Ore;
                }
            }

            return ItemLookup.Tin_Ore;
        }

        private ItemLookup GetItemForRegion() //not fish or ore anyway, other stuff
        {
            if (RegionEnum.HasValue)
            {
                // Each region draws one item from its own gather loot table, and Mushroom is the
                // fallback.
                switch (RegionEnum.Value)
                {
                    case RegionRep.VALE:
                        return LootManager.GetRandomItemFromLoottable(LootTableIDLookup.GatherVale);
                    case RegionRep.SUMMERDOWN:
                        return LootManager.GetRandomItemFromLoottable(LootTableIDLookup.GatherSummerdown);
                    case RegionRep.MELLOWFIELDS:
                        return LootManager.GetRandomItemFromLoottable(LootTableIDLookup.GatherMellowfield);
                    case RegionRep.WOEMARSH:
                        return LootManager.GetRandomItemFromLoottable(LootTableIDLookup.GatherWoemarsh);
                    case RegionRep.TIRNANOG:
                        return LootManager.GetRandomItemFromLoottable(LootTableIDLookup.GatherTirNaNog);
                    case RegionRep.EVERGREEN:
                        return LootManager.GetRandomItemFromLoottable(LootTableIDLookup.GatherEvergreen);
                    case RegionRep.VOIDE:
                        return LootManager.GetRandomItemFromLoottable(LootTableIDLookup.GatherVoide);
                }
            }
            return ItemLookup.Mushroom;
        }
        private int GetRandomRatingBasedOnLocation()
        {
            ScriptSimBase sim = SimManager.PermanentSimLookup[GathererNPCID];
            GameStatePlayGame.saveData.OverrideNPCRoutine(GathererNPCID, NPCRoutineOverride.ReturnFromGather);
            // The upper bound is the sim's gather levelling rating for this trip's location, and
            // the result is a biased random number from 1 up to that bound.
            int maxRating = sim.saveData.orderRota.gatherLevelling.GetRatingForLocation(GatherInfo.GetLocation(RegionEnum, CombatEnum));
            return UtilityFunctions.GetBiasedRandomNumber(1, maxRating, 0.4);
        }

        internal string GetInfo()
        {
            if (this.RegionEnum.HasValue)
            {
                // For example, a Vale trip five steps in shows "Name - VALE - 5/18". The region is
                // checked before the combat area.
                return $"{SimManager.PermanentSimLookup[this.GathererNPCID].Name} - {this.RegionEnum.Value} - {this.CurrentDuration}/{this.TotalDuration}";
            }
            else if (this.CombatEnum.HasValue)
            {
                return $"{SimManager.PermanentSimLookup[this.GathererNPCID].Name} - {this.CombatEnum.Value} - {this.CurrentDuration}/{this.TotalDuration}";
            }

            // Used when neither a region nor a combat area is set; no total duration is known in
            // that case.
            return $"Unknown - {this.CurrentDuration}/?";
        }
    }
}
