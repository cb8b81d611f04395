/*
 * Stores a text key as the save data's FairweatherText and succeeds in one call.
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
    public class SetFairweatherText : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.SetFairweatherText) { }
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public string TextKey;
        }
        #endregion

        public BehaviourData Data;

        public SetFairweatherText(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.SetFairweatherText, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Plain assignment: each run replaces the previous key, and an empty or null TextKey
            // is stored as given. Nothing is shown here; the key only has an effect where
            // FairweatherText is read.
            GameStatePlayGame.saveData.FairweatherText = Data.TextKey;
            return BehaviourStatus.Success;
        }
    }
}
