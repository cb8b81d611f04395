/*
 * Switches the player between staying on the spot and moving freely, in one step that always
 * succeeds.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("Set whether the player's movement is locked or not.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class SetPlayerMovementLocked : Behaviour
    {
        public BehaviourData Data;

        public SetPlayerMovementLocked(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetPlayerMovementLocked, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Locked true picks PlayerMode.StuckOnSpot and false picks FreeMove. Either way the
            // earlier mode is replaced, not saved or restored.
            GameStatePlayGame.player.SetPlayerMode(Data.Locked ? PlayerMode.StuckOnSpot : PlayerMode.FreeMove);
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("If true the player won't be able to move.")]
            public bool Locked;

            public BehaviourData() : base(BehaviourType.SetPlayerMovementLocked)
            {
            }
        }
    }
}
