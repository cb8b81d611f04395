using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Sheep behaviour, checked in priority order: following, staying, forced sleep, night sleep,
    /// spills, food, wandering, toilet, then tiredness.
    /// </summary>
    public class SheepPersonality : SimPersonality
    {
        int tiredness;

        private int DISTANCE_TO_DETECT_STUFF = 100;

        internal override void Update()
        {
            // Runs before every early return, so it applies in every state.
            HandleNarcolepsy();

            if (toldToFollow)
            {
                HandleHunger();
                return;
            }

            if (sim.BrainOrders.IsTopOrder(SimActivity.STAY))
            {
                HandleHunger();
                return;
            }

            if(ForcedSleepTimeRemaining > 0)
            {
                HandleForceSleep();
                return;
            }
            // A sleep tune played within 300 sets a short forced sleep, which the branch above
            // then handles on the next updates.
            if (GameStatePlayGame.player.PlayingMusic == MusicPlayingType.LuteSleep && sim.IsPlayerVisible(300))
            {
                ForcedSleepTimeRemaining = 2;
                return;
            }

            // If in nap time
            if (GameStatePlayGame.TimeOfDay >= sim.SleepTime
                || (sim.RiseTime < sim.SleepTime && GameStatePlayGame.TimeOfDay < sim.RiseTime))
            {
                // If logic is correctly wraps around midnight (sleep at 12pm and wake time 10am)
                // or when is rise time isnt set
                if (sim.RiseTime < sim.SleepTime || GameStatePlayGame.TimeOfDay < sim.RiseTime)
                {
                    // Sleep is pushed only once, so an ongoing sleep order is not stacked again.
                    if (!sim.BrainOrders.IsTop<SimOrder_Sleep>())
                    {
                        sim.ClearDestination();
                        sim.BrainOrders.PushToTop<SimOrder_Sleep>();
                    }
                    return;
                }
            }

            // Stuff to check before doing default update stuff
            // Walking into a spill they like?
            if (GameStatePlayGame.CheckForNearbySpill(sim.moveComp.Location, DISTANCE_TO_DETECT_STUFF,sim.FavouredSpillType) != null)
            {
                sim.BrainOrders.PushToTop<SimOrder_DrinkSpill>();
                return;
            }

            // Theese dont chase food if already in the process of eating food
            if (!sim.BrainOrders.IsTop<SimOrder_EatFood>())
            {
                // Run towards food you like
                if (ChasesFood && sim.FullnessLevel < 10)
                {
                    if (GameStatePlayGame.CheckForNearbyAvailableObject(sim.moveComp.Location, DISTANCE_TO_DETECT_STUFF, sim.IsFavouredType) != null)
                    {
                        sim.BrainOrders.PushToTop<SimOrder_ChaseFood>();
                        return;
                    }
                }

                // Follow around player with food
                if (IsPlayerCarryingFoodILike() && sim.IsPlayerVisible(DISTANCE_TO_DETECT_STUFF))
                {
                    if(!sim.BrainOrders.IsTop<SimOrder_FollowPlayerAndRandomWander>())
                        sim.BrainOrders.PushToTop<SimOrder_FollowPlayerAndRandomWander>();
                    return;
                }

                // Normal update

                // If rest timer right, and not already resting, or currently idle, go walk somewhere
                if (tiredness < 10 && !sim.BrainOrders.IsTop<SimOrder_GoToPoint>())
                {
                    if (sim.BrainOrders.IsTop<SimOrder_Idle>()
                        || sim.BrainOrders.IsTop<SimOrder_FollowPlayerAndRandomWander>())
                    {
                        sim.BrainOrders.PushToTop<SimOrder_GoToPoint>();
                        SimOrder_GoToPoint orderGoToPoint = sim.BrainOrders.Get<SimOrder_GoToPoint>();
                        // The target is within -50 to 49 on each axis of the start position,
                        // because Next's upper bound is exclusive.
                        orderGoToPoint.SetStartPoint(
                            new Point(
                            sim.StartPosition.X + BaseGame.randgenerator.Next(-50, 50),
                            sim.StartPosition.Y + BaseGame.randgenerator.Next(-50, 50)));
                        return;
                    }
                }
                // Go shit/piss
                if ((sim.CurrentLevel == GameStatePlayGame.GetCurrentMapID() &&
                        sim.expectedToiletHour != - 1 &&
                        sim.expectedToiletHour <= GameStatePlayGame.TimeOfDay)
                        || ToiletUrgency >= 10)
                {
                    HandleToilet(true, BottleContent.SHEEPPOOP);
                }

                // If is tired, or not, do the tired behaviour
                else if (sim.BrainOrders.IsTop<SimOrder_Idle>())
                {
                    // Resting lowers tiredness by one per update down to zero, and any other order
                    // raises it.
                    tiredness--;
                    // if no tired reset the tiredness
                    if (tiredness < 0)
                        tiredness = 0;
                }
                else
                {
                    tiredness++;
                    // Become un tired if tiredness too high
                    if (tiredness > 200)
                    {
                        // Past 200 the sheep is made to idle, and tiredness is reset to 80 to 179
                        // so the rest length varies.
                        tiredness = 80 + BaseGame.randgenerator.Next(100);
                        sim.BrainOrders.PushToTop<SimOrder_Idle>();
                    }
                }
            }
        }
    }
}
