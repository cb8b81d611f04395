/*
 * Runs one yearly contest in which the player submits items against five generated rivals, then
 * ranks everyone and builds the prize list. Start resets the run, picks a theme and fills
 * CurrentCompetitors: three sims with the highest stat totals, plus two taken from open tasks or
 * drawn at random. The player then adds items to CurrentPlayerEntries. CompletePlayerEntry scores
 * the player, moves rival targets off ties, builds rival entries from those targets, sorts
 * Results, and derives PlayerResult and PlayerPrizes. StartCutscene, GetSaveData and
 * LoadedSaveGame read the same shared state, and the four subclasses only supply the type, stats,
 * themes, cutscene and task keys.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.Combat.UI;

namespace TopDownEditor
{
    public abstract class AnnualCompetition
    {
        /// <summary>
        /// TOTAL_COMPETITORS is 3 + 2 = 5 rivals, so Results holds six entries once the player is
        /// added, and the manager's ordinal text covers 1st through 6th.
        /// </summary>
        public const int TOP_COMPETITORS = 3;
        public const int RANDOM_COMPETITORS = 2;
        public const int TOTAL_COMPETITORS = TOP_COMPETITORS + RANDOM_COMPETITORS;
        /// <summary>
        /// Number of entries SetCompetitorEntries builds for each rival.
        /// </summary>
        public const int ENTRIES_PER_COMPETITOR = 3;
        /// <summary>
        /// Added once per distinct on-theme item in GetScore, so three distinct items add 15.
        /// </summary>
        public const int VARIETY_BONUS = 5;

        /// <summary>
        /// Set by the subclass constructor. FindCompetitors passes this competition to
        /// CompetitionCompetitor.GetStatTotal when it orders the sims.
        /// </summary>
        public List<StatType> CompetitionStats;
        public AnnualCompetitionType CompetitionType;
        /// <summary>
        /// Cleared by Start and set only at the end of CompletePlayerEntry. Stop checks it so that
        /// it does not rebuild results that already exist.
        /// </summary>
        public bool IsPlayerEntryComplete = false;

        /// <summary>
        /// True once the player has at least one entry, whether or not that entry matches the
        /// theme.
        /// </summary>
        public bool IsCompleteValid { get { return CurrentPlayerEntries.Count > 0; } }
        public bool IsActive = false;
        public int PlayerScore = 0;
        /// <summary>
        /// One-based rank in Results after CompletePlayerEntry, and -1 until then.
        /// </summary>
        public int PlayerResult = -1;
        /// <summary>
        /// MAX means no theme has been chosen yet; ReplaceCompetitionText leaves the theme text
        /// empty in that case.
        /// </summary>
        public PickupType CurrentTheme = PickupType.MAX;
        /// <summary>
        /// Holds RegularCompetitors followed by RandomCompetitors in insertion order, and that
        /// order sets the Comp1 to Comp5 cutscene tags.
        /// </summary>
        public List<CompetitionCompetitor> CurrentCompetitors = new List<CompetitionCompetitor>();
        public List<CompetitionCompetitor> RegularCompetitors = new List<CompetitionCompetitor>();
        public List<CompetitionCompetitor> RandomCompetitors = new List<CompetitionCompetitor>();
        /// <summary>
        /// Entries count toward the score only when their pickup type matches CurrentTheme, but
        /// SetPlayerPrizes adds every entry to the prizes, on-theme or not.
        /// </summary>
        public List<PickupableObject> CurrentPlayerEntries = new List<PickupableObject>();
        /// <summary>
        /// CompletePlayerEntry sorts this best first, so index 0 is the winner.
        /// </summary>
        public List<CompetitionResult> Results = new List<CompetitionResult>();
        public List<CompetitionPrize> PlayerPrizes = new List<CompetitionPrize>();

        public readonly List<PickupType> Themes = new List<PickupType>();
        public readonly string CutsceneName;
        public readonly string TaskNameKey;

        public AnnualCompetition(AnnualCompetitionType type, List<StatType> stats, List<PickupType> themes, string cutsceneName, string taskNameKey)
        {
            CompetitionType = type;
            CompetitionStats = stats;
            Themes = themes;
            CutsceneName = cutsceneName;
            TaskNameKey = taskNameKey;
        }

        public int GetPlayerScore() { return GetScore(CurrentPlayerEntries); }
        public int GetCompetitorScore(CompetitionCompetitor competitor) { return GetScore(competitor.Entries); }

        #region MAIN CORE FUNCTIONS
        /// <summary>
        /// Prepares the cutscene tags, building results first if needed. With no rivals the contest
        /// was never started, so it is started and closed at once with an empty player entry, since
        /// Start clears the entries. With rivals but no results, the contest is closed now. Either
        /// way Results is non-empty afterwards, so Results[0] below is the winner.
        /// </summary>
        public void StartCutscene()
        {
            if (CurrentCompetitors.Count == 0)
            {
                Start();

                CompletePlayerEntry();
            }
            else if (Results.Count == 0)
            {
                CompletePlayerEntry();
            }

            for (int i = 0; i < CurrentCompetitors.Count; i++)
            {
                // Tags Comp1 to Comp5 follow the order of CurrentCompetitors.
                GameStatePlayGame.CutsceneThing.SetupCharacterTagLookup("Comp" + (i + 1), CurrentCompetitors[i].Sim);
            }

            // Result tags follow finishing order. The player has no Sim, so the player's tag is
            // built from the live character's ID, palette swap and head.
            for (int i = 0; i < Results.Count; i++)
            {
                if (Results[i].IsPlayer)
                {
                    GameStatePlayGame.CutsceneThing.SetupCharacterTagLookup("Result" + (i + 1), GameStatePlayGame.player.animComponent.GetCharacterID(), GameStatePlayGame.player.animComponent.PaletteSwap, (int)GameStatePlayGame.player.animComponent.activeAnim.head);
                }
                else
                {
                    GameStatePlayGame.CutsceneThing.SetupCharacterTagLookup("Result" + (i + 1), Results[i].Sim);
                }
            }

            // The winner's entries, whether the winner is the player or a rival, become the
            // FoodProp tags.
            for (int i = 0; i < Results[0].Entries.Count; i++)
            {
                GameStatePlayGame.CutsceneThing.SetPropTagLookup("FoodProp" + (i + 1), Results[0].Entries[i].GetInGameSprite());
            }
        }

        /// <summary>
        /// Entries are written only while the contest is active, as item lookup plus star rating;
        /// an inactive contest saves an empty entry list.
        /// </summary>
        public CompetitionSaveData GetSaveData()
        {
            CompetitionSaveData data = new CompetitionSaveData()
            {
                IsActive = IsActive,
                CurrentTheme = CurrentTheme,
                CurrentPlayerEntries = new List<CompetitionPrize>(),
            };

            if (IsActive && CurrentPlayerEntries.Count > 0)
            {
                foreach (PickupableObject pickup in CurrentPlayerEntries)
                {
                    data.CurrentPlayerEntries.Add(new CompetitionPrize()
                    {
                        Item = pickup.GetItemLookup(),
                        StarRating = pickup.StarRating,
                    });
                }
            }

            return data;
        }

        /// <summary>
        /// Restores a contest that is in progress. The save slot is chosen by CompetitionType,
        /// Start runs again with the saved theme, and only then are the saved entries added,
        /// because Start clears CurrentPlayerEntries. FindCompetitors picks the rivals again; they
        /// are not loaded from the save.
        /// </summary>
        public void LoadedSaveGame()
        {
            CompetitionSaveData saveData = null;
            switch (CompetitionType)
            {
                case AnnualCompetitionType.BakeOff:
                    saveData = GameStatePlayGame.saveData.PlayerData.BakeOffSaveData;
                    break;
                case AnnualCompetitionType.FlowerShow:
                    saveData = GameStatePlayGame.saveData.PlayerData.FlowerShowSaveData;
                    break;
                case AnnualCompetitionType.FishingComp:
                    saveData = GameStatePlayGame.saveData.PlayerData.FishingCompSaveData;
                    break;
                case AnnualCompetitionType.VegetableShow:
                    saveData = GameStatePlayGame.saveData.PlayerData.VegetableShowSaveData;
                    break;

            }

            // If there is no slot for this type, or the saved contest is inactive, this instance
            // keeps its constructed state.
            if (saveData == null || !saveData.IsActive)
            {
                return;
            }

            Start(saveData.CurrentTheme);

            foreach (CompetitionPrize prize in saveData.CurrentPlayerEntries)
            {
                CurrentPlayerEntries.Add(new PickupableObject(prize.Item) { StarRating = prize.StarRating });
            }
        }

        /// <summary>
        /// Sums the star ratings of entries that match the current theme and adds VARIETY_BONUS for
        /// each distinct item lookup among them. For example, three on-theme entries of one item
        /// rated 3, 3 and 2 score 8 + 5 = 13. The same ratings on three different items score 8 +
        /// 15 = 23. The pooled list is rented and returned within this call.
        /// </summary>
        public int GetScore(List<PickupableObject> entries)
        {
            List<ItemLookup> checkedVariety = GlobalObjectPool<List<ItemLookup>>.Rent();
            // A pooled list may come back still holding old contents, so it is cleared first.
            checkedVariety.Clear();
            foreach (PickupableObject entry in entries)
            {
                if (entry.typeOfPickup != CurrentTheme)
                {
                    continue;
                }

                ItemLookup lookup = entry.GetItemLookup();
                if (!checkedVariety.Contains(lookup))
                {
                    checkedVariety.Add(lookup);
                }
            }

            int score = 0;
            foreach (PickupableObject entry in entries)
            {
                if (entry.typeOfPickup != CurrentTheme)
                {
                    continue;
                }

                score += entry.StarRating;
            }

            score += checkedVariety.Count * VARIETY_BONUS;

            GlobalObjectPool.Return(checkedVariety);

            return score;
        }

        /// <summary>
        /// Resets the run state before choosing a theme, and FindCompetitors rebuilds all three
        /// rival lists. A null theme lets SetNextTheme pick one at random.
        /// </summary>
        public void Start(PickupType? theme = null)
        {
            Results.Clear();
            PlayerPrizes.Clear();
            PlayerScore = 0;
            PlayerResult = -1;
            IsActive = true;
            IsPlayerEntryComplete = false;

            SetNextTheme(theme);

            FindCompetitors();

            // Player entries are cleared last, so LoadedSaveGame must add restored entries after
            // this call.
            CurrentPlayerEntries.Clear();
        }

        /// <summary>
        /// Closing an unfinished contest still builds its results, judging whatever the player has
        /// submitted so far.
        /// </summary>
        public void Stop()
        {
            IsActive = false;
            if (!IsPlayerEntryComplete)
            {
                CompletePlayerEntry();
            }
        }

        /// <summary>
        /// The order of steps matters. The player's score must exist before ResolveTies compares
        /// against it, and rival entries are built from the adjusted targets before Results is
        /// filled. Rivals enter Results with TargetScore as their score rather than a rescored
        /// total.
        /// </summary>
        public void CompletePlayerEntry()
        {
            PlayerScore = GetPlayerScore();

            ResolveTies();

            foreach (CompetitionCompetitor competitor in CurrentCompetitors)
            {
                SetCompetitorEntries(competitor);
            }

            foreach (CompetitionCompetitor competitor in CurrentCompetitors)
            {
                Results.Add(new CompetitionResult(competitor.Sim, competitor.TargetScore, competitor.Entries));
            }

            CompetitionResult playerResult = new CompetitionResult(null, PlayerScore, CurrentPlayerEntries);
            Results.Add(playerResult);

            // Sorts highest score first. On equal scores the player comes first, because true
            // compares greater than false and the comparison is reversed.
            Results.Sort((x, y) => x.Score != y.Score ? y.Score.CompareTo(x.Score) : y.IsPlayer.CompareTo(x.IsPlayer));

            // Turns the zero-based position into a rank, so first place is 1.
            PlayerResult = Results.IndexOf(playerResult) + 1;

            SetPlayerPrizes();

            IsPlayerEntryComplete = true;

            // Passes the contest type and the sorted results to the player's ptm through
            // OnCompetitionFinished.
            GameStatePlayGame.player.ptm.OnCompetitionFinished(CompetitionType, Results);
        }

        /// <summary>
        /// The prizes are the player's own entries plus every entry of each result ranked below the
        /// player. Because PlayerResult is one-based, it is also the index of the first result
        /// below the player. In second place out of six, for example, indexes 2 to 5 give four
        /// rivals' entries.
        /// </summary>
        private void SetPlayerPrizes()
        {
            foreach (PickupableObject pickup in CurrentPlayerEntries)
            {
                PlayerPrizes.Add(new CompetitionPrize()
                {
                    Item = pickup.GetItemLookup(),
                    StarRating = pickup.StarRating
                });
            }

            // Last place has nobody below it, so the prizes are just the player's own entries.
            if (PlayerResult >= Results.Count)
            {
                return;
            }

            if (PlayerResult == 1)
            {
                AchievementEventManager.OnWonAnnualCompetition();
            }

            for (int i = PlayerResult; i < Results.Count; i++)
            {
                CompetitionResult competitionResult = Results[i];
                foreach (PickupableObject pickup in competitionResult.Entries)
                {
                    PlayerPrizes.Add(new CompetitionPrize()
                    {
                        Item = pickup.GetItemLookup(),
                        StarRating = pickup.StarRating
                    });
                }
            }
        }

        /// <summary>
        /// Grants the reputation for a win or for taking part, then opens a loot screen built from
        /// PlayerPrizes under the key "UI_AcceptPrizes". The new root ignores clicks outside it and
        /// closes on cancel without a sound.
        /// </summary>
        public void GivePlayerPrizesAsLoot()
        {
            if (PlayerResult == 1)
            {
                GameStatePlayGame.saveData.PlayerData.AddGrandmasterRep(GrandmasterRepSource.CompetitionWin);
            }
            else
            {
                GameStatePlayGame.saveData.PlayerData.AddGrandmasterRep(GrandmasterRepSource.Competition);
            }

            var root = UIManagerBase.Instance.AddNewRoot();
            root.ClickOutsideAction = UIRoot.ClickOutsideActions.None;
            root.CloseOnCancel = UIRoot.CloseStyles.CloseWithoutSound;

            List<PickupableObject> items = new List<PickupableObject>();
            foreach (CompetitionPrize prize in PlayerPrizes)
            {
                items.Add(new PickupableObject(prize.Item) { StarRating = prize.StarRating });
            }

            new UIGetLoot(root, items, "UI_AcceptPrizes");
        }

        /// <summary>
        /// Lowers rival targets to move them off ties. A rival equal to the player drops by one.
        /// Then, for each rival, any other rival with the same target drops by one. With the player
        /// on 20 and rivals on 20 and 20, both rivals first become 19, then the second becomes 18.
        /// </summary>
        private void ResolveTies()
        {
            foreach (CompetitionCompetitor competitor in CurrentCompetitors)
            {
                if (competitor.TargetScore == PlayerScore)
                {
                    competitor.TargetScore--;
                }
            }

            foreach (CompetitionCompetitor competitor in CurrentCompetitors)
            {
                foreach (CompetitionCompetitor other in CurrentCompetitors)
                {
                    if (other != competitor && other.TargetScore == competitor.TargetScore)
                    {
                        other.TargetScore--;
                    }
                }
            }
        }
        #endregion
        #region INTERNAL
        /// <summary>
        /// Maps the theme to an inventory filter. Any theme not listed, MAX included, falls back to
        /// the bread filter.
        /// </summary>
        internal FilterForItems GetFilter()
        {
            switch (CurrentTheme)
            {
                case PickupType.MADE_BREAD: return FilterForItems.MADE_BREAD;
                case PickupType.MADE_JAM: return FilterForItems.MADE_JAM;
                case PickupType.MADE_PIES: return FilterForItems.MADE_PIES;
                case PickupType.MADE_PUDDING: return FilterForItems.MADE_PUDDING;
                case PickupType.MADE_SANDWICH: return FilterForItems.MADE_SANDWICH;
                case PickupType.MADE_SOUP: return FilterForItems.MADE_SOUP;
                case PickupType.MADE_STEW: return FilterForItems.MADE_STEW;
                case PickupType.VEG: return FilterForItems.VEGCOMPETITION;
                case PickupType.FISH: return FilterForItems.FISH;
                case PickupType.MATERIALS: return FilterForItems.FLOWERCOMPETITION;
                default: return FilterForItems.MADE_BREAD;
            }
        }

        /// <summary>
        /// Fills the five rival slots from the pooled list of valid sims, sorted by descending stat
        /// total. The first three are taken as regular rivals and removed from the list, so they
        /// cannot be drawn again.
        /// </summary>
        private void FindCompetitors()
        {
            CurrentCompetitors.Clear();
            RegularCompetitors.Clear();
            RandomCompetitors.Clear();
           
            List<ScriptSim_NPC> sims = AnnualCompetitionManager.GetValidCompetitors();
            sims.Sort((x, y) => CompetitionCompetitor.GetStatTotal(y, this).CompareTo(CompetitionCompetitor.GetStatTotal(x, this)));

            for (int i = 0; i < AnnualCompetition.TOP_COMPETITORS; i++)
            {
                CompetitionCompetitor competitor = new CompetitionCompetitor(sims[0], this);
                CurrentCompetitors.Add(competitor);
                RegularCompetitors.Add(competitor);
                sims.RemoveAt(0);
            }

            int randomCount = AnnualCompetition.RANDOM_COMPETITORS;

            // try getting a competition competitor from a task
            foreach (GameTask task in GameStatePlayGame.player.ptm.GameTasks)
            {
                if (randomCount <= 0)
                {
                    break;
                }

                if (task.IsCompleted || task.noticeboardTask == null)
                {
                    continue;
                }

                // An open noticeboard task to beat a given sim in this contest type claims a
                // random slot for that sim, unless the sim already holds a slot. The sim is
                // removed from the list so the random fill cannot pick it again.
                if (task.noticeboardTask is NoticeboardWinCompetitionTask winCompTask)
                {
                    if (winCompTask.CompetitionType == CompetitionType && winCompTask.DefeatSimID != -1)
                    {
                        ScriptSim_NPC taskSim = SimManager.PermanentSimLookup[winCompTask.DefeatSimID] as ScriptSim_NPC;
                        if (CurrentCompetitors.Any(c => c.Sim == taskSim))
                        {
                            continue;
                        }

                        sims.Remove(taskSim);
                        CompetitionCompetitor competitor = new CompetitionCompetitor(taskSim, this);
                        CurrentCompetitors.Add(competitor);
                        RandomCompetitors.Add(competitor);
                        randomCount--;
                    }
                }
            }

            // fill the rest with random sims
            while (randomCount > 0)
            {
                // Each draw is removed from the list, so the random rivals differ from each other
                // and from the earlier picks.
                ScriptSim_NPC sim = sims.GetRandomItem();
                sims.Remove(sim);
                CompetitionCompetitor competitor = new CompetitionCompetitor(sim, this);
                CurrentCompetitors.Add(competitor);
                RandomCompetitors.Add(competitor);
                randomCount--;
            }

            // The list was rented in GetValidCompetitors and goes back to the pool here.
            GlobalObjectPool.Return(sims);
        }

        /// <summary>
        /// A theme passed in is used as given. Otherwise random themes are drawn from Themes until
        /// one differs from LastTheme on the data returned by GetSaveData. The chosen theme is
        /// written to that data object and to CurrentTheme, and is also returned.
        /// </summary>
        private PickupType SetNextTheme(PickupType? setTheme = null)
        {
            CompetitionSaveData data = GetSaveData();
            PickupType theme = data.LastTheme;

            if (setTheme != null)
            {
                theme = setTheme.Value;
            }
            else
            {
                while (theme == data.LastTheme)
                {
                    theme = Themes.GetRandomItem();
                }
            }

            data.LastTheme = theme;
            CurrentTheme = theme;

            return theme;
        }

        /// <summary>
        /// Builds three entries whose score equals the target. A target of 18 or more uses three
        /// distinct items, and any lower target uses one item repeated. The variety bonus is taken off
        /// first, and the remainder is spread as stars capped at 5. For example, a target of 20
        /// becomes 20 - 15 = 5, which gives stars 2, 2 and 1, and scores 5 + 15 = 20.
        /// </summary>
        private void SetCompetitorEntries(CompetitionCompetitor competitor)
        {
            // Pooled list of the distinct items of the current theme, returned to the pool at the
            // end.
            List<ItemLookup> themeLookups = AnnualCompetitionManager.GetItemsByType(CurrentTheme);

            int targetScore = competitor.TargetScore;
            int variety = 0;
            if (targetScore >= 18)
            {
                variety = 3;
            }
            else
            {
                variety = 1;
            }

            targetScore -= variety * VARIETY_BONUS;

            // A worked low case: a target of 12 uses one item, leaving 12 - 5 = 7. That gives 2
            // stars each with 1 left over, so the stars are 3, 2 and 2, and 7 + 5 = 12.
            int starRating = targetScore / 3;
            int remainingStarRating = targetScore % 3;
            // At five stars each the remainder is dropped, since no entry goes above five.
            if (starRating >= 5)
            {
                starRating = 5;
                remainingStarRating = 0;
            }

            List<ItemLookup> generatedLookups = GlobalObjectPool<List<ItemLookup>>.Rent();
            generatedLookups.Clear();

            // One item repeated earns the bonus once, while three distinct items earn it three
            // times, matching the variety taken off above.
            if (variety == 1)
            {
                ItemLookup lookup = themeLookups.GetRandomItem();
                for (int i = 0; i < AnnualCompetition.ENTRIES_PER_COMPETITOR; i++)
                {
                    generatedLookups.Add(lookup);
                }
            }
            else if (variety == 3)
            {
                for (int i = 0; i < AnnualCompetition.ENTRIES_PER_COMPETITOR; i++)
                {
                    ItemLookup lookup = themeLookups.GetRandomItem();
                    // Draws again until the item is not already used, so the three items all
                    // differ.
                    while (generatedLookups.Contains(lookup))
                    {
                        lookup = themeLookups.GetRandomItem();
                    }

                    generatedLookups.Add(lookup);
                }
            }

            // The remainder is handed out one star at a time to the first entries.
            for (int i = 0; i < AnnualCompetition.ENTRIES_PER_COMPETITOR; i++)
            {
                int starThing = starRating;
                if (remainingStarRating > 0 && starThing < 5)
                {
                    starThing += 1;
                    remainingStarRating -= 1;
                }

                // Entries are appended to the competitor's existing list.
                competitor.Entries.Add(new PickupableObject(generatedLookups[i]) { StarRating = starThing });
            }

            GlobalObjectPool.Return(generatedLookups);
            GlobalObjectPool.Return(themeLookups);
        }
        #endregion
    }

    /// <summary>
    /// Bake-off with intelligence and stamina as its competition stats and seven cooked-dish
    /// themes, one of which is chosen per run.
    /// </summary>
    public class BakeOffCompetition : AnnualCompetition
    {
        public BakeOffCompetition() : base(AnnualCompetitionType.BakeOff,
            new List<StatType> { StatType.INTELLIGENCE, StatType.STAMINA },
            new List<PickupType>() { PickupType.MADE_BREAD,PickupType.MADE_JAM,PickupType.MADE_PIES,PickupType.MADE_PUDDING,PickupType.MADE_SANDWICH,PickupType.MADE_SOUP,PickupType.MADE_STEW},
            "CookingFayre", "BakeOff_Task")
        {
        }
    }

    /// <summary>
    /// Vegetable show with the single VEG theme and intelligence and strength as its stats.
    /// </summary>
    public class VegetableCompetition : AnnualCompetition
    {
        public VegetableCompetition() : base(AnnualCompetitionType.VegetableShow,
            new List<StatType> { StatType.INTELLIGENCE, StatType.STRENGTH },
            new List<PickupType>() { PickupType.VEG },
            "VegetableShow", "VegetableShow_Task")
        {
        }
    }

    /// <summary>
    /// Fishing contest with the single FISH theme and intelligence and accuracy as its stats.
    /// </summary>
    public class FishingCompetition : AnnualCompetition
    {
        public FishingCompetition() : base(AnnualCompetitionType.FishingComp,
            new List<StatType> { StatType.INTELLIGENCE, StatType.ACCURACY },
            new List<PickupType>() { PickupType.FISH },
            "FishingCompetition", "FishingCompetition_Task")
        {
        }
    }

    /// <summary>
    /// Flower show, whose items are of MATERIALS type, with intelligence and charm as its stats.
    /// </summary>
    public class FlowerCompetition : AnnualCompetition
    {
        public FlowerCompetition() : base(AnnualCompetitionType.FlowerShow,
            new List<StatType> { StatType.INTELLIGENCE, StatType.CHARM },
            new List<PickupType>() { PickupType.MATERIALS },
            "FlowerShow", "FlowerShow_Task")
        {
        }
    }
}
