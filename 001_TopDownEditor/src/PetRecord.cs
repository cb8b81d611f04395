/*
 * Plain field record of one pet's name, age, yearpassed, animalType and death.
 */
namespace TopDownEditor
{
    public class PetRecord
    {
        public string Name;
        public int yearpassed;
        public int age;
        public AnimalType animalType;
        public DeathType death;
    }
}
