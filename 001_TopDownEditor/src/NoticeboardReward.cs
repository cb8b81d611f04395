/*
 * Reward attached to a noticeboard task, described by rewardType together with amount and
 * type-specific fields. GetRewardInfo turns it into a short label for the UI. GiveReward applies
 * it for the task giver, mostly by opening a reward popup under one shared root. Money rewards may
 * be fixed, multiplied by the gifted star rating, or scaled from the value of gifted items.
 */
using System;

using MonoProtoFramework;

using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
    public class NoticeboardReward
    {
        public RewardType rewardType;
        public int amount;
        /// <summary>
        /// Read only by Item rewards, as the item ID paired with StarRating.
        /// </summary>
        public int uid;
        public int StarRating;
        public bool IsUpfront;

        /// <summary>
        /// A value of -1 means unset. The label shows the one-to-five-star range only when both
        /// values are above zero.
        /// </summary>
        public int OneStarValue = -1;
        public int FiveStarValue = -1;

        // Event modifier Options
        public EventGameModifierType GameModifierType;
        public EventGameModifierSourceType GameModifierSourceType;
        public ItemLookup GameModifierItemType = ItemLookup.Apple;
        public FriendshipRating GameModifierFriendshipRating;
        public float GameModifierValue;

        public int BookID;

        public NoticeboardReward()
        {
            // Picks underlying value 0 or 1 with even odds. The amount is then 5–9 for Money and
            // 10–19 otherwise, since Next's upper bound is exclusive.
            rewardType = (RewardType)(BaseGame.randgenerator.Next(100) < 50 ? 0 : 1);
            amount = rewardType == RewardType.Money ? BaseGame.randgenerator.Next(5, 10) : BaseGame.randgenerator.Next(10, 20);
        }

        internal string GetRewardInfo()
        {
            switch (rewardType)
            {
                case RewardType.Money:
                    return StringCache.GetCost(amount);
                case RewardType.Friendship:
                    return StringCache.GetAppend(amount, " FP");
                case RewardType.FriendshipHome:
                    // More than 12 points adds a "++" suffix after the plus sign.
                    return "NOT LOCALISED: Family Friendship +" + (amount > 12 ? "++" : "");
                case RewardType.Item:
                    return amount + "x " + StringCache.GetItemTag(uid, StarRating);
                case RewardType.FamilySecretCode:
                    return TextManager.Get("UI_Reward_SecretCodeReward");
                case RewardType.EventGameModifier:
                    return TextManager.Get("ModifierReward_" + GameModifierType);
                case RewardType.MoneyPerStarRating:
                    return TextManager.GetSub("UI_Reward_PerStarRating", StringCache.GetCost(amount));
                case RewardType.MoneyScaledByUnknownGiftedItems:
                    if (OneStarValue > 0 && FiveStarValue > 0)
                    {
                        return TextManager.Get("UI_Reward_MoneyScaledByRatingRange").Replace("<MIN>", OneStarValue.ToString()).Replace("<MAX>", FiveStarValue.ToString());
                    } 
                    else
                    {
                        // Without both star values, the label shows amount as a ratio over 100, so
                        // 150 appears as 1.5.
                        return TextManager.Get("UI_Reward_MoneyScaledByUnknownGiftedItems").Replace("<VAR1>", ((double)amount / 100).ToString());
                    }
                case RewardType.Book:
                    {
                        Book book = BookManager.Books[BookID];
                        return book.Title;
                    }
                default:
                    return TextManager.Get("UI_Unknown");
            }
        }
        
        internal void GiveReward(int taskGiverID, NoticeboardTask task)
        {
            var root = NewUI.Screens.MailboxOwners.RootIfInList();
            switch (rewardType)
            {
                case RewardType.Money:
                    NewUI.GenericReward.Create(true, root).AddItem(842, 0, amount);
                    break;
                case RewardType.MoneyPerStarRating:
                    // An unset star rating of -1 counts as one star, so amount 10 at three stars
                    // pays 30.
                    int starRating = task.GiftedItemStarRating == -1 ? 1 : task.GiftedItemStarRating;
                    NewUI.GenericReward.Create(true, root).AddItem(842, 0, amount * starRating);
                    break;
                case RewardType.MoneyScaledByUnknownGiftedItems:
                    int totalValue = 0;
                    // amount is a percentage of the item's rating-based reward price.
                    double ratio = ((double)amount / 100);
                    if (task is NoticeboardCookingTask cookingTask)
                    {
                        totalValue = (int)(LootManager.FullItemLookup[cookingTask.GiftedItemID].GetRewardPriceBasedOnRating(cookingTask.GiftedItemStarRating) * ratio);
                    }
                    else if (task is NoticeboardItemWantedTask itemTask)
                    {
                        totalValue = (int)(LootManager.FullItemLookup[itemTask.GiftedItemID].GetRewardPriceBasedOnRating(itemTask.GiftedItemStarRating) * ratio);
                    } 
                    else if (task is NoticeboardRequestTask requestTask)
                    {
                        foreach (var repUp in requestTask.requests)
                        {
                            if (repUp is ItemRequest request)
                            {
                                // Each request's value is truncated after scaling and then
                                // multiplied by Given: a price of 200 at 50% gives 100, and three
                                // items give 300.
                                totalValue += (int)(LootManager.FullItemLookup[request.GiftedItemID].GetRewardPriceBasedOnRating(request.GiftedItemStarRating) * ratio) * request.Given;
                            }
                        }
                    }

                    // Other task types, or a total of zero, give no money and open no popup.
                    if (totalValue > 0)
                    {
                        NewUI.GenericReward.Create(true, root).AddItem(842, 0, totalValue);
                    }
                    
                    break;
                case RewardType.Friendship:
                    if (SimManager.PermanentSimLookup.ContainsKey(taskGiverID))
                    {
                        // Happiness is read before the reaction is added so the popup receives the
                        // pre-reward value; only ScriptSim_NPC givers get a popup.
                        int oldHappy = SimManager.PermanentSimLookup[taskGiverID].saveData.HappinessCumulative;
                        SimManager.PermanentSimLookup[taskGiverID].Opinion.AddReaction(OpinionType.HAPPY, 1, false, false, amount);
                        if (SimManager.PermanentSimLookup[taskGiverID] is ScriptSim_NPC sim)
                            NewUI.GenericReward.Create(true, root).AddFriendship(sim, oldHappy);
                    }
                    break;
                case RewardType.FriendshipHome:
                    // Every person in the giver's home gets an OK reaction of amount, and null
                    // sims or opinions are skipped.
                    foreach (var sim in SimManager.GetPeopleForHome(SimManager.PermanentSimLookup[taskGiverID].AssociatedHome))
                    {
                        sim?.Opinion?.AddReaction(OpinionType.OK, 1, false, false, amount);
                    }
                    break;
                case RewardType.Item:
                    // Each unit is a separate pickup handed to the player.
                    for (int i = 0; i < amount; i++)
                    {
                        GameStatePlayGame.player.TakePickup(LootManager.GetNewPickupableBasedOnID(uid, StarRating), false, false, true);
                    }
                    break;
                case RewardType.FamilySecretCode:
                    // The secret box code for the giver's home is acquired three times in a row,
                    // and the popup then shows that box's NumbersFound.
                    GameStatePlayGame.saveData.AcquireCodeForSecretBox(SimManager.PermanentSimLookup[taskGiverID].AssociatedHome);
                    GameStatePlayGame.saveData.AcquireCodeForSecretBox(SimManager.PermanentSimLookup[taskGiverID].AssociatedHome);
                    GameStatePlayGame.saveData.AcquireCodeForSecretBox(SimManager.PermanentSimLookup[taskGiverID].AssociatedHome);
                    NewUI.GenericReward.Create(true, root).AddSecretCode(SimManager.PermanentSimLookup[taskGiverID], GameStatePlayGame.saveData.SavedSecretBoxes[SimManager.PermanentSimLookup[taskGiverID].AssociatedHome].NumbersFound);
                    break;
                case RewardType.EventGameModifier:
                    // A modifier with no source type is treated as regional.
                    bool isRegional = GameModifierSourceType == EventGameModifierSourceType.None;
                    EventGameModifierManager.AddModifier(GameModifierType, GameModifierSourceType, GameModifierItemType, GameModifierFriendshipRating, taskGiverID, GameModifierValue, isRegional);
                    break;
                case RewardType.Book:
                    NewUI.Screens.Books.Read(BookID);
                    break;
                default:
                    break;
            }
        }
    }
}
