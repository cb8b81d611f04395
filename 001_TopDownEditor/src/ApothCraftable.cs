/*
 * Describes one fixed crafting result, an item ID plus the traits it needs. HasTraits reports
 * whether a given trait list contains every required trait.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public class ApothCraftable
    {
        public int itemID;
        public List<ItemTrait> traitsToCraft;
        internal bool HasTraits(List<ItemTrait> traits)
        {
            for (int i = 0; i < traitsToCraft.Count; i++)
            {
                if (!traits.Contains(traitsToCraft[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
