/*
 * A behaviour-tree action that completes the configured achievement through AchievementManager and
 * always reports Success.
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
    public class CompleteAchievement : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// The achievement to complete.
            /// </summary>
            [EditorTooltip(@"The achievement to complete.")]
            public AchievementType AchievementType;
            
            public BehaviourData() : base(BehaviourType.CompleteAchievement) { }
        }

        public CompleteAchievement.BehaviourData Data;
        public CompleteAchievement(BehaviourTree tree, CompleteAchievement.BehaviourData data) : base(tree, BehaviourType.CompleteAchievement, data) {
            Data = data;
        }
        
        public override BehaviourStatus Run() {
            // Any repeat-completion handling belongs to AchievementManager; this node calls it on
            // each run.
            AchievementManager.CompleteAchievement(Data.AchievementType);
            return BehaviourStatus.Success;
        }
    }
}
