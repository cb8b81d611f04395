/*
 * Copies the editor-chosen event type onto either an event-participation task or a
 * visit-level-during-event task; any other task type throws a bare Exception.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerDetailScriptedEventType : TriggerDetailBase
    {
        public ScriptedEventType EventType;

        internal override void AdjustTask(NoticeboardTask task)
        {
            // If one of these task types derives from the other, the first matching check wins.
            if (task is NoticeboardEventParticipationTask)
            {
                NoticeboardEventParticipationTask t = task as NoticeboardEventParticipationTask;
                t.EventType = EventType;
            }
            else if (task is NoticeboardVisitLevelDuringEventTask)
            {
                NoticeboardVisitLevelDuringEventTask t = task as NoticeboardVisitLevelDuringEventTask;
                t.EventType = EventType;
            }
            else
            {
                throw new Exception();
            }
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Event type {0}", EventType);
        }
    }
}
