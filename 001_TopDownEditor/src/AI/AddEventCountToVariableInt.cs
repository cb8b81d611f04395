/*
 * Adds the player's current count for one event type to an int tree variable and always succeeds.
 * Run reads the variable, asks the player's events controller for the count of Data.EventType, and
 * writes the sum back under the same name and to the same table.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Adds the value of an event to the current variable int.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class AddEventCountToVariableInt : Behaviour
    {
        public BehaviourData Data;

        public AddEventCountToVariableInt(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.AddEventCountToVariableInt, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            int oldValue = TreeVariableManager.GetOrAddVariable<int>(this.Tree, this.Data.VariableName, this.Data.SharedVariable);

            // The full count is added on every run, not just the change since the last run.
            // Starting from 0 with a count of 3, two runs leave 6.
            int value = GameStatePlayGame.player.eventsController.GetEventCount(this.Data.EventType);
            
            oldValue += value;


            TreeVariableManager.SetVariable<int>(oldValue, this.Tree, this.Data.VariableName, this.Data.SharedVariable);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("Type of event")]
            public EventType EventType;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.AddEventCountToVariableInt)
            {
            }
        }
    }
}
