/*
 * Named constants for the editor namespace: enumerations covering items, levels, loot tables,
 * input mappings, NPCs, regions, rewards and scripted actions, plus one small event struct.
 * Nothing here has methods; each type only fixes the integer value behind each listed case. Most
 * enums number their members implicitly from zero in declaration order, so inserting, removing or
 * reordering a member shifts the value of every member after it. A few assign explicit numbers,
 * and several end in a MAX or NONE member whose value depends on where it sits.
 */
using Microsoft.Xna.Framework;


namespace TopDownEditor
{
    /// <summary>
    /// Any is value 0, so a zero-initialized field of this type reads as Any.
    /// </summary>
    public enum ItemRequestRarity
    {
        Any,
        Common,
        Rare,
        Fae
    }

    /// <summary>
    /// Members number implicitly from Accuracy = 0, so default(ItemTrait) is Accuracy, not None.
    /// </summary>
    public enum ItemTrait
    {
        Accuracy,
        AnimalHater,
        AnimalLover,
        AntiSickness,
        Barter,
        Blessed,
        Bravery,
        Charm,
        Clumsiness,
        Constitution,
        Cowardly,
        Cursed,
        Digestive,
        Drunk,
        Emetic,
        Flameproof,
        Flatulence,
        Friendly,
        Gassy,
        Gossip,
        Growth,
        Hatred,
        Healing,
        Illusion,
        Infertility,
        Insomnia,
        Intelligence,
        Laziness,
        Love,
        Meek,
        Narcolepsy,
        Negativity,
        Paranoid,
        Poisonous,
        Positivity,
        Repel,
        Scent,
        Sedative,
        SeeInDark,
        Shrinking,
        Shy,
        Sober,
        Speed,
        Squeamish,
        Stamina,
        Stench,
        Strength,
        Stupidity,
        Toughness,
        Truth,
        Virility,
        Waterproof,
        Weakness,
        Weakwilled,
        /// <summary>
        /// None is 54 and SideEffect is 55, one past the 54 named traits Accuracy through
        /// Weakwilled (0 to 53). A trait added above this line raises both by one.
        /// </summary>
        None,
        SideEffect
    }

    /// <summary>
    /// Values run from MISC = 0 to ADOPTION = 20 purely by position.
    /// </summary>
    public enum KeybindingScreen
    {
        MISC,
        LEDGER,
        ANIMAL_SELECT,
        BLACKSMITH_CRAFT,
        BLACKSMITH_GRIND,
        SQUEAL,
        SKILL_TALK,
        BOOK,
        PET_BUYING,
        FLOUR,
        GODDESS,
        LEMONADE,
        SCHEDULER,
        MAILBOX,
        NOTICEBOARD,
        PETWHISTLE,
        ANIMALRACE,
        FAMILYSECRET,
        BUYING,
        TINKERUPGRADE,
        ADOPTION
    }

    /// <summary>
    /// The exit kinds are numbered explicitly from 0 to 5, and MAX = 6 equals their count. MAX
    /// stays equal to the count only while each new kind is numbered below it and MAX is raised to
    /// match.
    /// </summary>
    public enum LevelExitType
    {
        DEFAULT = 0,
        UNLOCKABLE = 1,
        SCRIPTED = 2,
        MINIGAME = 3,
        PORTAL = 4,
        RETURN_IN_PLACE = 5,
        MAX = 6
    }

