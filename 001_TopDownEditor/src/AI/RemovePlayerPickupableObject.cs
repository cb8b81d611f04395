/*
 * Takes one item out of the player's inventory, matched by the unique ID of a pickupable object
 * held in a tree variable. Run resolves the variable, then returns Success or Failure according to
 * the inventory's removal result.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class RemovePlayerPickupableObject : Behaviour
    {
        public BehaviourData Data;

        public RemovePlayerPickupableObject(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.RemovePlayerPickupableObject, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // SuccessOnNotFound goes to the lookup as its fourth argument.
            PickupableObject fromLookup = TreeVariableManager.GetVariable<PickupableObject>(Tree, Data.VariableName, Data.SharedVariable, Data.SuccessOnNotFound);

            // A null lookup counts as nothing to remove and succeeds, so only a failed inventory
            // removal fails the node.
            if (fromLookup == null)
            {
                return BehaviourStatus.Success;
            }

            // The object's UniqueID, not the object reference, is what the inventory matches on.
            if (GameStatePlayGame.player.Inventory.RemoveOneItemOfID(fromLookup.UniqueID))
            {
                return BehaviourStatus.Success;
            }

            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string VariableName;
            [EditorTooltip("MISSING.")]
            public bool SharedVariable;
            /// <summary>
            /// Lets a missing object end the node with Success instead of stopping the tree.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public bool SuccessOnNotFound;

            public BehaviourData() : base(BehaviourType.RemovePlayerPickupableObject)
            {
            }
        }
    }
}
