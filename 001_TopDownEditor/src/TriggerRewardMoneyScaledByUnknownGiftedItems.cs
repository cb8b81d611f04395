/*
 * Builds a reward whose amount is a percentage scale, with no item value applied here.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerRewardMoneyScaledByUnknownGiftedItems : TriggerRewardBase
    {
        [Counter(1, 1000)]
        public int MoneyScale = 100;

        internal override NoticeboardReward CreateReward(NoticeboardTask task)
        {
            NoticeboardReward reward = new NoticeboardReward();
            reward.rewardType = RewardType.MoneyScaledByUnknownGiftedItems;
            reward.amount = MoneyScale;
            reward.IsUpfront = IsUpfront;
            return reward;
        }

        internal override string GetDisplayInfo()
        {
            // MoneyScale is a percent: 100 shows as 1x and 150 as 1.5x, and dividing by 100d keeps
            // the fraction.
            return string.Format("Reward of {0}x the item value", MoneyScale / 100d);
        }
    }
}
