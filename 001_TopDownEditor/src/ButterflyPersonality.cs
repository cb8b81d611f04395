/*
 * Keeps a butterfly wandering within 30 of a randomly chosen map interest point for a random
 * number of updates, then picks another; with no interest point it circles its home instead.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class ButterflyPersonality : SimPersonality
    {
        const int LINGERING_MIN = 3000;
        const int LINGERING_MAX = 5000;

        ScriptObject_LevelMarker CurrentInterestPoint;
        int LingeringAtInterestPointTime;

        public ButterflyPersonality()
        {
        }

        internal override void Update()
        {

            // A new point is picked only after the previous linger time has run out; the time
            // counts updates, and Next(3000, 5000) gives 3000 to 4999.
            if (CurrentInterestPoint == null && GameStatePlayGame.currentMap.MapInterestPoints.Count > 0 && LingeringAtInterestPointTime < 1)
            {
                CurrentInterestPoint =
                    GameStatePlayGame.currentMap.MapInterestPoints[
                        BaseGame.randgenerator.Next(GameStatePlayGame.currentMap.MapInterestPoints.Count)];
                LingeringAtInterestPointTime = BaseGame.randgenerator.Next(LINGERING_MIN, LINGERING_MAX);
                Wander();
            }
            LingeringAtInterestPointTime--;
            if (LingeringAtInterestPointTime < 1)
                CurrentInterestPoint = null;

            // Puts the wander order back whenever another order has taken the top.
            if (!sim.BrainOrders.IsTop<SimOrder_RandomWander>())
            {
                Wander();
            }
        }

        private void Wander()
        {
            sim.BrainOrders.PushToTop<SimOrder_RandomWander>(null);
            SimOrder_RandomWander orderWander = sim.BrainOrders.Get<SimOrder_RandomWander>();
            if (CurrentInterestPoint != null)
                orderWander.SetStartPoint(CurrentInterestPoint.Location.Location);
            else
                orderWander.SetStartPoint(sim.Home.Position);
            orderWander.Distance = 30;
        }

        internal override void LetOutOfBottle()
        {
            // Moves the wander centre to where the butterfly was released; Update re-anchors it
            // when the next interest point is picked.
            sim.BrainOrders.Get<SimOrder_RandomWander>().SetStartPoint(sim.moveComp.Location.Location);
        }
    }

}
