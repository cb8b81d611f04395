/*
 * Has a sim water its home's farm plots on its level, visiting them in order of X plus Y. Once
 * every plot is watered, a player-family sim swaps this order for a fruit-farming order, while
 * other sims keep cycling. With no plots the sim occupies a work point and works there instead.
 * Off the level, each hour waters up to eight plots without walking.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor.NewUI.Overlays;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    public class SimOrder_Farm : SimOrder
    {
        private List<InteractableObject> farmPoints = new List<InteractableObject>();
        private ScriptObject_LevelMarker workPoint;
        private ScriptSim_NPC nPC;
        private int farmIdx;
        private bool wateredAll = false;
        public override string ToString() => "Farming";

        public override SimActivity GetActivity() => SimActivity.FARMING;

        /// <summary>
        /// Sorting by X + Y visits plots diagonally from the top-left, e.g. (32,16) with sum 48
        /// comes before (0,64) with sum 64. A leftover farmIdx past the end resets to 0, and
        /// wateredAll starts true only when no plot needs water.
        /// </summary>
        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            nPC = sim as ScriptSim_NPC;
            GameStatePlayGame.GetFarmPointsForLevel(farmPoints, sim.AssociatedLevel, sim.AssociatedHome);
            if(farmPoints.Count > 0)
            {
                farmPoints.Sort((a, b) => (a.Location.X + a.Location.Y).CompareTo(b.Location.X + b.Location.Y));
            }
            if(farmIdx > farmPoints.Count-1)
            {
                farmIdx = 0;
            }
            wateredAll = true;
            for(int i = 0; i < farmPoints.Count; i++)
            {
                if(farmPoints[i].growable.IsWaterRequired())
                {
                    wateredAll = false;
                    break;
                }
            }
        }

        internal override void HandleNewHourOutOfLevelOrder()
        {
            if(farmPoints.Count == 0)
            {
                GameStatePlayGame.GetFarmPointsForLevel(farmPoints, sim.AssociatedLevel, sim.AssociatedHome);
            }
            if (farmPoints.Count > 0)
            {
                // Continues from farmIdx and waters at most eight plots per hour; with 20 plots
                // the hours cover 0-7, 8-15, then 16-19, after which the round is marked done and
                // wraps to 0.
                for (int i = 0; i < 8 && farmIdx < farmPoints.Count; i++)
                {
                    if (farmPoints[farmIdx].growable.activeObject != null && farmPoints[farmIdx].growable.IsWaterRequired())
                    {
                        farmPoints[farmIdx].growable.GiveRequiredWater();
                    }
                    farmIdx++;
                }
                if(farmIdx > farmPoints.Count-1)
                {
                    wateredAll = true;
                    farmIdx = 0;
                }
            }
        }

        public override void Update()
        {
            // Sims outside the player family fall through to the next branch and keep watering.
            if(wateredAll && sim.IsPlayerFamily())
            {
                //Stop Farming
                sim.BrainOrders.RemoveAndCleanup<SimOrder_Farm>();
                sim.BrainOrders.PushToTop<SimOrder_FruitFarm>(null);
            }
            else if (farmPoints.Count > 0)
            {
                sim.Move(farmPoints[farmIdx].GetNavPoint());
                if (sim.HasReachedDestination())
                {
                    // GiveWater is called on every tick the plot still needs water; the sim moves
                    // to the next plot only once it no longer does, and passing the last plot
                    // marks the round done.
                    if (farmPoints[farmIdx].growable.activeObject != null && farmPoints[farmIdx].growable.IsWaterRequired())
                    {
                        farmPoints[farmIdx].growable.GiveWater();
                    }
                    else
                    {
                        farmIdx++;
                        if (farmIdx > farmPoints.Count-1)
                        {
                            wateredAll = true;
                            farmIdx = 0;
                        }
                    }
                }
            }
            else
            {
                // The work point is sought until found and occupied at once; the sim walks to it
                // and starts working when their areas overlap.
                if (workPoint == null)
                {
                    workPoint = GameStatePlayGame.FindWorkPoint(sim);
                    if (workPoint != null)
                    {
                        workPoint.Occupy(sim);
                    }
                }
                else if (workPoint.Location.Intersects(sim.moveComp.Location))
                {
                    if (!sim.Working)
                    {
                        sim.Working = true;
                    }
                }
                else
                {
                    sim.Move(workPoint.Location.Center);
                }
            }
        }

        internal override void FamilyOrderCompleteAwards()
        {
            FamilyOrders_Orders.OrderEffects[FamilyOrders_Orders.Orders.Farm].RewardCompletion(sim);
        }

        /// <summary>
        /// Frees the work point for other sims and clears the working flag.
        /// </summary>
        protected override void InternalCleanup()
        {
            if (workPoint != null)
            {
                workPoint.Occupy(null);
                workPoint = null;
            }
            sim.talkComponent.ClearDialogueQueue();
            sim.Working = false;
        }
    }
}
