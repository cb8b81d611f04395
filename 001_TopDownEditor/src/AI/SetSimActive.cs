/*
 * Sets the Active flag on a sim chosen by an NPCLookup value, searching both the permanent and the
 * temporary sims.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("Set if a sim is active.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class SetSimActive : Behaviour
    {
        public BehaviourData Data;

        public SetSimActive(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetSimActive, data)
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
            sim.Active = Data.Active;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Which sim to set the active flag for.")]
            public NPCLookup NPCLookup;
            [EditorTooltip("Are they active?")]
            public bool Active;

            public BehaviourData() : base(BehaviourType.SetSimActive)
            {
            }
        }
    }
}
