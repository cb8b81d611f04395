/*
 * Builds an item reward from a quantity, an item ID and a star rating set in the editor, copying
 * IsUpfront, and names the item in its summary.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerRewardItem : TriggerRewardBase
    {
        [Counter(1, 100)]
        public int Quantity = 1;
        [Item]
        public int ItemID = 1;
        [Counter(1, 5)]
        public int StarRating = 1;

        internal override NoticeboardReward CreateReward(NoticeboardTask task)
        {
            NoticeboardReward reward = new NoticeboardReward();
            reward.amount = Quantity;
            reward.uid = ItemID;
            reward.rewardType = RewardType.Item;
            reward.IsUpfront = IsUpfront;
            reward.StarRating = StarRating;
            return reward;
        }

        internal override string GetDisplayInfo()
        {
            // Looks up the item's name by ID in FullItemLookup, so the summary depends on ItemID
            // being present there.
            return string.Format("Reward {0} x {1} of rating {2}", 
                Quantity, LootManager.FullItemLookup[ItemID].Name, StarRating);
        }
    }
}
