/*
 * Represents a timed trend tied to a region, an in-game date and a type-specific ID. The ID is an
 * ailment for Epidemic, a mould pickup for Fad and a cooking result for Craving.
 * CreateNewRandomEvent fills every field at random within the current season. HasFinished compares
 * against the current day and season, and Info builds a debug line by resolving the ID through the
 * matching manager.
 */
using System;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class TrendEvent
    {
        public RegionRep Haven;
        public TrendType Type;

        public int ID;
        public IngameCalendarDate Date;

        internal static TrendEvent CreateNewRandomEvent(TrendType Type)
        {
            TrendEvent newThing = new TrendEvent();

            // Casts a random 0 to 3 to RegionRep, so only the first four enum values can be
            // chosen.
            newThing.Haven = (RegionRep)BaseGame.randgenerator.Next(4);
            // Day ranges from 1 to 12, because the upper bound of Next is exclusive.
            newThing.Date = new IngameCalendarDate()
            {
                Day = BaseGame.randgenerator.Next(1, 13),
                Season = GameStatePlayGame.CURRENT_SEASON,
            };
            newThing.Type = Type;
            // Any type not listed here leaves ID at 0.
            switch (Type)
            {
                case TrendType.Epidemic:
                    newThing.ID = GameStatePlayGame.ApothAilmentManager.GetRandomAilment();
                    break;
                case TrendType.Fad:
                    newThing.ID = LootManager.GetRandomPickupBasedOnType(PickupType.MOULD);
                    break;
                case TrendType.Craving:
                    newThing.ID = LootManager.GetRandomPickupBasedOnFilter(FilterForItems.COOKING_RESULT);
                    break;
            }
            return newThing;
        }

        internal bool HasFinished()
        {
            // Ends when more than two days have passed since Date.Day, or as soon as the season
            // differs. An event on day 5 ends on day 8.
            return (GameStatePlayGame.CURRENT_DAY - this.Date.Day > 2 || GameStatePlayGame.CURRENT_SEASON != this.Date.Season);
        }

        internal string Info()
        {
            return string.Format("{0} - {1} - {2} - {3}D {4}S", Haven, Type, GetIDInfo(), Date.Day, Date.Season);
        }

        private string GetIDInfo()
        {
            switch (Type)
            {
                case TrendType.Epidemic:
                    return GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(ID).Tag;
                case TrendType.Fad:
                case TrendType.Craving:
                    return LootManager.FullItemLookup[ID].Name;
            }
            return "unknown type";
        }
    }

}
