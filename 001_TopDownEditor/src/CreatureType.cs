/*
 * Lists creature kinds; MAX follows nine values, and Blob comes after it.
 */
namespace TopDownEditor
{
    public enum CreatureType
    {
        Firefly,
        Wisp,
        Fly,
        Wolf,
        Bat,
        Bandit,
        Moth,
        Bee,
        Butterfly,
        MAX,
        Blob
    }
}
