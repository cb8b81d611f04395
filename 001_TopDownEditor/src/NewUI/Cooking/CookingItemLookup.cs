using System;
using TopDownEditor.NewUI.Apothecary;

namespace TopDownEditor.NewUI.Cooking
{
    /// <summary>
    /// How each food item behaves in the cooking and apothecary minigames, worked out from its
    /// kind: fish and meat are filleted, herbs and flowers chopped on the apothecary board, fruit
    /// and vegetables cut in quarters, other food cut at an angle. Items that are not food have no
    /// ingredient data.
    /// </summary>
    internal static class CookingItemLookup
    {
        public enum ChopTypes
        {
            None,
            Fillet,
            Apothecary,
            Angled,
            AngledQuarterable
        }

        public struct IngredientData
        {
            public enum SquishTypes
            {
                Normal,
                Hard,
                Squishy
            }

            /// <summary>
            /// The ingredient's frame in the chopping sprites.
            /// </summary>
            public string SpriteName;
            /// <summary>
            /// Which chopping sound it makes ("carrot" for hard vegetables).
            /// </summary>
            public string Sound;
            public SquishTypes Squish;
            public float Radius;
            /// <summary>
            /// Seconds it takes to stew, and to bake before its zone opens.
            /// </summary>
            public float StewTime;
            public float BakeTime;
            public ChopTypes ChopType;
            /// <summary>
            /// Frames across the angled sprite; more than one animates it.
            /// </summary>
            public int AngledAnimationFrames;
            /// <summary>
            /// The fish fillet palette entries for skin and flesh; 0 keeps the sprite's own
            /// colours.
            /// </summary>
            public int PaletteSwap1;
            public int PaletteSwap2;
        }

        private static readonly string[] HardNames = { "carrot", "potato", "turnip", "onion", "apple", "nut", "beet", "parsnip" };
        private static readonly string[] SquishyNames = { "berry", "tomato", "plum", "grape", "honey", "egg", "peach" };

        public static IngredientData? GetIngredientData(int uniqueID)
        {
            if (!LootManager.FullItemLookup.TryGetValue(uniqueID, out PickupableObject item))
            {
                return null;
            }
            string name = (item.Name ?? "").ToLowerInvariant();
            IngredientData data = new IngredientData()
            {
                SpriteName = name.Replace(' ', '_').Replace("'", ""),
                AngledAnimationFrames = 1,
                Squish = Contains(name, HardNames) ? IngredientData.SquishTypes.Hard : Contains(name, SquishyNames) ? IngredientData.SquishTypes.Squishy : IngredientData.SquishTypes.Normal,
            };
            data.Sound = data.Squish == IngredientData.SquishTypes.Hard ? "carrot" : "soft";

            if (Component_Inventory.MatchesFilter(item, FilterForItems.FISH, false) || Component_Inventory.MatchesFilter(item, FilterForItems.MONSTER, false) || item.pickupType == PickupType.MEAT)
            {
                data.ChopType = ChopTypes.Fillet;
                data.Radius = 20;
                data.StewTime = 8;
                data.BakeTime = 4;
            }
            else if (Component_Inventory.MatchesFilter(item, FilterForItems.HERBS, false) || Component_Inventory.MatchesFilter(item, FilterForItems.FLOWERS, false))
            {
                data.ChopType = ChopTypes.Apothecary;
                data.Radius = 8;
                data.StewTime = 2;
                data.BakeTime = 1;
            }
            else if (Component_Inventory.MatchesFilter(item, FilterForItems.FRUITNVEG, false))
            {
                data.ChopType = ChopTypes.Angled;
                data.Radius = 16;
                data.StewTime = 4;
                data.BakeTime = 2;
            }
            else if (Component_Inventory.MatchesFilter(item, FilterForItems.OTHER_FOOD, false) || Component_Inventory.MatchesFilter(item, FilterForItems.FOOD, false))
            {
                data.ChopType = ChopTypes.AngledQuarterable;
                data.Radius = 14;
                data.StewTime = 5;
                data.BakeTime = 2;
            }
            else
            {
                return null;
            }
            return data;
        }

        private static bool Contains(string name, string[] parts)
        {
            return Array.Exists(parts, p => name.Contains(p));
        }

        public static ChopTypes GetIngredientChopType(int uniqueID)
        {
            IngredientData? data = GetIngredientData(uniqueID);
            return data.HasValue ? data.Value.ChopType : ChopTypes.None;
        }

        /// <summary>
        /// The apothecary board's art set: flowers, meat (monster parts too) or herbs.
        /// </summary>
        public static Ingredient.Types GetIngredientType(int uniqueID)
        {
            PickupableObject item = LootManager.FullItemLookup[uniqueID];
            if (Component_Inventory.MatchesFilter(item, FilterForItems.FLOWERS, false))
            {
                return Ingredient.Types.Flower;
            }
            if (Component_Inventory.MatchesFilter(item, FilterForItems.MONSTER, false) || item.pickupType == PickupType.MEAT)
            {
                return Ingredient.Types.Meat;
            }
            return Ingredient.Types.Herb;
        }

        /// <summary>
        /// The sprite row within the art set, by the first letter of the item's name (N shares
        /// the M row, as the rows have no N).
        /// </summary>
        public static Ingredient.SubTypes GetIngredientSubType(int uniqueID)
        {
            string name = LootManager.FullItemLookup[uniqueID].Name;
            if (string.IsNullOrEmpty(name))
            {
                return Ingredient.SubTypes.A;
            }
            char letter = char.ToUpperInvariant(name[0]);
            if (letter == 'N')
            {
                return Ingredient.SubTypes.M;
            }
            return Enum.TryParse(letter.ToString(), out Ingredient.SubTypes subType) ? subType : Ingredient.SubTypes.A;
        }

        /// <summary>
        /// Seconds a jam ingredient cooks: better ingredients take longer.
        /// </summary>
        public static float JamCookSeconds(int starRating)
        {
            return 6f + starRating * 2f;
        }
    }
}
