/*
 * A behaviour-tree action that creates a PickupableObject and stores it in a tree variable for
 * later nodes, such as AddPickupableObjectToMap. Mode chooses a specific ItemLookup, a random item
 * from a filter, or a random item of a pickup type. Each branch gives the item a random star
 * rating in the inclusive range MinStarRating to MaxStarRating. The pooled item lists are returned
 * to GlobalObjectPool after use.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using TopDownEditor.AI;
using TopDownEditor.Combat;
using TopDownEditor.Editor;

namespace TopDownEditor.AI {
    /// <summary>
    /// MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip(@"MISSING.")]
    public class CreatePickupableObject : Behaviour {
        /// <summary>
        /// Chooses which field supplies the item: ObjectLookup, Filter or PickupType.
        /// </summary>
        public enum Mode {
            ItemLookup,
            RandomFromFilter,
            RandomFromPickupType
        }

        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public Mode Mode;
            /// <summary>
            /// Which type of object to create.
            /// </summary>
            [EditorTooltip(@"Which type of object to create.")]
            public ItemLookup ObjectLookup;
            /// <summary>
            /// Which type of object to create.
            /// </summary>
            [EditorTooltip(@"Which type of object to create.")]
            public FilterForItems Filter;
            /// <summary>
            /// Which type of object to create.
            /// </summary>
            [EditorTooltip(@"Which type of object to create.")]
            public PickupType PickupType;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public int MinStarRating;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public int MaxStarRating;
            /// <summary>
            /// Store the created object.
            /// </summary>
            [EditorTooltip(@"Store the created object.")]
            public string VariableName;

            public BehaviourData() : base(BehaviourType.CreatePickupableObject) { }
        }

        /// <summary>
        /// Holds the object made by the most recent run, which is also the value stored in the tree
        /// variable.
        /// </summary>
        public PickupableObject Object;
        public CreatePickupableObject.BehaviourData Data;
        public CreatePickupableObject(BehaviourTree tree, CreatePickupableObject.BehaviourData data) : base(tree, BehaviourType.CreatePickupableObject, data) {
            Data = data;
        }
        
        public override BehaviourStatus Run() {
            if (Data.Mode == Mode.ItemLookup) {
                Object = new PickupableObject(Data.ObjectLookup);
                // Random.Next excludes its upper bound, so the +1 makes MaxStarRating reachable.
                // Min 1 and Max 3 give 1, 2 or 3.
                Object.StarRating = BaseGame.randgenerator.Next(Data.MinStarRating, Data.MaxStarRating + 1);
                // Assigning through the indexer overwrites any existing value under VariableName
                // instead of throwing.
                Tree.State.Variables[Data.VariableName] = Object;
            } else if (Data.Mode == Mode.RandomFromFilter) {
                List<ItemLookup> itemsOfType = AnnualCompetitionManager.GetItemsByFilter(Data.Filter);
                ItemLookup item = itemsOfType.GetRandomItem();
                Object = new PickupableObject(item);
                Object.StarRating = BaseGame.randgenerator.Next(Data.MinStarRating, Data.MaxStarRating + 1);
                Tree.State.Variables[Data.VariableName] = Object;
                // The list goes back to the pool only after the random item has been read from it.
                // Once returned, it must not be used again.
                GlobalObjectPool.Return(itemsOfType);
            } else if (Data.Mode == Mode.RandomFromPickupType) {
                List<ItemLookup> itemsOfType = AnnualCompetitionManager.GetItemsByType(Data.PickupType);
                ItemLookup item = itemsOfType.GetRandomItem();
                Object = new PickupableObject(item);
                Object.StarRating = BaseGame.randgenerator.Next(Data.MinStarRating, Data.MaxStarRating + 1);
                Tree.State.Variables[Data.VariableName] = Object;
                GlobalObjectPool.Return(itemsOfType);
            }
            // Success is returned even when Mode matches no branch, in which case no object is
            // created and no variable is set.
            return BehaviourStatus.Success;
        }
    }
}
