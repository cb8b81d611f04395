/*
 * A condition that maps the game's global night check straight to Success or Failure. It has no
 * settings of its own, and the result depends only on game state, not on the sim running the tree.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Succeeds if it's currently night, fails otherwise.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("Succeeds if it's currently night, fails otherwise.")]
    public class IsNight : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsNight(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsNight, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            if (GameStatePlayGame.IsNight())
                return BehaviourStatus.Success;

            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.IsNight)
            {
            }
        }
    }
}
