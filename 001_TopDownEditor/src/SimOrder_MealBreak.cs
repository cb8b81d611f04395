/*
 * Sends a sim to eat. Update walks a four-state machine: with meal-break stock it goes straight to
 * the eating spot, otherwise it walks to the home's pantry, waits 100 updates and takes a random
 * cookable item from the larder, then goes to an eat point. HandleNewHourOutOfLevelOrder does the
 * same eating in one step when the sim is off the current level. The eaten and nofoodavailable
 * flags decide the family reward and the no-food dialogue, and InternalCleanup resets every field
 * so the order can run again.
 */
using MonoProtoFramework;
using TopDownEditor.NewUI.Screens;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace TopDownEditor
{
    class SimOrder_MealBreak : SimOrder
    {
        /// <summary>
        /// CHECK_FOR_FOOD leads to REACH_LARDER, then LARDER_SEARCH, then GO_EAT; with meal-break
        /// stock it jumps straight to GO_EAT.
        /// </summary>
        enum FoodState
        {
            CHECK_FOR_FOOD,
            REACH_LARDER,
            LARDER_SEARCH,
            GO_EAT
        }

        private FoodState state = FoodState.CHECK_FOR_FOOD;

        InteractableObject objectToHeadTo;
        Point headTo;
        /// <summary>
        /// Updates spent searching the larder; InternalCleanup sets it back to 100.
        /// </summary>
        int activityTime = 100;
        bool eaten = false;
        /// <summary>
        /// Set only when the larder search finds no cookable food; it blocks the reward and
        /// switches on the no-food dialogue.
        /// </summary>
        bool nofoodavailable = false;

        public override string ToString()
        {
            return ("Find food");
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.MEALBREAK;
        }


        /// <summary>
        /// Eats at most once per run: meal-break stock first, otherwise a random cookable larder
        /// item. If RemoveOneItem fails, eaten stays false and the next hour tries again.
        /// </summary>
        internal override void HandleNewHourOutOfLevelOrder()
        {
            if (!eaten)
            {
                if (GameStatePlayGame.saveData.PlayerData.MealBreak.Count > 0)
                {
                    sim.ReactToEating(GameStatePlayGame.saveData.PlayerData.MealBreak.GetItem(), false, true);
                    eaten = true;
                }
                else if (!GameStatePlayGame.saveData.PlayerData.newLarder.IsCompletelyEmpty())
                {
                    List<int> list = GameStatePlayGame.saveData.PlayerData.newLarder.GetContents(FilterForItems.COOKABLE_FOOD);

                    if (list.Count > 0)
                    {
                        int index = list[BaseGame.randgenerator.Next(list.Count)];

                        if (GameStatePlayGame.saveData.PlayerData.newLarder.RemoveOneItem(index))
                        {
                            sim.ReactToEating(LootManager.FullItemLookup[index], false, true);
                            eaten = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A meal taken from stock or from the larder earns the reward; finding the larder empty
        /// does not.
        /// </summary>
        internal override void FamilyOrderCompleteAwards()
        {
            if (eaten && nofoodavailable == false)
            {
                FamilyOrders_Orders.OrderEffects[FamilyOrders_Orders.Orders.MealBreak].RewardCompletion(sim, false);
            }
        }

        public override void Update()
        {
            switch (state)
            {
                case FoodState.CHECK_FOR_FOOD:

                    if (GameStatePlayGame.saveData.PlayerData.MealBreak.Count > 0)
                    {
                        state = FoodState.GO_EAT;
                    }
                    else
                    {
                        // When the home has no pantry the state does not change, so the search
                        // repeats on every update.
                        if (objectToHeadTo == null)
                        {
                            objectToHeadTo = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Pantry, sim.AssociatedHome);
                            if (objectToHeadTo != null)
                            {
                                headTo = objectToHeadTo.GetNavPoint();
                                state = FoodState.REACH_LARDER;
                            }
                        }
                    }

                    break;
                case FoodState.REACH_LARDER:

                    sim.Move(headTo);

                    if (sim.HasReachedDestination())
                    {
                        state = FoodState.LARDER_SEARCH;
                    }

                    break;
                case FoodState.LARDER_SEARCH:

                    // With activityTime at 100 the item is taken on the 100th update after
                    // arriving.
                    activityTime--;
                    if (activityTime <= 0)
                    {
                        List<int> list = GameStatePlayGame.saveData.PlayerData.newLarder.GetContents(FilterForItems.COOKABLE_FOOD);

                        if (list.Count > 0)
                        {
                            // Picks one id at random from the cookable list; a list with
                            // duplicates makes those items more likely.
                            int index = list[BaseGame.randgenerator.Next(list.Count)];

                            if (GameStatePlayGame.saveData.PlayerData.newLarder.RemoveOneItem(index))
                            {
                                sim.ReactToEating(LootManager.FullItemLookup[index], false, true);
                                eaten = true;
                            }
                        }
                        else
                        {
                            nofoodavailable = true;
                            sim.talkComponent.AddDialogue(TextManager.Get("MealBreakNoFood"), 2.0);
                        }

                        // The state moves on whether or not food was found, so the sim still goes
                        // to sit down after the no-food line.
                        state = FoodState.GO_EAT;
                    }

                    break;
                case FoodState.GO_EAT:

                    // The first GO_EAT update reserves an eat point; walking towards it starts on
                    // the next update.
                    if (occupiedMarker == null)
                    {
                        occupiedMarker = GameStatePlayGame.FindEatPoint(sim, true);
                        OccupyMarker();
                    }
                    else
                    {
                        if (occupiedMarker.Location.Intersects(sim.moveComp.Location))
                        {
                            // Facing is set only while the sim is standing still, so the walk's
                            // own facing is not overridden.
                            if (!sim.moveComp.MovedThisFrame)
                            {
                                sim.moveComp.SetFacing(occupiedMarker.GetFacingDirection());
                            }
                            // Here only meal-break stock can be eaten; a sim that ate from the
                            // larder or found nothing just stays seated.
                            if (!eaten)
                            {
                                if (GameStatePlayGame.saveData.PlayerData.MealBreak.Count > 0)
                                {
                                    if (!sim.Eating)
                                    {
                                        sim.Eating = true;
                                    }
                                    sim.ReactToEating(GameStatePlayGame.saveData.PlayerData.MealBreak.GetItem(), false, true);
                                    eaten = true;
                                }
                            }
                        }
                        else
                        {
                            sim.Move(occupiedMarker.Location.Center);
                        }
                    }
                    break;
            }
        }

        internal override string GetDialogue()
        {
            return TextManager.Get("MealBreakNoFood");
        }

        /// <summary>
        /// True only after an empty larder search and once the order has reached GO_EAT.
        /// </summary>
        internal override bool HasDialogue()
        {
            if (state == FoodState.GO_EAT && nofoodavailable)
            {
                return true;
            }
            return false;
        }

        protected override void InternalCleanup()
        {
            // Schedules the next toilet visit 1 to 6 hours ahead, because Next excludes its upper
            // bound of 7.
            sim.SetExpectedToiletHour(BaseGame.randgenerator.Next(1, 7));
            sim.Eating = false;
            state = FoodState.CHECK_FOR_FOOD;
            activityTime = 100;
            objectToHeadTo = null;
            eaten = false;
            nofoodavailable = false;
        }
    }
}
