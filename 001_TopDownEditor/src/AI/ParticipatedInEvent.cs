/*
 * Announces participation in an event of type EventType by sending an EventParticipationMessage
 * through GlobalMessageService, and returns Success in the same call.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class ParticipatedInEvent : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.ParticipatedInEvent) { }
            /// <summary>
            /// EditorTooltip:The event the player participated in.
            /// </summary>
            [EditorTooltip("The event the player participated in.")]
            public ScriptedEventType EventType;
        }
        #endregion

        public BehaviourData Data;

        public ParticipatedInEvent(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.ParticipatedInEvent, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Whatever listens on GlobalMessageService decides what the message causes; this
            // behaviour neither waits for nor checks a response.
            GlobalMessageService.SendMessage(new EventParticipationMessage(Data.EventType));
            
            return BehaviourStatus.Success;
        }
    }
}
