/*
 * Walks a sim to one random walkable tile near an interest marker and idles there. Init samples
 * tiles within DistanceFromPoint, queues a move state and an idle state, and cancels when no
 * walkable tile turns up or the machine does not start. It also reports that pet AI may interrupt
 * it.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    public class SimOrder_WanderToInterestPoint : SimOrder
    {
        public float IdleTimeSeconds;
        public ScriptObject_LevelMarker InterestPoint;
        public int DistanceFromPoint;

        public SimOrder_WanderToInterestPoint(ScriptObject_LevelMarker interestPoint, float idleTimeSeconds, int distanceFromPoint)
        {
            IdleTimeSeconds = idleTimeSeconds;
            InterestPoint = interestPoint;
            DistanceFromPoint = distanceFromPoint;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            // Set before base.Init, so the flag is already in place while the base setup runs.
            CancelOnRouteFailed = true;

            base.Init(sim, inObject);

            StateMachine = new MonoProtoFramework.Entity.SimpleStateMachine(true);            

            // Offsets use Next(-D, D + 1), so each axis ranges from -D to D tiles inclusive.
            Point randPoint = TopDownMap.ToTilePoint(InterestPoint.Location.Location) + new Point(BaseGame.randgenerator.Next(-DistanceFromPoint, DistanceFromPoint + 1), BaseGame.randgenerator.Next(-DistanceFromPoint, DistanceFromPoint + 1));
            int countSafety = 0;
            bool cancel = false;

            // Gives up after the first sample plus 1000 resamples, 1001 tile checks in all, and
            // then cancels instead of queuing states.
            while (!TopDownMap.IsValidNavPosition(randPoint.Y, randPoint.X))
            {
                if(countSafety >= 1000)
                {
                    cancel = true;
                    break; // We've searched for 1000 points around this. Call it quits.
                }

                randPoint = TopDownMap.ToTilePoint(InterestPoint.Location.Location) + new Point(BaseGame.randgenerator.Next(-DistanceFromPoint, DistanceFromPoint + 1), BaseGame.randgenerator.Next(-DistanceFromPoint, DistanceFromPoint + 1));
                countSafety++;
            }

            if(cancel)
            {
                Cancel();
                // Returns here so no states are queued on a cancelled order.
                return;
            }

            // The destination is the tile's world corner plus TILE_CENTER_OFFSET.
            StateMachine.QueueState(new SimOrderState_MoveToDestination(sim, this, TopDownMap.ToWorldPoint(randPoint) + TopDownMap.TILE_CENTER_OFFSET));
            StateMachine.QueueState(new SimOrderState_IdleForSeconds(sim, this, IdleTimeSeconds));

            if (!StateMachine.Start())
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

        internal override int GetLevelForOrder()
        {
            return sim.CurrentLevel;
        }

        public override string ToString()
        {
            return StateBasedToString();
        }

        public override bool PetAICanInterrupt()
        {
            return true;
        }
    }
}
