/*
 * Holds fixed sets of item kinds that other code checks membership against. These cover the ward,
 * charm and shovel of each metal, the legendary swords, the effigies, and the items left out of
 * the vegetable and flower competitions. Each is a static readonly HashSet, so the reference can't
 * be reassigned, though the set's contents can still change at run time.
 */
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace TopDownEditor
{
    public static class InventoryData 
    {
        /// <summary>
        /// The ward, charm and shovel sets each hold the same eight metals. A new metal has to be
        /// added to every set that should include it.
        /// </summary>
        public static readonly HashSet<ItemLookup> WardTypes = new HashSet<ItemLookup>
        {
            ItemLookup.Tin_Ward,
            ItemLookup.Zinc_Ward,
            ItemLookup.Copper_Ward,
            ItemLookup.Iron_Ward,
            ItemLookup.Luminium_Ward,
            ItemLookup.Shadderwryth_Ward,
            ItemLookup.Abysstone_Ward,
            ItemLookup.Hyalite_Ward,
        };

        public static readonly HashSet<ItemLookup> CharmTypes = new HashSet<ItemLookup>
        {
            ItemLookup.Tin_Charm,
            ItemLookup.Zinc_Charm,
            ItemLookup.Copper_Charm,
            ItemLookup.Iron_Charm,
            ItemLookup.Luminium_Charm,
            ItemLookup.Shadderwryth_Charm,
            ItemLookup.Abysstone_Charm,
            ItemLookup.Hyalite_Charm,
        };

        /// <summary>
        /// Same eight metals in a different order; order has no effect on a HashSet.
        /// </summary>
        public static readonly HashSet<ItemLookup> ShovelTypes = new HashSet<ItemLookup>
        {
            ItemLookup.Copper_Shovel,
            ItemLookup.Iron_Shovel,
            ItemLookup.Abysstone_Shovel,
            ItemLookup.Hyalite_Shovel,
            ItemLookup.Shadderwryth_Shovel,
            ItemLookup.Luminium_Shovel,
            ItemLookup.Tin_Shovel,
            ItemLookup.Zinc_Shovel,
        };

        //Things that we don't count for the vegetable competition
        public static readonly HashSet<ItemLookup> ExcludeVegCompetition = new HashSet<ItemLookup>
        {
            ItemLookup.Flour
        };

        //Things that we don't count for the flower competition
        public static readonly HashSet<ItemLookup> ExcludeFlowerCompetition = new HashSet<ItemLookup>
        {
            ItemLookup.Wheat,
            ItemLookup.Barley
        };

        /// <summary>
        /// Five entries, tested with Contains rather than by index.
        /// </summary>
        public static readonly HashSet<ItemLookup> LegendarySwords = new HashSet<ItemLookup>
        {
            ItemLookup.Legendary_Sword_1,
            ItemLookup.Legendary_Sword_2,
            ItemLookup.Legendary_Sword_3,
            ItemLookup.Legendary_Sword_4,
            ItemLookup.Legendary_Sword_5
        };

        /// <summary>
        /// Six effigies.
        /// </summary>
        public static readonly HashSet<ItemLookup> Effigies = new HashSet<ItemLookup>
        {
            ItemLookup.Aurore_Effigy, ItemLookup.Druida_Effigy, ItemLookup.Freyl_Effigy, ItemLookup.Hyalis_Effigy, ItemLookup.Morvenna_Effigy, ItemLookup.Naida_Effigy
        };
    }
}
