/*
 * Picks which shop perks a shop may offer, and stores each perk's cost and its unlock
 * prerequisite. GetPossibleShopPerks looks at the shop's specialisation, or else its base shop
 * type, and returns one of the static perk lists. ShopPerkCost and UnlockRequirements are keyed by
 * the same ShopPerk values as those lists. Each list returned is the shared static instance, not a
 * copy, so every caller sees the same object. All tables are built once, when the class is first
 * used, and nothing here changes them afterwards.
 */
using System.Collections.Generic;


namespace TopDownEditor
{    
    /// <summary>
    /// Static lookup class with no instance state; its readonly fields are filled by collection
    /// initializers when the type is initialised.
    /// </summary>
    public static class ShopPerkData
    {
        /// <summary>
        /// Works out from the shop itself whether the specialised or the base perk set applies,
        /// then delegates to the two-argument overload.
        /// </summary>
        public static List<ShopPerk> GetPossibleShopPerks(Shop shop)
        {
            // A shop counts as specialised whenever GetSpecialisation returns anything other than
            // ShopSpecialisation.None; the overload then switches on that same value again.
            bool specialisation = shop.GetSpecialisation() != ShopSpecialisation.None;
            return GetPossibleShopPerks(shop, specialisation);
        }

        /// <summary>
        /// Returns the perk list for the shop, picked either by specialisation or by base shop
        /// type, as the flag says. The flag is not checked against the shop: if it is true for a
        /// shop whose specialisation is None, the specialisation switch falls to its default and an
        /// empty list comes back. If it is false for a specialised shop, the base type's list is
        /// returned. The result is the shared static list, so adding or removing items through it
        /// changes the table for every later call.
        /// </summary>
        public static List<ShopPerk> GetPossibleShopPerks(Shop shop, bool specialisation)
        {
            // Starts as null and stays null only when the base-type switch below finds no matching
            // case.
            List<ShopPerk> shopPerks = null;

            // Specialised path: each specialisation maps to its own five-perk list, for example
            // ShopSpecialisation.Bakery to BakeryPerks.
            if (specialisation)
            {
                // GetSpecialisation is called a second time here rather than reusing a value, so
                // the shop's answer must not change between the two calls in the one-argument
                // overload.
                switch (shop.GetSpecialisation())
                {
                    case ShopSpecialisation.Bakery:
                        shopPerks = BakeryPerks;
                        break;
                    case ShopSpecialisation.ExoticCures:
                        shopPerks = ExoticPerks;
                        break;
                    case ShopSpecialisation.Fishmonger:
                        shopPerks = FishmongerPerks;
                        break;
                    case ShopSpecialisation.Greengrocer:
                        shopPerks = GreengrocerPerks;
                        break;
                    case ShopSpecialisation.Herbalist:
                        shopPerks = HerbalistPerks;
                        break;
                    case ShopSpecialisation.JewelryStore:
                        shopPerks = JewelryPerks;
                        break;
                    case ShopSpecialisation.PotionShop:
                        shopPerks = PotionPerks;
                        break;
                    case ShopSpecialisation.ToolShop:
                        shopPerks = ToolPerks;
                        break;
                    case ShopSpecialisation.WeaponsStore:
                        shopPerks = WeaponPerks;
                        break;
                    // Any other specialisation value, None included, gets a fresh empty list. That
                    // list is new on every call and is not one of the shared tables.
                    default:
                        shopPerks = new List<ShopPerk>();
                        break;
                }
            }
            else
            {
                // Base path: a shop with no specialisation is matched on its typeOfShop field and
                // gets that type's 24-perk list.
                switch (shop.typeOfShop)
                {
                    case ShopType.GoodsStore:
                        shopPerks = GoodStorePerks;
                        break;
                    case ShopType.Apothecary:
                        shopPerks = ApothPerks;
                        break;
                    case ShopType.Blacksmith:
                        shopPerks = BlacksmithPerks;
                        break;
                    // An unlisted ShopType leaves shopPerks null, so callers on this path must
                    // handle a null result as well as a list.
                    default:
                        break;
                }
            }

            // Returns either a shared static list, a new empty list, or null, depending on which
            // branch ran.
            return shopPerks;
        }

