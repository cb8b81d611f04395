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

        public GrowablePreset(int maxstage, int waterreq, int loot)
        {
            MaxGrowingStage = maxstage;
            WaterRequiredToGrow = waterreq;
            ResultLootID = loot;
        }
    }
}
