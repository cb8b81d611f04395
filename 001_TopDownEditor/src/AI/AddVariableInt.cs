/*
 * Adds an amount to an int tree variable and always succeeds. The amount is the fixed AddValue,
 * unless a second variable named by AddValueVariableName exists in the tree's own table; then that
 * variable's int is used instead.
 */
using Microsoft.Xna.Framework;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Gets the value of the current variable int, adds to the value, then sets it as the variable.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class AddVariableInt : Behaviour
    {
        public BehaviourData Data;

        public AddVariableInt(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.AddVariableInt, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            int oldValue = TreeVariableManager.GetOrAddVariable<int>(this.Tree, this.Data.VariableName, this.Data.SharedVariable);

            int value = this.Data.AddValue;
            // Only the tree's own Variables are checked here, with no shared option, so a name
            // that lives only in the shared table falls back to AddValue. Example: a variable of
            // 10, AddValue 2 and a "bonus" variable of 5 give 15; without "bonus" they give 12.
            if (!string.IsNullOrEmpty(this.Data.AddValueVariableName) && this.Tree.State.Variables.ContainsKey(this.Data.AddValueVariableName))
            {
                value = BehaviourTreeUtility.GetTreeVariable<int>(this.Data.AddValueVariableName, this.Tree);
            }

            oldValue += value;

            TreeVariableManager.SetVariable<int>(oldValue, this.Tree, this.Data.VariableName, this.Data.SharedVariable);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public int AddValue;

            [EditorTooltip("MISSING.")]
            public string AddValueVariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.AddVariableInt)
            {
            }
        }
    }
}
