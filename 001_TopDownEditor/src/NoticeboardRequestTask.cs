/*
 * Noticeboard task made of several item requests for one sim, completed when every request reports
 * completion. A gift from the UI goes to the first item request that needs that item, which
 * records the item, star rating and quantity. Completion logging and the description walk all
 * requests in order, and navigation targets the receiving sim's level and its home's postbox.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class NoticeboardRequestTask : NoticeboardTask
    {
        public string Key;
        public List<NoticeboardRequest> requests = new List<NoticeboardRequest>();
        public ItemRequestRarity RandomItemRarity;

        // The sim who will receive the request.
        public int SimID = -1;

        public int TargetSimID
        {
            // A SimID of -1 means the task giver receives the request.
            get { return SimID != -1 ? SimID : TaskGiverID; }
        }

        public NoticeboardRequestTask() : base()
        {
            // Both constructors set SuppressTaskUpdate, so tasks built either way carry the same
            // setting.
            SuppressTaskUpdate = true;
        }

        public NoticeboardRequestTask(int triggerUID) : base(triggerUID)
        {
            SuppressTaskUpdate = true;
        }

        protected override string InternalGetFavourText(string text)
        {
            if (requests.Count <= 0)
                return text;

            // A single request uses the unindexed replacement. Several requests pass their
            // zero-based index so each fills its own placeholders.
            if (requests.Count == 1)
            {
                ItemRequest request = requests[0] as ItemRequest;
                text = NoticeboardTaskManager.ItemTextReplace(text, request.UID);
            }
            else
            {
                for (int i = 0; i < requests.Count; i++)
                {
                    ItemRequest request = requests[i] as ItemRequest;
                    text = NoticeboardTaskManager.ItemTextReplace(text, request.UID, i);
                }
            }
            return text;
        }

        internal override string InternalGetStoryTaskText(string text)
        {
            return InternalGetFavourText(text);
        }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.Big_Request;
        }

        protected override string InternalGetTaskDisplayText()
        {
            // An empty or whitespace Key falls back to the fixed "Big Request" label.
            return string.IsNullOrWhiteSpace(Key) ? "Big Request" : Key;
        }

        protected override string InternalGetNoticeboardText()
        {
            return string.IsNullOrWhiteSpace(Key) ? "Big Request" : Key;
        }

        internal override bool RequiresItemDelivery()
        {
            return true;
        }

        protected override string InternalGetPinnedTaskText()
        {
            // Pinned text is the display text followed, on a new line, by the full description.
            return GetTaskDisplayText() + "\n" + GetDisplayDescription();
        }

        internal override void LogTaskComplete()
        {
            for (int i = 0; i < requests.Count; i++)
            {
                requests[i].LogComplete();
            }
        }

        protected override string InternalGetDisplayDescription()
        {
            StringBuilder sb = new StringBuilder();
            // The description is the target sim's name, a localised lead-in, then one request per
            // line.
            sb.Append(SimManager.PermanentSimLookup[TargetSimID].Name);
            sb.Append(" " + TextManager.Get("BigRequest_AfterTheFollowing"));
            for (int i = 0; i < requests.Count; i++)
            {
                sb.Append(requests[i].ToString());
                sb.Append("\n");
            }
            return sb.ToString();
        }

        internal override int GetMapID()
        {
            ScriptSimBase target = SimManager.GetSimFromPermOrTempLists(TargetSimID);
            if (target == null) return base.GetMapID();
            return target.AssociatedLevel;
        }

        internal override bool ShouldOnlyLeadToRegion()
        {
            ScriptSimBase target = SimManager.GetSimFromPermOrTempLists(TargetSimID);
            if (target == null) return true;
            return !(GameStatePlayGame.GetCurrentMapID() == target.AssociatedLevel);
        }

        internal override Vector2 GetExactThatterwayTarget()
        {
            ScriptSimBase target = SimManager.GetSimFromPermOrTempLists(TargetSimID);
            if (target == null) return Vector2.Zero;
            InteractableObject io = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Postbox, target.AssociatedHome);
            if (io == null) return Vector2.Zero;
            return io.GetNavPoint().ToVector2();
        }

        internal override void Update()
        {
            // Once complete, the task stays complete. Otherwise completion is recomputed as "all
            // requests complete", which holds at once for an empty list.
            if (Completed) return;
            Completed = true;
            for (int i = 0; i < requests.Count; i++)
            {
                if (!requests[i].IsCompleted())
                    Completed = false;
            }
        }

        public override bool OnGiftRecievedFromUI(ItemLookup itemType, int starRating, int quantity)
        {
            return HandleGift(itemType, starRating, quantity);
        }

        public bool HandleGift(ItemLookup itemType, int starRating, int quantity)
        {
            foreach (NoticeboardRequest request in requests)
            {
                // Only item requests can take a gift, and the first match takes all of it.
                if (request is ItemRequest)
                {
                    if (request.RequiresItem((int)itemType))
                    {
                        ItemRequest ir = request as ItemRequest;
                        // HandleGiftComplete runs before the request's fields are written. The
                        // gifted ID and star rating overwrite earlier values while Given
                        // accumulates, so gifts of 2 and then 3 leave Given at 5.
                        HandleGiftComplete(itemType, starRating, false);
                        ir.GiftedItemID = (int)itemType;
                        ir.GiftedItemStarRating = starRating;
                        ir.Given += quantity;
                        return true;
                    }
                }
            }

            // False tells the caller that no request wanted this item.
            return false;
        }

        internal override bool RequiresItem(int itemID)
        {
            // True when any request needs the item.
            for (int i = 0; i < requests.Count; i++)
            {
                if (requests[i].RequiresItem(itemID))
                    return true;
            }

            return false;
        }
    }
}
