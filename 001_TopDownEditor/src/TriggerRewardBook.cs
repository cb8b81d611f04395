/*
 * Builds a book reward carrying the chosen BookID and describes it by that ID; the task argument
 * is not used.
 */
namespace TopDownEditor
{
    public class TriggerRewardBook : TriggerRewardBase
    {
        public int BookID;

        internal override NoticeboardReward CreateReward(NoticeboardTask task)
        {
            NoticeboardReward reward = new NoticeboardReward();
            reward.rewardType = RewardType.Book;
            reward.BookID = BookID;
            return reward;
        }

        internal override string GetDisplayInfo()
        {
           return string.Format("Reward book ID {0}", BookID);
        }
    }
}
