/*
 * Drives a customer in a goods shop. It browses a list of podiums, may remark on each, and picks
 * the item on the last one if the price would satisfy it, then joins the base class's queue to buy
 * it. The flow is split across overrides that the SimOrder_ShopQueuer base calls:
 * HandleEnteredShop builds the browse list, HandleCustomPreQueue walks it with timed pauses, the
 * ReactTo and HandleCustomWaitingService hooks recheck the chosen stall while queued, and
 * ReactToChoiceEnd settles the purchase. A stall's FlaggedInterest is raised when its item is
 * chosen and lowered again when the order is settled, dropped or left; interestStall holds that
 * stall while the decrement is still owed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    class SimOrder_GoodStoreCustomer : SimOrder_ShopQueuer
    {
        /// <summary>
        /// Updates left in the current pause at a podium. -1 means not pausing; 0 marks a pause
        /// that has just run out and is handled once.
        /// </summary>
        int pausecount = -1;
        /// <summary>
        /// Podiums still to browse, front first. When one is left it is the stall the customer buys
        /// from, and later checks read podiums[0] as the chosen stall.
        /// </summary>
        List<InteractableObject> podiums;
        /// <summary>
        /// Stall whose FlaggedInterest this customer raised and has not yet given back;
        /// HandleCustomOnLeave lowers it if still set.
        /// </summary>
        Component_Stall interestStall;

        /// <summary>
        /// Loot table of the sim's preferred items. It is used to find podiums, to choose hint
        /// lines, and as the preference input to reputation.
        /// </summary>
        internal int firstChoiceLootTable;
        /// <summary>
        /// Passed through to FindPodiumsToBrowse when browsing starts.
        /// </summary>
        internal bool chooseWindowDisplay;

        public SimOrder_GoodStoreCustomer(Shop shop)
          : base(shop, null)
        {
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            // Gnome and Fairy customers get their own PATIENCE values; any other modifier keeps
            // the value the base class set.
            if (sim.CharacterTextModifier == "Gnome")
            {
                PATIENCE = 800;
            }
            else if (sim.CharacterTextModifier == "Fairy")
            {
                PATIENCE = 500;
            }

            firstChoiceLootTable = sim.GetFirstChoiceLootTable();
        }

        protected override string GetAwaitingServiceLine()
        {
            // The waiting line depends on whether bartering was decided for this order.
            if (myOrder.Bartering) return GetCachedLine("GS_AWAITING_SERVICE");
            return GetCachedLine("GS_AWAITING_SERVICE_NO_BARTER");
        }

        public override string ToString()
        {
            return "Good store - " + state;
        }

        internal override void Draw(BaseGame game)
        {
            base.Draw(game);

            // Shows the wanted item only while one is chosen (ItemID -1 means none yet), the order
            // is neither accepted nor declined, and the customer isn't leaving.
            if (myOrder != null && myOrder.ItemID != -1 && !myOrder.Accepted && !myOrder.Declined && state != OrderState.LEAVING)
            {
                if (NewUI.Settings.OverlaySummaryNPC)
                {
                    if (state == OrderState.WAITING_SERVICE)
                    {
                        // Both counts are cast to float so the patience bar gets a fraction;
                        // integer division would give only 0 or 1. Example: 300 of 600 gives 0.5.
                        sim.UIOverhead.SetItem(myOrder.ItemID, NewUI.Overlays.UIOverhead.ItemDisplay.Brass, (float)shop.ShopData.patienceCounter / (float)shop.ShopData.MaxPatience, NewUI.Overlays.UIOverhead.SetItemTypes.Item);
                    }
                    else
                    {
                        sim.UIOverhead.SetItem(myOrder.ItemID, NewUI.Overlays.UIOverhead.ItemDisplay.Brass, null, NewUI.Overlays.UIOverhead.SetItemTypes.Item);
                    }
                }
                else
                {
                    // Draws 55 pixels above the sim's top edge, bobbing up to 4 pixels with the
                    // sine of game time times 5, about one cycle every 1.26 seconds.
                    Point pos = new Point(sim.moveComp.Location.Center.X, sim.moveComp.Location.Y - 55 + (int)(System.Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5) * 4));

                    // Sprite 6183 is drawn first, and the item's sprite is drawn over it at the
                    // same point.
                    UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6183, pos);
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[myOrder.ItemID].GetInGameSprite(), pos);
                }
            }

            // Shopper debug view: the pause counter at the sim, each remaining podium numbered by
            // browse order, and a line to the podium currently aimed at.
            if (GameStatePlayGame.DebugDrawMode == DisplayedDebugInfo.Shopper && podiums != null)
            {
                game.DrawString(pausecount.ToString(), sim.moveComp.Location.Location.ToVector2(), Color.White);
                for (int i = 0; i < podiums.Count; i++)
                {
                    game.DrawStringInBox("#" + i, podiums[i].GetNavPoint().ToVector2(), Color.White, Color.Black, 5, null);
                }
                if (podiums.Count > 0)
                {
                    game.DrawLine(Color.White, podiums[0].Location.Center.ToVector2(), sim.moveComp.Centre, 2f);
                }
            }
        }

        protected override void HandleEnteredShop()
        {
            // A fresh order is created each time the shop is entered.
            myOrder = new CustomerOrder();

            // An NPC with an assigned object browses only that one; others ask the shop for
            // podiums that match their preferred table.
            if (npc != null && npc.usingthis != null)
            {
                podiums = new List<InteractableObject>();
                podiums.Add(npc.usingthis);
            }
            else
            {
                podiums = shop.FindPodiumsToBrowse(firstChoiceLootTable, chooseWindowDisplay);
            }

            if (podiums != null && podiums.Count > 0)
                sim.Destination = podiums[0].GetNavPoint();

            // -1 marks that no item has been chosen yet; Draw and the ReactTo checks rely on this.
            myOrder.ItemID = -1;

            myOrder.SetupCustomer(sim);

            // Whether to barter is fixed now, on entry, for the whole order.
            myOrder.Bartering = shop.ShouldBarter();

            //If we can't look at any of the preferred, go looking for anything
            if (podiums.Count == 0 && shop.FindAnyPodium() != null)
            {
                // With no preferred podiums, the customer heads for any podium. But podiums stays
                // empty, so the next pre-queue update takes its leaving branch.
                sim.Destination = shop.FindAnyPodium().GetNavPoint();
            }

            // Hands control to HandleCustomPreQueue on later updates.
            state = OrderState.CUSTOMPREQUEUE;
        }

        /// <summary>
        /// Called each update before queuing. Trace for one podium: pausecount starts at -1, so the
        /// single-podium branch hints, faces the podium and sets 40. The next 40 updates count down
        /// to 0. The update after that resets to -1 and, if the sim has arrived, decides to buy or
        /// leave; otherwise the 40-update wait repeats.
        /// </summary>
        protected override void HandleCustomPreQueue()
        {
            if (pausecount > 0)
            {
                // During the final pause, the customer keeps turning toward the podium it stands
                // at.
                if (podiums.Count == 1 && sim.Destination == podiums[0].GetNavPoint())
                {
                    sim.moveComp.TurnToFaceObject(podiums[0].Location.Center.ToVector2());
                }
                pausecount--;
                return;
            }
            else
            {
                // Runs once, when a pause has just ended at 0.
                if (pausecount != -1)
                {
                    pausecount = -1;
                    // Retargets the front podium, which after the RemoveAt below is the next one
                    // in line.
                    sim.Destination = podiums[0].GetNavPoint();
                    if (podiums.Count > 1)
                    {
                        sim.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ShortMoveOn", sim), 2);
                    }
                    else if (podiums.Count == 1 && sim.HasReachedDestination())
                    {
                        //Validate that it WOULD still buy the item in question (and has stock for it)
                        sim.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup("GS_IWantThis", sim), 2);
                        if (podiums[0].stall.HasItemToSell)
                        {
                            // Buys only if WouldBuyItem accepts the stall's set price against the
                            // item's cost; otherwise the customer leaves with a price line.
                            if(Editor_PriceSatisfaction.WouldBuyItem(LootManager.GetItemCost(podiums[0].stall), podiums[0].stall.setPrice))
                            {
                                //Note on the item that we're buying it here
                                //This is so the player can edit based on priority or higher demand
                                podiums[0].stall.FlaggedInterest++;
                                // Remembered so the interest can be given back if the order ends
                                // some other way.
                                interestStall = podiums[0].stall;
                                myOrder.Price = podiums[0].stall.setPrice;
                                myOrder.ItemID = podiums[0].stall.ItemToSell;
                                // The base handler runs only now, once an item is chosen, followed
                                // by the switch to QUEUING. The return skips the browsing steps
                                // below.
                                base.HandleEnteredShop();
                                state = OrderState.QUEUING;
                                return;
                            }
                            else
                            {
                                sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_PriceNever", sim), 2);
                                HandleLeaving();
                            }
                        }
                        else
                        {

                            sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_NoneLeft", sim), 2);
                            HandleLeaving();
                        }
                    }
                }
            }

            // With several podiums, the customer looks at the front one; once standing at it, it
            // drops that podium and pauses 60–99 updates before walking to the next.
            if (podiums.Count > 1)
            {
                //Maybe show some interest, then look at it
                HintAboutPodium();
                sim.moveComp.TurnToFaceObject(podiums[0].Location.Center.ToVector2());

                if (sim.HasReachedDestination())
                {
                    //Move on to next podium
                    podiums.RemoveAt(0);
                    pausecount = BaseGame.randgenerator.Next(60, 100);
                }
            }
            else if (podiums.Count == 1)
            {
                HintAboutPodium();
                sim.moveComp.TurnToFaceObject(podiums[0].Location.Center.ToVector2());
                // At the last podium, the customer waits 40 updates; then the pause-end step above
                // checks arrival and decides.
                pausecount = 40;
            }
            else
            {
                // With an empty list, the chosen line tells whether the shop has no items at all
                // or only none this customer wants; then the customer leaves.
                if (shop.HasNoItems())
                {
                    sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_NothingToBuy", sim), 2);
                }
                else
                {
                    sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_NothingIWant", sim), 2);
                }
                
                HandleLeaving();
            }
        }

        private void HintAboutPodium()
        {
            // 30% chance per call: Next(10) gives 0–9, and 0–2 pass. An empty tag means nothing is
            // said.
            if (BaseGame.randgenerator.Next(10) < 3)
            {
                string text = GetHintTag();

                if (!string.IsNullOrEmpty(text))
                {
                    sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup(text, sim), 2);
                }
            }
        }

        private string GetHintTag()
        {
            // An ItemToSell missing from FullItemLookup yields no hint.
            if (!LootManager.FullItemLookup.ContainsKey(podiums[0].stall.ItemToSell))
            {
                return ""; // Missing item error
            }

            // Each branch below draws its own random number. For an item in the preferred table,
            // the odds are a price remark 30%, an item-type remark 49% (0.7 × 0.7), and nothing
            // 21%. Items outside the table first get a 30% chance of the not-my-kind line.
            if (!LootManager.LootTables[firstChoiceLootTable].ContainsItemID(podiums[0].stall.ItemToSell) && BaseGame.randgenerator.Next(10) < 3)
            {
                return "GS_NotMyKindOfThing";
            }

            if (BaseGame.randgenerator.Next(10) < 3)
            {
                // Ecstatic and VeryPleased read as a low price, and VeryUnhappy and Fuming as
                // high. Every other column reaches the default label and reads as alright; the
                // order of labels inside a C# switch doesn't matter.
                switch (Editor_PriceSatisfaction.GetSatisfactionForPrice(LootManager.GetItemCost(podiums[0].stall), podiums[0].stall.setPrice))
                {
                    case SatisfactionColumn.Ecstatic:
                    case SatisfactionColumn.VeryPleased:
                        return "GS_PriceLow";
                    default:
                        return "GS_PriceAlright";
                    case SatisfactionColumn.VeryUnhappy:
                    case SatisfactionColumn.Fuming:
                        return "GS_PriceHigh";
                }
            }
            else if (BaseGame.randgenerator.Next(10) < 7)
            {
                switch (LootManager.FullItemLookup[podiums[0].stall.ItemToSell].typeOfPickup)
                {
                    case PickupType.WEAPON:
                        return "GS_LOOK_AT_WEAPON";
                    case PickupType.TOOLS:
                        return "GS_LOOK_AT_TOOL";
                    case PickupType.MADE_FOOD:
                        return "GS_LOOK_AT_COOKED";
                    case PickupType.FISH:
                        return "GS_LOOK_AT_FISH";
                    default:
                        return "GS_LOOK_AT_ITEM";
                }
            }

            return "";
        }

        internal void HandleBarterEnd()
        {
            myOrder.Accepted = true;
        }

        protected override void HandleCustomOnLeave()
        {
            // Interest not given back on another path is given back when the customer leaves.
            if (interestStall != null)
            {
                // Clearing the field stops a second leave from lowering the interest again.
                interestStall.FlaggedInterest--;
                interestStall = null;
            }
        }

        /// <summary>
        /// Gives back the interest for a chosen item and clears interestStall, so the leave handler
        /// won't lower it a second time. ItemID -1 means nothing was flagged.
        /// </summary>
        protected override void ReactToLongQueue()
        {
            if (myOrder != null && myOrder.ItemID != -1 && podiums.Count == 1 && podiums[0] != null)
            {
                podiums[0].stall.FlaggedInterest--;
                interestStall = null;
            }
        }

        protected override void ReactToPatienceRunOut()
        {
            // The base reaction runs first, then the same give-back as for a long queue.
            base.ReactToPatienceRunOut();

            if (myOrder.ItemID != -1 && podiums.Count == 1 && podiums[0] != null)
            {
                podiums[0].stall.FlaggedInterest--;
                interestStall = null;
            }
        }

        protected override void ReactToFirstInLine()
        {
            // Proceeds only when one podium is left, its stall still has something to sell, and
            // the item exists in FullItemLookup; in any other state the customer leaves with a
            // none-left line.
            if (podiums.Count == 1 && podiums[0] != null && podiums[0].stall.HasItemToSell && LootManager.FullItemLookup.ContainsKey(myOrder.ItemID))
            {
                //Check that there's still stock, and that it's still for sale
                //If it's not, find another stall and show that
                if (podiums[0].stall.ItemToSell == myOrder.ItemID)
                {
                    // Registers this order with ShopData as the current GS_BUYITEM request before
                    // the base first-in-line handling.
                    shop.ShopData.SetCustomerIntent(CustomerRequest.GS_BUYITEM, myOrder, npc);
                    base.ReactToFirstInLine();
                    return;
                }
                else
                {
                    // The stall has changed its item, so this looks for another podium still
                    // selling the wanted one and makes it the chosen stall. A null result is
                    // stored as well, and the later checks test for it.
                    podiums[0] = shop.FindPodiumWithItemForSale(myOrder.ItemID);

                    //We found an alternative podium with this item
                    if (podiums[0] != null)
                    {
                        shop.ShopData.SetCustomerIntent(CustomerRequest.GS_BUYITEM, myOrder, npc);
                        base.ReactToFirstInLine();

                        return;
                    }
                    sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ItemChangedLeaveQueue", sim), 2);

                    HandleLeaving();
                }
            }
            else
            {
                sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ItemNoneLeft", sim), 2);
                HandleLeaving();
            }
        }

        /// <summary>
        /// Runs while waiting to be served and rechecks the same conditions as ReactToChoiceEnd. If
        /// the stall no longer sells the chosen item, the intent and the order are dropped and the
        /// customer leaves.
        /// </summary>
        protected override void HandleCustomWaitingService()
        {
            //Check that there's still stock, and that it's still for sale
            //If it's not, leave the queue
            if (podiums.Count != 1 || podiums[0] == null || !podiums[0].stall.HasItemToSell || podiums[0].stall.ItemToSell != myOrder.ItemID 
                || !LootManager.FullItemLookup.ContainsKey(myOrder.ItemID))
            {
                sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ItemChangedLeaveQueue", sim), 2);
                shop.ShopData.ClearCustomerIntent();
                shop.CustomerOrders.Remove(myOrder);
                HandleLeaving();
            }
        }

        protected override void ReactToChoiceEnd()
        {
            // Settles the purchase only if the chosen stall still sells the chosen item.
            if (podiums.Count == 1 && podiums[0] != null && podiums[0].stall.HasItemToSell && podiums[0].stall.ItemToSell == myOrder.ItemID
                && LootManager.FullItemLookup.ContainsKey(myOrder.ItemID))
            {
                //Remove a stock of that item
                if (shop.IsPlayerOwned())
                {
                    // Stock and interest change here only in a player-owned shop. Elsewhere
                    // interestStall stays set, and the leave handler gives the interest back.
                    podiums[0].stall.RemoveOneItem();

                    podiums[0].stall.FlaggedInterest--;
                    interestStall = null;
                }

                //We bought it - let's close the books
                //Reputation is based on the price compared to the item's quality, the shop's stats,
                //the service the player gave and whether the item is one this customer prefers

                try
                {
                    // Reputation compares the item's reward price at the stall's quality with the
                    // charm-adjusted order price. It also weighs quality, shop stats, service, and
                    // whether the item is in the preferred table.
                    int reputationForItem = Editor_PriceSatisfaction.GetReputationForPrice(LootManager.FullItemLookup[myOrder.ItemID].GetRewardPriceBasedOnRating(podiums[0].stall.quality), shop.ConvertPriceForCharm(myOrder.Price), podiums[0].stall.quality, shop.shopStats,
                    shop.GetServiceEffect(), LootManager.LootTables[firstChoiceLootTable].ContainsItemID(myOrder.ItemID));

                    // The recorded rep is scaled by the shop's specialisation boost and truncated
                    // by the int cast, so 5 × 1.1 = 5.5 records 5. The reaction and thanks line
                    // below use the unscaled value.
                    shop.ProcessTransaction(new ShopTransaction { rep = (int)(reputationForItem * shop.GetItemBoostForSpecialisation(myOrder.ItemID)), 
                        item = myOrder.ItemID, afterBarterPrice = myOrder.EndPrice, price = myOrder.Price, quantity = 1 }, myOrder.CustomerID);

                    shop.RaiseLodeItemRating(myOrder.Rating);

                    GameStatePlayGame.RepReaction(sim.moveComp, reputationForItem);

                    // Above 3 is positive, below 0 negative, and 0 to 3 neutral.
                    if (reputationForItem > 3)
                    {
                        sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ThanksPositive", sim), 2);
                    }
                    else if (reputationForItem < 0)
                    {
                        sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ThanksNegative", sim), 2);
                    }
                    else
                    {
                        sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ThanksNeutral", sim), 2);
                    }
                }
                catch (System.Exception e)
                {
                    // Rethrows with the item, loot table and sim name, keeping the original as the
                    // inner exception.
                    throw new System.Exception("Failed setting rep for item " + myOrder.ItemID + " | Loot " + firstChoiceLootTable + " | " + sim.Name, e);
                }
            }
            else
            {
                //Bit of a dodgy error - when NPCs crowd a shop and then buy stock before the queue has got the time to remove them
                sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_ItemChangedLeaveQueue", sim), 2);
            }

            // Runs after both branches, so the shop's current intent and this order are cleared
            // once the choice ends.
            shop.ShopData.ClearCustomerIntent();
            shop.CustomerOrders.Remove(myOrder);
        }
    }
}
