/*
 * Drives a shop customer who wants to buy a live animal. On entering, the customer walks to a pet
 * podium, waits there, and then either joins the shop queue inherited from SimOrder_ShopQueuer or
 * leaves. The price test with Editor_PriceSatisfaction.WouldBuyItem runs before queuing, again
 * when first in line, and again when the choice ends, because the podium's stall can change while
 * the customer waits. A completed purchase spawns a temporary copy of the animal that follows the
 * buyer. In a player-owned shop the purchase also removes the stall's animal from the player's
 * records. The interestFlagged field makes sure the one unit of stall interest added before
 * queuing is given back only once.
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
   class SimOrder_GoodStoreAnimalBuyer : SimOrder_ShopQueuer
    {
        /// <summary>
        /// Updates spent at the podium before deciding. HandleCustomPreQueue lowers it by one per
        /// call, so starting from 100 the decision happens on the 101st call.
        /// </summary>
        int pausecount = 100;
        InteractableObject podium;
        /// <summary>
        /// The temporary follower created after a purchase. HandleCustomOnLeave removes it from the
        /// temporary sims.
        /// </summary>
        ScriptSim_Animal boughtAnimal;
        /// <summary>
        /// True while this customer holds one unit of the podium stall's FlaggedInterest. It is
        /// cleared wherever that unit is given back, so the unit is never returned twice.
        /// </summary>
        bool interestFlagged;

        public override SimActivity GetActivity() { return SimActivity.SHOPPING; }

        public SimOrder_GoodStoreAnimalBuyer(Shop shop)
            : base(shop, null)
        {
        }

        protected override string GetAwaitingServiceLine()
        {
            return GetCachedLine("GS_AWAITING_SERVICE");
        }

        public override string ToString()
        {
            return "Animal buyer";
        }

        internal override void Draw(BaseGame game)
        {
            base.Draw(game);

            // The bubble is drawn only once a pet has been chosen (ItemID stays -1 while
            // browsing), only while the order is neither accepted nor declined, and never while
            // leaving.
            if (myOrder != null && myOrder.ItemID != -1 && !myOrder.Accepted && !myOrder.Declined && state != OrderState.LEAVING)
            {
                if (NewUI.Settings.OverlaySummaryNPC)
                {
                    if (state == OrderState.WAITING_SERVICE)
                    {
                        // While waiting for service, the overhead shows shop patience as a
                        // fraction. For example, a patienceCounter of 30 with a MaxPatience of 120
                        // gives 0.25. The float cast keeps the division from truncating to 0.
                        this.sim.UIOverhead.SetItem(myOrder.ItemID, NewUI.Overlays.UIOverhead.ItemDisplay.Brass, shop.ShopData.patienceCounter / (float)shop.ShopData.MaxPatience, NewUI.Overlays.UIOverhead.SetItemTypes.Pet);
                    }
                    else
                    {
                        this.sim.UIOverhead.SetItem(myOrder.ItemID, NewUI.Overlays.UIOverhead.ItemDisplay.Brass, null, NewUI.Overlays.UIOverhead.SetItemTypes.Pet);
                    }
                }
                else
                {
                    // The bubble sits 55 pixels above the sim's top edge and bobs up and down by
                    // up to 4 pixels, at a rate of 5 radians per second of game time.
                    var drawPosition = new Point(this.sim.moveComp.Location.Center.X, this.sim.moveComp.Location.Y - 55 + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5f) * 4f));

                    UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6183, drawPosition); // Speech bubble

                    // A 48 by 48 preview of the pet is drawn over the bubble, but only if the pet
                    // still exists in the permanent lookup.
                    if(SimManager.PermanentSimLookup.ContainsKey(myOrder.ItemID))
                        SimManager.PermanentSimLookup[myOrder.ItemID].AnimComp.EditorDraw(game, new Rectangle(drawPosition.X - 24, drawPosition.Y - 24, 48, 48), SimManager.PermanentSimLookup[myOrder.ItemID].UniqueID, false);
                }
            }
        }

        /// <summary>
        /// Overrides the base entry: instead of queuing at once, the customer heads for a podium.
        /// With no podium available, the customer says nothing is left and leaves.
        /// </summary>
        protected override void HandleEnteredShop()
        {
            myOrder = new CustomerOrder();

            // Find a pet podium to browse
            podium = shop.FindPetPodiumsToBrowse();

            if (podium != null)
            {              
                sim.Destination = podium.GetNavPoint();
            }
            else
            {
                sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ItemNoneLeft", sim), 2.0);             
                HandleLeaving();
                return;
            }

            // The value -1 marks that no pet has been chosen yet. Draw checks for it.
            myOrder.ItemID = -1;
            myOrder.Rating = 1;
            myOrder.SetupCustomer(sim);
            state = OrderState.CUSTOMPREQUEUE;
        }

        protected override void HandleCustomPreQueue()
        {
            if (pausecount > 0)
            {
                --pausecount;
                return;
            }

            sim.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup("GS_IWantThis", sim), 2.0);

            if (podium.stall.HasItemToSell)
            {
                // Compares the animal's base cost from the shop balance with the order price after
                // the shop's charm conversion.
                if (Editor_PriceSatisfaction.WouldBuyItem(GameStatePlayGame.shopBalance.GetBaseCostForAnimal(SimManager.PermanentSimLookup[podium.stall.petID] as ScriptSim_Animal), shop.ConvertPriceForCharm(myOrder.Price)))
                {
                    // Interest is flagged before queuing and removed again in ReactToChoiceEnd
                    // when the shop is player-owned, otherwise when the customer leaves.
                    podium.stall.FlaggedInterest++;
                    interestFlagged = true;
                    // The stall's set price and pet ID go into the order only after the first
                    // check passes. The later checks in ReactToFirstInLine and ReactToChoiceEnd
                    // then test this stored price.
                    myOrder.Price = podium.stall.setPrice;
                    myOrder.ItemID = podium.stall.petID;

                    // Runs the inherited queue entry that this class's HandleEnteredShop override
                    // replaced, then moves the order into QUEUING.
                    base.HandleEnteredShop();
                    state = OrderState.QUEUING;
                }
                else
                {
                    sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_PriceNever", sim), 2.0);                   
                    HandleLeaving();
                    return;
                }   
            }
            else
            {
                // if they went to buy an item and there wasn't one free.
                sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ItemNoneLeft", sim), 2.0);
                HandleLeaving();
            }
        }

        internal void HandleBarterEnd()
        {
            // Marks the order as accepted, which also stops Draw from showing the bubble.
            myOrder.Accepted = true;           
        }

        protected override void HandleCustomOnLeave()
        {           
            // Returns the interest unit only if this customer still holds it. After a player-owned
            // sale, ReactToChoiceEnd has already returned it.
            if (interestFlagged && podium != null)
            {
                podium.stall.FlaggedInterest--;
                interestFlagged = false;
            }

            if (boughtAnimal != null)
            {
                // If they were just in the shop removed at end of transaction. If they are following, they are removed by the controller sim
                SimManager.RemoveTemporarySim(boughtAnimal);
            }
        }

        protected override void ReactToFirstInLine()
        {
            // Before asking, the podium must still have stock, hold live animals and point to a
            // pet in the permanent lookup. Otherwise the customer says the item is gone and
            // leaves.
            if(podium != null && podium.stall.HasItemToSell && podium.stall.liveAnimals && SimManager.PermanentSimLookup.ContainsKey(podium.stall.petID))
            {            
                if (Editor_PriceSatisfaction.WouldBuyItem(GameStatePlayGame.shopBalance.GetBaseCostForAnimal(SimManager.PermanentSimLookup[podium.stall.petID] as ScriptSim_Animal), shop.ConvertPriceForCharm(myOrder.Price)))
                {
                    // Registers this order as the shop's current request before the base
                    // first-in-line reaction runs.
                    shop.ShopData.SetCustomerIntent(CustomerRequest.GS_BUYANIMAL, myOrder, this.npc);
                    base.ReactToFirstInLine();
                }
                else
                {
                    sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_PriceNever", sim), 2.0);
                    HandleLeaving();
                }                
            }
            else
            {        
                sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ItemNoneLeft", sim), 2.0);                
                HandleLeaving();
            }
        }

        protected override void HandleCustomWaitingService()
        {
            // Checked while waiting for service. If the pet is no longer available, the shop's
            // current request and this order are cleared before leaving.
            if (podium == null || !podium.stall.HasItemToSell || !podium.stall.liveAnimals || !SimManager.PermanentSimLookup.ContainsKey(podium.stall.petID))
            {
                sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ItemChangedLeaveQueue", sim), 2.0);
                shop.ShopData.ClearCustomerIntent();
                shop.CustomerOrders.Remove(myOrder);
                HandleLeaving();
            }
        }

        protected override void ReactToChoiceEnd()
        {          
            if (podium != null && podium.stall.HasItemToSell && podium.stall.liveAnimals && SimManager.PermanentSimLookup.ContainsKey(podium.stall.petID))
            {
                if (Editor_PriceSatisfaction.WouldBuyItem(GameStatePlayGame.shopBalance.GetBaseCostForAnimal(SimManager.PermanentSimLookup[podium.stall.petID] as ScriptSim_Animal), shop.ConvertPriceForCharm(myOrder.Price)))
                {                    
                    // First generate a new sim
                    boughtAnimal = SimManager.CreateSim(SimManager.PermanentSimLookup[podium.stall.petID].ToString(), false) as ScriptSim_Animal;
                    // Position it inside the shop so looks like it walked out from the counter
                    boughtAnimal.SetAndUseStartLocation(sim.moveComp.Location.X, sim.moveComp.Location.Y);
                    // The copy gets CanFollow set to false and the current map ID before it is
                    // given a SimOrder_FollowSim aimed at the buyer and registered as a temporary
                    // sim.
                    boughtAnimal.CanFollow = false;
                    boughtAnimal.CurrentLevel = GameStatePlayGame.GetCurrentMapID();

                    sim.SetupNearbyController();

                    boughtAnimal.SetScriptedBehaviour(new SimOrder_FollowSim(sim));
                    SimManager.AddTemporarySim(boughtAnimal);
                    
                    // The reputation effect is based on the animal's base cost against the
                    // charm-adjusted price for one unit, together with the shop's stats and
                    // service effect.
                    int repEffect = Editor_PriceSatisfaction.GetReputationForPrice(GameStatePlayGame.shopBalance.GetBaseCostForAnimal(boughtAnimal), shop.ConvertPriceForCharm(myOrder.Price), 1, shop.shopStats, shop.GetServiceEffect(), false);
                    if(shop.IsPlayerOwned())
                    {
                        SimManager.PermanentSimLookup[podium.stall.petID].AssociatedLevel = 99999;      // Fake assoc level so it goes nowhere
                        SimManager.PermanentSimLookup[podium.stall.petID].AssociatedHome = 99999;
                        // In a player-owned shop, the pet leaves the player's records and one item
                        // leaves the stall. The interest unit is returned here, and clearing
                        // interestFlagged stops HandleCustomOnLeave from returning it a second
                        // time.
                        GameStatePlayGame.saveData.PlayerData.RemoveAnimalID(podium.stall.petID);
                        podium.stall.RemoveOneItem();
                        podium.stall.FlaggedInterest--;
                        interestFlagged = false;
                    }
                    // Actually update the shops intake (add reputation and flag for dialogue reaction)
                    shop.ProcessTransaction(new ShopTransaction() { Name = boughtAnimal.Name, rep = GameStatePlayGame.shopBalance.tradeInRep, item = myOrder.ItemID, price = myOrder.Price, quantity = -1, afterBarterPrice = myOrder.EndPrice }, myOrder.CustomerID);
                    GameStatePlayGame.RepReaction(sim.moveComp, repEffect);
                    // The thank-you line follows the reputation effect: above 3 is positive, below
                    // 0 is negative, and 0 to 3 is neutral. For example, an effect of 2 gives a
                    // neutral line.
                    if (repEffect > 3)
                    {                      
                        sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ThanksPositive", sim), 2.0);
                    }
                    else if(repEffect < 0)
                    {
                        sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ThanksNegative", sim), 2.0);
                    }
                    else
                    {
                        sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ThanksNeutral", sim), 2.0);
                    }
                }
                else
                {
                    sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_PriceNever", sim), 2.0);
                }
            }
            else
            {
                // Would appear to be valid since they went to look at it in the first place but then it changed - dont go back to follow
                sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ItemChangedLeaveQueue", sim), 2.0);
            }

            // Runs after every branch, so the shop's request and this order are cleared whether or
            // not the sale went through.
            shop.ShopData.ClearCustomerIntent();
            shop.CustomerOrders.Remove(myOrder);
        }
    }
}
