/*
 * Runs a shopper NPC that visits only the stall the player is using. When the player is at a
 * stall, it walks up, may react to the player's items and price, and then either leaves or tries
 * to buy. visitedCount is the state: zero or more counts visits, -1 means heading for the level
 * exit, and -2 means buying. Update checks each frame whether the player still has a stall,
 * handles arrival, and removes the sim at the exit. HandleBarterEnd sends the shopper away after a
 * barter.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    class SimOrder_StallShopper : SimOrder
    {
        int visitedCount;
        InteractableObject target;

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Update()
        {


            if (target == null)
            {
                // Targets the player's interaction object only when it has a Stall, the player
                // holds a stall, and this shopper isn't leaving.
                if (GameStatePlayGame.player.ObjToInteract != null && GameStatePlayGame.player.ObjToInteract.Stall != null && GameStatePlayGame.player.stall != null && visitedCount != -1)
                {
                    target = GameStatePlayGame.player.ObjToInteract;

                    sim.Destination = target.GetNavPoint();
                }
            }
            else
            {
                //If the player is no longer at the fair stall, go somewhere else
                if (GameStatePlayGame.player.stall == null)
                {
                    // Checked on every update while a target is held, including the -2 buying
                    // state, so the shopper leaves as soon as the player no longer has a stall.
                    target = null;
                    visitedCount = -1;

                    sim.Destination = GameStatePlayGame.FindLevelExit();
                }
            }

            //If the player is at the fair stall
            //and they're not walking away
            //Stop and interupt them, if it's a nice or extest item and they see it enough times
            if (sim.HasReachedDestination())
            {
                if (target != null && visitedCount >= 0)
                {
                    // Faces the player, not the stall object.
                    sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);

                    //They see the item and interupt the player
                    if (BaseGame.randgenerator.Next(2) == 1)
                    {
                        // With nothing for sale or an unacceptable price, the shopper leaves. An
                        // acceptable price moves it to -2, which makes the block below skip the
                        // visit count.
                        if (GameStatePlayGame.player.HasItemsForSale() == false)
                        {
                            sim.talkComponent.AddDialogue(TextManager.Get("NPCNoItemsAtStall"), 2);
                            sim.Destination = GameStatePlayGame.FindLevelExit();
                            visitedCount = -1;
                        }
                        else if (GameStatePlayGame.player.IsPriceAcceptable())
                        {
                            sim.talkComponent.AddDialogue(TextManager.Get("NPCStallItemsAcceptablePrice"), 2);
                            visitedCount = -2;
                        }
                        else
                        {
                            sim.talkComponent.AddDialogue(TextManager.Get("NPCStallItemsUnacceptablePrice"), 2);
                            sim.Destination = GameStatePlayGame.FindLevelExit();
                            visitedCount = -1;
                        }
                    }

                    if (visitedCount >= 0)
                    {
                        // The chance to leave is visitedCount in 1000. Next(1000) gives 0–999, so
                        // on the 3rd visit only 0–2 pass, a 0.3% chance.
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
                            // Dropping the target lets the next Update retarget the player's
                            // current stall object.
                            target = null;
                        }
                    }
                }
                else
                {
                    //They're leaving the level
                    if (visitedCount == -1)
                    {
                        // Reaching the exit while at -1 removes the temporary sim.
                        SimManager.RemoveTemporarySim(sim);
                    }
                    else if (visitedCount == -2)
                    {
                        // Rechecked on each arrived update while at -2, so a price change before
                        // the sale makes the shopper leave.
                        if (GameStatePlayGame.player.IsPriceAcceptable() == false)
                        {
                            sim.talkComponent.AddDialogue(TextManager.Get("NPCStallItemsUnacceptablePrice"), 2);
                            sim.Destination = GameStatePlayGame.FindLevelExit();
                            visitedCount = -1;
                        }
                        else
                        {
                            if(GameStatePlayGame.player.ShouldBarter())
                            {
                                // Unlike the quick sale, this leaves visitedCount unchanged;
                                // HandleBarterEnd is what moves the shopper to -1.
                                GameStatePlayGame.player.HasStartedBarterGame(sim as ScriptSim_NPC);
                            }
                            else
                            {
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
        /// Ends a barter with a closing line and sends the shopper to the level exit.
        /// </summary>
        internal void HandleBarterEnd()
        {
            sim.talkComponent.AddDialogue(TextManager.Get("NPCShopperBarterSoldLeaving"), 2);
            sim.Destination = GameStatePlayGame.FindLevelExit();
            visitedCount = -1;
        }
    }
}
