/*
 * Hands a pickupable object from a tree variable to the player. Load caches the object and stops
 * the player from halting the sim, and Unload turns that back on. Run passes the object to the
 * player's HandlePickupObject and succeeds at once.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class GivePickupableObjectToPlayer : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.GivePickupableObjectToPlayer) { }
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public string VariableName;
        }
        #endregion

        public BehaviourData Data;

        public PickupableObject TargetObject;

        public GivePickupableObjectToPlayer(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.GivePickupableObjectToPlayer, data)
        {
            Data = data;
        }

        public override BehaviourStatus Load()
        {
            TargetObject = BehaviourTreeUtility.GetTreeVariable<PickupableObject>(Data.VariableName, Tree);

            // Load and Unload both skip the toggle when the tree has no sim, so the behaviour also
            // runs in trees without one. The two calls must stay paired, or the sim would be left
            // unstoppable by the player.
            if (Tree.Sim != null)
                Tree.Sim.SetStopByPlayerTarget(false);
     
            return BehaviourStatus.Success;
        }

        public override void Unload()
        {
            if (Tree.Sim != null)
                Tree.Sim.SetStopByPlayerTarget(true);
        }

        public override BehaviourStatus Run()
        {
            GameStatePlayGame.player.HandlePickupObject(TargetObject);

            return BehaviourStatus.Success;
        }
    }
}
