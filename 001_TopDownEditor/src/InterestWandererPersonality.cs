/*
 * Sends the sim to random map interest points one after another: whenever its top order is not
 * already a wander-to-interest-point order, it picks a point, optionally only among points whose
 * CustomData equals the filter, and sets a new wander order with a random lingering time and
 * DistanceFromPoint.
 */
using MonoProtoFramework;
using System;
using System.Linq;

namespace TopDownEditor
{
    public class InterestWandererPersonality : SimPersonality
    {
        private ScriptObject_LevelMarker CurrentInterestPoint = null;
        private static int LINGERING_MIN = 2;
        private static int LINGERING_MAX = 5;

        /// <summary>
        /// Null means every interest point may be chosen.
        /// </summary>
        public int? FilterByCustomData;

        public int DistanceFromPoint;

        public InterestWandererPersonality(int distanceFromPoint, int? filterByCustomData = null)
        {
            this.FilterByCustomData = filterByCustomData;
            DistanceFromPoint = distanceFromPoint;
        }

        internal override void Update()
        {
            if (!sim.BrainOrders.IsTop<SimOrder_WanderToInterestPoint>())
            {
                ScriptObject_LevelMarker nextPoint;
                // With a filter that no point matches, nothing is chosen this update; the pick
                // loop below would otherwise never end.
                if (FilterByCustomData != null && !GameStatePlayGame.currentMap.MapInterestPoints.Any(p => p.CustomData == FilterByCustomData.Value))
                    return;
                do
                {
                    // A map with a single point always gets that point, skipping the loop's retry
                    // rules.
                    if (GameStatePlayGame.currentMap.MapInterestPoints.Count == 1)
                    {
                        nextPoint = GameStatePlayGame.currentMap.MapInterestPoints[0];
                        break;
                    }
                    // Picks again until the point differs from the current one and passes the
                    // filter; the check above makes sure at least one point passes it.
                    nextPoint = GameStatePlayGame.currentMap.MapInterestPoints[BaseGame.randgenerator.Next(GameStatePlayGame.currentMap.MapInterestPoints.Count)];
                } while (nextPoint == CurrentInterestPoint || (FilterByCustomData != null && nextPoint.CustomData != FilterByCustomData.Value));

                sim.SetScriptedBehaviour(new SimOrder_WanderToInterestPoint(nextPoint,
                    BaseGame.randgenerator.Next(LINGERING_MIN, LINGERING_MAX), DistanceFromPoint));
            }
        }
    }
}
