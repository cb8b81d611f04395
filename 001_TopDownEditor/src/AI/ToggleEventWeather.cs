/*
 * Switches event weather. ThickFog is started or stopped according to ToggleValue. HookfingersFog
 * forces weather for the hours left in the day and ignores ToggleValue. Any other type does
 * nothing, and every path reports Success.
 */
using TopDownEditor.Editor;
using TopDownEditor.Weather;
namespace TopDownEditor.AI
{
	[BehaviourCategory(BehaviourCategoryType.Action)]
	[EditorTooltip("MISSING.")]
	public class ToggleEventWeather : Behaviour
	{
		public ToggleEventWeather.BehaviourData Data;

		public ToggleEventWeather(BehaviourTree tree, ToggleEventWeather.BehaviourData data) : base(tree, BehaviourType.ToggleEventWeather, data)
		{
			Data = data;
		}

		public override BehaviourStatus Run()
		{
			EventWeatherType weather = Data.Weather;
			if (weather != EventWeatherType.ThickFog)
			{
				if (weather == EventWeatherType.HookfingersFog)
				{
					// This counts the hours remaining after the current one: with a 24-hour day at
					// hour 20 it is 3. In the day's last hour it is 0, and no weather is forced.
					int hoursLeft = GameStatePlayGame.HOURS_IN_DAY - GameStatePlayGame.TimeOfDay - 1;
					if (hoursLeft > 0)
					{
						GameStatePlayGame.Weather.ForceWeather(hoursLeft, Weather.WeatherSim.Scale.Neutral, Weather.WeatherSim.Scale.Neutral, Weather.WeatherSim.Scale.Light, null, null, null, null, null);
					}
				}
			}
			else if (Data.ToggleValue)
			{
				EventWeatherManager.ThickFog.Start();
			}
			else
			{
				EventWeatherManager.ThickFog.Stop();
			}
			return BehaviourStatus.Success;
		}

		public class BehaviourData : BaseBehaviourData
		{
			[EditorTooltip("Which weather to toggle?")]
			public EventWeatherType Weather;

			[EditorTooltip("True to turn the weather on, false to turn it off.")]
			public bool ToggleValue;

			public BehaviourData() : base(BehaviourType.ToggleEventWeather)
			{
			}
		}
	}
}
