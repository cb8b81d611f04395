/*
 * Runs a noticeboard task in which the player hands a chosen item to a sim. Delivery arrives
 * through OnGiftRecievedFromUI and HandleGift, which check the item ID and star rating before
 * calling HandleGiftComplete. Update does nothing, and both constructors set SuppressTaskUpdate.
 * TargetSimID picks the recipient: SimID when it is set, otherwise the task giver. Guidance
 * depends on whether the player carries the item: GetMapID returns the recipient's level only when
 * the item is held, and ShouldOnlyLeadToRegion is true while it is not.
 */
using MonoProtoFramework;
using System;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class NoticeboardItemWantedTask : NoticeboardTask
    {
        public int WantedItemID = 1;
        /// <summary>
        /// A value of 0 accepts any star rating.
        /// </summary>
        public int MinimumRating = 0;

        public int SimID = -1;

        public int TargetSimID
        {
            // With SimID at -1, the task giver is the one who receives the item.
            get { return SimID != -1 ? SimID : TaskGiverID; }
        }

        public NoticeboardItemWantedTask() : base()
        {
            SuppressTaskUpdate = true;
        }

        public NoticeboardItemWantedTask(int triggerUID) : base(triggerUID)
        {
            SuppressTaskUpdate = true;
        }

        protected override string InternalGetFavourText(string text)
        {
            string itemName = LootManager.FullItemLookup[WantedItemID].Name;
            string itemTag = StringCache.GetItemTag(WantedItemID);
            return text.Replace("{ITEMNAME}", itemName).Replace("{ITEMTAG}", itemTag);
        }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.Item_Wanted;
        }

        internal override void LogTaskComplete()
        {
            GameStatePlayGame.log.AddEntry(LogEntryType.ITEMWANTED_COMPLETE, TargetSimID, WantedItemID);
        }

        internal override bool RequiresItemDelivery()
        {
            return true;
        }

        internal override bool ShouldOnlyLeadToRegion()
        {
            // Returns true while the inventory lacks the wanted item.
            return !GameStatePlayGame.player.Inventory.ContainsItemOfID(WantedItemID);
        }

        internal override Vector2 GetExactThatterwayTarget()
        {
            return GetTargetBasedOnNPCID(TargetSimID);
        }

        protected override string InternalGetPinnedTaskText()
        {
            return GetTaskDisplayText() + ": " + LootManager.FullItemLookup[WantedItemID].Name;
        }

        internal override int GetMapID()
        {
            // Returns -1 when the recipient is unknown or the player is not yet carrying the item.
            if (SimManager.PermanentSimLookup.ContainsKey(TargetSimID) && GameStatePlayGame.player.Inventory.ContainsItemOfID(WantedItemID))
                return SimManager.PermanentSimLookup[TargetSimID].AssociatedLevel;

            return -1;
        }

        protected override string InternalGetDisplayDescription()
        {
            if (TextID == -1)
                TextID = BaseGame.randgenerator.Next(TextManager.GetGroupCount("WANTED_ITEM_TASK"));

            return string.Format(TextManager.GiveMeSpecificTextFromGroup("WANTED_ITEM_TASK", TextID, SimManager.PermanentSimLookup[TargetSimID]), SimManager.PermanentSimLookup[TargetSimID].Name, NewUI.Settings.NoticeBoard ? StringCache.GetItemTag(WantedItemID) : LootManager.FullItemLookup[WantedItemID].Name);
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
            // For example, with MinimumRating 3 a 2-star gift returns false and a 3-star gift
            // completes the task. Quantity is not checked.
            if ((int)itemType == WantedItemID)
            {
                if (MinimumRating == 0 || starRating >= MinimumRating)
                {
                    HandleGiftComplete(itemType, starRating, true);
                    return true;
                }
            }

            return false;
        }

        internal override bool RequiresItem(int itemID)
        {
            return itemID == WantedItemID;
        }
    }
}
