/*
 * Pays brass as a percentage of the worth of the items a task asks for. A request task sums each
 * request's brass worth, an item-wanted task uses its wanted item's price at rating 1, and other
 * task types throw a bare Exception.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerRewardScaledMoneyToItems : TriggerRewardBase
    {
        [Counter(1, 1000)]
        public int MoneyScale = 100;

        internal override NoticeboardReward CreateReward(NoticeboardTask task)
        {
            if (task is NoticeboardRequestTask)
            {
                NoticeboardRequestTask req = task as NoticeboardRequestTask;
                int brasstotal = 0;
                for (int i = 0; i < req.requests.Count; i++)
                {
                    brasstotal += req.requests[i].GetRequestBrassWorth();
                }
                // E.g. a worth of 250 at MoneyScale 150 gives 2.5 × 150 = 375; the cast truncates
                // any fraction, and a task with no requests gives 0.
                return new NoticeboardReward() { rewardType = RewardType.Money, amount = (int)((brasstotal / 100.0f) * MoneyScale), IsUpfront = IsUpfront };
            }
            else if(task is NoticeboardItemWantedTask)
            {
                NoticeboardItemWantedTask wanted = task as NoticeboardItemWantedTask;
                // Reads whatever WantedItemID the task holds when this runs.
                int brasstotal = LootManager.FullItemLookup[wanted.WantedItemID].GetRewardPriceBasedOnRating(1);
                return new NoticeboardReward() { rewardType = RewardType.Money, amount = (int)((brasstotal / 100.0f) * MoneyScale), IsUpfront = IsUpfront };
            }
            throw new Exception();
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Reward of {0}% of the items required", MoneyScale);
        }
    }
}
