// A stand-in for the Steam service (Steamworks.NET's SteamUserStats and the usual SteamManager
// helper), which cannot be had here. No Steam client runs: achievements are kept in memory for the
// session, and the machine is never a Steam Deck.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>
        /// API name to unlocked state, for the names set in this session.
        /// </summary>
        static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();

        public static bool SetAchievement(string pchName)
        {
            lock (achievements)
                achievements[pchName] = true;
            return true;
        }

        /// <summary>
        /// Answers only for names this session has a record of; for any other name the service has
        /// no stats to give, so it returns false as Steam does before its stats are received.
        /// </summary>
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            lock (achievements)
                return achievements.TryGetValue(pchName, out pbAchieved);
        }

        /// <summary>
        /// Nothing to upload to: the values stay in memory.
        /// </summary>
        public static bool StoreStats()
        {
            return true;
        }
    }
}

public static class SteamManager
{
    public static bool IsSteamDeck
    {
        get { return false; }
    }
}
