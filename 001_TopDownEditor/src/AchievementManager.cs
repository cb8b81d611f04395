/*
 * Keeps the player's achievement records in one JSON file under the game's save folder and pushes
 * completions to the platform backend. SetupAchievements must run first: it loads or creates the
 * records, reconciles them with AchievementData and pulls completion state from the backend.
 * Completing an achievement flags it as needing sync and writes the file at once. Update then
 * retries the sync on each call until the backend accepts it. GetAchievement, and every method
 * built on it, indexes SaveData directly and fails if setup has not run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MonoProtoFramework;
using TopDownEditor.NewUI.Screens;
using File = System.IO.File;

namespace TopDownEditor
{
    /// <summary>
    /// The serialized shape of the achievements file: one record per type, plus the TotalTimePlayed
    /// value recorded when each one was completed.
    /// </summary>
    public class AchievementSaveData
    {
        public Dictionary<AchievementType, Achievement> Achievements = new Dictionary<AchievementType, Achievement>();
        public Dictionary<AchievementType, long> TimePerAchievement = new Dictionary<AchievementType, long>();
    }

    public static class AchievementManager
    {
        public static AchievementSaveData SaveData;
        /// <summary>
        /// Computed once, when the class is first used, from BaseGame.SavePath at that moment.
        /// </summary>
        public static string SaveDataPath = Path.Combine(BaseGame.SavePath, "_Achievements.json");

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method, and the evaluation of their
        /// arguments, from builds compiled without DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        public static void DebugMessage(string message)
        {
            BaseGame.AddBanner(message);
        }

        /// <summary>
        /// Tries to sync every record still flagged NeedsSync. A flag is cleared only when the
        /// backend reports success, so failures are retried on the next call. The file is written
        /// once at the end, and only if at least one flag changed.
        /// </summary>
        public static void Update()
        {
            bool save = false;

            foreach(var kvp in SaveData.Achievements)
            {
                if(kvp.Value.NeedsSync)
                {
                    if(AchievementAPIManager.TrySyncAchievement(kvp.Value))
                    {
                        kvp.Value.NeedsSync = false;
                        save = true;
                    }
                }
            }

            if(save)
                Save();
        }

        public static void SetupAchievements()
        {
            // With no file present, setup starts from an empty set. Every catalogue entry is then
            // added below and the file is written.
            if (!File.Exists(SaveDataPath))
                SaveData = new AchievementSaveData();
            else
                SaveData = SerializationUtil.LoadJSON<AchievementSaveData>(SaveDataPath);

            bool save = false;

            foreach(var achievement in AchievementData.Achievements)
            {
                // Adds a record only for types missing from the file, so loaded progress is kept.
                // A new record copies Spoiler and MaxProgress from the catalogue and starts
                // incomplete.
                if(!SaveData.Achievements.ContainsKey(achievement.AchievementType))
                {
                    SaveData.Achievements.Add(achievement.AchievementType, new Achievement(achievement.AchievementType, achievement.Spoiler, achievement.MaxProgress));
                    save = true;
                }
            }

            //Remove outdated data
            List<AchievementType> REMOVE = new List<AchievementType>();
            // Keys are collected here and removed in a second loop, because removing entries from
            // a Dictionary while enumerating it throws.
            foreach(var kvp in SaveData.Achievements)
            {
                if(!AchievementData.Achievements.Where(a => a.AchievementType == kvp.Key).Any())
                {
                    REMOVE.Add(kvp.Key);
                }
            }
            foreach(AchievementType type in REMOVE)
            {
                SaveData.Achievements.Remove(type);
                save = true;
            }

            int count = 0;
            foreach(var kvp in SaveData.Achievements)
            {
                // Records completed locally but not yet synced are skipped, so the backend's older
                // "not complete" state cannot undo a local completion before Update has pushed it.
                if (kvp.Value.IsComplete && kvp.Value.NeedsSync)
                    continue;

                // When the backend answers, its state wins in both directions. A record marked
                // complete locally but reported incomplete is reset, and one the backend reports
                // complete is marked complete without a banner, progress change or timing entry.
                if (AchievementAPIManager.TryGetAchievementFromAPI(kvp.Value, out bool complete))
                {
                    if (kvp.Value.IsComplete != complete)
                    {
                        kvp.Value.IsComplete = complete;
                        save = true;
                        count++;
                    }
                }
            }

            if (save)
                Save();
        }

        public static void Save()
        {
            // Does nothing before SetupAchievements has created SaveData.
            if (SaveData == null)
                return;

            SerializationUtil.WriteJSONToFile(SaveData, SaveDataPath);
        }

        public static Achievement GetAchievement(AchievementType type)
        {
            // Indexes the dictionary directly, so a type with no record throws instead of
            // returning null.
            return SaveData.Achievements[type];
        }

        /// <summary>
        /// Reads the catalogue, not the saved record, and returns false for a type that is not
        /// listed.
        /// </summary>
        public static bool IsSpoiler(AchievementType type)
        {
            foreach(Achievement achievement in AchievementData.Achievements)
            {
                if (achievement.AchievementType == type)
                    return achievement.Spoiler;
            }

            return false;
        }

        public static void CompleteAchievement(AchievementType type)
        {
            Achievement achievement = GetAchievement(type);

            if (achievement == null)
                return;
            else
                CompleteAchievement(achievement);
        }

        /// <summary>
        /// Returns at once for a record that is already complete, so there is no second banner,
        /// timing entry or sync. Otherwise it fills progress to the maximum, flags the record for
        /// Update to sync, shows the banner, records TotalTimePlayed in both the game save and the
        /// achievements file, and writes the file.
        /// </summary>
        public static void CompleteAchievement(Achievement achievement)
        {
            if (achievement.IsComplete)
                return;

            achievement.CurrentProgress = achievement.MaxProgress;
            // This must be set before the banner below, because the name and description lookups
            // hide spoiler text only for incomplete records.
            achievement.IsComplete = true;
            achievement.NeedsSync = true;

            //Display banner
            PopupBanner.OpenFancyBanner(PopupBanner.FancyTypes.Achievement, GetAchievementName(achievement.AchievementType),
                GetAchievementDescription(achievement.AchievementType), 4);


            GameStatePlayGame.saveData.TimePerAchievement[achievement.AchievementType] = GameStatePlayGame.saveData.TotalTimePlayed;
            SaveData.TimePerAchievement[achievement.AchievementType] = GameStatePlayGame.saveData.TotalTimePlayed;
            Save();
        }

        public static void AddProgress(AchievementType type, int progress)
        {
            Achievement achievement = GetAchievement(type);

            if (achievement == null)
                return;
            else
                AddProgress(achievement, progress);
        }

        /// <summary>
        /// Completed records ignore further progress. Otherwise the amount is added, and the record
        /// completes once the total reaches MaxProgress. For example, with MaxProgress 3 and
        /// progress 2, adding 1 completes it, while adding 0 only saves.
        /// </summary>
        public static void AddProgress(Achievement achievement, int progress)
        {
            if (achievement.IsComplete)
                return;

            achievement.CurrentProgress += progress;

            if (achievement.CurrentProgress >= achievement.MaxProgress)
                CompleteAchievement(achievement);
            else
                Save();
        }

        public static string GetAchievementName(AchievementType type)
        {
            // Here the hidden check uses the Spoiler flag stored in the saved record.
            if (!GetAchievement(type).IsComplete && GetAchievement(type).Spoiler)
                return TextManager.Get("UI_Progress_AchievementHiddenTitle");

            // Builds a lookup key from the enum name, for example Achievement_ItsRaw_Name, and
            // returns the first text line found under it. It throws when the key has no lines.
            string key = $"Achievement_{type}_Name";

            List<Text> textEntries = TextManager.GetLinesByKey(key);

            if (textEntries == null || textEntries.Count == 0)
                throw new Exception($"Missing achievement name: {type}");

            return textEntries[0];
        }

        public static string GetAchievementDescription(AchievementType type)
        {
            // Here the hidden check uses the catalogue flag through IsSpoiler. The key then
            // follows the same pattern with a _Desc suffix.
            if (!GetAchievement(type).IsComplete && IsSpoiler(type))
                return TextManager.Get("UI_Progress_AchievementHidden");

            string key = $"Achievement_{type}_Desc";

            List<Text> textEntries = TextManager.GetLinesByKey(key);

            if (textEntries == null || textEntries.Count == 0)
                throw new Exception($"Missing achievement description: {type}");

            return textEntries[0];
        }

        /// <summary>
        /// Counts every saved record marked complete, including ones completed but not yet synced.
        /// </summary>
        public static int GetCompletedAchievementCount()
        {
            int complete = 0;

            foreach(var kvp in SaveData.Achievements)
            {
                if (kvp.Value.IsComplete)
                    complete++;
            }

            return complete;
        }

        public static int GetTotalAchievementCount()
        {
            return SaveData.Achievements.Count();
        }
    }
}