    /// <summary>
    /// Implicit numbering from Willowdown_Farm = 0 runs through Worshipshire = 66.
    /// </summary>
    public enum LevelLookup
    {
        Willowdown_Farm,
        Candlewych_Cottage,
        Candlewych_Village,
        Cuckoo_Wood,
        Testy_Acres,
        Cowpat_Farm,
        Crumblechalk_Mine,
        Flickering_Grotto,
        Dreamers_Nook,
        Burial_Grounds,
        TestMap,
        TestJobs,
        Mosswhisper_Ruin,
        Candlewych_West,
        Festival_Green,
        Druidas_Cross,
        North_Gate,
        Briar,
        Daydream,
        Rivermoor,
        Homesteads,
        Poppyhill,
        FestField,
        Loverwood,
        Naida_s_Glory,
        Drownhill,
        The_Shingles,
        Mellowbrook,
        Cunning_Plots,
        Outlane,
        FineFayre,
        Freyl_s_Fields,
        Stonecrown,
        The_Dancers,
        Simplewood,
        Midwood,
        Tunt,
        Aurore_s_Tears,
        Terrarium,
        The_Feasting_Stones,
        The_Gathering,
        Wisptrail,
        Copperpot,
        /// <summary>
        /// Dummy43 holds value 43 in the run, so Frogmarsh stays at 44 and each later level keeps
        /// its number. Removing this entry would shift every following level down by one.
        /// </summary>
        Dummy43,
        Frogmarsh,
        Greymarket,
        The_Circle,
        Toughwood,
        Wyrm_Abyss,
        Opal,
        Deep_Mine,
        Grimghast,
        Sagtyt,
        Laughing_Cavern,
        Silent_Reach,
        Hyalis_Gaze,
        Tir_Na_Nog,
        Voide,
        E_ergreen,
        Lair,
        Dreadwaters,
        The_Twanging_Gardens,
        The_Shoe,
        Cabaret_Du_Fae,
        Minigames,
        NavTestMap,
        Worshipshire
    }

    public enum LocalMapFilter
    {
        Locations,
        Homes,
        DateSpots
    }

    /// <summary>
    /// Implicit numbering from Apple_Tree = 0 to LikeDislikeExclusions = 149. LootTableIndex
    /// depends on some of these positions, so any member inserted or removed above
    /// GoodStorePrefVoide (112) changes values that LootTableIndex relies on.
    /// </summary>
    public enum LootTableIDLookup
    {
        Apple_Tree,
        Pig_Death,
        Strawberry_Bush,
        Herb_pickup,
        Nightberry_Bush,
        Sheep_Death,
        Sheep_Shear,
        Blueberry_Bush,
        Mushroom_Patch,
        GoodStoreNPC_Vale,
        Apothecary,
        Jeremies_Irons_Blacksmith,
        CopperMining,
        Tin_Mining,
        Goods_Market_Vale,
        Pear_Tree,
        Rotten_Fruit,
        ChickenDeath,
        TraderLootVale,
        HGRangedDeath,
        Gooseberry_Bush,
        GoodStoreNPC_PH,
        BlacksmithPH,
        ApothPH,
        HobMeleeDeath,
        WantedItemsTestList,
        MinigameSqueal,
        LuminiumMining,
        Plum_Tree,
        Pork_Tree,
        ShopTirNaNog,
        MinigameSquealT2,
        MinigameSquealT3,
        MinigameSquealT4,
        MinigameSquealT5,
        Goods_Market_Summerdown,
        GoodStorePrefVale,
        GoodStorePrefSummerdown,
        GnomeGSPref,
        FairyGSPref,
        LostItems,
        Pies,
        Jam,
        GoodstoreNPC_MF,
        BlacksmithMF,
        ApothMF,
        ZincMining,
        GoodStorePrefMellowfields,
        Goods_Market_Mellowfield,
        GatherVale,
        GatherSummerdown,
        GatherMellowfield,
        TraderLootSummerdown,
        TraderLootMellowfields,
        ExtraProverbs,
        BakedRecipes,
        FamilySecretRecipes,
        TraderLootRecipes,
        LoveGifts,
        PrologueLoottable,
        ApothBuyShopVale,
        GatherEvergreen,
        ApothBuyShopPoppyhill,
        ApothBuyShopMellow,
        TraderLootApothItems,
        ApothStockItems,
        ExcludeFromWanted,
        ShadderMining,
        Dusk_Cherry_Bush,
        ShopEvergreen,
        NoDuplicatesSoldItems,
        The_Silver_Nox,
        GoodStorePrefEvergreen,
        Grape_bush,
        EvergreenLoot,
        TirNaNogLoot,
        ElderberryBush,
        FreylBoon3ExcludedCrops,
        IronMining,
        GoodstorePrefWoemarsh,
        /// <summary>
        /// The stock tables come in contiguous runs of five: Default, then 01 to 04. For example,
        /// GoodStoreStockDefault is 80 and GoodStoreStock04 is 84, so tier n of a run is its
        /// Default value plus n.
        /// </summary>
        GoodStoreStockDefault,
        GoodStoreStock01,
        GoodStoreStock02,
        GoodStoreStock03,
        GoodStoreStock04,
        BlacksmithStockDefaultVale,
        BlacksmithStock01Vale,
        BlacksmithStock02Vale,
        BlacksmithStock03Vale,
        BlacksmithStock04Vale,
        ApothStockDefault,
        ApothStock01,
        ApothStock02,
        ApothStock03,
        ApothStock04,
        BlacksmithStockDefaultPoppyhill,
        BlacksmithStock01Poppyhill,
        BlacksmithStock02Poppyhill,
        BlacksmithStock03Poppyhill,
        BlacksmithStock04Poppyhill,
        BlacksmithStockDefaultMellowfield,
        BlacksmithStock01Mellowfield,
        BlacksmithStock02Mellowfield,
        BlacksmithStock03Mellowfield,
        BlacksmithStock04Mellowfield,
        BlacksmithStockDefaultWoemarsh,
        BlacksmithStock01Woemarsh,
        BlacksmithStock02Woemarsh,
        BlacksmithStock03Woemarsh,
        BlacksmithStock04Woemarsh,
        FaeMarketTNN,
        HyaliteMining,
        GoodStorePrefVoide,
        Veill_Bush,
        Crystal_Beans,
        TraderLootWoemarsh,
        TraderLootCombat,
        GatherWoemarsh,
        GatherVoide,
        GatherTirNaNog,
        /// <summary>
        /// The dig tables come in Common, Uncommon, Rare triples starting at DigTinCommon = 120.
        /// Within each ore the Rare entry is the Common entry plus 2; for example, DigIronCommon is
        /// 129 and DigIronRare is 131.
        /// </summary>
        DigTinCommon,
        DigTinUncommon,
        DigTinRare,
        DigZincCommon,
        DigZincUncommon,
        DigZincRare,
        DigCopperCommon,
        DigCopperUncommon,
        DigCopperRare,
        DigIronCommon,
        DigIronUncommon,
        DigIronRare,
        DigLuminiumCommon,
        DigLuminiumUncommon,
        DigLuminiumRare,
        DigShadderwrythCommon,
        DigShadderwrythUncommon,
        DigShadderwrythRare,
        DigAbysstoneCommon,
        DigAbysstoneUncommon,
        DigAbysstoneRare,
        DigHyaliteCommon,
        DigHyaliteUncommon,
        DigHyaliteRare,    
        BarleycornNormal,
        BarleycornShot,
        BlacksmithWM,
        FaeItems,
        GoodStoreNPC_WM,
        LikeDislikeExclusions,
    }

