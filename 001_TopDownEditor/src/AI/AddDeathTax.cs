using System;
using TopDownEditor.AI;
using TopDownEditor.Combat;
using TopDownEditor.Editor;

namespace TopDownEditor.AI {
    /// <summary>
    /// Add years of death tax for the player.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip(@"Add years of death tax for the player.")]
    public class AddDeathTax : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// How many years of death tax to add.
            /// </summary>
            [EditorTooltip(@"How many years of death tax to add.")]
            public int Years;

            public BehaviourData() : base(BehaviourType.AddDeathTax) { }
        }

        public AddDeathTax.BehaviourData Data;
        public AddDeathTax(BehaviourTree tree, AddDeathTax.BehaviourData data) : base(tree, BehaviourType.AddDeathTax, data) {
            Data = data;
        }

        /// <summary>
        /// Adds Years straight to the saved death tax count with no bounds, so a negative value
        /// lowers it and a very large one can overflow the int.
        /// </summary>
        public override BehaviourStatus Run() {
            GameStatePlayGame.saveData.PlayerData.tax.deaths += Data.Years;
            return BehaviourStatus.Success;
        }
    }
}
