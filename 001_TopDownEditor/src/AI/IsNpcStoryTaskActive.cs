/*
 * A condition that succeeds while the player's task manager returns a story task for the chosen
 * NPC.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("Check if a specific npc story task is currently active.")]
    public class IsNPCStoryTaskActive : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsNPCStoryTaskActive(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsNPCStoryTaskActive, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            GameTask task = GameStatePlayGame.player.ptm.GetNPCStoryTask(Data.NPCLookup);
            // Any task returned counts as active, whatever its current step. A null lookup fails.
            if (task == null)
                return BehaviourStatus.Failure;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The NPC you get the story task from.")]
            public NPCLookup NPCLookup;

            public BehaviourData() : base(BehaviourType.IsNPCStoryTaskActive)
            {
            }
        }
    }
}
