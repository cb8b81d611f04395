/*
 * Parses one comma-separated line into a base item ID plus weighted item ID pairs, records the
 * non-NONE traits of those items, and later draws a weighted random trait the player does not know
 * yet. LootManager.FullItemList must already hold every listed ID when the constructor runs,
 * because the trait list is filled right away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class TraitConversion
    {
        public int BaseObjectID;
        public Dictionary<int,int> PossibleTraitConversions = new Dictionary<int,int>();
        public List<ItemTraitType> traitsForBaseObject = new List<ItemTraitType>();

        public TraitConversion(string line)
        {
            string[] tokens = line.Split(new char[] {','});
            BaseObjectID =int.Parse(tokens[0]);
            // Tokens are read as key,weight pairs from index 0, so the base ID is also the first
            // key: "10,5,11,3" gives base 10 with {10:5, 11:3}. A trailing odd token is ignored,
            // and a repeated key throws from Dictionary.Add.
            int pairCount = tokens.Length / 2;
            for (int i = 0; i < pairCount; i++)
            {
                int strIdx = i * 2;
                PossibleTraitConversions.Add(int.Parse(tokens[strIdx]), int.Parse(tokens[strIdx+1]));
            }
            PopulateTraitsForBaseObject();
        }

        internal void PopulateTraitsForBaseObject()
        {
            foreach (KeyValuePair<int, int> item in PossibleTraitConversions)
            {
                if (LootManager.FullItemList[item.Key].trait!=ItemTraitType.NONE)
                {
                    traitsForBaseObject.Add(LootManager.FullItemList[item.Key].trait);
                }
            }
        }

        /// <summary>
        /// work from basObjectID and then
        /// go through all possible conversions
        /// </summary>
        internal ItemTraitType GetUndiscoveredTrait(out int resultID)
        {
            resultID = -1;
            // Each entry maps an item ID to the exclusive upper bound of its slice of a running
            // total. The base item always takes the first slice, whether or not its trait is known
            // or NONE.
            Dictionary<int, int> rangesForRandomChoice = new Dictionary<int, int>();
            int mapPosition = PossibleTraitConversions[BaseObjectID];
            rangesForRandomChoice.Add(BaseObjectID, PossibleTraitConversions[BaseObjectID]);

            foreach (KeyValuePair<int, int> item in PossibleTraitConversions)
            {
                if (LootManager.FullItemList[item.Key].trait!=ItemTraitType.NONE 
                    && item.Key!=BaseObjectID 
                    && !GameStatePlayGame.player.KnownTraits.Contains(LootManager.FullItemList[item.Key].trait))
                {
                    rangesForRandomChoice.Add(item.Key, item.Value + mapPosition);
                    mapPosition += item.Value;
                }
            }
            // Weights 5 (base), 3 and 2 give bounds 5, 8 and 10, so a roll of 6 picks the second
            // item. If the total is 0, Next returns 0, nothing matches, and NONE comes back with
            // resultID -1.
            int result = BaseGame.randgenerator.Next(mapPosition);
            foreach (KeyValuePair<int,int> item in rangesForRandomChoice)
            {
                if (result < item.Value)
                {
                    resultID = item.Key;
                    return LootManager.FullItemList[item.Key].trait;
                }
            }
            return ItemTraitType.NONE;
        }
    }
}
