/*
 * Writes the current theme of one annual competition into a string tree variable and always
 * succeeds. The competition is looked up by Data.Competition through AnnualCompetitionManager, and
 * its CurrentTheme is turned into text with ToString.
 */
using Microsoft.Xna.Framework;
using System.Linq;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Sets the specified tree variable to the current competition theme.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class SetVariableAnnualCompetitionTheme : Behaviour
    {
        public BehaviourData Data;

        public SetVariableAnnualCompetitionTheme(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetVariableAnnualCompetitionTheme, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            string newValue = AnnualCompetitionManager.GetCompetition(this.Data.Competition).CurrentTheme.ToString();

            // There is no CheckIfAlreadySet option, so each run overwrites the variable with the
            // theme current at that moment. String behaviours such as CompareVariableString then
            // compare against this text.
            TreeVariableManager.SetVariable<string>(newValue, this.Tree, this.Data.VariableName, this.Data.SharedVariable);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The competition to get the theme from.")]
            public AnnualCompetitionType Competition;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;
         

            public BehaviourData() : base(BehaviourType.SetVariableAnnualCompetitionTheme)
            {
            }
        }
    }
}
