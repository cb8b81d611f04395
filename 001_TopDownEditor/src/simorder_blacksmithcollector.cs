/*
 * Drives an NPC that queues at a shop to pick up a blacksmith order. If it reaches the front while
 * the shop is closed, it settles the order itself and leaves. If the shop is open, it posts a
 * pickup request and lets the base queuer run the exchange, then settles the outcome in
 * ReactToChoiceEnd. Both paths remove the order from shop.CustomerOrders.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// This script causes a npc to queue up to collect an order
    /// from the shop.
    /// </summary>
    class SimOrder_BlacksmithCollector : SimOrder_ShopQueuer
    {
        /// <summary>
        /// Resets the Accepted and Declined flags and keeps the sim queued when the shop closes,
        /// because a closed shop is handled as self-service in ReactToFirstInLine.
        /// </summary>
        public SimOrder_BlacksmithCollector(Shop shop, CustomerOrder myOrder)
            : base(shop, myOrder)
        {
            myOrder.CustomerCollecting = true;
            myOrder.Accepted = false;
            myOrder.Declined = false;
            this.leaveOnShopClosed = false;

            PATIENCE = 2500;
        }

        public override string ToString()
        {
            return "Blacksmith collector";
        }

        protected override void ReactToFirstInLine()
        {
            if (!shop.Open)
            {
                //does the order exist?
                PickupableObject item = shop.GetOrderItems(myOrder);

                // A found item is booked with no barter at the crafting balance price and with
                // reputation scaled by its star rating, then removed from the shop's order items.
                if (item != null)
                {
                    sim.talkComponent.OverrideDialogue(GetCachedLine("COMPLETE_ORDER_THANKS_SELF"), 2);

                    int money = GameStatePlayGame.player.ui_BlacksmithCrafting.balancing.GetMoneyForItem(item);

                    shop.RaiseLodeItemRating(item.StarRating);

                    shop.ProcessTransaction(new ShopTransaction() { rep = GameStatePlayGame.shopBalance.GetModifiedRepForStarRating(GameStatePlayGame.shopBalance.RepForSelfServeBSOrder, item.StarRating), item = item.UniqueID, itemRating = item.StarRating, afterBarterPrice = money, price = money, quantity = 1 }, myOrder.CustomerID);

                    shop.RemoveBlacksmithOrderItem(item);
                }
                else
                {
                    // With no item, a zero-price transaction is booked with the missing-order
                    // reputation, the same as for a declined order in ReactToChoiceEnd.
                    shop.ProcessTransaction(new ShopTransaction() { rep = GameStatePlayGame.shopBalance.RepForBSMissingOrder, item = -3, price = 0, quantity = 1 }, myOrder.CustomerID);

                    sim.talkComponent.OverrideDialogue(GetCachedLine("COMPLETE_ORDER_MISSING"), 2);
                }

                // The order is dropped whether or not the item was found, before the sim leaves.
                shop.CustomerOrders.Remove(this.myOrder);

                HandleLeaving();
                
            }
            else 
            {
                shop.ShopData.SetCustomerIntent(CustomerRequest.PICKUP_ORDER, myOrder, npc);

                base.ReactToFirstInLine();
            }
        }

        /// <summary>
        /// This only marks the order as not being collected; the order itself stays in
        /// CustomerOrders.
        /// </summary>
        protected override void ReactToLongQueue()
        {
            myOrder.CustomerCollecting = false;
        }

        protected override void ReactToChoiceEnd()
        {
            if (myOrder.Accepted)
            {
                sim.talkComponent.OverrideDialogue(GetCachedLine("COMPLETE_ORDER_THANKS"), 2);
            }
            else
            {
                shop.ProcessTransaction(new ShopTransaction() { rep = GameStatePlayGame.shopBalance.RepForBSMissingOrder, item = -3, price = 0, quantity = 1 }, myOrder.CustomerID);

                sim.talkComponent.OverrideDialogue(GetCachedLine("COMPLETE_ORDER_MISSING"), 2);
            }

            // The intent is cleared and the order removed in both outcomes.
            shop.ShopData.ClearCustomerIntent();

            shop.CustomerOrders.Remove(this.myOrder);
        }

        internal override void Draw(BaseGame game)
        {
            if (TopDownEditor.NewUI.Settings.OverlaySummaryNPC)
            {
                if (this.state == OrderState.WAITING_SERVICE)
                {
                    // Patience is shown as a fraction; for example, a counter of 750 with a max of
                    // 1500 gives 0.5, and the float casts make the division floating point.
                    this.sim.UIOverhead.SetItem(this.myOrder.ItemID, TopDownEditor.NewUI.Overlays.UIOverhead.ItemDisplay.Brass, ((float)shop.ShopData.patienceCounter)/((float)shop.ShopData.MaxPatience));
                }
                else
                {
                    this.sim.UIOverhead.SetItem(this.myOrder.ItemID, TopDownEditor.NewUI.Overlays.UIOverhead.ItemDisplay.Brass);
                }
            }
        }
    }
}
