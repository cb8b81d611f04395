/*
 * Sends a sim to a pickupable object, takes it, and brings it to the player, as a queue of states
 * from a speed change through to adding the object.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    public class SimOrder_FetchObject : SimOrder
    {
        public readonly PickupableObject PickupableObject;
        public int LevelID;

        public override SimActivity GetActivity()
        {
            return SimActivity.FETCH;
        }

        public SimOrder_FetchObject(PickupableObject pickupableObject)
        {
            PickupableObject = pickupableObject;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            LevelID = GameStatePlayGame.GetCurrentMapID();
            // Reserves the object and turns off the sim's stop-by-player target; InternalCleanup
            // clears the reservation, resets the stop-by-player target and calls FullSpeedReset.
            PickupableObject.ReservedBySim = sim;
            sim.SetStopByPlayerTarget(false);
            StateMachine = new SimpleStateMachine(true);
            StateMachine.QueueState(new SimOrderState_SetSpeed(sim, this, null, 2, null));
            StateMachine.QueueState(new SimOrderState_MoveToPickupableObject(sim, this, PickupableObject));
            StateMachine.QueueState(new SimOrderState_RemovePickupableObject(sim, this, PickupableObject));
            // States run in the order queued: speed change, reach the object, remove it, reach the
            // player, then add the object.
            StateMachine.QueueState(new SimOrderState_MoveToPlayer(sim, this));
            StateMachine.QueueState(new SimOrderState_AddPickupableObject(sim, this, PickupableObject));
            if (!StateMachine.Start())
                Cancel();
        }
        internal override void UpdateWhileMoving()
        {
            Update();
        }
        public override void Update()
        {
            StateMachine.Update(GameStatePlayGame.GameTime);
        }
        protected override void InternalCleanup()
        {
            PickupableObject.ReservedBySim = null;
            sim.FullSpeedReset();
            ResetStopByPlayerTarget();
        }
        public override string ToString()
        {
            return string.Format("Fetching a {0} for the player.", PickupableObject.GetItemLookup());
        }

        internal override int GetLevelForOrder()
        {
            return LevelID;
        }
    }
}
