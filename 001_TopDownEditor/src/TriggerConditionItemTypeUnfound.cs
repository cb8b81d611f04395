/*
 * Holds when any item of ItemType in LootManager.EAItems is missing from PlayerData.ItemsFound,
 * stopping at the first one; once every such item is found, or when none exist, it gives false.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class TriggerConditionItemTypeUnfound : TriggerConditionBase
    {
        public PickupType ItemType = PickupType.FRUIT;

        internal override string GetDisplayInfo()
        {
            return $"Requires at least one unfound item of type {ItemType}";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            for (int i = 0; i < LootManager.EAItems.Count; i++)
            {
                // The same scan as the found check, with the Contains test negated.
                if (LootManager.EAItems[i].typeOfPickup == ItemType && !GameStatePlayGame.saveData.PlayerData.ItemsFound.Contains(LootManager.EAItems[i].UniqueID))
                {
                    return true;
                }

            }
            return false;
        }
    }
}
