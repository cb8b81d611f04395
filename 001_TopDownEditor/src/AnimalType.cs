/*
 * Lists animal kinds; MAX follows five values, and three more come after it.
 */
namespace TopDownEditor
{
    public enum AnimalType
    {
        Cat,
        Dog,
        Pig,
        Cow,
        Sheep,
        MAX,
        Bumpa, Chicken, Owl
    };
}
