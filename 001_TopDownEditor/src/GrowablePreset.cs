using System.Collections.Generic;
using System.IO;
using MonoProtoFramework;
using Newtonsoft.Json;

namespace TopDownEditor
{
    public static class GrowablePresetManager
    {
        public static List<GrowablePreset> presets;
        static GrowablePresetManager()
        {           
            presets = new List<GrowablePreset>();
            // Presets saved by the editor replace the built-in ones.
            if (File.Exists(GetFilePath()))
            {
                presets = JsonConvert.DeserializeObject<List<GrowablePreset>>(File.ReadAllText(GetFilePath()));
                return;
            }

            // The arguments are max stage, water needed and loot ID. The list order is the crop
            // index, and the plant-and-harvest task treats index 0 as wheat.
            presets.Add(new GrowablePreset(3,0,14));//wheat
            presets.Add(new GrowablePreset(3,50,4));//tomatoes
            presets.Add(new GrowablePreset(3,80,5));//potatoes
            presets.Add(new GrowablePreset(3,50,8));//carrot
            presets.Add(new GrowablePreset(3,0,69)); //tulips
            presets.Add(new GrowablePreset(1,0,5));//gourd
        }

        private static string GetFilePath()
        {
            return Path.Combine(BaseGame.DataPath, "GrowablePresets.json");
        }

        /// <summary>
        /// Writes every preset, with all its settings, for the next start to read.
        /// </summary>
        public static void SavePresets()
        {
            File.WriteAllText(GetFilePath(), JsonConvert.SerializeObject(presets, Formatting.Indented));
        }

        /// <summary>
        /// Whether some preset grows the item.
        /// </summary>
        public static bool HasItem(int itemID)
        {
            return presets.Exists(preset => preset.ResultLootID == itemID);
        }
    }

    public class GrowablePreset
    {
        public int MaxGrowingStage;
        public int WaterRequiredToGrow;
        public int ResultLootID;
        /// <summary>
        /// The seasons the plant grows in, as SeasonValidity flags; all four by default.
        /// </summary>
        public int seasonUse = (int)(SeasonValidity.SPRING | SeasonValidity.SUMMER | SeasonValidity.AUTUMN | SeasonValidity.WINTER);
        public SimpleConditionType activateCondition;
        /// <summary>
        /// The hours the plant shows between; both 0 means all day.
        /// </summary>
        public int StartTimeOfDay;
        public int EndTimeOfDay;
        /// <summary>
        /// The day of the week the plant shows on, 0 for every day.
        /// </summary>
        public int SpecificDayPresent;
        /// <summary>
        /// When above 0, the plant only shows for this many hours after rain.
        /// </summary>
        public int HoursAfterRain;
        public int HighlightSprite = -1;
        public bool StartRipe;
        /// <summary>
        /// The ripe plant is drawn with the picture of the item it gives.
        /// </summary>
        public bool UseLootPic;

        [JsonConstructor]
        public GrowablePreset(int maxstage, int waterreq, int loot)
        {
            MaxGrowingStage = maxstage;
            WaterRequiredToGrow = waterreq;
            ResultLootID = loot;
        }

        public GrowablePreset(int maxstage, int waterreq, int loot, bool startRipe, bool useLootPic, int startTimeOfDay, int endTimeOfDay) : this(maxstage, waterreq, loot)
        {
            StartRipe = startRipe;
            UseLootPic = useLootPic;
            StartTimeOfDay = startTimeOfDay;
            EndTimeOfDay = endTimeOfDay;
        }

        [JsonIgnore]
        public string ResultName
        {
            get { return LootManager.FullItemLookup.TryGetValue(ResultLootID, out PickupableObject item) ? item.Name : ""; }
        }

        public bool ValidForSeason(SeasonEnum season)
        {
            return season != SeasonEnum.NONE && ((SeasonValidity)seasonUse).HasFlag((SeasonValidity)(1 << (int)season));
        }
    }
}