    /// <summary>
    /// Each value equals the position of a store-preference entry in LootTableIDLookup: VALE 36 is
    /// GoodStorePrefVale, SUMMERDOWN 37 is GoodStorePrefSummerdown, GNOME 38 is GnomeGSPref, FAIRY
    /// 39 is FairyGSPref, MELLOWFIELDS 47 is GoodStorePrefMellowfields, EVERGREEN 72 is
    /// GoodStorePrefEvergreen, WOEMARSH 79 is GoodstorePrefWoemarsh and VOIDE 112 is
    /// GoodStorePrefVoide. The numbers are fixed literals, so they keep this match only while that
    /// enum's order stays the same.
    /// </summary>
    public enum LootTableIndex : int
    {
        VALE = 36,
        SUMMERDOWN = 37,
        GNOME = 38,
        FAIRY = 39,
        MELLOWFIELDS = 47,
        EVERGREEN = 72,
        WOEMARSH = 79,
        VOIDE = 112
    }

    /// <summary>
    /// Berries through Mining take 0 to 6, so MAX = 7 equals the number of real categories.
    /// </summary>
    public enum LootTableType
    {
        Berries,
        Fruit,
        Growable,
        Crop,
        Monster,
        Other,
        Mining,
        MAX
    }

    public enum MailType
    {
        Birth,
        Death,
        Info,
        Reward,
        Developer,
        Shop,
        Gift
    }

