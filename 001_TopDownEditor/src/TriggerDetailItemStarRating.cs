/*
 * Sets a minimum star rating, between 1 and 5, on the item that a cooking, item-wanted, request or
 * lost-item task asks for. Any other task type throws.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class TriggerDetailItemStarRating : TriggerDetailBase
    {
        [Counter(1, 5)]
        public int starRating = 1;

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardCookingTask cookingTask = task as NoticeboardCookingTask;
            if (cookingTask != null)
            {
                cookingTask.MinimumRating = starRating;
                return;
            }
            NoticeboardItemWantedTask itemWantedTask = task as NoticeboardItemWantedTask;
            if (itemWantedTask != null)
            {
                itemWantedTask.MinimumRating = starRating;
                return;
            }
            NoticeboardRequestTask request = task as NoticeboardRequestTask;
            if (request != null)
            {
                // For request tasks, only the last request gets the rating. With no requests the
                // detail does nothing, so it has to follow the detail that adds the request.
                if (request.requests.Count > 0)
                {
                    ItemRequest itemRequest = request.requests[request.requests.Count - 1] as ItemRequest;
                    itemRequest.StarRating = starRating;
                }
            }
            else
            {
                // Lost-item tasks are checked only after the request check fails.
                NoticeboardLostItemTask lostTask = task as NoticeboardLostItemTask;
                if (lostTask != null)
                {
                    lostTask.StarRating = starRating;
                    return;
                }
                throw new Exception();
            }
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Player needs at least {0} quality for the item", starRating);
        }
    }
}
