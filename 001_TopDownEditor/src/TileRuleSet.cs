using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class TileRuleSet
    {
        List<TileRule> tileRules;
    }

    public class TileRule
    {
        public int TileToPlace;
        public int[,] NearbyTiles;

        public TileRule()
        {
            // A 3x3 neighbourhood that presumably has the tile in its centre.
            NearbyTiles = new int[3, 3];
        }
    }
}
