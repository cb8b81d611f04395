/*
 * Runs a milking loop for a sim: claim a MilkCow work point, stand there milking, then go to the
 * home pantry and add one milk jar to the player's larder. The Curdle home curse stops both the
 * milking countdown and the larder gain. Off-level, HandleNewHourOutOfLevelOrder adds a jar per
 * call under the same rules. InternalCleanup frees the point and clears the animation and working
 * state.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_MilkCow : SimOrder
    {
        private ScriptObject_LevelMarker workPoint;
        /// <summary>
        /// Pantry nav point set in Init. It keeps the default when the home has no pantry.
        /// </summary>
        private Point homePoint;

        /// <summary>
        /// Update counter for both the milking and the wait at the pantry. See RETURN_TO_HOUSE for
        /// how its length changes.
        /// </summary>
        int timeDoingAction = 100;

        enum CollectMilkState
        {
            GO_TO_COW,
            COLLECT_MILK,
            RETURN_TO_HOUSE
        }

        CollectMilkState state;


        public override string ToString()
        {
            return "Milk Cow";
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.MILKCOW;
        }

        internal override void FamilyOrderCompleteAwards()
        {
            NewUI.Screens.FamilyOrders_Orders.OrderEffects[NewUI.Screens.FamilyOrders_Orders.Orders.MilkCow].RewardCompletion(sim);
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            InteractableObject pantry = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Pantry, sim.AssociatedHome); // find pantry
            if (pantry != null)
            {
                homePoint = pantry.GetNavPoint();
            }
        }



        internal override void HandleNewHourOutOfLevelOrder()
        {
            AddToPlayerLarder();
        }

        private void AddToPlayerLarder()
        {
            // Only home 0 fills the player's larder, and not while the Curdle curse is active.
            if (sim.AssociatedHome == 0 && GameStatePlayGame.saveData.PlayerData.IsHomeCurseActive(CurseLevel.Curdle) == false)
            {
                GameStatePlayGame.saveData.PlayerData.newLarder.TryAddToEmptyJar(BottleContent.MILK, 1);
            }
                
        }


        public override void Update()
        {
            if (workPoint == null)
            {
                workPoint = GameStatePlayGame.FindWorkPoint(sim, WorkMarkerType.MilkCow);
                if (workPoint != null)
                {
                    workPoint.Occupy(sim);
                }
            }
            else
            {
                switch (state)
                {
                    case CollectMilkState.GO_TO_COW:
                        sim.Move(workPoint.Location.Center);

                        if (sim.HasReachedDestination())
                        {
                            state = CollectMilkState.COLLECT_MILK;
                        }
                        break;
                    case CollectMilkState.COLLECT_MILK:

                        if (!sim.Working)
                        {
                            sim.Working = true;
                        }

                        // The milking pose is set only when the sim is still, no other permanent
                        // override is active (MAX), and its character has a MILK_COW state.
                        if (!sim.moveComp.MovedThisFrame && sim.AnimComp.PermanentOverrideAnimState == AnimationState.MAX
                            && sim.AnimComp.GetFirstCharacterInfo().HasState(AnimationState.MILK_COW))
                        {
                            sim.AnimComp.PermanentOverrideAnimState = AnimationState.MILK_COW;
                        }

                        // Under the Curdle curse the counter is frozen, so the sim keeps milking
                        // until the curse lifts.
                        if (GameStatePlayGame.saveData.PlayerData.IsHomeCurseActive(CurseLevel.Curdle) == false)
                        {
                            timeDoingAction--;
                        }
                        // At zero the counter goes back to 100 for the wait at the pantry.
                        if (timeDoingAction <= 0)
                        {
                            timeDoingAction = 100;
                            sim.AnimComp.ClearPermanentAnimState();
                            state = CollectMilkState.RETURN_TO_HOUSE;
                        }
                        break;
                    case CollectMilkState.RETURN_TO_HOUSE:
                        sim.Move(homePoint);
                        if (sim.HasReachedDestination())
                        {
                            // Trace: the first milking lasts 100 updates and the pantry wait 100.
                            // The counter is then set to 2000, so each later milking lasts 2000
                            // updates before another 100-update pantry wait.
                            timeDoingAction--;
                            if (timeDoingAction <= 0)
                            {
                                AddToPlayerLarder();
                                timeDoingAction = 2000;
                                state = CollectMilkState.GO_TO_COW;

                                
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// State and timer are left as they are here.
        /// </summary>
        protected override void InternalCleanup()
        {
            if (workPoint != null)
            {
                workPoint.Occupy(null);
                workPoint = null;
            }

            sim.AnimComp.PermanentOverrideAnimState = AnimationState.MAX;
            sim.Working = false;
        }
    }
}
