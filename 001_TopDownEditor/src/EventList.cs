/*
 * Records game events in two forms: an ordered list for lookups, and a dictionary counting each
 * (type, ID) pair. ClearEvents empties only the list, while GetEventCountAndClear removes only one
 * type's counts, so the two can drift apart. When DrawEventOverview is on, Add also shows each new
 * event as temporary text, and DrawDebugOverview summarises the counts per type.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class EventList
    {
        public List<GameEvent> events = new List<GameEvent>();
        /// <summary>
        /// Counts are keyed by type and ID together. For example, three CUT_GRASS events with ID 0
        /// give one key with value 3.
        /// </summary>
        public Dictionary< Tuple<EventType, int>, int> eventCount = new Dictionary<Tuple<EventType, int>, int>();

        internal void Add(EventType eventType, int uniqueID = -1)
        {
            // An event added without an ID is stored with ID -1.
            events.Add(new GameEvent(eventType, uniqueID));

            Tuple<EventType, int> tup = new Tuple<EventType, int>(eventType, uniqueID);

            if (!eventCount.ContainsKey(tup))
            {
                eventCount.Add(tup, 0);
            }

            // A new key starts at 0 and is then incremented, so its first event leaves a count of
            // 1.
            eventCount[tup]++;


            if(GameStatePlayGame.DrawEventOverview)
            {
                BaseGame.AddTempText("New Event: " + eventType.ToString() + " ID " + uniqueID, Color.Red, 3.0);
            }
            

        }

        internal void ClearEvents()
        {
            // Only the list is cleared; eventCount keeps its totals.
            events.Clear();
        }

        /// <summary>
        /// GetEventCount for the type, after which the type's counts start again from nothing.
        /// </summary>
        internal int GetEventCountAndClear(EventType eventType)
        {
            int count = GetEventCount(eventType);
            // The matching keys are copied with ToList first, because the dictionary cannot be
            // changed while its keys are being enumerated.
            foreach (Tuple<EventType, int> key in eventCount.Keys.Where(k => k.Item1 == eventType).ToList())
            {
                eventCount.Remove(key);
            }
            return count;
        }

        /// <summary>
        /// Returns the ID of the first matching event, or -1 when there is none. An event stored
        /// with ID -1 therefore looks the same as no event.
        /// </summary>
        internal int ContainsEvent(EventType type)
        {
            for (int i = 0; i < events.Count; ++i)
            {
                if (events[i].type == type)
                {
                    return events[i].objectID;
                }
            }
            return -1;
        }

        internal bool ContainsEvent(EventType type, int id)
        {
            for (int i = 0; i < events.Count; ++i)
            {
                if (events[i].type == type && events[i].objectID == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts distinct IDs seen for the type, not total events. Three (CUT_GRASS, 0) events
        /// give 1 here.
        /// </summary>
        internal int GetEventCount(EventType eventType)
        {
            int uniqueEventCount = 0;

            foreach(KeyValuePair<Tuple<EventType,int>,int > pair in eventCount)
            {
                if(pair.Key.Item1 == eventType)
                {
                    uniqueEventCount++;
                }
            }

            return uniqueEventCount;
        }

        /// <summary>
        /// Returns the exact number of times this type and ID pair was added, or 0 if it never was.
        /// </summary>
        internal int GetEventCount(EventType eventType, int uid)
        {
            Tuple<EventType, int> tup = new Tuple<EventType, int>(eventType, uid);

            if (eventCount.ContainsKey(tup))
            {
                return eventCount[tup];
            }

            return 0;
        }

        internal void DrawDebugOverview(BaseGame game)
        {
            int startX = 400;

            game.DrawString("Event Overview", new Vector2(startX, 10), Color.White, GlobalFonts.HeadingsFont);
            game.DrawString("Count " + eventCount.Count, new Vector2(startX, 35), Color.Gold);

            int startY = 50;

            // For each type, Item1 holds the number of distinct IDs and Item2 holds the total
            // number of events across them.
            Dictionary<EventType, Tuple<int,int>> uniqueCounts = new Dictionary<EventType, Tuple<int,int>>();
            //increase unique found count, add total events
            foreach (KeyValuePair<Tuple<EventType, int>, int> pair in eventCount)
            {
                if (!uniqueCounts.ContainsKey(pair.Key.Item1))
                {
                    uniqueCounts.Add(pair.Key.Item1, new Tuple<int,int>(0,0) );
                }

                uniqueCounts[pair.Key.Item1] = new Tuple<int,int>(uniqueCounts[pair.Key.Item1].Item1+1, pair.Value + uniqueCounts[pair.Key.Item1].Item2);
            }

            foreach (KeyValuePair<EventType, Tuple<int,int>> pair in uniqueCounts)
            {
                game.DrawString("Found " + pair.Value.Item1 + " events of type " + pair.Key.ToString() + ": Total Count " + pair.Value.Item2, new Vector2(startX, startY), Color.White);
                startY += 20;
            }

        }
    }

    /// <summary>
    /// A single recorded event: its type plus the ID of the object involved.
    /// </summary>
    public class GameEvent
    {
        public EventType type;
        public int objectID;

        public GameEvent(EventType t, int id)
        {
            type = t;
            objectID = id;
        }


    }
}
