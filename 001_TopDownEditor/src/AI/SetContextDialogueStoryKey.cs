/*
 * Records a new story key in the player's story progress by passing TextKey and DaysActive to
 * SetNewStoryKey, and succeeds in one call.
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
    public class SetContextDialogueStoryKey : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.SetContextDialogueStoryKey) { }
            /// <summary>
            /// Both fields go to SetNewStoryKey unchanged; nothing here checks for an empty key or
            /// a zero or negative day count.
            /// </summary>
            public string TextKey;
            public int DaysActive;
        }
        #endregion

        public BehaviourData Data;

        public SetContextDialogueStoryKey(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.SetContextDialogueStoryKey, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            GameStatePlayGame.saveData.PlayerData.StoryProgress.SetNewStoryKey(Data.TextKey, Data.DaysActive);
            return BehaviourStatus.Success;
        }
    }
}
