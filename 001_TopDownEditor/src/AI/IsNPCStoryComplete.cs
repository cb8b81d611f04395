/*
 * A condition that succeeds once the chosen NPC's story appears in the save data's collection of
 * completed stories.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("Check if a specific npc story task is complete.")]
    public class IsNPCStoryComplete : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsNPCStoryComplete(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsNPCStoryComplete, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The NPCLookup enum is cast to int because the save data holds completed stories as
            // integer IDs. A story that is only in progress does not count as complete.
            if (!GameStatePlayGame.saveData.NPCStoriesCompleted.Contains((int)Data.NPCLookup))
                return BehaviourStatus.Failure;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The NPC you get the story task from.")]
            public NPCLookup NPCLookup;

            public BehaviourData() : base(BehaviourType.IsNPCStoryComplete)
            {
            }
        }
    }
}
