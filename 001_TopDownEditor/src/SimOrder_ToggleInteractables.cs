/*
 * Sends a sim to each listed interactable in turn and toggles it, optionally removing a temporary
 * sim afterwards. Init queues a move state and a toggle state per target and occupies every target
 * at once. InternalCleanup frees them again, and Update only ticks the state machine.
 */
using MonoProtoFramework;
using MonoProtoFramework.Entity;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class SimOrder_ToggleInteractables : SimOrder
    {
        public float TimeSeconds;
        public bool TemporarySim;
        public bool CheckInterior;
        public List<InteractableObject> Targets = new List<InteractableObject>();

        /// <summary>
        /// Shared setup for both public constructors; the order is marked non-interruptible.
        /// </summary>
        private SimOrder_ToggleInteractables(float timeSeconds, bool temporarySim, bool checkInterior = false)
        {
            CanInterrupt = false;
            TimeSeconds = timeSeconds;
            TemporarySim = temporarySim;
            CheckInterior = checkInterior;
        }

        public SimOrder_ToggleInteractables(InteractableObject target, float timeSeconds, bool temporarySim, bool checkInterior = false) : this(timeSeconds, temporarySim, checkInterior)
        {
            Targets.Add(target);
        }

        public SimOrder_ToggleInteractables(List<InteractableObject> targets, float timeSeconds, bool temporarySim, bool checkInterior = false) : this(timeSeconds, temporarySim, checkInterior)
        {
            Targets.AddRange(targets);
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            StateMachine = new SimpleStateMachine(true);

            foreach(InteractableObject t in Targets)
            {
                // States run in list order: move to the first target, toggle it, then the next
                // target, and so on.
                StateMachine.QueueState(new SimOrderState_MoveToInteractable(sim, this, t, CheckInterior));
                StateMachine.QueueState(new SimOrderState_ToggleInteractable(sim, this, t, TimeSeconds));

                // Every target is reserved now, not on arrival, and stays reserved until cleanup.
                t.Occupy(sim);
                t.Occupied = true;
            }

            // A temporary sim is removed as the last queued step, after every toggle.
            if (TemporarySim)
                StateMachine.QueueState(new SimOrderState_RemoveTemporarySim(sim, this, 0));

            // If the machine does not start, the order cancels at once.
            if(!StateMachine.Start())
                Cancel();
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
            // Releases every target, however far the queue got.
            foreach (InteractableObject t in Targets)
            {
                t.Occupy(null);
                t.Occupied = false;
            }
        }

        internal override int GetLevelForOrder()
        {
            return sim.CurrentLevel;  
        }

        public override string ToString()
        {
            return StateBasedToString();
        }
    }
}
