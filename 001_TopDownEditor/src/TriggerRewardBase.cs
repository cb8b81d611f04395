/*
 * Abstract base for editor-configured rewards: each subclass builds a NoticeboardReward for a task
 * along with a text summary, and may flag itself as a friendship reward.
 */
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// XmlSerializer reads and writes subclasses held as this base type only when they are listed
    /// here, so a new reward class must be added to this list.
    /// </summary>
    [XmlInclude(typeof(TriggerRewardMoney))]
    [XmlInclude(typeof(TriggerRewardMoneyPerStarRating))]
    [XmlInclude(typeof(TriggerRewardFaeMoney))]
    [XmlInclude(typeof(TriggerRewardItem))]
    [XmlInclude(typeof(TriggerRewardGameModifier))]
    [XmlInclude(typeof(TriggerRewardFriendshipIndividual))]
    [XmlInclude(typeof(TriggerRewardFriendshipFamily))]
    [XmlInclude(typeof(TriggerRewardScaledMoneyToItems))]
    [XmlInclude(typeof(TriggerRewardFamilySecretCode))]
    [XmlInclude(typeof(TriggerRewardBook))]
    [XmlInclude(typeof(TriggerRewardMoneyScaledByUnknownGiftedItems))]
    public abstract class TriggerRewardBase
    {
        public bool IsUpfront = false;

        internal abstract NoticeboardReward CreateReward(NoticeboardTask task);
        internal abstract string GetDisplayInfo();
        internal virtual bool IsFriendshipReward()
        {
            return false;
        }
    }  
}
