/*
 * Removes a pickupable object, named by a tree variable, from the current map's dynamic objects.
 * Load resolves the variable once into TargetObject. Run removes that cached object and fails if
 * the map reports it could not. Run uses only the cached reference, so Load must come first.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Steamworks;
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class RemovePickupableObjectFromMap : Behaviour
    {
        public BehaviourData Data;
        /// <summary>
        /// Set only in Load. Run reads this field rather than the variable.
        /// </summary>
        public PickupableObject TargetObject;

        public RemovePickupableObjectFromMap(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.RemovePickupableObjectFromMap, data)
        {
            Data = data;
        }

        public override BehaviourStatus Load()
        {
            // Load succeeds whatever the lookup returns. Later changes to the variable are not
            // seen, because the reference is cached here.
            TargetObject = BehaviourTreeUtility.GetTreeVariable<PickupableObject>(Data.VariableName, Tree);

            return BehaviourStatus.Success;
        }

        public override BehaviourStatus Run()
        {
            // Remove the object
            if (!GameStatePlayGame.currentMap.RemoveDynamicGameObject(TargetObject))
            {
                // The map's false return becomes Failure directly, with no retry.
                return BehaviourStatus.Failure;
            }

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;

            public BehaviourData() : base(BehaviourType.RemovePickupableObjectFromMap)
            {
            }
        }
    }
}
