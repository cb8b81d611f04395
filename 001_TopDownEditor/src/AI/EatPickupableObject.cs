/*
 * Makes the tree's sim eat a pickupable object taken from a tree variable. Load reads the object
 * from VariableName into TargetObject once, and Run passes it to the sim's ReactToEating and
 * succeeds straight away.
 */
using System;
using System.Linq;
using TopDownEditor.Editor;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class EatPickupableObject : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.EatPickupableObject) { }
            /// <summary>
            /// EditorTooltip:Get the pickupable object from this variable.
            /// </summary>
            [EditorTooltip("Get the pickupable object from this variable.")]
            public string VariableName;
        }
        #endregion

        public BehaviourData Data;

        /// <summary>
        /// Cached by Load; Run uses this reference, so a later change to the tree variable is not
        /// picked up.
        /// </summary>
        public PickupableObject TargetObject;

        public EatPickupableObject(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.EatPickupableObject, data)
        {
            Data = data;
        }

        public override BehaviourStatus Load()
        {
            TargetObject = BehaviourTreeUtility.GetTreeVariable<PickupableObject>(Data.VariableName, Tree);
     
            return BehaviourStatus.Success;
        }

        public override BehaviourStatus Run()
        {
            // Finishes in one call: Success is returned whatever ReactToEating does with the
            // object.
            Tree.Sim.ReactToEating(TargetObject, false, true);
            return BehaviourStatus.Success;
        }
    }
}
