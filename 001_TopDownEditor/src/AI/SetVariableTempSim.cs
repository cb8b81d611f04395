/*
 * Finds a temporary sim and stores it in a tree variable, and fails when none matches. The search
 * walks SimManager.TemporarySims according to SearchType, and the UniqueID search takes the first
 * sim whose UniqueID equals Data.UniqueID. On success, the sim goes to the table SharedVariable
 * selects.
 */
using Microsoft.Xna.Framework;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Gets a temporary sim.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class SetVariableTempSim : Behaviour
    {
        public BehaviourData Data;

        public SetVariableTempSim(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetVariableTempSim, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // CheckIfAlreadySet keeps the first found sim. The check looks in the table
            // SharedVariable picks.
            if (this.Data.CheckIfAlreadySet && TreeVariableManager.HasVariable(this.Tree, this.Data.VariableName, this.Data.SharedVariable))
            {
                return BehaviourStatus.Success;
            }

            ScriptSimBase sim = null;

            // Only UniqueID is handled; any other SearchType leaves sim null, and the behaviour
            // fails.
            switch (this.Data.SearchType)
            {
                case TempSimSearchType.UniqueID:
                    foreach (ScriptSimBase temp in SimManager.TemporarySims)
                    {
                        if (temp.UniqueID == this.Data.UniqueID)
                        {
                            sim = temp;
                            // This break leaves only the foreach; the switch's own break follows.
                            break;
                        }
                    }
                    break;
            }

            if (sim == null)
            {
                // Failure writes nothing, so the variable keeps any earlier value and a retry can
                // search again.
                return BehaviourStatus.Failure;
            }

            TreeVariableManager.SetVariable<ScriptSimBase>(sim, this.Tree, this.Data.VariableName, this.Data.SharedVariable);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public TempSimSearchType SearchType;

            /// <summary>
            /// This is compared against each temporary sim's UniqueID. With duplicates, the first
            /// in TemporarySims order wins.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public int UniqueID;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            [EditorTooltip("MISSING.")]
            public bool CheckIfAlreadySet;


            public BehaviourData() : base(BehaviourType.SetVariableTempSim)
            {
            }
        }
    }
}
