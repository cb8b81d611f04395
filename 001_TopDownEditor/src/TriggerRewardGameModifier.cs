/*
 * Builds a game modifier reward by copying five editor fields onto it: the modifier type, its
 * source, an item, a friendship rating and a value.
 */
namespace TopDownEditor
{
    public class TriggerRewardGameModifier : TriggerRewardBase
    {
        public EventGameModifierType GameModifierType;
        public EventGameModifierSourceType GameModifierSourceType;
        /// <summary>
        /// Defaults to Apple rather than the enum's first value.
        /// </summary>
        public ItemLookup GameModifierItemType = ItemLookup.Apple;
        public FriendshipRating GameModifierFriendshipRating;
        public float GameModifierValue;

        internal override NoticeboardReward CreateReward(NoticeboardTask task)
        {
            NoticeboardReward reward = new NoticeboardReward();
            reward.rewardType = RewardType.EventGameModifier;
            reward.GameModifierType = GameModifierType;
            reward.GameModifierSourceType = GameModifierSourceType;
            reward.GameModifierValue = GameModifierValue;
            reward.GameModifierItemType = GameModifierItemType;
            reward.GameModifierFriendshipRating = this.GameModifierFriendshipRating;
            return reward;
        }

        internal override string GetDisplayInfo()
        {
            // The summary leaves out the friendship rating.
            return string.Format("Reward {0} [{1}] [{2}] [{3}]",
                GameModifierType, GameModifierSourceType, GameModifierValue, GameModifierItemType);
        }
    }
}