    /// <summary>
    /// NONE is 0 and is the default value.
    /// </summary>
    public enum MappingLookup
    {
        NONE,
        GAME_UP,
        GAME_DOWN,
        GAME_LEFT,
        GAME_RIGHT,
        GAME_INTERACT,
        GAME_ACTION,
        GAME_ALT_USE,
        GAME_DISCARD_NOT_USED,
        GAME_DISMOUNT,
        GAME_STATUS,
        GAME_INVENTORY,
        GAME_SKILLS,
        GAME_MAP,
        GAME_CALENDAR,
        GAME_SPEED_CHANGE,
        /// <summary>
        /// HOTBAR_1 through HOTBAR_10 are contiguous at 16 to 25, so slot n is HOTBAR_1 + (n - 1).
        /// For example, slot 4 gives 16 + 3 = 19, which is HOTBAR_4.
        /// </summary>
        HOTBAR_1,
        HOTBAR_2,
        HOTBAR_3,
        HOTBAR_4,
        HOTBAR_5,
        HOTBAR_6,
        HOTBAR_7,
        HOTBAR_8,
        HOTBAR_9,
        HOTBAR_10,
        GAME_PLAYER_INFO,
        GAME_THATTERWAY,
        GAME_BUBBLEHELP,
        GAME_PAUSE,
        GAME_BUG_REPORT,
        UI_UP,
        UI_DOWN,
        UI_LEFT,
        UI_RIGHT,
        UI_ACCEPT,
        UI_ALT,
        UI_ALT2,
        UI_CANCEL,
        UI_HELP,
        UI_TAB_PREV,
        UI_TAB_NEXT,
        UI_SECONDARYTAB_PREV,
        UI_SECONDARYTAB_NEXT,
        UI_SCROLL_UP,
        UI_SCROLL_DOWN,
        COMBAT_UP,
        COMBAT_DOWN,
        COMBAT_ENEMY_LEFT,
        COMBAT_ENEMY_TOP,
        COMBAT_ENEMY_BOTTOM,
        COMBAT_BOW,
        COMBAT_ITEM,
        COMBAT_EFFIGY,
        COMBAT_BLOCK,
        COMBAT_TOGGLE_WEAPON,
        /// <summary>
        /// Declaring these four on one line does not change their numbering: they follow
        /// COMBAT_TOGGLE_WEAPON = 55 as 56 to 59.
        /// </summary>
        GAME_ZOOM_IN, GAME_ZOOM_OUT, MENU_ZOOMIN, MENU_ZOOMOUT
    }

    public enum MenuActionType
    {
        RETURN_TO_TITLE,
        LOAD_SAVE,
        INTRO_SCREEN,
        START_NEW_GAME
    }

    public enum MinigameMode
    {
        NONE,
        ThrowingGame
    }

    /// <summary>
    /// The values rise from Bad = 0 to Excellent = 3, so an ordered comparison such as mood &gt;=
    /// Good matches Good and Excellent.
    /// </summary>
    public enum Mood
    {
        Bad,
        Neutral,
        Good,
        Excellent
    }

    public enum MouseAction
    {
        LEFT,
        RIGHT,
    }

    public enum MultiSelectionContents
    {
        GAMEOBJECTS,
        TILES,
        BOTH
    }

    public enum MusicPlayingType
    {
        None,
        Lute,
        LuteSleep
    }

    /// <summary>
    /// Declared internal, so this enum is visible only inside its own assembly, unlike the public
    /// enums around it.
    /// </summary>
    internal enum NPCConversationSubject
    {
        Greeting,
        Farewell,
        Raining,
        Snow,
        Wind,
        Fog,
        NiceWeather,
        MarketDay,
        GoddessDay,
        Ramblings
    }

