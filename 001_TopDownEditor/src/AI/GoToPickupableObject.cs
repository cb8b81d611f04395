/*
 * Walks the tree's sim to a pickupable object held in a tree variable. Load checks that the
 * variable exists, caches the object, starts the walk and stops the player from halting the sim;
 * Unload turns that back on. Run fails once the object is no longer in the current map's
 * DynamicGameObjects, and otherwise steers toward its centre until arrival.
 */
using System;
using System.Linq;
using TopDownEditor.Editor;
using Microsoft.Xna.Framework;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class GoToPickupableObject : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.GoToPickupableObject) { }
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public string VariableName;
        }
        #endregion

        public BehaviourData Data;

        public PickupableObject TargetObject;

        public GoToPickupableObject(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.GoToPickupableObject, data)
        {
            Data = data;
        }

        public override BehaviourStatus Load()
        {
            object value;
            // An absent variable throws ArgumentException from Load instead of giving Failure.
            if (!Tree.State.Variables.TryGetValue(Data.VariableName, out value))
                throw new ArgumentException("Tree state variable doesn't exist " + Data.VariableName, "variable");

            TargetObject = BehaviourTreeUtility.GetTreeVariable<PickupableObject>(Data.VariableName, Tree);
            Tree.Sim.Move(TargetObject.Location.Center);
            Tree.Sim.SetStopByPlayerTarget(false);
            return BehaviourStatus.Success;
        }

        public override void Unload()
        {
            Tree.Sim.SetStopByPlayerTarget(true);
        }

        public override BehaviourStatus Run()
        {
            if (!GameStatePlayGame.currentMap.DynamicGameObjects.Contains(TargetObject))
                return BehaviourStatus.Failure;

            // The destination is compared with the object's current centre on every run, so the
            // walk is re-issued whenever the object's location changes and the sim follows it.
            if (Tree.Sim.Destination != TargetObject.Location.Center)
                Tree.Sim.Move(TargetObject.Location.Center);


            if (Tree.Sim.HasReachedDestination())
                return BehaviourStatus.Success;

            return BehaviourStatus.InProgress;
        }
    }
}
