/*
 * Keeps a sim cooking for sale in a loop: it takes larder ingredients at the home's pantry, walks
 * to a free cooking marker or falls back to the stove, waits out a speed-scaled timer, mixes the
 * ingredients into a recipe result and carries that back into the larder. The stage field carries
 * progress between Update calls, and the pantry, marker and stove are cached once found. While the
 * sim is off the level, HandleNewHourOutOfLevelOrder does the work in hourly jumps, and Draw shows
 * progress overhead.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor.NewUI.Overlays;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    public class SimOrder_Cook : SimOrder
    {
        enum CookingStage
        {
            GATHER_INGREDIENTS,
            COOK,
            COOKING,
            RETURN_TO_LARDER
        }

        private InteractableObject pantry;
        private InteractableObject stovefallback;
        private ScriptObject_LevelMarker cookmarker;

        /// <summary>
        /// Ingredients while gathering and cooking, then only the cooked result on the way back.
        /// </summary>
        private List<PickupableObject> items = new List<PickupableObject>();
        private CookingStage currentStage = CookingStage.GATHER_INGREDIENTS;
        private int cookingtimer = 0;
        /// <summary>
        /// Update ticks to wait at the pantry before looking again after finding no ingredients.
        /// </summary>
        private int checkingredientcooldown = 0;

        public override SimActivity GetActivity() => SimActivity.COOK;

        public override string ToString() => "Cook";

        /// <summary>
        /// Releases the cooking marker so another sim can claim it once this order ends.
        /// </summary>
        protected override void InternalCleanup()
        {
            base.InternalCleanup();
            sim.talkComponent.ClearDialogue();
            ClearCookMarker();
        }

        /// <summary>
        /// Each off-level hour moves one step: with nothing in hand it tries to take ingredients
        /// and jumps to COOK; otherwise a mixable set goes into the larder as its recipe result, a
        /// lone item in RETURN_TO_LARDER goes in as is, and the cycle restarts. Example: one hour
        /// takes ingredients, the next deposits the dish.
        /// </summary>
        internal override void HandleNewHourOutOfLevelOrder()
        {
            if (items.Count == 0)
            {
                if (GameStatePlayGame.GetLarderItemsForCooking(items, sim))
                {
                    currentStage = CookingStage.COOK;
                }
            }
            else
            {
                if (RecipeManager.CheckForMix(items) is PickupableObject finalItem)
                {
                    GameStatePlayGame.saveData.PlayerData.newLarder.TryToAddOneItem(finalItem);
                }
                else if (items.Count == 1 && currentStage == CookingStage.RETURN_TO_LARDER)
                {
                    GameStatePlayGame.saveData.PlayerData.newLarder.TryToAddOneItem(items[0]);
                }
                items.Clear();
                currentStage = CookingStage.GATHER_INGREDIENTS;
            }
        }

        internal override void FamilyOrderCompleteAwards()
        {
            FamilyOrders_Orders.OrderEffects[FamilyOrders_Orders.Orders.CookForSale].RewardCompletion(sim);
        }

        public override void Update()
        {
            switch (currentStage)
            {
                case CookingStage.GATHER_INGREDIENTS:
                    // The lookup takes a tick of its own; walking starts on the next Update.
                    if (pantry == null)
                    {
                        pantry = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Pantry, sim.AssociatedHome);
                        break;
                    }
                    sim.Move(pantry.GetNavPoint());
                    if (sim.HasReachedDestination())
                    {
                        // Arrival is rechecked every tick, so the cooldown counts down only while
                        // standing at the pantry.
                        if (checkingredientcooldown > 0)
                        {
                            checkingredientcooldown--;
                            break;
                        }
                        if (GameStatePlayGame.GetLarderItemsForCooking(items, sim))
                        {
                            currentStage = CookingStage.COOK;
                            break;
                        }
                        else
                        {
                            sim.talkComponent.OverrideDialogue(TextManager.Get("SimCookingNoIngredients"), 2f);
                            // With no ingredients the sim complains, then waits 200 ticks before
                            // another try.
                            checkingredientcooldown = 200;
                        }
                    }
                    break;
                case CookingStage.COOK:
                    // A free cooking marker is preferred and re-occupied each tick; the stove is
                    // sought only when no marker is found, and with neither the stage stays here
                    // and searches again next tick.
                    if (cookmarker == null)
                    {
                        cookmarker = GameStatePlayGame.FindMarkerNotOccupied(MarkerType.COOKING, sim.AssociatedHome);
                    }
                    if (cookmarker != null)
                    {
                        cookmarker.Occupy(sim);
                    }
                    else if (stovefallback == null)
                    {
                        stovefallback = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Stove, sim.AssociatedHome);
                    }
                    if (cookmarker != null || stovefallback != null)
                    {
                        if (cookmarker != null)
                        {
                            sim.Move(cookmarker.Location.Center);
                        }
                        else
                        {
                            sim.Move(stovefallback.GetNavPoint());
                        }
                        if (sim.HasReachedDestination())
                        {
                            if (cookmarker != null)
                            {
                                // At a marker the sim turns to the marker's set direction; at the
                                // stove its facing is left alone.
                                sim.moveComp.SetFacing(cookmarker.GetFacingDirection());
                            }
                            currentStage = CookingStage.COOKING;
                            break;
                        }
                    }
                    break;
                case CookingStage.COOKING:
                    cookingtimer++;
                    // The timer counts Update calls; the result replaces the ingredients and the
                    // marker is freed before heading back.
                    if (cookingtimer > GetSpeedToCook())
                    {
                        if (RecipeManager.CheckForMix(items) is PickupableObject result)
                        {
                            items.Clear();
                            items.Add(result);
                            cookingtimer = 0;
                            ClearCookMarker();
                            currentStage = CookingStage.RETURN_TO_LARDER;
                        }
                    }
                    break;
                case CookingStage.RETURN_TO_LARDER:
                    if (pantry == null)
                    {
                        pantry = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Pantry, sim.AssociatedHome);
                        break;
                    }
                    sim.Move(pantry.GetNavPoint());
                    if (sim.HasReachedDestination())
                    {
                        // Every held item goes into the larder one at a time and gathering starts
                        // again.
                        while (items.Count > 0)
                        {
                            GameStatePlayGame.saveData.PlayerData.newLarder.TryToAddOneItem(items[0]);
                            items.RemoveAt(0);
                            currentStage = CookingStage.GATHER_INGREDIENTS;
                        }
                    }
                    break;
            }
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
        /// Assumes the owner is a ScriptSim_NPC. Each speed point cuts two ticks: speed 30 gives
        /// 200 - 60 = 140 ticks.
        /// </summary>
        private int GetSpeedToCook()
        {
            ScriptSim_NPC npc = sim as ScriptSim_NPC;
            return 200 - npc.stats.GetSpeed(npc.GetCurrentAge(), npc.GetSpiritEffect(StatType.SPEED)) *2;
        }

        /// <summary>
        /// Fraction of the cooking time passed, for example 70 of 140 ticks gives 0.5, used as the
        /// overhead progress value.
        /// </summary>
        private double GetPercentDone()
        {
            return (double)cookingtimer / GetSpeedToCook();
        }

        /// <summary>
        /// While cooking it shows the expected recipe result filling up. Otherwise, with the NPC
        /// overlay summary on, the carried result shows full on the way back and held items show
        /// otherwise; with it off, each item is drawn 40 pixels apart, 55 pixels above the sim,
        /// bobbing 4 pixels on a sine.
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
                if (NewUI.Settings.OverlaySummaryNPC && currentStage == CookingStage.RETURN_TO_LARDER)
                {
                    sim.UIOverhead.SetItem(items[0].UniqueID, UIOverhead.ItemDisplay.CountUp, 1f);
                }
                else if (NewUI.Settings.OverlaySummaryNPC)
                {
                    sim.UIOverhead.SetItem(items, UIOverhead.ItemDisplay.Normal);
                }
                else
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        // Example with three items: the x offsets from the sim's centre are -60,
                        // -20 and +20.
                        Point drawpos = new Point(sim.moveComp.Location.Center.X - (items.Count * 40) / 2 + i * 40,
                            sim.moveComp.Location.Y - 55 + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5) * 4));
                        UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, cookingnpcspriteid, drawpos);
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, items[i].GetInGameSprite(), drawpos);
                    }
                }
            }
        }
    }
}
