/*
 * Enums used across the UI: item filters, follower kinds, a friendship scale, gather locations,
 * gender, goddesses, generated-story personalities, specialties, rewards, steps and tasks,
 * reputation sources, highlighted d-pad entries, and reactions. Their values follow declaration
 * order. GatherLocation writes its values out in hex, but they still run in sequence.
 */
namespace TopDownEditor
{
    public enum FilterForItems
    {
        /// <summary>
        /// ANY is 0, so a default FilterForItems is ANY. NONE sits in the middle of the list at 15,
        /// not at 0.
        /// </summary>
        ANY, //Every item,
        FOOD,
        GODDESS_FOOD,
        COOKABLE_FOOD,
        TO_SELL,
        TO_GIFT,
        ITEMS,
        EQUIPMENT,
        MAGICSEED,
        NONMAGICSEEDS,
        APOTH_RESULTS,
        EDIBLE,
        WEAPONS,
        TOOLS,
        COOKED,
        NONE,
        FRUITNVEG,
        FISH,
        HERBS,
        OTHER_FOOD,
        ARCANE,
        OTHER_EQUIP,
        APOTH_ALL,
        MONSTER,
        JARS,
        GIFTS,
        OTHER_ITEMS,
        SEEDS,
        PROVERB,
        INSECT,
        RECIPE,
        GATHEREQUIP,
        BOOK_LORE,
        BOOK_USEFUL,
        BOOK_NONSENSE,
        OTHER_PROVERB,
        APOTH_CRAFTING,
        WARDS,
        CHARMS,
        COMBAT_ITEMS,
        PRIEST_GIFT,
        APOTH_CURE_RESULTS,
        COOKING_RESULT,
        COOKING_RECIPE_COMBAT,
        COOKING_RECIPE_COMMERCE,
        COOKING_RECIPE_GOSSIP,
        COOKING_RECIPE_PRANKS,
        COOKING_RECIPE_ROMANCE,
        DOG_FOOD,
        MADE_BREAD,
        MADE_JAM,
        MADE_PIES,
        MADE_PUDDING,
        MADE_SANDWICH,
        MADE_SOUP,
        MADE_STEW,
        FLOWERS,
        GODDESS_BOON_LIKE_NEWUI,
        GODDESS_JINX_LIKE_NEWUI,
        GATHER_TOOL_NEWUI,
        ANY_NOT_BOOK_NEWUI,
        BAKED_GOODS,
        BLACKSMITH_CRAFTING,
        BLACKSMITH_SELLABLE,
        BLACKSMITH_WEAPON,
        BLACKSMITH_TOOL,
        BLACKSMITH_JEWELRY,
        EDIBLE_AND_DYE,
        BLACKSMITH_CRAFTED,
        MUSHROOM,
        BLACKSMITH_MOULD,
        STORABLE_LIQUIDS,
        VEG,
        SHOVELS,
        PROVERBS_MISC,
        TOOLS_AND_EQUIPABLES,
        VEGCOMPETITION,
        FLOWERCOMPETITION,
        KEY_ITEMS,
        UNKNOWN_TRAITS,
        ORE,
        /// <summary>
        /// MAX is 81. MEAT, Armor and Rune follow it as 82, 83 and 84, which places them above MAX.
        /// </summary>
        MAX,
        MEAT, Armor, Rune
    };
    /// <summary>
    /// Dog is 0 and Sheep is 11, numbered in declared order.
    /// </summary>
    public enum FollowerType
    {
        Dog,
        Pig,
        Cat,
        Npc,
        Date,
        Spouse,
        RidingPig,
        FollowerWithGreens,
        Bumpa,
        Fillifryth,
        AnyAnimal,
        Sheep
    }

    /// <summary>
    /// Runs from Hatred at 0 up to Love at 6, so a numeric comparison follows this scale. MAX is 7.
    /// </summary>
    public enum FriendshipRating
    {
        Hatred,
        Dislike,
        Unfriendly,
        Neutral,
        Friendly,
        Like,
        Love,
        MAX,
    }

