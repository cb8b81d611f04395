/*
 * Drives a customer who brings an item to sell to the shop. On entry it picks an item that suits
 * the shop type, rolls a rating and an asking price, and walks to queue position 6. On the next
 * update it joins the inherited queue. When first in line, it registers a trade request with the
 * shop. If the barter was accepted, ReactToChoiceEnd records the payout in a player-owned shop,
 * stores the item, and clears the request and the order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class SimOrder_StoreTradeIn : SimOrder_ShopQueuer
    {
        public override SimActivity GetActivity() { return SimActivity.NONE; }       

        public SimOrder_StoreTradeIn(Shop shop)
            : base(shop, null)
        {
        }

        protected override string GetAwaitingServiceLine()
        {
            return GetCachedLine("GS_TRADE_AWAITING_SERVICE");
        }

        public override string ToString()
        {
            return "Tradein";
        }

        internal override void Draw(BaseGame game)
        {
            base.Draw(game);

            if (myOrder != null && myOrder.ItemID != -1 && !myOrder.Accepted && !myOrder.Declined && state != OrderState.LEAVING)
            {
                if (NewUI.Settings.OverlaySummaryNPC)
                {
                    if (CurrentQueuePos == 0)
                    {
                        this.sim.UIOverhead.SetItem(myOrder.ItemID, NewUI.Overlays.UIOverhead.ItemDisplay.Brass, shop.ShopData.patienceCounter / (float)shop.ShopData.MaxPatience, NewUI.Overlays.UIOverhead.SetItemTypes.Item);
                    }
                    else
                    {
                        this.sim.UIOverhead.SetItem(myOrder.ItemID, NewUI.Overlays.UIOverhead.ItemDisplay.Brass, null, NewUI.Overlays.UIOverhead.SetItemTypes.Item);
                    }
                }
                else
                {
                    var drawPosition = new Point(this.sim.moveComp.Location.Center.X, this.sim.moveComp.Location.Y - 55 + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5f) * 4f));

                    UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6183, drawPosition); // Speech bubble
                    
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[myOrder.ItemID].GetInGameSprite(), drawPosition);
                }
            }
        }

        protected override void HandleEnteredShop()
        {
            myOrder = new CustomerOrder();

            myOrder.ItemID = GetItemForStore();
            // Next(1, 5) gives a rating from 1 to 4. With the WindowShopper perk, a roll of
            // Next(10) below 8 (an 80% chance) rerolls the rating to 3 or 4.
            myOrder.Rating = BaseGame.randgenerator.Next(1, 5);

            // WindowShopper
            if (shop.HasPerk(ShopPerk.GS_WindowShopper) && BaseGame.randgenerator.Next(10) < 8)
            {
                myOrder.Rating = BaseGame.randgenerator.Next(3, 5);
            }

            myOrder.SetupCustomer(sim);

            ScriptSim_NPC npc = sim as ScriptSim_NPC;
            int minsell = 1;
            if(npc != null)
                minsell = Math.Max(1, (int)((npc.GetBarterSkill() / 7.0) * LootManager.FullItemLookup[myOrder.ItemID].GetMoneyToSell(myOrder.Rating)));
            
            // The price is drawn from minsell up to, but not including, the sell value. Math.Max
            // keeps the upper bound at least minsell, and when the two bounds are equal, Next
            // returns minsell.
            myOrder.Price = BaseGame.randgenerator.Next(minsell, Math.Max(minsell, LootManager.FullItemLookup[myOrder.ItemID].GetMoneyToSell(myOrder.Rating)));
            // Position 6 is a holding spot; HandleCustomPreQueue moves the customer into the real
            // queue.
            sim.Destination = shop.ShopData.GetQueuePosition(6);
            state = OrderState.CUSTOMPREQUEUE;
        }

        int GetItemForStore()
        {
            // Blacksmiths get ore, apothecaries get crafting items, and goods stores and any other
            // shop type get fruit.
            switch (shop.typeOfShop)
            {
                case ShopType.Blacksmith:
                    return LootManager.GetRandomPickupBasedOnType(PickupType.ORE, false);
                case ShopType.Apothecary:
                    return LootManager.GetRandomPickupBasedOnFilter(FilterForItems.APOTH_CRAFTING, null);
                case ShopType.GoodsStore:
                default:
                    return LootManager.GetRandomPickupBasedOnType(PickupType.FRUIT, true);
            }
        }

        protected override void ReactToFirstInLine()
        {
            shop.ShopData.SetCustomerIntent(CustomerRequest.GS_TRADEITEM, myOrder, this.npc);

            base.ReactToFirstInLine();
        }

        protected override void HandleCustomPreQueue()
        {
            // There is no waiting at this stage: the first pre-queue update enters the inherited
            // queue.
            base.HandleEnteredShop();
            state = OrderState.QUEUING;
        }

        internal void HandleBarterEnd()
        {
            myOrder.Accepted = true;
        }

        protected override void ReactToChoiceEnd()
        {
            // Nothing is done here unless the barter was accepted.
            if(myOrder.Accepted)
            {
                if (shop.IsPlayerOwned())
                {
                    // The negative price and after-barter price record money paid out to the
                    // customer, for a quantity of one.
                    shop.ProcessTransaction(new ShopTransaction() { rep = GameStatePlayGame.shopBalance.tradeInRep, item = myOrder.ItemID, price = -myOrder.Price, quantity = 1, afterBarterPrice = -myOrder.Price }, myOrder.CustomerID);
                    // An item served by a worker goes into the shop's materials larder. Otherwise
                    // it goes into the player's storage.
                    if (myOrder.ServedByWorker)
                    {                    
                        shop.Larder_Materials.TryToAddOneItem(myOrder.ItemID, myOrder.Rating);
                    }
                    else
                    {
                        GameStatePlayGame.player.StoreObject(myOrder.GetItem(), true, false);
                    }                    
                }

                shop.ShopData.ClearCustomerIntent();
                shop.CustomerOrders.Remove(myOrder);
            }
        }
    }
}
