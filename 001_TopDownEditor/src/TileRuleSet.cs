using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// Which tiles may sit beside a tile, one rule per tile, kept in an xml file in the data
    /// folder. The file holds the rule list; the lookup by tile is built from it.
    /// </summary>
    public class TileRuleSet
    {
        static XmlSerializer serializer = new XmlSerializer(typeof(List<TileRule>));

        [XmlIgnore]
        public Dictionary<int, TileRule> tileToRuleLookup = new Dictionary<int, TileRule>();
        string fileName;

        /// <summary>
        /// A missing file gives an empty set, saved under that name later.
        /// </summary>
        public static TileRuleSet LoadRuleSet(string fileName)
        {
            TileRuleSet ruleSet = new TileRuleSet();
            ruleSet.fileName = fileName;
            string path = Path.Combine(BaseGame.DataPath, fileName);
            if (File.Exists(path))
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    foreach (TileRule rule in (List<TileRule>)serializer.Deserialize(reader))
                    {
                        ruleSet.tileToRuleLookup[rule.TileToPlace] = rule;
                    }
                }
            }
            return ruleSet;
        }

        public void SaveData()
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(BaseGame.DataPath, fileName)))
            {
                serializer.Serialize(writer, tileToRuleLookup.Values.ToList());
            }
        }

        /// <summary>
        /// The rule for the tile, or null when it has none.
        /// </summary>
        public TileRule GetTileRule(int tile)
        {
            return tileToRuleLookup.TryGetValue(tile, out TileRule rule) ? rule : null;
        }

        /// <summary>
        /// Gives the tile an empty rule unless it has one already.
        /// </summary>
        public void TryAddingNewTileWithTileRule(int tile)
        {
            if (!tileToRuleLookup.ContainsKey(tile))
            {
                tileToRuleLookup.Add(tile, new TileRule() { TileToPlace = tile });
            }
        }
    }

    public class TileRule
    {
        public int TileToPlace;
        [XmlIgnore]
        public int[,] NearbyTiles;
        /// <summary>
        /// The tiles allowed above, below, left and right of TileToPlace.
        /// </summary>
        public List<int> UpTiles = new List<int>();
        public List<int> DownTiles = new List<int>();
        public List<int> LeftTiles = new List<int>();
        public List<int> RightTiles = new List<int>();

        public TileRule()
        {
            // A 3x3 neighbourhood that presumably has the tile in its centre.
            NearbyTiles = new int[3, 3];
        }
    }
}