        /// <summary>
        /// Point cost of each perk. Indexing this dictionary with a perk that has no entry throws
        /// KeyNotFoundException. Every perk in the lists below has an entry. The collection
        /// initializer calls Add, so a duplicate key would throw while the type is initialised.
        /// Base perks climb 1, 1, 3, 5 along the Stock chain, so reaching GS_Stock04 through
        /// GS_Stock01, 02 and 03 costs 1 + 1 + 3 + 5 = 10. Each specialisation's five perks cost 1,
        /// 3, 2, 2, 5, which is 13 for the full set.
        /// </summary>
        public static readonly Dictionary<ShopPerk, int> ShopPerkCost = new Dictionary<ShopPerk, int>
        {
            /* Goods Shop Perks */
            { ShopPerk.GS_Stock01, 1 },
            { ShopPerk.GS_Stock02, 1 },
            { ShopPerk.GS_Stock03, 3 },
            { ShopPerk.GS_Stock04, 5 },
            { ShopPerk.GS_StockQuality01, 1 },
            { ShopPerk.GS_StockQuality02, 3 },
            { ShopPerk.GS_StockQuality03, 5 },
            { ShopPerk.GS_DeliveryTime01, 3 },
            { ShopPerk.GS_DeliveryTime02, 5 },
            { ShopPerk.GS_Staff01, 1 },
            { ShopPerk.GS_Staff02, 3 },
            { ShopPerk.GS_Staff03, 5 },
            { ShopPerk.GS_CustomerExp01, 1 },
            { ShopPerk.GS_CustomerExp02, 3 },
            { ShopPerk.GS_CustomerExp03, 5 },
            { ShopPerk.GS_WindowShopper, 1 },
            { ShopPerk.GS_PeoplePerson, 1 },
            { ShopPerk.GS_Merchant01, 3 },
            { ShopPerk.GS_Merchant02, 3 },
            { ShopPerk.GS_Morale01, 3 },
            { ShopPerk.GS_Morale02, 3 },
            { ShopPerk.GS_VendiVidiVici01, 1 },
            { ShopPerk.GS_VendiVidiVici02, 3 },
            { ShopPerk.GS_VendiVidiVici03, 3 },

            /* Blacksmith Perks */
            { ShopPerk.BS_Stock01, 1 },
            { ShopPerk.BS_Stock02, 1 },
            { ShopPerk.BS_Stock03, 3 },
            { ShopPerk.BS_Stock04, 5 },
            { ShopPerk.BS_StockQuality01, 1 },
            { ShopPerk.BS_StockQuality02, 3 },
            { ShopPerk.BS_StockQuality03, 5 },
            { ShopPerk.BS_DeliveryTime01, 3 },
            { ShopPerk.BS_DeliveryTime02, 5 },
            { ShopPerk.BS_Staff01, 1 },
            { ShopPerk.BS_Staff02, 3 },
            { ShopPerk.BS_Staff03, 5 },
            { ShopPerk.BS_CustomerExp01, 1 },
            { ShopPerk.BS_CustomerExp02, 3 },
            { ShopPerk.BS_CustomerExp03, 5 },
            { ShopPerk.BS_ManicMiner, 1 },
            { ShopPerk.BS_PeoplePerson, 1 },
            { ShopPerk.BS_Merchant01, 3 },
            { ShopPerk.BS_Merchant02, 3 },
            { ShopPerk.BS_Morale01, 3 },
            { ShopPerk.BS_Morale02, 3 },
            { ShopPerk.BS_LodeOfStuff01, 1 },
            { ShopPerk.BS_LodeOfStuff02, 3 },
            { ShopPerk.BS_LodeOfStuff03, 3 },

            /* Apth Perks */
            { ShopPerk.AP_Stock01, 1 },
            { ShopPerk.AP_Stock02, 1 },
            { ShopPerk.AP_Stock03, 3 },
            { ShopPerk.AP_Stock04, 5 },
            { ShopPerk.AP_StockQuality01, 1 },
            { ShopPerk.AP_StockQuality02, 3 },
            { ShopPerk.AP_StockQuality03, 5 },
            { ShopPerk.AP_DeliveryTime01, 3 },
            { ShopPerk.AP_DeliveryTime02, 5 },
            { ShopPerk.AP_Staff01, 1 },
            { ShopPerk.AP_Staff02, 3 },
            { ShopPerk.AP_Staff03, 5 },
            { ShopPerk.AP_CustomerExp01, 1 },
            { ShopPerk.AP_CustomerExp02, 3 },
            { ShopPerk.AP_CustomerExp03, 5 },
            { ShopPerk.AP_SaltySellers, 1 },
            { ShopPerk.AP_PeoplePerson, 1 },
            { ShopPerk.AP_Merchant01, 3 },
            { ShopPerk.AP_Merchant02, 3 },
            { ShopPerk.AP_Morale01, 3 },
            { ShopPerk.AP_Morale02, 3 },
            { ShopPerk.AP_RootExtraction01, 1 },
            { ShopPerk.AP_RootExtraction02, 3 },
            { ShopPerk.AP_RootExtraction03, 3 },
            
            /* Goods Shop Specialisation Perks */
            { ShopPerk.GS_Fishmonger_SmallFry01, 1 },
            { ShopPerk.GS_Fishmonger_SmallFry02, 3 },
            { ShopPerk.GS_Fishmonger_RiverMaster, 2 },
            { ShopPerk.GS_Fishmonger_CatchOfTheDay, 2 },
            { ShopPerk.GS_Fishmonger_Perk5, 5 },
            { ShopPerk.GS_Bakery_BakerDozen01, 1 },
            { ShopPerk.GS_Bakery_BakerDozen02, 3 },
            { ShopPerk.GS_Bakery_AromaMaster, 2 },
            { ShopPerk.GS_Bakery_FreshBread, 2 },
            { ShopPerk.GS_Bakery_Perk5, 5 },
            { ShopPerk.GS_Greengrocer_QualityGoods01, 1 },
            { ShopPerk.GS_Greengrocer_QualityGoods02, 3 },
            { ShopPerk.GS_Greengrocer_SocialMaster, 2 },
            { ShopPerk.GS_Greengrocer_FreshProduce, 2 },
            { ShopPerk.GS_Greengrocer_Perk5, 5 },

            /* Apth Shop Specialisation Perks */
            { ShopPerk.AP_Herbalist_Botanist01, 1 },
            { ShopPerk.AP_Herbalist_Botanist02, 3 },
            { ShopPerk.AP_Herbalist_HerbMaster, 2 },
            { ShopPerk.AP_Herbalist_NaturesOffering, 2 },
            { ShopPerk.AP_Herbalist_Perk5, 5 },
            { ShopPerk.AP_Exotic_EveningHunt01, 1 },
            { ShopPerk.AP_Exotic_EveningHunt02, 3 },
            { ShopPerk.AP_Exotic_BeastMaster, 2 },
            { ShopPerk.AP_Exotic_Immunity, 2 },
            { ShopPerk.AP_Exotic_Perk5, 5 },
            { ShopPerk.AP_Potion_Preparation01, 1 },
            { ShopPerk.AP_Potion_Preparation02, 3 },
            { ShopPerk.AP_Potion_PotionMaster, 2 },
            { ShopPerk.AP_Potion_PotionAging, 2 },
            { ShopPerk.AP_Potion_Perk5, 5 },

            /* Blacksmith Shop Specialisation Perks */
            { ShopPerk.BS_Weapons_MuscleMemory01, 1 },
            { ShopPerk.BS_Weapons_MuscleMemory02, 3 },
            { ShopPerk.BS_Weapons_WeaponsMaster, 2 },
            { ShopPerk.BS_Weapons_WeaponsExpert, 2 },
            { ShopPerk.BS_Weapons_Perk5, 5 },
            { ShopPerk.BS_Tool_Perk1, 1 },
            { ShopPerk.BS_Tool_Perk2, 3 },
            { ShopPerk.BS_Tool_ToolsMaster, 2 },
            { ShopPerk.BS_Tool_ToolsExpert, 2 },
            { ShopPerk.BS_Tool_Perk5, 5 },
            { ShopPerk.BS_Jewelry_PrecisionWork01, 1 },
            { ShopPerk.BS_Jewelry_PrecisionWork02, 3 },
            { ShopPerk.BS_Jewelry_CharmMaster, 2 },
            { ShopPerk.BS_Jewelry_CharmExpert, 2 },
            { ShopPerk.BS_Jewelry_Perk5, 5 }
        };

