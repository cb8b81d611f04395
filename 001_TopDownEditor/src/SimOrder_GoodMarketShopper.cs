/*
 * Runs a shopper NPC at a market event that walks between random stalls, comments on each, and
 * leaves the level after a growing number of visits; reaching the player's stall makes it try to
 * buy instead. visitedCount doubles as the state: zero or more counts stalls visited while
 * browsing, -1 means walking to the level exit, and -2 means buying at the player's stall. Update
 * drives the cycle each frame: it picks a target, reacts when HasReachedDestination reports
 * arrival, and removes the sim at the exit. HandleBarterEnd is the hook that ends a barter and
 * sends the shopper away.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    class SimOrder_GoodMarketShopper : SimOrder
    {
        int visitedCount;
        InteractableObject target;

        /// <summary>
        /// Stall pool for the current map: FaeMarketEvent on Cabaret_Du_Fae and E_ergreen,
        /// GoodMarketEvent everywhere else. It is evaluated on every access, so it follows the map
        /// in play.
        /// </summary>
        List<InteractableObject> StallList 
        {
            get
            {
                if(GameStatePlayGame.IsCurrentMap(LevelLookup.Cabaret_Du_Fae) || GameStatePlayGame.IsCurrentMap(LevelLookup.E_ergreen))
                {
                    return FaeMarketEvent.StallList;
                }
                else
                {
                   return GoodMarketEvent.StallList;
                }
            }
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Update()
        {
            //If we have no target and aren't leaving or buying, then we need to find a new one
            if (target == null && visitedCount >= 0)
            {
                //If there's any live stalls
                if (StallList.Count > 0)
                {
                    //Select a stall at random from the list
                    target = StallList[BaseGame.randgenerator.Next(StallList.Count)];

                    // With no stalls the target stays null. An arrival then falls into the else
                    // branch below, where neither -1 nor -2 matches, so the sim just waits.
                    sim.Destination = target.GetNavPoint();
                }
            }

            //Once we reach our destination, check the stall for content
            if (sim.HasReachedDestination())
            {
                if (target != null && visitedCount >= 0)
                {
                    //If there are items at the stall then show some interest/dlg
                    if (target.Occupied)
                    {
                        //If it's the player's stall, give this order decent priority to buy
                        if ((object)target == GameStatePlayGame.player.stall)
                        {
                            // The cast to object makes this a reference comparison with the
                            // player's stall. Setting -2 switches the sim to buying, and the
                            // visit-count block below is skipped.
                            visitedCount = -2;
                        }
                        else
                        {
                            // Half the time the shopper remarks on a stall that isn't the
                            // player's.
                            if (BaseGame.randgenerator.Next(2) == 1)
                            {
                                sim.talkComponent.AddDialogue(TextManager.Get("NPCStallItemsAcceptablePrice"), 2);
                            }
                        }
                    }
                    else
                    {
                        sim.talkComponent.AddDialogue(TextManager.Get("NPCNoItemsAtStall"), 2);
                    }

                    if (visitedCount >= 0)
                    {
                        // The chance to leave is visitedCount in 1000. Next(1000) returns 0–999,
                        // so on the 5th visit only 0–4 pass, a 0.5% chance.
                        visitedCount++;
                        //Make them leave the stall more and more often as they have visited more
                        if (BaseGame.randgenerator.Next(1000) < visitedCount)
                        {
                            sim.talkComponent.AddDialogue(TextManager.Get("NPCShopperLeaving"), 2);
                            visitedCount = -1;
                            sim.Destination = GameStatePlayGame.FindLevelExit();
                        }
                        else
                        {
                            // Clearing the target makes the next Update pick a fresh random stall,
                            // which may be the same one.
                            target = null;
                        }
                    }
                }
                else
                {
                    //They're leaving the level
                    if (visitedCount == -1)
                    {
                        // Arriving while at -1 means the exit has been reached.
                        SimManager.RemoveTemporarySim(sim);
                    }
                    else if (visitedCount == -2)
                    {
                        // Runs on each arrived update while at -2. With nothing left for sale, the
                        // shopper gives up and heads out.
                        if (GameStatePlayGame.player.HasItemsForSale() == false)
                        {
                            sim.talkComponent.AddDialogue(TextManager.Get("NPCNoItemsAtStall"), 2);
                            sim.Destination = GameStatePlayGame.FindLevelExit();
                            visitedCount = -1;
                        }
                        else
                        {
                            if(GameStatePlayGame.player.ShouldBarter())
                            {
                                sim.talkComponent.AddDialogue(TextManager.Get("NPCStallItemsAcceptablePrice"), 2);
                                // visitedCount stays -2 here; only HandleBarterEnd moves the
                                // shopper to leaving after a barter.
                                GameStatePlayGame.player.HasStartedBarterGame(sim as ScriptSim_NPC);
                            }
                            else
                            {
                                // Without a barter, the sale completes at once and the shopper
                                // leaves.
                                GameStatePlayGame.player.QuickSellItem(sim as ScriptSim_NPC);
                                sim.talkComponent.AddDialogue(TextManager.Get("NPCShopperQuickSell"), 2);
                                sim.Destination = GameStatePlayGame.FindLevelExit();
                                visitedCount = -1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets -1 so the next arrival, at the exit, removes the sim.
        /// </summary>
        internal void HandleBarterEnd()
        {
            sim.talkComponent.AddDialogue(TextManager.Get("NPCShopperBarterSoldLeaving"), 2);
            sim.Destination = GameStatePlayGame.FindLevelExit();
            visitedCount = -1;
        }
    }
}
