using Microsoft.Xna.Framework;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Checks if a variable bool equals what the bool value is.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class CompareVariableBool : Behaviour, IConditional
    {
        public BehaviourData Data;

        public CompareVariableBool(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.CompareVariableBool, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The presence check uses the shared table when SharedVariable is set, else this tree's own table.
            if (!TreeVariableManager.HasVariable(this.Tree, this.Data.VariableName, this.Data.SharedVariable))
            {
                //Fail unless we should succeed when missing.
                if (!this.Data.TrueWhenMissing)
                {
                    return BehaviourStatus.Failure;
                }
                else
                {
                    return BehaviourStatus.Success;
                }
            }

            bool value = TreeVariableManager.GetVariable<bool>(this.Tree, this.Data.VariableName, this.Data.SharedVariable, false);
            // Succeeds only when the stored bool matches Value exactly.
            if (value != this.Data.Value)
            {
                return BehaviourStatus.Failure;
            }

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public bool Value;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            [EditorTooltip("MISSING.")]
            public bool TrueWhenMissing;

            public BehaviourData() : base(BehaviourType.CompareVariableBool)
            {
            }
        }
    }
}
