/*
 * Gives the player Quantity copies of the item named by ItemLookup. Each pass of the loop builds a
 * pickupable through LootManager and hands it to the player's TakePickup, forwarding
 * SuppressItemFound. Quantity defaults to 1, and zero or a negative value gives nothing.
 */
using System;
using TopDownEditor.Editor;
using MonoProtoFramework;

namespace TopDownEditor.AI
{
    /// <summary>
    /// EditorTooltip:MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class GivePlayerItem : Behaviour
    {
        #region Parameters

        /// <summary>
        /// EditorTooltip:MISSING.
        /// </summary>
        public class BehaviourData : BaseBehaviourData
        {
            public BehaviourData() : base(BehaviourType.GivePlayerItem) { }
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            [Item]
            public ItemLookup ItemLookup;
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public bool SuppressItemFound;
            /// <summary>
            /// EditorTooltip:MISSING.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public int Quantity = 1;
        }
        #endregion

        public BehaviourData Data;

        public GivePlayerItem(BehaviourTree tree, BehaviourData data)
            : base(tree, BehaviourType.GivePlayerItem, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            for (int i = 0; i < Data.Quantity; i++)
            {
                PickupableObject pickupable = LootManager.GetNewPickupableBasedOnID(Data.ItemLookup);
                // A proverb the player already holds ends the whole loop with Success, so no
                // further copies are given either. The object built for this check is not the one
                // handed over: TakePickup gets a fresh one from the same lookup.
                if(pickupable.typeOfPickup == PickupType.PROVERB && GameStatePlayGame.player.Inventory.ContainsItemOfID(pickupable.UniqueID))
                {
                    // Don't want duplicate proverbs.
                    return BehaviourStatus.Success;
                }
                GameStatePlayGame.player.TakePickup(LootManager.GetNewPickupableBasedOnID(Data.ItemLookup), true, Data.SuppressItemFound);
            }

            return BehaviourStatus.Success;
        }
    }
}
