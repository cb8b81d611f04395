/*
 * Sends a sim at boosted speed toward a target sim until it is within SCARE_RANGE, optionally
 * shows a dialogue line, then scares the target.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    public class SimOrder_ScareSim : SimOrder
    {
        public const float SCARE_RANGE = 75;

        public readonly ScriptSimBase TargetSim;
        public readonly string ScareDialogueKey;

        public SimOrder_ScareSim(ScriptSimBase targetSim, string scareDialogueKey = null)
        {
            TargetSim = targetSim;
            ScareDialogueKey = scareDialogueKey;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            CancelOnRouteFailed = true;
            base.Init(sim, inObject);

            StateMachine = new SimpleStateMachine(true);
            // Set before the states are made and started, so an order they cancel here gets it
            // put back to 0 by cleanup.
            sim.moveComp.SpeedBoost = 2;

            // The approach state ends as soon as InScareRange holds, at 75 units or less.
            StateMachine.QueueState(new SimOrderState_MoveToSim(sim, this, TargetSim) { EndCondition = InScareRange });
            // With a null or empty key no dialogue state is queued, and the scare follows the
            // approach directly.
            if (!string.IsNullOrEmpty(ScareDialogueKey))
                StateMachine.QueueState(new SimOrderState_ShowDialogueLine(sim, this, ScareDialogueKey, 1));
            StateMachine.QueueState(new SimOrderState_ScareSim(sim, this, TargetSim));


            if (!StateMachine.Start())
                Cancel();
        }

        protected bool InScareRange()
        {
            // Measured centre to centre between the two collision boxes.
            return Vector2.Distance(sim.moveComp.ActualCollision.Center.ToVector2(), TargetSim.moveComp.ActualCollision.Center.ToVector2()) <= SCARE_RANGE;
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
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
            // Sets the boost to 0 rather than restoring an earlier value.
            sim.moveComp.SpeedBoost = 0;
        }
        public override bool PetAICanInterrupt()
        {
            return true;
        }
    }
}
