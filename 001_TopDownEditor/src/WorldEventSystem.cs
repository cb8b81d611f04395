/*
 * Keeps the registered world events and moves them between a potential list and an active list.
 * Each Update first runs every active event, then logs, cleans up and drops the ones that set
 * HasEnded. It then starts any potential event whose ShouldActivate is true and that is not
 * already active, calling Init before adding it. The query methods scan only the active list, and
 * some of them are limited to the current map.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace TopDownEditor
{
    public class WorldEventSystem
    {
        public List<WorldEvent> ActiveEvents = new List<WorldEvent>();
        /// <summary>
        /// Every registered event stays in this list permanently; an event counts as active when it
        /// also appears in ActiveEvents.
        /// </summary>
        private List<WorldEvent> PotentialEvents = new List<WorldEvent>();

        public void Update()
        {
            for (int i = 0; i < ActiveEvents.Count; i++)
            {
                ActiveEvents[i].Update();
                if (ActiveEvents[i].HasEnded)
                {
                    GameStatePlayGame.log.AddEntry(LogEntryType.EVENT_ENDED, (int)ActiveEvents[i].GetEventType());
                    ActiveEvents[i].Cleanup();
                    // Removing an event shifts later events down one slot, so the index steps back
                    // to avoid skipping the next one.
                    ActiveEvents.RemoveAt(i);
                    i--;
                    continue;
                }
            }
            for (int i = 0; i < PotentialEvents.Count; i++)
            {
                // The Contains check keeps a running event from being initialised again every
                // frame while its window lasts.
                if (PotentialEvents[i].ShouldActivate() && !ActiveEvents.Contains(PotentialEvents[i]))
                {
                    // Init runs before the event joins the active list, so its first Update, on
                    // the next call, sees the freshly reset state.
                    PotentialEvents[i].Init();
                    ActiveEvents.Add(PotentialEvents[i]);
                    GameStatePlayGame.log.AddEntry(LogEntryType.EVENT_STARTED, (int)PotentialEvents[i].GetEventType());

                }
            }
        }

        internal AuctionEventData GetAuctionEventInCurrentLevel()
        {
            for (int i = 0; i < ActiveEvents.Count; i++)
            {
                // Returns the first active event on the current map that has auction data, or null
                // when none does.
                if (GameStatePlayGame.IsCurrentMap(ActiveEvents[i].LocationID) && ActiveEvents[i].GetAuctionEventData() != null)
                    return ActiveEvents[i].GetAuctionEventData();
            }
            return null;
        }
        internal PigRacingEvent GetActiveRacingEvent()
        {
            for (int i = 0; i < ActiveEvents.Count; i++)
            {
                // Only a racing event on the current map counts; an active one on another map
                // gives null.
                if ((ActiveEvents[i] is PigRacingEvent) && GameStatePlayGame.IsCurrentMap((ActiveEvents[i] as PigRacingEvent).LocationID))
                    return (ActiveEvents[i] as PigRacingEvent);
            }
            return null;
        }


        public void Draw(BaseGame game)
        {
            for (int i = 0; i < ActiveEvents.Count; i++)
            {
                ActiveEvents[i].Draw(game);
            }

        }

        internal void AddEvent(WorldEvent worldevent)
        {
            PotentialEvents.Add(worldevent);
        }

        internal StringBuilder DebugInfo()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(ActiveEvents.Count + " active events and " + PotentialEvents.Count + " potential events");
            foreach (WorldEvent evnt in ActiveEvents)
            {
                sb.AppendLine("Active event type " + evnt.ToString());
            }
            return sb;
        }

        internal bool IsMarketEventActive()
        {
            foreach (WorldEvent events in ActiveEvents)
            {
                if (events is GoodMarketEvent)
                    return true;
            }
            return false;
        }
        internal bool IsPigRacingActive()
        {
            foreach (WorldEvent events in ActiveEvents)
            {
                if (events is PigRacingEvent)
                    return true;
            }
            return false;
        }

        internal bool IsChickenRacingActive()
        {
            foreach (WorldEvent events in ActiveEvents)
            {
                if (events is ChickenRacingEvent)
                    return true;
            }
            return false;
        }

        internal bool IsFaeMarketActive(LevelLookup level)
        {
            foreach (WorldEvent events in ActiveEvents)
            {
                // Matches on both event type and level, so a fae market running on another level
                // gives false.
                if (events.GetEventType() == WorldEventType.FAEMARKET && events.LocationID == level)
                {
                    return true;
                }
            }
            return false;
        }
    }

}
