/*
 * A condition that succeeds when the chosen NPC exists and is on the map that is currently loaded.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("Check if the sim is in the current level.")]
    public class IsSimInLevel : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsSimInLevel(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsSimInLevel, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The NPC enum value is cast to int and used as the sim ID. The lookup searches both
            // the permanent and temporary sim lists, and a sim found in neither fails the check.
            ScriptSimBase sim = SimManager.GetSimFromPermOrTempLists((int)Data.NPCLookup);
            if (sim == null)
                return BehaviourStatus.Failure;

            // Compares the sim's level with the current map ID, so a sim that exists but is on
            // another map fails.
            if (sim.CurrentLevel != GameStatePlayGame.GetCurrentMapID())
                return BehaviourStatus.Failure;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("The NPC to check for.")]
            public NPCLookup NPCLookup;

            public BehaviourData() : base(BehaviourType.IsSimInLevel)
            {
            }
        }
    }
}
