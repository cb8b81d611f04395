/*
 * Builds a friendship reward for the home, with the set points as its amount and IsUpfront copied
 * over, and reports itself as a friendship reward.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerRewardFriendshipFamily : TriggerRewardBase
    {
        [Counter(1, 100)]
        public int FriendshipPoints = 1;

        internal override NoticeboardReward CreateReward(NoticeboardTask task)
        {
            NoticeboardReward reward = new NoticeboardReward();
            // FriendshipHome is the only thing that sets this apart from the individual friendship
            // reward.
            reward.rewardType = RewardType.FriendshipHome;
            reward.amount = FriendshipPoints;
            reward.IsUpfront = IsUpfront;
            return reward;
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Reward {0} friendship pts for the family", FriendshipPoints);
        }

        internal override bool IsFriendshipReward()
        {
            return true;
        }
    }
}
