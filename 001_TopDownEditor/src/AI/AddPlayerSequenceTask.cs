/*
 * A behaviour-tree action that gives the player a sequence task. The task is identified either by
 * a single TaskKey or by separate name and description text IDs. It carries a reward, a story
 * flag, and the thatterway mode, plus a target NPC when that mode needs one. The task is tagged
 * with the tree's legacy mapping ID.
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
    public class AddPlayerSequenceTask : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            [TextAttribute]
            public string TaskKey;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            [TextAttribute]
            public string TaskNameID;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            [TextAttribute]
            public string TaskDescriptionID;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public int TaskReward;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public bool IsStoryTask;
            /// <summary>
            /// How should the thatterway behave?
            /// </summary>
            [EditorTooltip(@"How should the thatterway behave?")]
            public PlayerSequenceTaskThatterwayType PlayerSequenceTaskThatterwayType;
            /// <summary>
            /// This value might not be used depending on the thatterway target.
            /// </summary>
            [EditorTooltip(@"This value might not be used depending on the thatterway target.")]
            public NPCLookup TargetNPC;
            public BehaviourData() : base(BehaviourType.AddPlayerSequenceTask) { }
        }

        public AddPlayerSequenceTask.BehaviourData Data;
        public AddPlayerSequenceTask(BehaviourTree tree, AddPlayerSequenceTask.BehaviourData data) : base(tree, BehaviourType.AddPlayerSequenceTask, data) {
            Data = data;
        }

        /// <summary>
        /// Only TargetSimMailbox yields the configured TargetNPC. PlayerJournal and any other mode
        /// return null, so TargetNPC is ignored in those modes.
        /// </summary>
        public NPCLookup? GetTargetNPC() {
            switch (Data.PlayerSequenceTaskThatterwayType) {
                case PlayerSequenceTaskThatterwayType.PlayerJournal:
                    return null;
                case PlayerSequenceTaskThatterwayType.TargetSimMailbox:
                    return Data.TargetNPC;
            }
            // default is null
            return null;
        }
        
        public override BehaviourStatus Run() {
            // The ID of the tree that issued the task is stored in it, which ties the task back to
            // this behaviour tree's data.
            int originalBehaviourDataID = Tree.BaseData.LegacyMappingID;

            // A non-empty TaskKey takes precedence. TaskNameID and TaskDescriptionID are used only
            // when TaskKey is null or empty.
            if (!String.IsNullOrEmpty(Data.TaskKey)) {
                // Both branches pass the same flags to AddTask: false, then IsStoryTask, then
                // true. Only the GameTask constructor differs between them.
                GameStatePlayGame.player.ptm.AddTask(new GameTask(Data.TaskKey, originalBehaviourDataID) { Reward = Data.TaskReward,
                    TargetNPC = GetTargetNPC(), PlayerSequenceTaskThatterwayType = Data.PlayerSequenceTaskThatterwayType
                }, false, Data.IsStoryTask, true);
            } else {
                GameStatePlayGame.player.ptm.AddTask(new GameTask(Data.TaskNameID, Data.TaskDescriptionID, originalBehaviourDataID) { Reward = Data.TaskReward,
                    TargetNPC = GetTargetNPC(), PlayerSequenceTaskThatterwayType = Data.PlayerSequenceTaskThatterwayType
                }, false, Data.IsStoryTask, true);
            }


            return BehaviourStatus.Success;
        }
    }
}