    /// <summary>
    /// Explicit and implicit values are mixed here. Truffles = 1 and Sniff = 3 start the implicit
    /// run, which continues from 4 up to Misty = 58. HogBlue and HogOrange later fill the two
    /// unused numbers. The result is that 0 to 59 are each used exactly once.
    /// </summary>
    public enum NPCLookup
    {
        Truffles = 1,
        Sniff = 3,
        Scratch,
        Uncle_Bill,
        Butterscotch,
        Toby_Jugg,
        Melanie_Jugg,
        Icabod_Moon,
        Jeremie_Smith,
        Geoffrey_Black,
        Pat_Cowe,
        Tom_Cowe,
        Milly_Cowe,
        Billy_Cowe,
        Pappy_Cowe,
        Isiah_Green,
        Theresa_Green,
        Arthur_Brown,
        Theresa_Brown,
        Ash_Brown,
        Ignatius_Kettle,
        Holly_Kettle,
        Copper_Kettle,
        Edward_Teapott,
        Edna_Teapott,
        Clay_Teapott,
        AnimalChicken,
        Hazel_Nutt,
        Herbert_Lemon,
        Old_Jacob,
        Ginger_Nutt,
        Mother_Hubbard,
        John_Bows,
        Lucy_Arrows,
        Lemmy_Sipp,
        Boots_Winters,
        Worzel_Scrumpy,
        Betty_Scrumpy,
        Jed_Scrumpy,
        Ned_Scrumpy,
        Twig,
        Sibling,
        Fairweather,
        Mother_Clucker,
        Eggbert,
        Pigmalion,
        Cow_Cowe,
        Gregory_Peck,
        Ken_Tucky,
        Curtains,
        Maddie,
        Fable,
        Fable_Too,
        Fable_Free,
        Pearl,
        Ginger,
        Misty,
        /// <summary>
        /// Explicit values ignore declaration order: these two members sit after Misty but take 0
        /// and 2, below Truffles. Because HogBlue is 0, default(NPCLookup) is HogBlue.
        /// </summary>
        HogBlue = 0,
        HogOrange = 2,
        /// <summary>
        /// 59 is one above Misty's 58, so no number is skipped or repeated. The implicit run
        /// restarts from here, and the next member is 60.
        /// </summary>
        CreatureDummy = 59,
        Harry_Buckle,
        Saul_Buckle,
        Rock_Salt,
        Celia_Salt,
        Roman_Salt,
        Peter_Pepper,
        Belle_Pepper,
        Carolina_Pepper,
        Rosie_Crust,
        Finn_Crust,
        Herbie_Weed,
        Ivy_Weed,
        Hannah_Hammer,
        Nerys_Nail,
        Edward_Wood,
        Daisy_Wood,
        Poppy_Seed,
        Kane_Hines,
        Roger_Readily,
        Moon,
        Rose_Thorn,
        Jogon,
        Gnome_Edmunds,
        Peg,
        Pixie_Lottery,
        Priest,
        Veg_Rarney,
        Ken_Tiller,
        Rhubarb,
        Carrot,
        Mo_Lawn,
        Greene_Lawn,
        Goldie_Lawn,
        Dick_Turnip,
        Kat_Turnip,
        Luca_Turnip,
        Thomas_Steel,
        Star_Sapphire,
        Rake_Grassbeard,
        Sprouts_Onions,
        Steef_Jaxon,
        Eun_Livingstun,
        Dee_Spencer,
        Papa_Russ_Ebers,
        Marshtyt,
        Frogg_the_Hermit,
        Bo,
        Peep,
        Daddy_Long_Legs,
        The_Healer,
        Pott,
        Bumbabloopfnoop,
        Sausage,
        Petyr_the_Pan,
        Fillifryth,
        Tinker,
        Firefox,
        Wright,
        Healer,
        Merchant,
        Chicken1,
        Chicken2,
        Chicken3,
        Chicken4,
        Chicken5,
        Chicken6,
        Chicken7,
        Chicken8,
        Chicken9,
        Paige_Turner,
        Mason_Maker,
        Gage_Maker,
        Ava_Gander,
        Goose_Gander,
        Sal_Loon,
        Raven_Loon,
        Sage_Onion,
        Pearl_Onion,
        Charlotte_Onion,
        Lewis_Flushing,
        Mrs_Foster,
        Dandy_Leon,
        Witch_Hunter,
        Ghost_Trader,
        MonsterShadow,
        TalkingHeads
    }

    /// <summary>
    /// UNKNOWN is 0, so an unset reaction reads as UNKNOWN rather than LIKE or DISLIKE.
    /// </summary>
    public enum NPCReaction
    {
        UNKNOWN,
        LIKE,
        DISLIKE
    }

