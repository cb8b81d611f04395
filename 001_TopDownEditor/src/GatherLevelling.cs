/*
 * Tracks experience per gather location and turns it into a star rating from 1 to 5, using
 * thresholds from GameStatePlayGame.balance. A location with no entry is added with 0 XP before it
 * is read, so any query creates that location's entry. The three amount methods each look up the
 * rating first. They return the progress within the current rating, the threshold for the next
 * rating, and the threshold of the current rating.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class GatherLevelling
    {
        /// <summary>
        /// Total XP per location; entries appear on the first read or write for that location.
        /// </summary>
        public SerializableDictionary<GatherLocation, int> XPProgress = new SerializableDictionary<GatherLocation, int>();

        public GatherLevelling()
        {
        }

        public int GetRatingForLocation(GatherLocation location)
        {
            if (!this.XPProgress.ContainsKey(location))
            {
                this.XPProgress.Add(location, 0);
            }

            return this.GetRatingBalance(this.XPProgress[location]);
        }

        public void AddXPForLocation(GatherLocation location, int xp)
        {
            if (!this.XPProgress.ContainsKey(location))
            {
                this.XPProgress.Add(location, 0);
            }

            this.XPProgress[location] += xp;

            int before = this.GetRatingBalance(this.XPProgress[location] - xp);
            int after = this.GetRatingBalance(this.XPProgress[location]);
        }

        private int GetRatingBalance(int xp)
        {
            // Checks thresholds from highest to lowest, so the first one met wins. With 2-star at
            // 100 and 3-star at 300, 250 XP rates 2. Anything below the 2-star threshold, negative
            // XP included, rates 1.
            if (xp >= GameStatePlayGame.balance.GatherLocation5StarXP)
            {
                return 5;
            }
            else if (xp >= GameStatePlayGame.balance.GatherLocation4StarXP)
            {
                return 4;
            }
            else if (xp >= GameStatePlayGame.balance.GatherLocation3StarXP)
            {
                return 3;
            }
            else if (xp >= GameStatePlayGame.balance.GatherLocation2StarXP)
            {
                return 2;
            }

            return 1;
        }

        internal float GetCurrentAmountToRating(GatherLocation location)
        {
            int rating = this.GetRatingForLocation(location);

            // At 5 stars both this and GetMaxAmountToRating return 100, which gives a full bar.
            if (rating == 5)
            {
                return 100;
            }

            // Returns the XP gained past the current rating's threshold. For rating 1 the baseline
            // is 0, so it returns the raw XP.
            if (rating == 4)
            {
                return this.XPProgress[location] - GameStatePlayGame.balance.GatherLocation4StarXP;
            }
            if (rating == 3)
            {
                return this.XPProgress[location] - GameStatePlayGame.balance.GatherLocation3StarXP;
            }
            if (rating == 2)
            {
                return this.XPProgress[location] - GameStatePlayGame.balance.GatherLocation2StarXP;
            }
            return this.XPProgress[location];
        }

        internal float GetMaxAmountToRating(GatherLocation location)
        {
            int rating = this.GetRatingForLocation(location);

            if (rating == 5)
            {
                return 100;
            }

            // Returns the next rating's threshold itself, not the gap between it and the current
            // XP.
            if (rating == 4)
            {
                return GameStatePlayGame.balance.GatherLocation5StarXP;
            }
            if (rating == 3)
            {
                return GameStatePlayGame.balance.GatherLocation4StarXP;
            }
            if (rating == 2)
            {
                return GameStatePlayGame.balance.GatherLocation3StarXP;
            }
            return GameStatePlayGame.balance.GatherLocation2StarXP;
        }

        internal float GetPreviousMaxAmountToRating(GatherLocation location)
        {
            int rating = this.GetRatingForLocation(location);

            // Returns the current rating's own threshold, or 0 for rating 1. At 5 stars this gives
            // the 5-star threshold, whereas the other two methods return 100.
            if (rating == 5)
            {
                return GameStatePlayGame.balance.GatherLocation5StarXP;
            }
            if (rating == 4)
            {
                return GameStatePlayGame.balance.GatherLocation4StarXP;
            }
            if (rating == 3)
            {
                return GameStatePlayGame.balance.GatherLocation3StarXP;
            }
            if (rating == 2)
            {
                return GameStatePlayGame.balance.GatherLocation2StarXP;
            }
            return 0;
        }
    }
}
