/*
 * Combines a list of scripted conditions with AND or OR into one test, and builds both its waiting
 * description and its save text. Conditions are saved through their GetSaveInfo, and copies
 * rebuild each condition from that text through ScriptedSequenceManager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TopDownEditor
{
    [MonoProtoFramework.Reflect]
    public class ScriptedConditionCombo
    {

        public Combine wayToCombo;

        public bool RecheckConditionMet { get; private set; } // if this is a one time thing. it will always
        // want to be checked for availability
        public List<ScriptedConditionBase> Conditions = new List<ScriptedConditionBase>();

        public ScriptedConditionCombo(bool recheck)
        {
            RecheckConditionMet = recheck;
        }
        /// <summary>
        /// A null source gives an empty combo. Otherwise each condition is added as whatever
        /// GetConditionToAdd builds from that condition's save info.
        /// </summary>
        public ScriptedConditionCombo(ScriptedConditionCombo condition)
        {
            if ( condition != null )
            {
                this.wayToCombo = condition.wayToCombo;
                foreach( var cond in condition.Conditions )
                {
                    this.Conditions.Add(ScriptedSequenceManager.GetConditionToAdd(cond.GetSaveInfo()));
                }
            }
        }

        public bool IsConditionMet()
        {
            // AND stops at the first unmet condition and OR at the first met one. After the loop,
            // an empty list gives true for AND and false for OR, and any other Combine value gives
            // false.
            foreach (var cond in this.Conditions)
            {
                if (!cond.IsConditionMet() && this.wayToCombo == Combine.AND)
                {
                    return false; // one in the chain fails
                }
                if ( cond.IsConditionMet() && this.wayToCombo == Combine.OR )
                {
                    return true;
                }
            }
            if ( this.wayToCombo == Combine.OR)
            {
                return false;
            }
            if ( this.wayToCombo == Combine.AND )
            {
                return true;
            }
            return false;
        }

        internal string WaitingInfo()
        {
            string infoString = "";
            // Joins each condition's details with " AND ", or with " OR " for any other combine
            // value, giving text such as "A AND B".
            for( int i = 0; i < this.Conditions.Count; i++ )
            {
                infoString += this.Conditions[i].GetDetails();
                if ( i < this.Conditions.Count - 1 )
                {
                    infoString += (this.wayToCombo == Combine.AND) ? " AND " : " OR ";
                }
            }
            return infoString;
        }

        internal string GetSaveString()
        {
            StringBuilder saveString = new StringBuilder();
            // Produces "Cond" plus the combine name and a colon, then each condition's save info,
            // with the separator only between entries; for example, "CondAND:" is followed by two
            // entries joined once.
            saveString.Append("Cond" + this.wayToCombo.ToString() + ":");
            for ( int i = 0; i < this.Conditions.Count; i++ )
            {
                saveString.Append(Conditions[i].GetSaveInfo());

                if ( i < Conditions.Count - 1)
                {
                    saveString.Append(MiniScriptedSequence.SEPARATE_MAIN_CHARACTER);
                }
            }
            return saveString.ToString();
        }
    }
}
