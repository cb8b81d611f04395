/*
 * Writes a random int between MinValue and MaxValue into a tree variable and always succeeds; it
 * can instead leave an existing value alone. The number is drawn from the game's shared
 * BaseGame.randgenerator before any check is made.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Sets the variable to a random number.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class SetRandomInt : Behaviour
    {
        public BehaviourData Data;

        public SetRandomInt(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetRandomInt, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Adding 1 to MaxValue treats the second argument as an exclusive bound, so MinValue 1
            // and MaxValue 3 ask for Next(1, 4). The draw happens before the CheckIfAlreadySet
            // test, so the shared generator advances on every run, even when the stored number is
            // kept.
            int newValue = BaseGame.randgenerator.Next(this.Data.MinValue, this.Data.MaxValue + 1);
            // The check looks in the table SharedVariable picks. A set variable keeps its old number.
            if (this.Data.CheckIfAlreadySet && TreeVariableManager.HasVariable(this.Tree, this.Data.VariableName, this.Data.SharedVariable))
            {
                //Pass
                return BehaviourStatus.Success;
            }
            TreeVariableManager.SetVariable<int>(newValue, this.Tree, this.Data.VariableName, this.Data.SharedVariable);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public int MinValue;

            [EditorTooltip("MISSING.")]
            public int MaxValue;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool CheckIfAlreadySet;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            public BehaviourData() : base(BehaviourType.SetRandomInt)
            {
            }
        }
    }
}
