/*
 * Holds a level ID and a pickup ID together as one pair of public fields.
 */
namespace TopDownEditor
{
    public class ClaimedLoot
    {
        public int LevelID, PickupID;

        public ClaimedLoot(int level, int pickup)
        {
            LevelID = level;
            PickupID = pickup;
        }
    }
}
