/*
 * Holds the name pools for generated characters (male and female first names, family names and
 * legacy families), kept as JSON in a fixed file under the game's data path.
 */
namespace TopDownEditor
{
    using System.Collections.Generic;
    using System.IO;

    using Newtonsoft.Json;

    using MonoProtoFramework;

    public class GenerationsNames
    {
        //=====================================================================================
        // Data
        //=====================================================================================

        [JsonIgnore]
        public static string FilePath
        {
            // JsonIgnore keeps this path out of the serialized data; it is rebuilt from
            // BaseGame.DataPath on every read.
            get
            {
                return Path.Combine(BaseGame.DataPath, "GenerationsNames.json");
            }
        }

        public List<string> MaleFirstNames = new List<string>();

        public List<string> FemaleFirstNames = new List<string>();

        public List<string> FamilyNames = new List<string>();

        public List<string> LegacyFamilies = new List<string>();
    }
}
