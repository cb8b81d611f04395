/*
 * Holds one save's shop progression: perk points and unlocked perks, daily counters that switch
 * specialisation buffs on, the reputation level already rewarded for each shop, and a gifting
 * chain that can force a world event. NewDay clears the daily counters, and on the first day of a
 * season it also clears gifting progress and the record of events already fired. HandleGiftedItem
 * sorts a gift by active specialisation and perk, then counts distinct NPCs from one haven who
 * gift the same item. When that count reaches the specialisation's threshold it fires the event
 * and records it, so gifting cannot fire it again that season. HandleNewHour releases a queued
 * Blood Moon once night comes, and AdjustForNewRepLevel turns each reputation level gained into
 * one perk point.
 */
using System.Collections.Generic;
using MonoProtoFramework;
using TopDownEditor;
using TopDownEditor.NewUI.Overlays;

namespace TopDownEditor
{
    public class ShopData
    {
        /// <summary>
        /// Balance spent by UnlockPerk and raised by one for each reputation level that
        /// AdjustForNewRepLevel steps through.
        /// </summary>
        public int PerkPoints;

        /// <summary>
        /// Perks are stored as their int value, and HasPerk and UnlockPerk cast with (int) in the
        /// same way.
        /// </summary>
        public HashSet<int> UnlockedPerks = new HashSet<int>();

        /// <summary>
        /// The counters below are zeroed by NewDay, so the buff properties further down compare
        /// daily totals against their thresholds.
        /// </summary>
        public int CatchOfDayCount;
        public int GreengrocerPerkQualityGoodsPerkActiveItem = -1;
        public int FreshBreadCount;
        public int FreshProduceCount;
        public int EnemyKillCount;
        public int HarvestItemCount;
        public int FaeOreOfferedCount;
        public int HerbOfferedCount;
        /// <summary>
        /// Set when the Exotic Cures gifting threshold is reached outside night hours. Only
        /// HandleNewHour clears it, and NewDay leaves it as it is.
        /// </summary>
        public bool ExoticBloodMoonQueued;
        //tracking for values
        public SerializableDictionary<int, int> RepLevelReachedForShops = new SerializableDictionary<int, int>();
        //tracking of gifting progress towards opening unlocks for various shops
        public int GiftedCount;
        /// <summary>
        /// Distinct NPCs who have gifted the current item, so repeat gifts from the same NPC do not
        /// raise GiftedCount.
        /// </summary>
        public HashSet<int> NPCs = new HashSet<int>();
        /// <summary>
        /// UniqueID of the item in the current chain; -1 means no chain has started.
        /// </summary>
        public int GiftedID = -1;
        /// <summary>
        /// Region of the NPCs in the current chain; a gift to an NPC from another region restarts
        /// the chain.
        /// </summary>
        public RegionRep GiftedHaven = RegionRep.NONE;
        /// <summary>
        /// Specialisations whose gifting event already fired; HandleGiftedItem returns early for
        /// these until the season resets.
        /// </summary>
        public HashSet<ShopSpecialisation> EventsActivatedThisSeason = new HashSet<ShopSpecialisation>();

        /// <summary>
        /// Meant to run once per in-game day, since the daily buffs depend on these counters
        /// starting again from zero.
        /// </summary>
        internal void NewDay()
        {
            CatchOfDayCount = 0;
            FreshBreadCount = 0;
            FreshProduceCount = 0;
            EnemyKillCount = 0;
            HarvestItemCount = 0;
            FaeOreOfferedCount = 0;
            HerbOfferedCount = 0;
            if (GameStatePlayGame.CURRENT_DAY == 1) //clear up each new season
            {
                // Gifting progress and the fired-event record last a whole season, unlike the
                // daily counters above.
                ClearGiftingProgress();
                EventsActivatedThisSeason.Clear();
            }
        }

        /// <summary>
        /// Puts the gifting chain back to its empty state: zero count, no NPCs, GiftedID -1 and no
        /// haven.
        /// </summary>
        private void ClearGiftingProgress()
        {
            GiftedCount = 0;
            NPCs.Clear();
            GiftedID = -1;
            GiftedHaven = RegionRep.NONE;
        }

