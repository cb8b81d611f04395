/*
 * Abstract base for the detail entries that describe and adjust noticeboard tasks. Every concrete
 * detail type is registered with XmlSerializer so that fields typed as the base can round-trip.
 * Subclasses supply display text and may override AdjustTask, GetExamples and FitsDetail. The
 * helpers scan the loot table for fitting items, pick one at random, and set which sim a task
 * follows.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using System.Xml.Serialization;

using global::TopDownEditor.Combat;

namespace TopDownEditor
{
    // XmlSerializer only deserializes derived types listed here. A new subclass stored through a
    // TriggerDetailBase member must also be added to this list, or serialization fails.
    [XmlInclude(typeof(TriggerDetailLootTable))]
    [XmlInclude(typeof(TriggerDetailItemType))]
    [XmlInclude(typeof(TriggerDetailFilterForItems))]
    [XmlInclude(typeof(TriggerDetailItemTypeWithinCost))]
    [XmlInclude(typeof(TriggerDetailItemTypeUnfound))]
    [XmlInclude(typeof(TriggerDetailItemID))]
    [XmlInclude(typeof(TriggerDetailItemQuantity))]
    [XmlInclude(typeof(TriggerDetailItemStarRating))]
    [XmlInclude(typeof(TriggerDetailItemFromIngredients))]
    [XmlInclude(typeof(TriggerDetailCookingRequestType))]
    [XmlInclude(typeof(TriggerDetailExpectedHourRange))]
    [XmlInclude(typeof(TriggerDetailWantedItem))]
    [XmlInclude(typeof(TriggerDetailRegion))]
    [XmlInclude(typeof(TriggerDetailWaterTillGrown))]
    [XmlInclude(typeof(TriggerDetailBoughtShop))]
    [XmlInclude(typeof(TriggerDetailKilledEnemy))]
    [XmlInclude(typeof(TriggerDetailPrankFamily))]
    [XmlInclude(typeof(TriggerDetailHireSim))]
    [XmlInclude(typeof(TriggerDetailGoToRegion))]
    [XmlInclude(typeof(TriggerDetailShowPopupNote))]
    [XmlInclude(typeof(TriggerDetailPlayGame))]
    [XmlInclude(typeof(TriggerDetailItemSimTarget))]
    [XmlInclude(typeof(TriggerDetailMine))]
    [XmlInclude(typeof(TriggerDetailFarmGrowing))]
    [XmlInclude(typeof(TriggerDetailRegionThrowItemInWater))]
    [XmlInclude(typeof(TriggerDetailMakeFriend))]
    [XmlInclude(typeof(TriggerDetailHasTrait))]
    [XmlInclude(typeof(TriggerDetailMatchesItemFilter))]
    [XmlInclude(typeof(TriggerDetailGiveSimItemTrait))]
    [XmlInclude(typeof(TriggerDetailBuyAllShopItems))]
    [XmlInclude(typeof(TriggerDetailMatchesPickupType))]
    [XmlInclude(typeof(TriggerDetailWinCompetition))]
    [XmlInclude(typeof(TriggerDetailKillEliteMonster))]
    [XmlInclude(typeof(TriggerDetailCombatCounters))]
    [XmlInclude(typeof(TriggerDetailCombatCombos))]
    [XmlInclude(typeof(TriggerDetailFindBook))]
    [XmlInclude(typeof(TriggerDetailScriptedEventType))]
    [XmlInclude(typeof(TriggerDetailLevelLookup))]
    [XmlInclude(typeof(TriggerDetailHourRange))]
    [XmlInclude(typeof(TriggerDetailClearWitchHunterTasks))]
    [XmlInclude(typeof(TriggerDetailAnnualDance))]
    [XmlInclude(typeof(TriggerDetailAnimalRescueType))]
    [XmlInclude(typeof(TriggerDetailRandomTrait))]
    [XmlInclude(typeof(TriggerDetailRandomNPCFromHaven))]
    [XmlInclude(typeof(TriggerDetailItemRarity))]
    [XmlInclude(typeof(TriggerDetailThatterway))]
    [XmlInclude(typeof(TriggerDetailLevelRegion))]
    [XmlInclude(typeof(TriggerDetailLostItemBuried))]
    [XmlInclude(typeof(TriggerDetailGoddess))]
    public abstract class TriggerDetailBase
    {
        internal abstract string GetDisplayInfo();
        // The default leaves the task unchanged; subclasses override it to write their settings
        // into the task.
        internal virtual void AdjustTask(NoticeboardTask task)
        {
        }

        internal virtual string GetExamples()
        {
            return "";
        }

        // FitsDetail gets the list index, but the result holds each item's UniqueID. The two
        // differ whenever IDs are not dense, so overrides must index EAItems themselves. With the
        // base FitsDetail, the list is empty.
        protected List<int> GetItemIDsFittingDetails()
        {
            List<int> itemIDs = new List<int>();
            for (int i = 0; i < LootManager.EAItems.Count; i++)
            {
                if (FitsDetail(i))
                {
                    itemIDs.Add(LootManager.EAItems[i].UniqueID);
                }
            }

            return itemIDs;
        }

        // If nothing fits, the ref argument keeps its prior value. Otherwise Next(count) picks a
        // uniform index from 0 to count - 1. For three matches, it picks index 0, 1 or 2.
        protected void SetRandomItemIDFittingsDetailsIfAvailable(ref int itemIDToSet)
        {
            var itemIDs = GetItemIDsFittingDetails();
            if (itemIDs.Count > 0)
            {
                itemIDToSet = itemIDs[BaseGame.randgenerator.Next(itemIDs.Count)];
            }
        }

        // The parameter is an index into LootManager.EAItems, not an item ID. The base rejects
        // every item.
        protected virtual bool FitsDetail(int i)
        {
            return false;
        }

        // A SimFollowID of -1 means no follower is assigned yet. An existing follower is never
        // replaced. With follow true and simID omitted, the task giver becomes the follower. For
        // example, SimFollowID -1 and TaskGiverID 7 gives 7, while simID 12 gives 12. Passing
        // follow false only clears the flag and keeps the stored ID.
        protected void SetTaskSimFollower(NoticeboardTask task, bool follow, int simID = -1)
        {
            task.SimFollow = follow;
            if (follow && task.SimFollowID == -1)
            {
                if(simID == -1)
                {
                    task.SimFollowID = task.TaskGiverID;
                }
                else
                {
                    task.SimFollowID = simID;
                }
            }
        }

        // The default reports no dungeon type; only overriding details return one.
        public virtual CombatDungeonType? GetDungeonType()
        {
            return null;
        }
    }
}