        /// <summary>
        /// Base perks for ShopType.GoodsStore: 24 entries in the same groups and order as the Goods
        /// Shop block of ShopPerkCost, returned for unspecialised goods stores.
        /// </summary>
        public static readonly List<ShopPerk> GoodStorePerks = new List<ShopPerk>
        { 
            /* Shop Perks */
            ShopPerk.GS_Stock01, ShopPerk.GS_Stock02, ShopPerk.GS_Stock03, ShopPerk.GS_Stock04,
            ShopPerk.GS_StockQuality01, ShopPerk.GS_StockQuality02, ShopPerk.GS_StockQuality03,
            ShopPerk.GS_DeliveryTime01, ShopPerk.GS_DeliveryTime02,
            ShopPerk.GS_Staff01, ShopPerk.GS_Staff02, ShopPerk.GS_Staff03,
            ShopPerk.GS_CustomerExp01, ShopPerk.GS_CustomerExp02, ShopPerk.GS_CustomerExp03,
            ShopPerk.GS_WindowShopper, ShopPerk.GS_PeoplePerson,
            ShopPerk.GS_Merchant01, ShopPerk.GS_Merchant02,
            ShopPerk.GS_Morale01, ShopPerk.GS_Morale02,
            ShopPerk.GS_VendiVidiVici01, ShopPerk.GS_VendiVidiVici02, ShopPerk.GS_VendiVidiVici03
        };

