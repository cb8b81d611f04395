/*
 * A behaviour-tree action that posts a noticeboard rescue task for an NPC in one of the combat
 * dungeons. It maps the dungeon type to its level, attaches an optional money reward, wraps the
 * rescue in a GameTask and adds it to the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.AI;
using TopDownEditor.Combat;
using TopDownEditor.Editor;

namespace TopDownEditor.AI {
    /// <summary>
    /// MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip(@"MISSING.")]
    public class AddRescueRoomTask : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// The NPC to rescue.
            /// </summary>
            [EditorTooltip(@"The NPC to rescue.")]
            public NPCLookup NPCLookup;
            /// <summary>
            /// The dungeon to rescue them from.
            /// </summary>
            [EditorTooltip(@"The dungeon to rescue them from.")]
            public CombatDungeonType DungeonType;
            /// <summary>
            /// A brass reward is attached only when this value is greater than zero.
            /// </summary>
            public int BrassReward;

            public BehaviourData() : base(BehaviourType.AddRescueRoomTask) { }
        }

        public AddRescueRoomTask.BehaviourData Data;
        public AddRescueRoomTask(BehaviourTree tree, AddRescueRoomTask.BehaviourData data) : base(tree, BehaviourType.AddRescueRoomTask, data) {
            Data = data;
        }

        public override BehaviourStatus Run() {
            // Simplewood is the fallback level, used for any dungeon type that the switch does not
            // handle.
            LevelLookup lookup = LevelLookup.Simplewood;
            switch (Data.DungeonType) {
                case CombatDungeonType.Simplewood:
                    lookup = LevelLookup.Simplewood; break;
                case CombatDungeonType.Midwood:
                    lookup = LevelLookup.Midwood; break;
                case CombatDungeonType.Toughwood:
                    lookup = LevelLookup.Toughwood; break;
            }
            NoticeboardRescueTask task = new NoticeboardRescueTask() { PersonID = (int)Data.NPCLookup, LevelID = (int)lookup};
            // The list is created even when it stays empty, so a task with no reward still has a
            // non-null rewards list.
            task.rewards = new List<NoticeboardReward>();
            if(Data.BrassReward > 0) {
                task.rewards.Add(new NoticeboardReward() { rewardType = RewardType.Money, amount = Data.BrassReward });
            }
            // The rescue task is cast to its NoticeboardTask base so the noticeboard GameTask
            // constructor is chosen.
            GameTask g = new GameTask((NoticeboardTask)task);
            GameStatePlayGame.player.ptm.AddTask(g, false, false, true);


            return BehaviourStatus.Success;
        }
    }
}
