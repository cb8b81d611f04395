/*
 * Holds the camera track of a cutscene timeline as a list of camera keys and works out where the
 * camera is at a given time. AddEvent appends keys unsorted. They come into time order only after
 * OrderKeyEventsByTime, and GetCameraPosition needs that order because it stops at the first key
 * lying past the queried time. Adding a key inside an existing one splits that key. The new key
 * starts and ends at the camera position found at that moment, so it holds the camera still until
 * edited.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class TimelineCameraData : TimelineData
    {
        public List<CameraKeyEvent> keyEvents = new List<CameraKeyEvent>();

        /// <summary>
        /// Forwards the playhead time to every key, in list order.
        /// </summary>
        internal void Update(int time)
        {
            foreach(CameraKeyEvent keyEvent in keyEvents)
            {
                keyEvent.Update(time);
            }
        }

        internal override void OrderKeyEventsByTime()
        {
            // List.Sort is not stable, so keys that share a StartTick may swap places.
            this.keyEvents.Sort(delegate(CameraKeyEvent setA, CameraKeyEvent setB)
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
            // Indexes rather than using foreach, so keys added or removed while a caller
            // enumerates do not throw; the count is read again on each step.
            for (int i = 0; i < this.keyEvents.Count; ++i)
            {
                yield return this.keyEvents[i];
            }

            yield break;
        }

        /// <summary>
        /// Splits a covering event at startTime; the new key takes the remaining span of the covering
        /// event, or the passed duration otherwise.
        /// </summary>
        public override KeyEvent AddEvent(int startTime, int duration)
        {
            var existingEvent = CheckForExisting(startTime);

            if (existingEvent != null)
            {
                // Example: for a key starting at 10 and ending at 30, a startTime of 25 makes the
                // new key 5 long and trims the old key to 15, so the two meet at 25.
                duration = existingEvent.EndTime - startTime;
                existingEvent.Duration = startTime - existingEvent.StartTick;
            }
            // Evaluated after the covering key has been trimmed; with no keys at all, the current
            // camera midpoint is used.
            var position = keyEvents.Count > 0 ? this.GetCameraPosition(startTime) : MonoProtoFramework.BaseGame.camera.MidPoint.ToPoint();
            CameraKeyEvent newKeyEvent = new CameraKeyEvent() { StartTick = startTime, Duration = duration, StartPosition = position, EndPosition = position };

            keyEvents.Add(newKeyEvent);
            return newKeyEvent;
        }

        public override KeyEvent CheckForExisting(int location)
        {
            for (int i = 0; i < keyEvents.Count; ++i)
            {
                // Both ends are inclusive: a key starting at 10 with Duration 20 matches locations
                // 10 through 30. The first match in list order wins.
                if (location >= keyEvents[i].StartTick && location <= keyEvents[i].StartTick + keyEvents[i].Duration)
                {
                    return keyEvents[i];
                }
            }

            return null;
        }

        public override Color GetColor()
        {
            return Color.LightGray;
        }
        public override TimelineRowType GetRowType()
        {
            return TimelineRowType.CAMERA;
        }

        public override string GetName()
        {
            return "Camera";
        }

        public override void RemoveEvent(KeyEvent selected)
        {
            keyEvents.Remove(selected as CameraKeyEvent);
        }

        public override int GetFurtherKeyStart()
        {
            // Starts at 0, so an empty track, or one whose keys all start at or before 0, yields
            // 0.
            int furthest = 0;

            for (int i = 0; i < keyEvents.Count; i++)
            {
                if (keyEvents[i].StartTick > furthest)
                    furthest = keyEvents[i].StartTick;
            }

            return furthest;
        }

        internal Point GetCameraPosition(int time)
        {
            Point startPoint = MonoProtoFramework.BaseGame.camera.MidPoint.ToPoint();

            CameraKeyEvent previousKey = null;

            // Each key ending before time makes its EndPosition the fallback and becomes the
            // previous key handed to a later covering key's interpolation; previousKey stays null
            // if none ended earlier.
            for (int i = 0; i < keyEvents.Count; ++i)
            {
                if (keyEvents[i].IsInTime(time))
                {
                    return keyEvents[i].InterpolationForTime(time, previousKey);
                }
                else if (keyEvents[i].IsEventBeforeTime(time))
                {
                    startPoint = keyEvents[i].EndPosition;
                    previousKey = keyEvents[i];
                }
                else
                {
                    return startPoint;
                }
            }
            return startPoint;
        }
    }
}