        /// <summary>
        /// Base perks for ShopType.Apothecary: the same 24-slot layout as the goods store list,
        /// with AP_SaltySellers and the AP_RootExtraction chain in the type-specific slots.
        /// </summary>
        public static readonly List<ShopPerk> ApothPerks = new List<ShopPerk>
        {
            /* Shop Perks */
            ShopPerk.AP_Stock01, ShopPerk.AP_Stock02, ShopPerk.AP_Stock03, ShopPerk.AP_Stock04,
            ShopPerk.AP_StockQuality01, ShopPerk.AP_StockQuality02, ShopPerk.AP_StockQuality03,
            ShopPerk.AP_DeliveryTime01, ShopPerk.AP_DeliveryTime02,
            ShopPerk.AP_Staff01, ShopPerk.AP_Staff02, ShopPerk.AP_Staff03,
            ShopPerk.AP_CustomerExp01, ShopPerk.AP_CustomerExp02, ShopPerk.AP_CustomerExp03,
            ShopPerk.AP_SaltySellers, ShopPerk.AP_PeoplePerson,
            ShopPerk.AP_Merchant01, ShopPerk.AP_Merchant02,
            ShopPerk.AP_Morale01, ShopPerk.AP_Morale02,
            ShopPerk.AP_RootExtraction01, ShopPerk.AP_RootExtraction02, ShopPerk.AP_RootExtraction03
        };