        /// <summary>
        /// Example: with Fishmonger active and its tier 5 perk, five different NPCs from one haven
        /// each receive the same fish of at least 4 stars. GiftedCount goes 1,2,3,4,5, and on the
        /// fifth gift a Fish Frenzy is forced.
        /// </summary>
        internal void HandleGiftedItem(int npcID, PickupableObject item)
        {
            ShopSpecialisation spec = GetSpecialisationForItemToProgress(item);
            if (spec != ShopSpecialisation.None)
            {
                if (EventsActivatedThisSeason.Contains(spec)) //if already triggered through gifting, don't trigger again until next season
                    return;
                // A different item starts a new chain, and the giving NPC counts as the first of
                // it.
                if (GiftedID != item.UniqueID)
                {
                    GiftedCount = 1;
                    NPCs.Clear();
                    NPCs.Add(npcID);
                    GiftedID = item.UniqueID;
                    // The haven comes from the receiving NPC's sim entry, so npcID must be present
                    // in PermanentSimLookup.
                    GiftedHaven = (RegionRep)SimManager.PermanentSimLookup[npcID].GetAssociatedRegion();
                    Command.Print("Reset for new gift " + item.Name + " in haven " + GiftedHaven);
                }
                else //item matches
                {
                    //check if someone is gifting this outside of original haven, reset if they are
                    RegionRep region = (RegionRep)SimManager.PermanentSimLookup[npcID].GetAssociatedRegion();
                    if (GiftedHaven != region)
                    {
                        // Clearing also sets GiftedID to -1 and empties NPCs, so the block below
                        // counts this NPC as 1 in the new haven.
                        ClearGiftingProgress();
                        GiftedHaven = region;
                        Command.Print("Reset for gifting different haven " + region);
                    }
                    if (!NPCs.Contains(npcID)) //this is the first time they have gifted
                    {
                        GiftedCount++;
                        NPCs.Add(npcID);
                        Command.Print("Gifted towards " + spec + " perk " + GiftedCount + " so far");

                    }
                }

                // Each specialisation has its own threshold, checked with == so an event fires
                // only on the gift that reaches that exact count.
                bool triggered = false;
                switch (spec)
                {
                    case ShopSpecialisation.Fishmonger:
                        if (GiftedCount == 5)
                        {
                            // The event targets the player's current region from
                            // GetCurrentRegionEnum, not GiftedHaven.
                            GameStatePlayGame.saveData.ActiveEventList.ForceResourceEvent(ResourceAbundance.CreateNewRandomEvent(ResourceType.FishFrenzy, GameStatePlayGame.GetCurrentRegionEnum(), true));
                            triggered = true;
                        }
                        break;
                    case ShopSpecialisation.Bakery:
                        if (GiftedCount == 3)
                        {
                            // The craving trend is keyed on the gifted item's UniqueID, so that
                            // item becomes the one craved.
                            GameStatePlayGame.saveData.ActiveEventList.ForceTrendEvent(new TrendEvent(){Date = IngameCalendarDate.CreateToday(), Haven = GameStatePlayGame.GetCurrentRegionEnum(), ID = item.UniqueID, Type = TrendType.Craving});
                            triggered = true;
                        }
                        break;
                    case ShopSpecialisation.Greengrocer:
                        if (GiftedCount == 5)
                        {
                            GameStatePlayGame.saveData.ActiveEventList.ForceTrendEvent(new TrendEvent(){Date = IngameCalendarDate.CreateToday(), Haven = GameStatePlayGame.GetCurrentRegionEnum(), ID =  item.UniqueID, Type = TrendType.Craving});
                            triggered = true;
                        }
                        break;
                    case ShopSpecialisation.Herbalist:
                        if (GiftedCount == 4)
                        {
                            GameStatePlayGame.saveData.ActiveEventList.ForceResourceEvent(ResourceAbundance.CreateNewRandomEvent(ResourceType.FlowerBloom, GameStatePlayGame.GetCurrentRegionEnum(), true));
                            triggered = true;
                        }
                        break;
                    case ShopSpecialisation.PotionShop:
                        if (GiftedCount == 5)
                        {
                            // For potions the trend ID is the ailment linked to the item, and the
                            // trend type is an epidemic rather than a craving.
                            GameStatePlayGame.saveData.ActiveEventList.ForceTrendEvent(new TrendEvent(){Date = IngameCalendarDate.CreateToday(), Haven = GameStatePlayGame.GetCurrentRegionEnum(), ID = GameStatePlayGame.ApothRecipeManager.GetAilmentBasedOnItem(item.UniqueID), Type = TrendType.Epidemic });
                            triggered = true;
                        }
                        break;
                    case ShopSpecialisation.ExoticCures:
                        if (GiftedCount == 5)
                        {
                            // Hour 21 is treated as night alongside IsNight.
                            if (GameStatePlayGame.IsNight() || GameStatePlayGame.TimeOfDay == 21)  //if its night time now, trigger immediately, otherwise queue it up
                            {
                                ScriptedEventManager.SetScriptedEventActive(ScriptedEventType.BloodMoon, true);
                                triggered = true;
                            }
                            else
                            {
                                // triggered stays false here, so ExoticCures is only recorded in
                                // EventsActivatedThisSeason when HandleNewHour fires the queued
                                // Blood Moon.
                                ExoticBloodMoonQueued = true;
                                Command.Print("Queued Blood Moon");
                            }
                        }
                        break;
                    case ShopSpecialisation.WeaponsStore:
                        if (GiftedCount == 3)
                        {
                            // Weapon, tool and jewelry fads are keyed on the mould used to craft
                            // the item rather than the item itself.
                            GameStatePlayGame.saveData.ActiveEventList.ForceTrendEvent(new TrendEvent() { Date = IngameCalendarDate.CreateToday(), Haven = GameStatePlayGame.GetCurrentRegionEnum(), ID = GetMouldForItem(item.UniqueID), Type = TrendType.Fad });
                            triggered = true;
                        }
                        break;
                    case ShopSpecialisation.ToolShop:
                        if (GiftedCount == 3)
                        {
                            GameStatePlayGame.saveData.ActiveEventList.ForceTrendEvent(new TrendEvent() { Date = IngameCalendarDate.CreateToday(), Haven = GameStatePlayGame.GetCurrentRegionEnum(), ID = GetMouldForItem(item.UniqueID), Type = TrendType.Fad });
                            triggered = true;
                        }
                        break;
                    case ShopSpecialisation.JewelryStore:
                        if (GiftedCount == 3)
                        {
                            GameStatePlayGame.saveData.ActiveEventList.ForceTrendEvent(new TrendEvent() { Date = IngameCalendarDate.CreateToday(), Haven = GameStatePlayGame.GetCurrentRegionEnum(), ID = GetMouldForItem(item.UniqueID), Type = TrendType.Fad });
                            triggered = true;
                        }
                        break;
                }

                if (triggered)
                {
                    // Recording the specialisation stops the early-return check above from letting
                    // it fire again this season.
                    EventsActivatedThisSeason.Add(spec);
                    Command.Print("Triggered event " + spec + " for gifting perk");
                }
            }
            else //nothing worthy of a perk, reset any progress
            {
                // Any gift that does not qualify breaks the chain, even between two qualifying
                // gifts of the same item.
                ClearGiftingProgress();
            }
        }

