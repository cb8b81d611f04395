using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// Which cure item an ailment gets for one result kind (branded, off-brand, partial), and the
    /// variant of that item that carries a side effect. Saved in ApothRecipes.xml by
    /// ApothRecipeManager.
    /// </summary>
    public class ApothRecipeSetup
    {
        public int AilmentID = -1;
        public ApothResult resultType;
        public int ItemID = -1;
        public int ItemIDWithSideEffects = -1;

        internal bool IsMalady()
        {
            foreach (AilmentBase malady in GameStatePlayGame.ApothAilmentManager.Maladies)
            {
                if (malady.UID == AilmentID)
                {
                    return true;
                }
            }
            return false;
        }

        internal bool NeedsSideEffectSetup()
        {
            return ItemID != -1 && (ItemIDWithSideEffects == -1 || !LootManager.FullItemLookup.ContainsKey(ItemIDWithSideEffects));
        }

        /// <summary>
        /// Makes the side-effect variant: a new item like the cure, with its traits plus the side
        /// effect marker.
        /// </summary>
        internal void SetupItemWithSideEffects()
        {
            PickupableObject cure = LootManager.FullItemLookup[ItemID];
            int newID = LootManager.AddNewItem(true);
            PickupableObject variant = LootManager.FullItemLookup[newID];
            variant.Name = cure.Name + " (Side Effect)";
            variant.Description = cure.Description;
            variant.spriteIdx = cure.spriteIdx;
            variant.instancePickupType = cure.instancePickupType;

            ItemTraitManager.CopyItemTraitsToNewItem(ItemID, newID);
            ItemTraitDetails details = ItemTraitManager.GetTraitInfoForItem(newID);
            if (details == null)
            {
                details = new ItemTraitDetails() { UID = newID };
                ItemTraitManager.itemTraitDetails.Add(details);
            }
            if (!details.itemTraits.Contains(ItemTrait.SideEffect))
            {
                details.itemTraits.Add(ItemTrait.SideEffect);
            }
            ItemIDWithSideEffects = newID;
        }

        /// <summary>
        /// The cure as a recipe for the recipe book: its ingredients are the fewest crafting
        /// items whose traits give every cure trait of the ailment.
        /// </summary>
        internal CraftableRecipe CreateCraftableRecipe()
        {
            CraftableRecipe recipe = new CraftableRecipe() { result = ItemID };
            AilmentBase ailment = GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(AilmentID);
            if (ailment == null)
            {
                return recipe;
            }
            List<ItemTrait> needed = new List<ItemTrait>(ailment.CureTraits);
            foreach (KeyValuePair<int, PickupableObject> item in LootManager.FullItemLookup)
            {
                if (needed.Count == 0)
                {
                    break;
                }
                if (!Component_Inventory.MatchesFilter(item.Value, FilterForItems.APOTH_CRAFTING, false))
                {
                    continue;
                }
                ItemTraitDetails details = ItemTraitManager.GetTraitInfoForItem(item.Key);
                if (details != null && details.itemTraits.Exists(t => needed.Contains(t)))
                {
                    needed.RemoveAll(t => details.itemTraits.Contains(t));
                    recipe.itemsToCombo.Add(item.Key);
                }
            }
            return recipe;
        }
    }
}
