/*
 * Holds the weather track of a cutscene timeline and passes the playhead time to every weather
 * key. At the end of a cutscene, it snaps the game weather back to default if a key covering the
 * final time asks for that. AddEvent trims a covering key the same way the camera track does. Keys
 * are sorted by StartTick only through OrderKeyEventsByTime.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using TopDownEditor.Weather;

namespace TopDownEditor
{
    public class TimelineWeatherData : TimelineData
    {
        public List<WeatherKeyEvent> keyEvents = new List<WeatherKeyEvent>();

        /// <summary>
        /// Every key gets every time value; any reaction to it is left to WeatherKeyEvent.Update.
        /// </summary>
        internal void Update(int time)
        {
            foreach (WeatherKeyEvent keyEvent in keyEvents)
            {
                keyEvent.Update(time);
            }
        }

        /// <summary>
        /// Takes the time the cutscene stopped at. Only keys covering that time are checked, and
        /// each such key with RevertToDefaultOnEnd calls SnapToDefault once more.
        /// </summary>
        internal void EndOfCutScene(int time)
        {
            foreach (WeatherKeyEvent keyEvent in keyEvents)
            {
                if (keyEvent.IsInTime(time) && keyEvent.RevertToDefaultOnEnd)
                {
                    GameStatePlayGame.Weather.SnapToDefault();
                }
            }
        }

        internal override void OrderKeyEventsByTime()
        {
            this.keyEvents.Sort(delegate(WeatherKeyEvent setA, WeatherKeyEvent setB)
            {
                return setA.StartTick.CompareTo(setB.StartTick);
            });
        }

        public override bool HasNoEvents()
        {
            return keyEvents.Count == 0;
        }

        public override IEnumerable<KeyEvent> GetKeyEvents()
        {
            for (int i = 0; i < this.keyEvents.Count; ++i)
            {
                yield return this.keyEvents[i];
            }

            yield break;
        }

        public override KeyEvent AddEvent(int startTime, int duration)
        {
            var existingEvent = CheckForExisting(startTime);

            // A covering key is trimmed so that it ends at startTime.
            if (existingEvent != null)
            {
                duration = existingEvent.EndTime - startTime;
                existingEvent.Duration = startTime - existingEvent.StartTick;
            }

            // The new key always spans 10 ticks, whatever duration was passed in.
            WeatherKeyEvent newKeyEvent = new WeatherKeyEvent() { StartTick = startTime, Duration = 10 };

            keyEvents.Add(newKeyEvent);
            return newKeyEvent;
        }

        public override KeyEvent CheckForExisting(int location)
        {
            for (int i = 0; i < keyEvents.Count; ++i)
            {
                // Inclusive at both ends, as on the other tracks; the first match in list order
                // wins.
                if (location >= keyEvents[i].StartTick && location <= keyEvents[i].StartTick + keyEvents[i].Duration)
                {
                    return keyEvents[i];
                }
            }

            return null;
        }

        public override Color GetColor()
        {
            return Color.CornflowerBlue;
        }
        public override TimelineRowType GetRowType()
        {
            return TimelineRowType.WEATHER;
        }

        public override string GetName()
        {
            return "Weather";
        }

        public override void RemoveEvent(KeyEvent selected)
        {
            // A key of another type becomes null under the cast and nothing is removed.
            keyEvents.Remove(selected as WeatherKeyEvent);
        }

        public override int GetFurtherKeyStart()
        {
            // Returns 0 for an empty track.
            int furthest = 0;

            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (keyEvents[i].StartTick > furthest)
                    furthest = keyEvents[i].StartTick;
            }

            return furthest;
        }
    }
}
