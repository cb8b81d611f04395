/*
 * Turns a scripted event type on or off through ScriptedEventManager in a single call, then
 * returns Success.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class SetScriptedEventActive : Behaviour
    {
        public BehaviourData Data;

        public SetScriptedEventActive(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetScriptedEventActive, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Both values are forwarded unchanged. Running the node again with the same data
            // repeats the same call, and its result is not checked.
            ScriptedEventManager.SetScriptedEventActive(Data.EventType, Data.Active);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public ScriptedEventType EventType;
            [EditorTooltip("MISSING.")]
            public bool Active;

            public BehaviourData() : base(BehaviourType.SetScriptedEventActive)
            {
            }
        }
    }
}
