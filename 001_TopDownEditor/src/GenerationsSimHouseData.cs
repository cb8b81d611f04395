/*
 * Plain data for one house: an ID and name, bed and NPC counts, and a spawn point.
 */
namespace TopDownEditor
{
    using Microsoft.Xna.Framework;

    public class GenerationsSimHouseData
    {
        //=====================================================================================
        // Data
        //=====================================================================================

        public int ID;

        public string Name;

        public int TotalBeds;

        public int TotalNPCs;

        public Point Spawn;
    }
}
