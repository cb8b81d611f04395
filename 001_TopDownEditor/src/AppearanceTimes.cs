/*
 * Decides whether a growable preset should show now by checking its preset's season, rain and
 * time-of-day rules in order. The first rule that applies decides the result, and the checks after
 * it are skipped.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class AppearanceTimes
    {
        public static bool IsPresent(int Preset, bool autogrow, bool ingreenhouse)
        {
            if (!SeasonSpriteManager.IsSeasonValidToDraw(GrowablePresetManager.presets[Preset].seasonUse) & autogrow)
                return false;
            // Out of season it still appears with the Hardy skill, in a greenhouse, or on map 0
            // while Aurore's blessing offering is active.
            if (!SeasonSpriteManager.IsSeasonValidToDraw(GrowablePresetManager.presets[Preset].seasonUse) && !GameStatePlayGame.saveData.PlayerData.HasSkill(SkillID.Hardy) && !ingreenhouse && (GameStatePlayGame.GetCurrentMapID() != 0 || !GameStatePlayGame.saveData.PlayerData.offeringData.IsGoddessOfferingActive(Goddess.Aurore, GoddessOffering.GoddessEffect.BLESSING)))
                return false;
            // Example: HoursAfterRain 3 shows it only while HoursSinceRain is 0, 1 or 2.
            if ((int)GrowablePresetManager.presets[Preset].HoursAfterRain > 0)
                return GameStatePlayGame.Weather.HoursSinceRain >= 0 && GameStatePlayGame.Weather.HoursSinceRain < (int)GrowablePresetManager.presets[Preset].HoursAfterRain;
            // Both times zero means all day, and this return also skips the specific-day check
            // below.
            if ((int)GrowablePresetManager.presets[Preset].StartTimeOfDay == 0 && (int)GrowablePresetManager.presets[Preset].EndTimeOfDay == 0)
                return true;
            // A set day matches today or the day exactly one week earlier. For example, day 3
            // passes when CURRENT_DAY is 3 or 10.
            if ((int)GrowablePresetManager.presets[Preset].SpecificDayPresent != 0 && (int)GrowablePresetManager.presets[Preset].SpecificDayPresent != GameStatePlayGame.CURRENT_DAY && (int)GrowablePresetManager.presets[Preset].SpecificDayPresent != GameStatePlayGame.CURRENT_DAY - 7)
                return false;
            return GameStatePlayGame.IsTimeBetween((int)GrowablePresetManager.presets[Preset].StartTimeOfDay, (int)GrowablePresetManager.presets[Preset].EndTimeOfDay);
        }
    }
}
