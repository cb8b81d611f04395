namespace TopDownEditor
{
    /// <summary>
    /// MAX counts the pickup categories.
    /// </summary>
    public enum PickupType
    {
        WEAPON,
        CLOTHING,
        MATERIALS,
        TOOLS,
        MEAT,
        FRUIT_VEG,
        SEED,
        OTHER,
        RECIPE,
        PROVERB,
        MADE_FOOD,
        MAX,
        BOOK_LORE_FOR_NEWUI_INVENTORY, BOOK_NONSENSE_FOR_NEWUI_INVENTORY, BOOK_USEFUL_FOR_NEWUI_INVENTORY, CAN_MAKE, CONTAINER, EGG, FISH, FRUIT, FW_ARCANE, GIFT, HERB, INGREDIENT, INSECT_FOR_NEWUI_INVENTORY, KEY_ITEM, LIQUID, MADE_BREAD, MADE_CREAM, MADE_JAM, MADE_PIES, MADE_POTION, MADE_POWDER, MADE_PUDDING, MADE_SANDWICH, MADE_SOUP, MADE_STEW, MONSTER_DROP, MOULD, ORE, USABLE_ITEM, VEG, WEAPON_MELEE, WEAPON_RANGED,
        // The bowl slots of the recipe cards: their values are the item ids of the egg and the wheat.
        INGR_EGG = (int)ItemLookup.Egg, INGR_WHEAT = (int)ItemLookup.Wheat
    }
}
