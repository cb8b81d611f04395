/*
 * Abstract base for timeline rows. Each subclass keeps its own events and implements adding,
 * finding, removing and ordering them, while the two shared helpers here work only through
 * GetKeyEvents and the event position accessors or AddEvent.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// XmlInclude lets XmlSerializer write and read these subclasses through TimelineData
    /// references.
    /// </summary>
    [XmlInclude(typeof(TimelineCharacterData))]
    [XmlInclude(typeof(TimelineMusicData))]
    [XmlInclude(typeof(TimelineSFXData))]
    [XmlInclude(typeof(TimelineCameraData))]
    [XmlInclude(typeof(TimelineTextDynamicData))]
    [XmlInclude(typeof(TimelineTextPromptData))]
    [XmlInclude(typeof(TimelineScreenEffectData))]
    [XmlInclude(typeof(TimelineSpriteAnimData))]
    [XmlInclude(typeof(TimelineWeatherData))]
    public abstract class TimelineData
    {
        public abstract bool HasNoEvents();
        public abstract string GetName();
        public abstract KeyEvent AddEvent(int startTime, int duration);
        public abstract KeyEvent CheckForExisting(int location);
        public abstract Color GetColor();
        public abstract TimelineRowType GetRowType();
        public abstract void RemoveEvent(KeyEvent selected);
        public abstract int GetFurtherKeyStart();

        public abstract IEnumerable<KeyEvent> GetKeyEvents();
        /// <summary>Copies the event within the row; rows without copying ignore it.</summary>
        internal virtual void DuplicateSelectedEvent(KeyEvent keyEvent)
        {
        }
        internal abstract void OrderKeyEventsByTime();

        /// <summary>
        /// Appends a 10-tick event where the last enumerated event ends; for example, an event from
        /// 40 lasting 20 gives a new one at 60. An empty row gets one at tick 0. "Last" means
        /// enumeration order, not latest start.
        /// </summary>
        internal void InsertEventAtRowEnd()
        {
            if (GetKeyEvents() != null && GetKeyEvents().Any())
            {
                KeyEvent keyFrame = GetKeyEvents().Last();
                if (keyFrame != null)
                {
                    AddEvent(keyFrame.StartTick + keyFrame.Duration, 10);
                }
            }
            else
            {
                AddEvent(0, 10);
            }

        }

        /// <summary>
        /// Shifts both the start and end positions of each event by the same offset.
        /// </summary>
        internal void AdjustAllKeyFramePositions(int x, int y)
        {
            Point offset = new Point(x, y);
            foreach (KeyEvent keyEvent in GetKeyEvents())
            {
                keyEvent.SetStartPosition(keyEvent.GetStartPosition() + offset);
                keyEvent.SetEndPosition(keyEvent.GetEndPosition() + offset);
            }

        }
    }
}
