/*
 * Replaces the shared animal update for pigs. Following leads only to hunger handling; then come
 * forced sleep, lute sleep and night sleep. Otherwise a priority ladder runs: spill drinking, food
 * chasing, drinking at the map's trough, following a player with liked food, and a wander-and-rest
 * cycle. Thirst and tiredness rise only while the pig is active and not idling, and thirst past
 * 40000 leaves it dehydrated at half speed until it drinks.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class PigPersonality : SimPersonality
    {
        int DISTANCE_TO_DETECT_STUFF = 100;

        int tiredness;
        InteractableObject trough;

        public PigPersonality()
        {
            if (GameStatePlayGame.currentMap != null)
            {
                // Keeps the last Trough on the map; with none, trough stays null and the drinking
                // branch never runs.
                for (int i = 0; i < GameStatePlayGame.currentMap.GameObjects.Count; i++)
                {
                    InteractableObject obj = GameStatePlayGame.currentMap.GameObjects[i] as InteractableObject;
                    if (obj != null && obj.type == InteractType.Trough)
                    {
                        trough = obj;
                    }
                }
            }
        }

        internal override void Update()
        {
            if (toldToFollow)
            {
                HandleHunger();
                return;
            }
            if (ForcedSleepTimeRemaining > 0)
            {
                if (!sim.BrainOrders.IsTop<SimOrder_Sleep>())
                {
                    sim.ClearDestination();
                    sim.BrainOrders.PushToTop<SimOrder_Sleep>();
                }
                // Forced sleep counts down in game hours, not updates.
                if (GameStatePlayGame.HourChanged)
                    ForcedSleepTimeRemaining--;
                return;
            }

            if (GameStatePlayGame.player.PlayingMusic == MusicPlayingType.LuteSleep && sim.IsPlayerVisible(300))
            {
                // Sleep begins on the next update, through the branch above, and lasts two game
                // hours.
                ForcedSleepTimeRemaining = 2;
                return;
            }
            // With the defaults, rise 7 and sleep 22, the window wraps midnight: asleep from 22 on
            // and before 7. When SleepTime is not after the rise hour, as after Insomnia sets it
            // to 0, the window is the plain range from SleepTime up to the rise hour, here 0 to 6.
            if (SIM_RISE_TIME < SleepTime
                ? (GameStatePlayGame.TimeOfDay >= SleepTime || GameStatePlayGame.TimeOfDay < SIM_RISE_TIME)
                : (GameStatePlayGame.TimeOfDay >= SleepTime && GameStatePlayGame.TimeOfDay < SIM_RISE_TIME))
            {
                if (!sim.BrainOrders.IsTop<SimOrder_Sleep>())
                {
                    sim.ClearDestination();
                    sim.BrainOrders.PushToTop<SimOrder_Sleep>();
                }

            }
            else
            {
                if (GameStatePlayGame.CheckForNearbySpill(sim.moveComp.Location, DISTANCE_TO_DETECT_STUFF, sim.FavouredSpillType) != null)
                {
                    sim.BrainOrders.PushToTop<SimOrder_DrinkSpill>();
                }
                else if (!sim.BrainOrders.IsTop<SimOrder_EatFood>())
                {
                    if (ChasesFood && sim.FullnessLevel < 10 &&
                        GameStatePlayGame.CheckForNearbyAvailableObject(sim.moveComp.Location, DISTANCE_TO_DETECT_STUFF, sim.FavouredFoodType) != null)
                    {
                        sim.BrainOrders.PushToTop<SimOrder_ChaseFood>();
                    }
                    else if (sim.thirsty >= 1000 && trough != null && trough.CollectLevel > 10)
                    {
                        if (!sim.BrainOrders.IsTop<SimOrder_GoToPoint>())
                        {
                            sim.BrainOrders.PushToTop<SimOrder_GoToPoint>();
                            // The trough assigns the pig a fixed interaction point to walk to, and
                            // the pig releases it after drinking.
                            sim.BrainOrders.Get<SimOrder_GoToPoint>().SetStartPoint(trough.interactComp.AssignFixedInteractPoint(sim));
                        }
                        if (sim.moveComp.Location.Intersects(trough.Location))
                        {
                            // Starting the trip needs more than 10 in the trough, so a trough at
                            // 11 serves one drink of 3, and at 8 no pig heads there any more.
                            if (trough.CollectLevel > 3)
                            {
                                trough.CollectLevel -= 3;
                                sim.thirsty = 0;
                                sim.Dehydrated = false;
                                sim.moveComp.NormalSpeed = 1;
                                trough.interactComp.RemoveInteractee(sim);
                            }
                        }
                    }
                    else if (IsPlayerCarryingFoodILike() && sim.IsPlayerVisible(DISTANCE_TO_DETECT_STUFF))
                    {
                        if (!sim.BrainOrders.IsTop<SimOrder_FollowPlayerAndRandomWander>())
                            sim.BrainOrders.PushToTop<SimOrder_FollowPlayerAndRandomWander>();
                    }
                    else
                    {
                        // While the pig is active, tiredness rises by one per update until it
                        // passes 300; the pig then idles with tiredness set to 40. Idling lowers
                        // it by one per update, and at 9 the still-idle pig wanders again, about
                        // 31 updates later.
                        if (tiredness < 10 && ((sim.BrainOrders.IsTop<SimOrder_Idle>() || (sim.BrainOrders.IsTop<SimOrder_FollowPlayerAndRandomWander>()))))
                        {
                            sim.BrainOrders.PushToTop<SimOrder_RandomWander>();
                            SimOrder_RandomWander orderWander = sim.BrainOrders.Get<SimOrder_RandomWander>();
                            orderWander.SetStartPoint(sim.Home.Position);
                            orderWander.Distance = 50;
                        }
                        else if (!sim.BrainOrders.IsTop<SimOrder_Idle>())
                        {
                            tiredness++;
                            sim.thirsty++;
                            if (tiredness > 300)
                            {
                                tiredness = 40;
                                sim.BrainOrders.PushToTop<SimOrder_Idle>();
                            }
                            if (sim.thirsty > 40000)
                            {
                                sim.thirsty = 40000;
                                sim.SummaryInfo = "Thirsty";
                                sim.Dehydrated = true;
                                sim.moveComp.NormalSpeed = 0.5f;
                            }
                        }
                        else
                        {
                            tiredness--;
                            if (tiredness < 0)
                                tiredness = 0;
                        }
                    }
                }
            }
        }

        internal override void LetOutOfBottle()
        {
            sim.BrainOrders.Get<SimOrder_RandomWander>().SetStartPoint(sim.moveComp.Location.Location);
        }
    }

}
