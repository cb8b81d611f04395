/*
 * Picks a random item from the player's inventory, filtered by Data.Filter, and stores it in a
 * tree variable. A scratch list is rented from GlobalObjectPool, cleared, filled from the
 * inventory query, and handed back to the pool on every exit path after the rent. An empty result
 * either fails or, with SuccessOnNotFound, stores null and succeeds.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Sets the variable to a random item that the player has.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Variable)]
    [EditorTooltip("MISSING.")]
    public class SetRandomPlayerPickupableObject : Behaviour
    {
        public BehaviourData Data;

        public SetRandomPlayerPickupableObject(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetRandomPlayerPickupableObject, data)
        {
            this.Data = data;
        }

        public override BehaviourStatus Run()
        {
            // CheckIfAlreadySet keeps a chosen item between runs. The check looks in the
            // table SharedVariable picks.
            if (this.Data.CheckIfAlreadySet && TreeVariableManager.HasVariable(this.Tree, this.Data.VariableName, this.Data.SharedVariable))
            {
                //Pass
                return BehaviourStatus.Success;
            }

            var list = GlobalObjectPool<List<PickupableObject>>.Rent();
            // Clearing first means the pick draws only from this query's items, whatever the
            // pooled list held before.
            list.Clear();
            list.AddRange(GameStatePlayGame.player.Inventory.GetGroupedItemsForCategory(this.Data.Filter, -1, null, true));

            if (list.Count == 0)
            {
                if (this.Data.SuccessOnNotFound)
                {
                    // Writing null replaces any item chosen on an earlier run. This stops the
                    // variable from still pointing at an item the filter no longer finds.
                    TreeVariableManager.SetVariable<PickupableObject>(null, this.Tree, this.Data.VariableName, this.Data.SharedVariable);
                }

                // The list goes back to the pool before returning on both outcomes. A new exit
                // path that skipped this step would leave the rented list out of the pool.
                GlobalObjectPool.Return<List<PickupableObject>>(list);
                return this.Data.SuccessOnNotFound ? BehaviourStatus.Success : BehaviourStatus.Failure;
            }

            PickupableObject newValue = list.GetRandomItem();

            //Success.
            TreeVariableManager.SetVariable<PickupableObject>(newValue, this.Tree, this.Data.VariableName, this.Data.SharedVariable);

            GlobalObjectPool.Return<List<PickupableObject>>(list);
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public FilterForItems Filter;

            [EditorTooltip("MISSING.")]
            public string VariableName;

            [EditorTooltip("MISSING.")]
            public bool CheckIfAlreadySet;

            [EditorTooltip("MISSING.")]
            public bool SharedVariable;

            [EditorTooltip("MISSING.")]
            public bool SuccessOnNotFound;


            public BehaviourData() : base(BehaviourType.SetRandomPlayerPickupableObject)
            {
            }
        }
    }
}