    /// <summary>
    /// The hex values run without gaps from VALE at 0x00 to GEM at 0x0D, which is 13.
    /// </summary>
    public enum GatherLocation
    {
        VALE = 0x00,
        SUMMERDOWN = 0x01,
        MELLOWFIELD = 0x02,
        WOEMARSH = 0x03,
        PINEHAVEN = 0x04,
        DEEPSTONE = 0x05,
        TNN = 0x06,
        EVERGREEN = 0x07,
        VOIDE = 0x08,
        SIMPLEWOOD = 0x09,
        MIDWOOD = 0x0A,
        TOUGHWOOD = 0x0B,
        FROG = 0x0C, GEM = 0x0D
    };

    public enum Gender
    {
        Male,
        Female
    }

    /// <summary>
    /// SweetTooth is 0, so a default personality is SweetTooth.
    /// </summary>
    public enum GenerationsPersonalityType
    {
        SweetTooth,
        Vegan,
        Veggie,
        Carnivore,
        Connoisseur,
        FruitFiend,
        Romantic,
        Slob,
        EasyGoing,
    }

    public enum GenerationsSpecialtyType
    {
        Trader_Fish,
        Trader_HerbsAndFlowers,
        Trader_MonsterParts,
        Trader_Ore,
        Trader_Pies,
        Trader_Soup,
        Trader_Puddings,
        Trader_Stews,
        Trader_Sandwiches,
        Trader_Jam,
    }

    /// <summary>
    /// None at 0 means no reward; the bundles and the discount take 1 to 11.
    /// </summary>
    public enum GenerationsStoryRewardType
    {
        None,
        Bundle5StarMonsterParts,
        Bundle5StarFish,
        Bundle5StarMeals,
        Bundle5StarTools,
        Bundle5StarWeapons,
        Bundle5StarFlowers,
        ShopDiscount,
        Bundle5StarFlowersFae,
        Bundle5StarFishFae,
        Bundle5StarOreFae,
        BundleEffigies,
    }

    /// <summary>
    /// NotStarted is 0, so a new step defaults to not started.
    /// </summary>
    public enum GenerationsStoryStepStatus
    {
        NotStarted,
        WaitingLine,
        Complete,
    }

    /// <summary>
    /// Numbered 0 for Intro to 8 for WaitForFriend; the last four members share one line but still
    /// follow in order.
    /// </summary>
    public enum GenerationsStoryStepType
    {
        Intro,
        Friendly,
        Like,
        Start,
        End,
        TaskComplete, TellMeAQuest, TellMyDad, WaitForFriend
    }

    public enum GenerationsStoryTaskDataType
    {
        Role,
        Region,
    }

    public enum GenerationsStoryTaskType
    {
        None,
        BuyMyShop,
        MakeFriend,
        GiveItemTrait,
        BuyAllShopItems,
        GiveRandomSimItemTrait,
    }

    public enum Goddess
    {
        Naida, //0
        Druida,
        Freyl,
        Hyalis,
        Aurore,
        Morvenna
    };

    /// <summary>
    /// Reputation sources numbered 0 to 7 in declared order.
    /// </summary>
    public enum GrandmasterRepSource
    {
        NPC_LikeLevelReached,
        NPC_LoveLevelReached,
        Competition,
        CompetitionWin,
        NPC_BirthdayGift,
        NPC_BirthdayGiftLiked,
        NPC_TraitGifting,
        NPC_DailyGift,

    }

    /// <summary>
    /// None at 0 means no d-pad entry is highlighted.
    /// </summary>
    public enum HighlightingDpad
    {
        None,
        Map,
        Journal,
        Inventory,
    }

    public enum HowAreYouReaction
    {
        Hungry,
        Ok,
        Happy,
        Sad,
        Ill,
        Tired,
        Busy,
        Unhappy,
        Great,
        BetterNow,
        /// <summary>
        /// MAX is 10, the number of reactions before it.
        /// </summary>
        MAX
    }
}
