/*
 * Runs a lost-item noticeboard task with two phases, switched by ObtainedLostItem. Before the item
 * is obtained, GetMapID points at LevelID and the pinned text is the base display text.
 * Afterwards, the description and pinned text come from LostItem_AfterFound with the item tag, and
 * GetMapID points at the task giver's current level. Completion comes from a gift matching
 * LostItemID through OnGiftRecievedFromUI and HandleGift. Update is empty and SuppressTaskUpdate
 * is set.
 */
using MonoProtoFramework;
using System;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class NoticeboardLostItemTask : NoticeboardTask
    {
        public int LevelID = -1;
        public int LostItemID;
        public bool ObtainedLostItem = false;
        public int StarRating = -1;
        public string LevelRegionName;
        public bool IsBuried;

        public NoticeboardLostItemTask() : base()
        {
            SuppressTaskUpdate = true;
        }

        public NoticeboardLostItemTask(int triggerUID) : base(triggerUID)
        {
            SuppressTaskUpdate = true;
        }

        /// <summary>
        /// Story text gets the same {ITEMTAG} and {LEVELNAME} replacement as favour text.
        /// </summary>
        internal override string InternalGetStoryTaskText(string text)
        {
            return InternalGetFavourText(text);
        }

        protected override string InternalGetFavourText(string text)
        {
            // The lookup key joins the prefix and LevelID, so LevelID 12 gives "MapName_12".
            string mapName = TextManager.Get("MapName_" + LevelID, null);
            string itemTag = StringCache.GetItemTag(LostItemID);
            return text.Replace("{ITEMTAG}", itemTag).Replace("{LEVELNAME}", mapName);
        }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.Lost_Item;
        }

        internal override bool RequiresItemDelivery()
        {
            return true;
        }

        internal override void LogTaskComplete()
        {
            GameStatePlayGame.log.AddEntry(LogEntryType.LOST_ITEM_COMPLETE, TaskGiverID, LevelID, LostItemID);
        }

        /// <summary>
        /// Both switches follow ObtainedLostItem, so the internal description and pinned text are
        /// offered only after the item is found.
        /// </summary>
        internal override bool UseInternalGetDisplayDescription()
        {
            return ObtainedLostItem;
        }

        internal override bool UseInternalGetPinnedTaskText()
        {
            return ObtainedLostItem;
        }

        /// <summary>
        /// The description reuses the pinned text, so both show the same found-item message.
        /// </summary>
        protected override string InternalGetDisplayDescription()
        {
            return InternalGetPinnedTaskText();
        }

        protected override string InternalGetPinnedTaskText()
        {
            if (ObtainedLostItem)
            {
                ScriptSimBase ssb = SimManager.GetSimFromPermOrTempLists(TaskGiverID);
                string original = TextManager.Get("LostItem_AfterFound", ssb);
                string itemTag = StringCache.GetItemTag(LostItemID);
                return original.Replace("{ITEMTAG}", itemTag);
            }
            return GetTaskDisplayText();
        }

        internal override int GetMapID()
        {
            // There are three cases. Once the item is found and the giver is known, this returns
            // the giver's current level. Before it is found, it returns the lost item's level.
            // Once it is found but the giver is not in PermanentSimLookup, it returns -1.
            if (ObtainedLostItem && SimManager.PermanentSimLookup.ContainsKey(TaskGiverID))
            {
                return SimManager.PermanentSimLookup[TaskGiverID].CurrentLevel;
            }
            else if (!ObtainedLostItem)
            {
                return LevelID;
            }
            else
            {
                return -1;
            }
        }

        internal override void Update()
        {

        }

        public override bool OnGiftRecievedFromUI(ItemLookup itemType, int starRating, int quantity)
        {
            return HandleGift(itemType, starRating, quantity);
        }

        public bool HandleGift(ItemLookup itemType, int starRating, int quantity)
        {
            // Any star rating and quantity is accepted as long as the item ID matches.
            if ((int)itemType == LostItemID)
            {
                HandleGiftComplete(itemType, starRating, true);
                return true;
            }

            return false;
        }

        internal override bool RequiresItem(int itemID)
        {
            return itemID == LostItemID;
        }

        internal void FixLegacyItemTask()
        {
            // A legacy item ID is replaced with a random pick from loot table index 40.
            // ObtainedLostItem is cleared so the task returns to its search phase.
            if (LootManager.IsLegacyItem(LostItemID))
            {
                LostItemID = LootManager.LootTables[40].GetRandomLoot();
                ObtainedLostItem = false;
            }
        }
    }
}
