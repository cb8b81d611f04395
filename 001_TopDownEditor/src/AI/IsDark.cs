/*
 * A condition that maps the game's global darkness check straight to Success or Failure. It has no
 * settings of its own, and the result depends only on game state, not on the sim running the tree.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Succeeds if it's currently dark, fails otherwise.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("Succeeds if it's currently dark, fails otherwise.")]
    public class IsDark : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsDark(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsDark, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            if (GameStatePlayGame.IsDark())
                return BehaviourStatus.Success;

            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.IsDark)
            {
            }
        }
    }
}
