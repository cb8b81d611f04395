/*
 * Drives a chicken sim each update by choosing which brain order sits on top of its stack. After
 * narcolepsy handling, a following or staying chicken only gets hunger handling. Otherwise it may
 * lay a morning egg, then takes the first matching case in a fixed priority: forced sleep, lute
 * sleep, bedtime, a nearby favoured spill, chasing food, trailing a player with liked food, and
 * last a wander-and-rest cycle paced by tiredness.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class ChickenPersonality : SimPersonality
    {
        int tiredness;
        /// <summary>
        /// Radius in world units for noticing spills, food on the ground and the player.
        /// </summary>
        int DISTANCE_TO_DETECT_STUFF = 100;

        public ChickenPersonality() : base()
        {
        }

        internal override void Update()
        {
            HandleNarcolepsy();
            // A chicken told to follow, or whose top order is STAY, returns here, so it neither
            // lays eggs nor changes orders.
            if (toldToFollow)
            {
                HandleHunger();
                return;
            }
            else if(sim.BrainOrders.IsTopOrder(SimActivity.STAY))
            {
                HandleHunger();
                return;
            }

            // The egg check needs this chicken's level to be the loaded map, the chicken on
            // screen, the hour between 6 and 11 and no gift yet today; Next(50) < 2 passes on 2 of
            // 50 values, a 4% chance per update.
            if (sim.CurrentLevel == GameStatePlayGame.GetCurrentMapID() && sim.IsOnScreen() && GameStatePlayGame.TimeOfDay >= 6 && GameStatePlayGame.TimeOfDay <= 11 &&
                !sim.GiftReceivedForDay && BaseGame.randgenerator.Next(50) < 2)
            {
                // With JINX2 active no egg is laid, yet the flag below is still set, so the day's
                // chance is spent; BOON1 adds a second egg.
                if (!GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Hyalis, GoddessOffering.GoddessEffect.JINX2))
                {
                    sim.AnimComp.TrySettingTempState(AnimationState.LEFT_BARK);
                    AddEgg();

                    if (GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Hyalis, GoddessOffering.GoddessEffect.BOON1))
                        AddEgg();
                }

                sim.GiftReceivedForDay = true;
            }

            if (ForcedSleepTimeRemaining > 0)
            {
                HandleForceSleep();
            }
            else if(GameStatePlayGame.player.PlayingMusic == MusicPlayingType.LuteSleep &&
                sim.IsPlayerVisible(300))
            {
                // Nearby sleep-lute music starts a short forced sleep, which later updates handle
                // in the branch above.
                ForcedSleepTimeRemaining = 2;
            }
            else if (GameStatePlayGame.TimeOfDay >= sim.SleepTime && (sim.RiseTime < sim.SleepTime || GameStatePlayGame.TimeOfDay < sim.RiseTime)
                || (sim.RiseTime < sim.SleepTime && GameStatePlayGame.TimeOfDay < sim.RiseTime))
            {
                // Bedtime holds inside the window from SleepTime to RiseTime: with SleepTime 20
                // and RiseTime 6 it holds from 20 on and before 6; with SleepTime 2 and RiseTime
                // 10 it holds from 2 to 9. Sleep is pushed only once.
                if (!sim.BrainOrders.IsTop<SimOrder_Sleep>())
                {
                    sim.ClearDestination();
                    sim.BrainOrders.PushToTop<SimOrder_Sleep>(null);
                }
            }
            else if (GameStatePlayGame.CheckForNearbySpill(sim.moveComp.Location, DISTANCE_TO_DETECT_STUFF, sim.FavouredSpillType) != null)
            {                    
                sim.BrainOrders.PushToTop<SimOrder_DrinkSpill>(null);
            }
            else if (!sim.BrainOrders.IsTop<SimOrder_EatFood>())
            {
                if (ChasesFood && (sim.FullnessLevel < 10) &&
                    GameStatePlayGame.CheckForNearbyAvailableObject(sim.moveComp.Location, DISTANCE_TO_DETECT_STUFF, new GameStatePlayGame.PreferredTypeCheck(sim.IsFavouredType)) != null)
                {
                    sim.BrainOrders.PushToTop<SimOrder_ChaseFood>(null);
                }
                else if (IsPlayerCarryingFoodILike() && sim.IsPlayerVisible(DISTANCE_TO_DETECT_STUFF))
                {
                    if (!sim.BrainOrders.IsTop<SimOrder_FollowPlayerAndRandomWander>())
                        sim.BrainOrders.PushToTop<SimOrder_FollowPlayerAndRandomWander>(null);
                }
                else
                {
                    if(tiredness < 10 && (!sim.BrainOrders.IsTop<SimOrder_GoToPoint>())
                        && (sim.BrainOrders.IsTop<SimOrder_Idle>() || sim.BrainOrders.IsTop<SimOrder_FollowPlayerAndRandomWander>()))
                    {
                        sim.BrainOrders.PushToTop<SimOrder_GoToPoint>(null);

                        SimOrder_GoToPoint so = sim.BrainOrders.Get<SimOrder_GoToPoint>();
                        so.SetStartPoint(new Point(sim.StartPosition.X + BaseGame.randgenerator.Next(-50, 50), sim.StartPosition.Y + BaseGame.randgenerator.Next(-50, 50)));
                    }
                    else if (sim.BrainOrders.IsTop<SimOrder_Idle>())
                    {
                        tiredness--;

                        if (tiredness < 0)
                            tiredness = 0;
                    }
                    else
                    {
                        // Any other top order adds one tiredness per update; past 200 it resets to
                        // 80 to 179 and the chicken idles, needing at least 71 idle updates to
                        // fall below 10 and wander again.
                        tiredness++;

                        if (tiredness > 200)
                        {
                            tiredness = 80 + BaseGame.randgenerator.Next(100);
                            sim.BrainOrders.PushToTop<SimOrder_Idle>(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops one egg at the chicken's bottom-centre, bounces it and adds it to the current map;
        /// a null from the loot manager drops nothing.
        /// </summary>
        void AddEgg()
        {
            PickupableObject egg = LootManager.GetNewPickupableBasedOnID(ItemLookup.Egg);
                    
            if (egg != null)
            {
                egg.Location.X = sim.moveComp.Location.Center.X;
                egg.Location.Y = sim.moveComp.Location.Bottom;
                egg.BounceAround(1);

                GameStatePlayGame.currentMap.AddDynamicGameObject(egg);
            }
        }
    }
}
