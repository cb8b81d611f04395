/*
 * Dog pet behaviour built on the shared pet update, which each Update runs with this activity
 * weighting and the Ball and Bone fetch list. Follow toggles swap the brain orders between
 * following with dig-spot finding, returning home and staying. While the follow-and-dig order is
 * on top and the dog has no dialogue, each update looks near the player for a proverb or recipe
 * pickup; a hit speaks an alert and starts a cooldown that later updates count down before
 * searching again.
 */
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class DogPersonality : SimPersonality
    {

        public static readonly WeightedChoice<PetActivityType> ActivityChoice = new WeightedChoice<PetActivityType>(new Dictionary<PetActivityType, int>()
        {
            {PetActivityType.InterestPoint, 5},
            {PetActivityType.ScareAnimal, 1},
            {PetActivityType.TempSleep, 2},
            {PetActivityType.ChaseAnimal, 1},
            {PetActivityType.Idle, 5},
        });

        /// <summary>
        /// The cooldown is counted down by AIUtility.GetDeltaS() each update; the range is the
        /// search radius around the player's centre.
        /// </summary>
        public const float COLLECTABLE_ALERT_COOLDOWN = 10f;
        public const int COLLECTABLE_ALERT_RANGE = 400;

        public static List<ItemLookup> FetchItems = new List<ItemLookup>()
        {
            ItemLookup.Ball,
            ItemLookup.Bone,
        };

        public static List<AnimalType> ScareAnimalTypes = new List<AnimalType>()
        {
            AnimalType.Sheep,
            AnimalType.Chicken,
        };

        public static List<AnimalType> ChaseAnimalTypes = new List<AnimalType>()
        {
            AnimalType.Dog,
            AnimalType.Cat,
        };

        public static List<PickupType> CollectableAlertTypes = new List<PickupType>()
        {
            PickupType.PROVERB,
            PickupType.RECIPE,
        };

        internal override void ToggleFollowOverride()
        {
            // Turning following on plays the follow reaction and replaces the orders with
            // follow-and-find-dig-spots; turning it off replaces them with return-home.
            toldToFollow = !toldToFollow;
            if (toldToFollow)
            {
                sim.ReactToFollow();
                sim.BrainOrders.ClearAndAddOrder<SimOrder_FollowPlayerAndFindDigSpots>();
            }
            else
            {
                sim.BrainOrders.ClearAndAddOrder<SimOrder_ReturnHome>();
            }
        }

        internal override void ToggleFollowToStay()
        {
            // Clearing the flag means the next ToggleFollowOverride switches to following again.
            toldToFollow = false;
            sim.BrainOrders.ClearAndAddOrder<SimOrder_StayWhilePlayerIsInLevel>();
        }

        public float CollectableAlertCooldown;

        public override List<AnimalType> GetPetChaseAnimalTypes()
        {
            return ChaseAnimalTypes;
        }

        public override List<AnimalType> GetPetScareAnimalTypes()
        {
            return ScareAnimalTypes;
        }

        public override bool IsPickupableObjectInteresting(PickupableObject pickupableObject)
        {
            if (pickupableObject == null)
                return false;

            // Only Ball and Bone count; a null object never does.
            if (FetchItems.Contains(pickupableObject.GetItemLookup()))
                return true;

            return false;
        }

        internal override void Update()
        {
            // While the cooldown is above zero this branch only counts down, so it may end
            // slightly below zero; after an alert sets it to 10, searching resumes on the first
            // update where it is 0 or less.
            if (CollectableAlertCooldown <= 0f)
            {
                if (sim.BrainOrders.IsTop<SimOrder_FollowPlayerAndFindDigSpots>()
                    && sim.talkComponent.HasNoDialogue())
                {

                    var itemNearby =
                        GameStatePlayGame.FindPickupableNearby(GameStatePlayGame.player.MovementComp.Centre, COLLECTABLE_ALERT_RANGE);

                    PickupableObject itemInfo;
                    if (itemNearby != null)
                    {
                        // With no loot entry for the item, or a type other than proverb or recipe,
                        // nothing is said and the cooldown stays unset, so the search repeats next
                        // update.
                        if (LootManager.FullItemLookup.TryGetValue((int)itemNearby.item, out itemInfo))
                        {
                            if (CollectableAlertTypes.Contains(itemInfo.instancePickupType))
                            {
                                CollectableAlertCooldown = COLLECTABLE_ALERT_COOLDOWN;
                                sim.talkComponent.AddDialogue(TextManager.Get("DogCollectableAlert"), 2f);
                            }
                        }
                    }
                }
            }
            else
            {
                CollectableAlertCooldown -= AIUtility.GetDeltaS();
            }

            PetSharedUpdate(ActivityChoice, FetchItems);
        }
    }
}
