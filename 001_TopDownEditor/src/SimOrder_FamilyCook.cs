/*
 * Has a sim cook one meal for the family: take ingredients at the home's pantry, cook at a free
 * marker or the stove, then set the dish at the home's meal-break spot, where it is recorded in
 * the save data and the cook reacts to eating it. A single ingredient that forms no recipe is
 * served as it is, and the order then rests in COMPLETE, which Update ignores. The destination
 * field is reused for the pantry, the stove and the meal-break spot, so it is cleared between
 * stages to force a fresh lookup. Off the level, hourly calls gather and then serve the meal.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor.NewUI.Overlays;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    public class SimOrder_FamilyCook : SimOrder
    {
        enum CookingStage
        {
            GATHER_INGREDIENTS,
            COOK,
            COOKING,
            PUT_ON_TABLE,
            /// <summary>
            /// Terminal stage; neither Update nor the hourly handler acts on it.
            /// </summary>
            COMPLETE
        }

        /// <summary>
        /// Shared target for the pantry, the stove and the meal-break spot in turn.
        /// </summary>
        private InteractableObject destination;

        private List<PickupableObject> items = new List<PickupableObject>();
        private CookingStage currentStage = CookingStage.GATHER_INGREDIENTS;
        private ScriptObject_LevelMarker cookmarker;
        private int cookingtimer = 0;

        public override SimActivity GetActivity() => SimActivity.FAMILY_COOK;

        public override string ToString() => "Cook";

        protected override void InternalCleanup()
        {
            base.InternalCleanup();
            sim.talkComponent.ClearDialogue();
            ClearCookMarker();
        }

        private void ClearCookMarker()
        {
            if (cookmarker != null)
            {
                cookmarker.Occupy(null);
                cookmarker = null;
            }
        }

        /// <summary>
        /// Takes two off-level hours: the first only fills items from the larder without changing
        /// stage, and the second writes the mixed dish, or a lone ingredient, to the meal break
        /// with count 1 and completes. If the first hour finds nothing, later hours keep trying.
        /// </summary>
        internal override void HandleNewHourOutOfLevelOrder()
        {
            if (currentStage != CookingStage.COMPLETE)
            {
                if (items.Count == 0)
                {
                    GameStatePlayGame.GetLarderItemsForCooking(items, sim);
                }
                else
                {
                    PickupableObject item = RecipeManager.CheckForMix(items);
                    if (item == null && items.Count == 1)
                    {
                        item = items[0];
                    }
                    if (item != null)
                    {
                        GameStatePlayGame.saveData.PlayerData.MealBreak.UID = item.UniqueID;
                        GameStatePlayGame.saveData.PlayerData.MealBreak.StarRating = item.StarRating;
                        GameStatePlayGame.saveData.PlayerData.MealBreak.Count = 1;
                    }
                    currentStage = CookingStage.COMPLETE;
                    items.Clear();
                }
            }
        }

        internal override void FamilyOrderCompleteAwards()
        {
            FamilyOrders_Orders.OrderEffects[FamilyOrders_Orders.Orders.CookForFamily].RewardCompletion(sim);
        }

        public override void Update()
        {
            switch (currentStage)
            {
                case CookingStage.GATHER_INGREDIENTS:
                    if (destination == null)
                    {
                        destination = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Pantry, sim.AssociatedHome);
                        break;
                    }
                    sim.Move(destination.GetNavPoint());
                    if (sim.HasReachedDestination())
                    {
                        // Unlike the sale cook there is no cooldown, so a failed check repeats on
                        // each arrival.
                        if (GameStatePlayGame.GetLarderItemsForCooking(items, sim))
                        {
                            currentStage = CookingStage.COOK;
                        }
                        else
                        {
                            sim.talkComponent.OverrideDialogue(TextManager.Get("SimCookingNoIngredients"), 2f);
                        }
                        // Cleared on both outcomes: after success so COOK looks up the stove
                        // instead of reusing the pantry, after failure so the pantry is found
                        // again next tick and checked once more.
                        destination = null;
                        break;
                    }
                    break;
                case CookingStage.COOK:
                    if (cookmarker == null)
                    {
                        cookmarker = GameStatePlayGame.FindMarkerNotOccupied(MarkerType.COOKING, sim.AssociatedHome);
                    }
                    // The marker is preferred and claimed each tick; the stove is sought only
                    // without one, and with neither the stage waits here.
                    if (cookmarker != null)
                    {
                        cookmarker.Occupy(sim);
                    }
                    else if (destination == null)
                    {
                        destination = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Stove, sim.AssociatedHome);
                    }
                    if (cookmarker != null || destination != null)
                    {
                        if (cookmarker != null)
                        {
                            sim.Move(cookmarker.Location.Center);
                        }
                        else
                        {
                            sim.Move(destination.GetNavPoint());
                        }
                        if (sim.HasReachedDestination())
                        {
                            if (cookmarker != null)
                            {
                                sim.moveComp.SetFacing(cookmarker.GetFacingDirection());
                            }
                            currentStage = CookingStage.COOKING;
                            break;
                        }
                    }
                    break;
                case CookingStage.COOKING:
                    cookingtimer++;
                    // Facing is reapplied every tick so the sim stays turned toward the marker
                    // while cooking.
                    if (cookmarker != null)
                    {
                        sim.moveComp.SetFacing(cookmarker.GetFacingDirection());
                    }
                    if (cookingtimer > GetSpeedToCook())
                    {
                        // A single ingredient with no recipe is still served; with no result at
                        // all the order completes empty-handed.
                        PickupableObject result = RecipeManager.CheckForMix(items);
                        if (result == null && items.Count == 1)
                        {
                            result = items[0];
                        }
                        items.Clear();
                        cookingtimer = 0;
                        // Cleared so PUT_ON_TABLE looks up the meal-break spot instead of reusing
                        // the stove.
                        destination = null;
                        ClearCookMarker();
                        if (result != null)
                        {
                            items.Add(result);
                            currentStage = CookingStage.PUT_ON_TABLE;
                        }
                        else
                        {
                            currentStage = CookingStage.COMPLETE;
                        }
                    }
                    break;
                case CookingStage.PUT_ON_TABLE:
                    if (destination == null)
                    {
                        destination = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Mealbreak, sim.AssociatedHome);
                        break;
                    }
                    sim.Move(destination.GetNavPoint());
                    if (sim.HasReachedDestination())
                    {
                        // Items holds the single result added when cooking ended; it fills the
                        // meal-break slot with count 1, then the cook reacts to eating it.
                        while (items.Count > 0)
                        {
                            GameStatePlayGame.saveData.PlayerData.MealBreak.UID = items[0].UniqueID;
                            GameStatePlayGame.saveData.PlayerData.MealBreak.StarRating = items[0].StarRating;
                            GameStatePlayGame.saveData.PlayerData.MealBreak.Count = 1;

                            sim.ReactToEating(GameStatePlayGame.saveData.PlayerData.MealBreak.GetItem(), false, true);
                            items.RemoveAt(0);

                            currentStage = CookingStage.COMPLETE;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Ten times the sale cook's base: speed 30 gives 2000 - 60 = 1940 ticks. Assumes the owner
        /// is a ScriptSim_NPC.
        /// </summary>
        private int GetSpeedToCook()
        {
            ScriptSim_NPC npc = sim as ScriptSim_NPC;
            return 2000 - npc.stats.GetSpeed(npc.GetCurrentAge(), npc.GetSpiritEffect(StatType.SPEED)) * 2;
        }

        private double GetPercentDone()
        {
            return (double)cookingtimer / GetSpeedToCook();
        }

        /// <summary>
        /// Shows the recipe result with progress while cooking; otherwise every held item bobs
        /// overhead, 40 pixels apart and 55 pixels up.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            base.Draw(game);

            int cookingnpcspriteid = 6183;
            if (currentStage == CookingStage.COOKING)
            {
                if (RecipeManager.CheckForMix(items) != null)
                {
                    sim.UIOverhead.SetItem(RecipeManager.CheckForMix(items).UniqueID, UIOverhead.ItemDisplay.CountUp, (float)GetPercentDone());
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i++)
                {
                    Point drawpos = new Point(sim.moveComp.Location.Center.X - (items.Count * 40) / 2 + i * 40,
                        sim.moveComp.Location.Y - 55 + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5) * 4));
                    UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, cookingnpcspriteid, drawpos);
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, items[i].GetInGameSprite(), drawpos);
                }
            }
        }
    }
}
