/*
 * Writes the fixed Data.Value into a string tree variable and always succeeds. With
 * CheckIfAlreadySet off, every run overwrites it; with it on, only a run that finds the variable
 * absent writes it.
 */
using Microsoft.Xna.Framework;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Sets a variable string.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class SetVariableString : Behaviour
    {
        public BehaviourData Data;

        public SetVariableString(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetVariableString, data)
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


            // Value is stored exactly as typed. CompareVariableString later matches it with
            // case-sensitive equality, so "Open" and "open" differ.
            TreeVariableManager.SetVariable<string>(this.Data.Value, this.Tree, this.Data.VariableName, this.Data.SharedVariable);
            return BehaviourStatus.Success;
        }
        

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string Value;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            /// <summary>
            /// Turn this on when the string only needs a starting value that other behaviours may
            /// replace later.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public bool CheckIfAlreadySet;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.SetVariableString)
            {
            }
        }
    }
}
