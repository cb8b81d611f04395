/*
 * Chooses the colour lookup texture for each frame by writing a texture index into BaseGame.LUTID.
 * The constructor builds a schedule of start times in minutes, each mapped to a preset position.
 * Init must then fill AllPresets with texture indices looked up by name before Update or
 * SetFixedPreset run, because both index into that list. Each Update either searches the schedule
 * against the current day time or, once an override preset is set, reapplies that preset instead.
 * SetFixedPreset sets the override and applies it at once, and IsFixedPreset compares a value
 * against it.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class ColorGradingManager
    {
        /// <summary>
        /// Position in this list is the preset ID. The order of the Add calls in Init defines it,
        /// and both PresetID and OverridePreset are used as indices into it.
        /// </summary>
        List<ColorGradePreset> AllPresets = new List<ColorGradePreset>();
        /// <summary>
        /// Must stay sorted by ascending StartTime, because Update picks the last entry whose start
        /// has passed by comparing each entry only with the one after it.
        /// </summary>
        List<ColorGradeForTime> TimeBasedColor = new List<ColorGradeForTime>();

        /// <summary>
        /// -1 means follow the time schedule. Any other value is used directly as an index into
        /// AllPresets.
        /// </summary>
        int OverridePreset = -1;
        public ColorGradingManager()
        {
            // Times are minutes since midnight, so 5 * 60 = 300 is 05:00 and the last entry, 20 *
            // 60 = 1200, is 20:00.
            TimeBasedColor.Add(new ColorGradeForTime() { PresetID = 0, StartTime = 5 * 60 });
            TimeBasedColor.Add(new ColorGradeForTime() { PresetID = 1, StartTime = 6 * 60 });
            TimeBasedColor.Add(new ColorGradeForTime() { PresetID = 2, StartTime = 18 * 60 });
            TimeBasedColor.Add(new ColorGradeForTime() { PresetID = 3, StartTime = 19 * 60 });
            TimeBasedColor.Add(new ColorGradeForTime() { PresetID = 4, StartTime = 20 * 60 });
        }
        public void Init()
        {
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_default", true) }); //0
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver1", true) }); //1
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver2", true) }); //2
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver3", true) }); //3
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver4", true) }); //4
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver5", true) }); //5
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver6", true) }); //6
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver7", true) }); //7
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver8", true) }); //8
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver9", true) }); //9
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver10", true) }); //10
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver11", true) }); //11
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver12", true) }); //12
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver13", true) }); //13
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver14", true) }); //14
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver15", true) }); //15
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_ver16", true) }); //16
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_01 Day to Sunset", true) }); //17
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_02 Full Sunset", true) }); //18
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_03 Sunset to Night", true) }); //19
            AllPresets.Add(new ColorGradePreset() { TextureID = BaseGame.GetBackgroundTextureIndex("lut_04 Full Night", true) }); //20
        }
        public void Update()
        {
            if (OverridePreset == -1)
            {
                for (int i = 0; i < TimeBasedColor.Count; i++)
                {
                    // Both comparisons are strict. At minute 400, entry 0 fails the next-start
                    // test because 360 is not above 400, and entry 1 wins because 1080 > 400,
                    // giving preset 1. Before minute 300, or at a time exactly equal to a start
                    // time, no entry matches and LUTID keeps whatever it already held.
                    if (GameStatePlayGame.GetDayTimeInMinutes() > TimeBasedColor[i].StartTime)
                    {
                        // The last entry has no successor, so after minute 1200 preset 4 holds
                        // until the end of the day.
                        if (i == TimeBasedColor.Count - 1 || TimeBasedColor[i + 1].StartTime > GameStatePlayGame.GetDayTimeInMinutes())
                        {
                            // Writes only when the texture actually changes.
                            if (BaseGame.LUTID != AllPresets[TimeBasedColor[i].PresetID].TextureID)
                            {
                                BaseGame.LUTID = AllPresets[TimeBasedColor[i].PresetID].TextureID;
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                // The override is written every frame, so it wins over any other change made to
                // LUTID.
                BaseGame.LUTID = AllPresets[OverridePreset].TextureID;
            }
        }

        internal void SetFixedPreset(int presetID)
        {
            OverridePreset = presetID;
            // Applied here as well so the change shows before the next Update.
            BaseGame.LUTID = AllPresets[OverridePreset].TextureID;
        }

        internal bool IsFixedPreset(int inPreset)
        {
            // With no override set, this is true only for -1.
            return OverridePreset == inPreset;
        }
    }

    class ColorGradeForTime
    {
        public int PresetID;
        public int StartTime;
    }

    class ColorGradePreset
    {
        public int TextureID;
    }
}
