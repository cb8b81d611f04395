/*
 * Runs one shop's economy: a blacksmith, apothecary, goods store or inn, with its stock in three
 * larders, customer orders, worker rota, reputation and accounts. Sales, stock purchases, wages
 * and penalties are built as ShopTransaction objects and passed to ProcessTransaction. That method
 * acts only for player-owned shops, where it applies perk and friendship modifiers before moving
 * brass and reputation and booking the daily, half-season and yearly accounts. Update,
 * HandleStaff, HandleNewDay and UpdateAccountingDaily keep several things in step with the rota
 * and the current map: temporary staff NPCs, plinths, the shop sign and lode content.
 * HandleWorkerOutOfLevel and HandleAltWorkerOutOfLevel settle customers and crafting at once, with
 * no sims walking the map. Ownership is not a field: it is read from the save data's ShopsOwned
 * list by HomeID, and much other state is shared through GameStatePlayGame statics.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TopDownEditor.NewUI.Overlays;
using static TopDownEditor.NewUI.Screens.Ledger.Rota;
using TopDownEditor.NewUI.Screens.Storage;

namespace TopDownEditor
{
    /// <summary>
    /// Public fields are written by XmlSerializer. Runtime-only links (staff sims, podiums, kegs,
    /// shopStats, sign point) are either private or marked [XmlIgnore], so they are not saved.
    /// </summary>
    public class Shop
    {
        /// <summary>
        /// This parameterless constructor is the one XmlSerializer uses. It fills every slot of the
        /// fixed-size rota and account arrays so none is null. It does not build a spawner or give
        /// the larders their filters. Update dereferences spawner, so InitSpawner (also reached
        /// through RefreshShopInfo) must run before the shop is updated.
        /// </summary>
        public Shop()
        {
            // Seven slots, matching the rota indexes 0–6 that GetDayForRota produces for both
            // weeks of the 14-day season.
            for (int i = 0; i < 7; i++)
            {
                currentWeek[i] = new AccountBalance();
                shopRota[i] = new ShopHourRota();
            }
            // currentSeason has one account per season day and is indexed by CURRENT_DAY - 1 in
            // GetCurrentDayAccount.
            for (int i2 = 0; i2 < 14; i2++)
            {
                currentSeason[i2] = new AccountBalance();
            }
            // Slot 0 collects days 1–8 and slot 1 days 9–14 in AddToDailyIncome and
            // AddToDailyOutgoings.
            currentSeasonWeek[0] = new AccountBalance();
            currentSeasonWeek[1] = new AccountBalance();
            this.shopStats = new ShopStat();
        }

		/// <summary>
		/// Builds a new shop of the given type. shopStats is created before InitSpawner because
		/// InitSpawner reads WorldRepLevel from it, and typeOfShop must be set before either Init
		/// call switches on it.
		/// </summary>
		public Shop(ShopType type)
        {
            // Next(100) gives 0–99, so the name is something like "Random Name 42" until a real
            // name is assigned.
            Name = "Random Name " + MonoProtoFramework.BaseGame.randgenerator.Next(100);
            typeOfShop = type;
            shopStats = new ShopStat();
            for (int i = 0; i < 7; i++)
            {
                shopRota[i] = new ShopHourRota();
                currentWeek[i] = new AccountBalance();
            }
            for (int i2 = 0; i2 < 14; i2++)
            {
                currentSeason[i2] = new AccountBalance();
            }
            currentSeasonWeek[0] = new AccountBalance();
            currentSeasonWeek[1] = new AccountBalance();
            this.InitSpawner();
            this.InitialiseLarders();
		}

        /// <summary>
        /// Gives each larder the item filters for this shop type; blacksmith larders also get a UI
        /// page override. Inns get no Init call. Apothecaries leave the orders larder alone, and
        /// goods stores touch only the materials larder.
        /// </summary>
        internal void InitialiseLarders()
        {
            switch (this.typeOfShop)
            {
                case ShopType.Blacksmith:
                    this.Larder_CraftedShelf.Init(Storage.BlackSmithStockFilters);
                    this.Larder_CraftedShelf.overridePage = "UI_Inventory_BSShelf";
                    this.Larder_BlacksmithOrders.Init(Storage.BlackSmithStockFilters);
                    this.Larder_BlacksmithOrders.overridePage = "UI_Inventory_BSOrders";
                    this.Larder_Materials.Init(Storage.BlacksmithMaterialFilters);
                    this.Larder_Materials.overridePage = "UI_Inventory_BSMaterials";
                    break;
                case ShopType.Apothecary:
                    this.Larder_CraftedShelf.Init(Storage.ApothCuresFilters);
                    this.Larder_Materials.Init(Storage.ApothIngredientsFilters);
                    break;
                case ShopType.GoodsStore:
                    this.Larder_Materials.Init(Storage.GoodsStoreItems);
                    break;
            }
        }

        /// <summary>
        /// Replaces spawner with a copy of the balance table's spawner for the shop's world level.
        /// The index is WorldRepLevel - 1, capped at the last entry: level 1 reads entry 0, and
        /// with 5 entries level 8 gives Min(7, 4) = 4, reusing the top entry. WorldRepLevel must
        /// therefore be at least 1. The old spawner is passed into CreateCopy. Inns get a plain new
        /// ShopSpawner. LinkShop then ties the result back to this shop.
        /// </summary>
        internal void InitSpawner()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    this.spawner = GameStatePlayGame.shopBalance.worldRepBlacksmithLevels[Math.Min(this.shopStats.WorldRepLevel - 1, GameStatePlayGame.shopBalance.worldRepBlacksmithLevels.Count - 1)].shopSpawner.CreateCopy(this.spawner);
                    break;
                case ShopType.Apothecary:
                    this.spawner = GameStatePlayGame.shopBalance.worldRepApothLevels[Math.Min(this.shopStats.WorldRepLevel - 1, GameStatePlayGame.shopBalance.worldRepApothLevels.Count - 1)].shopSpawner.CreateCopy(this.spawner);
                    break;
                case ShopType.Inn:
                    this.spawner = new ShopSpawner();
                    break;
                case ShopType.GoodsStore:
                    this.spawner = GameStatePlayGame.shopBalance.worldRepGoodStoreLevels[Math.Min(this.shopStats.WorldRepLevel - 1, GameStatePlayGame.shopBalance.worldRepGoodStoreLevels.Count - 1)].shopSpawner.CreateCopy(spawner);
                    break;
            }
            this.spawner.LinkShop(this);
        }

        /// <summary>
        /// Sells a player-owned shop back. It pays the value of blacksmith stock, clears
        /// goods-store plinths and takes pets off sale, and moves blacksmith-crafted items from the
        /// materials larder into the player's inventory. It then wipes the shop, drops it from
        /// ownership and pays the sell price. The materials scan has to come before
        /// ResetForPlayerOwned, which clears that larder.
        /// </summary>
        internal void PlayerSellShop()
        {
            PlayerEntity player = GameStatePlayGame.player;
            switch (this.typeOfShop)
            {
                case ShopType.Blacksmith:
                    {
                        // Half the combined cost of the orders and shelf larders (see
                        // GetShelvedItemSalePrice), paid straight to the player rather than
                        // through ProcessTransaction.
                        int orderPileValue = this.GetShelvedItemSalePrice();
                        player.ChangeBrass(orderPileValue);
                        break;
                    }
                case ShopType.Apothecary:
                    break;
                case ShopType.GoodsStore:
                    for (int i = 0; i < this.PodiumList.Count; i++)
                    {
                        if (this.PodiumList[i].stall != null)
                        {
                            // Item plinths are reset with SetShopPlinth(-1, ...). A live-animal
                            // plinth instead has its pet taken off sale on the pet's permanent
                            // sim, and petID is set back to -1.
                            if (!this.PodiumList[i].stall.liveAnimals)
                            {
                                this.PodiumList[i].stall.SetShopPlinth(-1, 0, 1, 1, false);
                            }
                            else
                            {
                                int petID = this.PodiumList[i].stall.petID;
                                // petID -1 means no pet. The ContainsKey guard skips pets whose
                                // sims are gone, and the as-cast skips sims that are not animals.
                                // petID is cleared in every case.
                                if (petID != -1 && SimManager.PermanentSimLookup.ContainsKey(petID))
                                {
                                    ScriptSim_Animal sim;
                                    if ((sim = (SimManager.PermanentSimLookup[petID] as ScriptSim_Animal)) != null)
                                    {
                                        sim.UnsetForSale();
                                    }
                                }
                                this.PodiumList[i].stall.petID = -1;
                            }
                        }
                    }
                    break;
            }
            foreach (KeyValuePair<string, NewLarder.StackList> pair in this.Larder_Materials.stacks)
            {
                foreach (NewLarder.ItemStack stack in pair.Value.Stacks)
                {
                    if (stack.TotalCount > 0)
                    {
                        // Only items passing the BLACKSMITH_CRAFTED filter are given back.
                        // stack.Count has five slots, one per star rating, so j + 1 is the rating.
                        // For example, Count {2,0,1,0,0} stores two 1-star pickups and one 3-star
                        // pickup, one StoreObject call each.
                        if (Component_Inventory.MatchesFilter(stack.UniqueID, FilterForItems.BLACKSMITH_CRAFTED, false))
                        {
                            for (int j = 0; j < 5; j++)
                            {
                                for (int k = 0; k < stack.Count[j]; k++)
                                {
                                    GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(stack.UniqueID, j + 1), false, false, 1);
                                }
                            }
                        }
                    }
                }
            }
            this.ResetForPlayerOwned();
            GameStatePlayGame.saveData.PlayerData.ShopsOwned.Remove(this.HomeID);
            // Paid after the reset and the ShopsOwned removal. GetSellPrice is half of ShopPrice,
            // so a 500 shop returns 250.
            player.ChangeBrass(this.GetSellPrice());
            this.PodiumList.Clear();
            GameStatePlayGame.log.AddEntry(LogEntryType.SOLD_SHOP, this.HomeID, int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue);
            player.OwnedShops.Remove(this);
            GameStatePlayGame.GenerationsManager.UpdateRolesForHouseAdults(this.HomeID);
        }

        internal void AddApothecaryTransaction(int ailment, int curetype, int brass, int rep, int CustomerID)
        {
            // Goes through the same ProcessTransaction path as every sale, so charm, perk and
            // friendship modifiers apply to the apothecary rep too.
            ShopTransaction transaction = this.CreateApothTransaction(ailment, curetype, brass, rep);
            this.ProcessTransaction(transaction, CustomerID);
        }

        /// <summary>
        /// Packs an apothecary result into the generic ShopTransaction: item is fixed at -8,
        /// quantity carries the ailment ID and itemRating the cure type. Anything reading
        /// RecentTransactions has to read those two fields this way whenever item is -8.
        /// </summary>
        internal ShopTransaction CreateApothTransaction(int ailment, int curetype, int brass, int rep)
        {
            ShopTransaction shopTransaction = new ShopTransaction();
            shopTransaction.item = -8;
            shopTransaction.rep = rep;
            shopTransaction.price = brass;
            shopTransaction.quantity = ailment;
            shopTransaction.itemRating = curetype;
            return shopTransaction;
        }

        /// <summary>
        /// Applies one transaction to a player-owned shop; for any other shop it does nothing, not
        /// even record it. The order is: make sure a weekly ShopMail exists; shrink losses by the
        /// server's charm; apply at most one friendship perk; record the transaction and apply its
        /// rep; book the price as outgoings or income, adding perk tips on sales; and finally pay
        /// the player the price plus any tip.
        /// </summary>
        internal void ProcessTransaction(ShopTransaction shopTransaction, int CustomerID = -1)
        {
            if (this.IsPlayerOwned())
            {
                // The mail is created on first use, so the AdjustRep and AdjustBrass calls further
                // down never see null.
                if (this.LastWeekShopMail == null)
                {
                    this.CreateNewShopMail();
                }
				// Only losses are scaled. GetRepLossBasedOnCharm caps the result at -1, so charm
				// can shrink a loss but never cancel it.
				if (shopTransaction.rep < 0)
				{
					shopTransaction.rep = GetRepLossBasedOnCharm(shopTransaction.rep, GetCharmForTransaction());
				}
				// CustomerID > 0 excludes the -1 passed for transactions with no customer. The int
				// cast truncates toward zero: a -10 loss from a Friendly customer becomes -7 (from
				// -7.5), from Like -5, and from Love -2. Lower ratings keep the full loss, but the
				// perk is still logged.
				if (CustomerID > 0 && HasCustomerExperience2Perk() && SimManager.PermanentSimLookup.ContainsKey(CustomerID) && shopTransaction.rep < 0)
				{
					switch (SimManager.PermanentSimLookup[CustomerID].Opinion.CurrentRating)
					{
						case FriendshipRating.Friendly:
							shopTransaction.rep = (int)(shopTransaction.rep * 0.75f);
							break;
						case FriendshipRating.Like:
							shopTransaction.rep = (int)(shopTransaction.rep * 0.5f);
							break;
						case FriendshipRating.Love:
							shopTransaction.rep = (int)(shopTransaction.rep * 0.25f);
							break;
					}
					GameStatePlayGame.log.AddEntry(LogEntryType.SHOP_PERK_TRIGGERED, 37, HomeID, CustomerID, shopTransaction.rep, int.MaxValue);
				}
				else if (CustomerID > 0 && HasCustomerExperience3Perk() && SimManager.PermanentSimLookup.ContainsKey(CustomerID) && shopTransaction.rep > 0)
				{
					int bonus = 0;
					switch (SimManager.PermanentSimLookup[CustomerID].Opinion.CurrentRating)
					{
						case FriendshipRating.Friendly:
							bonus = GameStatePlayGame.shopBalance.peoplePerson2FriendlyBonusRep;
							break;
						case FriendshipRating.Like:
							bonus = GameStatePlayGame.shopBalance.peoplePerson2LikedBonusRep;
							break;
						case FriendshipRating.Love:
							bonus = GameStatePlayGame.shopBalance.peoplePerson2LovedBonusRep;
							break;
					}
					if (bonus > 0)
					{
						GameStatePlayGame.log.AddEntry(LogEntryType.SHOP_PERK_TRIGGERED, 38, HomeID, CustomerID, bonus, int.MaxValue);
					}
					shopTransaction.rep += bonus;
				}

				// The transaction is stored after its rep was modified, so RecentTransactions
				// holds final values. Tips set further down change this same stored object.
				RecentTransactions.Add(shopTransaction);
				// ChangeReputation checks ownership again and keeps the running total at 0 or
				// above; the mail records the change as given.
				ChangeReputation(shopTransaction.rep);
				LastWeekShopMail.AdjustRep(shopTransaction.rep);
				// A non-zero afterBarterPrice replaces the list price. A value of 0 means no
				// barter took place, and the list price applies.
				int priceToApply;
				if (shopTransaction.afterBarterPrice != 0)
				{
					priceToApply = shopTransaction.afterBarterPrice;
				}
				else
				{
					priceToApply = shopTransaction.price;
				}
				// A negative price is a cost and is booked as a positive outgoing; salary
				// transactions also add to the mail's salary total. A price of 0 books nothing but
				// still reaches the brass step with 0.
				if (priceToApply < 0)
				{
					AddToDailyOutgoings(-priceToApply);
					if (shopTransaction.IsSalary)
					{
						LastWeekShopMail.salary += -priceToApply;
					}
				}
				else if (priceToApply > 0)
				{
					AddToDailyIncome(priceToApply);
					// Transactions with no Name count as items sold in the weekly mail.
					if (shopTransaction.Name == null)
					{
						LastWeekShopMail.itemsSold++;
					}
					// Specialisation tip. It needs the perk and the matching trait on the server,
					// and never fires while days are skipped. When those hold, Next(4) == 0 gives
					// a 1-in-4 chance of a tip equal to the whole price. A sale at 40 then pays
					// the player 80.
					if (!GameStatePlayGame.SkippingDays && HasSpecialisationPerkForTip() && MonoProtoFramework.BaseGame.randgenerator.Next(4) == 0)
					{
						shopTransaction.tip = priceToApply;
						MonoProtoFramework.Command.Print("Added tip for Specialisation Perk " + priceToApply);
						GameStatePlayGame.log.AddEntry(LogEntryType.SHOP_PERK_TRIGGERED, 74, HomeID, priceToApply, int.MaxValue, int.MaxValue);
					}
					// Customer Experience 1 adds a friendship-based tip on top of any
					// specialisation tip. GetTipForCustomer is called twice, once for the console
					// print and once for the sum, with the same rating each time.
					if (CustomerID > 0 && this.HasCustomerExperience1Perk() && SimManager.PermanentSimLookup.ContainsKey(CustomerID))
					{
						MonoProtoFramework.Command.Print("Added tip for Customer Experience 1 Perk " + this.GetTipForCustomer(SimManager.PermanentSimLookup[CustomerID].Opinion.CurrentRating));
						shopTransaction.tip += this.GetTipForCustomer(SimManager.PermanentSimLookup[CustomerID].Opinion.CurrentRating);
					}
				}
				// With a tip, brass and daily income get price plus tip, while the mail's brass
				// total gets only the price and the tip goes into madeTips. For costs priceToApply
				// is negative, so ChangeBrass deducts it.
				if (shopTransaction.tip != 0)
				{
					GameStatePlayGame.player.ChangeBrass(priceToApply + shopTransaction.tip);
					LastWeekShopMail.AdjustBrass(priceToApply);
					LastWeekShopMail.madeTips += shopTransaction.tip;
					AddToDailyIncome(shopTransaction.tip);
				}
				else
				{
					GameStatePlayGame.player.ChangeBrass(priceToApply);
					LastWeekShopMail.AdjustBrass(priceToApply);
				}
			}
        }

        /// <summary>
        /// Turns a friendship rating into a tip using the peoplePerson2 balance values. Every
        /// rating other than Friendly, Like and Love gives 0.
        /// </summary>
        private int GetTipForCustomer(FriendshipRating currentRating)
        {
            int tipbonus = 0;
            switch (currentRating)
            {
                case FriendshipRating.Friendly:
                    tipbonus = GameStatePlayGame.shopBalance.peoplePerson2FriendlyBonusRep;
                    break;
                case FriendshipRating.Like:
                    tipbonus = GameStatePlayGame.shopBalance.peoplePerson2LikedBonusRep;
                    break;
                case FriendshipRating.Love:
                    tipbonus = GameStatePlayGame.shopBalance.peoplePerson2LovedBonusRep;
                    break;
                default:
                    break;
            }
            return tipbonus;
        }

        /// <summary>
        /// Linear search of Workers by UID. GetWorker is the same search but returns the Employee,
        /// or null.
        /// </summary>
        internal bool HasWorker(int id)
        {
            for (int i = 0; i < this.Workers.Count; i++)
            {
                if (this.Workers[i].UID == id)
                {
                    return true;
                }
            }
            return false;
        }

        internal Employee GetWorker(int id)
        {
            for (int i = 0; i < this.Workers.Count; i++)
            {
                if (this.Workers[i].UID == id)
                {
                    return this.Workers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds derived state after loading or a reset. shopStats.Init comes first because
        /// InitSpawner reads the world level it may change. In between, empty first-year account
        /// rows are dropped and region presence is rescaled.
        /// </summary>
        internal void RefreshShopInfo(bool flagRepChanges)
        {
            this.shopStats.Init(this, flagRepChanges);
            this.CheckAccounts();
            NormaliseRegionPresence();
            this.InitSpawner();
        }

        /// <summary>
        /// Removes year-1 rows that have neither income nor outgoings, but only while more than one
        /// row remains. The i-- after RemoveAt stops the loop from skipping the row that moves into
        /// place. For example, [empty Y1, Y2] becomes [Y2], while a lone empty Y1 row is kept.
        /// </summary>
        private void CheckAccounts()
        {
            for (int i = 0; i < this.years.Count; i++)
            {
                if (this.years.Count > 1 && this.years[i].Year == 1 && this.years[i].income == 0 && this.years[i].outgoings == 0)
                {
                    this.years.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Rescales RegionPresence so the entries add up to about shopBalance.PresenceTotal. If no
        /// entry is positive, the whole total goes to the shop's own region, unless that region is
        /// NONE. Otherwise each non-zero entry becomes its share of the positive total, truncated
        /// and floored at 1. With PresenceTotal 100, {30, 10} becomes {75, 25}, and {1, 999}
        /// becomes {1, 99}. A negative entry is left out of the total and then raised to 1.
        /// </summary>
        private void NormaliseRegionPresence()
        {
            int total = 0;
            for (int i = 0; i < this.RegionPresence.Length; i++)
            {
                if (this.RegionPresence[i] > 0)
                {
                    total += this.RegionPresence[i];
                }
            }
            if (total == 0)
            {
                if (GameStatePlayGame.Overview.GetRegionForLevel(this.LevelID) != RegionRep.NONE)
                {
                    // The RegionRep value is used directly as the array index, so RegionPresence
                    // (10 slots) has to cover every region value returned here.
                    this.RegionPresence[(int)GameStatePlayGame.Overview.GetRegionForLevel(this.LevelID)] = GameStatePlayGame.shopBalance.PresenceTotal;
                }
            }
            else
            {
                for (int i = 0; i < this.RegionPresence.Length; i++)
                {
                    if (this.RegionPresence[i] != 0)
                    {
                        this.RegionPresence[i] = System.Math.Max(1, (int)(((double)this.RegionPresence[i] / total) * GameStatePlayGame.shopBalance.PresenceTotal));
                    }
                }
            }
        }

        /// <summary>
        /// orderCount is indexed by star rating minus one, so index 0 orders 1-star stock, and
        /// counts of 0 or less are skipped. Each rating ordered becomes its own StockOrder timed by
        /// GetDeliveryDays. The whole cost is then charged once, as a negative price with no rep.
        /// For example, {3,0,2} at cost 50 creates a 3×1-star order and a 2×3-star order and books
        /// 50 of outgoings for quantity 5.
        /// </summary>
        internal void OrderStock(int uniqueID, List<int> orderCount, int cost)
        {
            int totalOrdered = 0;
            for (int i = 0; i < orderCount.Count; i++)
            {
                if (orderCount[i] > 0)
                {
                    this.OrderedStock.Add(new StockOrder
                    {
                        UID = uniqueID,
                        Count = orderCount[i],
                        StarRating = i + 1,
                        DeliveryTime = new IngameTime(GetDeliveryDays(), 10)
                    });
                    totalOrdered += orderCount[i];
                }
            }
            this.ProcessTransaction(new ShopTransaction
            {
                rep = 0,
                item = uniqueID,
                price = -cost,
                quantity = totalOrdered
            }, -1);
        }

        /// <summary>
        /// Three days by default, two with the type's first delivery perk and one with the second.
        /// The second perk is checked first, so owning both gives 1. HasPerk is false for shops the
        /// player does not own, so they, like inns, always wait 3.
        /// </summary>
        private int GetDeliveryDays()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    if (HasPerk(ShopPerk.BS_DeliveryTime02))
                    {
                        return 1;
                    }
                    else if (HasPerk(ShopPerk.BS_DeliveryTime01))
                    {
                        return 2;
                    }
                    return 3;
                case ShopType.Apothecary:
                    if (HasPerk(ShopPerk.AP_DeliveryTime02))
                    {
                        return 1;
                    }
                    else if (HasPerk(ShopPerk.AP_DeliveryTime01))
                    {
                        return 2;
                    }
                    return 3;
                case ShopType.GoodsStore:
                    if (HasPerk(ShopPerk.GS_DeliveryTime02))
                    {
                        return 1;
                    }
                    else if (HasPerk(ShopPerk.GS_DeliveryTime01))
                    {
                        return 2;
                    }
                    return 3;
                default:
                    return 3;
            }
        }

        /// <summary>
        /// Depends only on the rating: 7 - starrating, so 1-star gives 6 and 5-star gives 2.
        /// </summary>
        internal int GetAvailableOre(int id, int starrating)
        {
            return 7 - starrating;
        }

        internal bool IsOnOrder(int uniqueID)
        {
            for (int i = 0; i < this.OrderedStock.Count; i++)
            {
                if (this.OrderedStock[i].UID == uniqueID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the days left on the first matching order in list order, which need not be the
        /// soonest. It returns 0 when nothing matches, the same value as an order due now.
        /// </summary>
        internal int GetDaysTillOrder(int uniqueID)
        {
            for (int i = 0; i < this.OrderedStock.Count; i++)
            {
                if (this.OrderedStock[i].UID == uniqueID)
                {
                    return this.OrderedStock[i].DeliveryTime.GetDaysLeft();
                }
            }
            return 0;
        }

        /// <summary>
        /// Re-sorts the whole list after each insert, so CustomerOrders stays ordered by due time
        /// for code that walks it front to back.
        /// </summary>
        internal void AddOrder(CustomerOrder order)
        {
            this.CustomerOrders.Add(order);
            this.SortOrdersByDueDate();
        }

        /// <summary>
        /// Builds a one-item order for an item from GetAchievableBlacksmithResult; the order is
        /// returned, not stored. Two separate rolls are made. dueinDays (1–4) sets the order's due
        /// time. needByDay (today plus 1–4, wrapped past day 14) only chooses which rota day
        /// supplies the hour. On day 13 a roll of 3 gives 16, which wraps to 2, so rota slot 1 is
        /// read. With no open hours, the hour stays a random 10–15.
        /// </summary>
        public CustomerOrder CreateRandomBlacksmithOrder()
        {
            int itemid = GameStatePlayGame.shopBalance.GetAchievableBlacksmithResult(this);
            int dueinDays = MonoProtoFramework.BaseGame.randgenerator.Next(1, 5);
            int needByDay = MonoProtoFramework.BaseGame.randgenerator.Next(1, 5) + GameStatePlayGame.CURRENT_DAY;
            if (needByDay > 14)
            {
                needByDay -= 14;
            }
            int time = MonoProtoFramework.BaseGame.randgenerator.Next(10, 16);
            // GetDayForRota maps days 1–7 and 8–14 onto slots 0–6; the length check guards any
            // larger result.
            if (shopRota.Length > GetDayForRota(needByDay))
            {
                List<int> openHours = this.shopRota[GetDayForRota(needByDay)].GetOpenHours();
                if (openHours.Count > 0)
                {
                    time = openHours.GetRandomItem();
                }
                // The open-hours list goes back to GlobalObjectPool as soon as it has been read,
                // so it must not be used after this line.
                GlobalObjectPool.Return(openHours);
            }
            return new CustomerOrder
            {
                ItemID = itemid,
                Quantity = 1,
                time = new IngameTime(dueinDays, time)
            };
        }

        internal bool IsSpecialisationActive(ShopSpecialisation specialisation)
        {
            return specialisation == (ShopSpecialisation)Specialisation;
        }

        internal int GetWorldShopLevel()
        {
            return shopStats.WorldRepLevel;
        }

        /// <summary>
        /// Left, or the enum's default value, reads the counter slots; Right reads the crafter
        /// slots. A day or hour out of range, or any other slot type, gives -1.
        /// </summary>
        internal int GetSimForSlot(RotaSlot.Types type, int day, int timeSlot)
        {
            if ((type == RotaSlot.Types.Left || type == default(RotaSlot.Types)) && shopRota.Length > day && shopRota[day].CounterSlots.Length > timeSlot)
            {
                return shopRota[day].CounterSlots[timeSlot];
            }
            if ((type == RotaSlot.Types.Right) && shopRota.Length > day && shopRota[day].CrafterSlots.Length > timeSlot)
            {
                return shopRota[day].CrafterSlots[timeSlot];
            }
            return -1;
        }

        /// <summary>
        /// Same mapping as GetSimForSlot. A write out of range is dropped without error.
        /// </summary>
        internal void SetSimForSlot(RotaSlot.Types type, int day, int timeSlot, int workerID)
        {
            if ((type == RotaSlot.Types.Left || type == default(RotaSlot.Types)))
            {
                if (shopRota.Length > day && shopRota[day].CounterSlots.Length > timeSlot)
                {
                    shopRota[day].CounterSlots[timeSlot] = workerID;
                }
            }
            if ((type == RotaSlot.Types.Right))
            {
                if (shopRota.Length > day && shopRota[day].CrafterSlots.Length > timeSlot)
                {
                    shopRota[day].CrafterSlots[timeSlot] = workerID;
                }
            }
        }

        /// <summary>
        /// The number of world-level entries in the balance table for this shop type, returned as a
        /// double.
        /// </summary>
        internal double GetMaxWorldShopLevel()
        {
            return GameStatePlayGame.shopBalance.GetWorldList(this.typeOfShop).Count;
        }

        /// <summary>
        /// Keeps the temporary staff NPCs in step with the rota for player-owned shops. If the shop
        /// has workers, is in opening hours and has an active worker, the crafter NPC is updated
        /// first and then the counter NPC. Otherwise both NPCs are removed.
        /// </summary>
        internal void HandleStaff()
        {
            if (!this.IsPlayerOwned())
            {
                return;
            }

            if (this.Workers.Count > 0 && this.IsInOpeningHours() && this.HasActiveWorker())
            {
                this.HandleSecondWorker();
                this.HandleCounterWorker();
            }
            else
            {
                if (this.staff != null)
                {
                    if (this.staff.UniqueID != -1 && SimManager.PermanentSimLookup.ContainsKey(this.staff.UniqueID) && SimManager.PermanentSimLookup[this.staff.UniqueID].CurrentLevel == GameStatePlayGame.GetCurrentMapID())
                    {
                        SimManager.PermanentSimLookup[this.staff.UniqueID].Active = true;
                    }
                    SimManager.RemoveTemporarySim(this.staff);
                    this.staff = null;
                }
                if (this.altstaff != null)
                {
                    if (this.altstaff.UniqueID != -1 && SimManager.PermanentSimLookup.ContainsKey(this.altstaff.UniqueID) && SimManager.PermanentSimLookup[this.altstaff.UniqueID].CurrentLevel == GameStatePlayGame.GetCurrentMapID())
                    {
                        SimManager.PermanentSimLookup[this.altstaff.UniqueID].Active = true;
                    }
                    SimManager.RemoveTemporarySim(this.altstaff);
                    this.altstaff = null;
                }
            }
        }

		internal bool HasPerk(ShopPerk perk)
		{
			// Perks belong to the player's shop data, not to the shop, so a shop the player does
			// not own never has a perk.
			return this.IsPlayerOwned() && GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(perk);
        }

        /// <summary>
        /// If no counter worker is due, the counter NPC is removed. Otherwise a temporary NPC is
        /// spawned when none exists or SimManager no longer holds it, copying the worker's look if
        /// they have a permanent sim. If a different worker has taken the slot, the existing NPC is
        /// re-skinned rather than respawned. Then the specialisation debuff may be applied, and a
        /// waiting customer is handed to HandleCustomerRequest.
        /// </summary>
        private void HandleCounterWorker()
        {
            Employee currentWorker = this.GetCurrentWorker();
            if (currentWorker == null)
            {
                if (this.staff != null)
                {
                    if (this.staff.UniqueID != -1 && SimManager.PermanentSimLookup.ContainsKey(this.staff.UniqueID) && SimManager.PermanentSimLookup[this.staff.UniqueID].CurrentLevel == GameStatePlayGame.GetCurrentMapID())
                    {
                        SimManager.PermanentSimLookup[this.staff.UniqueID].Active = true;
                    }
                    SimManager.RemoveTemporarySim(this.staff);
                    this.staff = null;
                }
            }
            else
            {
                if (this.staff == null || !SimManager.TemporarySims.Contains(this.staff))
                {
                    if (SimManager.PermanentSimLookup.ContainsKey(currentWorker.UID))
                    {
                        // Spawned 20 units above the serving area's centre, offset by minus the
                        // character's size.
                        this.staff = (ScriptSim_NPC)SimManager.CreateScriptedNPC(this.ShopData.ServingArea.Center + new Point(0, -20) - SimManager.PermanentSimLookup[currentWorker.UID].AnimComp.GetFirstCharacterInfo().GetSize(), this.GetWorkerType(), Gender.Female, SimManager.PermanentSimLookup[currentWorker.UID].AnimComp.GetFirstCharacterInfo(), currentWorker.UID);
                    }
                    else
                    {
                        this.staff = (ScriptSim_NPC)SimManager.CreateScriptedNPC(this.ShopData.ServingArea.Center + new Point(0, -20), this.GetWorkerType(), SimManager.RandomGender(), null, currentWorker.UID);

                    }
                    this.staff.AssociatedLevel = this.LevelID;
                    this.staff.visitingShop = this;
                    SimManager.AddTemporarySim(this.staff);
                    if (this.staff.UniqueID != -1 && SimManager.PermanentSimLookup.ContainsKey(this.staff.UniqueID))
                    {
                        SimManager.PermanentSimLookup[this.staff.UniqueID].Active = false;
                        SimManager.SetupNPCBasedOnExisting(this.staff, this.staff.UniqueID);
                        this.staff.AssociatedLevel = this.LevelID;
                    }
                }
                else if (this.staff.UniqueID != currentWorker.UID)
                {
                    // Re-skin path. PermanentSimLookup is indexed without a ContainsKey check, so
                    // the new worker's UID must be in it.
                    this.staff.UniqueID = currentWorker.UID;
                    this.staff.Name = currentWorker.Name;
                    ScriptSim_NPC sim_NPC;
                    if ((sim_NPC = SimManager.PermanentSimLookup[this.staff.UniqueID] as ScriptSim_NPC) != null)
                    {
                        this.staff.AnimComp.SetAnimInfo(sim_NPC.AnimComp.GetFirstCharacterInfo());
                        SimManager.SetupNPCBasedOnExisting(this.staff, this.staff.UniqueID);
                        this.staff.AssociatedLevel = this.LevelID;
                    }
                }
                this.HandleSpecialisationDebuffCheck(this.staff);
                if (this.ShopData.CurrentCustomerRequest != CustomerRequest.NONE)
                {
                    this.HandleCustomerRequest(currentWorker);
                }
            }
        }

		/// <summary>
		/// Books a fixed transaction of 50 price and 50 rep, with item code -11 and no customer.
		/// Like every transaction, it only takes effect for a player-owned shop.
		/// </summary>
		internal void HandleYearAbsent()
		{
			ShopTransaction shopTransaction = new ShopTransaction();
			shopTransaction.price = 50;
			shopTransaction.rep = 50;
			shopTransaction.item = -11;
			ProcessTransaction(shopTransaction, -1);
		}

		/// <summary>
		/// Stores whether any rota day has a crafter or a counter worker. ShouldWorkerWork and
		/// CanCreateBlacksmithOrders read these flags while days are skipped, so this must run
		/// before skipping starts.
		/// </summary>
		internal void PrepForSkippingDays()
        {
            ForSkipping_HasCrafterWorkerForAnyHours = false;
            ForSkipping_HasCounterWorkerForAnyHours = false;
            for (int i = 0; i < this.shopRota.Length; i++)
            {
                if (!ForSkipping_HasCrafterWorkerForAnyHours && shopRota[i].HasCrafterWorker())
                {
                    ForSkipping_HasCrafterWorkerForAnyHours = true;
                }
                if (!ForSkipping_HasCounterWorkerForAnyHours && shopRota[i].HasCounterWorker())
                {
                    ForSkipping_HasCounterWorkerForAnyHours = true;
                }
            }
        }

		/// <summary>
		/// Mirrors HandleCounterWorker for the crafter slot, with three differences: the NPC spawns
		/// 20 units above the serving area's top-left corner, it faces up, and it handles no
		/// customer requests.
		/// </summary>
		private void HandleSecondWorker()
        {
            Employee currentWorkerAlt = this.GetCurrentWorkerAlt();
            if (currentWorkerAlt == null && this.altstaff != null)
            {
                if (this.altstaff.UniqueID != -1 && SimManager.PermanentSimLookup.ContainsKey(this.altstaff.UniqueID) && SimManager.PermanentSimLookup[this.altstaff.UniqueID].CurrentLevel == GameStatePlayGame.GetCurrentMapID())
                {
                    SimManager.PermanentSimLookup[this.altstaff.UniqueID].Active = true;
                }
                SimManager.RemoveTemporarySim(this.altstaff);
                this.altstaff = null;
            }
            if (currentWorkerAlt != null)
            {
                if (this.altstaff == null || !SimManager.TemporarySims.Contains(this.altstaff))
                {
                    if (SimManager.PermanentSimLookup.ContainsKey(currentWorkerAlt.UID))
                    {
                        this.altstaff = (ScriptSim_NPC)SimManager.CreateScriptedNPC(this.ShopData.ServingArea.Location + new Point(0, -20), this.GetSecondWorkerScript(), Gender.Female, SimManager.PermanentSimLookup[currentWorkerAlt.UID].AnimComp.GetFirstCharacterInfo(), currentWorkerAlt.UID);
                    }
                    else
                    {
                        this.altstaff = (ScriptSim_NPC)SimManager.CreateScriptedNPC(this.ShopData.ServingArea.Location + new Point(0, -20), this.GetSecondWorkerScript(), SimManager.RandomGender(), null, currentWorkerAlt.UID);
                    }
                    this.altstaff.AssociatedLevel = this.LevelID;
                    this.altstaff.visitingShop = this;
                    this.altstaff.moveComp.SetFacing(new Vector2(0f, -1f));
                    SimManager.AddTemporarySim(this.altstaff);
                    if (this.altstaff.UniqueID != -1 && SimManager.PermanentSimLookup.ContainsKey(this.altstaff.UniqueID))
                    {
                        SimManager.PermanentSimLookup[this.altstaff.UniqueID].Active = false;
                        SimManager.SetupNPCBasedOnExisting(this.altstaff, this.altstaff.UniqueID);
                        altstaff.AssociatedLevel = this.LevelID;
                    }
                }
                else if (this.altstaff.UniqueID != currentWorkerAlt.UID)
                {
                    this.altstaff.UniqueID = currentWorkerAlt.UID;
                    this.altstaff.Name = currentWorkerAlt.Name;
                    ScriptSim_NPC sim_NPC;
                    if ((sim_NPC = SimManager.PermanentSimLookup[this.altstaff.UniqueID] as ScriptSim_NPC) != null)
                    {
                        this.altstaff.AnimComp.SetAnimInfo(sim_NPC.AnimComp.GetFirstCharacterInfo());
                        SimManager.SetupNPCBasedOnExisting(this.altstaff, this.altstaff.UniqueID);
                        altstaff.AssociatedLevel = this.LevelID;
                    }
                }
                this.HandleSpecialisationDebuffCheck(this.altstaff);
            }
        }

        /// <summary>
        /// For a specialised shop (Specialisation non-zero), sometimes gives the on-duty NPC a
        /// negative trait. It waits while LastDayAppliedSpecialisationDebuff is still ahead and
        /// while GetDaysDifference() is under 7. After that, Next(100) &lt; 70 skips 70% of checks.
        /// When it fires, the stamp is set to a new IngameTime and pushed forward one day per
        /// further 30% roll, which delays the next chance.
        /// </summary>
        private void HandleSpecialisationDebuffCheck(ScriptSim_NPC staff)
        {
            ShopSpecialisation specialisation = (ShopSpecialisation)this.Specialisation;
            if (specialisation != 0 && staff != null)
            {
                if (this.LastDayAppliedSpecialisationDebuff != null && !this.LastDayAppliedSpecialisationDebuff.HasDatePassed())
                {
                    return;
                }
                if (this.LastDayAppliedSpecialisationDebuff != null && this.LastDayAppliedSpecialisationDebuff.GetDaysDifference() < 7)
                {
                    return;
                }
                if (MonoProtoFramework.BaseGame.randgenerator.Next(100) < 70)
                    return;
                this.LastDayAppliedSpecialisationDebuff = new IngameTime();
                while (MonoProtoFramework.BaseGame.randgenerator.Next(100) < 30)
                {
                    this.LastDayAppliedSpecialisationDebuff.AddDay();
                }
                staff.SetActiveTraitEffect(this.GetTraitEffectForSpecialisation());
            }
        }

        /// <summary>
        /// One trait per specialisation, lasting IngameTime(4). Weapons and tool shops share
        /// Weakness, and a specialisation not listed gets an effect with an empty trait list.
        /// </summary>
        private TraitEffect GetTraitEffectForSpecialisation()
        {
            TraitEffect traitEffect = new TraitEffect();
            traitEffect.TimeLimit = new IngameTime(4);
            traitEffect.details = new ItemTraitDetails();
            traitEffect.details.itemTraits = new List<ItemTrait>();
            switch ((ShopSpecialisation)this.Specialisation)
            {
                case ShopSpecialisation.Fishmonger:
                    traitEffect.details.itemTraits.Add(ItemTrait.Stench);
                    break;
                case ShopSpecialisation.Bakery:
                    traitEffect.details.itemTraits.Add(ItemTrait.Laziness);
                    break;
                case ShopSpecialisation.Greengrocer:
                    traitEffect.details.itemTraits.Add(ItemTrait.Gassy);
                    break;
                case ShopSpecialisation.Herbalist:
                    traitEffect.details.itemTraits.Add(ItemTrait.Narcolepsy);
                    break;
                case ShopSpecialisation.ExoticCures:
                    traitEffect.details.itemTraits.Add(ItemTrait.Repel);
                    break;
                case ShopSpecialisation.PotionShop:
                    traitEffect.details.itemTraits.Add(ItemTrait.Illusion);
                    break;
                case ShopSpecialisation.WeaponsStore:
                    traitEffect.details.itemTraits.Add(ItemTrait.Weakness);
                    break;
                case ShopSpecialisation.ToolShop:
                    traitEffect.details.itemTraits.Add(ItemTrait.Weakness);
                    break;
                case ShopSpecialisation.JewelryStore:
                    traitEffect.details.itemTraits.Add(ItemTrait.Insomnia);
                    break;
            }
            return traitEffect;
        }

        /// <summary>
        /// Lets the counter worker answer the waiting customer once patience falls below the
        /// worker's reaction time; until then the worker only greets, and only once. Each request
        /// type sets Accepted or Declined on the serving order and may run a transaction.
        /// Afterwards the banter is spoken, greetedCustomer is cleared for the next customer, and
        /// the customer's intent is cleared.
        /// </summary>
        private void HandleCustomerRequest(Employee currentWorker)
        {
            // The reaction time is MaxPatience × speed / 20. With MaxPatience 1000 and speed 10,
            // the worker acts once patienceCounter is below 500.
            if (shopData.patienceCounter < GetWorkerReactionTime(shopData.MaxPatience, currentWorker.GetSpeed()))
            {
                string banterText = TextManager.Get("ShopWorkerHandledRequest");
                shopData.currentlyServingOrder.ServedByWorker = true;
                shopData.currentlyServingOrder.Accepted = true;
                if (shopData.CurrentCustomerRequest == CustomerRequest.GS_TRADEITEM)
                {
                    // A trade is declined when the materials larder has no room for that item at
                    // that rating.
                    if (Larder_Materials.GetAmountCanAdd(shopData.currentlyServingOrder.ItemID, shopData.currentlyServingOrder.Rating) == 0)
                    {
                        shopData.currentlyServingOrder.Accepted = false;
                        shopData.currentlyServingOrder.Declined = true;
                    }
                }
                else if (shopData.CurrentCustomerRequest == CustomerRequest.PLACE_ORDER)
                {
                    // With mood 2, Next(5) == 1 gives a 1-in-5 chance of refusing. Otherwise the
                    // order needs its materials in the shop before AddOrder stores it, sorted by
                    // due date.
                    if (currentWorker.GetMood() == 2 && MonoProtoFramework.BaseGame.randgenerator.Next(5) == 1)
                    {
                        banterText = TextManager.Get("ShopWorkerPlaceOrderFailUnhappy");
                        shopData.currentlyServingOrder.Accepted = false;
                        shopData.currentlyServingOrder.Declined = true;
                    }
                    else if (!shopData.currentlyServingOrder.HasMaterialsInShop(this))
                    {
                        banterText = TextManager.Get("ShopWorkerPlaceOrderFailNoOre");
                        shopData.currentlyServingOrder.Accepted = false;
                        shopData.currentlyServingOrder.Declined = true;
                    }
                    else
                    {
                        AddOrder(shopData.currentlyServingOrder);
                    }
                }
                else if (shopData.CurrentCustomerRequest == CustomerRequest.PICKUP_ORDER)
                {
                    // GetOrderItems looks in the orders larder first, then the shelf, and takes
                    // the best rating held. RemoveBlacksmithOrderItem takes the unit out in the
                    // same order.
                    PickupableObject tosell = GetOrderItems(shopData.currentlyServingOrder);
                    if (tosell != null)
                    {
                        if (currentWorker.GetMood() == 2)
                        {
                            banterText = TextManager.Get("ShopWorkerPickupOrderUnhappy");
                        }
                        else
                        {
                            banterText = TextManager.Get("ShopWorkerPickupOrder");
                        }
                        this.RemoveBlacksmithOrderItem(tosell);
                        RaiseLodeItemRating(tosell.StarRating);
                        // Rep starts from RepForBSOrder minus the worker's mood, so each mood step
                        // up costs one rep. It is then adjusted for star rating and passed through
                        // GetRep with shop stats and service effect.
                        int effect = GameStatePlayGame.shopBalance.GetRep(GameStatePlayGame.shopBalance.GetModifiedRepForStarRating((GameStatePlayGame.shopBalance.RepForBSOrder) - currentWorker.GetMood(), tosell.StarRating), tosell.StarRating, this.shopStats, this.GetServiceEffect(), false);
                        this.ProcessTransaction(new ShopTransaction
                        {
                            rep = effect,
                            item = tosell.UniqueID,
                            itemRating = tosell.StarRating,
                            price = tosell.GetMoneyToSell(),
                            quantity = 1
                        }, shopData.currentlyServingOrder.CustomerID);
                    }
                    else
                    {
                        if (currentWorker.GetMood() == 2)
                        {
                            banterText = TextManager.Get("ShopWorkerPickupOrderNotMadeUnhappy");
                        }
                        else
                        {
                            banterText = TextManager.Get("ShopWorkerPickupOrderNotMade");
                        }
                        shopData.currentlyServingOrder.Accepted = false;
                        shopData.currentlyServingOrder.Declined = true;
                        // An order that was never made earns nothing and costs
                        // RepForBSMissingOrder rep, booked with item code -3 against the customer.
                        this.ProcessTransaction(new ShopTransaction
                        {
                            rep = GameStatePlayGame.shopBalance.RepForBSMissingOrder,
                            item = -3,
                            price = 0,
                            quantity = 1
                        }, shopData.currentlyServingOrder.CustomerID);
                    }
                }
                else if (shopData.CurrentCustomerRequest == CustomerRequest.BS_BROWSER)
                {
                    // A browser buys a random shelf item if the shelf has any; otherwise the
                    // placebo path decides rep and price.
                    if (!Larder_CraftedShelf.IsCompletelyEmpty())
                    {
                        HandleBlacksmithBrowserGivenShelfItem(currentWorker, shopData.currentlyServingOrder.CustomerID);
                    }
                    else
                    {
                        this.HandleBlacksmithBrowserPlacebo(shopData.currentlyServingOrder);
                    }
                }
                else if (shopData.CurrentCustomerRequest == CustomerRequest.GS_BUYITEM || shopData.CurrentCustomerRequest == CustomerRequest.GS_BUYANIMAL)
                {
                    // Buying is always accepted. The end price is bartered between the counter
                    // NPC's skill and the customer sim's. With no queue points, the customer's
                    // skill is taken as 3 and a red debug banner is shown.
                    shopData.currentlyServingOrder.Accepted = true;
                    switch (currentWorker.GetMood())
                    {
                        case 0:
                            banterText = TextManager.GiveMeRandomTextFromGroup("GS_WORKER_SALE_HAPPY", currentWorker.LinkedNPC);
                            break;
                        case 1:
                            banterText = TextManager.GiveMeRandomTextFromGroup("GS_WORKER_SALE_NEUTRAL", currentWorker.LinkedNPC);
                            break;
                        case 2:
                            banterText = TextManager.GiveMeRandomTextFromGroup("GS_WORKER_SALE_UNHAPPY", currentWorker.LinkedNPC);
                            break;
                    }
                    if (shopData.queuepoints.Count > 0)
                    {
						shopData.currentlyServingOrder.EndPrice = currentWorker.GetBarteredPrice(shopData.currentlyServingOrder.Price, staff.GetBarterSkill(), this.ShopData.currentlyServingSim.GetBarterSkill());
                    }
                    else
                    {
                        shopData.currentlyServingOrder.EndPrice = currentWorker.GetBarteredPrice(shopData.currentlyServingOrder.Price, staff.GetBarterSkill(), 3);
                        MonoProtoFramework.BaseGame.AddBanner("Queuer not found for " + shopData.currentlyServingOrder.ItemID, Color.Red);
                    }
                }
                // staff cannot be null here, because HandleCounterWorker spawns or keeps it before
                // calling this method.
                staff.talkComponent.AddDialogue(banterText);
                this.greetedCustomer = false;
                shopData.ClearCustomerIntent();
                return;
            }
            if (!this.greetedCustomer)
            {
                // Moods 0, 1 and 2 choose the happy, neutral and unhappy greeting groups; any
                // other mood gives an empty string.
                string customerGreeting = "";
                switch (currentWorker.GetMood())
                {
                    case 0:
                        customerGreeting = TextManager.GiveMeRandomTextFromGroup("GS_WORKER_GREETING_HAPPY", currentWorker.LinkedNPC);
                        break;
                    case 1:
                        customerGreeting = TextManager.GiveMeRandomTextFromGroup("GS_WORKER_GREETING_NEUTRAL", currentWorker.LinkedNPC);
                        break;
                    case 2:
                        customerGreeting = TextManager.GiveMeRandomTextFromGroup("GS_WORKER_GREETING_UNHAPPY", currentWorker.LinkedNPC);
                        break;
                }
                this.staff.talkComponent.AddDialogue(customerGreeting);
                this.greetedCustomer = true;
            }
        }

        /// <summary>
        /// Sells one random shelf item at its highest rating. The price is the item's order cost at
        /// that rating, and the rep starts from RepForBSBrowser minus the worker's mood. The unit
        /// is removed after the transaction. Index -1 (nothing to pick) does nothing.
        /// </summary>
        private void HandleBlacksmithBrowserGivenShelfItem(Employee currentWorker, int customerID)
        {
            int index = Larder_CraftedShelf.GetRandomItem();
            if (index == -1)
            {
                return;
            }
            int rating = Larder_CraftedShelf.GetHighestRating(index);
            RaiseLodeItemRating(rating);
            int effect = GameStatePlayGame.shopBalance.GetRep(GameStatePlayGame.shopBalance.RepForBSBrowser - currentWorker.GetMood(), rating, this.shopStats, this.GetServiceEffect(), false);
            this.ProcessTransaction(new ShopTransaction
            {
                rep = effect,
                item = index,
                itemRating = rating,
                price = LootManager.FullItemLookup[index].GetOrderCostBasedOnRating(rating),
                quantity = 1
            }, customerID);
            this.UseOneShelfItem(index, rating);
        }

        /// <summary>
        /// Sums the item's count over all three larders at every rating, skipping any larder that
        /// is null.
        /// </summary>
        internal int GetTotalItemsInStock(int stock)
        {
            int count = 0;
            if (Larder_CraftedShelf != null)
            {
                count += Larder_CraftedShelf.CountItems(stock);
            }
            if (Larder_BlacksmithOrders != null)
            {
                count += Larder_BlacksmithOrders.CountItems(stock);
            }
            if (Larder_Materials != null)
            {
                count += Larder_Materials.CountItems(stock);
            }
            return count;
        }

        internal int GetSellPrice()
        {
            // ShopPrice × 0.5, truncated: 501 gives 250.
            return (int)(this.ShopPrice * SELLING_SHOP_PERCENTAGE);
        }

        #region Ledger
        /// <summary>
        /// Worker moods, the values Worker.Mood takes.
        /// </summary>
        public static class CharacterMood
        {
            public const int Exhausted = 0;
            public const int Tired = 1;
            public const int Normal = 2;
            public const int Happy = 3;
        }

        /// <summary>
        /// The percentage added to (or, below 0, taken off) the price of what the shop sells.
        /// </summary>
        public int SaleMarkup;

        /// <summary>
        /// The hours the shop opens on each day of the week, with the workers for them.
        /// </summary>
        public List<OpeningHour> openingHours = Enumerable.Range(0, 7).Select(day => new OpeningHour(9, 17)).ToList();

        /// <summary>
        /// The item the shop pays three times the price for today, chosen each new day; -1 for none.
        /// </summary>
        public int CurrentWantedItem = -1;

        internal int GetStockForItem(int uid)
        {
            return GetTotalItemsInStock(uid);
        }

        internal int GetStockForRating(int uid, int rating)
        {
            // Counts one exact rating across all three larders. Unlike GetTotalItemsInStock, it
            // assumes every larder exists.
            return Larder_CraftedShelf.CountItems(uid, rating) + Larder_BlacksmithOrders.CountItems(uid, rating) + Larder_Materials.CountItems(uid, rating);
        }

        /// <summary>
        /// Stock of a rating can be ordered once the shop's world level reaches the rating.
        /// </summary>
        internal bool HasRepForRating(int rating)
        {
            // At world level 3, ratings 1–3 pass and 4 does not.
            return rating <= GetWorldShopLevel();
        }

        /// <summary>
        /// Takes the order's item out of stock, from the orders first.
        /// </summary>
        internal void RemoveOrderItems(CustomerOrder order)
        {
            PickupableObject item = GetOrderItems(order);
            if (item != null)
            {
                RemoveBlacksmithOrderItem(item);
            }
        }

        /// <summary>
        /// Orders the old-style piles by item and then by rating, best first.
        /// </summary>
        internal void SortPiles()
        {
            // Sorts by UniqueID ascending and, within an item, by StarRating descending; a null
            // pile is skipped. For example, (5,★1), (3,★2), (5,★4) becomes (3,★2), (5,★4), (5,★1).
            Comparison<PickupableObject> byItemThenRating = (a, b) => a.UniqueID != b.UniqueID ? a.UniqueID.CompareTo(b.UniqueID) : b.StarRating.CompareTo(a.StarRating);
            ShelfPile?.Sort(byItemThenRating);
            OrderPile?.Sort(byItemThenRating);
        }

        /// <summary>
        /// Starts each hour afresh: no item made and no customers yet.
        /// </summary>
        internal void HandleNewHour()
        {
            // MadeItemThisHour gates MadeItem, so at most one wage, XP and energy tick is paid per
            // hour until this clears it.
            MadeItemThisHour = false;
            hourlyCustomers = 0;
        }
        #endregion

        private ScriptedBehaviours GetSecondWorkerScript()
        {
            // Fixed crafter behaviour. CanHaveSecondWorker allows a second worker only for
            // blacksmiths.
            return ScriptedBehaviours.BlacksmithCrafter;
        }

        /// <summary>
        /// Adds 10 points for each plinth whose item is in the loot table, or for any stocked
        /// plinth when the table is -1. DoesWindowShopperConvert adds 20 to this, so three matching
        /// plinths give a 50% chance.
        /// </summary>
        internal int GetExtraWindowShopperChance(int firstChoiceLootTable)
        {
            List<int> potentialitems = new List<int>();
            for (int i = 0; i < this.Podiums.Count; i++)
            {
                if (this.Podiums[i].stall.ItemToSell != -1)
                {
                    if (firstChoiceLootTable == -1 || LootManager.LootTables[firstChoiceLootTable].ContainsItemID(this.Podiums[i].stall.ItemToSell))
                    {
                        potentialitems.Add(i);
                    }
                }
            }
            return potentialitems.Count * 10;
        }

        internal static int GetWorkerReactionTime(int maxPatience, int speed)
        {
            // Truncated product. For example, maxPatience 600 and speed 5 give 150.
            return (int)(((double)maxPatience * speed) / 20.0);
        }

        private ScriptedBehaviours GetWorkerType()
        {
            // Inns, and any other type not listed, fall back to BlacksmithWorker.
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return ScriptedBehaviours.BlacksmithWorker;
                case ShopType.Apothecary:
                    return ScriptedBehaviours.CureCrafter;
                case ShopType.GoodsStore:
                    return ScriptedBehaviours.GoodstoreWorker;
            }
            return ScriptedBehaviours.BlacksmithWorker;
        }

        /// <summary>
        /// Speciality items sell with a 1.5 multiplier; everything else uses 1.
        /// </summary>
        internal float GetItemBoostForSpecialisation(int itemID)
        {
            if (IsSpeciality(itemID))
            {
                return 1.5f;
            }
            return 1f;
        }

        /// <summary>
        /// Returns null outside opening hours, when the counter slot's ID matches no employee, or
        /// when that employee is injured.
        /// </summary>
        internal Employee GetCurrentWorker()
        {
            if (!this.IsInOpeningHours())
            {
                return null;
            }
            // The rota ID is looked up in Workers, not in PermanentSimLookup, so an ID for someone
            // who is no longer employed gives null.
            Employee worker = GetWorkerMatchingID(this.shopRota[Shop.GetDayForRota()].GetCounterWorker());
            if (worker != null && worker.IsInjured())
            {
                return null;
            }
            return worker;
        }

        private Employee GetWorkerMatchingID(int simid)
        {
            for (int i = 0; i < this.Workers.Count; i++)
            {
                if (this.Workers[i].UID == simid)
                {
                    return this.Workers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same checks as GetCurrentWorker, applied to today's crafter slot.
        /// </summary>
        internal Employee GetCurrentWorkerAlt()
        {
            if (!this.IsInOpeningHours())
            {
                return null;
            }
            Employee worker = GetWorkerMatchingID(this.shopRota[Shop.GetDayForRota()].GetCrafterWorker());
            if (worker != null && worker.IsInjured())
            {
                return null;
            }
            return worker;
        }

        internal bool HasActiveWorker()
        {
            // workerDisabledForDay overrides everything; otherwise either the counter slot or the
            // crafter slot counts.
            return !this.workerDisabledForDay && (this.GetCurrentWorker() != null || this.GetCurrentWorkerAlt() != null);
        }

        internal bool HasActiveWorkerAtCounter()
        {
            return !this.workerDisabledForDay && (this.GetCurrentWorker() != null);
        }

        internal bool IsInOpeningHours()
        {
            return this.shopRota[GetDayForRota()].IsOpen();
        }

        /// <summary>
        /// Reads today's slot from the global CURRENT_DAY.
        /// </summary>
        private static int GetDayForRota()
        {
            return Shop.GetDayForRota(GameStatePlayGame.CURRENT_DAY);
        }

        /// <summary>
        /// Maps the 14-day season onto the 7 rota slots: days 1–7 go to 0–6 and days 8–14 to 0–6,
        /// so day 9 uses slot 1. Day 0 or less would give a negative index.
        /// </summary>
        private static int GetDayForRota(int day)
        {
            if (day <= 7)
            {
                return day - 1;
            }
            return day - 8;
        }

        /// <summary>
        /// Tries the orders larder first and falls back to the shelf only when that removal fails.
        /// The shelf's result is not returned.
        /// </summary>
        internal void RemoveBlacksmithOrderItem(PickupableObject item)
        {
            if (!this.Larder_BlacksmithOrders.RemoveOneItem(item.UniqueID, item.StarRating))
            {
                this.Larder_CraftedShelf.RemoveOneItem(item.UniqueID, item.StarRating);
            }
        }

        internal void SortOrdersByDueDate()
        {
            // An order with a null time compares equal to everything. List.Sort is not stable, so
            // such orders have no fixed place.
            this.CustomerOrders.Sort((CustomerOrder setA, CustomerOrder setB) => setA.time != null && setB.time != null ? setA.time.CompareTo(setB.time) : 0);
        }

        /// <summary>
        /// Adds the change to the saved total and then clamps the total at 0. Gains also count
        /// toward grandmaster rep and, when the new total reaches a higher world level, tell the
        /// shop data to adjust. Shops the player does not own are left alone. When Ledger() finds a
        /// ledger object, a rising or falling icon appears above it.
        /// </summary>
        internal void ChangeReputation(int repChange)
        {
            if (!this.IsPlayerOwned())
            {
                return;
            }
            // ShopReputation is a long; the int change is widened before it is added.
            this.ShopReputation += (long)repChange;
            if (repChange > 0)
            {
                GameStatePlayGame.saveData.PlayerData.AddShopGrandmasterRep(repChange, HomeID);
                if (this.shopStats.GetNewWorldShopLevel(this.ShopReputation, this.typeOfShop) > this.GetWorldShopLevel())
                {
                    GameStatePlayGame.saveData.PlayerData.shopData.AdjustForNewRepLevel(this.shopStats.GetNewWorldShopLevel(this.ShopReputation, this.typeOfShop), this.HomeID);
                }
            }
            if (this.ShopReputation < 0L)
            {
                this.ShopReputation = 0L;
            }
            if (this.Ledger() == null)
            {
                return;
            }
            if (repChange > 0)
            {
                SummaryInfo.AddIcon("UI/Icons", "rep_gain", this.Ledger().Location.Center.ToVector2() + new Vector2(0f, -40f), SummaryInfo.TempText.IconAnimation.Up);
            }
            if (repChange < 0)
            {
                SummaryInfo.AddIcon("UI/Icons", "rep_lost", this.Ledger().Location.Center.ToVector2() + new Vector2(0f, -40f), SummaryInfo.TempText.IconAnimation.Down);
            }
        }

        internal int GetRegion()
        {
            // Needs GameStatePlayGame.Overview, unlike GetRegionRep, which falls back to the
            // editor's overview when it is null.
            return (int)GameStatePlayGame.Overview.GetRegionForLevel(this.LevelID);
        }

        internal RegionRep GetRegionRep()
        {
            if (GameStatePlayGame.Overview != null)
            {
                return GameStatePlayGame.Overview.GetRegionForLevel(this.LevelID);
            }
            return GameStateGameModeEditor.currentOverview.GetRegionForLevel(this.LevelID);
        }

        internal void HandleNewDay()
        {
            // Goods stores get 25 for the day and every other type 100.
            this.RemainingFundsForDay = (typeOfShop == ShopType.GoodsStore ? 25 : 100);
            // Each day the shop wants one item from its loot table
            CurrentWantedItem = this.LootTableID >= 0 && this.LootTableID < LootManager.LootTables.Count ? LootManager.LootTables[this.LootTableID].GetRandomLoot() : -1;
            // Shops the player does not own restock on day 1 and on days 3, 6, 9 and 12. Podiums
            // are refilled only when the player is on this map, because PopulatePodiums scans
            // currentMap. On other maps they stay empty until OnEnterLevel fills them.
            if (typeOfShop == ShopType.GoodsStore && !IsPlayerOwned())
            {
                if (GameStatePlayGame.CURRENT_DAY % 3 == 0 || GameStatePlayGame.CURRENT_DAY == 1)
                {
                    for (int i = 0; i < this.Podiums.Count; i++)
                    {
                        this.Podiums[i].stall.ClearItem();
                    }
                    this.Podiums.Clear();
                    if (GameStatePlayGame.GetCurrentMapID() == this.LevelID)
                    {
                        this.PopulatePodiums();
                    }
                }
            }
            if (!IsPlayerOwned() && typeOfShop == ShopType.Blacksmith)
            {
                // Next(1, 3) is the star rating argument (1 or 2), not a count, so one ore is
                // added per day.
                this.AddStock(Shop.StockType.Material, GetOreTypeForShop(), MonoProtoFramework.BaseGame.randgenerator.Next(1, 3));
            }
            if (IsPlayerOwned() && HasLode1Perk())
            {
                // NextLodeItemRating, raised by RaiseLodeItemRating during the previous day,
                // becomes today's rating and then goes back to 1.
                this.LodeItemID = GetLodeItem();
                this.LodeItemRating = NextLodeItemRating;
                NextLodeItemRating = 1;
                this.RefreshLodeContent();
            }
        }

        /// <summary>
        /// Each blacksmith HomeID has a fixed ore item; any other home gets the same ore as the
        /// first case.
        /// </summary>
        internal int GetOreTypeForShop()
        {
            switch (HomeID)
            {
                case 9:
                    return 164;
                case 29:
                    return 410;
                case 42:
                    return 161;
                case 50:
                    return 159;
            }
            return 164;
        }

        /// <summary>
        /// False outside opening hours. While days are skipped, it is also false when no rota day
        /// has a counter worker (see PrepForSkippingDays) or when there is nothing to sell. A goods
        /// store needs a stocked item plinth or a stocked materials larder; blacksmiths and
        /// apothecaries need any of their three larders stocked. Otherwise the answer is
        /// HasActiveWorker.
        /// </summary>
        private bool ShouldWorkerWork()
        {
            if (!this.IsInOpeningHours())
            {
                return false;
            }
            if (GameStatePlayGame.SkippingDays)
            {
                if (!ForSkipping_HasCounterWorkerForAnyHours)
                {
                    if (GameStatePlayGame.DrawShopDebug)
                    {
                        MonoProtoFramework.Command.Print("Has no counter worker");
                    }
                    return false;
                }
                bool foundGoodstorePlinth = false;
                if (typeOfShop == ShopType.GoodsStore)
                {
                    if (PodiumList != null && PodiumList.Count > 0)
                    {
                        for (int i = 0; i < PodiumList.Count; i++)
                        {
                            if (PodiumList[i].type == InteractType.ShopPlinth && PodiumList[i].stall.HasItemToSell)
                            {
                                if (GameStatePlayGame.DrawShopDebug)
                                {
                                    MonoProtoFramework.Command.Print("Found shop plinth items, can be open");
                                }
                                foundGoodstorePlinth = true;
                                break;
                            }
                        }
                    }

                }
                if (!foundGoodstorePlinth)
                {
                    switch (typeOfShop)
                    {
                        case ShopType.Blacksmith:
                            if (Larder_Materials.IsCompletelyEmpty() && Larder_BlacksmithOrders.IsCompletelyEmpty() && Larder_CraftedShelf.IsCompletelyEmpty())
                            {
                                if (GameStatePlayGame.DrawShopDebug)
                                {
                                    MonoProtoFramework.Command.Print("No stock found, so workers shouldn't work");
                                }
                                return false;
                            }
                            break;
                        case ShopType.Apothecary:
                            if (Larder_Materials.IsCompletelyEmpty() && Larder_BlacksmithOrders.IsCompletelyEmpty() && Larder_CraftedShelf.IsCompletelyEmpty())
                            {
                                if (GameStatePlayGame.DrawShopDebug)
                                {
                                    MonoProtoFramework.Command.Print("No stock found, so workers shouldn't work");
                                }
                                return false;
                            }
                            break;
                        case ShopType.GoodsStore:
                            if (Larder_Materials.IsCompletelyEmpty())
                            {
                                if (GameStatePlayGame.DrawShopDebug)
                                {
                                    MonoProtoFramework.Command.Print("No stock found, so workers shouldn't work");
                                }
                                return false;
                            }
                            break;
                    }
                }
            }
            return this.HasActiveWorker();
        }

		private void HandlingEnergyRecovery()
		{
			// Iterates backwards because HandleNPCDied removes the worker. A worker with no
			// LinkedNPC is treated as dead; sleeping workers recover at the sleep rate and the
			// rest at the non-work rate.
			for (int i = Workers.Count - 1; i >= 0; i--)
			{
				if (Workers[i].LinkedNPC != null)
				{
					if (Workers[i].LinkedNPC.Sleeping)
					{
						this.Workers[i].AdjustEnergy(GameStatePlayGame.balance.SleepEnergyRecoveryRate, this);
					}
					else
					{
						this.Workers[i].AdjustEnergy(GameStatePlayGame.balance.NonWorkEnergyRecoveryRate, this);
					}
				}
				else
				{
					this.HandleNPCDied(Workers[i].UID);
				}
			}
		}

		/// <summary>
		/// Runs only while a counter worker is on duty, and moves materials-larder stock onto item
		/// plinths. Each item first tops up a non-pet plinth already selling it at that plinth's
		/// quality. If none does, it fills the first empty non-pet plinth at the item's best
		/// rating. An item that fits neither stays in the larder.
		/// </summary>
		private void HandleStaffRestock()
		{
			Employee currentWorker = this.GetCurrentWorker();
			if (currentWorker != null)
			{
				List<int> contents = this.Larder_Materials.GetContents(FilterForItems.ANY);
				for (int j = 0; j < contents.Count; j++)
				{
					bool needsFallback = false;
					for (int i = 0; i < this.PodiumList.Count; i++)
					{
						if (this.PodiumList[i].type != InteractType.PetPlinth &&
							this.PodiumList[i].Stall.ItemToSell == contents[j]
							&& Larder_Materials.CountItems(contents[j], this.PodiumList[i].Stall.quality) > 0)
						{
							// The whole count at that quality is added to the plinth once, then
							// single units are removed until none is left. The while loop relies
							// on each RemoveOneItem lowering CountItems.
							this.PodiumList[i].Stall.quantity += Larder_Materials.CountItems(contents[j], this.PodiumList[i].Stall.quality);
							while (Larder_Materials.CountItems(contents[j], this.PodiumList[i].Stall.quality) > 0)
							{
								Larder_Materials.RemoveOneItem(contents[j], this.PodiumList[i].Stall.quality);
							}
							// Setting needsFallback means a plinth took the item, which skips the
							// empty-plinth pass below.
							needsFallback = true;
							break;
						}
					}
					if (!needsFallback)
					{
						for (int i = 0; i < this.PodiumList.Count; i++)
						{
							if (this.PodiumList[i].type != InteractType.PetPlinth && !this.PodiumList[i].Stall.HasItemToSell
								&& Larder_Materials.GetHighestRating(contents[j]) > 0)
							{
								this.PodiumList[i].Stall.SetItem(contents[j]);
								this.PodiumList[i].Stall.quality = Larder_Materials.GetHighestRating(contents[j]);
								this.PodiumList[i].Stall.quantity = Larder_Materials.CountItems(contents[j], this.PodiumList[i].Stall.quality);
								// The new plinth's price is the item's GetCost(null).
								this.PodiumList[i].Stall.setPrice = LootManager.FullItemLookup[contents[j]].GetCost(null);
								while (Larder_Materials.CountItems(contents[j], this.PodiumList[i].Stall.quality) > 0)
								{
									Larder_Materials.RemoveOneItem(contents[j], this.PodiumList[i].Stall.quality);
								}
								needsFallback = true;
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Puts the lode item on the first item plinth that has no item or has run out, at the
		/// player's last offered quality. If none qualifies, the first item plinth with an item
		/// gets one more unit and that quality, whatever item it holds.
		/// </summary>
		private void RefillPodiumForFaeWorker2Perk()
		{
			bool found = false;
			for (int i = 0; i < this.Podiums.Count; i++)
			{
				if (this.Podiums[i].type == InteractType.ShopPlinth)
				{
					if (this.Podiums[i].stall.shopItemID == -1 || this.Podiums[i].stall.quantity == 0)
					{
						this.Podiums[i].stall.SetItem(this.GetLodeItem());
						this.Podiums[i].stall.quality = GameStatePlayGame.saveData.PlayerData.LastOfferedQuality;
						found = true;
						break;
					}
				}
			}
			if (!found)
			{
				for (int i = 0; i < this.Podiums.Count; i++)
				{
					if (this.Podiums[i].type == InteractType.ShopPlinth)
					{
						if (this.Podiums[i].stall.shopItemID != -1)
						{
							this.Podiums[i].stall.quantity++;
							this.Podiums[i].stall.quality = GameStatePlayGame.saveData.PlayerData.LastOfferedQuality;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches orders against finished items in the orders pile in list order, each item
		/// covering one order. The first order left uncovered gives the result. For pile {A} and
		/// orders A, A, B, the second A is returned. If every order is covered, the result is item
		/// 202.
		/// </summary>
		private int GetRandomCustomerOrderToMake()
		{
			List<int> contents = this.GetPileOfOrderItems();
			for (int i = 0; i < this.CustomerOrders.Count; i++)
			{
				if (contents.Contains(this.CustomerOrders[i].ItemID))
				{
					contents.Remove(this.CustomerOrders[i].ItemID);
				}
				else
				{
					return this.CustomerOrders[i].ItemID;
				}
			}
			return 202;
		}

		/// <summary>
		/// Pays each worker's accumulated WageToPay as a negative, named transaction with item code
		/// -2. If the player holds less brass than is owed, all of it is paid and the purse is
		/// emptied, and the worker's mood is set to 2. A worker who also has a permanent sim then
		/// quits: a banner is shown, their opinion drops twice, RepForWorkerLeaving is booked and
		/// the worker is fired.
		/// </summary>
		private void HandlingPay()
		{
			for (int i = 0; i < this.Workers.Count; i++)
			{
				if (this.Workers[i].WageToPay > 0)
				{

					// Partial payment: with 30 brass against a wage of 50, the shop books -30 and
					// the player is left with 0.
					if (GameStatePlayGame.player.BrassCount < this.Workers[i].WageToPay)
					{
						ProcessTransaction(new ShopTransaction
						{
							price = -GameStatePlayGame.player.BrassCount,
							item = -2,
							Sim = this.Workers[i].LinkedNPC.UniqueID,
							Name = this.Workers[i].Name,
							rep = 0,
						}, -1);
						GameStatePlayGame.player.ChangeBrass(-GameStatePlayGame.player.BrassCount);
						this.Workers[i].SetMood(2);
						if (this.Workers[i].UID != -1 && SimManager.PermanentSimLookup.ContainsKey(this.Workers[i].UID))
						{
							ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, this.Workers[i].Name + " quit!", "When you don't pay your staff they won't stick around!", 2d);
							SimManager.PermanentSimLookup[this.Workers[i].UID].Opinion.DropRating();
							SimManager.PermanentSimLookup[this.Workers[i].UID].Opinion.DropRating();
							ProcessTransaction(new ShopTransaction
							{
								rep = GameStatePlayGame.shopBalance.RepForWorkerLeaving,
								Sim = this.Workers[i].LinkedNPC.UniqueID,
								item = -4,
								price = 0,
								quantity = 1
							}, -1);
							this.FireWorker(i);
							if (i > 0)
							{
								i--;
							}
							if (this.Workers.Count == 0)
							{
								return;
							}
						}
					}
					else
					{
						// Normal path: the full wage is booked as a cost, and ProcessTransaction
						// deducts it from the player.
						ProcessTransaction(new ShopTransaction
						{
							price = -this.Workers[i].WageToPay,
							item = -2,
							Sim = this.Workers[i].LinkedNPC.UniqueID,
							Name = this.Workers[i].Name,
							rep = 0,
						}, -1);
					}
					this.Workers[i].WageToPay = 0;
				}
			}
		}

		/// <summary>
		/// Off-map crafting by a blacksmith's crafter, with max(1, speed / 10) attempts: speed 25
		/// gives 2 and speed 7 gives 1. Each attempt takes GetThingForCrafterToMake, which uses up
		/// material, then rolls quality from accuracy and strength. A surviving item goes to the
		/// orders larder if an uncovered order needs it, and to the shelf otherwise.
		/// </summary>
		private void HandleAltWorkerOutOfLevel()
		{
			if (this.typeOfShop == ShopType.Blacksmith)
			{
				Employee currentWorkerAlt = this.GetCurrentWorkerAlt();
				if (currentWorkerAlt != null)
				{
					for (int i = System.Math.Max(1, currentWorkerAlt.GetSpeed() / 10), j = 0; j < i; j++)
					{
						PickupableObject makingThis = this.GetThingForCrafterToMake();
						if (makingThis != null)
						{
							makingThis = this.HandleBlacksmithCraftingEnd(makingThis, currentWorkerAlt.GetAccuracy(), currentWorkerAlt.GetStrength(), null);
							if (makingThis != null)
							{
								this.AddStock((!this.NeedItemForOrder(makingThis.UniqueID)) ? StockType.Shelf : StockType.Order, makingThis.UniqueID, makingThis.StarRating);
								MadeItem(currentWorkerAlt);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// The first item made each hour adds the worker's Wage to WageToPay, grants XP and applies
		/// stamina. Later items that hour change nothing until HandleNewHour clears the flag.
		/// </summary>
		internal void MadeItem(Employee altworker)
		{
			if (!MadeItemThisHour && altworker != null)
			{
				altworker.WageToPay += altworker.Wage;
				altworker.AdjustXP(this.typeOfShop, true);
				altworker.AdjustEnergy(GetStaminaAdjustPerHour(altworker), this);
				MadeItemThisHour = true;
			}
		}
		/// <summary>
		/// Returns 0 when an event modifier waives stamina loss. With the Morale1 perk, Friendly,
		/// Like and Love workers use their own balance rates. Everyone else, workers with no
		/// LinkedNPC, and shops without the perk use DefaultStaminaPerHour.
		/// </summary>
		private double GetStaminaAdjustPerHour(Employee employee)
		{
			if (EventGameModifierManager.CheckNoEmployeeStaminaLoss(employee.LinkedNPC))
			{
				return 0;
			}
			if (employee.LinkedNPC != null && this.HasMorale1PerkForShopType())
			{
				switch (employee.LinkedNPC.Opinion.CurrentRating)
				{
					case FriendshipRating.Hatred:
						break;
					case FriendshipRating.Dislike:
						break;
					case FriendshipRating.Unfriendly:
						break;
					case FriendshipRating.Neutral:
						break;
					case FriendshipRating.Friendly:
						return GameStatePlayGame.shopBalance.Morale1FriendlyStaminaPerHour;
					case FriendshipRating.Like:
						return GameStatePlayGame.shopBalance.Morale1LikedStaminaPerHour;
					case FriendshipRating.Love:
						return GameStatePlayGame.shopBalance.Morale1LovedStaminaPerHour;
					default:
						break;
				}
			}
			return GameStatePlayGame.shopBalance.DefaultStaminaPerHour;
		}

		/// <summary>
		/// Plays out a worked hour for a shop the player is not on; it needs a counter worker on
		/// duty. Each spawner entry produces a count of visitors, settled at once by behaviour.
		/// Blacksmith customers place orders and browsers buy from the shelf. Patients are served
		/// from stock, by crafting or with a placebo. Goods-store customers and converted window
		/// shoppers buy from a plinth. For blacksmiths, orders past due are then settled and
		/// removed.
		/// </summary>
		private void HandleWorkerOutOfLevel()
        {
            Employee currentWorker = this.GetCurrentWorker();
            if (currentWorker == null)
            {
                return;
            }
            int shoppersSupported = System.Math.Max(1, (int)(MonoProtoFramework.BaseGame.randgenerator.Next(70, 100) * this.shopStats.ShoppersSupported / 100.0));
            if (currentWorker != null && currentWorker.GetMood() == 2)
            {
                shoppersSupported -= MonoProtoFramework.BaseGame.randgenerator.Next(2);
            }
            for (int j = 0; j < this.spawner.potentialSpawnsWithinShop.Count; j++)
            {
                int amount = this.spawner.potentialSpawnsWithinShop[j].GenerateOutOfLevelForHour();
                for (int i = 0; i < amount; i++)
                {
                    ScriptedBehaviours shopperBehaviour = this.spawner.potentialSpawnsWithinShop[j].shopperBehaviour;
                    switch (shopperBehaviour)
                    {
                        case ScriptedBehaviours.BlacksmithCustomer:
                            {
                                // While days are skipped, no order is created if there are no
                                // materials or no rota day has a crafter.
                                if (!CanCreateBlacksmithOrders())
                                {
                                    break;
                                }
                                CustomerOrder order = this.CreateRandomBlacksmithOrder();
                                order.SetupCustomer(SimManager.CreateSimForShop(this, SimManager.RandomGender(), ScriptedBehaviours.BlacksmithCrafter, false));
                                // Added directly, so unlike AddOrder this does not re-sort
                                // CustomerOrders by due date.
                                this.CustomerOrders.Add(order);
                                break;
                            }
                        case ScriptedBehaviours.BlacksmithCustomerBrowser:
                            if (!this.Larder_CraftedShelf.IsCompletelyEmpty())
                            {
                                this.HandleBlacksmithBrowserGivenShelfItem(currentWorker, -1);
                            }
                            break;
                        case ScriptedBehaviours.ApothecaryPatient:
                            {
                                CustomerOrder customOrder = this.SetupOrderForApothShop();
                                ScriptSim_NPC npc = SimManager.CreateSimForShop(this, SimManager.RandomGender(), ScriptedBehaviours.ApothecaryPatient, customOrder.patientType == PatientType.MALADY, null, false) as ScriptSim_NPC;
                                npc.SetCustomerOrder(customOrder);
                                GameStatePlayGame.log.AddEntry(LogEntryType.OUT_OF_LEVEL_PATIENT, this.HomeID, customOrder.CustomerID, int.MaxValue, int.MaxValue, int.MaxValue);
                                // The choice order is stock first, then crafting from materials,
                                // then a placebo (see GetWorkerChoiceForCustomer).
                                ApothWorkerChoice choice = this.GetWorkerChoiceForCustomer(customOrder.AilmentID);
                                switch (choice)
                                {
                                    case ApothWorkerChoice.STORED:
                                        ShopTransaction transaction = npc.visitingShop.UseStoredForPatient(customOrder.AilmentID);
                                        RaiseLodeItemRating(transaction.itemRating);
                                        this.ProcessTransaction(transaction, customOrder.CustomerID);
                                        break;
                                    case ApothWorkerChoice.CRAFT:
                                        PickupableObject resultItem;
                                        SimOrder_CureCrafter.CraftingProcess process;
                                        // Takes up to three materials matching the cure traits and
                                        // rates the result. The price is the cure's sell value at
                                        // that rating, and the rep comes from the recipe manager.
                                        // The quality passed in is GetCureQuality cast to int.
                                        this.GrabCraftingMaterialsFromStock(npc.stats.GetIntelligence(npc.GetCurrentAge(), 0, 100), customOrder.AilmentID, out resultItem, out process);
                                        RaiseLodeItemRating(resultItem.StarRating);
                                        ProcessTransaction(this.CreateApothTransaction(customOrder.AilmentID, (int)GameStatePlayGame.ApothRecipeManager.GetCureQuality(resultItem.UniqueID), LootManager.FullItemLookup[resultItem.UniqueID].GetMoneyToSell(resultItem.StarRating), GameStatePlayGame.ApothRecipeManager.GetCureRep(resultItem.UniqueID, (ShopSpecialisation)this.Specialisation, true, resultItem.StarRating)), customOrder.CustomerID);
                                        break;
                                    case ApothWorkerChoice.PLACEBO:
                                        this.HandlePlacebo(customOrder);
                                        break;
                                }
                                break;
                            }
                        case ScriptedBehaviours.GoodStoreCustomer:
                            this.HandleOutOfLevelGoodstoreCustomer(currentWorker);
                            break;
                        case ScriptedBehaviours.GoodStoreWindowShopper:
                            // Passing -1 as the loot table counts every stocked plinth toward the
                            // conversion chance.
                            if (DoesWindowShopperConvert(-1))
                            {
                                GameStatePlayGame.log.AddEntry(LogEntryType.OUT_OF_LEVEL_WINDOW_SHOPPER, (ushort)this.HomeID, int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue);
                                this.HandleOutOfLevelGoodstoreCustomer(currentWorker);
                            }
                            break;
                        default:

                            break;
                    }
                }
            }
            if (this.typeOfShop == ShopType.Blacksmith)
            {
                for (int j = this.CustomerOrders.Count - 1; j >= 0; j--)
                {
                    if (this.CustomerOrders[j].time.HasTimePassed())
                    {
                        PickupableObject item = this.GetOrderItems(this.CustomerOrders[j]);
                        if (item != null)
                        {
                            // This rep is adjusted for star rating but, unlike the counter pickup,
                            // is not passed through GetRep with shop stats and service effect.
                            int effect = GameStatePlayGame.shopBalance.GetModifiedRepForStarRating(GameStatePlayGame.shopBalance.RepForBSOrder - currentWorker.GetMood(), item.StarRating);
                            this.RaiseLodeItemRating(item.StarRating);
                            ProcessTransaction(new ShopTransaction
                            {
                                rep = effect,
                                item = item.UniqueID,
                                itemRating = item.StarRating,
                                price = item.GetMoneyToSell(),
                                quantity = 1
                            }, this.CustomerOrders[j].CustomerID);
                            this.RemoveBlacksmithOrderItem(item);
                        }
                        else
                        {
                            // An order with nothing made earns nothing and costs
                            // DefaultRepLossForNoCustomerOrderBlacksmith rep, booked with item
                            // code -3.
                            this.ProcessTransaction(new ShopTransaction
                            {
                                rep = GameStatePlayGame.balance.DefaultRepLossForNoCustomerOrderBlacksmith,
                                item = -3,
                                price = 0,
                                quantity = 1
                            }, this.CustomerOrders[j].CustomerID);
                        }
                        // The loop runs backwards, so removing entries keeps the remaining indexes
                        // valid.
                        this.CustomerOrders.RemoveAt(j);
                    }
                }
            }
        }

        private bool CanCreateBlacksmithOrders()
        {
            if (GameStatePlayGame.SkippingDays)
            {
                if (Larder_Materials.IsCompletelyEmpty())
                {
                    return false;
                }
                if (!ForSkipping_HasCrafterWorkerForAnyHours)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Creates a shopper sim and asks FindPodiumsToBrowse for plinths, keeping one. If that
        /// plinth holds an item and WouldBuyItem accepts its set price against the base cost, the
        /// sale is booked and one unit leaves the plinth. Rep comes from price satisfaction using
        /// the charm-adjusted price, quality and the worker's service. The bartered price is what
        /// is charged.
        /// </summary>
        private void HandleOutOfLevelGoodstoreCustomer(Employee currentWorker)
        {
            ScriptSim_NPC npc = SimManager.CreateSimForShop(this, SimManager.RandomGender(), ScriptedBehaviours.GoodStoreCustomer, false, null, false) as ScriptSim_NPC;
            SimOrder_GoodStoreCustomer simOrder = new SimOrder_GoodStoreCustomer(this);
            simOrder.Init(npc, null);
            List<InteractableObject> podiumsToBrowse = this.FindPodiumsToBrowse(simOrder.firstChoiceLootTable, false);
            // Entries are dropped from the front until one remains. FindPodiumsToBrowse inserts
            // random picks at the front, so the survivor is the earliest one added: the favourite
            // plinth when it was chosen, otherwise the first random pick.
            while (podiumsToBrowse.Count > 1)
            {
                podiumsToBrowse.RemoveAt(0);
            }
            if (podiumsToBrowse.Count == 1)
            {
                if (podiumsToBrowse[0].stall.ItemToSell != -1)
                {
                    if (Editor_PriceSatisfaction.WouldBuyItem(LootManager.FullItemLookup[podiumsToBrowse[0].stall.shopItemID].GetCost(null), podiumsToBrowse[0].stall.setPrice))
                    {
                        GameStatePlayGame.log.AddEntry(LogEntryType.OUT_OF_LEVEL_TRANSACTION, (ushort)this.HomeID, (ushort)podiumsToBrowse[0].stall.ItemToSell, int.MaxValue, int.MaxValue, int.MaxValue);
                        int effect = Editor_PriceSatisfaction.GetReputationForPrice(LootManager.FullItemLookup[podiumsToBrowse[0].stall.ItemToSell].GetCost(null), this.ConvertPriceForCharm(podiumsToBrowse[0].stall.setPrice), podiumsToBrowse[0].stall.quality, shopStats, GetWorkerServiceEffect(currentWorker), false);
                        int barteredPrice = currentWorker.GetBarteredPrice(podiumsToBrowse[0].stall.setPrice, currentWorker.GetBarterSkill(), npc.GetBarterSkill());
                        this.RaiseLodeItemRating(podiumsToBrowse[0].stall.quality);
                        ProcessTransaction(new ShopTransaction
                        {
                            rep = effect,
                            item = podiumsToBrowse[0].stall.ItemToSell,
                            itemRating = podiumsToBrowse[0].stall.quality,
							afterBarterPrice = barteredPrice,
                            price = podiumsToBrowse[0].stall.setPrice,
                            quantity = 1
                        }, npc.UniqueID);
                        podiumsToBrowse[0].stall.RemoveOneItem();
                    }
                }
            }
        }

        private int GetWorkerServiceEffect(Employee currentWorker)
        {
            if (currentWorker != null)
            {
                return currentWorker.GetServiceEffect();
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 when closed, when there are no workers, or when no counter worker is on duty.
        /// </summary>
        internal int GetServiceEffect()
        {
            if (this.IsInOpeningHours() && this.Workers.Count > 0)
            {
                return this.GetWorkerServiceEffect(this.GetCurrentWorker());
            }
            return 0;
        }

        /// <summary>
        /// Acts only on this shop's map. During opening hours with an active worker, the sign is
        /// forced open and CollectLevel reset to 0. Otherwise the sign closes, unless CollectLevel
        /// holds MANUAL_SIGN_OPEN_STATE, and closing also refreshes podium interest. The ledger
        /// then opens or closes to match the sign.
        /// </summary>
        private void AdjustSignForOpenHours()
        {
            if (GameStatePlayGame.GetCurrentMapID() == this.LevelID)
            {
                InteractableObject sign = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Sign, this.HomeID);
                if (sign != null)
                {
                    if (this.IsInOpeningHours() && this.HasActiveWorker())
                    {
                        sign.CollectLevel = 0;
                        sign.Open = true;
                    }
                    else if (this.IsClosed() || !HasActiveWorker())
                    {
                        if (sign.CollectLevel != InteractableObject.MANUAL_SIGN_OPEN_STATE)
                        {
                            sign.Open = false;
                            this.HandlePodiumInterestRefresh();
                        }
                    }
                    AdjustLedgerToOpenStatus(sign.Open);
                }
            }
        }

        /// <summary>
        /// Closes the sign and ledger on this shop's map; it never opens them.
        /// </summary>
        internal void ToggleStoreClosed()
        {
            if (GameStatePlayGame.GetCurrentMapID() == this.LevelID)
            {
                InteractableObject sign = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Sign, this.HomeID);
                if (sign != null)
                {
                    sign.Open = false;
                    AdjustLedgerToOpenStatus(sign.Open);
                }
            }
        }

        /// <summary>
        /// Tries the three ledger types in turn and returns the first found for this HomeID, or
        /// null.
        /// </summary>
        public InteractableObject Ledger()
        {
            InteractableObject ledger = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.BlacksmithLedger, this.HomeID);
            if (ledger == null)
            {
                ledger = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.GoodStoreLedger, this.HomeID);
            }
            if (ledger == null)
            {
                ledger = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.ApothecaryLedger, this.HomeID);
            }
            return ledger;
        }

        private void AdjustLedgerToOpenStatus(bool shouldopen)
        {
            InteractableObject ledger = this.Ledger();
            if (ledger != null)
            {
                if (shouldopen)
                {
                    ledger.OpenLedger();
                }
                else
                {
                    ledger.CloseLedger();
                }
            }
        }

        /// <summary>
        /// Lowers the price by the PriceAdjust of the current charm level, with a floor of 1. Charm
        /// comes from the counter worker if one is on duty, else from the player's stats. Price 10
        /// with PriceAdjust 3 gives 7; price 2 with PriceAdjust 5 gives 1.
        /// </summary>
        internal int ConvertPriceForCharm(int price)
        {
            Employee currentWorker = this.GetCurrentWorker();
            int charm = (currentWorker != null) ? currentWorker.GetCharm() : GameStatePlayGame.saveData.PlayerData.characterStats.GetCharm(GameStatePlayGame.player.Age, 100);
            return System.Math.Max(1, price - GameStatePlayGame.balance.characterStatBalance.GetCharmStatForLevel(charm).PriceAdjust);
        }

        /// <summary>
        /// Scales a loss by RepLossPercentAdjust percent, truncated: -20 at 50 gives -10. Min(-1,
        /// …) keeps the result at -1 or below, so even a 0% adjustment costs 1.
        /// </summary>
        private int GetRepLossBasedOnCharm(int baseRep, int charm)
        {
            return System.Math.Min(-1, (int)((baseRep / 100f) * GameStatePlayGame.balance.characterStatBalance.GetCharmStatForLevel(charm).RepLossPercentAdjust));
        }

        private bool IsClosed()
        {
            return this.shopRota[Shop.GetDayForRota()].IsClosed();
        }

        /// <summary>
        /// Matches the exact Employee reference, then fires by index.
        /// </summary>
        internal void FireWorker(Employee employee)
        {
            for (int i = 0; i < this.Workers.Count; i++)
            {
                if (this.Workers[i] == employee)
                {
                    this.FireWorker(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the counter NPC if its name matches the worker's. The worker's mood then rises
        /// one step, up to 2, and their wage grows by 2 on the Employee object. Finally the worker
        /// is cleared from every rota day and removed from Workers.
        /// </summary>
        internal void FireWorker(int workerIdx)
        {
            if (this.staff != null && this.staff.Name == this.Workers[workerIdx].Name)
            {
                SimManager.RemoveTemporarySim(this.staff);
                this.staff = null;
            }
            if (this.Workers[workerIdx].GetMood() < 2)
            {
                this.Workers[workerIdx].SetMood(this.Workers[workerIdx].GetMood() + 1);
            }
            this.Workers[workerIdx].Wage += 2;
            for (int rotaSlots = 0; rotaSlots < this.shopRota.Length; rotaSlots++)
            {
                this.shopRota[rotaSlots].RemoveWorker(this.Workers[workerIdx].UID);
            }
            this.Workers.RemoveAt(workerIdx);
        }

        /// <summary>
        /// (orders larder cost + shelf cost) × 0.5, truncated. The materials larder is not counted.
        /// </summary>
        internal int GetShelvedItemSalePrice()
        {
            int totalValue = 0;
            totalValue += this.Larder_BlacksmithOrders.GetTotalCost();
            totalValue += this.Larder_CraftedShelf.GetTotalCost();
            return (int)(totalValue * SELLING_SHOP_PERCENTAGE);
        }

        internal bool IsPlayerOwned()
        {
            // Ownership is looked up by HomeID in the save data, which is why HomeID must be set
            // before any owned-only path runs.
            return GameStatePlayGame.saveData.PlayerData.ShopsOwned.Contains(this.HomeID);
        }

        /// <summary>
        /// Builds a new pickup of the ordered item at the best rating held, looking in the orders
        /// larder before the shelf. It does not remove stock; RemoveBlacksmithOrderItem does that.
        /// </summary>
        public PickupableObject GetOrderItems(CustomerOrder customerOrder)
        {
            if (this.Larder_BlacksmithOrders.CountItems(customerOrder.ItemID) > 0)
            {
                return LootManager.GetNewPickupableBasedOnID(customerOrder.ItemID, Larder_BlacksmithOrders.GetHighestRating(customerOrder.ItemID));
            }
            if (this.Larder_CraftedShelf.CountItems(customerOrder.ItemID) > 0)
            {
                return LootManager.GetNewPickupableBasedOnID(customerOrder.ItemID, Larder_CraftedShelf.GetHighestRating(customerOrder.ItemID));
            }
            return null;
        }

        internal bool HasItemsOfPickupType(PickupType desiredPickup)
        {
            // Next(2) returns 0 or 1, so the result is true on about half of calls.
            if (MonoProtoFramework.BaseGame.randgenerator.Next(2) != 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Keg index is range-checked; stockIdx is stored as the keg's content.
        /// </summary>
        internal void AssignStockToKeg(int kegselected, int stockIdx)
        {
            if (this.Kegs.Count > kegselected && kegselected >= 0)
            {
                this.Kegs[kegselected].SetKegContent(stockIdx);
            }
        }

        /// <summary>
        /// Returns the index of the first keg holding that stock, or -1; a KegContent of -1 means
        /// empty.
        /// </summary>
        internal int IsStockInKeg(int stockDrawIndex)
        {
            for (int i = 0; i < this.Kegs.Count; i++)
            {
                if (this.Kegs[i].KegContent == stockDrawIndex)
                {
                    return i;
                }
            }
            return -1;
        }

        internal bool IsKegEmpty(int kegselected)
        {
            // True only for a valid index whose keg holds -1.
            return this.Kegs.Count > kegselected && kegselected >= 0 && this.Kegs[kegselected].KegContent == -1;
        }

        internal void EmptyKeg(int kegselected)
        {
            if (this.Kegs.Count > kegselected && kegselected >= 0)
            {
                this.Kegs[kegselected].KegContent = -1;
            }
        }

        /// <summary>
        /// Runs when a map is entered. It clears forge, rebuilds Kegs for inns from the map's
        /// InnKeg objects, and for owned shops updates the sign (when there are workers) and podium
        /// interest. An unowned goods store with no podiums on this map is filled, unless the call
        /// comes from leaving the ledger. Lode content is refreshed, and any worker with no
        /// LinkedShop is linked here.
        /// </summary>
        internal void OnEnterLevel(bool leavingLedger = false)
        {
            forge = null;
            if (this.typeOfShop == ShopType.Inn)
            {
                this.Kegs.Clear();
                for (int i = 0; i < GameStatePlayGame.currentMap.GameObjects.Count; i++)
                {
                    InteractableObject gamebase;
                    if ((gamebase = (GameStatePlayGame.currentMap.GameObjects[i] as InteractableObject)) != null)
                    {
                        if (gamebase.type == InteractType.InnKeg)
                        {
                            this.Kegs.Add(gamebase);
                        }
                    }
                }
            }
            if (this.IsPlayerOwned())
            {
                if (Workers.Count > 0)
                {
                    this.AdjustSignForOpenHours();
                }
                this.HandlePodiumInterestRefresh();
            }
            if (typeOfShop == ShopType.GoodsStore && !this.IsPlayerOwned() && Podiums.Count == 0 && GameStatePlayGame.GetCurrentMapID() == this.LevelID)
            {
                if (!leavingLedger)
                {
                    GameStatePlayGame.log.AddEntry(LogEntryType.PODIUM_REFRESH, this.HomeID, int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue);
                    PopulatePodiums();
                }
            }
            RefreshLodeContent();
            for (int i = 0; i < this.Workers.Count; i++)
            {
                if (this.Workers[i].LinkedShop == null)
                {
                    this.Workers[i].LinkedShop = this;
                }
            }
        }
        /// <summary>
        /// Resets FlaggedInterest on every goods-store podium and clears item plinths that have
        /// sold out. Live-animal plinths keep their pet.
        /// </summary>
        private void HandlePodiumInterestRefresh()
        {
            if (this.typeOfShop == ShopType.GoodsStore && Podiums.Count > 0)
            {
                for (int i = 0; i < Podiums.Count; i++)
                {
                    Podiums[i].stall.FlaggedInterest = 0;
                    if (Podiums[i].stall.quantity == 0 && Podiums[i].stall.ItemToSell != -1 && !Podiums[i].stall.liveAnimals)
                    {
                        Podiums[i].stall.ClearItem();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the current lode item and rating on this shop's lode object, if the map has one.
        /// </summary>
        private void RefreshLodeContent()
        {
            InteractableObject lode = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.ShopLode, this.HomeID);
            if (lode != null)
            {
                lode.SetContent(this.LodeItemID, this.LodeItemRating);
            }
        }

        /// <summary>
        /// Runs only while Podiums is empty. It scans the current map, including grouping objects,
        /// for item and pet plinths and adds them. For shops the player does not own, it stocks
        /// each empty item plinth from the loot table in order and puts the shop's pet on an empty
        /// pet plinth when CanSetPet allows. Recipes the player already owns are swapped: on day 1
        /// for an item from table 54 not in the inventory, later for random loot until the item is
        /// not an owned recipe.
        /// </summary>
        internal void PopulatePodiums()
        {
            if (typeOfShop == ShopType.GoodsStore && Podiums.Count == 0)
            {
                int assignedLootMax = 0;
                for (int i = 0; i < GameStatePlayGame.currentMap.GameObjects.Count; i++)
                {
                    InteractableObject gamebase;
                    if ((gamebase = (GameStatePlayGame.currentMap.GameObjects[i] as InteractableObject)) != null)
                    {
                        if (gamebase.type == InteractType.ShopPlinth || gamebase.type == InteractType.PetPlinth)
                        {
                            Podiums.Add(gamebase);
                        }
                        if (!IsPlayerOwned())
                        {
                            if (gamebase.type == InteractType.ShopPlinth)
                            {
                                if (!Podiums[Podiums.Count - 1].Stall.HasItemToSell)
                                {
                                    // assignedLootMax goes up once per plinth stocked, or twice
                                    // when an owned recipe is rerolled after day 1, so plinths
                                    // take loot positions 0, 1, 2, … in map order.
                                    int item = LootManager.LootTables[this.LootTableID].GetLootAtPosition(assignedLootMax);
                                    if (LootManager.FullItemLookup[item].instancePickupType == PickupType.RECIPE && GameStatePlayGame.player.Inventory.ContainsItemOfID(item))
                                    {
                                        if (GameStatePlayGame.CURRENT_DAY == 1)
                                        {
                                            int replacementItem = LootManager.LootTables[54].FindItemNotInInventory(GameStatePlayGame.saveData.GetPlayerProverbBias());

                                            if (replacementItem != -1)
                                            {
                                                item = replacementItem;
                                            }
                                        }
                                        else
                                        {
                                            assignedLootMax++;
                                            // Rerolls random loot from the shop's table while the
                                            // draw is a recipe the player already owns.
                                            while (LootManager.FullItemLookup[item].instancePickupType == PickupType.RECIPE && GameStatePlayGame.player.Inventory.ContainsItemOfID(item))
                                            {
                                                item = LootManager.LootTables[this.LootTableID].GetRandomLoot();
                                            }
                                        }
                                    }
                                    Podiums[Podiums.Count - 1].Stall.SetItem(item);
                                    assignedLootMax++;
                                }
                            }
                            else if (gamebase.type == InteractType.PetPlinth && !Podiums[Podiums.Count - 1].Stall.HasItemToSell)
                            {
                                // The pet ID depends on whether HomeID is 28; every other home
                                // uses the second ID.
                                if (this.CanSetPet(this.HomeID == 28 ? 83 : 112))
                                {
                                    Podiums[Podiums.Count - 1].Stall.SetPet(this.HomeID == 28 ? 83 : 112);
                                }
                            }
                        }
                    }
                    else
                    {
                        GroupingGameObject groupingGO;
                        if ((groupingGO = (GameStatePlayGame.currentMap.GameObjects[i] as GroupingGameObject)) != null)
                        {
                            foreach (ScriptableGameObject groupedObject in groupingGO.groupedObjects)
                            {
                                InteractableObject groupedInteractable;
                                if ((groupedInteractable = (groupedObject as InteractableObject)) != null)
                                {
                                    if (groupedInteractable.type == InteractType.ShopPlinth || groupedInteractable.type == InteractType.PetPlinth)
                                    {
                                        Podiums.Add(groupedInteractable);
                                    }
                                    // Owned shops only collect their plinths here; they stock
                                    // nothing.
                                    if (this.IsPlayerOwned())
                                    {
                                        continue;
                                    }
                                    if (groupedInteractable.type == InteractType.ShopPlinth)
                                    {
                                        if (Podiums[Podiums.Count - 1].Stall.HasItemToSell)
                                        {
                                            continue;
                                        }
                                        int item = LootManager.LootTables[this.LootTableID].GetLootAtPosition(assignedLootMax);
                                        if (LootManager.FullItemLookup[item].instancePickupType == PickupType.RECIPE && GameStatePlayGame.player.Inventory.ContainsItemOfID(item))
                                        {
                                            if (GameStatePlayGame.CURRENT_DAY == 1)
                                            {
                                                int replacementItem = LootManager.LootTables[54].FindItemNotInInventory(GameStatePlayGame.saveData.GetPlayerProverbBias());
                                                if (replacementItem != -1)
                                                {
                                                    item = replacementItem;
                                                }
                                            }
                                            else
                                            {
                                                assignedLootMax++;
                                                while (LootManager.FullItemLookup[item].instancePickupType == PickupType.RECIPE && GameStatePlayGame.player.Inventory.ContainsItemOfID(item))
                                                {
                                                    item = LootManager.LootTables[this.LootTableID].GetRandomLoot();
                                                }
                                            }
                                        }
                                        Podiums[Podiums.Count - 1].Stall.SetItem(item);
                                        assignedLootMax++;
                                    }
                                    else if (groupedInteractable.type == InteractType.PetPlinth && !Podiums[Podiums.Count - 1].Stall.HasItemToSell && CanSetPet((this.HomeID == 28) ? 83 : 112))
                                    {
                                        Podiums[Podiums.Count - 1].Stall.SetPet((this.HomeID != 28) ? 112 : 83);
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// For an owned goods store with no podiums, rebuilds Podiums from the objects remembered
        /// for its level. Because the shop is owned, CheckInteractableForPodiumToSetup only
        /// collects plinths and stocks none.
        /// </summary>
        private void TryPopulatePodiumsFromRemembered()
        {
            if (this.IsPlayerOwned() && typeOfShop == ShopType.GoodsStore && Podiums.Count == 0
                && GameStatePlayGame.saveData.RememberedGameObjectsPerLevel.ContainsKey(this.LevelID))
            {
                int assignedLootMax = 0;
                for (int i = 0; i < GameStatePlayGame.saveData.RememberedGameObjectsPerLevel[this.LevelID].Count; i++)
                {
                    InteractableObject gamebase;
                    if ((gamebase = (GameStatePlayGame.saveData.RememberedGameObjectsPerLevel[this.LevelID][i] as InteractableObject)) != null)
                    {
                        CheckInteractableForPodiumToSetup(gamebase, ref assignedLootMax);
                    }
                }
            }
        }

        /// <summary>
        /// The same per-object logic as PopulatePodiums' loop body, with the loot position passed
        /// by ref so it carries across calls.
        /// </summary>
        private void CheckInteractableForPodiumToSetup(InteractableObject potentialPodium, ref int assignedLootMax)
        {
            if (potentialPodium.type == InteractType.ShopPlinth || potentialPodium.type == InteractType.PetPlinth)
            {
                Podiums.Add(potentialPodium);
            }
            if (this.IsPlayerOwned())
            {
                return;
            }
            if (potentialPodium.type == InteractType.ShopPlinth)
            {
                if (!Podiums[Podiums.Count - 1].Stall.HasItemToSell)
                {
                    int item = LootManager.LootTables[this.LootTableID].GetLootAtPosition(assignedLootMax);
                    if (LootManager.FullItemLookup[item].instancePickupType == PickupType.RECIPE && GameStatePlayGame.player.Inventory.ContainsItemOfID(item))
                    {
                        if (GameStatePlayGame.CURRENT_DAY == 1)
                        {
                            int replacementItem = LootManager.LootTables[54].FindItemNotInInventory(GameStatePlayGame.saveData.GetPlayerProverbBias());

                            if (replacementItem != -1)
                            {
                                item = replacementItem;
                            }
                        }
                        else
                        {
                            assignedLootMax++;
                            while (LootManager.FullItemLookup[item].instancePickupType == PickupType.RECIPE && GameStatePlayGame.player.Inventory.ContainsItemOfID(item))
                            {
                                item = LootManager.LootTables[this.LootTableID].GetRandomLoot();
                            }
                        }
                    }
                    Podiums[Podiums.Count - 1].Stall.SetItem(item);
                    assignedLootMax++;
                }
            }
            else if (potentialPodium.type == InteractType.PetPlinth && !Podiums[Podiums.Count - 1].Stall.HasItemToSell)
            {
                if (this.CanSetPet(this.HomeID == 28 ? 83 : 112))
                {
                    Podiums[Podiums.Count - 1].Stall.SetPet(this.HomeID == 28 ? 83 : 112);
                }
            }
        }


        /// <summary>
        /// False if any pet plinth already shows this pet or the player already owns the animal.
        /// </summary>
        private bool CanSetPet(int petID)
        {
            for (int i = 0; i < Podiums.Count; i++)
            {
                if (Podiums[i].type == InteractType.PetPlinth)
                {
                    if (Podiums[i].stall.HasPet(petID))
                    {
                        return false;
                    }
                }
            }
            return !GameStatePlayGame.saveData.PlayerData.HasAnimalID(petID);
        }

        /// <summary>
        /// Called with the sign's navigation point and open state. When open, it marks Open, runs
        /// the spawner, then applies type-specific work (innkeeper update, goods-store podium fill)
        /// before handling staff. When closed, inns still update the innkeeper, and staff are
        /// handled either way.
        /// </summary>
        internal void Update(int signx, int signy, bool isOpen)
        {
            this.SignNavPoint.X = signx;
            this.SignNavPoint.Y = signy;
            if (isOpen)
            {
                this.Open = true;
                this.spawner.Update(this);
                switch (this.typeOfShop)
                {
                    case ShopType.Blacksmith:
                        break;
                    case ShopType.Apothecary:
                        break;
                    case ShopType.Inn:
                        ShopUpdate.UpdateInnkeeperOpen(this, isOpen);
                        break;
                    case ShopType.GoodsStore:
                        PopulatePodiums();
                        break;
                }
                this.HandleStaff();
            }
            else
            {
                if (this.typeOfShop == ShopType.Inn)
                {
                    ShopUpdate.UpdateInnkeeperOpen(this, isOpen);
                }
                HandleStaff();
            }
        }

        private bool AtBlacksmithOrderCap()
        {
            // The cap is reached at 11 orders, since the check is strictly greater than 10.
            return this.CustomerOrders.Count > 10;
        }

        /// <summary>
        /// The box runs from the sign point minus 128 to the sign point. If it overlaps the camera
        /// window and ShopData exists, customers start at the level's offscreen appear point so the
        /// spawn is not seen. Otherwise they start at the box's top-left corner.
        /// </summary>
        internal Point GetCustomerStartLocationBasedOnScreenPosition()
        {
            Rectangle screenbox = new Rectangle(this.SignNavPoint - new Point(128), new Point(128));
            if (screenbox.Intersects(BaseGame.CameraWindowRect) && this.ShopData != null)
            {
                return this.ShopData.offscreenAppearPoint;
            }
            return this.SignNavPoint - new Point(128);
        }

        /// <summary>
        /// Returns the first order whose CharacterName matches, or null.
        /// </summary>
        internal CustomerOrder HasExistingOrder(string name)
        {
            for (int i = 0; i < this.CustomerOrders.Count; i++)
            {
                if (this.CustomerOrders[i].CharacterName == name)
                {
                    return this.CustomerOrders[i];
                }
            }
            return null;
        }

        internal void RemoveDrinkOrderIfPresent(SimOrder_Tavern simOrder_Tavern)
        {
            // Removes every order from this tavern order by reference; i-- keeps the next entry
            // from being skipped.
            for (int i = 0; i < this.DrinkOrders.Count; i++)
            {
                if (this.DrinkOrders[i].orderer == simOrder_Tavern)
                {
                    this.DrinkOrders.RemoveAt(i);
                    i--;
                }
            }
        }

        internal void PingCustomersToHangOn()
        {
            // Adds 1000 only while a customer is counting down (patience above 0).
            if (this.ShopData != null && this.ShopData.patienceCounter > 0)
            {
                this.ShopData.patienceCounter += 1000;
            }
        }

        internal bool HasCustomerWaiting()
        {
            return this.ShopData != null && this.ShopData.patienceCounter > 0 && this.ShopData.CurrentCustomerRequest != CustomerRequest.NONE;
        }

        internal int GetCustomerPatience()
        {
            if (this.ShopData != null)
            {
                return this.ShopData.patienceCounter;
            }
            return 0;
        }

        internal int GetMaxPatience()
        {
            if (this.ShopData != null)
            {
                return this.ShopData.MaxPatience;
            }
            return 0;
        }

        /// <summary>
        /// Lists the orders larder as one entry per unit across all five ratings, keeping only
        /// blacksmith-crafted items. A stack A with Count {1,2,0,0,0} adds A three times. Callers
        /// treat the result as a multiset and strike off one entry per order.
        /// </summary>
        internal List<int> GetPileOfOrderItems()
        {
            List<int> list = new List<int>();
            foreach (KeyValuePair<string, NewLarder.StackList> pair in this.Larder_BlacksmithOrders.stacks)
            {
                foreach (NewLarder.ItemStack stack in pair.Value.Stacks)
                {
                    if (stack.TotalCount > 0)
                    {
                        if (Component_Inventory.MatchesFilter(stack.UniqueID, FilterForItems.BLACKSMITH_CRAFTED, false))
                        {
                            for (int j = 0; j < 5; j++)
                            {
                                for (int k = 0; k < stack.Count[j]; k++)
                                {
                                    list.Add(stack.UniqueID);
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        private AccountBalance GetCurrentDayAccount()
        {
            // CURRENT_DAY is 1-based, so day 1 reads index 0; it must stay within 1–14.
            return this.currentSeason[GameStatePlayGame.CURRENT_DAY - 1];
        }

        /// <summary>
        /// On days 1 and 8, the previous period's mail is posted and a new one started, then
        /// currentWeek is zeroed. A mail dated season 1 day 1 of an earlier year is only redated to
        /// the current year. Day 1 also resets the season's day accounts and both half-season
        /// accounts. A year row is appended whenever the last one is not CURRENT_YEAR, which
        /// AddToDailyIncome and AddToDailyOutgoings need because they write to the last row.
        /// </summary>
        internal void UpdateAccountingDaily()
        {
            if (GameStatePlayGame.CURRENT_DAY == 8 || GameStatePlayGame.CURRENT_DAY == 1)
            {
                // A mail already dated today is kept, so a second call on the same day does not
                // post again.
                if (this.LastWeekShopMail != null && !this.LastWeekShopMail.date.MatchesCurrentDate())
                {
                    if (this.LastWeekShopMail.date.Season == 1 && this.LastWeekShopMail.date.Day == 1 && this.LastWeekShopMail.date.Year != GameStatePlayGame.CURRENT_YEAR)
                    {
                        this.LastWeekShopMail.date.Year = GameStatePlayGame.CURRENT_YEAR;
                    }
                    else
                    {
                        GameStatePlayGame.saveData.PlayerData.shopMails.Add(this.LastWeekShopMail);
                        this.CreateNewShopMail();
                        GameStatePlayGame.player.ui_Mailbox.LoadMails();
                    }
                }
                for (int i = 0; i < this.currentWeek.Length; i++)
                {
                    this.currentWeek[i].income = 0;
                    this.currentWeek[i].outgoings = 0;
                }
            }
            if (GameStatePlayGame.CURRENT_DAY == 1)
            {
                this.currentSeasonWeek[0].Reset();
                this.currentSeasonWeek[1].Reset();
                for (int i = 0; i < this.currentSeason.Length; i++)
                {
                    this.currentSeason[i].Reset();
                }
            }
            if (this.years.Count == 0 || this.years[this.years.Count - 1].Year != GameStatePlayGame.CURRENT_YEAR)
            {
                this.years.Add(new AccountBalance
                {
                    Year = GameStatePlayGame.CURRENT_YEAR
                });
            }
        }

        /// <summary>
        /// The new mail is addressed with this shop's HomeID. After day 7 its Day is set to 8;
        /// otherwise the new IngameTime's own date stays.
        /// </summary>
        private void CreateNewShopMail()
        {
            this.LastWeekShopMail = new ShopMail();
            this.LastWeekShopMail.shopID = this.HomeID;
            this.LastWeekShopMail.date = new IngameTime();
            if (GameStatePlayGame.CURRENT_DAY > 7)
            {
                this.LastWeekShopMail.date.Day = ((GameStatePlayGame.CURRENT_DAY > 7) ? 8 : 1);
            }
        }

        /// <summary>
        /// Adds to today's account, to the half-season bucket (days 1–8 in slot 0, days 9–14 in
        /// slot 1) and to the last year row. years must not be empty.
        /// </summary>
        private void AddToDailyIncome(int amount)
        {
            AccountBalance currentDayAccount = this.GetCurrentDayAccount();
            currentDayAccount.income += amount;
            if (GameStatePlayGame.CURRENT_DAY >= 1 && GameStatePlayGame.CURRENT_DAY <= 8)
            {
                this.currentSeasonWeek[0].income += amount;
            }
            else
            {
                this.currentSeasonWeek[1].income += amount;
            }
            this.years[this.years.Count - 1].income += amount;
        }

        /// <summary>
        /// Mirrors AddToDailyIncome, adding to outgoings instead.
        /// </summary>
        private void AddToDailyOutgoings(int amount)
        {
            AccountBalance currentDayAccount = this.GetCurrentDayAccount();
            currentDayAccount.outgoings += amount;
            if (GameStatePlayGame.CURRENT_DAY >= 1 && GameStatePlayGame.CURRENT_DAY <= 8)
            {
                this.currentSeasonWeek[0].outgoings += amount;
            }
            else
            {
                this.currentSeasonWeek[1].outgoings += amount;
            }
            this.years[this.years.Count - 1].outgoings += amount;
        }

        /// <summary>
        /// Lets every stall react to the takeover before the player owns the shop; podiums with no
        /// stall are skipped.
        /// </summary>
        internal void PrepForSale()
        {
            for (int i = 0; i < this.Podiums.Count; i++)
            {
                if (this.Podiums[i].stall != null)
                {
                    this.Podiums[i].stall.HandleShopTakeover();
                }
            }
        }

        /// <summary>
        /// Picks at random among plinths holding a live animal; returns null when there are none.
        /// </summary>
        internal InteractableObject FindPetPodiumsToBrowse()
        {
            List<int> potentialPodiums = new List<int>();
            for (int i = 0; i < this.Podiums.Count; i++)
            {
                if (this.Podiums[i].stall.petID != -1 && this.Podiums[i].stall.liveAnimals)
                {
                    potentialPodiums.Add(i);
                }
            }
            if (potentialPodiums.Count > 0)
            {
                return Podiums[potentialPodiums[MonoProtoFramework.BaseGame.randgenerator.Next(potentialPodiums.Count)]];
            }
            return null;
        }

        internal bool HasPetPodiumToBrowse()
        {
            for (int i = 0; i < this.Podiums.Count; i++)
            {
                if (this.Podiums[i].stall.petID != -1 && this.Podiums[i].stall.liveAnimals)
                {
                    return true;
                }
            }
            return false;
        }

        internal bool HasPetForSale(int petid)
        {
            for (int i = 0; i < this.Podiums.Count; i++)
            {
                if (this.Podiums[i].stall.petID == petid && this.Podiums[i].stall.liveAnimals)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears the first matching live-animal plinth and reports whether one was found.
        /// </summary>
        internal bool RemovePetForSale(int petid)
        {
            for (int i = 0; i < this.Podiums.Count; i++)
            {
                if (this.Podiums[i].stall.petID == petid && this.Podiums[i].stall.liveAnimals)
                {
                    this.Podiums[i].stall.petID = -1;
                    return true;
                }
            }
            return false;
        }

        internal InteractableObject FindPodiumWithItemForSale(int itemID)
        {
            for (int i = 0; i < this.Podiums.Count; i++)
            {
                if (this.Podiums[i].type != InteractType.PetPlinth && this.Podiums[i].stall.ItemToSell == itemID)
                {
                    return this.Podiums[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Pet plinths are ignored: the shop has no items when no item plinth has anything to sell.
        /// </summary>
        internal bool HasNoItems()
        {
            for (int i = 0; i < this.Podiums.Count; i++)
            {
                if (this.Podiums[i].type != InteractType.PetPlinth && this.Podiums[i].stall.HasItemToSell)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Picks one to three plinths for a shopper. A plinth is eligible when it has an item and
        /// FlaggedInterest is below its quantity. The favourite is a random eligible plinth whose
        /// item is in the loot table (any item when -1), is a speciality, or is the region's
        /// craving. With no favourite there is a 25% chance of leaving with nothing. The favourite
        /// is added first with a 20% chance, then random picks are inserted at the front until the
        /// size limit is reached.
        /// </summary>
        internal List<InteractableObject> FindPodiumsToBrowse(int lootable, bool windowDisplayPreferred)
        {
            List<InteractableObject> orderedPodiumsToBrowse = new List<InteractableObject>();
            List<int> potentialPodiumIndexs = new List<int>();
            int listLimit = 1;
            int plinthWithFavouriteItem = -1;
            if (this.Podiums.Count == 0)
            {
                // An empty list may be rebuilt from remembered objects, which only happens for
                // owned goods stores.
                TryPopulatePodiumsFromRemembered();
            }
            for (int i = 0; i < this.Podiums.Count; i++)
            {
                if (this.Podiums[i].stall.ItemToSell != -1 && this.Podiums[i].stall.FlaggedInterest < this.Podiums[i].stall.quantity)
                {
                    if (lootable == -1 || LootManager.LootTables[lootable].ContainsItemID(this.Podiums[i].stall.ItemToSell)
                                       || this.IsSpeciality(Podiums[i].Stall.ItemToSell) || this.IsCraving(Podiums[i].Stall.ItemToSell))
                    {
                        if (!windowDisplayPreferred || Podiums[i].IsWindowDisplay())
                        {
                            potentialPodiumIndexs.Add(i);
                        }
                    }
                }
            }
            if (potentialPodiumIndexs.Count == 0)
            {
                if (MonoProtoFramework.BaseGame.randgenerator.Next(100) < 25 && !windowDisplayPreferred)
                {
                    GameStatePlayGame.log.AddEntry(LogEntryType.TRANSACTION_RANDOM_CHANCE, (ushort)this.HomeID, lootable, int.MaxValue, int.MaxValue, int.MaxValue);
                    return orderedPodiumsToBrowse;
                }
            }
            else
            {
                plinthWithFavouriteItem = potentialPodiumIndexs[MonoProtoFramework.BaseGame.randgenerator.Next(potentialPodiumIndexs.Count)];
            }
            for (int i = 0; i < this.Podiums.Count; i++)
            {
                if (this.Podiums[i].stall.ItemToSell != -1 && i != plinthWithFavouriteItem && this.Podiums[i].stall.FlaggedInterest < this.Podiums[i].stall.quantity)
                {
                    if (!windowDisplayPreferred || Podiums[i].IsWindowDisplay())
                    {
                        potentialPodiumIndexs.Add(i);
                    }
                }
            }
            if (potentialPodiumIndexs.Count == 0)
            {
                // If window displays were preferred and none is eligible, the search reruns
                // without that preference.
                if (windowDisplayPreferred)
                {
                    return FindPodiumsToBrowse(lootable, false);
                }
                else
                {
                    GameStatePlayGame.log.AddEntry(LogEntryType.TRANSACTION_NO_ITEMS_OR_FLAGGED_INTEREST, (ushort)this.HomeID, int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue);
                    return orderedPodiumsToBrowse;
                }
            }
            // Two separate rolls: 20% gives a limit of 3; otherwise 30% gives 2. Overall that is 3
            // at 20%, 2 at 24% and 1 at 56%.
            if (MonoProtoFramework.BaseGame.randgenerator.Next(100) < 20)
            {
                listLimit = 3;
            }
            else if (MonoProtoFramework.BaseGame.randgenerator.Next(100) < 30)
            {
                listLimit = 2;
            }
            if (plinthWithFavouriteItem != -1)
            {
                if (MonoProtoFramework.BaseGame.randgenerator.Next(100) < 20)
                {
                    orderedPodiumsToBrowse.Add(Podiums[plinthWithFavouriteItem]);
                    potentialPodiumIndexs.Remove(plinthWithFavouriteItem);
                    listLimit--;
                }
            }
            while (listLimit > 0 && potentialPodiumIndexs.Count > 0)
            {
                int loot = MonoProtoFramework.BaseGame.randgenerator.Next(potentialPodiumIndexs.Count);
                orderedPodiumsToBrowse.Insert(0, Podiums[potentialPodiumIndexs[loot]]);
                potentialPodiumIndexs.RemoveAt(loot);
                listLimit--;
            }
            return orderedPodiumsToBrowse;
        }

        /// <summary>
        /// True when the region's active Craving trend names this exact item.
        /// </summary>
        private bool IsCraving(int itemID)
        {
            TrendEvent craving = GameStatePlayGame.saveData.ActiveEventList.GetTrendEventForHaven(GetRegionRep(), TrendType.Craving);
            return craving != null && craving.ID == itemID;
        }

        /// <summary>
        /// Each specialisation maps to a pickup type, or a filter for bakeries. A shop with no
        /// specialisation has no speciality items.
        /// </summary>
        private bool IsSpeciality(int itemToSell)
        {
            switch ((ShopSpecialisation)this.Specialisation)
            {
                case ShopSpecialisation.Fishmonger:
                    return LootManager.FullItemLookup[itemToSell].typeOfPickup == PickupType.FISH;
                case ShopSpecialisation.Bakery:
                    return Component_Inventory.MatchesFilter(LootManager.FullItemLookup[itemToSell], FilterForItems.BAKED_GOODS, false);
                case ShopSpecialisation.Greengrocer:
                    return LootManager.FullItemLookup[itemToSell].typeOfPickup == PickupType.FRUIT || LootManager.FullItemLookup[itemToSell].typeOfPickup == PickupType.VEG;
                case ShopSpecialisation.Herbalist:
                    return LootManager.FullItemLookup[itemToSell].typeOfPickup == PickupType.MADE_POWDER;
                case ShopSpecialisation.ExoticCures:
                    return LootManager.FullItemLookup[itemToSell].typeOfPickup == PickupType.MADE_CREAM;
                case ShopSpecialisation.PotionShop:
                    return LootManager.FullItemLookup[itemToSell].typeOfPickup == PickupType.MADE_POTION;
                case ShopSpecialisation.WeaponsStore:
                    return LootManager.FullItemLookup[itemToSell].typeOfPickup == PickupType.WEAPON;
                case ShopSpecialisation.ToolShop:
                    return LootManager.FullItemLookup[itemToSell].typeOfPickup == PickupType.TOOLS;
                case ShopSpecialisation.JewelryStore:
                    return LootManager.FullItemLookup[itemToSell].typeOfPickup == PickupType.MATERIALS;
            }
            return false;
        }

        /// <summary>
        /// The home region always counts. Another region counts when its position in the home
        /// region's unlock order is below RegionsUnlocked: with order [B, C] and RegionsUnlocked 1,
        /// B counts and C does not.
        /// </summary>
        internal bool IsRegionUnlocked(RegionRep regionToTest)
        {
            RegionRep regionOnMap = GameStatePlayGame.Overview.GetRegionForLevel(LevelID);
            if (regionToTest == regionOnMap)
            {
                return true;
            }
            if ((int)regionOnMap < GameStatePlayGame.shopBalance.regionUnlockOrder.Count &&
                this.shopStats.RegionsUnlocked > GameStatePlayGame.shopBalance.regionUnlockOrder[(int)regionOnMap].IndexOf(regionToTest))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 0 gives the home region and n gives the n-th entry of its unlock order (1-based); past
        /// the list, or for an unknown home region, the result is NONE.
        /// </summary>
        internal RegionRep GetRegionForUnlock(int regionunlock)
        {
            RegionRep regionOnMap = GameStatePlayGame.Overview.GetRegionForLevel(LevelID);
            if (regionunlock == 0)
            {
                return regionOnMap;
            }
            if ((int)regionOnMap < GameStatePlayGame.shopBalance.regionUnlockOrder.Count && regionunlock <= GameStatePlayGame.shopBalance.regionUnlockOrder[(int)regionOnMap].Count)
            {
                return GameStatePlayGame.shopBalance.regionUnlockOrder[(int)regionOnMap][regionunlock - 1];
            }
            return RegionRep.NONE;
        }

        /// <summary>
        /// Empties recent transactions, stock orders, all three larders, customer orders and
        /// workers. It then runs the daily accounting step, which may add a year row, and
        /// RefreshShopInfo without flagging rep changes. Reputation, past accounts and podiums are
        /// not touched.
        /// </summary>
        internal void ResetForPlayerOwned()
        {
            this.RecentTransactions.Clear();
            this.OrderedStock.Clear();
            this.Larder_BlacksmithOrders.Clear();
            this.Larder_CraftedShelf.Clear();
            this.Larder_Materials.Clear();
            this.CustomerOrders.Clear();
            this.Workers.Clear();
            this.UpdateAccountingDaily();
            this.RefreshShopInfo(false);
        }

        /// <summary>
        /// Adds one unit at the given rating to the chosen larder; TryToAddOneItem's result is not
        /// passed back.
        /// </summary>
        internal void AddStock(StockType stocktype, int uid, int starRating = 1)
        {
            switch (stocktype)
            {
                case StockType.Shelf:
                    this.Larder_CraftedShelf.TryToAddOneItem(uid, starRating);
                    break;
                case StockType.Order:
                    this.Larder_BlacksmithOrders.TryToAddOneItem(uid, starRating);
                    break;
                case StockType.Material:
                    this.Larder_Materials.TryToAddOneItem(uid, starRating);
                    break;
            }
        }

        /// <summary>
        /// Stock without a list named goes with the materials.
        /// </summary>
        internal void AddStock(int uid, int starRating = 1)
        {
            AddStock(StockType.Material, uid, starRating);
        }

        internal bool UseOneStockItem(int itemid, int starrating)
        {
            return UseOneItemFromStockList(StockType.Material, itemid, starrating);
        }
        internal bool UseOneShelfItem(int itemid, int starrating)
        {
            return UseOneItemFromStockList(StockType.Shelf, itemid, starrating);
        }
        internal bool UseOneOrderItem(int itemid, int starrating)
        {
            return UseOneItemFromStockList(StockType.Order, itemid, starrating);
        }
        internal bool UseOneStockItem(int itemid)
        {
            return UseOneItemFromStockList(StockType.Material, itemid);
        }
        /// <summary>
        /// The optional rating is passed straight to the larder's RemoveOneItem, as null when the
        /// caller gave none.
        /// </summary>
        private bool UseOneItemFromStockList(StockType stocktype, int itemid, int? starRating = null)
        {
            switch (stocktype)
            {
                case StockType.Shelf:
                    return this.Larder_CraftedShelf.RemoveOneItem(itemid, starRating);
                case StockType.Order:
                    return this.Larder_BlacksmithOrders.RemoveOneItem(itemid, starRating);
                case StockType.Material:
                    return this.Larder_Materials.RemoveOneItem(itemid, starRating);
            }
            return false;
        }

        /// <summary>
        /// Chooses what a blacksmith crafter makes next and uses up its material. While some order
        /// is not covered by finished items, it first makes an uncovered order due in under 1 day,
        /// then one due in under 2, if its raw material is stocked. Otherwise it takes the
        /// materials larder's largest stack at its best rating and needs a mould the player owns.
        /// It prefers a mould with nothing on the shelf; failing that, any uncovered order with
        /// materials; failing that, a mould with fewer than 3 shelf items. Returns null when
        /// nothing qualifies.
        /// </summary>
        internal PickupableObject GetThingForCrafterToMake()
        {
            if (!this.HasCompletedOrders() && this.typeOfShop == ShopType.Blacksmith)
            {
                List<int> orders = this.GetPileOfOrderItems();
                for (int i = 0; i < this.CustomerOrders.Count; i++)
                {
                    if (orders.Contains(this.CustomerOrders[i].ItemID))
                    {
                        orders.Remove(this.CustomerOrders[i].ItemID);
                    }
                    else if (this.CustomerOrders[i].HasMaterialsInShop(this) && this.CustomerOrders[i].time.GetDaysLeft() < 1)
                    {
                        // The order path removes one raw material without naming a rating.
                        this.UseOneStockItem(CustomerOrder.GetRawMaterialInstance(this.CustomerOrders[i].ItemID).UniqueID);
                        return LootManager.GetNewPickupableBasedOnID(this.CustomerOrders[i].ItemID);
                    }
                }
                orders = this.GetPileOfOrderItems();
                for (int i = 0; i < this.CustomerOrders.Count; i++)
                {
                    if (orders.Contains(this.CustomerOrders[i].ItemID))
                    {
                        orders.Remove(this.CustomerOrders[i].ItemID);
                    }
                    else if (this.CustomerOrders[i].HasMaterialsInShop(this) && this.CustomerOrders[i].time.GetDaysLeft() < 2)
                    {
                        this.UseOneStockItem(CustomerOrder.GetRawMaterialInstance(this.CustomerOrders[i].ItemID).UniqueID);
                        return LootManager.GetNewPickupableBasedOnID(this.CustomerOrders[i].ItemID);
                    }
                }
            }
            if (this.HasAnyMaterialStocked())
            {
                int item = this.Larder_Materials.GetHighestStackItem();
                if (item == -1)
                {
                    return null;
                }
                int rating = this.Larder_Materials.GetHighestRating(item);
                List<PickupableObject> potentialResults = new List<PickupableObject>();
                int mouldFoundInShop = -1;
                // The loop keeps overwriting, so the last qualifying mould in the moulds list
                // wins.
                for (int i = 0; i < this.moulds.Count; i++)
                {
                    if (this.GetShelfCountForMould(this.moulds[i]) == 0 && GameStatePlayGame.player.Inventory.ContainsItemOfID(this.moulds[i]))
                    {
                        mouldFoundInShop = (int)this.moulds[i];
                    }
                }
                if (mouldFoundInShop == -1 || !GameStatePlayGame.player.Inventory.ContainsItemOfID(mouldFoundInShop))
                {
                    if (!this.HasCompletedOrders() && this.typeOfShop == ShopType.Blacksmith)
                    {
                        List<int> orders = this.GetPileOfOrderItems();
                        for (int i = 0; i < this.CustomerOrders.Count; i++)
                        {
                            if (orders.Contains(this.CustomerOrders[i].ItemID))
                            {
                                orders.Remove(this.CustomerOrders[i].ItemID);
                            }
                            else if (this.CustomerOrders[i].HasMaterialsInShop(this))
                            {
                                this.UseOneStockItem(CustomerOrder.GetRawMaterialInstance(this.CustomerOrders[i].ItemID).UniqueID);
                                return LootManager.GetNewPickupableBasedOnID(this.CustomerOrders[i].ItemID);
                            }
                        }
                    }
                    for (int i = 0; i < this.moulds.Count; i++)
                    {
                        if (this.GetShelfCountForMould(this.moulds[i]) < 3 && GameStatePlayGame.player.Inventory.ContainsItemOfID(this.moulds[i]))
                        {
                            mouldFoundInShop = (int)this.moulds[i];
                        }
                    }
                    if (mouldFoundInShop != -1)
                    {
                        this.Larder_Materials.RemoveOneItem(item, rating);
                        return this.AddItemToMakeIfMouldAvailable(item, mouldFoundInShop);
                    }
                }
                else
                {
                    this.Larder_Materials.RemoveOneItem(item, rating);
                    return this.AddItemToMakeIfMouldAvailable(item, mouldFoundInShop);
                }
            }
            return null;
        }

        /// <summary>
        /// Counts shelf units of crafted items whose recipe includes this mould.
        /// </summary>
        private int GetShelfCountForMould(ItemLookup mould)
        {
            int count = 0;
            List<int> contents = this.Larder_CraftedShelf.GetContents(FilterForItems.BLACKSMITH_CRAFTED);
            for (int i = 0; i < contents.Count; i++)
            {
                if (RecipeManager.DoesRecipeContain(contents[i], (int)mould))
                {
                    count += this.Larder_CraftedShelf.CountItems(contents[i]);
                }
            }
            return count;
        }

        /// <summary>
        /// Looks up the recipe for ore plus mould, but only while the player holds the mould;
        /// returns null otherwise or when no recipe matches.
        /// </summary>
        private PickupableObject AddItemToMakeIfMouldAvailable(int oreID, int mouldID)
        {
            if (GameStatePlayGame.player.Inventory.ContainsItemOfID(mouldID))
            {
                PickupableObject itemResult = RecipeManager.CheckForMix(new List<int>
                {
                    oreID,
                    mouldID
                });
                if (itemResult != null)
                {
                    return itemResult;
                }
            }
            return null;
        }

        /// <summary>
        /// A multiset check: true only when each order can take a distinct finished item from the
        /// pile. Pile {A} with orders A, A gives false, and no orders gives true.
        /// </summary>
        private bool HasCompletedOrders()
        {
            List<int> pileContents = this.GetPileOfOrderItems();
            for (int i = 0; i < this.CustomerOrders.Count; i++)
            {
                if (pileContents.Contains(this.CustomerOrders[i].ItemID))
                {
                    pileContents.Remove(this.CustomerOrders[i].ItemID);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when some order for this item is still uncovered once earlier orders have taken
        /// their pile items.
        /// </summary>
        internal bool NeedItemForOrder(int madeitemID)
        {
            List<int> pileContents = this.GetPileOfOrderItems();
            for (int i = 0; i < this.CustomerOrders.Count; i++)
            {
                if (pileContents.Contains(this.CustomerOrders[i].ItemID))
                {
                    pileContents.Remove(this.CustomerOrders[i].ItemID);
                }
                else if (madeitemID == this.CustomerOrders[i].ItemID)
                {
                    return true;
                }
            }
            return false;
        }

        internal bool HasAnyMaterialStocked()
        {
            return !this.Larder_Materials.IsCompletelyEmpty();
        }

        /// <summary>
        /// Rates a craft by (accuracy + strength) / 2 with integer division. 1–5 risks a 10% break,
        /// 6–10 a 1% break, and both otherwise give 1 star. 11–15 gives 1 or 2 stars, and 16–20
        /// gives 3 or 4. Accuracy 13 and strength 8 average to 10, a 1% risk. Averages outside 1–20
        /// leave the rating as it was. A broken item comes back null, and the talk component, when
        /// given, announces it.
        /// </summary>
        internal PickupableObject HandleBlacksmithCraftingEnd(PickupableObject makingthis, int accuracy, int strength, Component_Talk talk)
        {
            int techniqueResult = (accuracy + strength) / 2;
            switch (techniqueResult)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    // Accident chance (10%)
                    if (MonoProtoFramework.BaseGame.randgenerator.Next(100) < 10)
                    {
                        if (talk != null)
                        {
                            talk.AddDialogue(TextManager.Get("SimCraftingBlacksmithBroke"));
                        }
                        makingthis = null;
                    }
                    // 1 star quality.
                    else
                    {
                        makingthis.StarRating = 1;
                    }
                    break;
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    // Accident chance (1%)
                    if (MonoProtoFramework.BaseGame.randgenerator.Next(100) < 1)
                    {
                        if (talk != null)
                        {
                            talk.AddDialogue(TextManager.Get("SimCraftingBlacksmithBroke"));
                        }
                        makingthis = null;
                    }
                    // 1 star quality.
                    else
                    {
                        makingthis.StarRating = MonoProtoFramework.BaseGame.randgenerator.Next(1, 2);
                    }
                    break;
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    // 1 or 2 star quality.
                    makingthis.StarRating = MonoProtoFramework.BaseGame.randgenerator.Next(1, 3);
                    break;
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                    // 3 or 4 star quality.
                    makingthis.StarRating = MonoProtoFramework.BaseGame.randgenerator.Next(3, 5);
                    break;
            }
            return makingthis;
        }

        /// <summary>
        /// Gives each unlocked region that still has zero presence a starting share, then
        /// normalises. With n = RegionsUnlocked + 1 and total T, the share is (T/n)/(1 − 1/n) =
        /// T/(n − 1). For RegionsUnlocked 2 and T 100 that is 50, which after normalising holds a
        /// third of 150, that is 1/n, when one region is new.
        /// </summary>
        internal void AdjustRepPresenceForPotentialNewUnlock()
        {
            int currentTotal = 0;
            // Make sure we add up the right amount.
            for (int i = 0; i < this.RegionPresence.Length; i++)
            {
                currentTotal += this.RegionPresence[i];
            }
            for (int i = 0; i < this.RegionPresence.Length; i++)
            {
                if (IsRegionUnlocked((RegionRep)i) && this.RegionPresence[i] == 0)
                {
                    this.RegionPresence[i] = (int)(((1 / (double)(shopStats.RegionsUnlocked + 1)) * currentTotal) / (1 - (1 / (double)(shopStats.RegionsUnlocked + 1))));
                }
            }
            NormaliseRegionPresence();
        }

        /// <summary>
        /// Setting the flag makes HasActiveWorker false, so HandleStaff removes both staff NPCs and
        /// the sign closes unless it was opened by hand.
        /// </summary>
        internal void TurnOffWorkerForDay()
        {
            workerDisabledForDay = true;
            HandleStaff();
            AdjustSignForOpenHours();
        }

        internal InteractableObject FindAnyPodium()
        {
            if (this.Podiums.Count > 0)
            {
                // Any plinth, pet plinths included, chosen at random; null when there are none.
                return Podiums[MonoProtoFramework.BaseGame.randgenerator.Next(this.Podiums.Count)];
            }
            return null;
        }

        internal bool IsWorkerWorking(int uniqueID)
        {
            // False outside opening hours and for ID 0; otherwise checks today's rota at the
            // current hour.
            if (!this.IsInOpeningHours() || uniqueID == 0)
            {
                return false;
            }
            return this.IsWorkerWorking(uniqueID, GameStatePlayGame.TimeOfDay);
        }

        internal bool IsWorkerWorking(int npcID, int hour)
        {
            return this.shopRota[GetDayForRota()].IsWorkerWorking(npcID, hour);
        }

        internal int GetMapSprite()
        {
            // One fixed map sprite ID per shop type; unknown types reuse the blacksmith's.
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return 23094;
                case ShopType.Apothecary:
                    return 23096;
                case ShopType.Inn:
                    return 23097;
                case ShopType.GoodsStore:
                    return 23095;
                default:
                    return 23094;
            }
        }

        internal bool CanHaveSecondWorker()
        {
            return typeOfShop == ShopType.Blacksmith;
        }

        internal CustomerOrder GetShopperApothOrder()
        {
            // A blank order marked as a crafting patient, with no ailment set.
            CustomerOrder order = new CustomerOrder();
            order.patientType = PatientType.CRAFT;
            return order;
        }

        /// <summary>
        /// For apothecaries the ailment is either random from the balance data or, once after
        /// forceMalady was set, a malady for this shop. The flag is cleared so only the next order
        /// is forced. Other shop types get a blank order.
        /// </summary>
        internal CustomerOrder SetupOrderForApothShop()
        {
            CustomerOrder order = new CustomerOrder();
            if (typeOfShop == ShopType.Apothecary)
            {
                if (!this.forceMalady)
                {
                    GameStatePlayGame.shopBalance.GetRandomAilmentForShop(this, order);

                }
                else
                {
                    order.patientType = PatientType.MALADY;
                    order.AilmentID = GameStatePlayGame.ApothAilmentManager.GetMaladyForShop(this);
                    forceMalady = false;
                }
            }
            return order;
        }

        /// <summary>
        /// Checks only the materials larder, at the stock's exact rating.
        /// </summary>
        internal bool HasItemInStock(Stock item)
        {
            return Larder_Materials.CountItems(item.UID, item.StarRating) > 0;
        }

        /// <summary>
        /// A new list with the shelf first and the materials larder second.
        /// </summary>
        internal List<NewLarder> GetApothInventoryExtras()
        {
            List<NewLarder> ret = new List<NewLarder>();
            ret.Add(Larder_CraftedShelf);
            ret.Add(Larder_Materials);
            return ret;
        }

        /// <summary>
        /// A trade request always gets SELLER. Without a serving order the customer is taken to
        /// have gone (VANISHED). Otherwise the ailment decides.
        /// </summary>
        internal ApothWorkerChoice GetWorkerChoiceForCustomer()
        {
            if (shopData.CurrentCustomerRequest == CustomerRequest.GS_TRADEITEM)
            {
                return ApothWorkerChoice.SELLER;
            }
            if (this.ShopData.currentlyServingOrder == null)
            {
                return ApothWorkerChoice.VANISHED;
            }
            return GetWorkerChoiceForCustomer(shopData.currentlyServingOrder.AilmentID);
        }
        internal ApothWorkerChoice GetWorkerChoiceForCustomer(int ailment)
        {
            // A stocked cure wins over crafting, and crafting wins over a placebo.
            if (GetCureInStock(ailment))
            {
                return ApothWorkerChoice.STORED;
            }
            if (CanMakeCure(ailment))
            {
                return ApothWorkerChoice.CRAFT;
            }
            return ApothWorkerChoice.PLACEBO;
        }

        // This is literally us faking craft a potion in our minds without using time/resources.
        private bool CanMakeCure(int ailmentID)
        {
            // If we're asked for an ailment that doesn't exist, we don't know what to do!
            if (!GameStatePlayGame.ApothAilmentManager.AilmentLookup.ContainsKey(ailmentID))
            {
                return false;
            }
            // A malady needs every one of its cure traits covered by stocked materials, each
            // matching trait struck off once. Any other ailment needs just one stocked material
            // with any of its cure traits. An unknown ailment ID can never be made.
            bool isMalady = GameStatePlayGame.ApothAilmentManager.AilmentLookup[ailmentID].IsMalady;
            List<ItemTrait> traitQuest = new List<ItemTrait>();
            traitQuest.AddRange(GameStatePlayGame.ApothAilmentManager.AilmentLookup[ailmentID].CureTraits);
            List<int> stock = Larder_Materials.GetContents(FilterForItems.ANY);
            for (int i = 0; i < stock.Count; i++)
            {
                ItemTraitDetails traitInfo = ItemTraitManager.GetTraitInfoForItem(stock[i]);
                if (traitInfo != null)
                {
                    for (int j = 0; j < traitInfo.itemTraits.Count; j++)
                    {
                        if (isMalady)
                        {
                            if (traitQuest.Contains(traitInfo.itemTraits[j]))
                            {
                                traitQuest.Remove(traitInfo.itemTraits[j]);
                            }
                        }
                        else if (GameStatePlayGame.ApothAilmentManager.AilmentLookup[ailmentID].CureTraits.Contains(traitInfo.itemTraits[j]))
                        {
                            return true;
                        }
                    }
                }
            }
            // Remove strikes off one trait at a time, so a cure trait listed twice needs two
            // matches.
            if (traitQuest.Count == 0 && isMalady)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the shelf holds a cure for this ailment whose quality is not FailedCure.
        /// </summary>
        private bool GetCureInStock(int ailmentID)
        {
            List<int> stock = Larder_CraftedShelf.GetContents(FilterForItems.APOTH_RESULTS);
            for (int i = 0; i < stock.Count; i++)
            {
                if (GameStatePlayGame.ApothRecipeManager.GetAilmentBasedOnItem(stock[i]) == ailmentID
                    && GameStatePlayGame.ApothRecipeManager.GetCureQuality(stock[i]) != ApothResult.FailedCure)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes from the materials larder the items that supply the ailment's cure traits, one
        /// unit each at its best rating. It stops when every trait is covered or three items are
        /// used. The mix result is computed for the ailment's correct cure type. The star rating is
        /// the truncated average of the used ratings, 3, 2 and 2 giving 2, and is then adjusted for
        /// worker stats. Returns the stock used, with the result and process in the out parameters.
        /// </summary>
        internal List<Stock> GrabCraftingMaterialsFromStock(int intelligence, int ailment, out PickupableObject makingthis, out SimOrder_CureCrafter.CraftingProcess craftingProcess)
        {
            List<Stock> usedStock = new List<Stock>();
            ApothCustomMix customMix = new ApothCustomMix();
            List<ItemTrait> traitQuest = new List<ItemTrait>();
            traitQuest.AddRange(GameStatePlayGame.ApothAilmentManager.AilmentLookup[ailment].CureTraits);
            List<int> stock = Larder_Materials.GetContents(FilterForItems.ANY);
            for (int i = 0; i < stock.Count; i++)
            {
                int item = stock[i];
                ItemTraitDetails traitInfo = ItemTraitManager.GetTraitInfoForItem(item);
                if (traitInfo != null)
                {
                    for (int j = 0; j < traitInfo.itemTraits.Count; j++)
                    {
                        if (traitQuest.Contains(traitInfo.itemTraits[j]))
                        {
                            traitQuest.Remove(traitInfo.itemTraits[j]);
                            if (!customMix.ItemsList.Contains(item))
                            {
                                customMix.ItemsList.Add(item);
                                int rating = Larder_Materials.GetHighestRating(item);
                                usedStock.Add(new Stock { Count = 1, StarRating = rating, UID = item });
                                UseOneStockItem(item, rating);
                            }
                        }
                    }
                    // The stop check comes after each item's trait loop, so one item may cover
                    // several traits before it runs.
                    if (traitQuest.Count == 0 || usedStock.Count == 3)
                    {
                        break;
                    }
                }
            }
            customMix.CalculateResult(ailment, -1, customMix.ConvertCureToStation(GameStatePlayGame.ApothAilmentManager.AilmentLookup[ailment].correctCureType));
            craftingProcess = ConvertCureTypeToProcess(GameStatePlayGame.ApothAilmentManager.AilmentLookup[ailment].correctCureType);
            makingthis = LootManager.GetNewPickupableBasedOnID(customMix.resultItemID);
            int ratingtotal = 0;
            for (int i = 0; i < usedStock.Count; i++)
            {
                ratingtotal += usedStock[i].StarRating;
            }
            // With no stock used, the average is 0; the worker adjustment then raises it to 1.
            int avgrating = (int)(ratingtotal / (float)Math.Max(1, usedStock.Count));
            makingthis.StarRating = avgrating;
            makingthis.StarRating = AdjustCureStarRatingForWorkerStats(makingthis.StarRating);
            return usedStock;

        }

        /// <summary>
        /// Needs a counter worker on duty, since GetCurrentWorker() is dereferenced. The factor is
        /// 1 − (intelligence + constitution)/40 × 0.05, then the result is truncated with a floor
        /// of 1. A sum of 20 gives 0.975, so 3 stars become 2.925, then 2.
        /// </summary>
        private int AdjustCureStarRatingForWorkerStats(int starRating)
        {
            int sum = GetCurrentWorker().GetIntelligence() + GetCurrentWorker().GetConstitution();
            float dropPerSum = 1f - (sum / 40f) * 0.05f;
            return Math.Max(1, (int)(starRating * dropPerSum));
        }

        /// <summary>
        /// Potion is also the result for any cure type not listed.
        /// </summary>
        private SimOrder_CureCrafter.CraftingProcess ConvertCureTypeToProcess(CureType correctCureType)
        {
            switch (correctCureType)
            {
                case CureType.Powder:
                    return SimOrder_CureCrafter.CraftingProcess.POWDER;
                case CureType.Cream:
                    return SimOrder_CureCrafter.CraftingProcess.CREAM;
                case CureType.Potion:
                    return SimOrder_CureCrafter.CraftingProcess.POTION;
            }
            return SimOrder_CureCrafter.CraftingProcess.POTION;
        }

        internal ShopTransaction UseStoredForPatient()
        {
            return UseStoredForPatient(shopData.currentlyServingOrder.AilmentID);
        }

        /// <summary>
        /// Takes the first shelf cure for the ailment whose quality ranks below FailedCure in enum
        /// order. It uses one unit at that cure's best rating and returns a transaction priced at
        /// its sell value, with rep from the recipe manager. Returns null when nothing qualifies.
        /// </summary>
        internal ShopTransaction UseStoredForPatient(int ailment)
        {
            ApothResult  quality = ApothResult.FailedCure;
            int foundCure = -1;
            int foundrating = 1;
            List<int> stock = Larder_CraftedShelf.GetContents(FilterForItems.APOTH_RESULTS);
            for (int i = 0; i < stock.Count; i++)
            {
                if (GameStatePlayGame.ApothRecipeManager.GetAilmentBasedOnItem(stock[i]) == ailment
                    && (int)GameStatePlayGame.ApothRecipeManager.GetCureQuality(stock[i]) < (int)quality)
                {
                    quality = GameStatePlayGame.ApothRecipeManager.GetCureQuality(stock[i]);
                    foundCure = stock[i];
                    foundrating = Larder_CraftedShelf.GetHighestRating(stock[i]);
                    break;
                }
            }
            if (foundCure != -1)
            {
                UseOneItemFromStockList(StockType.Shelf, foundCure, foundrating);
                return CreateApothTransaction(ailment, (int)quality, LootManager.FullItemLookup[foundCure].GetMoneyToSell(foundrating), GameStatePlayGame.ApothRecipeManager.GetCureRep(foundCure, (ShopSpecialisation)Specialisation, true, foundrating));
            }
            return null;
        }

        /// <summary>
        /// The placebo fails 25% of the time with the People Person perk and 50% without. A failure
        /// earns nothing and loses ApothPlaceboRep; a success charges ApothPlaceboCost and gains
        /// the same rep. Both book cure type 4 and set OnCompleteReactionTag.
        /// </summary>
        public void HandlePlacebo(CustomerOrder order)
        {
            order.Accepted = true;
            if (this.HasPeoplePersonShopPerk() && MonoProtoFramework.BaseGame.randgenerator.Next(100) < 25 ||
                !this.HasPeoplePersonShopPerk() && MonoProtoFramework.BaseGame.randgenerator.Next(100) < 50)
            {
                order.OnCompleteReactionTag = "PATIENT_PLACEBO_FAIL";
                this.AddApothecaryTransaction(order.AilmentID, 4, 0, -GameStatePlayGame.balance.ApothPlaceboRep, order.CustomerID);
            }
            else
            {
                order.OnCompleteReactionTag = "PATIENT_PLACEBO";
                this.AddApothecaryTransaction(order.AilmentID, 4, GameStatePlayGame.balance.ApothPlaceboCost, GameStatePlayGame.balance.ApothPlaceboRep, order.CustomerID);
            }
        }

        /// <summary>
        /// Same odds as HandlePlacebo, using the blacksmith placebo balance values and item code
        /// -9; the reaction tag is the same either way.
        /// </summary>
        public void HandleBlacksmithBrowserPlacebo(CustomerOrder order)
        {
            order.Accepted = true;
            order.OnCompleteReactionTag = "BLACKSMITH_PLACEBO";
            if (this.HasPeoplePersonShopPerk() && MonoProtoFramework.BaseGame.randgenerator.Next(100) < 25 ||
                !this.HasPeoplePersonShopPerk() && MonoProtoFramework.BaseGame.randgenerator.Next(100) < 50)
            {
                ProcessTransaction(new ShopTransaction
                {
                    rep = -GameStatePlayGame.balance.BSPlaceboRep,
                    item = -9,
                    price = 0,
                    quantity = 1
                }, order.CustomerID);
            }
            else
            {
                ProcessTransaction(new ShopTransaction
                {
                    rep = GameStatePlayGame.balance.BSPlaceboRep,
                    item = -9,
                    price = GameStatePlayGame.balance.BSPlaceboCost,
                    quantity = 1
                }, order.CustomerID);
            }
        }

        /// <summary>
        /// Needs the Lode3 perk. It keeps the best rating seen since the last new day, clamped to
        /// 1–5, for HandleNewDay to use, and logs each rise.
        /// </summary>
        internal void RaiseLodeItemRating(int rating)
        {
            if (HasLode3Perk() && rating > this.NextLodeItemRating)
            {
                this.NextLodeItemRating = MathHelper.Clamp(rating, 1, 5);
                GameStatePlayGame.log.AddEntry(LogEntryType.SHOP_PERK_TRIGGERED, 23, this.HomeID, rating, int.MaxValue, int.MaxValue);
            }
        }

		/// <summary>
		/// Debug panel. It shows the name, open state and world level. &lt; lowers WorldRepLevel
		/// (never below 1) and &gt; raises it, and both rebuild the spawner. Save writes a copy of
		/// the current spawner into the balance slot for that level and saves the balance data.
		/// </summary>
		internal void DrawSpawnerDebug(BaseGame game, ref int ypos)
		{
			game.DrawStyledString(Name + " " + (Open ? "OPEN" : "CLOSED"), new Vector2(10f, ypos), (Open ? TextStyleEnum.HEADER_TEXT : TextStyleEnum.BUTTON_WHITE), MonoProtoFramework.GUI.TextAlignment.LEFT);
			game.DrawStyledString("REP LEVEL: " + shopStats.WorldRepLevel, new Vector2(350, ypos), TextStyleEnum.HEADER_TEXT, MonoProtoFramework.GUI.TextAlignment.LEFT);
			// The level is checked before it is lowered, so InitSpawner's WorldRepLevel - 1 index
			// stays at 0 or above.
			if (game.DrawStringInBox("<", new Vector2(500, ypos), Color.White, Color.Black, 2, null) && GameStatePlayGame.IsPrimaryMouseButtonClicked() && shopStats.WorldRepLevel > 1)
			{
				shopStats.WorldRepLevel--;
				InitSpawner();
			}
			if (game.DrawStringInBox(">", new Vector2(540, ypos), Color.White, Color.Black, 2, null) && GameStatePlayGame.IsPrimaryMouseButtonClicked())
			{
				shopStats.WorldRepLevel++;
				InitSpawner();
			}
			if (game.DrawStringInBox("Save", new Vector2(600, ypos), Color.White, Color.Black, 2, null) && GameStatePlayGame.IsPrimaryMouseButtonClicked())
			{
				switch (typeOfShop)
				{
					case ShopType.Blacksmith:
						GameStatePlayGame.shopBalance.worldRepBlacksmithLevels[Math.Min(shopStats.WorldRepLevel - 1, GameStatePlayGame.shopBalance.worldRepBlacksmithLevels.Count - 1)].shopSpawner = this.spawner.CreateCopy();
						break;
					case ShopType.Apothecary:
						GameStatePlayGame.shopBalance.worldRepApothLevels[Math.Min(shopStats.WorldRepLevel - 1, GameStatePlayGame.shopBalance.worldRepApothLevels.Count - 1)].shopSpawner = this.spawner.CreateCopy();
						break;
					case ShopType.GoodsStore:
						GameStatePlayGame.shopBalance.worldRepGoodStoreLevels[Math.Min(shopStats.WorldRepLevel - 1, GameStatePlayGame.shopBalance.worldRepGoodStoreLevels.Count - 1)].shopSpawner = this.spawner.CreateCopy();
						break;
				}
				GameStatePlayGame.shopBalance.Save();
			}
			ypos += 20;
			spawner.DrawDebug(game, ref ypos, this);
			ypos += 20;
		}

		/// <summary>
		/// Lists what the shop offers for sale. Blacksmiths list the home's moulds, plus a key for
		/// home 9, and ten ore: five 1-star, four 2-star, one 3-star. Apothecaries list every entry
		/// of the sale loot table. Goods stores list each plinth's item at its quality, repeated as
		/// many times as the quality value.
		/// </summary>
		internal List<PickupableObject> GetBuyShopContents()
        {
            List<PickupableObject> list = new List<PickupableObject>();
            ShopType shopType = this.typeOfShop;
            switch (shopType)
            {
                case ShopType.Blacksmith:
                    {
                        if (HomeID == 9)
                        {
                            list.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Sickle_Mould, 1));
                            list.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Shovel_Mould, 1));
                            list.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Blue_Mine_Key, 1));
                        }
                        else if (HomeID == 29)
                        {
                            list.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Sword_Mould, 1));
                            list.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Bucket_Mould, 1));
                            list.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Decorative_Mould, 1));
                        }
                        else if (HomeID == 42)
                        {
                            list.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Utensils_Mould, 1));
                            list.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Charm_Mould, 1));
                            list.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Ward_Mould, 1));
                        }
                        else if (HomeID == 50)
                        {
                            list.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Jewellery_Mould, 1));
                            list.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Hammer_Mould, 1));
                        }

                        for (int i = 0; i < 5; i++)
                        {
                            list.Add(LootManager.GetNewPickupableBasedOnID(GetOreTypeForShop(), 1));
                        }
                        for (int i = 0; i < 4; i++)
                        {
                            list.Add(LootManager.GetNewPickupableBasedOnID(GetOreTypeForShop(), 2));
                        }
                        for (int i = 0; i < 1; i++)
                        {
                            list.Add(LootManager.GetNewPickupableBasedOnID(GetOreTypeForShop(), 3));
                        }
                        break;
                    }
                case ShopType.Apothecary:
                    {
                        for (int i = 0; i < LootManager.LootTables[this.ShopData.ShopSaleLoottable].Count; i++)
                        {
                            list.Add(new PickupableObject((ItemLookup)LootManager.LootTables[this.ShopData.ShopSaleLoottable].GetLootAtPosition(i)));
                        }
                        break;
                    }
                case ShopType.GoodsStore:
                    {
                        for (int i = 0; i < PodiumList.Count; i++)
                        {
                            for (int j = 0; j < PodiumList[i].stall.quality; j++)
                            {
                                if (PodiumList[i].stall.ItemToSell != -1)
                                {
                                    list.Add(LootManager.GetNewPickupableBasedOnID(PodiumList[i].stall.ItemToSell, PodiumList[i].stall.quality));
                                }
                            }
                        }
                        break;
                    }
            }
            return list;
        }

        /// <summary>
        /// The shop is added to ShopsOwned and OwnedShops before ResetForPlayerOwned runs.
        /// GetShopPrice is charged, at half price when a matching notice-board task is open, and a
        /// message announces the purchase. Starter stock follows: blacksmiths get the home's moulds
        /// and ten ore (five 1-star, four 2-star, one 3-star), and apothecaries get each sale
        /// loot-table item at the table's star rating.
        /// </summary>
        public void BuyShop()
        {
            if (this.typeOfShop == ShopType.GoodsStore)
            {
                this.PrepForSale();
            }
            GameStatePlayGame.saveData.PlayerData.ShopsOwned.Add(this.HomeID);
            GameStatePlayGame.player.OwnedShops.Add(this);
            GameStatePlayGame.player.ChangeBrass(-this.GetShopPrice());
            GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Add(PlayerEntity.GetShopBookToShow(this));

			GlobalMessageService.SendMessage<BuyShopMessage>(new BuyShopMessage(this));

			if (this.typeOfShop == ShopType.Apothecary)
            {
                GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Add(74);
                GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Add(75);
                GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Add(76);
                GameStatePlayGame.saveData.PlayerData.PickedUpBooks.Add(77);
            }
            GameStatePlayGame.player.ShopBought = this.HomeID;
            // Only the first shop bought adds the extra letter and the first-shop heading.
            if (GameStatePlayGame.player.OwnedShops.Count == 1)
            {
                ScreenBannerManager.SetupTextToDisplay(BannerType.Large, TextManager.Get("BuyFirstShopHeading"), TextManager.Get("BuyShopDetail"), -1d);
                GameStatePlayGame.player.ui_Mailbox.AddLetter(PlayerLetterType.TinkerShopBuy);
            }
            else
            {
                ScreenBannerManager.SetupTextToDisplay(BannerType.Large, TextManager.Get("BuyAnotherShopHeading"), TextManager.Get("BuyShopDetail"), -1d);
            }
            this.ResetForPlayerOwned();
            ToggleStoreClosed();
            if (typeOfShop == ShopType.Blacksmith)
            {
                MonoProtoFramework.SoundManager.Play("BlacksmithBoughtStinger");
                int oretype = this.GetOreTypeForShop();
                if (HomeID == 9)
                {
                    GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(ItemLookup.Sickle_Mould);
                    GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(ItemLookup.Shovel_Mould);
                    GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(ItemLookup.Blue_Mine_Key);
                }
                else if (HomeID == 29)
                {
                    GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(ItemLookup.Sword_Mould);
                    GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(ItemLookup.Bucket_Mould);
                }
                else if (HomeID == 42)
                {
                    GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(ItemLookup.Jewellery_Mould);
                    GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(ItemLookup.Ward_Mould);
                }
                else if (HomeID == 50)
                {
                    GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(ItemLookup.Decorative_Mould);
                    GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(ItemLookup.Utensils_Mould);
                    GameStatePlayGame.player.Inventory.GivePlayerItemIfNotAcquired(ItemLookup.Hammer_Mould);
                }
                this.AddStock(Shop.StockType.Material, oretype, 1);
                this.AddStock(Shop.StockType.Material, oretype, 1);
                this.AddStock(Shop.StockType.Material, oretype, 1);
                this.AddStock(Shop.StockType.Material, oretype, 1);
                this.AddStock(Shop.StockType.Material, oretype, 1);
                this.AddStock(Shop.StockType.Material, oretype, 2);
                this.AddStock(Shop.StockType.Material, oretype, 2);
                this.AddStock(Shop.StockType.Material, oretype, 2);
                this.AddStock(Shop.StockType.Material, oretype, 2);
                this.AddStock(Shop.StockType.Material, oretype, 3);
            }
            else if (typeOfShop == ShopType.Apothecary)
            {
                for (int i = 0; i < LootManager.LootTables[this.ShopData.ShopSaleLoottable].Count; i++)
                {
                    AddStock(Shop.StockType.Material, LootManager.LootTables[this.ShopData.ShopSaleLoottable].GetLootAtPosition(i), LootManager.LootTables[this.ShopData.ShopSaleLoottable].GetStarRating());
                }
            }
            else if (typeOfShop == ShopType.GoodsStore)
            {
                MonoProtoFramework.SoundManager.Play("GoodStoreBoughtStinger");
            }
        }


        /// <summary>
        /// Removes the first worker with this ID, every order placed by this sim, and the ID from
        /// every rota day.
        /// </summary>
        internal void HandleNPCDied(int npcID)
        {
            for (int i = 0; i < Workers.Count; i++)
            {
                if (Workers[i].UID == npcID)
                {
                    Workers.RemoveAt(i);
                    break;
                }
            }
            for (int i = this.CustomerOrders.Count - 1; i >= 0; i--)
            {
                if (this.CustomerOrders[i].CustomerID == npcID)
                {
                    this.CustomerOrders.RemoveAt(i);
                }
            }
            for (int rotaSlots = 0; rotaSlots < this.shopRota.Length; rotaSlots++)
            {
                this.shopRota[rotaSlots].RemoveWorker(npcID);
            }
        }

        /// <summary>
        /// Moves the old ShelfPile and OrderPile lists into the shelf and orders larders, then sets
        /// both lists to null, so a second call does nothing.
        /// </summary>
        internal void ConvertOldShopPiles()
        {
            if (this.ShelfPile != null)
            {
                for (int i = 0; i < ShelfPile.Count; i++)
                {
                    AddStock(StockType.Shelf, ShelfPile[i].UniqueID, ShelfPile[i].StarRating);
                }
                this.ShelfPile = null;
            }
            if (this.OrderPile != null)
            {
                for (int i = 0; i < OrderPile.Count; i++)
                {
                    AddStock(StockType.Order, OrderPile[i].UniqueID, OrderPile[i].StarRating);
                }
                this.OrderPile = null;
            }
        }

        public bool IsInCurrentLevel()
        {
            return GameStatePlayGame.GetCurrentMapID() == this.LevelID;
        }

        /// <summary>
        /// Sold out when no stall reports an item to sell; podiums without a stall are skipped.
        /// </summary>
        public bool IsGoodStoreSoldOut()
        {
            foreach (InteractableObject item in this.Podiums)
            {
                if (item.stall != null && item.stall.HasItemToSell)
                {
                    return false;
                }
            }
            return true;
        }



        public string Name;
        /// <summary>
        /// Key for ownership (ShopsOwned), map objects found by FindInteractableOfTypeForHomeID,
        /// and ShopData; -1 until it is assigned.
        /// </summary>
        public int HomeID = -1;
        public int LevelID;
        /// <summary>
        /// Index into LootManager.LootTables for plinth stock and the daily wanted item.
        /// HandleNewDay range-checks it before use, but PopulatePodiums indexes the table directly.
        /// </summary>
        public int LootTableID = 9;
        public int RemainingFundsForDay = 25;

        public ShopType typeOfShop;
        public int ShopPrice = 500;
        public AccountBalance[] currentWeek = new AccountBalance[7];
        public AccountBalance[] currentSeason = new AccountBalance[14];
        public AccountBalance[] currentSeasonWeek = new AccountBalance[2];
        /// <summary>
        /// One row per year, the last being the current year; the daily booking methods add to that
        /// last row.
        /// </summary>
        public List<AccountBalance> years = new List<AccountBalance>();
        public List<ShopTransaction> RecentTransactions = new List<ShopTransaction>();
        /// <summary>
        /// Stored as int and cast to ShopSpecialisation wherever it is read; 0 is treated as no
        /// specialisation.
        /// </summary>
        public int Specialisation;
        public ShopHourRota[] shopRota = new ShopHourRota[7];
        public int LodeItemID = -1;
        /// <summary>
        /// Rating shown at the lode today. NextLodeItemRating builds up during the day and replaces
        /// it on the next HandleNewDay.
        /// </summary>
        public int LodeItemRating = 1;
        public int NextLodeItemRating = 1;
        /// <summary>
        /// Indexed by RegionRep value and rescaled by NormaliseRegionPresence.
        /// </summary>
        public int[] RegionPresence = new int[10];

        /// <summary>
        /// Shelf stock for browsers; orders larder for items set aside for customer orders;
        /// materials for raw stock and goods-store stock.
        /// </summary>
        public NewLarder Larder_CraftedShelf = new NewLarder();
        public NewLarder Larder_BlacksmithOrders = new NewLarder();
        public NewLarder Larder_Materials = new NewLarder();

        public List<StockOrder> OrderedStock = new List<StockOrder>();

        [XmlIgnore]
        public bool Open;
        [XmlIgnore]
        public bool GoodStorePlayerTrial;
        public ShopMail LastWeekShopMail;
        public long ShopReputation;
        public List<Stock> ShelfItems;
        public List<Stock> OrderItems;
        public List<Stock> InStock;
        /// <summary>
        /// Date after which the next specialisation debuff may come; null until the first one.
        /// </summary>
        public IngameTime LastDayAppliedSpecialisationDebuff;
        /// <summary>
        /// Old pile lists, read only by SortPiles and ConvertOldShopPiles.
        /// </summary>
        public List<PickupableObject> OrderPile;
        public List<PickupableObject> ShelfPile;
        public List<Employee> Workers = new List<Employee>();
        public List<CustomerOrder> CustomerOrders = new List<CustomerOrder>();
        [XmlIgnore]
        public List<DrinkOrder> DrinkOrders = new List<DrinkOrder>();
        [XmlIgnore]
        public List<InteractableObject> Kegs = new List<InteractableObject>();
        [XmlIgnore]
        public List<InteractableObject> PodiumList
        {
            get
            {
                return this.Podiums;
            }
        }
        internal void HandleSellerDeclined()
        {
            // Marks the order now being served as declined; ShopData must be available.
            this.ShopData.currentlyServingOrder.Declined = true;
        }

        private List<InteractableObject> Podiums = new List<InteractableObject>();
        public MonoProtoFramework.SerializableDictionary<int, int> LastSetPrice = new MonoProtoFramework.SerializableDictionary<int, int>();


        internal bool ShouldBarter()
        {
            // 50% chance, or always while the static BarterGuarantee is set.
            return MonoProtoFramework.BaseGame.randgenerator.Next(100) < 50 || Shop.BarterGuarantee;
        }

        /// <summary>
        /// Returns ShopPrice, halved when an incomplete notice-board buy-shop task marked
        /// IsHalfPrice names this HomeID: 500 becomes 250.
        /// </summary>
        public int GetShopPrice()
        {
            float shopBuyPrice = 1;
            if (GameStatePlayGame.player != null && GameStatePlayGame.player.ptm != null)
            {
                foreach (GameTask task in GameStatePlayGame.player.ptm.GameTasks)
                {
                    if (!task.IsCompleted)
                    {
                        if (task.noticeboardTask != null)
                        {
                            NoticeboardBuyShopTask buyShopTask;
                            if ((buyShopTask = (task.noticeboardTask as NoticeboardBuyShopTask)) != null)
                            {
                                if (buyShopTask.IsHalfPrice && buyShopTask.HomeID != -1 && buyShopTask.HomeID == this.HomeID)
                                {
                                    shopBuyPrice = 0.5f;
                                }
                            }
                        }
                    }
                }
            }
            return (int)(ShopPrice * shopBuyPrice);
        }

        private int[] BusinessPerHour = new int[]
		{
			1,
			1,
			0,
			0,
			1,
			1,
			3,
			1,
			2,
			4,
			6,
			8,
			10,
			8,
			6,
			8,
			9,
			9,
			5,
			3,
			2,
			1,
			1,
			1
		};
		/// <summary>
		/// Returned by GetYearBalance for a year with no row; every caller gets this same shared
		/// instance.
		/// </summary>
		private static AccountBalance blankbalance = new AccountBalance();
		internal static bool BarterGuarantee = false;
        /// <summary>
        /// Multiplier used for both the shop's sell price and the payout for its crafted stock.
        /// </summary>
        private static float SELLING_SHOP_PERCENTAGE = 0.5f;

        [XmlIgnore]
        public ShopStat shopStats;
		private ScriptSim_NPC staff;
		private ScriptSim_NPC altstaff;
		private bool greetedCustomer;

        /// <summary>
        /// Loaded from the current map on first access and cached after that, so the first read
        /// must happen while this shop's map is loaded.
        /// </summary>
        public ShopLevelData ShopData
        {
            get
            {
                if (this.shopData == null)
                {
                    this.shopData = GameStatePlayGame.currentMap.GetShopData(this.HomeID);
                }
                return this.shopData;
            }
        }
        private ShopLevelData shopData;

		/// <summary>
		/// Cleared by HandleNewHour and set by MadeItem.
		/// </summary>
		private bool MadeItemThisHour;

		/// <summary>
		/// Cleared by HandleNewHour.
		/// </summary>
		internal int hourlyCustomers;

        internal int specialDailyCustomers;
        /// <summary>
        /// List order matters: GetThingForCrafterToMake keeps the last qualifying mould it finds.
        /// </summary>
        private List<ItemLookup> moulds = new List<ItemLookup>
		{
			ItemLookup.Bucket_Mould,
			ItemLookup.Charm_Mould,
			ItemLookup.Decorative_Mould,
			ItemLookup.Hammer_Mould,
			ItemLookup.Jewellery_Mould,
			ItemLookup.Shovel_Mould,
			ItemLookup.Sickle_Mould,
			ItemLookup.Sword_Mould,
			ItemLookup.Utensils_Mould,
			ItemLookup.Ward_Mould,
		};
		[XmlIgnore]
        public bool workerDisabledForDay;
        /// <summary>
        /// Built by InitSpawner and read by Update and HandleWorkerOutOfLevel.
        /// </summary>
        private ShopSpawner spawner;
        public enum StockType
        {
            Shelf,
            Order,
            Material,
        }
        [XmlIgnore]
        public Point SignNavPoint;
        public bool forceMalady;
        /// <summary>
        /// Filled by PrepForSkippingDays and read only while days are skipped.
        /// </summary>
        private bool ForSkipping_HasCrafterWorkerForAnyHours;
        private bool ForSkipping_HasCounterWorkerForAnyHours;
        private ScriptableGameObject forge;
        /// <summary>
        /// Each of these perk checks maps the shop type to that type's version of the perk. Inns
        /// get false, and through HasPerk so does any shop the player does not own.
        /// </summary>
        internal bool HasStaffTraining1Perk()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_Staff01);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_Staff01);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_Staff01);
            }
            return false;
        }

        internal bool HasStaffTraining2Perk()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_Staff02);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_Staff02);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_Staff02);
            }
            return false;
        }

        internal bool HasStaffTraining3Perk()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_Staff03);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_Staff03);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_Staff03);
            }
            return false;
        }

        private bool HasCustomerExperience1Perk()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_CustomerExp01);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_CustomerExp01);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_CustomerExp01);
            }
            return false;
        }

        private bool HasCustomerExperience2Perk()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_CustomerExp02);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_CustomerExp02);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_CustomerExp02);
            }
            return false;
        }

        private bool HasCustomerExperience3Perk()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_CustomerExp03);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_CustomerExp03);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_CustomerExp03);
            }
            return false;
        }

        internal bool HasMerchant1PerkForShop()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_Merchant01);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_Merchant01);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_Merchant01);
            }
            return false;
        }

        internal bool HasMerchant2PerkForShop()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_Merchant02);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_Merchant02);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_Merchant02);
            }
            return false;
        }


        internal bool HasUnlockedOrdering()
        {
            // Ordering is always available.
            return true;
        }

        internal bool HasUnlockedNormalBox()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_StockQuality01);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_StockQuality01);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_StockQuality01);
            }
            return false;
        }
        internal bool HasUnlockedPremiumBox()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_StockQuality02);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_StockQuality02);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_StockQuality02);
            }
            return false;
        }

        internal bool HasReducedBoxCost()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_StockQuality03);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_StockQuality03);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_StockQuality03);
            }
            return false;
        }

        private bool HasPeoplePersonShopPerk()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_PeoplePerson);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_PeoplePerson);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_PeoplePerson);
            }
            return false;
        }

        /// <summary>
        /// Each specialisation's master perk counts only while the server (counter worker, else the
        /// player) has the matching trait. No specialisation means no tip.
        /// </summary>
        private bool HasSpecialisationPerkForTip()
        {
            switch ((ShopSpecialisation)this.Specialisation)
            {
                case ShopSpecialisation.Fishmonger:
                    return HasPerk(ShopPerk.GS_Fishmonger_RiverMaster) && DoesServerHaveTrait(ItemTrait.Constitution);
                case ShopSpecialisation.Bakery:
                    return HasPerk(ShopPerk.GS_Bakery_AromaMaster) && DoesServerHaveTrait(ItemTrait.Scent);
                case ShopSpecialisation.Greengrocer:
                    return HasPerk(ShopPerk.GS_Greengrocer_SocialMaster) && DoesServerHaveTrait(ItemTrait.Gossip);

                case ShopSpecialisation.Herbalist:
                    return HasPerk(ShopPerk.AP_Herbalist_HerbMaster) && DoesServerHaveTrait(ItemTrait.Digestive);
                case ShopSpecialisation.ExoticCures:
                    return HasPerk(ShopPerk.AP_Exotic_BeastMaster) && DoesServerHaveTrait(ItemTrait.Bravery);
                case ShopSpecialisation.PotionShop:
                    return HasPerk(ShopPerk.AP_Potion_PotionMaster) && DoesServerHaveTrait(ItemTrait.AntiSickness);

                case ShopSpecialisation.WeaponsStore:
                    return HasPerk(ShopPerk.BS_Weapons_WeaponsMaster) && DoesServerHaveTrait(ItemTrait.Toughness);
                case ShopSpecialisation.ToolShop:
                    return HasPerk(ShopPerk.BS_Tool_ToolsMaster) && DoesServerHaveTrait(ItemTrait.Intelligence);
                case ShopSpecialisation.JewelryStore:
                    return HasPerk(ShopPerk.BS_Jewelry_CharmMaster) && DoesServerHaveTrait(ItemTrait.Charm);
            }
            return false;
        }

        /// <summary>
        /// The counter worker's traits when one is on duty, otherwise the player's active traits.
        /// </summary>
        private bool DoesServerHaveTrait(ItemTrait trait)
        {
            if (GetCurrentWorker() != null)
            {
                return GetCurrentWorker().HasTrait(trait);
            }
            return GameStatePlayGame.player.HasActiveTrait(trait);
        }

        /// <summary>
        /// Gives a time-of-day window for each specialisation. The specialisation must belong to
        /// the shop's own type; any other pairing gives false.
        /// </summary>
        internal bool IsShopSpecialisationIncreasedCustomersActive()
        {
            ShopType shoptype = this.typeOfShop;
            switch (shoptype)
            {
                case ShopType.Blacksmith:
                    switch ((ShopSpecialisation)this.Specialisation)
                    {
                        case ShopSpecialisation.WeaponsStore:
                            return GameStatePlayGame.IsEvening();
                        case ShopSpecialisation.ToolShop:
                            return GameStatePlayGame.IsMorning();
                        case ShopSpecialisation.JewelryStore:
                            return GameStatePlayGame.IsAfternoon();
                    }
                    break;
                case ShopType.Apothecary:
                    switch ((ShopSpecialisation)this.Specialisation)
                    {
                        case ShopSpecialisation.Herbalist:
                            return GameStatePlayGame.IsDawn();
                        case ShopSpecialisation.ExoticCures:
                            return GameStatePlayGame.IsEvening();
                        case ShopSpecialisation.PotionShop:
                            return GameStatePlayGame.IsAfternoon();
                    }
                    break;
                case ShopType.GoodsStore:
                    switch ((ShopSpecialisation)this.Specialisation)
                    {
                        case ShopSpecialisation.Fishmonger:
                            return GameStatePlayGame.IsDawn();
                        case ShopSpecialisation.Bakery:
                            return GameStatePlayGame.IsMorning();
                        case ShopSpecialisation.Greengrocer:
                            return GameStatePlayGame.IsMorning();
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Apothecaries and goods stores reach the same lode behaviour through differently named
        /// perks.
        /// </summary>
        internal bool HasLode1Perk()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_LodeOfStuff01);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_RootExtraction01);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_VendiVidiVici01);
            }
            return false;
        }

        internal bool HasLode2Perk()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_LodeOfStuff02);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_RootExtraction02);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_VendiVidiVici02);
            }
            return false;
        }

        private bool HasLode3Perk()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_LodeOfStuff03);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_RootExtraction03);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_VendiVidiVici03);
            }
            return false;
        }

        /// <summary>
        /// A random ore for blacksmiths, apothecary crafting item for apothecaries, or gift for
        /// goods stores; -1 for inns.
        /// </summary>
        private int GetLodeItem()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return LootManager.GetRandomPickupBasedOnType(PickupType.ORE);
                case ShopType.Apothecary:
                    return LootManager.GetRandomPickupBasedOnFilter(FilterForItems.APOTH_CRAFTING);
                case ShopType.GoodsStore:
                    return LootManager.GetRandomPickupBasedOnType(PickupType.GIFT, true);
            }
            return -1;
        }

        internal bool HasMorale1PerkForShopType()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_Morale01);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_Morale01);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_Morale01);
            }
            return false;
        }

        internal bool HasMorale2PerkForShopType()
        {
            switch (typeOfShop)
            {
                case ShopType.Blacksmith:
                    return HasPerk(ShopPerk.BS_Morale02);
                case ShopType.Apothecary:
                    return HasPerk(ShopPerk.AP_Morale02);
                case ShopType.GoodsStore:
                    return HasPerk(ShopPerk.GS_Morale02);
            }
            return false;
        }

        /// <summary>
        /// Clears the caller's list and refills it with the EAItems unlocked for this shop type;
        /// inns leave it empty.
        /// </summary>
        public void GetAvailableStock(List<int> list)
        {
            list.Clear();
            ShopType shoptype = this.typeOfShop;
            switch (shoptype)
            {
                case ShopType.Blacksmith:
                    for (int i = 0; i < LootManager.EAItems.Count; i++)
                    {
                        if (IsUnlockedBlacksmithStock(LootManager.EAItems[i].UniqueID))
                        {
                            list.Add(LootManager.EAItems[i].UniqueID);
                        }
                    }
                    break;
                case ShopType.Apothecary:
                    for (int i = 0; i < LootManager.EAItems.Count; i++)
                    {
                        if (IsUnlockedApothStock(LootManager.EAItems[i].UniqueID))
                        {
                            list.Add(LootManager.EAItems[i].UniqueID);
                        }
                    }
                    break;
                case ShopType.GoodsStore:
                    for (int i = 0; i < LootManager.EAItems.Count; i++)
                    {
                        if (IsUnlockedGoodStoreStock(LootManager.EAItems[i].UniqueID))
                        {
                            list.Add(LootManager.EAItems[i].UniqueID);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The default table is always open, and each owned stock perk adds its own table on top.
        /// </summary>
        private bool IsUnlockedGoodStoreStock(int itemid)
        {
            if (HasPerk(ShopPerk.GS_Stock01))
            {
                if (LootManager.DoesLoottableContainItem(LootTableIDLookup.GoodStoreStock01, itemid))
                {
                    return true;
                }
            }
            if (HasPerk(ShopPerk.GS_Stock02))
            {
                if (LootManager.DoesLoottableContainItem(LootTableIDLookup.GoodStoreStock02, itemid))
                {
                    return true;
                }
            }
            if (HasPerk(ShopPerk.GS_Stock03))
            {
                if (LootManager.DoesLoottableContainItem(LootTableIDLookup.GoodStoreStock03, itemid))
                {
                    return true;
                }
            }
            if (HasPerk(ShopPerk.GS_Stock04))
            {
                if (LootManager.DoesLoottableContainItem(LootTableIDLookup.GoodStoreStock04, itemid))
                {
                    return true;
                }
            }
            return LootManager.DoesLoottableContainItem(LootTableIDLookup.GoodStoreStockDefault, itemid);
        }

        private bool IsUnlockedApothStock(int itemid)
        {
            if (HasPerk(ShopPerk.AP_Stock01))
            {
                if (LootManager.DoesLoottableContainItem(LootTableIDLookup.ApothStock01, itemid))
                {
                    return true;
                }
            }
            if (HasPerk(ShopPerk.AP_Stock02))
            {
                if (LootManager.DoesLoottableContainItem(LootTableIDLookup.ApothStock02, itemid))
                {
                    return true;
                }
            }
            if (HasPerk(ShopPerk.AP_Stock03))
            {
                if (LootManager.DoesLoottableContainItem(LootTableIDLookup.ApothStock03, itemid))
                {
                    return true;
                }
            }
            if (HasPerk(ShopPerk.AP_Stock04))
            {
                if (LootManager.DoesLoottableContainItem(LootTableIDLookup.ApothStock04, itemid))
                {
                    return true;
                }
            }
            return LootManager.DoesLoottableContainItem(LootTableIDLookup.ApothStockDefault, itemid);
        }

        /// <summary>
        /// Same tiers as the other stock checks, but each of the four regions has its own tables.
        /// Any other region throws.
        /// </summary>
        private bool IsUnlockedBlacksmithStock(int itemid)
        {
            switch (this.GetRegionRep())
            {
                case RegionRep.VALE:
                    {
                        if (HasPerk(ShopPerk.BS_Stock01))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock01Vale, itemid))
                            {
                                return true;
                            }
                        }
                        if (HasPerk(ShopPerk.BS_Stock02))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock02Vale, itemid))
                            {
                                return true;
                            }
                        }
                        if (HasPerk(ShopPerk.BS_Stock03))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock03Vale, itemid))
                            {
                                return true;
                            }
                        }
                        if (HasPerk(ShopPerk.BS_Stock04))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock04Vale, itemid))
                            {
                                return true;
                            }
                        }
                        return LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStockDefaultVale, itemid);
                    }
                case RegionRep.SUMMERDOWN:
                    {
                        if (HasPerk(ShopPerk.BS_Stock01))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock01Poppyhill, itemid))
                            {
                                return true;
                            }
                        }
                        if (HasPerk(ShopPerk.BS_Stock02))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock02Poppyhill, itemid))
                            {
                                return true;
                            }
                        }
                        if (HasPerk(ShopPerk.BS_Stock03))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock03Poppyhill, itemid))
                            {
                                return true;
                            }
                        }
                        if (HasPerk(ShopPerk.BS_Stock04))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock04Poppyhill, itemid))
                            {
                                return true;
                            }
                        }
                        return LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStockDefaultPoppyhill, itemid);
                    }
                case RegionRep.MELLOWFIELDS:
                    {
                        if (HasPerk(ShopPerk.BS_Stock01))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock01Mellowfield, itemid))
                            {
                                return true;
                            }
                        }
                        if (HasPerk(ShopPerk.BS_Stock02))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock02Mellowfield, itemid))
                            {
                                return true;
                            }
                        }
                        if (HasPerk(ShopPerk.BS_Stock03))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock03Mellowfield, itemid))
                            {
                                return true;
                            }
                        }
                        if (HasPerk(ShopPerk.BS_Stock04))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock04Mellowfield, itemid))
                            {
                                return true;
                            }
                        }
                        return LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStockDefaultMellowfield, itemid);
                    }
                case RegionRep.WOEMARSH:
                    {
                        if (HasPerk(ShopPerk.BS_Stock01))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock01Woemarsh, itemid))
                            {
                                return true;
                            }
                        }
                        if (HasPerk(ShopPerk.BS_Stock02))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock02Woemarsh, itemid))
                            {
                                return true;
                            }
                        }
                        if (HasPerk(ShopPerk.BS_Stock03))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock03Woemarsh, itemid))
                            {
                                return true;
                            }
                        }
                        if (HasPerk(ShopPerk.BS_Stock04))
                        {
                            if (LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStock04Woemarsh, itemid))
                            {
                                return true;
                            }
                        }
                        return LootManager.DoesLoottableContainItem(LootTableIDLookup.BlacksmithStockDefaultWoemarsh, itemid);
                    }
            }
            throw new Exception("Unexpected region rep for shop blacksmith stock " + this.GetRegionRep());
        }

        public bool CanPlayerBuy()
        {
            return this.typeOfShop != ShopType.Inn;
        }

        public int GetSpecialisationInt()
        {
            return this.Specialisation;
        }

        public ShopSpecialisation GetSpecialisation()
        {
            return (ShopSpecialisation)this.Specialisation;
        }

        internal int GetCharmForTransaction()
        {
            // The counter worker's charm when one is active at the counter, otherwise the player's
            // charm.
            if (!HasActiveWorkerAtCounter())
            {
                return GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerCharm();
            }
            return GetCurrentWorker().GetCharm();
        }

        /// <summary>
        /// Any non-zero specialisation fires the achievement hook, including a change from one
        /// specialisation to another.
        /// </summary>
        public void SetSpecialisation(int specialisation)
        {
            this.Specialisation = specialisation;
            if (this.Specialisation != 0)
            {
                AchievementEventManager.OnShopSpecialised();
            }
        }

        internal AccountBalance GetDayBalance(int day)
        {
            // Indexed by day - 1 directly (0–13), unlike GetCurrentDayAccount, which subtracts 1
            // itself.
            return this.currentSeason[day];
        }

        /// <summary>
        /// The row for the given year, or the shared blank balance.
        /// </summary>
        internal AccountBalance GetYearBalance(int year)
        {
            for (int i = 0; i < this.years.Count; i++)
            {
                if (this.years[i].Year == year)
                {
                    return this.years[i];
                }
            }
            return blankbalance;
        }

        internal bool DoesWindowShopperConvert(int firstChoiceLootTable)
        {
            // 20% base chance plus 10 points per matching stocked plinth.
            return MonoProtoFramework.BaseGame.randgenerator.Next(100) < (20 + GetExtraWindowShopperChance(firstChoiceLootTable));
        }

        internal void SendSpecialisationLetter()
        {
            // Sends a letter only from world level 10 up, with one letter per shop type; inns get
            // none.
            if (this.shopStats.WorldRepLevel >= 10)
            {
                switch (this.typeOfShop)
                {
                    case ShopType.Blacksmith:
                        {
                            GameStatePlayGame.player.ui_Mailbox.AddLetter(PlayerLetterType.ShopTinkerBlacksmith);
                            break;
                        }
                    case ShopType.Apothecary:
                        {
                            GameStatePlayGame.player.ui_Mailbox.AddLetter(PlayerLetterType.ShopTinkerApoth);
                            break;
                        }
                    case ShopType.GoodsStore:
                        GameStatePlayGame.player.ui_Mailbox.AddLetter(PlayerLetterType.ShopTinkerGoodStore);
                        break;
                }
            }
        }

        internal FilterForItems GetSellableFilterForShop()
        {
            // Goods stores use the general TO_SELL filter; every other type uses
            // BLACKSMITH_SELLABLE.
            if (typeOfShop != ShopType.GoodsStore)
            {
                return FilterForItems.BLACKSMITH_SELLABLE;
            }
            return FilterForItems.TO_SELL;
        }
    }
}