        /// <summary>
        /// Base perks for ShopType.Blacksmith: the same 24-slot layout, with BS_ManicMiner and the
        /// BS_LodeOfStuff chain in the type-specific slots.
        /// </summary>
        public static readonly List<ShopPerk> BlacksmithPerks = new List<ShopPerk>
        {
            /* Shop Perks */
            ShopPerk.BS_Stock01, ShopPerk.BS_Stock02, ShopPerk.BS_Stock03, ShopPerk.BS_Stock04,
            ShopPerk.BS_StockQuality01, ShopPerk.BS_StockQuality02, ShopPerk.BS_StockQuality03,
            ShopPerk.BS_DeliveryTime01, ShopPerk.BS_DeliveryTime02,
            ShopPerk.BS_Staff01, ShopPerk.BS_Staff02, ShopPerk.BS_Staff03,
            ShopPerk.BS_CustomerExp01, ShopPerk.BS_CustomerExp02, ShopPerk.BS_CustomerExp03,
            ShopPerk.BS_ManicMiner, ShopPerk.BS_PeoplePerson,
            ShopPerk.BS_Merchant01, ShopPerk.BS_Merchant02,
            ShopPerk.BS_Morale01, ShopPerk.BS_Morale02,
            ShopPerk.BS_LodeOfStuff01, ShopPerk.BS_LodeOfStuff02, ShopPerk.BS_LodeOfStuff03
        };

        /// <summary>
        /// All fifteen goods-store specialisation perks in one list: the Fishmonger, Bakery and
        /// Greengrocer lists joined in that order. GetPossibleShopPerks does not read this list; it
        /// reads the three separate lists.
        /// </summary>
        public static readonly List<ShopPerk> GoodStoreSpecialisationPerks = new List<ShopPerk>
        { 
            /* Shop Perks */
            /* Fishmonger Perks */
            ShopPerk.GS_Fishmonger_SmallFry01, ShopPerk.GS_Fishmonger_SmallFry02, ShopPerk.GS_Fishmonger_RiverMaster,
            ShopPerk.GS_Fishmonger_CatchOfTheDay, ShopPerk.GS_Fishmonger_Perk5,
            /* Bakery Perks */
            ShopPerk.GS_Bakery_BakerDozen01, ShopPerk.GS_Bakery_BakerDozen02, ShopPerk.GS_Bakery_AromaMaster,
            ShopPerk.GS_Bakery_FreshBread, ShopPerk.GS_Bakery_Perk5,
            /* Greengrocer */
            ShopPerk.GS_Greengrocer_QualityGoods01, ShopPerk.GS_Greengrocer_QualityGoods02,
            ShopPerk.GS_Greengrocer_SocialMaster, ShopPerk.GS_Greengrocer_FreshProduce,
            ShopPerk.GS_Greengrocer_Perk5,
        };

        /// <summary>
        /// All fifteen apothecary specialisation perks: the Herbalist, Exotic and Potion lists
        /// joined in that order, with the same entries as those three lists.
        /// </summary>
        public static readonly List<ShopPerk> ApothSpecialisationPerks = new List<ShopPerk>
        {
            /* Shop Perks */
            /* Herbalist Perks */
            ShopPerk.AP_Herbalist_Botanist01, ShopPerk.AP_Herbalist_Botanist02, ShopPerk.AP_Herbalist_HerbMaster,
            ShopPerk.AP_Herbalist_NaturesOffering, ShopPerk.AP_Herbalist_Perk5,
            /* Exotic Cures */
            ShopPerk.AP_Exotic_EveningHunt01, ShopPerk.AP_Exotic_EveningHunt02, ShopPerk.AP_Exotic_BeastMaster,
            ShopPerk.AP_Exotic_Immunity, ShopPerk.AP_Exotic_Perk5,
            /* Potion Makers */
            ShopPerk.AP_Potion_Preparation01, ShopPerk.AP_Potion_Preparation02, ShopPerk.AP_Potion_PotionMaster,
            ShopPerk.AP_Potion_PotionAging, ShopPerk.AP_Potion_Perk5
        };

