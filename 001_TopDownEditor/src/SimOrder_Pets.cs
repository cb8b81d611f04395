/*
 * Has a sim pet every animal of its home and feed each one from the larder, then work at a trough.
 * Init collects the animals and takes one larder item for each, into ToFeed. Update walks to the
 * animal at animalidx, pets and feeds it and moves on; after the last one it switches to the
 * trough. HandleNewHourOutOfLevelOrder does the same for two animals per hour while off the level,
 * and cleanup returns any food not handed out to the larder.
 */
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    public class SimOrder_Pets : SimOrder
    {
        List<ScriptSim_Animal> animals = new List<ScriptSim_Animal>();
        /// <summary>
        /// Index of the next animal to visit; the on-level and off-level paths share it.
        /// </summary>
        int animalidx;
        bool pettedAllAndFedAll = false;
        /// <summary>
        /// Food is handed out from the front of the list, so items are not tied to the animal they
        /// were fetched for.
        /// </summary>
        List<PickupableObject> ToFeed = new List<PickupableObject>();
        InteractableObject trough;
        InteractableObject larder;

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            GameStatePlayGame.GetAnimalsForHome(animals, sim);
            animalidx = 0;
            larder = GameStatePlayGame.FindInteractableOfType(InteractType.Pantry, false);
            GrabFoodRequired();
        }

        /// <summary>
        /// Takes one item for each remaining animal; animals with no suitable item are skipped, so
        /// ToFeed can be shorter than the animal list.
        /// </summary>
        private void GrabFoodRequired()
        {
            for (int i = animalidx; i < animals.Count; i++)
            {
                PickupableObject temp = GameStatePlayGame.GetLarderItemForPet(animals[i]);
                if (temp != null)
                {
                    ToFeed.Add(temp);
                }
            }
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.PETS;
        }

        public override string ToString()
        {
            return ("Pets");
        }

        /// <summary>
        /// Handles up to two animals per hour. Animals on another level than the sim are skipped
        /// without petting. For example, five animals take three hours: 2, 2 and 1.
        /// </summary>
        internal override void HandleNewHourOutOfLevelOrder()
        {
            if (animals.Count == 0)
            {
                GameStatePlayGame.GetAnimalsForHome(animals, sim);
            }
            if (animals.Count > 0 && pettedAllAndFedAll == false)
            {
                for (int i = 0; i < 2 && animalidx < animals.Count; i++)
                {
                    if (animals[animalidx].CurrentLevel != sim.CurrentLevel)
                    {
                        animalidx++;
                    }
                    else
                    {
                        animals[animalidx].ReactToPet();
                        if (ToFeed.Count > 0)
                        {
                            animals[animalidx].ReactToEating(ToFeed[0], false, true);
                            ToFeed.RemoveAt(0);
                        }
                        animalidx++;
                    }
                }
                if (animalidx > animals.Count - 1)
                {
                    pettedAllAndFedAll = true;
                }
            }
        }

        internal override void FamilyOrderCompleteAwards()
        {
            FamilyOrders_Orders.OrderEffects[FamilyOrders_Orders.Orders.CareForPets].RewardCompletion(sim, false);
        }

        /// <summary>
        /// When every animal is done, the sim walks to the trough and raises its CollectLevel by
        /// one per update while standing there, up to 100. If no trough is found, the order idles.
        /// </summary>
        public override void Update()
        {
            if (pettedAllAndFedAll)
            {
                if (trough == null)
                {
                    trough = GameStatePlayGame.FindInteractableOfType(InteractType.Trough, false);
                }
                else
                {
                    sim.Move(trough.GetNavPoint());
                    if (sim.HasReachedDestination())
                    {
                        if (trough.CollectLevel < 100)
                        {
                            trough.CollectLevel++;
                        }
                    }
                    return;
                }
            }
            if (animals.Count > 0 && pettedAllAndFedAll == false)
            {
                // GetNearbyPosition reserves a spot for this sim; ClearNearbyPosition below and in
                // cleanup releases it.
                Point pointToGet = animals[animalidx].GetNearbyPosition(sim);
                sim.Move(pointToGet);
                if (sim.HasReachedDestination())
                {
                    sim.moveComp.TurnToFaceObject(animals[animalidx].moveComp.Centre);
                    animals[animalidx].ReactToPet();
                    if (ToFeed.Count > 0)
                    {
                        animals[animalidx].ReactToEating(ToFeed[0], false, true);
                        ToFeed.RemoveAt(0);
                    }
                    animals[animalidx].ClearNearbyPosition(sim);
                    sim.moveComp.ClearRoute();

                    // After the last animal the index goes back to 0, so cleanup still sees a
                    // valid index.
                    animalidx++;
                    if (animalidx > animals.Count - 1)
                    {
                        pettedAllAndFedAll = true;
                        animalidx = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Any food not handed out is put back so larder items are not lost, and the reserved spot
        /// next to the current animal is released.
        /// </summary>
        protected override void InternalCleanup()
        {
            base.InternalCleanup();
            if (sim.IsPlayerFamily() && ToFeed.Count > 0)
            {
                // Loops until every item is placed; if the larder is full, the item goes to
                // the larder overflow.
                while (ToFeed.Count > 0)
                {
                    if (GameStatePlayGame.saveData.PlayerData.newLarder.TryToAddOneItem(ToFeed[0]))
                    {
                        ToFeed.RemoveAt(0);
                    }
                    else
                    {
                        GameStatePlayGame.saveData.PlayerData.AddToLarderOverflow(ToFeed[0]);
                        ToFeed.RemoveAt(0);
                    }
                }
            }
            if (animals.Count > 0 && animalidx >= 0 && animalidx < animals.Count)
            {
                animals[animalidx].ClearNearbyPosition(sim);
            }
        }
    }
}
