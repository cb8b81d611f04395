/*
 * Holds the single instance of each yearly contest and routes save, load, lookup and text work to
 * those instances. Contests are reached through the Competitions dictionary or the typed getters.
 * Save and load are passed on to every instance. The text helpers fill placeholders from the text
 * manager. The sim and item helpers return lists rented from the shared pool, which the caller
 * gives back, as AnnualCompetition does.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System;
using TopDownEditor.Combat.UI;
using TopDownEditor;

namespace TopDownEditor
{
    public static class AnnualCompetitionManager
    {
        /// <summary>
        /// One instance per type for the whole game. All contest state lives in these objects, so
        /// the typed getters and GetCompetition return the same object.
        /// </summary>
        public static Dictionary<AnnualCompetitionType, AnnualCompetition> Competitions = new Dictionary<AnnualCompetitionType, AnnualCompetition>()
        {
            { AnnualCompetitionType.BakeOff, new BakeOffCompetition() },
            { AnnualCompetitionType.FlowerShow, new FlowerCompetition() },
            { AnnualCompetitionType.FishingComp, new FishingCompetition() },
            { AnnualCompetitionType.VegetableShow, new VegetableCompetition() },
        };

        #region SET THIS WHEN YOU OPEN A LETTER - IT'S EASIER THAN PASSING IT AROUND LOADSAND LOADS
        /// <summary>
        /// When set, GetLetterCompetition uses this ahead of any letter type passed in.
        /// </summary>
        public static AnnualCompetitionType? LetterCompetition = null;
        #endregion

        #region HELPFUL GETTER MEMBER FUNCTIONS
        public static BakeOffCompetition BakeOff { get { return Competitions[AnnualCompetitionType.BakeOff] as BakeOffCompetition; } }
        public static FlowerCompetition FlowerShow { get { return Competitions[AnnualCompetitionType.FlowerShow] as FlowerCompetition; } }
        public static VegetableCompetition VegetableShow { get { return Competitions[AnnualCompetitionType.VegetableShow] as VegetableCompetition; } }
        public static FishingCompetition FishingComp { get { return Competitions[AnnualCompetitionType.FishingComp] as FishingCompetition; } }
        #endregion

        /// <summary>
        /// Copies each contest's save data into the player's matching slot, which LoadedSaveGame
        /// later reads back per contest.
        /// </summary>
        public static void SetSaveData()
        {
            GameStatePlayGame.saveData.PlayerData.BakeOffSaveData = BakeOff.GetSaveData();
            GameStatePlayGame.saveData.PlayerData.FlowerShowSaveData = FlowerShow.GetSaveData();
            GameStatePlayGame.saveData.PlayerData.VegetableShowSaveData = VegetableShow.GetSaveData();
            GameStatePlayGame.saveData.PlayerData.FishingCompSaveData = FishingComp.GetSaveData();
        }

        public static void LoadedSaveGame()
        {
            foreach (KeyValuePair<AnnualCompetitionType, AnnualCompetition> kvp in Competitions)
            {
                kvp.Value.LoadedSaveGame();
            }
        }

        /// <summary>
        /// Returns the first contest whose CutsceneName equals the given name exactly; competition
        /// stays null when none match.
        /// </summary>
        public static bool TryGetCompetitionByCutscene(string cutscene, out AnnualCompetition competition)
        {
            competition = null;
            foreach (KeyValuePair<AnnualCompetitionType, AnnualCompetition> kvp in Competitions)
            {
                if (kvp.Value.CutsceneName == cutscene)
                {
                    competition = kvp.Value;
                    return true;
                }
            }

            return false;
        }

        public static AnnualCompetition GetCompetition(AnnualCompetitionType type)
        {
            return Competitions[type];
        }

        /// <summary>
        /// Returns the first active contest in dictionary order, or null when none is running.
        /// </summary>
        public static AnnualCompetition GetActiveCompetition()
        {
            foreach (KeyValuePair<AnnualCompetitionType, AnnualCompetition> kvp in Competitions)
            {
                if (kvp.Value.IsActive)
                {
                    return kvp.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves a contest from LetterCompetition, or else from an invite or results letter
        /// type. Other letter types, or a null type, give null.
        /// </summary>
        public static AnnualCompetition GetLetterCompetition(PlayerLetterType? letterType = null)
        {
            AnnualCompetitionType? type = LetterCompetition;

            if (type == null && letterType != null)
            {
                switch (letterType)
                {
                    case PlayerLetterType.BakeOffInvite:
                    case PlayerLetterType.BakeOffResults:
                        type = AnnualCompetitionType.BakeOff;
                        break;
                    case PlayerLetterType.FlowerShowInvite:
                    case PlayerLetterType.FlowerShowResults:
                        type = AnnualCompetitionType.FlowerShow;
                        break;
                    case PlayerLetterType.VegetableShowInvite:
                    case PlayerLetterType.VegetableShowResults:
                        type = AnnualCompetitionType.VegetableShow;
                        break;
                    case PlayerLetterType.FishingCompInvite:
                    case PlayerLetterType.FishingCompResults:
                        type = AnnualCompetitionType.FishingComp;
                        break;
                }
            }

            if (type == null)
            {
                return null;
            }

            switch (type)
            {
                case AnnualCompetitionType.BakeOff:
                    return BakeOff;
                case AnnualCompetitionType.FlowerShow:
                    return FlowerShow;
                case AnnualCompetitionType.VegetableShow:
                    return VegetableShow;
                case AnnualCompetitionType.FishingComp:
                    return FishingComp;
            }

            return null;
        }

        /// <summary>
        /// Uses only the first line of the key's text.
        /// </summary>
        public static string ReplaceCompetitionTextByKey(AnnualCompetition competition, string key)
        {
            string text = TextManager.GetLinesByKey(key, "")[0].String;

            return ReplaceCompetitionText(competition, text);
        }

        /// <summary>
        /// Fills five placeholders. The theme text comes from a key built from the enum name, such
        /// as AnnualCompetition_Theme_FISH. It stays empty when no theme is chosen or the key has
        /// no text.
        /// </summary>
        public static string ReplaceCompetitionText(AnnualCompetition competition, string line)
        {
            string themeText = "";

            string key = $"AnnualCompetition_Theme_{competition.CurrentTheme}";
            if (competition.CurrentTheme != PickupType.MAX && TextManager.DoesTextExist(key))
            {
                themeText = TextManager.GiveMeTextFromSingleLineGroup(key, null, expectingText: true);
            }

            line = line.Replace("<CompetitionName>", GetCompetitionName(competition))
            .Replace("<CompetitionLocation>", GetCompetitionLocation(competition))
            .Replace("<CompetitionDate>", GetCompetitionDate(competition))
            .Replace("<CompetitionResult>", GetCompetitionPlayerResult(competition))
            .Replace("<CompetitionTheme>", themeText)
            ;

            return line;
        }

        public static string GetActiveCompetitionName()
        {
            return GetCompetitionName(GetActiveCompetition());
        }

        /// <summary>
        /// Name, date and location each read a text key built from the contest type name, as in
        /// AnnualCompetition_Name_BakeOff.
        /// </summary>
        public static string GetCompetitionName(AnnualCompetition competition)
        {
            return TextManager.GiveMeTextFromSingleLineGroup($"AnnualCompetition_Name_{competition.CompetitionType}", null, expectingText: true);
        }

        public static string GetActiveCompetitionDate()
        {
            return GetCompetitionDate(GetActiveCompetition());
        }

        public static string GetCompetitionDate(AnnualCompetition competition)
        {
            return TextManager.GiveMeTextFromSingleLineGroup($"AnnualCompetition_Date_{competition.CompetitionType}", null, expectingText: true);
        }

        public static string GetCompetitionLocation(AnnualCompetition competition)
        {
            return TextManager.GiveMeTextFromSingleLineGroup($"AnnualCompetition_Location_{competition.CompetitionType}", null, expectingText: true);
        }

        /// <summary>
        /// Ranks 1 to 6 cover the five rivals and the player. The starting value of -1, or any
        /// other number, gives "INVALID RESULT".
        /// </summary>
        public static string GetCompetitionPlayerResult(AnnualCompetition competition)
        {
            switch (competition.PlayerResult)
            {
                case 1:
                    {
                        return "1st";
                    }
                case 2:
                    {
                        return "2nd";
                    }
                case 3:
                    {
                        return "3rd";
                    }
                case 4:
                    {
                        return "4th";
                    }
                case 5:
                    {
                        return "5th";
                    }
                case 6:
                    {
                        return "6th";
                    }
            }

            return "INVALID RESULT";
        }

        public static bool IsCompetitionPlayerEntryComplete(AnnualCompetitionType type)
        {
            AnnualCompetition competition = GetCompetition(type);
            if (competition == null)
            {
                return false;
            }

            return competition.IsPlayerEntryComplete;
        }

        /// <summary>
        /// Returns a rented list of permanent NPC sims that pass IsValidCompetitor; FindCompetitors
        /// returns it to the pool.
        /// </summary>
        public static List<ScriptSim_NPC> GetValidCompetitors()
        {
            List<ScriptSim_NPC> sims = GlobalObjectPool<List<ScriptSim_NPC>>.Rent();
            sims.Clear();

            foreach (ScriptSimBase sim in SimManager.PermanentSims)
            {
                if (sim is ScriptSim_NPC npc && IsValidCompetitor(npc))
                {
                    sims.Add(npc);
                }
            }

            return sims;
        }

        /// <summary>
        /// Rejects sims under 18, sims missing from the permanent lookup, the special secret
        /// characters and two specific NPC lookups, the player's partner, and sims whose map is
        /// unknown or hidden.
        /// </summary>
        public static bool IsValidCompetitor(ScriptSim_NPC sim)
        {
            if (sim.GetCurrentAge() < 18)
            {
                return false;
            }

            if (!SimManager.PermanentSimLookup.ContainsKey(sim.UniqueID))
            {
                return false;
            }

            if (UI_NPCOverview.SpecialSecretCharacter.Contains(sim.UniqueID) || sim.IsNPC(NPCLookup.Uncle_Bill) || sim.IsNPC(NPCLookup.Sibling))
            {
                return false;
            }

            if (sim.UniqueID == GameStatePlayGame.saveData.PlayerData.Partner)
            {
                return false;
            }

            if (!GameStatePlayGame.Overview.MapLookup.ContainsKey(sim.AssociatedLevel) || GameStatePlayGame.Overview.MapLookup[sim.AssociatedLevel].HiddenMap)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects the distinct item lookups of one pickup type, optionally skipping items in a
        /// given loot table. Each lookup appears once even when several items share it. The list is
        /// rented, and the caller must return it.
        /// </summary>
        public static List<ItemLookup> GetItemsByType(PickupType type, LootTableIDLookup? excludedItems = null)
        {
            List<ItemLookup> items = GlobalObjectPool<List<ItemLookup>>.Rent();
            items.Clear();

            foreach (PickupableObject item in LootManager.EAItems)
            {
                if (item.typeOfPickup == type)
                {
                    if (!excludedItems.HasValue || !LootManager.DoesLoottableContainItem(excludedItems.Value, item.UniqueID))
                    {
                        var itemLookup = item.GetItemLookup();
                        if (!items.Contains(itemLookup))
                        {
                            items.Add(itemLookup);
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Same approach as GetItemsByType, but items are chosen by inventory filter.
        /// </summary>
        public static List<ItemLookup> GetItemsByFilter(FilterForItems filter)
        {
            List<ItemLookup> items = GlobalObjectPool<List<ItemLookup>>.Rent();
            items.Clear();

            foreach (PickupableObject item in LootManager.EAItems)
            {
                if (Component_Inventory.MatchesFilter(item, filter, false))
                {
                    var itemLookup = item.GetItemLookup();
                    if (!items.Contains(itemLookup))
                    {
                        items.Add(itemLookup);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Collects items whose trait info lists the given trait; items with null traits are
        /// skipped.
        /// </summary>
        public static List<ItemLookup> GetItemsByTrait(ItemTrait trait)
        {
            List<ItemLookup> items = GlobalObjectPool<List<ItemLookup>>.Rent();
            items.Clear();

            foreach (PickupableObject item in LootManager.EAItems)
            {
                var traitInfo = ItemTraitManager.GetTraitInfoForItem(item.UniqueID);
                if (traitInfo.itemTraits != null && traitInfo.itemTraits.Contains(trait))
                {
                    var itemLookup = item.GetItemLookup();
                    if (!items.Contains(itemLookup))
                    {
                        items.Add(itemLookup);
                    }
                }
            }

            return items;
        }
    }
}
