/*
 * Chooses a bee's order on each update: drink a nearby favoured spill, follow a player holding
 * food it likes, or else alternate between gathering honey and carrying it to a hive. Trips go to
 * the first hive found while it is below HIVE_MAX_CAPACITY, and otherwise to the second. goingto
 * remembers the target until arrival adds to its CollectLevel and restarts gathering.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class BeePersonality : SimPersonality
    {

        InteractableObject hive;
        InteractableObject backuphive;
        InteractableObject goingto;

        public BeePersonality()
        {
            if (GameStatePlayGame.currentMap != null)
            {
                // The first BeeHive found becomes hive and each later one overwrites backuphive,
                // so with three hives backuphive is the third; with no map or no hive both stay
                // null.
                for (int i = 0; i < GameStatePlayGame.currentMap.GameObjects.Count; i++)
                {
                    InteractableObject obj = GameStatePlayGame.currentMap.GameObjects[i] as InteractableObject;
                    if (obj != null && obj.type == InteractType.BeeHive)
                    {
                        if (hive != null)
                            backuphive = obj;
                        else
                            hive = obj;
                    }
                }
            }
        }


        internal override void Update()
        {
            if (GameStatePlayGame.CheckForNearbySpill(sim.moveComp.Location, 500, sim.FavouredSpillType) != null)
            {
                sim.BrainOrders.PushToTop<SimOrder_DrinkSpill>();
            }
            else if (IsPlayerCarryingFoodILike() && sim.IsPlayerVisible(500))
            {
                if (!sim.BrainOrders.IsTop<SimOrder_FollowPlayerAndRandomWander>())

                    sim.BrainOrders.PushToTop<SimOrder_FollowPlayerAndRandomWander>();
            }
            else
            {
                // A trip home starts only once more than 25 has been gathered, and the IsTop test
                // stops the order from being pushed again on each update while the bee travels.
                if (sim.Gathered > 25 && !sim.BrainOrders.IsTop<SimOrder_GoToPoint>())
                {
                    sim.BrainOrders.PushToTop<SimOrder_GoToPoint>();
                    SimOrder_GoToPoint orderHome = sim.BrainOrders.Get<SimOrder_GoToPoint>();
                    // If neither hive qualifies, the GoToPoint order is still pushed but gets no
                    // start point here, and goingto keeps its previous value.
                    if (hive != null && hive.CollectLevel < InteractableObject.HIVE_MAX_CAPACITY)
                    {
                        orderHome.SetStartPoint(hive.Location.Center);
                        goingto = hive;
                    }
                    else if (backuphive != null)
                    {
                        orderHome.SetStartPoint(backuphive.Location.Center);
                        goingto = backuphive;
                    }
                }
                else
                {


                    if ((sim.BrainOrders.IsTop<SimOrder_Idle>() || (sim.BrainOrders.IsTop<SimOrder_FollowPlayerAndRandomWander>())))
                    {
                        sim.BrainOrders.PushToTop<SimOrder_GatherHoney>();
                    }
                    else
                    {
                        if (!sim.BrainOrders.IsTop<SimOrder_GatherHoney>() && goingto != null)
                        {
                            // Arrival means the two rectangles overlap. The 20 is added only while
                            // the hive is below capacity, but the bee drops its load and goes back
                            // to gathering in both cases.
                            if (sim.moveComp.Location.Intersects(goingto.Location))
                            {
                                if (goingto.CollectLevel < InteractableObject.HIVE_MAX_CAPACITY)
                                    goingto.CollectLevel += 20;
                                goingto = null;
                                sim.Gathered = 0;
                                sim.BrainOrders.PushToTop<SimOrder_GatherHoney>();
                            }
                        }
                    }
                }
            }
        }
        internal override void LetOutOfBottle()
        {
            // Re-anchors the wander area at the top-left corner of the bee's rectangle where it
            // was released.
            SimOrder_RandomWander orderWander = sim.BrainOrders.Get<SimOrder_RandomWander>();
            if (orderWander != null)
            {
                orderWander.SetStartPoint(sim.moveComp.Location.Location);
            }
        }
    }

}
