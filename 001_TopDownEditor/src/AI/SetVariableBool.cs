/*
 * Writes the fixed Data.Value into a bool tree variable and always succeeds. With
 * CheckIfAlreadySet off, every run overwrites the variable; with it on, only a run that finds the
 * variable absent writes it.
 */
using Microsoft.Xna.Framework;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// sets the variable to the bool value.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class SetVariableBool : Behaviour
    {
        public BehaviourData Data;

        public SetVariableBool(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetVariableBool, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // CheckIfAlreadySet makes this a one-time initializer. The check looks in the
            // table SharedVariable picks.
            if (this.Data.CheckIfAlreadySet && TreeVariableManager.HasVariable(this.Tree, this.Data.VariableName, this.Data.SharedVariable))
            {
                return BehaviourStatus.Success;
            }


            // The write goes to the table SharedVariable selects, which is the same table the
            // check reads, so the two stay consistent.
            TreeVariableManager.SetVariable<bool>(this.Data.Value, this.Tree, this.Data.VariableName, this.Data.SharedVariable);
            return BehaviourStatus.Success;
        }
        

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public bool Value;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            /// <summary>
            /// Leave this off to force the value back on every run, for example to clear a flag
            /// each time a branch is entered.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public bool CheckIfAlreadySet;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.SetVariableBool)
            {
            }
        }
    }
}