        /// <summary>
        /// Looks up the recipe that produces the item and returns the first ingredient whose pickup
        /// type is MOULD. Every ingredient ID must exist in FullItemLookup.
        /// </summary>
        private int GetMouldForItem(int uniqueID)
        {
            CraftableRecipe recipe = RecipeManager.FindRecipeResult(uniqueID);
            if (recipe != null)
            {
                for (int i = 0; i < recipe.itemsToCombo.Count; i++)
                {
                    if (LootManager.FullItemLookup[recipe.itemsToCombo[i]].typeOfPickup == PickupType.MOULD)
                    {
                        return recipe.itemsToCombo[i];
                    }
                }
            }

            // Used when no recipe is found or the recipe has no mould ingredient.
            return 179; //regular mould
        }

        /// <summary>
        /// Meant to run every hour so that a Blood Moon queued by daytime gifting starts at the
        /// first night hour.
        /// </summary>
        internal void HandleNewHour()
        {
            if (ExoticBloodMoonQueued)
            {
                if (GameStatePlayGame.IsNight() || GameStatePlayGame.TimeOfDay == 21)
                {
                    ScriptedEventManager.SetScriptedEventActive(ScriptedEventType.BloodMoon, true);
                    // The specialisation is recorded here because the queuing path in
                    // HandleGiftedItem did not record it.
                    EventsActivatedThisSeason.Add(ShopSpecialisation.ExoticCures);
                    ExoticBloodMoonQueued = false; //clear it back out
                    Command.Print("Delayed Exotic blood moon event");
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins. Every branch needs the
        /// specialisation active, its tier 5 perk unlocked and a star rating of at least 4.
        /// </summary>
        private ShopSpecialisation GetSpecialisationForItemToProgress(PickupableObject item)
        {
            if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.Bakery) && HasPerk(ShopPerk.GS_Bakery_Perk5) &&
                Component_Inventory.MatchesFilter(item, FilterForItems.BAKED_GOODS, false) && item.StarRating >= 4)
            {
                return ShopSpecialisation.Bakery;
            }
            if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.Greengrocer) && HasPerk(ShopPerk.GS_Greengrocer_Perk5) &&
                Component_Inventory.MatchesFilter(item, FilterForItems.FRUITNVEG, false) && item.StarRating >= 4)
            {
                return ShopSpecialisation.Greengrocer;
            }
            if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.PotionShop) && HasPerk(ShopPerk.AP_Potion_Perk5) &&
                item.typeOfPickup == PickupType.MADE_POTION && item.StarRating >= 4)
            {
                return ShopSpecialisation.PotionShop;
            }
            if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.Fishmonger) && HasPerk(ShopPerk.GS_Fishmonger_Perk5) &&
                item.typeOfPickup == PickupType.FISH && item.StarRating >= 4)
            {
                return ShopSpecialisation.Fishmonger;
            }
            if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.Herbalist) && HasPerk(ShopPerk.AP_Herbalist_Perk5) &&
                Component_Inventory.MatchesFilter(item, FilterForItems.FLOWERS, false) && item.StarRating >= 4)
            {
                return ShopSpecialisation.Herbalist;
            }
            if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.ExoticCures) && HasPerk(ShopPerk.AP_Exotic_Perk5) &&
                item.typeOfPickup == PickupType.MONSTER_DROP && item.StarRating >= 4)
            {
                return ShopSpecialisation.ExoticCures;
            }
            if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.WeaponsStore) && HasPerk(ShopPerk.BS_Weapons_Perk5) &&
                Component_Inventory.MatchesFilter(item, FilterForItems.BLACKSMITH_WEAPON, false) && item.StarRating >= 4)
            {
                return ShopSpecialisation.WeaponsStore;
            }
            if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.ToolShop) && HasPerk(ShopPerk.BS_Tool_Perk5) &&
                Component_Inventory.MatchesFilter(item, FilterForItems.BLACKSMITH_TOOL, false) && item.StarRating >= 4)
            {
                return ShopSpecialisation.ToolShop;
            }
            if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.JewelryStore) && HasPerk(ShopPerk.BS_Jewelry_Perk5) &&
                Component_Inventory.MatchesFilter(item, FilterForItems.BLACKSMITH_JEWELRY, false) && item.StarRating >= 4)
            {
                return ShopSpecialisation.JewelryStore;
            }
            return ShopSpecialisation.None;
        }

        /// <summary>
        /// Each buff is switched on by a daily count reaching its threshold, so it ends when NewDay
        /// zeroes the count.
        /// </summary>
        public bool GreengrocerBuffActive => FreshProduceCount >= 10;

        public bool BakeryBuffActive => FreshBreadCount >= 5;

        public bool FishmongerBuffActive => CatchOfDayCount >= 5;

        public bool WeaponStoreBuffActive => EnemyKillCount >= 10;

        /// <summary>
        /// The threshold comes from balance data instead of a constant like the other buffs.
        /// </summary>
        public bool ToolShopBuffActive => HarvestItemCount >= GameStatePlayGame.balance.ToolShopBuffCount;

        /// <summary>
        /// Uses equality, so it is true only on the harvest that hits the threshold, which lets
        /// HandleToolShopHarvest show its banner once a day.
        /// </summary>
        public bool ToolShopBuffReached => HarvestItemCount == GameStatePlayGame.balance.ToolShopBuffCount;

        /// <summary>
        /// A single daily offering is enough for the jewelry and herbalist buffs.
        /// </summary>
        public bool JewelryBuffActive => FaeOreOfferedCount >= 1;
        public bool HerbalistBuffActive => HerbOfferedCount >= 1;
        /// <summary>
        /// Depends on the player having the Blessed trait, not on a counter, so NewDay has no
        /// effect on it.
        /// </summary>
        public bool ExoticCuresBuffActive => GameStatePlayGame.player.HasActiveTrait(ItemTrait.Blessed, true);

        public bool AffordPerk(ShopPerk perk)
        {
            return PerkPoints >= GetPerkCost(perk);
        }

        /// <summary>
        /// Potion Aging depends only on whether the item was stored, while the herbalist and exotic
        /// perks also need their buffs active. Every other specialisation returns false.
        /// </summary>
        internal bool HasSpecialisationRepLossReducedActive(ShopSpecialisation specialisation, bool storedItem)
        {
            switch (specialisation)
            {
                case ShopSpecialisation.Herbalist:
                    return HerbalistBuffActive && HasPerk(ShopPerk.AP_Herbalist_NaturesOffering);
                case ShopSpecialisation.ExoticCures:
                    return ExoticCuresBuffActive && HasPerk(ShopPerk.AP_Exotic_Immunity);
                case ShopSpecialisation.PotionShop:
                    return storedItem && HasPerk(ShopPerk.AP_Potion_PotionAging);
            }

            return false;
        }

        /// <summary>
        /// Each patience perk needs both its daily buff and its perk unlocked.
        /// </summary>
        internal bool HasSpecialisationPatiencePerkActive(ShopSpecialisation specialisation)
        {
            switch (specialisation)
            {
                case ShopSpecialisation.WeaponsStore:
                    return WeaponStoreBuffActive && HasPerk(ShopPerk.BS_Weapons_WeaponsExpert);
                case ShopSpecialisation.ToolShop:
                    return ToolShopBuffActive && HasPerk(ShopPerk.BS_Tool_ToolsExpert);
                case ShopSpecialisation.JewelryStore:
                    return JewelryBuffActive && HasPerk(ShopPerk.BS_Jewelry_CharmExpert);
            }
            return false;
        }

        /// <summary>
        /// Only the daily buff is checked here, with no perk check.
        /// </summary>
        internal bool HasSpecialisationBarterPerkActive(ShopSpecialisation specialisation)
        {
            switch (specialisation)
            {
                case ShopSpecialisation.Fishmonger:
                    return FishmongerBuffActive;
                case ShopSpecialisation.Bakery:
                    return BakeryBuffActive;
                case ShopSpecialisation.Greengrocer:
                    return GreengrocerBuffActive;
            }
            return false;
        }

        /// <summary>
        /// When the perk cannot be afforded it returns false and changes nothing. Otherwise the
        /// perk is added, its cost is taken off and the achievement hook runs, in that order.
        /// </summary>
        public bool UnlockPerk(ShopPerk perk, Shop shop)
        {
            if (AffordPerk(perk))
            {
                UnlockedPerks.Add((int)perk);
                PerkPoints -= GetPerkCost(perk);

                AchievementEventManager.OnShopPerkUnlocked(shop, perk);

                return true;
            }
            return false;
        }

        public bool HasPerk(ShopPerk perk)
        {
            return UnlockedPerks.Contains((int)perk);
        }

        public int GetPerkCost(ShopPerk perk)
        {
            // Costs come from the shared ShopPerkData table, so affordability and deduction use
            // the same value.
            return ShopPerkData.ShopPerkCost[perk];
        }

        public string GetPerkTitle(ShopPerk perk)
        {
            // The text key is the enum name followed by "Title", so renaming a ShopPerk member
            // also changes which text is looked up.
            return TextManager.GiveMeTextFromSingleLineGroup(perk.ToString() + "Title");
        }

        public string GetPerkDescription(ShopPerk perk)
        {
            return TextManager.GiveMeTextFromSingleLineGroup(perk.ToString() + "Desc");
        }

        //handles when upgrading a shop, each point progress between points should add a point even if jumping
        internal void AdjustForNewRepLevel(int level, int shopid)
        {
            // A shop seen for the first time is tracked at level 1, so reaching level 1 itself
            // gives no point.
            if (!RepLevelReachedForShops.ContainsKey(shopid)) //create a new tracking value
            {
                RepLevelReachedForShops.Add(shopid, 1);
            }
            // Example: tracked level 2 and new level 5 runs three times, giving 3 points and 3
            // banners. A level at or below the tracked one gives nothing, so repeat calls never
            // grant the same level twice.
            while (RepLevelReachedForShops[shopid] < level) //if the level skipped ahead, give points in between the skipped gap, otherwise do nothing
            {
                RepLevelReachedForShops[shopid]++;
                PerkPoints++;
                //send out a level increase screen banner
                Shop shop = GameStatePlayGame.saveData.GetShopForHomeID(shopid);
                // A missing shop still gets its point, just with no banner.
                if (shop != null)
                {
                    // Apothecary, Blacksmith and Inn each get their own message, and any other
                    // shop type falls back to the goods store text.
                    MainOverlay.ItemCollection.AddBlock(ItemCollection.Specials.PerkPoint, true, TextManager.Get(shop.typeOfShop == ShopType.Apothecary
                        ? "UI_Ledger_PerkPointGet_Apothecary"
                        : shop.typeOfShop == ShopType.Blacksmith
                            ? "UI_Ledger_PerkPointGet_Blacksmith"
                            : shop.typeOfShop == ShopType.Inn
                                ? "UI_Ledger_PerkPointGet_Tavern"
                                : "UI_Ledger_PerkPointGet_GoodsStore"));
                }
            }
        }

        /// <summary>
        /// Because AdjustForNewRepLevel only moves upward, this catch-up can run more than once
        /// without granting points twice.
        /// </summary>
        internal void GiveNewPerkPointsBasedOnPriorShopRep()
        {
            //run through owned shops, compare rep, and grant perk points as appropriate based on prior progress
            for (int i = 0; i < GameStatePlayGame.saveData.SavedShops.Count; i++)
            {
                if (GameStatePlayGame.saveData.SavedShops[i].IsPlayerOwned())
                {
                    // Shops the player does not own are skipped, so they earn no perk points here.
                    AdjustForNewRepLevel(GameStatePlayGame.saveData.SavedShops[i].GetWorldShopLevel(), GameStatePlayGame.saveData.SavedShops[i].HomeID);
                }
            }
        }

        internal void HandleToolShopHarvest()
        {
            if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.ToolShop))
            {
                // Works on the shopData held in PlayerData of the current save rather than on this
                // instance directly.
                GameStatePlayGame.saveData.PlayerData.shopData.HarvestItemCount++;
                // Example: with a threshold of 20, the banner shows on the 20th harvest of the day
                // only, and harvests 21 onward keep the buff with no new banner.
                if (GameStatePlayGame.saveData.PlayerData.shopData.ToolShopBuffReached)
                {
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, TextManager.Get("BS_Tool_ToolsExpertTitle"), TextManager.Get("UI_Perk_Activated"), 2, -1, -1, true, false);
                }
            }
        }
    }
}
