/*
 * Lists three movement modes: random, free, and stuck on one spot.
 */
namespace TopDownEditor
{
    public enum MoveMode
    {
         RANDOM_MOVE,
         FREE_MOVE,
         STUCK_ON_SPOT
    }
}
