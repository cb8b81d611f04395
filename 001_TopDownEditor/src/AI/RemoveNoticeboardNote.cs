/*
 * Removes a task note, picked by its heading text, from any noticeboard. Run makes one call and
 * returns Success whether or not a note matched.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class RemoveNoticeboardNote : Behaviour
    {
        public BehaviourData Data;

        public RemoveNoticeboardNote(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.RemoveNoticeboardNote, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // No result is read back, so an unknown heading still lets the tree continue.
            GameStatePlayGame.RemoveTaskFromAnyNoticeboard(Data.Heading);
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            /// <summary>
            /// Heading is the only key handed to the removal call.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public string Heading;

            public BehaviourData() : base(BehaviourType.RemoveNoticeboardNote)
            {
            }
        }
    }
}