    /// <summary>
    /// Numbering starts at 1, so the values run from 1 to 9 and 0 has no name. A zero-initialized
    /// field matches no listed override, and Enum.IsDefined returns false for it.
    /// </summary>
    public enum NPCRoutineOverride : int
    {
        LucyArrowsHenge = 1,
        AshButterfly,
        HerbertSleeping,
        SiblingNorthGate,
        UncleFestival,
        ReturnFromGather,
        PottIntro,
        MoonRangedTutorial,
        IcabodGSExperience
    }

    public enum NPCTrait
    {
        Tough,
        Friendly,
        Brave,
        Phobia_Bee,
        Cowardly,
        Charming,
        Cunning,
        Allergic,
        Ugly,
        Unfriendly,
        Stupid,
        Shy,
        Prude,
        Animal_Lover,
        Adventurous,
        Randy,
        Weakminded,
        Intelligent,
        Animal_Hater,
        Weak,
        Phobia_Poo,
        Phobia_Pigs,
        Narcoleptic,
        Allergy_Milk,
        Paranoid,
        Insomniac,
        Phobia_Chicken,
        Phobia_Cat,
        Phobia_Dog
    }

    public enum NavTestActorEdit
    {
        None,
        StartLoc,
        EndLoc
    }

    /// <summary>
    /// Being a struct, assigning or passing this copies both ints, and an uninitialized instance
    /// has SimID and HouseID both 0.
    /// </summary>
    public struct NewSimCreatedEvent
    {
        public int SimID;
        public int HouseID;
    }

    /// <summary>
    /// FreeHand through Select take 0 to 6, so MAX = 7 equals the number of drawing modes before
    /// it.
    /// </summary>
    public enum PaintDrawingType
    {
        FreeHand,
        Rectangle,
        Brush,
        Fill,
        Stamp,
        RandomStamp,
        Select,
        MAX
    }

    public enum PatientType
    {
        MALADY,
        SYMPTOM,
        SHELF,
        CRAFT
    }

    public enum PetActivityType
    {
        InterestPoint,
        ScareAnimal,
        TempSleep,
        Idle,
        ChaseAnimal,
        WatchFish
    }

    /// <summary>
    /// Unknown is last at 3, so the default value is Common, not Unknown.
    /// </summary>
    public enum PickupRarity
    {
        Common,
        Rare,
        Legendary,
        Unknown
    }

    public enum PlayGameType
    {
        SquealOrNoSqueal
    }

    public enum PlayerChoice : int
    {
        AnimalRacing,
        BuyItem,
        ThrowingMinigame,
        AnimalRacingPlayer,
        BuyShop,
        AcceptOrder,
        AcceptTrade,
        Divorce,
        BlessWater,
    }

    /// <summary>
    /// None is 0, so an unset letter type reads as None.
    /// </summary>
    public enum PlayerLetterType : int
    {
        None,
        TwigIntroPrologue,
        LucyPrologue,
        TwigPrologue,
        AshPrologue,
        SiblingY5,
        Jacob,
        Fairweather,
        BakeOffInvite,
        BakeOffResults,
        FishingCompInvite,
        FishingCompResults,
        FlowerShowInvite,
        FlowerShowResults,
        VegetableShowInvite,
        VegetableShowResults,
        MissingTask1,
        MissingTask2,
        MissingTask3,
        UnclePast,
        ShopTinkerApoth,
        ShopTinkerGoodStore,
        ShopTinkerBlacksmith,
        NPCSTORY_JohnBows_1,
        NPCSTORY_MelanieJugg_1,
        IcabodGoodStore,
        EndOfYear,
        TinkerShopBuy,
        NPCSTORY_Icabod
    }

    /// <summary>
    /// NONE is 2, after the two corners, so a zero-initialized value is BOTTOM_LEFT.
    /// </summary>
    public enum PortalExtras
    {
        BOTTOM_LEFT,
        BOTTOM_RIGHT, 
        NONE
    }

    public enum PowderMaterial
    {
        Flower1,
        Flower2,
        Herb1,
        Herb2,
        Monster1,
        Monster2,
    }

    public enum RaceState
    {
        START,
        DURING,
        FINISH,
        INACTIVE
    }

