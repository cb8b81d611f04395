/*
 * Builds a reward of type MoneyPerStarRating whose amount is the per-star money value; no star
 * rating is applied here, and this class stores only the per-star figure.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerRewardMoneyPerStarRating : TriggerRewardBase
    {
        [Counter(1, 1000)]
        public int Money = 0;


        internal override NoticeboardReward CreateReward(NoticeboardTask task)
        {
            NoticeboardReward reward = new NoticeboardReward();
            reward.rewardType = RewardType.MoneyPerStarRating;
            reward.amount = Money;
            reward.IsUpfront = IsUpfront;
            return reward;
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Reward {0} per star rating of gifted item.", Money);
        }
    }
}