        /// <summary>
        /// All fifteen blacksmith specialisation perks: the Weapons, Tool and Jewelry lists joined
        /// in that order, with the same entries as those three lists.
        /// </summary>
        public static readonly List<ShopPerk> BlacksmithSpecialisationPerks = new List<ShopPerk>
        {
            /* Shop Perks */
            /* Weapons */
            ShopPerk.BS_Weapons_MuscleMemory01, ShopPerk.BS_Weapons_MuscleMemory02, ShopPerk.BS_Weapons_WeaponsMaster,
            ShopPerk.BS_Weapons_WeaponsExpert, ShopPerk.BS_Weapons_Perk5,
            /* Tool (Metalwork) */
            ShopPerk.BS_Tool_Perk1, ShopPerk.BS_Tool_Perk2, ShopPerk.BS_Tool_ToolsMaster, ShopPerk.BS_Tool_ToolsExpert,
            ShopPerk.BS_Tool_Perk5,
            /* Jewelry */
            ShopPerk.BS_Jewelry_PrecisionWork01, ShopPerk.BS_Jewelry_PrecisionWork02, ShopPerk.BS_Jewelry_CharmMaster,
            ShopPerk.BS_Jewelry_CharmExpert, ShopPerk.BS_Jewelry_Perk5
        };

        /// <summary>
        /// Returned for ShopSpecialisation.Fishmonger. Like each specialisation list, it holds five
        /// perks in cost order 1, 3, 2, 2, 5, matching ShopPerkCost.
        /// </summary>
        public static readonly List<ShopPerk> FishmongerPerks = new List<ShopPerk>
        {
            ShopPerk.GS_Fishmonger_SmallFry01, ShopPerk.GS_Fishmonger_SmallFry02,
            ShopPerk.GS_Fishmonger_RiverMaster, ShopPerk.GS_Fishmonger_CatchOfTheDay, ShopPerk.GS_Fishmonger_Perk5
        };

        /// <summary>
        /// Returned for ShopSpecialisation.Bakery; GS_Bakery_BakerDozen02 needs BakerDozen01 first,
        /// according to UnlockRequirements.
        /// </summary>
        public static readonly List<ShopPerk> BakeryPerks = new List<ShopPerk>
        {
            ShopPerk.GS_Bakery_BakerDozen01, ShopPerk.GS_Bakery_BakerDozen02, ShopPerk.GS_Bakery_AromaMaster,
            ShopPerk.GS_Bakery_FreshBread, ShopPerk.GS_Bakery_Perk5
        };

        /// <summary>
        /// Returned for ShopSpecialisation.Greengrocer; QualityGoods02 is the only entry here with
        /// a prerequisite.
        /// </summary>
        public static readonly List<ShopPerk> GreengrocerPerks = new List<ShopPerk>
        {
            ShopPerk.GS_Greengrocer_QualityGoods01, ShopPerk.GS_Greengrocer_QualityGoods02,
            ShopPerk.GS_Greengrocer_SocialMaster, ShopPerk.GS_Greengrocer_FreshProduce, ShopPerk.GS_Greengrocer_Perk5
        };

        /// <summary>
        /// Returned for ShopSpecialisation.Herbalist; Botanist02 needs Botanist01 first.
        /// </summary>
        public static readonly List<ShopPerk> HerbalistPerks = new List<ShopPerk>
        {
            ShopPerk.AP_Herbalist_Botanist01, ShopPerk.AP_Herbalist_Botanist02, ShopPerk.AP_Herbalist_HerbMaster,
            ShopPerk.AP_Herbalist_NaturesOffering, ShopPerk.AP_Herbalist_Perk5
        };

        /// <summary>
        /// Returned for ShopSpecialisation.ExoticCures; EveningHunt02 needs EveningHunt01 first.
        /// </summary>
        public static readonly  List<ShopPerk> ExoticPerks = new List<ShopPerk>
        {
            ShopPerk.AP_Exotic_EveningHunt01, ShopPerk.AP_Exotic_EveningHunt02, ShopPerk.AP_Exotic_BeastMaster,
            ShopPerk.AP_Exotic_Immunity, ShopPerk.AP_Exotic_Perk5
        };

