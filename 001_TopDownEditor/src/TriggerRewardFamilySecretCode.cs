/*
 * Builds a family-secret-code reward with no amount, copying only IsUpfront, and reports itself as
 * a friendship reward through IsFriendshipReward.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerRewardFamilySecretCode : TriggerRewardBase
    {
        internal override NoticeboardReward CreateReward(NoticeboardTask task)
        {
            NoticeboardReward reward = new NoticeboardReward();
            reward.rewardType = RewardType.FamilySecretCode;
            reward.IsUpfront = IsUpfront;
            return reward;
        }

        internal override string GetDisplayInfo()
        {
            return "Family secret code";
        }

        internal override bool IsFriendshipReward()
        {
            return true;
        }
    }
}
