/*
 * A condition that succeeds when the player's HasSkill check returns true for the configured
 * SkillID.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class PlayerHasSkill : Behaviour, IConditional
    {
        public BehaviourData Data;

        public PlayerHasSkill(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.PlayerHasSkill, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Reads the global player, not the sim running the tree, so every tree gets the same
            // answer.
            if (!GameStatePlayGame.player.HasSkill(Data.SkillID))
                return BehaviourStatus.Failure;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public SkillID SkillID;

            public BehaviourData() : base(BehaviourType.PlayerHasSkill)
            {
            }
        }
    }
}
