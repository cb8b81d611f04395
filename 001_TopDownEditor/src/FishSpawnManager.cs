/*
 * Defines fish spawn entries and a static manager that loads and saves the whole list as XML and
 * answers lookups over it. Each entry ties an item UID to an optional region, a forecast
 * circumstance and a list of simple conditions. Load must run before any lookup, because fishSpawn
 * stays null until then. CanSpawn checks region, circumstance and every condition. Gathering uses
 * only the region check plus the seasonal conditions, then draws one qualifying UID at random.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class FishSpawn
    {
        /// <summary>
        /// what item spawns there
        /// </summary>
        [XmlAttribute]
        public int UID;
        /// <summary>
        /// what region this is valid in. none means all
        /// </summary>
        [XmlAttribute]
        public RegionRep region = RegionRep.NONE;
        /// <summary>
        /// spawn conditions
        /// </summary>
        public List<SimpleConditionType> conditions = new List<SimpleConditionType>();
        /// <summary>
        /// what forecast is required? Any means all
        /// </summary>
        [XmlAttribute]
        public SpawnCircumstance circumstance = SpawnCircumstance.Any;

        /// <summary>
        /// Every test must pass. A fixed region needs an exact match, and a NONE region accepts any
        /// region that IsFaeRegion rejects. Any matches every forecast, and each listed condition
        /// must be active; an empty condition list adds no restriction.
        /// </summary>
        internal bool CanSpawn(RegionRep spawnRegion, SpawnCircumstance spawnCircumstance)
        {
            if (region != RegionRep.NONE && spawnRegion != region)
            {
                return false;
            }
            else if (region == RegionRep.NONE && GameStatePlayGame.IsFaeRegion(spawnRegion))
            {
                return false;
            }

            if (circumstance != SpawnCircumstance.Any && spawnCircumstance != circumstance)
            {
                return false;
            }

            for (int i = 0; i < conditions.Count; i++)
            {
                if (!ItemRatingSimpleCondition.CheckConditionIsActive(conditions[i])) { return false; }
            }

            return true;
        }
        /// <summary>
        /// Uses the same region rule as CanSpawn, without the circumstance and condition tests. For
        /// example, region NONE with a fae spawnRegion returns false, and region NONE with any
        /// other region returns true.
        /// </summary>
        internal bool CanSpawnInRegion(RegionRep spawnRegion)
        {
            if (region != RegionRep.NONE && spawnRegion != region)
            {
                return false;
            }
            else if (region == RegionRep.NONE && GameStatePlayGame.IsFaeRegion(spawnRegion))
            {
                return false;
            }
            return true;
        }

        internal string GetName()
        {
            return LootManager.FullItemLookup[UID].Name;
        }

        /// <summary>
        /// Only conditions recognised as seasonal are checked and the rest are ignored, so an entry
        /// with no seasonal condition is valid in every season.
        /// </summary>
        internal bool ValidForSeason()
        {
            for(int i = 0; i < conditions.Count; i++)
            {
                if(IsSeasonCondition(conditions[i]))
                {
                    if(!ItemRatingSimpleCondition.CheckConditionIsActive(conditions[i]))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Relies on the enum declaring each seasonal group as a contiguous run: Spring through
        /// Winter, Week1Spring through Week2Winter, and NotSpring through NotWinter.
        /// </summary>
        private bool IsSeasonCondition(SimpleConditionType condition)
        {
            if((condition >= SimpleConditionType.Spring && condition <= SimpleConditionType.Winter) ||
                (condition >= SimpleConditionType.Week1Spring && condition <= SimpleConditionType.Week2Winter) ||
                (condition >= SimpleConditionType.NotSpring && condition <= SimpleConditionType.NotWinter))
            {
                return true;
            }
            return false;
        }
    }

    class FishSpawnManager
    {
        /// <summary>
        /// One serializer for List&lt;FishSpawn&gt; serves both reading and writing, so the root of
        /// the file is the list itself.
        /// </summary>
        private static XmlSerializer deserializer = new XmlSerializer(typeof(List<FishSpawn>));
        public static List<FishSpawn> fishSpawn;

        /// <summary>
        /// A missing file yields an empty list rather than an error.
        /// </summary>
        public static void Load()
        {
            if(File.Exists(GetFileName()))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                using (XmlReader reader = XmlReader.Create(GetFileName(), settings))
                {
                    fishSpawn = (List<FishSpawn>)deserializer.Deserialize(reader);
                }
            }
            else
            {
                fishSpawn = new List<FishSpawn>();
            }
        }

        /// <summary>
        /// Overwrites the file with indented XML of the current list, then shows a banner.
        /// </summary>
        public static void Save()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(GetFileName(), settings))
            {
                deserializer.Serialize(writer, fishSpawn);
            }
            BaseGame.AddBanner("Saved fish spawn settings");
        }

        private static string GetFileName()
        {
            return Path.Combine(BaseGame.DataPath, "FishSpawn.xml");
        }

        /// <summary>
        /// Linear scan over the loaded list; it throws if Load has not run, since fishSpawn is
        /// still null.
        /// </summary>
        internal static bool HasFishSpawn(int uniqueID)
        {
            for(int i = 0; i < fishSpawn.Count; i++)
            {
                if(fishSpawn[i].UID == uniqueID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first entry with a matching UID wins if duplicates exist; null is returned when none
        /// matches.
        /// </summary>
        internal static FishSpawn GetFishSpawn(int uniqueID)
        {
            for (int i = 0; i < fishSpawn.Count; i++)
            {
                if (fishSpawn[i].UID == uniqueID)
                {
                    return fishSpawn[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Ignores circumstance and non-seasonal conditions, and every qualifying entry has an
        /// equal chance because Next(n) gives an index from 0 to n-1. The chosen UID is cast
        /// straight to ItemLookup. Pondlurker is the result when nothing qualifies, for example
        /// when the list is empty.
        /// </summary>
        internal static ItemLookup GetRandomFishSpawnForGathering(RegionRep value)
        {
            List<int> potentialSpawn = new List<int>();

            for(int i = 0; i < fishSpawn.Count;i++)
            {
                if(fishSpawn[i].CanSpawnInRegion(value) && fishSpawn[i].ValidForSeason())
                {
                    potentialSpawn.Add(fishSpawn[i].UID);
                }
            }

            if(potentialSpawn.Count > 0)
            {
                return (ItemLookup)potentialSpawn[BaseGame.randgenerator.Next(potentialSpawn.Count)];
            }

            return ItemLookup.Pondlurker;
        }
    }
}
