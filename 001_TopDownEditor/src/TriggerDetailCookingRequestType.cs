/*
 * Sets a cooking task's request type, plus the item ID when a specific item is wanted. Applying it
 * to any other task type throws.
 */
using System;

namespace TopDownEditor
{
    public class TriggerDetailCookingRequestType : TriggerDetailBase
    {
        public CookingRequestType cookingRequest;
        [Item]
        public int SpecificItemID = 1;

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardCookingTask cookingTask = task as NoticeboardCookingTask;
            if (cookingTask != null)
            {
                cookingTask.cookingRequestType = cookingRequest;
                // For other request types, SpecificID keeps whatever an earlier detail set.
                if (cookingRequest == CookingRequestType.SPECIFIC_ITEM)
                {
                    cookingTask.SpecificID = SpecificItemID;
                }
            }
            else
            {
                throw new Exception();
            }
        }

        internal override string GetDisplayInfo()
        {
            if (cookingRequest == CookingRequestType.SPECIFIC_ITEM)
            {
                // Assumes SpecificItemID is a key in FullItemLookup.
                return "Player needs to cook " + LootManager.FullItemLookup[SpecificItemID].Name;
            }
            return string.Format("Player needs to cook {0} meal", cookingRequest);
        }
    }
}
