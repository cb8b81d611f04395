/*
 * Builds a friendship reward with the set points as its amount and IsUpfront copied over, and
 * reports itself as a friendship reward so callers can tell it apart from money or item rewards.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerRewardFriendshipIndividual : TriggerRewardBase
    {
        [Counter(1, 100)]
        public int FriendshipPoints = 1;

        internal override NoticeboardReward CreateReward(NoticeboardTask task)
        {
            NoticeboardReward reward = new NoticeboardReward();
            // Same shape as the family reward; only RewardType.Friendship differs.
            reward.rewardType = RewardType.Friendship;
            reward.amount = FriendshipPoints;
            reward.IsUpfront = IsUpfront;
            return reward;
        }

        internal override string GetDisplayInfo()
        {
            return string.Format("Reward {0} friendship pts", FriendshipPoints);
        }

        internal override bool IsFriendshipReward()
        {
            return true;
        }
    }
}
