/*
 * Rolls an inclusive random quantity and applies it to the last item request, or to a
 * tinkerer/blacksmith task's count. Any other task type throws.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    public class TriggerDetailItemQuantity : TriggerDetailBase
    {
        [Counter(1, 100)]
        public int quantityMin = 1;

        [Counter(1, 100)]
        public int quantityMax = 1;

        internal override void AdjustTask(NoticeboardTask task)
        {
            NoticeboardRequestTask request = task as NoticeboardRequestTask;
            if (request != null)
            {
                // With no request yet, nothing is set, so this detail has to come after the detail
                // that adds the request.
                if (request.requests.Count > 0)
                {
                    ItemRequest itemRequest = request.requests[request.requests.Count - 1] as ItemRequest;
                    // The +1 makes quantityMax inclusive. For example, 2–5 can give 2, 3, 4 or 5.
                    itemRequest.Count = BaseGame.randgenerator.Next(quantityMin, quantityMax + 1);
                }
            }
            else
            {
                NoticeboardTinkererBlacksmithTask tinkeringTask = task as NoticeboardTinkererBlacksmithTask;
                if(tinkeringTask != null)
                {
                    tinkeringTask.Count = BaseGame.randgenerator.Next(quantityMin, quantityMax + 1);
                    return;
                }
                throw new Exception();
            }
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Player needs to {0}-{1} quantity of an item", quantityMin, quantityMax);
        }
    }
}
