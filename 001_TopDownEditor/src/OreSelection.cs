/*
 * Counts how many units of one ore are held at each star rating from 1 to 5. The shop constructor
 * fills these counts from the shop's Larder_Materials. Callers then use the step methods to move a
 * selected quality to the nearest lower or higher rating that has stock.
 */
namespace TopDownEditor
{
    public class OreSelection
    {
        public int OreID;
        public int Rating1;
        public int Rating2;
        public int Rating3;
        public int Rating4;
        public int Rating5;

        internal int spriteIdx
        {
            get
            {
                // Returns -1 when the ore ID is not in the item lookup.
                if (LootManager.FullItemLookup.ContainsKey(OreID))
                {
                    return LootManager.FullItemLookup[OreID].spriteIdx;
                }
                else return -1;
            }
        }

        public OreSelection() { }

        public OreSelection(PickupableObject newOre, Shop associatedShop)
        {
            OreID = newOre.UniqueID;

            // Reads one count per star rating, 1 through 5, from the shop's materials.
            for (int i = 1; i <= 5; i++)
            {
                AddOre(i, associatedShop.Larder_Materials.CountItems(OreID, i));
            }
        }

        public int Count { get { return Rating1 + Rating2 + Rating3 + Rating4 + Rating5; } }
        /// <summary>
        /// Ratings outside 1 to 5 fall through the switch, and the count is dropped.
        /// </summary>
        public void AddOre(int starRating, int count)
        {
            switch (starRating)
            {
                case 1:
                    Rating1 += count;
                    break;
                case 2:
                    Rating2 += count;
                    break;
                case 3:
                    Rating3 += count;
                    break;
                case 4:
                    Rating4 += count;
                    break;
                case 5:
                    Rating5 += count;
                    break;
            }
        }

        /// <summary>
        /// Tests ratings from high to low and returns the nearest lower one with stock. For
        /// example, with 5 selected, Rating4 at 0 and Rating3 at 2, it returns 3. If no lower
        /// rating has stock, the selection comes back unchanged.
        /// </summary>
        internal int GetNextRatingDown(int selectedOreQuality)
        {
            if (selectedOreQuality > 4 && Rating4 > 0)
                return 4;
            if (selectedOreQuality > 3 && Rating3 > 0)
                return 3;
            if (selectedOreQuality > 2 && Rating2 > 0)
                return 2;
            if (selectedOreQuality > 1 && Rating1 > 0)
                return 1;
            return selectedOreQuality;
        }

        /// <summary>
        /// Mirrors GetNextRatingDown, searching upward: with 1 selected, Rating2 at 0 and Rating3
        /// at 1, it returns 3.
        /// </summary>
        internal int GetNextRatingUp(int selectedOreQuality)
        {
            if (selectedOreQuality < 2 && Rating2 > 0)
                return 2;
            if (selectedOreQuality < 3 && Rating3 > 0)
                return 3;
            if (selectedOreQuality < 4 && Rating4 > 0)
                return 4;
            if (selectedOreQuality < 5 && Rating5 > 0)
                return 5;
            return selectedOreQuality;
        }

        internal int GetRatingCount(int rating)
        {
            switch (rating)
            {
                case 1: return Rating1;
                case 2: return Rating2;
                case 3: return Rating3;
                case 4: return Rating4;
                case 5: return Rating5;
                // Any other rating, such as 0, gives the total across all five ratings.
                default: return Count;
            }
        }
    }
}
