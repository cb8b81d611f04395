/*
 * A behaviour-tree action that changes the player's brass by a fixed editor-set Amount and always
 * succeeds.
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
    public class AddPlayerMoney : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public int Amount;

            public BehaviourData() : base(BehaviourType.AddPlayerMoney) { }
        }

        public AddPlayerMoney.BehaviourData Data;
        public AddPlayerMoney(BehaviourTree tree, AddPlayerMoney.BehaviourData data) : base(tree, BehaviourType.AddPlayerMoney, data) {
            Data = data;
        }

        public override BehaviourStatus Run() {
            // Amount is passed unchanged, so a negative value is handed to ChangeBrass as it is.
            GameStatePlayGame.player.ChangeBrass(Data.Amount);
            return BehaviourStatus.Success;
        }
    }
}