        /// <summary>
        /// Returned for ShopSpecialisation.PotionShop; Preparation02 needs Preparation01 first.
        /// </summary>
        public static readonly List<ShopPerk> PotionPerks = new List<ShopPerk>
        {
            ShopPerk.AP_Potion_Preparation01, ShopPerk.AP_Potion_Preparation02, ShopPerk.AP_Potion_PotionMaster,
            ShopPerk.AP_Potion_PotionAging, ShopPerk.AP_Potion_Perk5
        };

        /// <summary>
        /// Returned for ShopSpecialisation.WeaponsStore; MuscleMemory02 needs MuscleMemory01 first.
        /// </summary>
        public static readonly List<ShopPerk> WeaponPerks = new List<ShopPerk>
        {
            ShopPerk.BS_Weapons_MuscleMemory01, ShopPerk.BS_Weapons_MuscleMemory02, ShopPerk.BS_Weapons_WeaponsMaster,
            ShopPerk.BS_Weapons_WeaponsExpert, ShopPerk.BS_Weapons_Perk5
        };

        /// <summary>
        /// Returned for ShopSpecialisation.ToolShop; BS_Tool_Perk2 needs BS_Tool_Perk1 first.
        /// </summary>
        public static readonly List<ShopPerk> ToolPerks = new List<ShopPerk>
        {
            ShopPerk.BS_Tool_Perk1, ShopPerk.BS_Tool_Perk2, ShopPerk.BS_Tool_ToolsMaster, ShopPerk.BS_Tool_ToolsExpert,
            ShopPerk.BS_Tool_Perk5
        };

        /// <summary>
        /// Returned for ShopSpecialisation.JewelryStore; PrecisionWork02 needs PrecisionWork01
        /// first.
        /// </summary>
        public static readonly List<ShopPerk> JewelryPerks = new List<ShopPerk>
        {
            ShopPerk.BS_Jewelry_PrecisionWork01, ShopPerk.BS_Jewelry_PrecisionWork02, ShopPerk.BS_Jewelry_CharmMaster,
            ShopPerk.BS_Jewelry_CharmExpert, ShopPerk.BS_Jewelry_Perk5
        };

