/*
 * Stores the sound-effect track of a cutscene timeline and drives it by passing the playhead time
 * to each key through Update. Keys are appended without splitting or overlap checks. They are
 * sorted by StartTick only when OrderKeyEventsByTime is called.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class TimelineSFXData : TimelineData
    {
        public List<SFXKeyEvent> keyEvents = new List<SFXKeyEvent>();

        /// <summary>
        /// Every key gets every time value, not just the keys that cover it; any reaction to the
        /// time is left to SFXKeyEvent.Update.
        /// </summary>
        internal void Update(int time)
        {
            foreach (SFXKeyEvent keyEvent in keyEvents)
            {
                keyEvent.Update(time);
            }
        }

        public override bool HasNoEvents()
        {
            return keyEvents.Count == 0;
        }

        public override IEnumerable<KeyEvent> GetKeyEvents()
        {
            // Lazy iterator: the keys are read as the caller enumerates, not when this method is
            // called.
            for (int i = 0; i < this.keyEvents.Count; ++i)
            {
                yield return this.keyEvents[i];
            }

            yield break;
        }

        internal override void OrderKeyEventsByTime()
        {
            this.keyEvents.Sort(delegate(SFXKeyEvent setA, SFXKeyEvent setB)
            {
                return setA.StartTick.CompareTo(setB.StartTick);
            });
        }

        public override KeyEvent AddEvent(int startTime, int duration)
        {
            // No split of a covering key, so the new key may overlap existing ones.
            SFXKeyEvent newKeyEvent = new SFXKeyEvent() { StartTick = startTime, Duration = duration };

            keyEvents.Add(newKeyEvent);
            return newKeyEvent;
        }

        public override KeyEvent CheckForExisting(int location)
        {
            for (int i = 0; i < keyEvents.Count; ++i)
            {
                // Inclusive on both ends; the first match in list order wins.
                if (location >= keyEvents[i].StartTick && location <= keyEvents[i].StartTick + keyEvents[i].Duration)
                {
                    return keyEvents[i];
                }
            }

            return null;
        }

        public override Color GetColor()
        {
            return Color.DarkTurquoise;
        }
        public override TimelineRowType GetRowType()
        {
            return TimelineRowType.SFX;
        }

        public override string GetName()
        {
            return "SFX";
        }

        public override void RemoveEvent(KeyEvent selected)
        {
            keyEvents.Remove(selected as SFXKeyEvent);
        }

        public override int GetFurtherKeyStart()
        {
            int furthest = 0;

            for (int i = 0; i < keyEvents.Count; i++)
            {
                // Only StartTick counts, so a long key that starts early does not raise the result
                // even if it ends last.
                if (keyEvents[i].StartTick > furthest)
                    furthest = keyEvents[i].StartTick;
            }

            return furthest;
        }
    }
}
