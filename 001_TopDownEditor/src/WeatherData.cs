/*
 * Plain data holder for weather state. It keeps current values for sun, fog, rain, snow, wind,
 * overcast and special effects, alongside target values, scale settings, an hour schedule, storm
 * intensity and interior blending values. It has no methods of its own.
 */
namespace TopDownEditor
{
	public class WeatherData
	{
		public float SunValue;
		public float FogValue;
		public float RainValue;
		public float SnowValue;
		public float SnowFadeValue;
		public float PuddleValue;
		public float OvercastValue;
		public float targetOvercast;
		public float targetFog;
		public int fogType;

		public float targetRain;
		public float targetSnow;
		public float targetWind;
		public float targetSun;
		public float targetNogFog;
		public float targetNogBubbles;
		public float targetPollen;
		public float targetMoonBeam;
		public float targetMeteor;

		public float modifierMultiplier;

		public int nextHourSchedule;
		/// <summary>
		/// A new instance starts at 24 hours since rain rather than at zero.
		/// </summary>
		public int hoursSinceRain = 24;
		public int sunCloudScale;
		public int precipitationScale;
		public int windFogScale;

		public float EclipseValue;

		public float WindValue;

		public bool stormActive;

		public bool IgnoreModifiers;

		public float NogFogValue;

		public float PollenValue;

		public float FlowerBloomValue;

		public float NogBubblesValue;

		public float MoonBeamValue;
		public float MeteorValue;
		public float InteriorExitMultiplier;
		public float InteriorLerp;
		public float StormIntensity;
	}
}