        /// <summary>
        /// Maps a perk (the key) to the one perk that must be held before it (the value). A perk
        /// that is not a key, such as any tier-01 perk, GS_WindowShopper or GS_Fishmonger_Perk5,
        /// has no prerequisite in this table. Since each key has a single value, a longer chain is
        /// found by following the values step by step: GS_Stock04 needs GS_Stock03, which needs
        /// GS_Stock02, which needs GS_Stock01. Each value is in the same shop family as its key.
        /// Duplicate keys would make Add throw while the type is initialised.
        /// </summary>
        public static readonly Dictionary<ShopPerk , ShopPerk> UnlockRequirements = new Dictionary<ShopPerk, ShopPerk>
        {
            { ShopPerk.GS_CustomerExp02, ShopPerk.GS_CustomerExp01 },
            { ShopPerk.GS_CustomerExp03, ShopPerk.GS_CustomerExp02 },
            { ShopPerk.GS_Staff02, ShopPerk.GS_Staff01 },
            { ShopPerk.GS_Staff03, ShopPerk.GS_Staff02 },
            { ShopPerk.GS_Merchant02, ShopPerk.GS_Merchant01 },
            { ShopPerk.GS_Morale02, ShopPerk.GS_Morale01 },
            { ShopPerk.GS_VendiVidiVici02, ShopPerk.GS_VendiVidiVici01 },
            { ShopPerk.GS_VendiVidiVici03, ShopPerk.GS_VendiVidiVici02 },
            { ShopPerk.GS_StockQuality02, ShopPerk.GS_StockQuality01 },
            { ShopPerk.GS_StockQuality03, ShopPerk.GS_StockQuality02 },
            { ShopPerk.GS_Stock02, ShopPerk.GS_Stock01 },
            { ShopPerk.GS_Stock03, ShopPerk.GS_Stock02 },
            { ShopPerk.GS_Stock04, ShopPerk.GS_Stock03 },
            { ShopPerk.GS_DeliveryTime02, ShopPerk.GS_DeliveryTime01 },
            
            { ShopPerk.AP_CustomerExp02, ShopPerk.AP_CustomerExp01 },
            { ShopPerk.AP_CustomerExp03, ShopPerk.AP_CustomerExp02 },
            { ShopPerk.AP_Staff02, ShopPerk.AP_Staff01 },
            { ShopPerk.AP_Staff03, ShopPerk.AP_Staff02 },
            { ShopPerk.AP_Merchant02, ShopPerk.AP_Merchant01 },
            { ShopPerk.AP_Morale02, ShopPerk.AP_Morale01 },
            { ShopPerk.AP_RootExtraction02, ShopPerk.AP_RootExtraction01 },
            { ShopPerk.AP_RootExtraction03, ShopPerk.AP_RootExtraction02 },
            { ShopPerk.AP_StockQuality02, ShopPerk.AP_StockQuality01 },
            { ShopPerk.AP_StockQuality03, ShopPerk.AP_StockQuality02 },
            { ShopPerk.AP_Stock02, ShopPerk.AP_Stock01 },
            { ShopPerk.AP_Stock03, ShopPerk.AP_Stock02 },
            { ShopPerk.AP_Stock04, ShopPerk.AP_Stock03 },
            { ShopPerk.AP_DeliveryTime02, ShopPerk.AP_DeliveryTime01 },

            { ShopPerk.BS_CustomerExp02, ShopPerk.BS_CustomerExp01 },
            { ShopPerk.BS_CustomerExp03, ShopPerk.BS_CustomerExp02 },
            { ShopPerk.BS_Staff02, ShopPerk.BS_Staff01 },
            { ShopPerk.BS_Staff03, ShopPerk.BS_Staff02 },
            { ShopPerk.BS_Merchant02, ShopPerk.BS_Merchant01 },
            { ShopPerk.BS_Morale02, ShopPerk.BS_Morale01 },
            { ShopPerk.BS_LodeOfStuff02, ShopPerk.BS_LodeOfStuff01 },
            { ShopPerk.BS_LodeOfStuff03, ShopPerk.BS_LodeOfStuff02 },
            { ShopPerk.BS_StockQuality02, ShopPerk.BS_StockQuality01 },
            { ShopPerk.BS_StockQuality03, ShopPerk.BS_StockQuality02 },
            { ShopPerk.BS_Stock02, ShopPerk.BS_Stock01 },
            { ShopPerk.BS_Stock03, ShopPerk.BS_Stock02 },
            { ShopPerk.BS_Stock04, ShopPerk.BS_Stock03 },
            { ShopPerk.BS_DeliveryTime02, ShopPerk.BS_DeliveryTime01 },

            { ShopPerk.GS_Fishmonger_SmallFry02, ShopPerk.GS_Fishmonger_SmallFry01 },
            { ShopPerk.GS_Bakery_BakerDozen02, ShopPerk.GS_Bakery_BakerDozen01 },
            { ShopPerk.GS_Greengrocer_QualityGoods02, ShopPerk.GS_Greengrocer_QualityGoods01 },
            { ShopPerk.AP_Herbalist_Botanist02, ShopPerk.AP_Herbalist_Botanist01 },
            { ShopPerk.AP_Exotic_EveningHunt02, ShopPerk.AP_Exotic_EveningHunt01 },
            { ShopPerk.AP_Potion_Preparation02, ShopPerk.AP_Potion_Preparation01 },
            { ShopPerk.BS_Weapons_MuscleMemory02, ShopPerk.BS_Weapons_MuscleMemory01 },
            { ShopPerk.BS_Tool_Perk2, ShopPerk.BS_Tool_Perk1 },
            { ShopPerk.BS_Jewelry_PrecisionWork02, ShopPerk.BS_Jewelry_PrecisionWork01 }
        };
    }
}
