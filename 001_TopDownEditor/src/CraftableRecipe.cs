/*
 * A crafting recipe made of a list of ingredient item IDs and one result item ID. It is read from
 * and written as a comma-separated line whose last field is the result. The Contains methods test
 * whether a pot of items, or a list of IDs, covers every ingredient. Other methods turn the IDs
 * into names, sprites and types through LootManager.FullItemLookup, and into cure details through
 * the apothecary managers. New recipes are named from the current count of RecipeManager.recipes.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class CraftableRecipe:IRecipe
    {
        public string Name = "";
        /// <summary>
        /// Description is left out of XML serialization, so it is not restored when a recipe is
        /// loaded.
        /// </summary>
        [XmlIgnore]
        public string Description = "";

        public List<int> itemsToCombo;
        public int result;

        public int ItemsForComboCount
        {
            get
            {
                return itemsToCombo.Count;
            }
        }

        public int Result()
        {
            return result;
        }

        /// <summary>
        /// The default name counts from the recipes already loaded. For example, with four recipes
        /// loaded, this one becomes "Recipe 5".
        /// </summary>
        public CraftableRecipe()
        {
            itemsToCombo = new List<int>();
            result = 0;
            Name = "Recipe " + (RecipeManager.recipes.Count + 1);
        }

        public CraftableRecipe(string inLine)
        {
            itemsToCombo = new List<int>();
            // Every field but the last is an ingredient. For example, "3,3,7,12" gives ingredients
            // [3,3,7] and result 12.
            string[] splitup = inLine.Split(',');
            for (int i = 0; i < splitup.Length - 1; i++)
            {
                itemsToCombo.Add(UtilityFunctions.ParseInt(splitup[i]));
            }

            result = UtilityFunctions.ParseInt(splitup[splitup.Length - 1]);
            Name = "Recipe " + (RecipeManager.recipes.Count + 1);
        }

        /// <summary>
        /// Writes the same format the string constructor reads, so the two round-trip.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new StringBuilder();

            for (int i = 0; i < itemsToCombo.Count; i++)
            {
                sb.Append(itemsToCombo[i] + ",");
            }
            sb.Append(result);

            return sb.ToString();
        }

        public string GetCureDescription()
        {
            return GameStatePlayGame.ApothRecipeManager.GetCureDescription(result);
        }

        public string GetCureTraitName()
        {
            return GameStatePlayGame.ApothRecipeManager.GetCureTraitName(result);
        }

        public List<ItemTrait> GetCureTraits()
        {
            // A value of -1 means the result maps to no ailment, and an empty trait list is
            // returned.
            int ail = GameStatePlayGame.ApothRecipeManager.GetAilmentBasedOnItem(result);
            if(ail != -1)
            {
                return GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(ail).CureTraits;
            }
            return new List<ItemTrait>();
        }

        /// <summary>
        /// Each pot item can satisfy only one ingredient. Both lists are copied so the caller's
        /// list is not changed. For example, recipe [3,3] with a pot holding IDs [3,7] matches
        /// once, and 1 ≠ 2 gives false.
        /// </summary>
        public bool Contains(List<PickupableObject> inList)
        {
            int combosMatched = 0;
            
            List<PickupableObject> copiedPot = new List<PickupableObject>(inList);
            List<int> copiedRecipe = new List<int>();
            for (int i = 0; i < itemsToCombo.Count; i++)
            {
                copiedRecipe.Add(itemsToCombo[i]);
            }

            for (int i = 0; i < copiedRecipe.Count; i++)
            {
                for (int j = 0; j < copiedPot.Count; j++)
                {
                    if (copiedPot[j].UniqueID == copiedRecipe[i])
                    {
                        combosMatched++;
                        // After removing the matched ingredient, i-- and break make the outer loop
                        // revisit the same index, which now holds the next ingredient.
                        copiedRecipe.RemoveAt(i);
                        copiedPot.RemoveAt(j);
                        j--;
                        i--;
                        break;
                    }
                }
            }

            if (combosMatched == itemsToCombo.Count)
                return true;

            return false;
        }

        /// <summary>
        /// Only the recipe copy is consumed here, not inList, so one input ID can satisfy several
        /// identical ingredients. For example, recipe [3,3] with input [3] returns true.
        /// </summary>
        public bool Contains(List<int> inList)
        {
            int combosMatched = 0;
            List<int> copiedRecipe = new List<int>();
            for (int i = 0; i < itemsToCombo.Count; i++)
            {
                copiedRecipe.Add(itemsToCombo[i]);
            }

            for (int i = 0; i < copiedRecipe.Count; i++)
            {
                for (int j = 0; j < inList.Count; j++)
                {
                    if (inList[j] == copiedRecipe[i])
                    {
                        combosMatched++;
                        copiedRecipe.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }

            if (combosMatched == itemsToCombo.Count)
                return true;

            return false;
        }

        /// <summary>
        /// Works as a toggle: it adds the ID if absent, or removes the first occurrence if present.
        /// </summary>
        internal void AddOrRemoveComboItem(int item)
        {
            if (itemsToCombo.Contains(item))
            {
                itemsToCombo.Remove(item);
            }
            else
                itemsToCombo.Add(item);
        }

        internal void AddComboItem(int item)
        {
            itemsToCombo.Add(item);
        }

        /// <summary>
        /// Removes one matching pot item per ingredient, changing the passed list in place.
        /// Ingredients with no match in the pot are skipped.
        /// </summary>
        internal void RemoveCombo(List<PickupableObject> inPot)
        {
            for (int i = 0; i < itemsToCombo.Count; i++)
            {
                for (int j = 0; j < inPot.Count; j++)
                {
                    if (inPot[j].UniqueID == itemsToCombo[i])
                    {
                        inPot.RemoveAt(j);
                        break;
                    }
                }
            }
        }

        internal bool ContainsItemID(int actualidx)
        {
            return itemsToCombo.Contains(actualidx);
        }

        public string GetResultName()
        {
            if (LootManager.FullItemLookup.ContainsKey(result))
            {
                return LootManager.FullItemLookup[result].Name;
            }

            return "";
        }

        public string GetResultDisplayName()
        {
            if (LootManager.FullItemLookup.ContainsKey(result))
            {
                return LootManager.FullItemLookup[result].DisplayName;
            }

            return "";
        }

        /// <summary>
        /// Has no key check, so the result must exist in FullItemLookup or the lookup throws.
        /// </summary>
        public int GetResultSprite()
        {
            return LootManager.FullItemLookup[result].spriteIdx;
        }

        /// <summary>
        /// Needs comboIdx to be in range and the ingredient ID to exist in FullItemLookup.
        /// </summary>
        internal PickupableObject LookupComboItem(int comboIdx)
        {
            return LootManager.FullItemLookup[itemsToCombo[comboIdx]];
        }

        public string GetResultDescription()
        {
            if (LootManager.FullItemLookup.ContainsKey(result))
            {
                return LootManager.FullItemLookup[result].DisplayDescription;
            }

            return "";
        }

        internal string GetIngredientDescription()
        {
            string desc= "";

            for (int i = 0; i < itemsToCombo.Count; i++)
            {
                // Joins the ingredient names with ", ", for example "Herb, Herb, Salt", with no
                // separator after the last one.
                desc += LootManager.FullItemLookup[itemsToCombo[i]].Name + (i < itemsToCombo.Count - 1 ? ", ":"");
            }

            return desc;
        }

        public PickupType GetResultType()
        {
            if (LootManager.FullItemLookup.ContainsKey(result))
            {
                return LootManager.FullItemLookup[result].typeOfPickup;
            }

            // PickupType.MAX signals a result ID that is not in the lookup.
            return PickupType.MAX;
        }

        /// <summary>
        /// Compares the result, then the ingredients position by position, so ingredient order
        /// matters. It indexes existing by this recipe's count, so existing needs at least that
        /// many ingredients, and any extra ones are not compared.
        /// </summary>
        internal bool Matches(CraftableRecipe existing)
        {
            if (existing.result != result)
                return false;

            for (int i = 0; i < itemsToCombo.Count; i++)
            {
                if (existing.itemsToCombo[i] != itemsToCombo[i])
                    return false;
            }

            return true;
        }

        internal PickupableObject GetResult()
        {
            // Makes a new pickup object on every call.
            return LootManager.GetNewPickupableBasedOnID(result);
        }

        public List<int> GetIngredients()
        {
            // Returns the live list rather than a copy, so changes the caller makes alter this
            // recipe.
            return itemsToCombo;
        }
    }
}
