/*
 * Runs a chase between two sims. The controller order, on the chasing sim, builds routes for both
 * sides and replaces the target sim's orders with a non-controller partner order. The chaser first
 * closes in on the target; a callback then boosts both speeds and releases the target from its
 * wait. After that both head for the same two randomly picked map interest points. Each side
 * cancels in Update when its counterpart's chase is no longer on top, and the controller's cleanup
 * cancels the partner and returns the pooled list.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class SimOrder_PetChase : SimOrder
    {
        /// <summary>
        /// Number of interest points a map must have for a chase; Init cancels on maps with fewer.
        /// </summary>
        public const int CHASE_INTEREST_POINTS = 2;

        public readonly bool IsController;
        public readonly ScriptSimBase TargetSim;

        /// <summary>
        /// On the controller this is the partner order; on the partner itself it stays null.
        /// </summary>
        public SimOrder_PetChase TargetOrder;
        public List<ScriptObject_LevelMarker> InterestPoints;

        public SimOrder_PetChase(bool isController, ScriptSimBase targetSim)
        {
            IsController = isController;
            TargetSim = targetSim;
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            CancelOnRouteFailed = true;
            base.Init(sim, inObject);

            // Partner orders skip all of this; the controller builds and starts their state
            // machine.
            if (IsController)
            {
                if (!sim.Active || !TargetSim.Active || sim.CurrentLevel != TargetSim.CurrentLevel || GameStatePlayGame.currentMap.MapInterestPoints.Count < CHASE_INTEREST_POINTS)
                {
                    Cancel();
                    return;
                }
                // A pooled list. InternalCleanup gives it back, but only for the controller, and
                // only if rent happened. An early Cancel above leaves it null, and Return is
                // then skipped.
                InterestPoints = GlobalObjectPool<List<ScriptObject_LevelMarker>>.Rent();
                InterestPoints.Clear();
                InterestPoints.AddRange(GameStatePlayGame.currentMap.MapInterestPoints);
                InterestPoints.Shuffle();
                // Keeps the first two after the shuffle, so the chase uses two random points; the
                // guard above ensures there are at least that many.
                while (InterestPoints.Count > 2)
                {
                    InterestPoints.RemoveAt(InterestPoints.Count - 1);
                }

                StateMachine = new SimpleStateMachine(true);
                // The partner's TargetSim is this controller's sim, which lets the partner's
                // Update check that the chase still aims at it.
                TargetOrder = new SimOrder_PetChase(false, sim);
                TargetSim.BrainOrders.ClearAndAddOrder(TargetOrder);
                TargetOrder.StateMachine = new SimpleStateMachine(true);
                // The target's first state is a wait, which StartChaseCallback moves past.
                TargetOrder.StateMachine.QueueState(new SimOrderState_Wait(TargetSim, TargetOrder));


                Point newLocation;
                // Approach point: a valid spot within 100 of the target's centre.
                if (!AIUtility.TryGetRandomValidPoint(TargetSim.moveComp.ActualCollision.Center, 100, out newLocation))
                {
                    Cancel();
                    return;
                }
                StateMachine.QueueState(new SimOrderState_MoveToDestination(sim, this, newLocation));
                StateMachine.QueueState(new SimOrderState_Callback(sim, this, StartChaseCallback));
                foreach (ScriptObject_LevelMarker interestPoint in InterestPoints)
                {
                    // Chaser and target each get their own random spot within a tile of the same
                    // interest point, queued in the same order, so both follow the same route. Any
                    // failure cancels this order, and cleanup then cancels the partner.
                    if (AIUtility.TryGetRandomValidPoint(interestPoint.Location.Location, TopDownMap.ACTUAL_TILE_SIZE, out newLocation))
                    {
                        StateMachine.QueueState(new SimOrderState_MoveToDestination(sim, this, newLocation));
                    }
                    else
                    {
                        Cancel();
                        return;
                    }

                    if (AIUtility.TryGetRandomValidPoint(interestPoint.Location.Location, TopDownMap.ACTUAL_TILE_SIZE, out newLocation))
                    {
                        TargetOrder.StateMachine.QueueState(new SimOrderState_MoveToDestination(TargetSim, this, newLocation));
                    }
                    else
                    {
                        Cancel();
                        return;
                    }
                }

                if (!StateMachine.Start())
                    Cancel();

                if (!TargetOrder.StateMachine.Start())
                {
                    TargetOrder.Cancel();
                    Cancel();
                }
            }


        }

        /// <summary>
        /// Both sims get a speed boost of 2, and the target's fixed speed is set to the chaser's
        /// NPC move speed. GoToNextState then lets the target leave its wait and start its route.
        /// </summary>
        public void StartChaseCallback()
        {
            sim.moveComp.SpeedBoost = 2;
            TargetSim.moveComp.SpeedBoost = 2;
            TargetSim.moveComp.FixedMoveSpeed = sim.moveComp.GetNPCActualMoveSpeed();
            TargetOrder.StateMachine.GoToNextState();

        }

        public override void Update()
        {
            // Controller side: stop once anything else has replaced the partner order at the top
            // of the target's orders.
            if (IsController && TargetSim.BrainOrders.GetTop() != TargetOrder)
            {
                Cancel();
                return;
            }
            {
                SimOrder_PetChase order;
                // Partner side: stop unless the controller's sim still has a chase order on top
                // aimed at this sim.
                if (!IsController && (!TargetSim.BrainOrders.TryGetTop(out order) || order.TargetSim != sim))
                {
                    Cancel();
                    return;
                }
            }
            StateMachine.Update(GameStatePlayGame.GameTime);
        }

        protected override void InternalCleanup()
        {
            // The controller also cancels a partner that has a sim and returns the pooled list;
            // FullSpeedReset runs on both sides, each for its own sim.
            if (IsController)
            {
                if (TargetOrder != null && TargetOrder.sim != null)
                    TargetOrder.Cancel();
                if (InterestPoints != null)
                    GlobalObjectPool.Return<List<ScriptObject_LevelMarker>>(InterestPoints);
            }
            sim.FullSpeedReset();
        }
        public override bool PetAICanInterrupt()
        {
            return true;
        }
    }
}
