/*
 * Runs a blacksmith shop customer on top of the shared queueing order. It makes sure the customer
 * has an order, registers a PLACE_ORDER request on reaching the front of the line, reacts to the
 * player accepting or declining, and shows the ordered item with remaining patience overhead while
 * waiting for service.
 */
namespace TopDownEditor
{
    class SimOrder_BlacksmithCustomer : SimOrder_ShopQueuer
    {
        public SimOrder_BlacksmithCustomer(Shop shop, CustomerOrder myOrder) : base(shop, myOrder)
        {

        }
        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            // A null order means none was supplied, so a random blacksmith order is created and
            // stored on the NPC.
            if (myOrder == null)
            {
                myOrder = shop.CreateRandomBlacksmithOrder();
                npc.SetCustomerOrder(myOrder);
            }
        }
        public override string ToString()
        {
            return "Bsmith Customer";
        }
      
        #region custom reactions

        protected override void ReactToFirstInLine()
        {
            shop.ShopData.SetCustomerIntent(CustomerRequest.PLACE_ORDER, myOrder, npc);
            base.ReactToFirstInLine();
        }
        protected override string GetAwaitingServiceLine()
        {
            return GetCachedLine("PLACE_ORDER_AWAITING_SERVICE");
        }
        /// <summary>
        /// If the order is neither accepted nor declined, nothing is said and no transaction is
        /// made.
        /// </summary>
        protected override void ReactToChoiceEnd()
        {
            if (myOrder.Accepted)
            {
                sim.talkComponent.OverrideDialogue(GetCachedLine("ORDER_ACCEPTED"), 2D);

            }
            else if (myOrder.Declined)
            {
                sim.talkComponent.OverrideDialogue(GetCachedLine("ORDER_DECLINED"), 2D);

                // lose rep for wasting our time...
                ShopTransaction t = new ShopTransaction();
                // The rep change is sent as a zero-price, single-quantity transaction charged
                // against the customer's ID.
                t.rep = GameStatePlayGame.shopBalance.RepForBSDeclinedOrder;
                t.item = -6;
                t.price = 0;
                t.quantity = 1;

                shop.ProcessTransaction(t, myOrder.CustomerID);
            }
        }
        #endregion

        internal override void Draw(MonoProtoFramework.BaseGame game)
        {
            if (NewUI.Settings.OverlaySummaryNPC && state == OrderState.WAITING_SERVICE)
            {
            
                // Both counts are cast to float so the bar gets a fraction: a counter of 30 with
                // MaxPatience 60 passes 0.5, where integer division would give 0.
                sim.UIOverhead.SetItem(myOrder.ItemID, NewUI.Overlays.UIOverhead.ItemDisplay.Brass, (float)shop.ShopData.patienceCounter / (float)shop.ShopData.MaxPatience, NewUI.Overlays.UIOverhead.SetItemTypes.Item);
            }
        }
    }
}
