/*
 * Sends a sim on a loop between a beehive and its home pantry, turning hive honey into player
 * larder honey. Update walks to the hive, waits, and takes 20 from the hive's collect level. It
 * then walks to the pantry nav point and waits again before adding one honey jar. When the order
 * runs off-level, HandleNewHourOutOfLevelOrder makes the same trade once per call without any
 * walking. The player's larder gains honey only when the sim belongs to home 0.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_CollectHoney : SimOrder
    {
        /// <summary>
        /// The hive to harvest. Init takes the first beehive found, and the off-level handler looks
        /// one up on the farm if none is set.
        /// </summary>
        InteractableObject beehive;
        /// <summary>
        /// Nav point of the sim's pantry. It stays at the default point when the home has no
        /// pantry.
        /// </summary>
        Point homePoint;
        /// <summary>
        /// Update counter shared by the wait at the hive and the wait at home; it is reset to 100
        /// after each use.
        /// </summary>
        int timeDoingAction = 100;

        enum CollectHoneyState
        {
            GO_TO_BEEHIVE,
            COLLECT_HONEY,
            RETURN_TO_HOUSE
        }

        CollectHoneyState state;
        public override string ToString()
        {
            return "Collect Honey";
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.GET_HONEY;
        }

        internal override void HandleNewHourOutOfLevelOrder()
        {
            // find Beehive on farm
            if (beehive == null)
            {
                beehive = GameStatePlayGame.FindInteractableOfTypeForHomeIDOnFarm(InteractType.BeeHive, -1);
            }

            // The trade happens only when the hive holds at least 20. A hive at 35 drops to 15 and
            // one jar is added, while a hive at 19 is left alone.
            if (beehive != null && beehive.CollectLevel >= 20)
            {
                beehive.AlterCollectLevel(-20);
                AddToPlayerLarder();
            }
        }

        private void AddToPlayerLarder()
        {
            // Only sims of home 0 fill the player's larder. Other sims still drain the hive but
            // add nothing.
            if (sim.AssociatedHome == 0)
            {
                GameStatePlayGame.saveData.PlayerData.newLarder.TryAddToEmptyJar(BottleContent.HONEY, 1);
            }
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            beehive = GameStatePlayGame.FindInteractableOfType(InteractType.BeeHive, false);

            InteractableObject pantry = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Pantry, sim.AssociatedHome); // find pantry
            if (pantry != null)
            {
                homePoint = pantry.GetNavPoint();
            }
        }

        internal override void FamilyOrderCompleteAwards()
        {
            NewUI.Screens.FamilyOrders_Orders.OrderEffects[NewUI.Screens.FamilyOrders_Orders.Orders.CollectHoney].RewardCompletion(sim);
        }


        public override void Update()
        {
            // Without a hive the order does nothing.
            if (beehive != null)
            {
                switch (state)
                {
                    case CollectHoneyState.GO_TO_BEEHIVE:
                        sim.Move(beehive.GetNavPoint());
                        if (sim.HasReachedDestination())
                        {
                            state = CollectHoneyState.COLLECT_HONEY;
                        }
                        break;
                    case CollectHoneyState.COLLECT_HONEY:
                        // Collecting takes 100 frames, then takes 20 from the hive once it holds
                        // at least 20.
                        timeDoingAction--;
                        if (timeDoingAction <= 0)
                        {
                            timeDoingAction = 100;
                            // If the wait ends with less than 20 in the hive, the timer restarts
                            // and the sim keeps waiting at the hive.
                            if (beehive.CollectLevel >= 20)
                            {
                                beehive.AlterCollectLevel(-20);
                                state = CollectHoneyState.RETURN_TO_HOUSE;
                            }
                        }
                        break;
                    case CollectHoneyState.RETURN_TO_HOUSE:
                        sim.Move(homePoint);
                        if (sim.HasReachedDestination())
                        {
                            // After arriving, the sim stands for another 100 updates before the
                            // jar is added and the loop restarts.
                            timeDoingAction--;
                            if (timeDoingAction <= 0)
                            {
                                AddToPlayerLarder();
                                timeDoingAction = 100;
                                state = CollectHoneyState.GO_TO_BEEHIVE;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only the timer is reset. The state is kept, so a resumed order carries on from the step
        /// it was on.
        /// </summary>
        protected override void InternalCleanup()
        {
            timeDoingAction = 100;
        }
    }
}
