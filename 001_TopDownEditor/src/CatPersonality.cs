/*
 * Cat pet behaviour: every Update passes this fixed activity weighting to the shared pet update
 * with no fetch item list, and GetPetChaseAnimalTypes reports cats as the only animal type a cat
 * chases.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public class CatPersonality : SimPersonality
    {
        /// <summary>
        /// Relative weights: TempSleep and Idle at 5 each outweigh WatchFish at 3, and
        /// InterestPoint and ChaseAnimal at 1 each.
        /// </summary>
        public static readonly WeightedChoice<PetActivityType> ActivityChoice = new WeightedChoice<PetActivityType>(new Dictionary<PetActivityType, int>()
        {
            {PetActivityType.InterestPoint, 1},
            {PetActivityType.WatchFish, 3},
            {PetActivityType.TempSleep, 5},
            {PetActivityType.ChaseAnimal, 1},
            {PetActivityType.Idle, 5},
        });

        public static List<AnimalType> ChaseAnimalTypes = new List<AnimalType>()
        {
            AnimalType.Cat,
        };

        public override List<AnimalType> GetPetChaseAnimalTypes()
        {
            return ChaseAnimalTypes;
        }

        internal override void Update()
        {
            PetSharedUpdate(ActivityChoice, null);
        }

        public enum CatActivityType
        {
            InterestPoint,
            TempSleep,
            Idle,
            ChaseAnimal,
            WatchFish,
        }
    }
}
