/*
 * Conditional that succeeds when an int tree variable passes a comparison against a fixed number,
 * and fails otherwise. The variable is read through GetOrAddVariable, and then TreeUtility.Compare
 * applies the chosen CompareVariableType.
 */
using Microsoft.Xna.Framework;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Comapares int with code as defined by compare type.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class CompareVariableInt : Behaviour, IConditional
    {
        public BehaviourData Data;

        public CompareVariableInt(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.CompareVariableInt, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            int oldValue = TreeVariableManager.GetOrAddVariable<int>(this.Tree, this.Data.VariableName, this.Data.SharedVariable);


            // The stored value is passed first and Data.Value second. Swapping the arguments would
            // change the meaning of any compare type that is not symmetric.
            bool value = TreeUtility.Compare(this.Data.CompareType, oldValue, this.Data.Value);
            if (!value)
            {
                return BehaviourStatus.Failure;
            }

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public int Value;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            /// <summary>
            /// Chooses the operator that TreeUtility.Compare applies between the variable and
            /// Value.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public CompareVariableType CompareType;

            public BehaviourData() : base(BehaviourType.CompareVariableInt)
            {
            }
        }
    }
}
