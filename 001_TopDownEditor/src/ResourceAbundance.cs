/*
 * A resource event in one region: the map it lands on, when it starts, and a count checked against
 * caps. CreateNewRandomEvent picks a random map from the region-and-type table and, unless told to
 * start now, a random start day in the current season and year. HasFinished ends the event through
 * per-type count caps or 24 in-game hours after the start. Info formats one debug line.
 * ActiveEventList creates, queries and prunes these objects.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class ResourceAbundance
    {
        public RegionRep Haven;
        /// <summary>
        /// Holds a LevelLookup value cast to int, or 0 when the table has no entry for the region
        /// and type.
        /// </summary>
        public int MapID;
        public ResourceType Type;
        public IngameTime Time;
        /// <summary>
        /// Compared with the FishFrenzy and InsectSwarm caps in HasFinished, and reset to 0 when an
        /// event is forced over a running one.
        /// </summary>
        public int Count;

        /// <summary>
        /// Candidate maps for each (region, type) pair, covering 4 regions by 5 types in 20
        /// entries. Tuple compares by value, so a tuple built fresh at lookup time finds its entry.
        /// Most lists hold four maps, but VALE OreRush holds five and WOEMARSH InsectSwarm lists a
        /// different set.
        /// </summary>
        static Dictionary<Tuple<RegionRep, ResourceType>, List<LevelLookup>> validsMapsForResourceTypes = new Dictionary<Tuple<RegionRep, ResourceType>, List<LevelLookup>>()
        {
            {new Tuple<RegionRep, ResourceType>(RegionRep.VALE, ResourceType.FishFrenzy), new List<LevelLookup>(){LevelLookup.Candlewych_Village, LevelLookup.Cuckoo_Wood, LevelLookup.Festival_Green, LevelLookup.North_Gate }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.VALE, ResourceType.MushroomSporing), new List<LevelLookup>(){LevelLookup.Candlewych_Village, LevelLookup.Cuckoo_Wood, LevelLookup.Festival_Green, LevelLookup.North_Gate }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.VALE, ResourceType.FlowerBloom), new List<LevelLookup>(){LevelLookup.Candlewych_Village, LevelLookup.Cuckoo_Wood, LevelLookup.Festival_Green, LevelLookup.North_Gate }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.VALE, ResourceType.OreRush), new List<LevelLookup>(){LevelLookup.Candlewych_Village, LevelLookup.Cuckoo_Wood, LevelLookup.Festival_Green, LevelLookup.North_Gate, LevelLookup.Crumblechalk_Mine }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.VALE, ResourceType.InsectSwarm), new List<LevelLookup>(){LevelLookup.Candlewych_Village, LevelLookup.Cuckoo_Wood, LevelLookup.Festival_Green, LevelLookup.North_Gate }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.SUMMERDOWN, ResourceType.FishFrenzy), new List<LevelLookup>(){LevelLookup.Poppyhill, LevelLookup.Homesteads, LevelLookup.Loverwood, LevelLookup.FestField }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.SUMMERDOWN, ResourceType.MushroomSporing), new List<LevelLookup>(){LevelLookup.Poppyhill, LevelLookup.Homesteads, LevelLookup.Loverwood, LevelLookup.FestField }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.SUMMERDOWN, ResourceType.FlowerBloom), new List<LevelLookup>(){LevelLookup.Poppyhill, LevelLookup.Homesteads, LevelLookup.Loverwood, LevelLookup.FestField }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.SUMMERDOWN, ResourceType.OreRush), new List<LevelLookup>(){LevelLookup.Poppyhill, LevelLookup.Homesteads, LevelLookup.Loverwood, LevelLookup.FestField }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.SUMMERDOWN, ResourceType.InsectSwarm), new List<LevelLookup>(){LevelLookup.Poppyhill, LevelLookup.Homesteads, LevelLookup.Loverwood, LevelLookup.FestField }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.MELLOWFIELDS, ResourceType.FishFrenzy), new List<LevelLookup>(){LevelLookup.Mellowbrook, LevelLookup.FineFayre, LevelLookup.The_Twanging_Gardens, LevelLookup.Outlane }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.MELLOWFIELDS, ResourceType.MushroomSporing), new List<LevelLookup>(){LevelLookup.Mellowbrook, LevelLookup.FineFayre, LevelLookup.The_Twanging_Gardens, LevelLookup.Outlane }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.MELLOWFIELDS, ResourceType.FlowerBloom), new List<LevelLookup>(){LevelLookup.Mellowbrook, LevelLookup.FineFayre, LevelLookup.The_Twanging_Gardens, LevelLookup.Outlane }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.MELLOWFIELDS, ResourceType.OreRush), new List<LevelLookup>(){LevelLookup.Mellowbrook, LevelLookup.FineFayre, LevelLookup.The_Twanging_Gardens, LevelLookup.Outlane }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.MELLOWFIELDS, ResourceType.InsectSwarm), new List<LevelLookup>(){LevelLookup.Mellowbrook, LevelLookup.FineFayre, LevelLookup.The_Twanging_Gardens, LevelLookup.Outlane }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.WOEMARSH, ResourceType.FishFrenzy), new List<LevelLookup>(){LevelLookup.Copperpot, LevelLookup.Dreadwaters, LevelLookup.The_Shingles, LevelLookup.Wisptrail }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.WOEMARSH, ResourceType.MushroomSporing), new List<LevelLookup>(){LevelLookup.Copperpot, LevelLookup.Dreadwaters, LevelLookup.The_Shingles, LevelLookup.Wisptrail }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.WOEMARSH, ResourceType.FlowerBloom), new List<LevelLookup>(){LevelLookup.Copperpot, LevelLookup.Dreadwaters, LevelLookup.The_Shingles, LevelLookup.Wisptrail }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.WOEMARSH, ResourceType.OreRush), new List<LevelLookup>(){LevelLookup.Copperpot, LevelLookup.Dreadwaters, LevelLookup.The_Shingles, LevelLookup.Wisptrail }},
            {new Tuple<RegionRep, ResourceType>(RegionRep.WOEMARSH, ResourceType.InsectSwarm), new List<LevelLookup>(){LevelLookup.Copperpot, LevelLookup.Frogmarsh, LevelLookup.Greymarket, LevelLookup.Wisptrail }},
        };

        /// <summary>
        /// Next(1, 13) excludes the upper bound, so the start day is 1 to 12 at hour 0; a roll of 7
        /// gives day 7, hour 0 of the current season and year. Passing startnow as true uses
        /// IngameTime(0) instead.
        /// </summary>
        internal static ResourceAbundance CreateNewRandomEvent(ResourceType Type, RegionRep Haven, bool startnow)
        {
            ResourceAbundance resourceAbundance = new ResourceAbundance()
            {
                Haven = Haven,
                MapID = ResourceAbundance.GetValidMapInHavenForResourceType(Haven, Type),
                Time = startnow ? new IngameTime(0) : new IngameTime()
                {
                    Day = BaseGame.randgenerator.Next(1, 13),
                    Season = GameStatePlayGame.CURRENT_SEASON,
                    Hour = 0,
                    Year = GameStatePlayGame.CURRENT_YEAR
                },

                Type = Type

            };

            return resourceAbundance;
        }

        static int GetValidMapInHavenForResourceType(RegionRep haven, ResourceType type)
        {
            Tuple<RegionRep, ResourceType> newEntryKey = new Tuple<RegionRep, ResourceType>(haven, type);

            if (validsMapsForResourceTypes.ContainsKey(newEntryKey))
            {
                // Next(0, Count) gives an index from 0 to Count-1. For the five VALE OreRush maps
                // that is index 0 to 4, and the chosen LevelLookup is returned as an int.
                return (int)validsMapsForResourceTypes[newEntryKey][BaseGame.randgenerator.Next(0, validsMapsForResourceTypes[newEntryKey].Count)];
            }

            return 0;
        }

        /// <summary>
        /// FishFrenzy finishes at a count of 20 and InsectSwarm at 10; other types finish only by
        /// time. Every type also finishes once 24 or more hours have passed since Time.
        /// </summary>
        internal bool HasFinished()
        {
            if (Type == ResourceType.FishFrenzy && Count >= 20)
            {
                return true;
            }
            if (Type == ResourceType.InsectSwarm && Count >= 10)
            {
                return true;
            }

            return Time.GetHoursPast() >= 24;
        }
        internal string Info()
        {
            // The map name is looked up through MapLookup[MapID], and the hours left are 24 minus
            // the hours past, so 5 hours past shows 19.
            return string.Format("{0} {1}({2}) - {3} - {4}D {5}S {6}H {7} hours left", Haven, GameStatePlayGame.Overview.MapLookup[MapID].DisplayName, MapID, Type, Time.Day, Time.Season, Time.Hour, 24 - Time.GetHoursPast());
        }
    }
}
