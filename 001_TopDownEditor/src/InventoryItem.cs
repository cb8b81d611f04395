/*
 * Counts how many of one item are held at each star rating from 1 to 5. Slot r-1 of the array
 * holds rating r, and each rating is capped at 9999.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor
{
    public class InventoryItem
    {
        public const int MaxPerRating = 9999;
        public int[] Count = new int[5];

        /// <summary>
        /// Sums every rating; for example, counts {0,2,0,1,0} give 3.
        /// </summary>
        public int TotalCount
        {
            get
            {
                int InventoryCount = 0;
                foreach (int Rating in Count)
                {
                    InventoryCount += Rating;
                }

                return InventoryCount;
            }
        }


        public InventoryItem()
        {

        }

        /// <summary>
        /// Expects starRating 1 to 5, since any other value falls outside the array. Returns false
        /// without changing anything once that rating holds 9999.
        /// </summary>
        public bool Add(int starRating)
        {
            if (Count[starRating - 1] >= MaxPerRating)
                return false;

            Count[starRating - 1]++;
            return true;
        }

        /// <summary>
        /// Scans from rating 1 upward and takes one from the first slot that isn't empty; returns
        /// false when every slot is zero.
        /// </summary>
        public bool RemoveLowestRatingItem()
        {
            for (int R = 0; R < 5; R++)
            {
                if (Count[R] > 0)
                {
                    Count[R]--;
                    return true;
                }
            }

            return false;
        }

        public bool Remove(int starRating)
        {
            if (Count[starRating - 1] > 0)
            {
                Count[starRating - 1]--;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a 1-based rating, or 0 when nothing is held. For example, counts {0,2,0,1,0}
        /// give a highest of 4 and a lowest of 2.
        /// </summary>
        internal int GetHighestRating()
        {
            for (int R = 4; R >= 0; R--)
            {
                if (Count[R] > 0)
                    return R + 1;
            }

            return 0;
        }

        internal int GetLowestRating()
        {
            for (int R = 0; R < 5; R++)
            {
                if (Count[R] > 0)
                    return R + 1;
            }

            return 0;
        }

        /// <summary>
        /// Unlike Add and Remove, this accepts out-of-range ratings and returns 0 for them.
        /// </summary>
        internal int GetRatingCount(int rating)
        {
            rating--;
            if (rating >= 0 && rating < 5)
                return Count[rating];

            return 0;
        }

        internal void Empty()
        {
            for (int s = 0; s < 5; s++)
            {
                Count[s] = 0;
            }
        }
    }
}
