/*
 * Keeps a running System.Diagnostics.Stopwatch in a tree variable and always succeeds. The first
 * run, when the variable is absent from the table SharedVariable selects, creates and starts a new
 * stopwatch. Later runs restart the stored one instead of replacing it.
 */
using Microsoft.Xna.Framework;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Starts a timer in the variable, or restarts it if the variable already exists.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class ResetTimer : Behaviour
    {
        public BehaviourData Data;

        public ResetTimer(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.ResetTimer, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            //Missing means we need to set the variable.
            if (!TreeVariableManager.HasVariable(this.Tree, this.Data.VariableName, this.Data.SharedVariable))
            {
                //Set the variable.
                System.Diagnostics.Stopwatch timer = System.Diagnostics.Stopwatch.StartNew();
                // Success is returned right away, since a fresh stopwatch already starts at zero.
                TreeVariableManager.SetVariable(timer, this.Tree, this.Data.VariableName, this.Data.SharedVariable);
                return BehaviourStatus.Success;
            }
            else
            {
                System.Diagnostics.Stopwatch timer = TreeVariableManager.GetVariable<System.Diagnostics.Stopwatch>(this.Tree, this.Data.VariableName, this.Data.SharedVariable);

                // Restart sets the elapsed time to zero and keeps the timer running. The stopwatch
                // already in the variable is restarted in place rather than replaced.
                timer.Restart();
                return BehaviourStatus.Success;
            }
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;


            public BehaviourData() : base(BehaviourType.ResetTimer)
            {
            }
        }
    }
}
