/*
 * Conditional that succeeds only when a string tree variable equals Data.Value. The variable is
 * read through GetOrAddVariable from the table that SharedVariable selects, and is then compared.
 */
using Microsoft.Xna.Framework;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Compares a variable string to see if it equals the expected string.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class CompareVariableString : Behaviour, IConditional
    {
        public BehaviourData Data;

        public CompareVariableString(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.CompareVariableString, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            string oldValue = TreeVariableManager.GetOrAddVariable<string>(this.Tree, this.Data.VariableName, this.Data.SharedVariable);


            // C# string == compares ordinally and is case-sensitive, so "Gold" against "gold"
            // fails. Two null strings compare equal, but a null against a non-null string does
            // not.
            bool value = oldValue == this.Data.Value;
            if (!value)
            {
                return BehaviourStatus.Failure;
            }

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            /// <summary>
            /// An empty Value matches only an empty stored string, not a null one.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public string Value;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.CompareVariableString)
            {
            }
        }
    }
}
