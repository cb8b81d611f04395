/*
 * Stores the music track of a cutscene timeline as a list of music keys and carries out the shared
 * timeline-row operations on it. Unlike the camera and screen-effect tracks, adding a key never
 * splits an existing one, so keys may overlap. Keys stay in insertion order until
 * OrderKeyEventsByTime sorts them by StartTick.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class TimelineMusicData : TimelineData
    {
        public List<MusicKeyEvent> keyEvents = new List<MusicKeyEvent>();

        public override bool HasNoEvents()
        {
            return keyEvents.Count == 0;
        }

        internal override void OrderKeyEventsByTime()
        {
            this.keyEvents.Sort(delegate(MusicKeyEvent setA, MusicKeyEvent setB)
            {
                return setA.StartTick.CompareTo(setB.StartTick);
            });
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
            // Appended exactly as given, with no overlap check; a caller that wants separate keys
            // must test CheckForExisting first.
            MusicKeyEvent newKeyEvent = new MusicKeyEvent() { StartTick = startTime, Duration = duration };

            keyEvents.Add(newKeyEvent);
            return newKeyEvent;
        }

        public override KeyEvent CheckForExisting(int location)
        {
            for (int i = 0; i < keyEvents.Count; ++i)
            {
                // Inclusive on both ends, so a key ending exactly where another starts also
                // matches that location, and the earlier one in list order is returned.
                if (location >= keyEvents[i].StartTick && location <= keyEvents[i].StartTick + keyEvents[i].Duration)
                {
                    return keyEvents[i];
                }
            }

            return null;
        }

        public override Color GetColor()
        {
            return Color.Orange;
        }
        public override TimelineRowType GetRowType()
        {
            return TimelineRowType.MUSIC;
        }

        public override string GetName()
        {
            return "Music";
        }

        public override void RemoveEvent(KeyEvent selected)
        {
            // A key of another type becomes null under the as cast, and List.Remove then finds
            // nothing, so the list is unchanged.
            keyEvents.Remove(selected as MusicKeyEvent);
        }

        public override int GetFurtherKeyStart()
        {
            int furthest = 0;

            for (int i = 0; i < keyEvents.Count; i++)
            {
                // Only StartTick counts, so an early key that runs longest does not raise the
                // result.
                if (keyEvents[i].StartTick > furthest)
                    furthest = keyEvents[i].StartTick;
            }

            return furthest;
        }
    }
}
