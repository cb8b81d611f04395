/*
 * Sends a sim to a pickupable object, removes it from the map and eats it, as three states run in
 * sequence.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    public class SimOrder_EatPickupableObject : SimOrder
    {
        public readonly PickupableObject PickupableObject;
        public int LevelID;

        public SimOrder_EatPickupableObject(PickupableObject pickupableObject)
        {
            PickupableObject = pickupableObject;
        }

        /// <summary>
        /// The object is reserved for this sim before the states start, and InternalCleanup
        /// releases it. If the state machine fails to start, the order cancels at once.
        /// </summary>
        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            // Recorded at Init, so GetLevelForOrder keeps reporting the map the order began on.
            LevelID = GameStatePlayGame.GetCurrentMapID();
            PickupableObject.ReservedBySim = sim;

            StateMachine = new SimpleStateMachine(true);
            StateMachine.QueueState(new SimOrderState_MoveToPickupableObject(sim, this, PickupableObject));
            StateMachine.QueueState(new SimOrderState_RemovePickupableObject(sim, this, PickupableObject));
            StateMachine.QueueState(new SimOrderState_EatPickupableObject(sim, this, PickupableObject));
            if (!StateMachine.Start())
                Cancel();
        }
        public override SimActivity GetActivity()
        {
            return SimActivity.EAT;
        }
        /// <summary>
        /// Runs the same update, so the states keep advancing while the sim is moving.
        /// </summary>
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
            ResetStopByPlayerTarget();
        }

        public override string ToString()
        {
            return string.Format("Eating a nearby {0}.", PickupableObject.GetItemLookup());
        }

        internal override int GetLevelForOrder()
        {
            return LevelID;
        }
    }
}
