/*
 * Enumerates customer kinds, shop kinds, shop specialisations and the perks a shop can have. Each
 * member's value is its implicit position, so reordering or inserting changes the numbers of all
 * later members. ShopPerk groups its members by a prefix for each shop kind: the GS, BS and AP
 * blocks share one layout, and a set of five specialisation perks follows for each.
 */
namespace TopDownEditor
{


    /// <summary>
    /// Shoppers (customers) will behave in a different way depending on the
    /// shop and the current state of the level
    /// </summary>
    public enum ShopperType
    {
        /// <summary>
        /// Patient is 0, the value an unassigned ShopperType holds.
        /// </summary>
        Patient,            // anyone that isnt covered by a specialisation
        BS_Browser,
        BS_Order,
        GS_Browser,
        GS_WindowShopper,   // goods store - just looking around
        GS_AnimalShopper,   // goods store - looking to take Pudding
        GS_TradeIn,
        TavernGoer
    }

    public enum ShopType
    {
        Blacksmith,
        Apothecary,
        Inn,
        GoodsStore,
        /// <summary>
        /// ANY is 4 and comes after the four concrete shop kinds, so counting from 0 up to but not
        /// including ANY visits only real shops.
        /// </summary>
        ANY
    }

    public enum ShopSpecialisation
    {
        /// <summary>
        /// None is 0; this enum does not itself tie a specialisation to a shop kind, though the
        /// names match the ShopPerk specialisation blocks.
        /// </summary>
        None,
        Fishmonger,
        Bakery,
        Greengrocer,
        Herbalist,
        ExoticCures,
        PotionShop,
        WeaponsStore,
        ToolShop,
        JewelryStore
    }

    public enum ShopPerk
    {
        // goods store
        GS_Stock01,
        GS_Stock02,
        GS_Stock03,
        GS_Stock04,
        GS_StockQuality01,
        GS_StockQuality02,
        GS_StockQuality03,
        GS_DeliveryTime01,
        GS_DeliveryTime02,
        GS_Staff01,
        GS_Staff02,
        GS_Staff03,
        GS_CustomerExp01,
        GS_CustomerExp02,
        GS_CustomerExp03,
        GS_WindowShopper,
        GS_PeoplePerson,
        GS_Merchant01,
        GS_Merchant02,
        GS_Morale01,
        GS_Morale02,
        GS_VendiVidiVici01,
        GS_VendiVidiVici02,
        GS_VendiVidiVici03,

        // blacksmith
        BS_Stock01,
        BS_Stock02,
        BS_Stock03,
        BS_Stock04,
        BS_StockQuality01,
        BS_StockQuality02,
        BS_StockQuality03,
        BS_DeliveryTime01,
        BS_DeliveryTime02,
        BS_Staff01,
        BS_Staff02,
        BS_Staff03,
        BS_CustomerExp01,
        BS_CustomerExp02,
        BS_CustomerExp03,
        BS_ManicMiner,
        BS_PeoplePerson,
        BS_Merchant01,
        BS_Merchant02,
        BS_Morale01,
        BS_Morale02,
        BS_LodeOfStuff01,
        BS_LodeOfStuff02,
        BS_LodeOfStuff03,

        // apothecary
        AP_Stock01,
        AP_Stock02,
        AP_Stock03,
        AP_Stock04,
        AP_StockQuality01,
        AP_StockQuality02,
        AP_StockQuality03,
        AP_DeliveryTime01,
        AP_DeliveryTime02,
        AP_Staff01,
        AP_Staff02,
        AP_Staff03,
        AP_CustomerExp01,
        AP_CustomerExp02,
        AP_CustomerExp03,
        AP_SaltySellers,
        AP_PeoplePerson,
        AP_Merchant01,
        AP_Merchant02,
        AP_Morale01,
        AP_Morale02,
        AP_RootExtraction01,
        AP_RootExtraction02,
        AP_RootExtraction03,

        // goods store specialisations
        GS_Fishmonger_SmallFry01,
        GS_Fishmonger_SmallFry02,
        GS_Fishmonger_RiverMaster,
        GS_Fishmonger_CatchOfTheDay,
        GS_Fishmonger_Perk5,
        GS_Bakery_BakerDozen01,
        GS_Bakery_BakerDozen02,
        GS_Bakery_AromaMaster,
        GS_Bakery_FreshBread,
        GS_Bakery_Perk5,
        GS_Greengrocer_QualityGoods01,
        GS_Greengrocer_QualityGoods02,
        GS_Greengrocer_SocialMaster,
        GS_Greengrocer_FreshProduce,
        GS_Greengrocer_Perk5,

        // apothecary specialisations
        AP_Herbalist_Botanist01,
        AP_Herbalist_Botanist02,
        AP_Herbalist_HerbMaster,
        AP_Herbalist_NaturesOffering,
        AP_Herbalist_Perk5,
        AP_Exotic_EveningHunt01,
        AP_Exotic_EveningHunt02,
        AP_Exotic_BeastMaster,
        AP_Exotic_Immunity,
        AP_Exotic_Perk5,
        AP_Potion_Preparation01,
        AP_Potion_Preparation02,
        AP_Potion_PotionMaster,
        AP_Potion_PotionAging,
        AP_Potion_Perk5,

        // blacksmith specialisations
        BS_Weapons_MuscleMemory01,
        BS_Weapons_MuscleMemory02,
        BS_Weapons_WeaponsMaster,
        BS_Weapons_WeaponsExpert,
        BS_Weapons_Perk5,
        BS_Tool_Perk1,
        BS_Tool_Perk2,
        BS_Tool_ToolsMaster,
        BS_Tool_ToolsExpert,
        BS_Tool_Perk5,
        BS_Jewelry_PrecisionWork01,
        BS_Jewelry_PrecisionWork02,
        BS_Jewelry_CharmMaster,
        BS_Jewelry_CharmExpert,
        BS_Jewelry_Perk5,
        /// <summary>
        /// PeoplePerson (117) and TipSpecialisation (118) sit outside every prefix block and are
        /// separate values from GS_PeoplePerson, BS_PeoplePerson and AP_PeoplePerson.
        /// </summary>
        PeoplePerson, TipSpecialisation
    }

}
