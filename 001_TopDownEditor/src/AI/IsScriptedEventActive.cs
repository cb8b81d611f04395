/*
 * A condition that asks the scripted event manager whether the chosen event type is active, and
 * succeeds if so.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("Succeeds if the scripted event is active, fails otherwise.")]
    public class IsScriptedEventActive : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsScriptedEventActive(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsScriptedEventActive, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The answer comes entirely from the manager's global state, so every tree checking
            // the same event type gets the same result.
            if (ScriptedEventManager.IsScriptedEventActive(Data.EventType))
                return BehaviourStatus.Success;

            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The scripted event type to check.")]
            public ScriptedEventType EventType;

            public BehaviourData() : base(BehaviourType.IsScriptedEventActive)
            {
            }
        }
    }
}
