/*
 * Fires the scripted event chosen by TriggerType and succeeds in the same call.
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
    public class ScriptedEventTrigger : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.ScriptedEventTrigger) { }
            /// <summary>
            /// EditorTooltip:Which event to trigger?
            /// </summary>
            [EditorTooltip("Which event to trigger?")]
            public ScriptedEventTriggerType TriggerType;
        }
        #endregion

        public BehaviourData Data;

        public ScriptedEventTrigger(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.ScriptedEventTrigger, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            var triggerType = Data.TriggerType;
            // Only LuckyStar is handled, by calling LuckyStar.Spawn. Any other TriggerType does
            // nothing yet still returns Success, so the tree cannot tell that nothing fired.
            if(triggerType == ScriptedEventTriggerType.LuckyStar)
            {
                // Trigger lucky star event
                LuckyStar.Spawn();
            }
            return BehaviourStatus.Success;
        }
    }
}
