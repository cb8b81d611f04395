using System.Collections.Generic;

namespace TopDownEditor
{
    public static class GrowablePresetManager
    {
        public static List<GrowablePreset> presets;
        static GrowablePresetManager()
        {           
            presets = new List<GrowablePreset>();

            // The arguments are max stage, water needed and loot ID. The list order is the crop
            // index, and the plant-and-harvest task treats index 0 as wheat.
            presets.Add(new GrowablePreset(3,0,14));//wheat
            presets.Add(new GrowablePreset(3,50,4));//tomatoes
            presets.Add(new GrowablePreset(3,80,5));//potatoes
            presets.Add(new GrowablePreset(3,50,8));//carrot
            presets.Add(new GrowablePreset(3,0,69)); //tulips
            presets.Add(new GrowablePreset(1,0,5));//gourd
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
