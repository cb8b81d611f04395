/*
 * Checks whether the player owns a shop of shopType, either in the given region or anywhere.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public class TriggerConditionShopOwnership : TriggerConditionBase
    {
        public ShopType shopType;
        public bool RegionSpecific = true;
        public bool playerOwned;

        internal override string GetDisplayInfo()
        {
            return $"Requires {shopType} to be " + (playerOwned ? "player owned" : "npc owned") + (RegionSpecific ? " in region" : " anywhere");
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            // && binds before ||, so this reads as region-specific ownership or, when not
            // region-specific, ownership anywhere. The result is playerOwned when ownership is
            // found and its negation otherwise, so 'npc owned' also holds where no such shop
            // exists.
            if (RegionSpecific && HasValidShopInRegion(region) || !RegionSpecific && GameStatePlayGame.saveData.OwnsShopOfType(shopType))
            {
                return playerOwned ? true: false;
            }
            return playerOwned ? false : true;
        }

        private bool HasValidShopInRegion(int region)
        {
            return GameStatePlayGame.saveData.GetShopTypeInRegion(region, shopType) != null && GameStatePlayGame.saveData.GetShopTypeInRegion(region, shopType).IsPlayerOwned();
        }
    }
}
