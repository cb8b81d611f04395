/*
 * Sets the IsGhost flag on a sim chosen by an NPCLookup value, searching both the permanent and
 * the temporary sims.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("Set if a sim is a ghost.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class SetSimGhost : Behaviour
    {
        public BehaviourData Data;

        public SetSimGhost(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetSimGhost, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The enum's integer value is the ID given to the search. A sim in neither list fails
            // the node before anything changes.
            ScriptSimBase sim = SimManager.GetSimFromPermOrTempLists((int)Data.NPCLookup);

            if (sim == null)
            {
                return BehaviourStatus.Failure;
            }

            // Only the flag is written; the node makes no other call on the sim.
            sim.IsGhost = Data.IsGhost;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Which sim to set the ghost flag for.")]
            public NPCLookup NPCLookup;
            [EditorTooltip("Are they a ghost?")]
            public bool IsGhost;

            public BehaviourData() : base(BehaviourType.SetSimGhost)
            {
            }
        }
    }
}
