/*
 * Runs a story for each generated NPC. Static tables define the story steps, the friendship rating
 * each step needs, and the noticeboard tasks a sim can hand out, keyed first by role or home
 * region and then by personality. CreateStoryData builds a queue of steps sorted by StepOrder.
 * Update advances only the head of each queue, moving it through NotStarted, WaitingLine and
 * Complete. AssignStoryTask picks one task definition, from the role table or else the region
 * table, and stores only its ID, personality, role and source, so GetStoryTaskData must later find
 * the same entry again from those values. The line helpers build text keys from a role or region
 * base, the step name, a line index, a personality and the task ID; when Start completes,
 * GetTaskDetails and GetTaskRewards fill in sim-specific details and rewards before the task is
 * posted to the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
using Steamworks;
using static TopDownEditor.AnnualCompetitionManager;
using static TopDownEditor.InventoryData;

namespace TopDownEditor
{
    /// <summary>
    /// Holds only static state. The tables below are shared by every sim and every call. Update
    /// reads and writes the save data through GameStatePlayGame, not through an instance of this
    /// class.
    /// </summary>
    public static class GenerationsStoryManager
    {
        /// <summary>
        /// One group in SpecialtyData: a personality, an upper-case key fragment and the specialty
        /// types filed under that fragment.
        /// </summary>
        public class QuirkSpecialtyData
        {
            /// <summary>
            /// Repeats the personality key that the group is filed under in SpecialtyData; both
            /// Trader groups use Generic.
            /// </summary>
            public SimPersonalities QuirkType;
            /// <summary>
            /// Upper-case fragment naming the group, ITEMS or FOOD in the Trader table.
            /// </summary>
            public string LineSuffix;
            /// <summary>
            /// The specialty types in the group, kept in the order written because this is a List:
            /// four in the ITEMS group and six in the FOOD group.
            /// </summary>
            public List<GenerationsSpecialtyType> SpecialtyTypes;
        }

        /// <summary>
        /// Nested table of role, then personality, then list of groups. Only the Trader role has an
        /// entry, and under it only Generic, which holds two groups; the table has nothing for any
        /// other role or personality. Unlike the other tables, the field is not readonly, so the
        /// field itself can be reassigned.
        /// </summary>
        public static Dictionary<SimRoleType, Dictionary<SimPersonalities, List<QuirkSpecialtyData>>> SpecialtyData = new Dictionary<SimRoleType, Dictionary<SimPersonalities, List<QuirkSpecialtyData>>>()
        {
            { SimRoleType.Trader, new Dictionary<SimPersonalities, List<QuirkSpecialtyData>>()
                {
                    {
                        SimPersonalities.Generic, new List<QuirkSpecialtyData>()
                        {
                            new QuirkSpecialtyData()
                            {
                                // First Trader group: gathered goods such as fish, herbs and
                                // flowers, monster parts and ore. The second group lists prepared
                                // food.
                                QuirkType = SimPersonalities.Generic,
                                LineSuffix = "ITEMS",
                                SpecialtyTypes = new List<GenerationsSpecialtyType>()
                                {
                                    GenerationsSpecialtyType.Trader_Fish,
                                    GenerationsSpecialtyType.Trader_HerbsAndFlowers,
                                    GenerationsSpecialtyType.Trader_MonsterParts,
                                    GenerationsSpecialtyType.Trader_Ore,
                                },
                            },
                            new QuirkSpecialtyData()
                            {
                                QuirkType = SimPersonalities.Generic,
                                LineSuffix = "FOOD",
                                SpecialtyTypes = new List<GenerationsSpecialtyType>()
                                {
                                    GenerationsSpecialtyType.Trader_Pies,
                                    GenerationsSpecialtyType.Trader_Soup,
                                    GenerationsSpecialtyType.Trader_Puddings,
                                    GenerationsSpecialtyType.Trader_Stews,
                                    GenerationsSpecialtyType.Trader_Sandwiches,
                                    GenerationsSpecialtyType.Trader_Jam,
                                },
                            },
                        }
                    },
                }
            },
        };

        /// <summary>
        /// One task that a sim can give. AssignStoryTask picks an entry and records only its ID, so
        /// GetStoryTaskData must find the same object again in the same table. TaskType and
        /// RewardType decide how Update rewrites the trigger's details and rewards before the task
        /// is posted.
        /// </summary>
        public class GenerationsStoryTaskData
        {
            /// <summary>
            /// Unique only within one personality's list; every list below uses "1" and "2". The ID
            /// becomes the task suffix in line keys, such as "_2", and the last part of the task
            /// name and description keys.
            /// </summary>
            public string ID = "";
            /// <summary>
            /// Selects the branch in GetTaskDetails. A type with no branch there makes that method
            /// return null, so the trigger keeps its own details.
            /// </summary>
            public GenerationsStoryTaskType TaskType;
            /// <summary>
            /// Selects the branch in GetTaskRewards. None keeps the trigger's own rewards. Any
            /// other value replaces them with the list that method builds, even when that list is
            /// empty.
            /// </summary>
            public GenerationsStoryRewardType RewardType;
            /// <summary>
            /// Template from which the noticeboard task is created. Its details and rewards are
            /// starting values that Update may overwrite from GetTaskDetails and GetTaskRewards
            /// before it calls CreateTask.
            /// </summary>
            public NoticeboardTaskTrigger TaskTrigger;
            public NPCTrait GiveNPCTrait;
            /// <summary>
            /// The trait the player must give. Both item-trait branches of GetTaskDetails copy it
            /// into TriggerDetailGiveSimItemTrait.
            /// </summary>
            public ItemTrait GiveItemTrait;
        }
     
        /// <summary>
        /// Same prefix text that GetBaseLineID and GetBaseRegionLineID write out inline when they
        /// build keys.
        /// </summary>
        public static readonly string LineStart = "GEN_NPC_STORY";

        /// <summary>
        /// Rules for each step, read by Update for the step at the head of a sim's queue. StepOrder
        /// sets the queue order; FriendshipNeeded is the rating the NPC's opinion must reach;
        /// LinesCount is how many numbered lines TryGetLineIDsByCategory looks for; AddTaskIDSuffix
        /// keys the step's lines by task ID and forces a task to be assigned; RequireTaskComplete
        /// makes the step wait until the posted task is done. CreateStoryData makes one step per
        /// entry here, so a step type missing from this table never enters a queue. Start and
        /// TaskComplete ask for Hatred, so for them the friendship check passes at any rating not
        /// below Hatred.
        /// </summary>
        public static readonly Dictionary<GenerationsStoryStepType, SimGenerationsStoryStepTypeData> StepTypeData = new Dictionary<GenerationsStoryStepType, SimGenerationsStoryStepTypeData>()
        {
            {GenerationsStoryStepType.Start, new SimGenerationsStoryStepTypeData
                {
                    StepOrder = 0,
                    FriendshipNeeded = FriendshipRating.Hatred,
                    LinesCount = 2,
                }},
            {GenerationsStoryStepType.WaitForFriend, new SimGenerationsStoryStepTypeData
            {
                StepOrder = 1,
                FriendshipNeeded = FriendshipRating.Friendly,
                LinesCount = 2,
            }},
            {GenerationsStoryStepType.TellMyDad, new SimGenerationsStoryStepTypeData
            {
                StepOrder = 2,
                FriendshipNeeded = FriendshipRating.Like,
                LinesCount = 2,
            }},
            {GenerationsStoryStepType.TellMeAQuest, new SimGenerationsStoryStepTypeData
            {
                StepOrder = 3,
                FriendshipNeeded = FriendshipRating.Love,
                LinesCount = 1,
                AddTaskIDSuffix = true,
            }},
            {GenerationsStoryStepType.TaskComplete, new SimGenerationsStoryStepTypeData
            {
                StepOrder = 4,
                FriendshipNeeded = FriendshipRating.Hatred,
                RequireTaskComplete = true,
                LinesCount = 1,
                AddTaskIDSuffix = true,
            }},
        };

        /// <summary>
        /// Task definitions keyed by the sim's role and then by personality. AssignStoryTask tries
        /// this table first and takes the first of the sim's shuffled personalities that has a list
        /// here. Three roles are filled, each with Miser, Kind, CheerfulChatterbox, ChickenWit and
        /// Vulture lists of two entries. A sim whose role is missing, or whose personalities match
        /// no list, falls through to StoryTaskDataByRegion.
        /// </summary>
        public static readonly Dictionary<SimRoleType, Dictionary<SimPersonalities, List<GenerationsStoryTaskData>>> StoryTaskDataByRole = new Dictionary<SimRoleType, Dictionary<SimPersonalities, List<GenerationsStoryTaskData>>>()
        {
            { SimRoleType.Trader, new Dictionary<SimPersonalities, List<GenerationsStoryTaskData>>()
                {
                    {
                        SimPersonalities.Miser, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Kill-count task: 20 enemies of the Hob type. RewardType
                                // ShopDiscount makes GetTaskRewards replace the empty reward list
                                // with the discount modifier.
                                ID = "1",
                                RewardType = GenerationsStoryRewardType.ShopDiscount,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.KillEnemies,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailKilledEnemy()
                                        {
                                            EnemyType = Combat.CombatEntityType.Hob,
                                            Quantity = 20,
                                        }
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                RewardType = GenerationsStoryRewardType.Bundle5StarMonsterParts,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Big_Request,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailMatchesItemFilter()
                                        {
                                            // Big request with two item-filter details, weapons
                                            // and charms. Its reward list starts empty and is
                                            // filled from the monster-parts bundle: 3 to 5 items,
                                            // each rated 5.
                                            FilterForItems = FilterForItems.WEAPONS
                                        },
                                        new TriggerDetailMatchesItemFilter()
                                        {
                                            FilterForItems = FilterForItems.CHARMS
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                    }
                    },
                    {
                        SimPersonalities.Kind, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // BuyMyShop entry. GetTaskDetails returns a half-price purchase of
                                // this sim's own house, which replaces the empty details, so the
                                // empty list here never reaches the posted task.
                                ID = "1",
                                TaskType = GenerationsStoryTaskType.BuyMyShop,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.BuyShop,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskType = GenerationsStoryTaskType.MakeFriend,
                                RewardType = GenerationsStoryRewardType.ShopDiscount,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.MakeFriend,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.CheerfulChatterbox, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Cook request for fish with a 5-star rating detail.
                                // Bundle5StarFish rewards 3 to 5 fish items, each rated 5.
                                ID = "1",
                                RewardType = GenerationsStoryRewardType.Bundle5StarFish,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Cook_Wanted,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailCookingRequestType()
                                        {
                                            cookingRequest = CookingRequestType.FISH,
                                        },
                                        new TriggerDetailItemStarRating()
                                        {
                                            starRating = 5,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                RewardType = GenerationsStoryRewardType.Bundle5StarMeals,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Cook_Wanted,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailCookingRequestType()
                                        {
                                            // Same shape as entry 1, but any cooking request
                                            // qualifies; the reward is the 5-star meals bundle.
                                            cookingRequest = CookingRequestType.ANY,
                                        },
                                        new TriggerDetailItemStarRating()
                                        {
                                            starRating = 5,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.ChickenWit, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Wants one item given by ID. The reward is the Fae flower bundle:
                                // 3 to 5 items rated 5, drawn from Fae-rarity flowers, or from all
                                // flowers if none of them matches Fae.
                                ID = "1",
                                RewardType = GenerationsStoryRewardType.Bundle5StarFlowersFae,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Item_Wanted,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailItemID()
                                        {
                                            ItemID = 451,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskType = GenerationsStoryTaskType.GiveItemTrait,
                                RewardType = GenerationsStoryRewardType.Bundle5StarFishFae,
                                GiveItemTrait = ItemTrait.Illusion,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.GiveSimItemTrait,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.Vulture, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // GiveItemTrait makes GetTaskDetails target this sim itself, using
                                // its own ID, with the Barter trait. The money reward of 100 stays
                                // on the task only if GetTaskRewards returns null for this entry's
                                // RewardType.
                                ID = "1",
                                TaskType = GenerationsStoryTaskType.GiveItemTrait,
                                GiveItemTrait = ItemTrait.Barter,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.GiveSimItemTrait,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardMoney()
                                        {
                                            moneyMin = 100,
                                            moneyMax = 100,
                                        },
                                    }
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskType = GenerationsStoryTaskType.BuyAllShopItems,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.BuyAllShopItems,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardMoney()
                                        {
                                            moneyMin = 100,
                                            moneyMax = 100,
                                        },
                                    }
                                }
                            },
                        }
                    },
                }
            },
            { SimRoleType.BlacksmithGeneral, new Dictionary<SimPersonalities, List<GenerationsStoryTaskData>>()
                {
                    {
                        SimPersonalities.Miser, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Big request for the ORE pickup type with a 3-star rating detail.
                                // Bundle5StarTools passes 2, 2 and 5, so the reward is exactly two
                                // tools, each rated 5.
                                ID = "1",
                                RewardType = GenerationsStoryRewardType.Bundle5StarTools,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Big_Request,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailMatchesPickupType()
                                        {
                                            PickupType = PickupType.ORE,
                                        },
                                        new TriggerDetailItemStarRating()
                                        {
                                            starRating = 3,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                RewardType = GenerationsStoryRewardType.Bundle5StarWeapons,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Big_Request,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailMatchesPickupType()
                                        {
                                            // Same request as entry 1; only the reward differs,
                                            // exactly two weapons rated 5.
                                            PickupType = PickupType.ORE,
                                        },
                                        new TriggerDetailItemStarRating()
                                        {
                                            starRating = 3,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.Kind, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Same BuyMyShop pattern as the Trader Kind entry: the details
                                // become a half-price purchase of this sim's own house.
                                ID = "1",
                                TaskType = GenerationsStoryTaskType.BuyMyShop,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.BuyShop,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                RewardType = GenerationsStoryRewardType.ShopDiscount,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Item_Wanted,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailItemID()
                                        {
                                            ItemID = 717,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.CheerfulChatterbox, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Big request narrowed by three details: the FISH filter, a 5-star
                                // rating, and quantity bounds of 1 and 1.
                                ID = "1",
                                RewardType = GenerationsStoryRewardType.Bundle5StarFish,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Big_Request,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailMatchesItemFilter()
                                        {
                                            FilterForItems = FilterForItems.FISH
                                        },
                                        new TriggerDetailItemStarRating()
                                        {
                                            starRating = 5,
                                        },
                                        new TriggerDetailItemQuantity()
                                        {
                                            quantityMin = 1,
                                            quantityMax = 1,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                RewardType = GenerationsStoryRewardType.Bundle5StarMeals,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Big_Request,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailMatchesItemFilter()
                                        {
                                            // Same shape as entry 1 with the COOKED filter,
                                            // rewarded with the meals bundle.
                                            FilterForItems = FilterForItems.COOKED
                                        },
                                        new TriggerDetailItemStarRating()
                                        {
                                            starRating = 5,
                                        },
                                        new TriggerDetailItemQuantity()
                                        {
                                            quantityMin = 1,
                                            quantityMax = 1,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.ChickenWit, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // The two entries in this list are identical except for the ID.
                                // The random pick in AssignStoryTask therefore changes only which
                                // ID-suffixed lines and task keys are used.
                                ID = "1",
                                RewardType = GenerationsStoryRewardType.Bundle5StarOreFae,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Big_Request,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailItemID()
                                        {
                                            ItemID = 165,
                                        },
                                        new TriggerDetailItemQuantity()
                                        {
                                            quantityMin = 3,
                                            quantityMax = 3,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                RewardType = GenerationsStoryRewardType.Bundle5StarOreFae,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Big_Request,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailItemID()
                                        {
                                            ItemID = 165,
                                        },
                                        new TriggerDetailItemQuantity()
                                        {
                                            quantityMin = 3,
                                            quantityMax = 3,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.Vulture, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Both Vulture entries are BuyMyShop, so either pick posts a
                                // half-price purchase of this sim's house.
                                ID = "1",
                                TaskType = GenerationsStoryTaskType.BuyMyShop,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.BuyShop,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskType = GenerationsStoryTaskType.BuyMyShop,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.BuyShop,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                }
            },
            { SimRoleType.ChemistGeneral, new Dictionary<SimPersonalities, List<GenerationsStoryTaskData>>()
                {
                    {
                        SimPersonalities.Miser, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // GiveRandomSimItemTrait: GetTaskDetails picks a random adult from
                                // GetLivingAdults, makes that sim the target, and returns the
                                // target's name. The player must give the Emetic trait; the reward
                                // is the shop discount.
                                ID = "1",
                                TaskType = GenerationsStoryTaskType.GiveRandomSimItemTrait,
                                RewardType = GenerationsStoryRewardType.ShopDiscount,
                                GiveItemTrait = ItemTrait.Emetic,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.GiveSimItemTrait,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskType = GenerationsStoryTaskType.GiveRandomSimItemTrait,
                                GiveItemTrait = ItemTrait.AntiSickness,
                                RewardType = GenerationsStoryRewardType.Bundle5StarFlowers,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.GiveSimItemTrait,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.Kind, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Item by ID with a 5-star rating detail, rewarded with 3 to 5
                                // flower-competition items of any rarity.
                                ID = "1",
                                RewardType = GenerationsStoryRewardType.Bundle5StarFlowers,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Item_Wanted,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailItemID()
                                        {
                                             ItemID = 749,
                                        },
                                        new TriggerDetailItemStarRating()
                                        {
                                            starRating = 5,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskType = GenerationsStoryTaskType.BuyMyShop,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.BuyShop,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.CheerfulChatterbox, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Needs two witch hunter tasks cleared; rewards exactly two
                                // weapons rated 5.
                                ID = "1",
                                RewardType = GenerationsStoryRewardType.Bundle5StarWeapons,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.ClearWitchHunterTasks,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailClearWitchHunterTasks()
                                        {
                                            TaskCount = 2,
                                        }
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Item_Wanted,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailMatchesItemFilter()
                                        {
                                            // Any MONSTER item with a 5-star rating detail. This
                                            // entry carries its own money reward instead of a
                                            // bundle.
                                            FilterForItems = FilterForItems.MONSTER
                                        },
                                        new TriggerDetailItemStarRating()
                                        {
                                            starRating = 5,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardMoney()
                                        {
                                            moneyMin = 100,
                                            moneyMax = 100,
                                        },
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.ChickenWit, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Item by ID with a 5-star rating detail, rewarded with the 3-to-5
                                // monster-parts bundle. Entry 2 asks for any FLOWERS item rated 5
                                // and gives the same reward.
                                ID = "1",
                                RewardType = GenerationsStoryRewardType.Bundle5StarMonsterParts,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Item_Wanted,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailItemID()
                                        {
                                             ItemID = 763,
                                        },
                                        new TriggerDetailItemStarRating()
                                        {
                                            starRating = 5,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                RewardType = GenerationsStoryRewardType.Bundle5StarMonsterParts,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Item_Wanted,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailMatchesItemFilter()
                                        {
                                             FilterForItems = FilterForItems.FLOWERS
                                        },
                                        new TriggerDetailItemStarRating()
                                        {
                                            starRating = 5,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.Vulture, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Again two identical BuyMyShop entries that differ only in the
                                // ID.
                                ID = "1",
                                TaskType = GenerationsStoryTaskType.BuyMyShop,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.BuyShop,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskType = GenerationsStoryTaskType.BuyMyShop,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.BuyShop,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                }
            },
        };  
        
        /// <summary>
        /// Fallback table keyed by the sim's HomeRegion and then by personality. It is used only
        /// when the role table gave no tasks. AssignStoryTask then records Region as the data type,
        /// which switches GetBaseLineID and GetStoryTaskData to the region for the rest of the
        /// story. The lists are not uniform: Burning Wood has no ChickenWit, Quill has no
        /// CheerfulChatterbox, Rivermoor has only Miser, Kind and Vulture, and the Quill and
        /// Rivermoor Kind lists hold one entry each.
        /// </summary>
        public static readonly Dictionary<RegionRep, Dictionary<SimPersonalities, List<GenerationsStoryTaskData>>> StoryTaskDataByRegion = new Dictionary<RegionRep, Dictionary<SimPersonalities, List<GenerationsStoryTaskData>>>()
        {
            { RegionRep.BurningWood, new Dictionary<SimPersonalities, List<GenerationsStoryTaskData>>()
                {
                    {
                        SimPersonalities.Miser, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Big request for the ORE pickup type with quantity bounds of 5
                                // and 5. Region entries mostly carry their rewards in the trigger
                                // itself, here money of 100.
                                ID = "1",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Big_Request,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailMatchesPickupType()
                                        {
                                            PickupType = PickupType.ORE,
                                        },
                                        new TriggerDetailItemQuantity()
                                        {
                                            quantityMin = 5,
                                            quantityMax = 5,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardMoney()
                                        {
                                            moneyMin = 100,
                                            moneyMax = 100,
                                        },
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.Big_Request,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailMatchesItemFilter()
                                        {
                                            FilterForItems = FilterForItems.SHOVELS
                                        },
                                        new TriggerDetailItemQuantity()
                                        {
                                            quantityMin = 3,
                                            quantityMax = 3,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardMoney()
                                        {
                                            moneyMin = 100,
                                            moneyMax = 100,
                                        },
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.Kind, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Dance task for the Samain dance. The reward is a fixed item by
                                // ID: quantity 5, rated 4.
                                ID = "1",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.AnnualDance,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailAnnualDance()
                                        {
                                            DanceType = AnnualDanceType.Samain,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardItem()
                                        {
                                            ItemID = 492,
                                            StarRating = 4,
                                            Quantity = 5,
                                        },
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskType = GenerationsStoryTaskType.MakeFriend,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.MakeFriend,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardMoney()
                                        {
                                            moneyMin = 100,
                                            moneyMax = 100,
                                        },
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.CheerfulChatterbox, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Competition task for the vegetable show with DefeatTaskGiver
                                // set; money of 100 as the reward.
                                ID = "1",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.WinCompetition,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailWinCompetition()
                                        {
                                            CompetitionType = AnnualCompetitionType.VegetableShow,
                                            DefeatTaskGiver = true,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardMoney()
                                        {
                                            moneyMin = 100,
                                            moneyMax = 100,
                                        },
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskType = GenerationsStoryTaskType.GiveItemTrait,
                                GiveItemTrait = ItemTrait.Strength,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.GiveSimItemTrait,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardMoney()
                                        {
                                            moneyMin = 100,
                                            moneyMax = 100,
                                        },
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.Vulture, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Goddess offerings: Druida for entry 1 and Freyl for entry 2.
                                // BundleEffigies replaces the empty rewards with one 1-star copy
                                // of each item in Effigies.
                                ID = "1",
                                RewardType = GenerationsStoryRewardType.BundleEffigies,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.GoddessOffering,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailGoddess()
                                        {
                                            Goddess = Goddess.Druida,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                RewardType = GenerationsStoryRewardType.BundleEffigies,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.GoddessOffering,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailGoddess()
                                        {
                                            Goddess = Goddess.Freyl,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                }
            },
            { RegionRep.Quill, new Dictionary<SimPersonalities, List<GenerationsStoryTaskData>>()
                {
                    {
                        SimPersonalities.Miser, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Both entries need five witch hunter tasks cleared. They differ
                                // only in the item ID rewarded and its star rating.
                                ID = "1",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.ClearWitchHunterTasks,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailClearWitchHunterTasks()
                                        {
                                            TaskCount = 5,
                                        }
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardItem()
                                        {
                                            ItemID = 917,
                                            StarRating = 4,
                                            Quantity = 5,
                                        },
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.ClearWitchHunterTasks,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailClearWitchHunterTasks()
                                        {
                                            TaskCount = 5,
                                        }
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardItem()
                                        {
                                            ItemID = 858,
                                            StarRating = 5,
                                            Quantity = 5,
                                        },
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.Kind, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // The only entry in this list, so GetStoryTaskData returns it
                                // whatever TaskID is stored.
                                ID = "1",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.AnnualDance,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailAnnualDance()
                                        {
                                            DanceType = AnnualDanceType.Maypole,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardItem()
                                        {
                                            ItemID = 500,
                                            StarRating = 4,
                                            Quantity = 5,
                                        },
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.ChickenWit, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Visit a level during a scripted event. Three details name the
                                // event, the level, and an hour range with Start 16 and End 18.
                                ID = "1",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.VisitLevelDuringEvent,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailScriptedEventType()
                                        {
                                            EventType = ScriptedEventType.FredBarleycorn,
                                        },
                                        new TriggerDetailLevelLookup()
                                        {
                                            Level = LevelLookup.FestField,
                                        },
                                        new TriggerDetailHourRange()
                                        {
                                            Start = 16,
                                            End = 18,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardItem()
                                        {
                                            ItemID = 87,
                                            Quantity = 5,
                                            StarRating = 5,
                                        },
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.EventParticipation,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailScriptedEventType()
                                        {
                                            // Entry 2 needs only participation in the same
                                            // scripted event; the reward is quantity 5 of another
                                            // item, rated 5.
                                            EventType = ScriptedEventType.FredBarleycorn,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardItem()
                                        {
                                            ItemID = 91,
                                            Quantity = 5,
                                            StarRating = 5,
                                        },
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.Vulture, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                ID = "1",
                                RewardType = GenerationsStoryRewardType.BundleEffigies,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.GoddessOffering,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailGoddess()
                                        {
                                            Goddess = Goddess.Naida,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                RewardType = GenerationsStoryRewardType.BundleEffigies,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.GoddessOffering,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailGoddess()
                                        {
                                            Goddess = Goddess.Hyalis,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                }
            },
            { RegionRep.Rivermoor, new Dictionary<SimPersonalities, List<GenerationsStoryTaskData>>()
                {
                    {
                        SimPersonalities.Miser, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Buy from the ghost trader. The rewards are money of 100 plus an
                                // individual friendship reward of 10 points.
                                ID = "1",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.BuyFromGhostTrader,
                                    details = new List<TriggerDetailBase>()
                                    {
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardMoney()
                                        {
                                            moneyMin = 100,
                                            moneyMax = 100,
                                        },
                                        new TriggerRewardFriendshipIndividual()
                                        {
                                            FriendshipPoints = 10,
                                        },
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.GoToRegions,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailGoToRegion()
                                        {
                                            // Region detail: the Rivermoor level, region name
                                            // GHOST_TRADER, with CheckTaskGiverFollower set and
                                            // the GhostTraderVisible active condition.
                                            Level = LevelLookup.Rivermoor,
                                            RegionName = "GHOST_TRADER",
                                            CheckTaskGiverFollower = true,
                                            RegionActiveConditionType = RegionActiveConditionType.GhostTraderVisible,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardMoney()
                                        {
                                            moneyMin = 100,
                                            moneyMax = 100,
                                        },
                                        new TriggerRewardFriendshipIndividual()
                                        {
                                            FriendshipPoints = 10,
                                        },
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.Kind, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Single entry: the Blossom dance, rewarded with quantity 5 of one
                                // item, rated 4.
                                ID = "1",
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.AnnualDance,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailAnnualDance()
                                        {
                                            DanceType = AnnualDanceType.Blossom,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                        new TriggerRewardItem()
                                        {
                                            ItemID = 735,
                                            StarRating = 4,
                                            Quantity = 5,
                                        },
                                    },
                                }
                            },
                        }
                    },
                    {
                        SimPersonalities.Vulture, new List<GenerationsStoryTaskData>()
                        {
                            new GenerationsStoryTaskData()
                            {
                                // Freyl and then Druida, the reverse of the Burning Wood order, so
                                // IDs 1 and 2 name different goddesses in each region.
                                ID = "1",
                                RewardType = GenerationsStoryRewardType.BundleEffigies,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.GoddessOffering,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailGoddess()
                                        {
                                            Goddess = Goddess.Freyl,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                            new GenerationsStoryTaskData()
                            {
                                ID = "2",
                                RewardType = GenerationsStoryRewardType.BundleEffigies,
                                TaskTrigger = new NoticeboardTaskTrigger()
                                {
                                    taskType = TriggerTaskType.GoddessOffering,
                                    details = new List<TriggerDetailBase>()
                                    {
                                        new TriggerDetailGoddess()
                                        {
                                            Goddess = Goddess.Druida,
                                        },
                                    },
                                    rewards = new List<TriggerRewardBase>()
                                    {
                                    },
                                }
                            },
                        }
                    },
                }
            },
        };


        /// <summary>
        /// Builds a new story for a sim. QuirkType is one random pick from the sim's personalities,
        /// and StorySteps gets one NotStarted step per StepTypeData entry. The sort puts Start
        /// (order 0) first and TaskComplete (order 4) last. Update only ever works on StorySteps[0]
        /// and removes it when it completes, so the sorted list acts as a queue.
        /// </summary>
        public static SimGenerationsStoryData CreateStoryData(GenerationsSimData simData)
        {
            SimGenerationsStoryData data = new SimGenerationsStoryData();

            // This GetRandomItem call takes no RNG argument, unlike the calls further down that
            // pass GenerationsManager.RNG.
            data.QuirkType = simData.SimPersonalities.GetRandomItem();

            // Dictionary enumeration order is not guaranteed to follow StepOrder, so the list is
            // sorted after it is filled.
            foreach (var kvp in StepTypeData)
            {
                data.StorySteps.Add(new SimGenerationsStoryData.SimGenerationsStoryStep()
                {
                    StepType = kvp.Key,
                    StatusType = GenerationsStoryStepStatus.NotStarted,
                    StepOrder = kvp.Value.StepOrder,
                });
            }
   
            // Sorts by StepOrder alone. List.Sort is unstable, so two step types with the same
            // order would have no defined relative order.
            data.StorySteps.Sort((x, y) => x.StepOrder.CompareTo(y.StepOrder));

            return data;
        }

        /// <summary>
        /// Chooses the one story task a sim will give and records it as TaskPersonality, TaskID,
        /// TaskRoleType and TaskDataType; the task object itself is not kept. A stored TaskID makes
        /// every later call return at once, so the Start completion and the task-ID steps in Update
        /// all get the same task. Example: a Trader with personalities [Kind, Vulture], shuffled to
        /// [Vulture, Kind], gets the Trader Vulture list, personality Vulture, data type Role, and
        /// a random ID of "1" or "2".
        /// </summary>
        public static void AssignStoryTask(GenerationsSimData simData)
        {
            // Only a non-empty ID counts as assigned; null and "" both let the search run.
            if (!string.IsNullOrEmpty(simData.StoryData.TaskID))
            {
                return;
            }

            // Rented from a shared pool. Clear removes anything a previous renter left in it, and
            // the list is returned at the end. Only values copied out of the chosen entry outlive
            // the list.
            var availableTasks = GlobalObjectPool<List<GenerationsStoryTaskData>>.Rent();
            availableTasks.Clear();

            // Generic also means "nothing chosen yet". The checks below treat Generic together
            // with an empty list as the signal to try the next source.
            SimPersonalities simPersonality = SimPersonalities.Generic;
            // Role is assumed until the region branch succeeds.
            GenerationsStoryTaskDataType dataType = GenerationsStoryTaskDataType.Role;

            // Shuffles the sim's own personality list in place with the shared generations RNG, so
            // the first match below is a random one among the sim's personalities that have tasks.
            // The new order stays on the sim, and TryGetLineIDForPersonality later walks this same
            // list.
            simData.SimPersonalities.Shuffle(GameStatePlayGame.GenerationsManager.RNG);

            if (StoryTaskDataByRole.TryGetValue(simData.SimRoleType, out var roleTasks))
            {
                // Takes only the first personality that has a list; the break keeps the lists of
                // other personalities from being mixed in.
                foreach (var quirk in simData.SimPersonalities)
                {
                    if (roleTasks.TryGetValue(quirk, out var quirkTasks))
                    {
                        availableTasks.AddRange(quirkTasks);
                        simPersonality = quirk;
                        break;
                    }
                }

                // Reached when none of the sim's personalities has a role list. The role's Generic
                // list, if any, is added while simPersonality stays Generic. The list is then
                // non-empty, so the region table is skipped. None of the three role tables above
                // has a Generic key, so for them this adds nothing.
                if (simPersonality == SimPersonalities.Generic && availableTasks.Count == 0)
                {
                    if (roleTasks.TryGetValue(SimPersonalities.Generic, out var genericTasks))
                    {
                        availableTasks.AddRange(genericTasks);
                    }
                }
            }


            // Falls back to the home region only when the role search produced no tasks, whether
            // because the role was missing or because no personality matched.
            if (simPersonality == SimPersonalities.Generic && availableTasks.Count == 0)
            {
                RegionRep region = simData.HomeRegion;

                if (StoryTaskDataByRegion.TryGetValue(region, out var regionTasks))
                {
                    // Shuffled again with the same RNG before the region search, which changes the
                    // stored order a second time.
                    simData.SimPersonalities.Shuffle(GameStatePlayGame.GenerationsManager.RNG);

                    foreach (var quirk in simData.SimPersonalities)
                    {
                        if (regionTasks.TryGetValue(quirk, out var quirkTasks))
                        {
                            availableTasks.AddRange(quirkTasks);
                            simPersonality = quirk;
                            // Only this branch sets Region. That choice decides which base
                            // GetBaseLineID builds and which table GetStoryTaskData searches for
                            // the rest of the story.
                            dataType = GenerationsStoryTaskDataType.Region;
                            break;
                        }
                    }
                }
            }

            // Picks one entry from the gathered list, which holds a single personality's list or
            // the role's Generic list; this call also passes no RNG.
            var task = availableTasks.GetRandomItem();

            // The personality the list came from. It can differ from the QuirkType set in
            // CreateStoryData, and it is the one used in the task name and description keys and by
            // GetStoryTaskData.
            simData.StoryData.TaskPersonality = simPersonality;
            simData.StoryData.TaskID = task.ID;
            // The sim's role is stored even when the task came from the region table; Update reads
            // it back as the role override for task-ID lines.
            simData.StoryData.TaskRoleType = simData.SimRoleType;
            simData.StoryData.TaskDataType = dataType;


            // Returned only after the chosen entry's values have been copied, so the list is not
            // handed out again while still in use.
            GlobalObjectPool.Return(availableTasks);
        }

        /// <summary>
        /// Linear search of the player's task list that returns the first task whose
        /// GenerationsNPCID equals simData.ID, or null when none matches. Update uses it to check
        /// whether the story task is complete and to flag that task when the story ends.
        /// </summary>
        public static GameTask GetGameTask(GenerationsSimData simData)
        {
            foreach (var task in GameStatePlayGame.player.ptm.GameTasks)
            {
                if (task.GenerationsNPCID == simData.ID)
                {
                    return task;
                }
            }

            return null;
        }

        /// <summary>
        /// Base of every story text key. Role data gives GEN_NPC_STORY_ followed by the role, or by
        /// overrideRole when one is passed; Region data gives GEN_NPC_STORY_ followed by the home
        /// region. The whole string is upper-cased, so BlacksmithGeneral becomes
        /// GEN_NPC_STORY_BLACKSMITHGENERAL and Quill becomes GEN_NPC_STORY_QUILL. Any other
        /// TaskDataType throws, so the data type must be Role or Region before lines or task keys
        /// are built.
        /// </summary>
        public static string GetBaseLineID(GenerationsSimData simData, SimRoleType? overrideRole = null)
        {
            if (simData.StoryData.TaskDataType == GenerationsStoryTaskDataType.Role)
            {
                return $"GEN_NPC_STORY_{(overrideRole != null ? overrideRole.Value : simData.SimRoleType)}".ToUpper();

            }
            else if (simData.StoryData.TaskDataType == GenerationsStoryTaskDataType.Region)
            {
                // overrideRole is ignored here; region keys depend only on HomeRegion.
                return $"GEN_NPC_STORY_{simData.HomeRegion}".ToUpper();
            }

            throw new Exception($"Unhandled GenerationsStoryTaskDataType {simData.StoryData.TaskDataType}");
        }

        /// <summary>
        /// Region base regardless of TaskDataType, used as the second lookup in
        /// TryGetLineIDsByCategory. For a sim whose data type is already Region it matches
        /// GetBaseLineID.
        /// </summary>
        public static string GetBaseRegionLineID(GenerationsSimData simData)
        {
            return $"GEN_NPC_STORY_{simData.HomeRegion}".ToUpper();
        }

        /// <summary>
        /// A key counts as present only if TextManager returns at least one line; both null and an
        /// empty list mean missing.
        /// </summary>
        private static bool TryGetLinesByID(string id, out List<Text> lines)
        {
            lines = TextManager.GetLinesByKey(id);

            if (lines == null || lines.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the first text key that exists for a base: each of the sim's personalities in list
        /// order, then Generic, with suffix added after the personality. Example: base
        /// GEN_NPC_STORY_TRADER_START_1, personalities [Miser, Kind] and no suffix try
        /// ..._START_1_MISER, then ..._START_1_KIND, then ..._START_1_GENERIC. On failure lineID
        /// still holds the Generic key, so callers must check the return value rather than lineID.
        /// The list order comes from the last shuffle, not from TaskPersonality.
        /// </summary>
        public static bool TryGetLineIDForPersonality(string baseLineID, GenerationsSimData simData, out string lineID, string suffix = "")
        {
            foreach (var personality in simData.SimPersonalities)
            {
                // Only the personality part is upper-cased here; baseLineID and suffix go in
                // unchanged.
                lineID = baseLineID + $"_{personality}".ToUpper() + suffix;

                if (TryGetLinesByID(lineID, out var lines))
                {
                    return true;
                }
            }

            // Generic is always tried last. If the sim's list already contains Generic, the same
            // key is checked twice.
            lineID = baseLineID + $"_{SimPersonalities.Generic}".ToUpper() + suffix;
            if (TryGetLinesByID(lineID, out var genericLines))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Collects up to count text keys for one category, usually a step name. Index i starts at
        /// 1 and is appended as _i only when count is above 1. For each index it tries the
        /// data-type base, with overrideRole, through TryGetLineIDForPersonality, then the
        /// home-region base. An index found in neither is skipped, so the list can be shorter than
        /// count, in ascending index order. The method returns false with lineIDs null when nothing
        /// is found, which includes a count of 0 or less.
        /// </summary>
        public static bool TryGetLineIDsByCategory(GenerationsSimData simData, string category, out List<string> lineIDs, int count = 1, string suffix = "", SimRoleType? overrideRole = null)
        {
            lineIDs = null;

            for (int i = 1; i <= count; i++)
            {
                // Example: Trader role, category Start and count 2 give the bases
                // GEN_NPC_STORY_TRADER_START_1 and ..._START_2. Category TellMeAQuest with count 1
                // and suffix _2 ends as GEN_NPC_STORY_TRADER_TELLMEAQUEST_VULTURE_2 when Vulture
                // matches.
                string id = GetBaseLineID(simData, overrideRole) + $"_{category}".ToUpper();

                if (count > 1)
                {
                    id += $"_{i}";
                }

                if (TryGetLineIDForPersonality(id, simData, out string lineID, suffix))
                {
                    // Created lazily, so lineIDs is still null at the end when no index matched.
                    if (lineIDs == null)
                    {
                        lineIDs = new List<string>();
                    }

                    lineIDs.Add(lineID);
                    continue;
                }

                // Region fallback with the same category, index and suffix, so a region text set
                // can supply lines that the role set lacks.
                id = GetBaseRegionLineID(simData) + $"_{category}".ToUpper();

                if (count > 1)
                {
                    id += $"_{i}";
                }

                if (TryGetLineIDForPersonality(id, simData, out string regionLineID, suffix))
                {
                    if (lineIDs == null)
                    {
                        lineIDs = new List<string>();
                    }

                    lineIDs.Add(regionLineID);
                    continue;
                }
            }

            return lineIDs != null;
        }

        /// <summary>
        /// Advances each living generated NPC's story, working only on StorySteps[0]. NotStarted
        /// waits for a completed task where RequireTaskComplete is set and for the friendship
        /// rating, then finds the step's lines and moves to WaitingLine. WaitingLine keeps those
        /// lines queued for the NPC until the last one is seen as a scripted sequence's context,
        /// then empties the list and moves to Complete. Complete removes the step, posting the
        /// story task after Start and marking the story done after TaskComplete or End. A failed
        /// condition leaves the step unchanged for the next call.
        /// </summary>
        public static void Update()
        {
            foreach (var simRef in GameStatePlayGame.GenerationsManager.CurrentLivingGenerationsNPCs)
            {

                // An NPC with no save entry under its UniqueID is skipped; the story lives in that
                // save entry, not on the NPC object.
                if (GameStatePlayGame.saveData.GenerationsSimSaveData.TryGetValue(simRef.UniqueID, out var simData))
                {
                    // A null story or an empty step list means there is nothing left to advance.
                    if (simData.StoryData == null || simData.StoryData.StorySteps.Count == 0)
                    {
                        continue;
                    }

                    // Head of the queue: steps are sorted by StepOrder and removed when they
                    // complete, so this is the earliest unfinished step.
                    var currentStoryStep = simData.StoryData.StorySteps[0];
                    // Uses the indexer, not TryGetValue, so a step whose type has no StepTypeData
                    // entry throws here.
                    var storyMetadata = StepTypeData[currentStoryStep.StepType];

                    var stepStatus = currentStoryStep.StatusType;

                    switch (stepStatus)
                    {
                        case GenerationsStoryStepStatus.NotStarted:
                            // Only TaskComplete sets RequireTaskComplete. It waits until
                            // GetGameTask finds a task that has a noticeboard task marked
                            // Completed.
                            if (storyMetadata.RequireTaskComplete)
                            {
                                GameTask task = GetGameTask(simData);

                                if (task == null || task.noticeboardTask == null || task.noticeboardTask.Completed == false)
                                {
                                    continue;
                                }
                            }

                            // Ratings compare in enum order. The step waits while the NPC's
                            // current rating is below the step's need; for example, WaitForFriend
                            // waits for Friendly or higher.
                            if (simRef.Opinion.CurrentRating < storyMetadata.FriendshipNeeded)
                            {
                                continue;
                            }

                            // Defaults for plain step lines. A null suffix concatenates as
                            // nothing, and a null role makes the keys use the sim's own role.
                            string suffix = null;
                            SimRoleType? role = null;

                            if (storyMetadata.AddTaskIDSuffix)
                            {
                                // Steps keyed by task ID need a task. This call does nothing if
                                // the Start completion already assigned one.
                                AssignStoryTask(simData);

                                if (string.IsNullOrEmpty(simData.StoryData.TaskID))
                                {
                                    // Stops the whole update with an exception naming the sim and
                                    // its role.
                                    throw new Exception($"No story task assigned for {simData.Name} [{simData.SimRoleType}]");
                                }

                                // Example: TaskID "2" gives the suffix _2, so a Vulture
                                // TellMeAQuest key ends in _VULTURE_2.
                                suffix = $"_{simData.StoryData.TaskID}";
                                // Lines use the role stored when the task was assigned, not the
                                // sim's current role. A stored None falls back to the current
                                // role.
                                role = simData.StoryData.TaskRoleType;

                                if (role != null && role == SimRoleType.None)
                                {
                                    role = simData.SimRoleType;
                                }
                            }

                            // The step's type name is the category, so Start with LinesCount 2
                            // looks for START_1 and START_2. If no line exists, the step stays
                            // NotStarted and is tried again on the next call.
                            if (TryGetLineIDsByCategory(simData, currentStoryStep.StepType.ToString(), out var lineIDs, 
                                storyMetadata.LinesCount, suffix, role))
                            {
                                // Replaces rather than appends, so only the current step's lines
                                // are waited for.
                                simData.StoryData.WaitingLineIDs.Clear();
                                simData.StoryData.WaitingLineIDs.AddRange(lineIDs);

                                // Every step type takes the default branch, so finding lines
                                // always moves the step to WaitingLine.
                                switch (currentStoryStep.StepType)
                                {
                                    default:
                                        currentStoryStep.StatusType = GenerationsStoryStepStatus.WaitingLine;
                                        break;
                                }
                            }

                            break;
                        case GenerationsStoryStepStatus.WaitingLine:
                            // An empty list completes the step on this call; the Complete case
                            // then removes it on the next call.
                            if (simData.StoryData.WaitingLineIDs.Count == 0)
                            {
                                currentStoryStep.StatusType = GenerationsStoryStepStatus.Complete;
                                continue;
                            }

                            // The step ends when a scripted sequence for this NPC runs with the
                            // last waiting line as its context; earlier lines do not end it. The
                            // Count check above guarantees the last index exists. Clearing the
                            // list lets the next call mark the step Complete.
                            if (ScriptedSequenceManager.characterID == simRef.UniqueID)
                            {
                                if (ScriptedSequenceManager.context == simData.StoryData.WaitingLineIDs[simData.StoryData.WaitingLineIDs.Count - 1])
                                {
                                    simData.StoryData.WaitingLineIDs.Clear();
                                    continue;
                                }
                            }

                            // Until then, each waiting line the NPC's chat data does not hold is
                            // queued again. The HasLine check keeps a pending line from being
                            // queued twice, and a line no longer held is queued again on a later
                            // call.
                            for (int i = 0; i < simData.StoryData.WaitingLineIDs.Count; i++)
                            {
                                string lineID = simData.StoryData.WaitingLineIDs[i];

                                if (!simRef.saveData.simChatData.HasLine(lineID))
                                {
                                    simRef.saveData.simChatData.AddLineToSay(lineID, SimSaveData.TextType.RandomLine, true, -1, TextContextType.TaskFollowUp);
                                }
                            }

                            break;
                        case GenerationsStoryStepStatus.Complete:
                            // The step is removed before the branches below, so even when a branch
                            // continues early, the queue has already moved on.
                            simData.StoryData.StorySteps.Remove(currentStoryStep);

                            if (currentStoryStep.StepType == GenerationsStoryStepType.Start)
                            {
                                // The noticeboard task is posted when Start completes, so the
                                // story task is assigned here before it is looked up.
                                AssignStoryTask(simData);
                                // Null when the stored personality or ID has no entry in the table
                                // for the stored data type. In that case no task is posted, but
                                // the story still moves to its next step.
                                var taskData = GetStoryTaskData(simData);

                                if (taskData != null)
                                {
                                    // Sim-specific details replace the table's when the task type
                                    // has a branch in GetTaskDetails. The trigger object belongs
                                    // to the static table, so this assignment also changes that
                                    // entry for every later sim that draws it.
                                    var taskDetails = GetTaskDetails(simData, taskData, out string targetName);
                                    if (taskDetails != null)
                                    {
                                        taskData.TaskTrigger.details = taskDetails;
                                    }

                                    // No details means no task is posted. For example, MakeFriend
                                    // with no living adult below Love returns null, the table's
                                    // empty list is kept, and this branch is taken. Without a
                                    // posted task, the later TaskComplete step finds no task and
                                    // keeps waiting.
                                    if (taskData.TaskTrigger.details == null || taskData.TaskTrigger.details.Count == 0)
                                    {
                                        currentStoryStep.StepType = GenerationsStoryStepType.End;
                                        continue;
                                    }

                                    // Null, from RewardType None, keeps the table's rewards. Any
                                    // other result replaces them, again on the shared table entry.
                                    var taskRewards = GetTaskRewards(taskData);
                                    if (taskRewards != null)
                                    {
                                        taskData.TaskTrigger.rewards = taskRewards;
                                    }

                                    // Key example: Trader role, TaskPersonality Vulture and TaskID
                                    // 2 give GEN_NPC_STORY_TRADER_TASK_NAME_VULTURE_2. No
                                    // overrideRole is passed, so the base uses the sim's current
                                    // role, whereas the step lines used TaskRoleType.
                                    string nameKey = (GetBaseLineID(simData) + $"_TASK_NAME_{simData.StoryData.TaskPersonality}_{simData.StoryData.TaskID}").ToUpper();
                                    string descKey = (GetBaseLineID(simData) + $"_TASK_DESC_{simData.StoryData.TaskPersonality}_{simData.StoryData.TaskID}").ToUpper();

                                    
                                    // Created for the NPC's associated region and the NPC's
                                    // UniqueID; the text keys and story fields are set after
                                    // creation.
                                    var noticeBoardTask = taskData.TaskTrigger.CreateTask(simRef.GetAssociatedRegion(), simRef.UniqueID);
                                    noticeBoardTask.TaskGiverID = simRef.UniqueID;
                                    noticeBoardTask.NameKey = nameKey;
                                    noticeBoardTask.DescKey = descKey;

                                    noticeBoardTask.StoryTaskTextNPCID = simData.ID;
                                    // The name chosen by GetTaskDetails, or "" for task types that
                                    // target no other sim.
                                    noticeBoardTask.StoryTaskTargetName = targetName;

                                    // Wrapped as a GameTask flagged as a generations story, with
                                    // GenerationsNPCID set from the NPC's UniqueID, and then added
                                    // to the player's task manager.
                                    var task = new GameTask(noticeBoardTask);
                                    task.Name = nameKey;
                                    task.DescriptionKey = descKey;
                                    task.GenerationsNPCID = simRef.UniqueID;
                                    task.IsGenerationsStory = true;

                                    GameStatePlayGame.player.ptm.AddTask(task, false, false, true);
                                }
                            }
                            else if (currentStoryStep.StepType == GenerationsStoryStepType.End || currentStoryStep.StepType == GenerationsStoryStepType.TaskComplete)
                            {
                                // Closes the story: the task found by GetGameTask is flagged as
                                // completed and the NPC's UniqueID is added to
                                // NPCStoriesCompleted. If no task is found, neither happens.
                                GameTask task = GetGameTask(simData);
                                if (task != null)
                                {
                                    task.IsNPCStoryCompleted = true;

                                    GameStatePlayGame.saveData.NPCStoriesCompleted.Add(simRef.UniqueID);
                                }
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills {FULLNAME} in task text with a name, for example a target name. A null name leaves
        /// the text unchanged; an empty name removes the placeholder.
        /// </summary>
        public static string TaskTextReplace(string text, string name)
        {
            if (name == null)
            {
                return text;
            }

            return text.Replace("{FULLNAME}", name);
        }

        /// <summary>
        /// Finds again the task entry that AssignStoryTask chose, using the stored data type,
        /// TaskPersonality and TaskID. The role branch looks up the sim's current SimRoleType
        /// rather than TaskRoleType, and the region branch uses HomeRegion. Within a list, the
        /// first entry with the matching ID is returned, and a list with exactly one entry is
        /// returned whatever the ID, such as the single Quill Kind entry. Returns null when any
        /// lookup fails.
        /// </summary>
        public static GenerationsStoryTaskData GetStoryTaskData(GenerationsSimData simData)
        {
            if (simData.StoryData.TaskDataType == GenerationsStoryTaskDataType.Role)
            {
                if (!StoryTaskDataByRole.TryGetValue(simData.SimRoleType, out var roleTasks))
                {
                    return null;
                }

                if (!roleTasks.TryGetValue(simData.StoryData.TaskPersonality, out var quirkTasks))
                {
                    return null;
                }

                foreach (var task in quirkTasks)
                {
                    if (task.ID == simData.StoryData.TaskID || quirkTasks.Count == 1)
                    {
                        return task;
                    }
                }
            }
            else if (simData.StoryData.TaskDataType == GenerationsStoryTaskDataType.Region)
            {
                if (!StoryTaskDataByRegion.TryGetValue(simData.HomeRegion, out var regionTasks))
                {
                    return null;
                }

                if (!regionTasks.TryGetValue(simData.StoryData.TaskPersonality, out var quirkTasks))
                {
                    return null;
                }

                foreach (var task in quirkTasks)
                {
                    if (task.ID == simData.StoryData.TaskID || quirkTasks.Count == 1)
                    {
                        return task;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds sim-specific trigger details for the task types that need them. Every other type
        /// returns null, so Update keeps the table's details. targetName starts as "", and only the
        /// two branches that pick another sim change it.
        /// </summary>
        public static List<TriggerDetailBase> GetTaskDetails(GenerationsSimData simData, GenerationsStoryTaskData taskData, out string targetName)
        {
            targetName = "";

            switch (taskData.TaskType)
            {
                // Half-price purchase of this sim's own house, identified by its HouseID.
                case GenerationsStoryTaskType.BuyMyShop:
                    {
                        return new List<TriggerDetailBase>()
                        {
                            new TriggerDetailBoughtShop()
                            {
                                HomeID = simData.HouseID,
                                IsHalfPrice = true,
                            }
                        };
                    }
                case GenerationsStoryTaskType.MakeFriend:
                    {
                        // GetLivingAdults receives this sim's ID and returns a pooled list that
                        // must be given back below. Shuffling makes the first qualifying adult a
                        // random one.
                        List<GenerationsSimData> livingSims = GameStatePlayGame.GenerationsManager.GetLivingAdults(simData.ID);
                        livingSims.Shuffle(GameStatePlayGame.GenerationsManager.RNG);

                        GenerationsSimData burnedSim = null;

                        foreach (var genSim in livingSims)
                        {

                            // Picks the first adult whose opinion rating is below Love in enum
                            // order.
                            if (genSim.NPC.Opinion.CurrentRating < FriendshipRating.Love)
                            {
                                burnedSim = genSim;
                                break;
                            }
                        }

                        // Returned before the null check, so the pooled list goes back to the pool
                        // on both paths.
                        GlobalObjectPool.Return(livingSims);

                        if (burnedSim == null)
                        {
                            // No candidate: the null result makes Update keep the table's empty
                            // details and skip posting the task.
                            return null; 
                        }

                        targetName = burnedSim.Name;

                        return new List<TriggerDetailBase>()
                        {
                            new TriggerDetailMakeFriend()
                            {
                                SimID = burnedSim.ID,
                            }
                        };
                    }
                // The target is this sim itself, with the trait from the table entry.
                case GenerationsStoryTaskType.GiveItemTrait:
                    {
                        return new List<TriggerDetailBase>()
                        {
                            new TriggerDetailGiveSimItemTrait()
                            {
                                SimID = simData.ID,
                                Trait = taskData.GiveItemTrait,
                            }
                        };
                    }
                // Uses this sim's own HouseID, as BuyMyShop does.
                case GenerationsStoryTaskType.BuyAllShopItems:
                    {
                        return new List<TriggerDetailBase>()
                        {
                            new TriggerDetailBuyAllShopItems()
                            {
                                HomeID = simData.HouseID,
                            }
                        };
                    }
                case GenerationsStoryTaskType.GiveRandomSimItemTrait:
                    {
                        // A random adult from the pooled list, chosen with the generations RNG.
                        // The list goes back to the pool right after the pick, and only the picked
                        // sim's name and ID are used after that.
                        var livingSims = GameStatePlayGame.GenerationsManager.GetLivingAdults(simData.ID);
                        var sim = livingSims.GetRandomItem(GameStatePlayGame.GenerationsManager.RNG);
                        GlobalObjectPool.Return(livingSims);

                        targetName = sim.Name;

                        return new List<TriggerDetailBase>()
                        {
                            new TriggerDetailGiveSimItemTrait()
                            {
                                SimID = sim.ID,
                                Trait = taskData.GiveItemTrait,
                            }
                        };
                    }
            }

            return null;
        }

        /// <summary>
        /// Maps RewardType to a new reward list. None returns null so Update keeps the table's
        /// rewards. Every other value, including one with no case here, returns a list that
        /// replaces the table's rewards even when it is empty.
        /// </summary>
        public static List<TriggerRewardBase> GetTaskRewards(GenerationsStoryTaskData taskData)
        {
            var rewards = new List<TriggerRewardBase>();


            switch (taskData.RewardType)
            {
                case GenerationsStoryRewardType.None:
                    return null;
                case GenerationsStoryRewardType.ShopDiscount:
                    {
                        // Discount as a game modifier with the generated-story source type and a
                        // value of 0.75.
                        rewards.Add(new TriggerRewardGameModifier()
                        {
                            GameModifierType = EventGameModifierType.SimShopDiscount,
                            GameModifierSourceType = EventGameModifierSourceType.GeneratedStory,
                            GameModifierValue = 0.75f, 
                        });
                    }
                    break;
                case GenerationsStoryRewardType.Bundle5StarMonsterParts:
                    {
                        // Five-argument overload: 3 to 5 items, each rated 5.
                        AddItemBundleByFilter(FilterForItems.MONSTER, rewards, 3, 5, 5);
                    }
                    break;
                case GenerationsStoryRewardType.Bundle5StarFish:
                    {
                        AddItemBundleByFilter(FilterForItems.FISH, rewards, 3, 5, 5);
                    }
                    break;
                case GenerationsStoryRewardType.Bundle5StarMeals:
                    {
                        AddItemBundleByFilter(FilterForItems.COOKED, rewards, 3, 5, 5);
                    }
                    break;
                case GenerationsStoryRewardType.Bundle5StarTools:
                    {
                        // Minimum and maximum are both 2, so exactly two tools, each rated 5.
                        AddItemBundleByFilter(FilterForItems.TOOLS, rewards, 2, 2, 5);
                    }
                    break;
                case GenerationsStoryRewardType.Bundle5StarWeapons:
                    {
                        AddItemBundleByFilter(FilterForItems.WEAPONS, rewards, 2, 2, 5);
                    }
                    break;
                case GenerationsStoryRewardType.Bundle5StarFlowers:
                    {
                        AddItemBundleByFilter(FilterForItems.FLOWERCOMPETITION, rewards, 3, 5, 5);
                    }
                    break;
                case GenerationsStoryRewardType.Bundle5StarFishFae:
                    {
                        // Seven-argument form with Fae rarity: 3 to 5 fish, each with a star
                        // rating rolled between 5 and 5, drawn only from Fae fish unless no fish
                        // matches Fae.
                        AddItemBundleByFilter(FilterForItems.FISH, rewards, 3, 5, 5,5, ItemRequestRarity.Fae);
                    }
                    break;
                case GenerationsStoryRewardType.Bundle5StarFlowersFae:
                    {
                        AddItemBundleByFilter(FilterForItems.FLOWERCOMPETITION, rewards, 3, 5, 5, 5, ItemRequestRarity.Fae);
                    }
                    break;
                case GenerationsStoryRewardType.Bundle5StarOreFae:
                    {
                        AddItemBundleByFilter(FilterForItems.ORE, rewards, 3, 5, 5, 5, ItemRequestRarity.Fae);
                    }
                    break;
                case GenerationsStoryRewardType.BundleEffigies:
                    {
                        // One reward per Effigies entry: a single 1-star copy, with the entry cast
                        // to its int item ID.
                        foreach (var item in Effigies)
                        {
                            rewards.Add(new TriggerRewardItem()
                            {
                                ItemID = (int)item,
                                StarRating = 1,
                                Quantity = 1,
                            });
                        }
                    }
                    break;
                    
            }

            return rewards;
        }

        /// <summary>
        /// Fixed-size overload: count and star rating are both exact, so a count of 2 adds two
        /// items at that rating.
        /// </summary>
        public static void AddItemBundleByFilter(FilterForItems filter, List<TriggerRewardBase> items, int count, int starRating)
        {
            AddItemBundleByFilter(filter, items, count, count, starRating, starRating, ItemRequestRarity.Any);
        }

        /// <summary>
        /// Range overload: the count is rolled between minCount and maxCount inclusive, and the
        /// star rating is fixed.
        /// </summary>
        public static void AddItemBundleByFilter(FilterForItems filter, List<TriggerRewardBase> items, int minCount, int maxCount, int starRating)
        {
            AddItemBundleByFilter(filter, items, minCount, maxCount, starRating, starRating, ItemRequestRarity.Any);
        }

        /// <summary>
        /// Adds distinct random items from the filter's pool to items. A rarity other than Any
        /// removes items that do not match it; if that leaves nothing, the unfiltered pool is
        /// fetched again. The target size is rolled once, and items are drawn without replacement
        /// until the list reaches that size or the pool runs out.
        /// </summary>
        public static void AddItemBundleByFilter(FilterForItems filter, List<TriggerRewardBase> items, int minCount, int maxCount, int minStarRating, int maxStarRating, ItemRequestRarity rarity = ItemRequestRarity.Any)
        {
            // A pooled list. Every path returns it, including the replacement list fetched in the
            // rarity fallback.
            var itemList = GetItemsByFilter(filter);

            if (rarity != ItemRequestRarity.Any)
            {
                // Walks backwards so that RemoveAt does not shift the indices still to be checked.
                for (int i = itemList.Count - 1; i >= 0; i--)
                {
                    if (!ItemRequest.ItemMatchesRarity(rarity, (int)itemList[i]))
                    {
                        itemList.RemoveAt(i);
                    }
                }

                if (itemList.Count <= 0)
                {
                    GlobalObjectPool.Return(itemList);
                    itemList = GetItemsByFilter(filter);
                }
            }
        

            // Random.Next excludes its upper bound, hence the +1: min 3 and max 5 give 3, 4 or 5.
            int count = GameStatePlayGame.GenerationsManager.RNG.Next(minCount, maxCount + 1);

            // Compares against the whole list, so rewards already in items count toward the
            // target. GetTaskRewards passes a new list, so there the target equals the number of
            // items added.
            while (items.Count < count)
            {
                if (itemList.Count == 0)
                {
                    break;
                }

                var item = itemList.GetRandomItem(GameStatePlayGame.GenerationsManager.RNG);
                // Removed after the pick so the same item cannot be rewarded twice.
                itemList.Remove(item);

                // Each reward is one item with its own star rating, rolled inclusively between the
                // minimum and maximum; with 5 and 5 it is always 5.
                items.Add(new TriggerRewardItem()
                {
                    ItemID = (int)item,
                    StarRating = GameStatePlayGame.GenerationsManager.RNG.Next(minStarRating, maxStarRating + 1),
                    Quantity = 1,
                });
            }

            GlobalObjectPool.Return(itemList);
        }
    }
}
