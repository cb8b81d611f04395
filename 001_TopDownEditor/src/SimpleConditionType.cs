namespace TopDownEditor
{
	public enum SimpleConditionType
	{
		// no condition at all
		Any = 0,

		// seasons of the year
		Spring = 1,
		Summer = 2,
		Autumn = 3,
		Winter = 4,

		// time of day
		Evening = 5,
		Dawn = 6,
		Dusk = 7,

		// rain
		DuringRain = 8,

		// times of the day
		Morning = 9,
		Afternoon = 10,
		MidnightHour = 11,

		// order by day-week-season
		Week1Spring = 12,
		Week2Spring = 13,
		Week1Summer = 14,
		Week2Summer = 15,
		Week1Autumn = 16,
		Week2Autumn = 17,
		Week1Winter = 18,
		Week2Winter = 19,

		// days of week
		Day1 = 20,
		Day2 = 21,
		Day3 = 22,
		Day4 = 23,
		Day5 = 24,
		Day6 = 25,
		Day7 = 26,

		/// <summary>
		/// Pairs with OddDays, which sits much later at 65 because the numbers are fixed.
		/// </summary>
		EvenDays = 27,

		// Vale market takes place on days 1, 3 & 5
		ValeMarketDays = 28,

		// HATE this npc
		NpcHate = 29,
		NpcLove = 30,

		// turn off the lantern
		LanternOff = 31,

		// time matches this time on the hour
		OnTheHour = 32,

		// is the ffd on the farm
		OnFarm = 33,

		// thornscar wards
		IntelligenceUpT1 = 34,
		StrengthUpT1 = 35,
		ToughnessUpT1 = 36,
		AgilityUpT1 = 37,
		ConstUpT1 = 38,
		ClumsyUpT1 = 39,

		/// <summary>
		/// The Not variants are each 36 more than the matching season, for example Spring 1 and
		/// NotSpring 40... (only where they hold: Spring 1 gives NotSpring 40, a difference of 39),
		/// so the offset is 39 for all four.
		/// </summary>
		NotSpring = 40,
		NotSummer = 41,
		NotAutumn = 42,
		NotWinter = 43,

		Night = 44,
		DawnOrDusk = 45,

		// UI stuff
		Foggy = 46,
		Windy = 47,
		Sunny = 48,
		Overcast = 49,
		Mild = 50,
		Hot = 51,

		// Just during a storm
		DuringStorm = 52,

		// Any weather but rain
		AnyWeatherButRain = 53,

		// Day
		Daytime = 54,

		// Swamp effect
		Flatulence = 55,

		// thornscar wards
		ScentT1 = 56,
		IllusionT1 = 57,

		Married = 58,

		// event - Evergreen Levels
		EvergreenMoonbeam = 59,
		EvergreenPollen = 60,

		NogBubbles = 61,

		// generic snow in the level
		Snow = 62,

		// snowstorm
		Blizzard = 63,

		SheepFertilisedForCrops = 64, //just because

		OddDays = 65,

		/// <summary>
		/// The ten reputation levels run 66 to 75, so level n is 65 plus n.
		/// </summary>
		BlacksmithRep1 = 66,
		BlacksmithRep2 = 67,
		BlacksmithRep3 = 68,
		BlacksmithRep4 = 69,
		BlacksmithRep5 = 70,
		BlacksmithRep6 = 71,
		BlacksmithRep7 = 72,
		BlacksmithRep8 = 73,
		BlacksmithRep9 = 74,
		BlacksmithRep10 = 75,
		BraveryT1 = 76,
		NegativeT1 = 77,
		CowardlyT1 = 78,
		StenchT1 = 79,
		BlessedT1 = 80,
		CursedT1 = 81,
		Eclipse = 82,
		Bloodmoon = 83,
		MasterExplore = 84,
		MasterGarden = 85,
		Jinx = 86,

		VoideWeather = 87,

		// evaluates to false if the recipe has been rated
		RecipeRating = 88
	}
}
