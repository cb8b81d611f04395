/*
 * Controls whether a sim named by a tree variable can be interacted with. Load resolves and caches
 * the sim, and fails if none is found. Run writes the authored flag onto that cached sim, so it
 * relies on Load having set Sim.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class SetSimCanInteract : Behaviour
    {
        /// <summary>
        /// Filled only by Load, and read by Run in place of a fresh lookup.
        /// </summary>
        public ScriptSimBase Sim;
        public BehaviourData Data;

        public SetSimCanInteract(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetSimCanInteract, data)
        {
            Data = data;
        }

        public override BehaviourStatus Load()
        {
            // Resolved once, so changes to the variable after Load are not seen by Run.
            Sim = BehaviourTreeUtility.GetTreeVariable<ScriptSimBase>(Data.VariableName, Tree);

            if (Sim == null)
            {
                return BehaviourStatus.Failure;
            }

            return BehaviourStatus.Success;
        }

        public override BehaviourStatus Run()
        {
            // The flag is assigned directly, so the same node can both enable and disable
            // interaction.
            Sim.CanInteract = Data.CanInteract;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Whether or not you can interact with the sim.")]
            public bool CanInteract;

            [EditorTooltip("The target sim.")]
            public string VariableName;

            public BehaviourData() : base(BehaviourType.SetSimCanInteract)
            {
            }
        }
    }
}
