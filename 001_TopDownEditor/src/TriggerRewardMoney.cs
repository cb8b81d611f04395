/*
 * Builds a brass reward with a random amount between two editor bounds, copying IsUpfront.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerRewardMoney : TriggerRewardBase
    {
        [Counter(1, 10000)]
        public int moneyMin = 1;
        [Counter(1, 10000)]
        public int moneyMax = 1;

        internal override NoticeboardReward CreateReward(NoticeboardTask task)
        {
            NoticeboardReward reward = new NoticeboardReward();
            reward.rewardType = RewardType.Money;
            // Next's upper bound is exclusive: 50 and 100 give 50..99, equal bounds give that
            // value, and moneyMin above moneyMax throws ArgumentOutOfRangeException.
            reward.amount = BaseGame.randgenerator.Next(moneyMin, moneyMax);
            reward.IsUpfront = IsUpfront;
            return reward;
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Reward between {0}-{1} brass", moneyMin, moneyMax);
        }
    }
}
