/*
 * Keeps candidates whose home maps, through GetShopForHomeID, to a shop of type shopType, and
 * holds if any remain.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public partial class TriggerConditionTaskGiverShop : TriggerConditionBase
    {
        public ShopType shopType;

        internal override string GetDisplayInfo()
        {
            return string.Format("Requires task giver to be a worker at {0}", shopType);
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            for(int i = 0; i < charactersToFilter.Count; i++)
            {
                // A home with no shop fails the null check first, so typeOfShop is read only when
                // a shop exists.
                if(GameStatePlayGame.saveData.GetShopForHomeID(SimManager.PermanentSimLookup[charactersToFilter[i]].AssociatedHome) == null || GameStatePlayGame.saveData.GetShopForHomeID(SimManager.PermanentSimLookup[charactersToFilter[i]].AssociatedHome).typeOfShop != this.shopType)
                {
                    charactersToFilter.RemoveAt(i);
                    // Revisits slot i after the removal.
                    i--;
                }
            }

            return (charactersToFilter.Count > 0);
        }
    }
}
