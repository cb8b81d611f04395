/*
 * Blacksmith customer that queues like other shop customers but carries its own CustomerOrder with
 * a requirement set by SetValidRequirement and a raised patience of 2500. When first in line, it
 * registers that order as the shop's current customer intent. When the choice ends, it records a
 * reputation change if the order was not accepted, then clears its dialogue, the intent and the
 * order from the shop.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TopDownEditor.NewUI.Overlays;
using BaseGame = MonoProtoFramework.BaseGame;
using BaseGameMP = MonoProtoFramework.BaseGame;

namespace TopDownEditor
{
    internal class SimOrder_BlacksmithCustomerBrowser : SimOrder_ShopQueuer
    {
        public SimOrder_BlacksmithCustomerBrowser(Shop shop) : base(shop, null)
        {
            myOrder = new CustomerOrder();
            // Set customer request
            myOrder.SetValidRequirement();
            // The request text is looked up by requirement, so SetValidRequirement must run first.
            myOrder.Text = RequestText();


            // Override default patience
            PATIENCE = 2500;
        }


        protected override void ReactToFirstInLine()
        {
            // Commit to this shop request
            shop.ShopData.SetCustomerIntent(CustomerRequest.BS_BROWSER, myOrder, npc);

            // Continue as normal
            base.ReactToFirstInLine();
        }

      	public string RequestText()
        {
            return GetCachedLine("AWAITING_SERVICE_BS_BROWSER_" + myOrder.customerRequirement);
        }
        protected override string GetAwaitingServiceLine()
        {
            return GetCachedLine("AWAITING_SERVICE_BS_BROWSER");
        }
        
        
        protected override void ReactToChoiceEnd()
        {
            // A declined order produces a zero-price transaction that carries the configured
            // no-sale reputation value against this sim's ID.
            if (!myOrder.Accepted)
            {
                // Report a negative review from the customer
                shop.ProcessTransaction(new ShopTransaction
                {   
                    rep = GameStatePlayGame.shopBalance.RepForBSBrowserNoSale,
                    item = -5,
                    price = 0,
                    quantity = 1

                }, sim.UniqueID);
            }

            this.sim.talkComponent.ClearDialogue();

            shop.ShopData.ClearCustomerIntent();
            shop.CustomerOrders.Remove(myOrder);

        }
        
        
        internal override void Draw(BaseGameMP game)
        {
            // The bar fraction is patienceCounter over MaxPatience, e.g. 300 of 1200 shows 0.25;
            // it is only set while the customer is waiting for service.
            if (state == OrderState.WAITING_SERVICE)
            {
                // Show the patience left while waiting
                sim.UIOverhead.SetItem(-1, UIOverhead.ItemDisplay.Brass,
                        (float)((float)(shop.ShopData.patienceCounter) / (float)shop.ShopData.MaxPatience),
                        UIOverhead.SetItemTypes.Item);
            }
            
        }
    }
}
