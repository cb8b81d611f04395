/*
 * Turns a sim's CanTalk flag on or off. Run targets the tree's own sim unless VariableName is set.
 * In that case TreeVariableManager reads the sim from that variable, or from a shared one when
 * SharedVariable is true. Run then returns Success.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class SetCanTalk : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.SetCanTalk) { }
            /// <summary>
            /// EditorTooltip:Whether or not the sim can talk.
            /// </summary>
            [EditorTooltip("Whether or not the sim can talk.")]
            public bool CanTalk;
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public string VariableName;
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public bool SharedVariable;
        }
        #endregion

        public BehaviourData Data;

        public SetCanTalk(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.SetCanTalk, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            ScriptSimBase targetSim = Tree.Sim;
            if(!string.IsNullOrEmpty(Data.VariableName))
            {
               // An empty VariableName keeps the tree's own sim as the target; SharedVariable
               // matters only when a name is given.
               targetSim = TreeVariableManager.GetVariable<ScriptSimBase>(Tree, Data.VariableName, Data.SharedVariable);
            }
            targetSim.CanTalk = Data.CanTalk;

            return BehaviourStatus.Success;
        }
    }
}