    /// <summary>
    /// Each member is a single bit (1, 2, 4, 8), so they combine with |. For example, FIRST | THIRD
    /// is 5, and (mask &amp; THIRD) != 0 tests for one bit. The enum has no Flags attribute, so
    /// ToString on a combined value such as 5 returns the digits rather than member names.
    /// </summary>
    public enum RatingInfoMask
    {
        NONE = 0,
        FIRST = 1 << 0,
        SECOND = 1 << 1,
        THIRD = 1 << 2,
        FOURTH = 1 << 3,
    }

    public enum ReactionTrigger
    {
        HIT_SIM,
        HIT_ME,
        POOP,
        FART
    }

    public enum RegionActiveConditionType
    {
        None,
        PigAuctionActive,
        GhostTraderVisible
    }

    /// <summary>
    /// VOIDE = 9 is the same value implicit numbering would give after BRIAR = 8. NONE follows at
    /// 10, HUB at 11, and the three members on the last line at 12 to 14. default(RegionRep) is
    /// VALE, not NONE.
    /// </summary>
    public enum RegionRep
    {
        VALE,
        SUMMERDOWN,
        MELLOWFIELDS,
        WOEMARSH,
        DEEPSTONE,
        PINEHAVEN,
        TIRNANOG,
        EVERGREEN,
        BRIAR,
        VOIDE = 9,
        NONE,
        HUB,
        BurningWood, Quill, Rivermoor
    }

    public enum RegionThrowItemInWaterSpecialCondition
    {
        None,
        ChickenNearby,
        IsNight
    }

    public enum RegionTriggerConditionType
    {
        None,
        PlayLute,
        PourPrankLiquid,
        RideLaxativeSheep,
        PlaySquealOrNoSqueal,
        ExitToiletWithFlatulence,
        ThrowItemInWater,
        PigRiderOrFollower,
        ReleaseSilverSkipper        
    }

    /// <summary>
    /// NONE is 2, between the unlock kinds and the perk names. The perk names on the last line
    /// therefore run from ACCEPT_ANYTHING = 3 to WINDOW_SHOPPER = 15, and default(RepUpgradeType)
    /// is REGION_UNLOCK.
    /// </summary>
    public enum RepUpgradeType
    {
        REGION_UNLOCK,
        PERK_UNLOCKED,
        NONE,
        ACCEPT_ANYTHING, ANIMAL_BUYER, BARTER_CHANCE, HIGHER_RATED_PREF, HOURLY_CUSTOMER, ORDER_RATING, PATIENCE_MODIFIER, PREFERRED_TYPE, PRICE_SATISFACTION_AMOUNT, PRICE_SATISFACTION_REP, SHELF_BROWSER, TRADEIN, WINDOW_SHOPPER
    }

    public enum ResourceType
    {
        FishFrenzy,
        MushroomSporing,
        FlowerBloom,
        OreRush,
        InsectSwarm
    }

    public enum RewardType
    {
        Money,
        Friendship,
        FriendshipHome,
        Item,
        FaeMoney,
        FamilySecretCode,
        /// <summary>
        /// This member keeps value 6. Removing it would move MoneyPerStarRating from 7 to 6 and
        /// shift every later reward with it.
        /// </summary>
        AddTaskGiverBuff_DEPRECATED,
        MoneyPerStarRating,
        EventGameModifier,
        Book,
        MoneyScaledByUnknownGiftedItems,
    }

    /// <summary>
    /// Columns are ordered from Ecstatic = 0 to Fuming = 8. Base = 4 is the middle, with MinNeutral
    /// = 3 and MaxNeutral = 5 on either side, so Ecstatic and Fuming each sit four steps from Base.
    /// </summary>
    internal enum SatisfactionColumn
    {
        Ecstatic,
        VeryPleased,
        Pleased,
        MinNeutral,
        Base,
        MaxNeutral,
        Unhappy,
        VeryUnhappy,
        Fuming
    }

