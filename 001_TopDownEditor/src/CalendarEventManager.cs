/*
 * Holds the calendar's events in one shared list, read from AllEvents.txt in the data folder with
 * each line split on '|' into day, season and name. When the file is missing, ten placeholder
 * events in the current season are made instead.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;
namespace TopDownEditor
{
	public class CalendarEventManager
	{
		public static List<CalendarEvent> events = new List<CalendarEvent>();
		public static void LoadEvents()
		{
			string eventPath = Path.Combine(BaseGame.DataPath, "AllEvents.txt");
			if (File.Exists(eventPath))
			{
				using (StreamReader file = new StreamReader(eventPath))
				{
					string line;
					while ((line = file.ReadLine()) != null)
					{
						// A line with fewer than three '|' fields makes the parsing constructor
						// throw.
						events.Add(new CalendarEvent(line));
					}
				}
			}
			else
			{
				for (int i = 0; i < 10; i++)
				{
					events.Add(new CalendarEvent());
				}
			}
		}
	}
	public class CalendarEvent
	{
		public int Day;
		public int Season;
		public string EventName="";
		/// <summary>Text key of the event's description.</summary>
		public string Description;
		public int LevelID;
		public CalendarEventType calendarEventType;
		public CalendarEvent(int day, int season, string description, LevelLookup level, CalendarEventType type)
		{
			Day = day;
			Season = season;
			Description = description;
			// The level is kept as its number so an ID can be compared and checked with
			// Enum.IsDefined later.
			LevelID = (int)level;
			calendarEventType = type;
		}
		public CalendarEvent()
		{
			// Placeholder event: a random day bounded by DAYS_IN_SEASON, the current season and a
			// name from Event0 to Event9.
			Day = BaseGame.randgenerator.Next(GameStatePlayGame.DAYS_IN_SEASON);
			Season = GameStatePlayGame.CURRENT_SEASON;
			EventName = "Event" + BaseGame.randgenerator.Next(10);
		}
		public CalendarEvent(string input)
		{
			// Only the first three fields are read, so Description stays null, LevelID stays 0 and
			// EventName comes from the line.
			string[] split = input.Split('|');
			Day = int.Parse(split[0]);
			Season = int.Parse(split[1]);
			EventName = split[2];
		}
		/// <summary>The name of the level it takes place in; empty for an unknown level.</summary>
		internal string GetLocationInfo()
		{
			// Enum.IsDefined keeps an ID that no LevelLookup member has from being passed to the
			// text lookup.
			return Enum.IsDefined(typeof(LevelLookup), LevelID) ? TextManager.Get((LevelLookup)LevelID) : "";
		}
		/// <summary>The same event: same day, season, type, level, name and description.</summary>
		internal bool Matches(CalendarEvent other)
		{
			return other != null && Day == other.Day && Season == other.Season && calendarEventType == other.calendarEventType
				&& LevelID == other.LevelID && EventName == other.EventName && Description == other.Description;
		}
	}
}
