/*
 * Turns game events into achievement completions. Setup subscribes five handlers to the global
 * message service, and a flag makes sure that happens only once. The remaining handlers are public
 * static methods with no subscription here, so they run only when called directly. Each handler
 * checks the event's details and calls AchievementManager.CompleteAchievement, which returns early
 * for achievements already complete, so a handler can fire many times without awarding twice. That
 * call indexes AchievementManager.SaveData, so SetupAchievements must have run before any handler
 * fires.
 */
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    public static class AchievementEventManager
    {
        /// <summary>
        /// The same object is passed as the subscriber for all five subscriptions.
        /// </summary>
        private static object _subscriber = new object();

        private static bool _setup;

        public static void Setup()
        {
            // Only the first call subscribes. Later calls return here, so each handler is
            // registered once.
            if (_setup)
                return;

            GlobalMessageService.Subscribe<BuyShopMessage>(_subscriber, OnShopBought);
            GlobalMessageService.Subscribe<EnemyDefeatedMessage>(_subscriber, OnEnemyDefeated);
            GlobalMessageService.Subscribe<EventParticipationMessage>(_subscriber, OnEventParticipation);
            GlobalMessageService.Subscribe<BoughtFromGhostTraderMessage>(_subscriber, OnBoughtFromGhostTrader);
            GlobalMessageService.Subscribe<EnteredLevelMessage>(_subscriber, OnEnteredLevelMessage);

            _setup = true;
        }

        /// <summary>
        /// Completes SecretShopper only when the entered level's ID equals 63. Every other level ID
        /// is ignored.
        /// </summary>
        public static void OnEnteredLevelMessage(EnteredLevelMessage message)
        {
            if (message.LevelID == 63)
                AchievementManager.CompleteAchievement(AchievementType.SecretShopper);
        }

        /// <summary>
        /// Every ghost trader purchase completes Pricebusters. The message contents are not read.
        /// </summary>
        public static void OnBoughtFromGhostTrader(BoughtFromGhostTraderMessage message)
        {
            AchievementManager.CompleteAchievement(AchievementType.Pricebusters);
        }

        /// <summary>
        /// Only the FredBarleycorn event type counts; participation in any other scripted event is
        /// ignored.
        /// </summary>
        public static void OnEventParticipation(EventParticipationMessage message)
        {
            if(message.EventType == ScriptedEventType.FredBarleycorn)
                AchievementManager.CompleteAchievement(AchievementType.FieldOfScreams);
        }

        /// <summary>
        /// Takes a raw ID and first checks that it is a defined LevelLookup value, so an unknown ID
        /// returns early instead of being cast to an unnamed enum value. Only the four levels in
        /// the switch award anything; all others fall through.
        /// </summary>
        public static void OnEnterLevel(int levelID)
        {
            if (!Enum.IsDefined(typeof(LevelLookup), levelID))
                return;

            LevelLookup level = (LevelLookup) levelID;

            switch (level)
            {
                case LevelLookup.Briar:
                    AchievementManager.CompleteAchievement(AchievementType.ABriarEngagement);
                    break;
                case LevelLookup.Tir_Na_Nog:
                    AchievementManager.CompleteAchievement(AchievementType.ParadiseFound);
                    break;
                case LevelLookup.E_ergreen:
                    AchievementManager.CompleteAchievement(AchievementType.TheRambleInTheBramble);
                    break;
                case LevelLookup.Voide:
                    AchievementManager.CompleteAchievement(AchievementType.VacuumPacked);
                    break;
            }
        }

        /// <summary>
        /// Losses award nothing. A win in each of the three listed dungeon types completes that
        /// dungeon's base achievement, and a win at difficulty 10 or above also completes its
        /// harder one. For example, a Midwood win at difficulty 12 completes both
        /// HagsToTheLeftOfMeCroakersToTheRight and StuckInTheMiddleWithYou, while a win at
        /// difficulty 9 completes only the first.
        /// </summary>
        public static void OnCompletedDungeon(TopDownEditor.Combat.CombatDungeonType dungeonType, int difficulty, bool won)
        {
            if (!won)
                return;

            switch (dungeonType)
            {
                case TopDownEditor.Combat.CombatDungeonType.Simplewood:
                    AchievementManager.CompleteAchievement(AchievementType.PicnicInTheWoods);

                    if (difficulty >= 10)
                        AchievementManager.CompleteAchievement(AchievementType.YoureSimplyTheBest);
                    break;
                case TopDownEditor.Combat.CombatDungeonType.Midwood:
                    AchievementManager.CompleteAchievement(AchievementType.HagsToTheLeftOfMeCroakersToTheRight);

                    if (difficulty >= 10)
                        AchievementManager.CompleteAchievement(AchievementType.StuckInTheMiddleWithYou);
                    break;
                case TopDownEditor.Combat.CombatDungeonType.Toughwood:
                    AchievementManager.CompleteAchievement(AchievementType.WhenTheGoingGetsTough);

                    if (difficulty >= 10)
                        AchievementManager.CompleteAchievement(AchievementType.TheToughGetGoing);
                    break;
            }
        }

        public static void OnFairweatherItemPurchased()
        {
            AchievementManager.CompleteAchievement(AchievementType.HareRaisingPrices);
        }

        public static void OnPrologueCompleted()
        {
            AchievementManager.CompleteAchievement(AchievementType.WeveOnlyJustBegun);
        }

        /// <summary>
        /// Any cooked item completes ItsRaw. Only a rating of exactly 5 also completes
        /// HailToTheChef, so a 4-star dish gives just the first.
        /// </summary>
        public static void OnItemCooked(int starRating)
        {
            AchievementManager.CompleteAchievement(AchievementType.ItsRaw);

            if (starRating == 5)
                AchievementManager.CompleteAchievement(AchievementType.HailToTheChef);
        }

        /// <summary>
        /// Same pattern as OnItemCooked: any forged item completes IronMaiden, and a rating of
        /// exactly 5 also completes HittingTheSweetSpots.
        /// </summary>
        public static void OnItemForged(int starRating)
        {
            AchievementManager.CompleteAchievement(AchievementType.IronMaiden);

            if (starRating == 5)
                AchievementManager.CompleteAchievement(AchievementType.HittingTheSweetSpots);
        }

        /// <summary>
        /// Any cure completes JustASpoonfulOfSugar, and only a rating of exactly 5 adds
        /// GeorgeThinksItsMarvellous.
        /// </summary>
        public static void OnCureCrafted(int starRating)
        {
            AchievementManager.CompleteAchievement(AchievementType.JustASpoonfulOfSugar);

            if (starRating == 5)
                AchievementManager.CompleteAchievement(AchievementType.GeorgeThinksItsMarvellous);
        }

        /// <summary>
        /// Fires for any shop purchase message; the message contents are not read.
        /// </summary>
        public static void OnShopBought(BuyShopMessage message)
        {
            AchievementManager.CompleteAchievement(AchievementType.OpenAllHours);
        }

        public static void OnShopSpecialised()
        {
            AchievementManager.CompleteAchievement(AchievementType.YoureSpecial);
        }

        /// <summary>
        /// Only NPC sims count, so any other ScriptSimBase returns early. Each call awards at most
        /// one achievement, the one matching the rating passed in. Reaching Love does not complete
        /// the two lower achievements unless their own ratings were reported earlier, and any
        /// rating outside the three cases awards nothing.
        /// </summary>
        public static void OnFriendshipRatingChanged(FriendshipRating rating, ScriptSimBase sim)
        {
            if (!(sim is ScriptSim_NPC npcSim))
                return;

            switch (rating)
            {
                case FriendshipRating.Friendly:
                    AchievementManager.CompleteAchievement(AchievementType.YouveGotAFriendInMe);
                    break;
                case FriendshipRating.Like:
                    AchievementManager.CompleteAchievement(AchievementType.TheyLikeMe);
                    break;
                case FriendshipRating.Love:
                    AchievementManager.CompleteAchievement(AchievementType.TheNPCWhoLovedMe);
                    break;
            }
        }

        /// <summary>
        /// The checks run independently, so one defeat can complete several achievements at once.
        /// For example, a Jabberwocky carrying the Elite tag, defeated while BloodMoon is active,
        /// would complete LikeABoss, ThereWillBeBlood and OFrabjousDayCalloohCallay. The scripted
        /// event state is read at the moment the message is handled.
        /// </summary>
        internal static void OnEnemyDefeated(EnemyDefeatedMessage message)
        {
            if (Combat.CombatData.EntityTypeHasTag(message.Enemy.EntityType, Combat.CombatEntityTagType.Elite))
                AchievementManager.CompleteAchievement(AchievementType.LikeABoss);

            if(ScriptedEventManager.IsScriptedEventActive(ScriptedEventType.BloodMoon))
                AchievementManager.CompleteAchievement(AchievementType.ThereWillBeBlood);

            if (ScriptedEventManager.IsScriptedEventActive(ScriptedEventType.Eclipse))
                AchievementManager.CompleteAchievement(AchievementType.TotalCarnage);

            if (message.Enemy.EntityType == Combat.CombatEntityType.Jabberwocky)
                AchievementManager.CompleteAchievement(AchievementType.OFrabjousDayCalloohCallay);
        }

        public static void OnPlayerMarried()
        {
            AchievementManager.CompleteAchievement(AchievementType.AHitchInTime);
        }

        public static void OnAddChild()
        {
            AchievementManager.CompleteAchievement(AchievementType.KinderSurprise);
        }

        /// <summary>
        /// NPC story tasks return early; every other completed noticeboard task completes
        /// NoticeableProgress.
        /// </summary>
        public static void OnCompleteNoticeboardTask(GameTask task)
        {
            if (task.IsNPCStory)
                return;

            AchievementManager.CompleteAchievement(AchievementType.NoticeableProgress);
        }

        public static void OnWonAnnualCompetition()
        {
            AchievementManager.CompleteAchievement(AchievementType.ItWasFete);
        }

        /// <summary>
        /// Maps seven specific task types to one achievement each. Any other task type does
        /// nothing.
        /// </summary>
        public static void OnCompleteTask(TaskType type)
        {
            switch (type)
            {
                case TaskType.MISSING_CHICKENS:
                    AchievementManager.CompleteAchievement(AchievementType.DidntChickenOut);
                    break;
                case TaskType.MISSING_TASK_1:
                    AchievementManager.CompleteAchievement(AchievementType.IsTheKidNapping);
                    break;
                case TaskType.UNWELL:
                    AchievementManager.CompleteAchievement(AchievementType.PumpedUp);
                    break;
                case TaskType.MISSING_TASK_2:
                    AchievementManager.CompleteAchievement(AchievementType.ShameOnMe);
                    break;
                case TaskType.BURIED_PAST:
                    AchievementManager.CompleteAchievement(AchievementType.MysteriesInSpades);
                    break;
                case TaskType.MISSING_TASK_3:
                    AchievementManager.CompleteAchievement(AchievementType.ThreesTheCharm);
                    break;
                case TaskType.WYRM:
                    AchievementManager.CompleteAchievement(AchievementType.SnakeSolids);
                    break;
            }
        }

        /// <summary>
        /// Completes PerkyBlinder only when every perk that ShopPerkData lists as possible for this
        /// shop is in the saved unlocked set, compared by the perk's int value. The loop stops at
        /// the first missing perk. The perk argument is not consulted, so the new perk must already
        /// be saved as unlocked before this call, or it counts as missing. If the possible list is
        /// empty, the loop never runs and the achievement completes.
        /// </summary>
        public static void OnShopPerkUnlocked(Shop shop, ShopPerk perk)
        {
            List<ShopPerk> possiblePerks = ShopPerkData.GetPossibleShopPerks(shop);

            bool unlockedAll = true;
            foreach(ShopPerk checkPerk in possiblePerks)
                if (!GameStatePlayGame.saveData.PlayerData.shopData.UnlockedPerks.Contains((int) checkPerk))
                {
                    unlockedAll = false;
                    break;
                }

            if(unlockedAll)
                AchievementManager.CompleteAchievement(AchievementType.PerkyBlinder);
        }

        /// <summary>
        /// A LIKE reaction always completes OohYouShouldntHave and then tracks distinct liked items
        /// per NPC in the game save. DISLIKE completes IllCryIfIWantTo only on that NPC's birthday.
        /// Any other reaction does nothing.
        /// </summary>
        public static void OnGiftReaction(PickupableObject item, NPCReaction reaction, ScriptSim_NPC npc)
        {
            switch (reaction)
            {
                case NPCReaction.LIKE:
                    
                    AchievementManager.CompleteAchievement(AchievementType.OohYouShouldntHave);

                    // The first time an NPC likes a gift, an empty list is created and stored
                    // under that NPC's UniqueID. The same list object is filled below, so the
                    // additions land in the save data.
                    if(!GameStatePlayGame.saveData.NPCLikedItemsGifted.TryGetValue(npc.UniqueID, out List<int> likedItems))
                    {
                        likedItems = new List<int>();
                        GameStatePlayGame.saveData.NPCLikedItemsGifted.Add(npc.UniqueID, likedItems);
                    }

                    // Repeats are skipped, so the count below tracks distinct items. Gifting items
                    // 7, 7 and 9 leaves {7, 9}, a count of 2, which is not yet enough.
                    if (!likedItems.Contains(item.UniqueID))
                        likedItems.Add(item.UniqueID);

                    if (likedItems.Count >= 3)
                        AchievementManager.CompleteAchievement(AchievementType.TheseAreTheThreeOfMyFavouriteThings);
                    break;

                case NPCReaction.DISLIKE:

                    // The birthday is read from the NPC's own save data and compared with the
                    // current day.
                    if(npc.saveData.DOB.IsToday())
                        AchievementManager.CompleteAchievement(AchievementType.IllCryIfIWantTo);
                    break;
            }
        }

        /// <summary>
        /// Any offering completes InGoodGraces, and only a rating of exactly 5 also completes
        /// ALiteralGodsend.
        /// </summary>
        public static void OnGoddessOffering(int starRating)
        {
            AchievementManager.CompleteAchievement(AchievementType.InGoodGraces);

            if (starRating == 5)
                AchievementManager.CompleteAchievement(AchievementType.ALiteralGodsend);
        }
    }
}
