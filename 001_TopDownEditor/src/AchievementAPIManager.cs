/*
 * Routes achievement sync and lookup calls to one shared platform backend, which the static
 * constructor sets to the Steam implementation before the class is first used. Both wrappers turn
 * a null backend or any thrown exception into a false result, so callers only see success or
 * failure and can simply try again later, as AchievementManager.Update does.
 */
using System;

namespace TopDownEditor
{
    //Class that manages all AchievementAPIs.
    public static class AchievementAPIManager
    {
        public static AchievementAPI AchievementAPI;

        static AchievementAPIManager()
        {
            AchievementAPI = new SteamAchievementAPI();
        }

        public static bool TrySyncAchievement(Achievement achievement)
        {
            try
            {
                return AchievementAPI?.TrySyncAchievement(achievement) ?? false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public static bool TryGetAchievementFromAPI(Achievement achievement, out bool complete)
        {
            complete = false;

            if (AchievementAPI == null)
                return false;

            try
            {
                return AchievementAPI.TryGetAchievementFromAPI(achievement, out complete);
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
