/*
 * Describes a storyline action that adds a calendar event for the player, built either from typed
 * values or from one ':'-separated text line. GetSaveInfo writes the type tag followed by day,
 * season, Name, levelID and the event type as an int. The text constructor reads day from the
 * first field, so it takes that line without its leading tag.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedActionAddCalendarEvent : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.ADD_EVENT;

        public int day;
        public int season;
        public string Name;
        public int levelID;
        public CalendarEventType eventType;

        public ScriptedActionAddCalendarEvent() { }

        public ScriptedActionAddCalendarEvent(int d, int s, string n, int l, CalendarEventType eventType)
        {
            this.day = d;
            this.season = s;
            this.Name = n;
            this.levelID = l;
            this.eventType = eventType;
        }
        public ScriptedActionAddCalendarEvent(string line)
        {
            string[] data = line.Split(':');
            // levelID and eventType keep their defaults when an older save form leaves them out.
            this.day = UtilityFunctions.ParseInt(data[0]);
            this.season = UtilityFunctions.ParseInt(data[1]);
            this.Name = data[2];
            if (data.Length > 4)
            {
                this.levelID = UtilityFunctions.ParseInt(data[3]);
                this.eventType = (CalendarEventType)UtilityFunctions.ParseInt(data[4]);
            }
        }
        public override void DoStuff(int uid)
        {
            // The description key is Name with every space removed plus "Desc", so "Harvest Fair"
            // becomes "HarvestFairDesc". levelID is cast straight to LevelLookup.
            GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(day, season, Name.Replace(" ", "") + "Desc", (LevelLookup)levelID, eventType), false, true);
        }
        public override string GetSaveInfo()
        {
            return ID + ":" + day + ":" + season + ":" + Name + ":" + levelID + ":" + ((int)eventType);
        }
        public override string GetDetails()
        {
            return "Add Calendar event for day " + day + ", " + GameStatePlayGame.ConvertSeasonToName(season) + " called " + Name;
        }
    }
}
