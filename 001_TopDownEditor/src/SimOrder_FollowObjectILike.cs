/*
 * Keeps a sim following the player while the player carries something the sim likes. The order
 * ends once that stops or the two are more than 400 units apart.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    public class SimOrder_FollowObjectILike : SimOrder
    {
        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            StateMachine = new SimpleStateMachine(true);
            StateMachine.QueueState(new SimOrderState_FollowPlayer(sim, this));
            if (!StateMachine.Start())
                Cancel();
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.FOLLOW;
        }

        internal override void UpdateWhileMoving()
        {
            Update();
        }
        public override void Update()
        {
            // Both end conditions are checked before each update, so the order cancels on the tick
            // either one fails and does not advance its state.
            if (Vector2.Distance(sim.moveComp.ActualCollision.Center.ToVector2(), GameStatePlayGame.player.MovementComp.ActualCollision.Center.ToVector2()) > 400 || !sim.Personality.IsPlayerCarryingSomethingILike())
                Cancel();
            else
                StateMachine.Update(GameStatePlayGame.GameTime);
        }

        protected override void InternalCleanup()
        {
        }

        /// <summary>
        /// Reports the sim's current level at each call, not a level fixed at Init.
        /// </summary>
        internal override int GetLevelForOrder()
        {
            return sim.CurrentLevel;
        }
        public override bool PetAICanInterrupt()
        {
            return true;
        }
    }
}