    /// <summary>
    /// The stages are numbered 0 to 18 in declaration order, ending with IDLE_STATE = 18. A
    /// zero-initialized value is AWAITING_FIRST_LINES.
    /// </summary>
    public enum ScriptProgress : int
    {
        AWAITING_FIRST_LINES,
        AWAITING_EXTRA,
        AWAITING_CONTRACT,
        SIGNING_CONTRACT,
        AWAITING_SECOND_LINES,
        SANDBOX_FIRST_LINES,
        AWAITING_SANDBOX_TALK_END,
        AWAITING_SANDBOX_CHOICE,
        SANDBOX_FORCED_LEAVE,
        END_OF_YEAR,
        AWAITING_EOY_TALK_END,
        END_OF_YEAR_SUMMARY,
        END_OF_YEAR_CONCLUSION,
        SUCCESSOR_INTRO,
        AWAITING_SUCCESSOR_TALK_END,
        SUCCESSOR_CHOICE,
        SUCCESSOR_CONCLUSION,
        SUCCESSOR_CUTSCENE_END,
        IDLE_STATE
    }

    public enum ScriptedActionType
    {
        SAY_LINE,
        CLEAR_LINES,
        ADD_EVENT,
        ADD_TASK,    
        CHANGE_MONEY,
        TAKE_ITEM,
        GIVE_ITEM,
        ADD_SEQUENCE_TASK,
        COMPLETE_SEQUENCE_TASK,
        CHANGE_EXIT_STATE,
        COMPLETE_TASK,
        SET_APPRENTICE,
        UNLOCK,
        GRANT_ABILITY,
        SET_TASK_LEVEL,
        AUTO_TALK,
        NOTICEBOARD_NOTE,
        ADD_LETTER,
        NPC_OVERRIDE,
        REMOVE_SEQUENCE_TASK,
        GIVE_LETTER,
        REMOVE_NOTE,
        GIVE_CODE,
        UPDATE_TASK,
        /// <summary>
        /// MAX is 24, but REMOVE_TASK, START_SEQUENCE and STOP_SEQUENCE follow it as 25, 26 and 27.
        /// MAX is therefore not the total member count.
        /// </summary>
        MAX,
        REMOVE_TASK, START_SEQUENCE, STOP_SEQUENCE
    }

    public enum ScriptedBehaviours
    {
        None,
        Pott,
        OnDate,
        BlacksmithCustomer,
        BlacksmithCustomerSharpener,
        BlacksmithCustomerBrowser,
        BlacksmithCustomerCollector,
        ApothecaryPatient,
        GoodStoreCustomer,
        GoodStoreWindowShopper,
        GoodStoreAnimalBrowser,
        ShopTradeIn,
        GoodStoreAnimalBuyer,
        InnCustomer,
        GoodMarketShopper,
        GoodMarketSeller,
        DruidaWanderer,
        StallShopper,
        Entertainment,
        MarriageStroll, 
        RacingBookie,
        MummerExtra,
        Shopkeeper,
        LeaveLevelTest,
        BlacksmithWorker,
        BlacksmithCrafter,
        CureCrafter,
        GoodstoreWorker,
        MinigameOwner,
        PigRacingWatcher, 
        
        /// <summary>
        /// The blank line above does not affect numbering: PigRacingWatcher is 29 and
        /// DruidaCelebrator is 30.
        /// </summary>
        DruidaCelebrator,
        ScriptedTrader,
        AuctionShopper,
        Auctioneer,
        ScriptedUncle,
        ScriptedSibling,
        Fairweather,
        Boar,
        RacingAnimal,
        Scripted,
        ScriptedCanTalk,
        JogonCombatIntro,
        Grandmaster,
        MissingChicken,
        GrandmasterCutscene,
        Stork,
        SiblingStonecrown
    }

    public enum ScriptedConditionType
    {
        PERSON_TALKED,
        HAS_ITEM,      
        IS_DAY,
        CHARACTER_GIFTED,
        DETECTED_EVENT,
        IS_SANDBOX,
        READ_LETTER,
        THING_TO_SAY,
        PERSON_FRIENDSHIP,
        IS_LEVEL,
        IS_FREEMOVE,
        /// <summary>
        /// MAX is 11, and SEQUENCE_COMPLETED and TASK_COMPLETED follow it as 12 and 13. Values
        /// above MAX are still valid members.
        /// </summary>
        MAX,
        SEQUENCE_COMPLETED, TASK_COMPLETED
    }

    public enum ScriptedEventType
    {
        BloodMoon,
        Eclipse,
        FredBarleycorn,
        SpiritWalk
    }
}
