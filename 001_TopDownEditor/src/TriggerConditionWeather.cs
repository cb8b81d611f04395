using System.Collections.Generic;
using Pellatia.Common;

namespace TopDownEditor
{
    /// <summary>
    /// Passes only when today's weather exactly equals Weather.
    /// </summary>
    public class TriggerConditionWeather : TriggerConditionBase
    {
        public WeatherCondition Weather = WeatherCondition.CONDITIONS_Clear;

        internal override string GetDisplayInfo()
        {
            return $"Requires weather condition {Weather}";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            return Weather == GameStatePlayGame.GetWeatherConditionForDay(GameStatePlayGame.CURRENT_DAY);
        }
    }
}
