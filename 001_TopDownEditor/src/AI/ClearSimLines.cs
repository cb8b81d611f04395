/*
 * A behaviour-tree action that clears all queued text from an NPC. The NPC is read from a tree
 * variable or, failing that, looked up by SimID.
 */
using System;
using TopDownEditor.AI;
using TopDownEditor.Combat;
using TopDownEditor.Editor;

namespace TopDownEditor.AI {
    /// <summary>
    /// MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip(@"MISSING.")]
    public class ClearSimLines : Behaviour {


        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public string VariableName;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public bool SharedVariable;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            [NPC]
            public int SimID;

            public BehaviourData() : base(BehaviourType.ClearSimLines) { }
        }

        public BehaviourData Data;
        public ClearSimLines(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.ClearSimLines, data) {
            this.Data = data;
        }
        
        public override BehaviourStatus Run() {
            ScriptSim_NPC npc;
            // A non-empty VariableName takes precedence, and SimID is used only when no variable
            // name is given. SharedVariable chooses between the shared and the local variable
            // scope.
            if (!string.IsNullOrEmpty(Data.VariableName)) {
                npc = TreeVariableManager.GetVariable<ScriptSim_NPC>(Tree, Data.VariableName, Data.SharedVariable, true, false);
            } else {
                npc = SimManager.TryGettingNPC(Data.SimID);
            }
            // When no NPC is found, the node does nothing and still returns Success.
            if (npc != null) {
                npc.ClearAllQueuedText();
            }
            return BehaviourStatus.Success;
        }
    }
}
