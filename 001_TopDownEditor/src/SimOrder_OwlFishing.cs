/*
 * Sends a sim to catch a fish and bring it to the player as a pickup. The constructor records the
 * order that is currently on top and marks the fish as targeted. Init turns the fish into a
 * pickup, doubles the sim's speed and queues a chain of states: fly to the fish, play the fishing
 * animation, move to the player, drop the pickup, then go back to the recorded order. Update only
 * steps the state machine. Cleanup undoes the fish flag, the stop-by-player setting, the speed and
 * the temporary animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    public class SimOrder_OwlFishing : SimOrder
    {
        public GameObject_Fish TargetFish;
        public SimOrder PrevOrder;
        public float PrevMoveSpeed;

        public SimOrder_OwlFishing(ScriptSimBase sim, GameObject_Fish targetFish)
        {
            CanInterrupt = false;
            TargetFish = targetFish;

            // This object is still being constructed, so GetTop returns the order that was running
            // before it. The last queued state uses it to go back to that order.
            PrevOrder = sim.BrainOrders.GetTop();

            // Set here and cleared in InternalCleanup.
            TargetFish.OwlTarget = true;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            StateMachine = new SimpleStateMachine(true);

            var pickup = TargetFish.ConvertToPickup();
            // The speed is saved before it is doubled so cleanup can put it back; for example, a
            // speed of 3 becomes 6 and is later restored to 3.
            PrevMoveSpeed = sim.moveComp.NormalSpeed;
            sim.SetMoveSpeed(PrevMoveSpeed * 2);

            // This offset is added to the fish's centre to get the point the sim flies to.
            var fudge = new Point(-42, -63);
            StateMachine.QueueState(new SimOrderState_MoveToDestination(sim, this, TargetFish.Location.Center + fudge));
            StateMachine.QueueState(new SimOrderState_OwlFishingAnimation(sim, this, TargetFish));
            StateMachine.QueueState(new SimOrderState_MoveToPlayer(sim, this, 25));
            StateMachine.QueueState(new SimOrderState_AddPickupableObject(sim, this, pickup));
            StateMachine.QueueState(new SimOrderState_SetScriptedBehaviour(sim, this, PrevOrder));
   
            // Turned off for the duration of the order and turned back on in InternalCleanup.
            sim.SetStopByPlayerTarget(false);
            // If the queued states cannot start, the order cancels itself at once.
            if (!StateMachine.Start())
            {
                Cancel();
            }
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Update()
        {
            StateMachine.Update(GameStatePlayGame.GameTime);
        }

        protected override void InternalCleanup()
        {
            TargetFish.OwlTarget = false;
            sim.SetStopByPlayerTarget(true);
            sim.SetMoveSpeed(PrevMoveSpeed);
            sim.AnimComp.ClearTempAnimState();
        }

        internal override int GetLevelForOrder()
        {
            // Ties the order to whatever level the sim is currently on.
            return sim.CurrentLevel;
        }

        public override string ToString()
        {
            return StateBasedToString();
        }
    }
}
