/*
 * Decides for each home whether the household has granted the player permission, based on
 * friendship with the NPCs living there. MonumentManagement holds one HouseInfo per entry in the
 * home lookup. Each HouseInfo gathers the home's living NPC sims that are not listed in
 * SummertideChosen and sums points by friendship rating. It grants permission when the sum meets a
 * threshold that rises with the number of NPCs. RefreshLevel re-scores without re-gathering, so a
 * house's NPC list changes only when RefreshNPCs runs, including through LoadHouseInfo rebuilding
 * every house.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class MonumentManagement
    {
        public Dictionary<int, HouseInfo> Houses = new Dictionary<int, HouseInfo>();

        public void LoadHouseInfo()
        {
            // Clearing first lets this be called again without Dictionary.Add failing on keys that
            // already exist.
            Houses.Clear();
            foreach (var item in GameStatePlayGame.Overview.HomeLookup)
            {
                Houses.Add(item.Key,new HouseInfo(item.Key));
            }
        }

        public void RefreshMonumentLevels()
        {
            foreach (var item in Houses)
            {
                item.Value.RefreshLevel();
            }
        }

        public void RefreshHouseInfo(int homeID)
        {
            if (Houses.ContainsKey(homeID))
            {
                Houses[homeID].RefreshLevel();
            }
        }

        /// <summary>
        /// Homes not loaded into Houses report no permission.
        /// </summary>
        internal bool CheckHasPermission(int homeID)
        {
            return Houses.ContainsKey(homeID) && Houses[homeID].PermissionGranted;
        }
    }

    public class HouseInfo
    {
        public bool PermissionGranted
        {
            get;
            private set;
        }

        public const int MAX_SIM_POINTS = 50;
        public int FriendshipLevel;

        public List<int> ActiveNPCS;

        public HouseInfo(int homeID)
        {
            ActiveNPCS = new List<int>();
            RefreshNPCs(homeID);
            RefreshLevel();
        }

        public void RefreshNPCs(int homeID)
        {
            ActiveNPCS.Clear();
            for (int i = 0; i < SimManager.PermanentSims.Count; i++)
            {
                // A sim counts only if it belongs to this home, is not in SummertideChosen, is not
                // dead and is a ScriptSim_NPC.
                if (SimManager.PermanentSims[i].AssociatedHome == homeID && !GameStatePlayGame.saveData.SummertideChosen.Contains(SimManager.PermanentSims[i].UniqueID)  && !SimManager.PermanentSims[i].Dead && SimManager.PermanentSims[i] is ScriptSim_NPC)
                {
                    ActiveNPCS.Add(SimManager.PermanentSims[i].UniqueID);
                }
            }
        }

        public void RefreshLevel()
        {
            FriendshipLevel = 0;

            // In sandbox these two IDs are removed from the list itself, so they stay out of later
            // refreshes until RefreshNPCs runs again.
            if (GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
            {
                if(ActiveNPCS.Contains(43))
                {
                    ActiveNPCS.Remove(43);
                }

                if (ActiveNPCS.Contains(5))
                {
                    ActiveNPCS.Remove(5);
                }
            }
            for (int i = 0; i < ActiveNPCS.Count; i++)
            {
                FriendshipLevel += GetPointsForNPC(ActiveNPCS[i]);
            }

            this.PermissionGranted = IsFriendshipLevelHighEnoughForHousehold();
        }

        /// <summary>
        /// Ratings map to points from -50 up to MAX_SIM_POINTS (50). IDs missing from the lookup,
        /// and any rating not listed, score 0.
        /// </summary>
        public static int GetPointsForNPC(int uniqueID)
        {
            
            if (SimManager.PermanentSimLookup.ContainsKey(uniqueID))
            {
                switch (SimManager.PermanentSimLookup[uniqueID].Opinion.CurrentRating)
                {
                    case FriendshipRating.Hatred:
                        return -50;
                    case FriendshipRating.Dislike:
                        return -20;
                    case FriendshipRating.Unfriendly:
                        return -10;
                    case FriendshipRating.Neutral:
                        return 0;
                    case FriendshipRating.Friendly:
                        return 10;
                    case FriendshipRating.Like:
                        return 20;
                    case FriendshipRating.Love:
                        return MAX_SIM_POINTS;
                }
            }
            return 0;
        }


        private bool IsFriendshipLevelHighEnoughForHousehold()
        {
            int requiredLevel = GetRequiredFriendshipLevel();
            return this.FriendshipLevel >= requiredLevel;
        }

        /// <summary>
        /// For example, two NPCs rated Friendly and Like score 10 + 20 = 30, which meets the
        /// requirement of 30. Six NPCs need 6 × 15 = 90. With no NPCs the requirement is 0, so such
        /// a home always grants permission.
        /// </summary>
        internal int GetRequiredFriendshipLevel()
        {
            switch (ActiveNPCS.Count)
            {
                default:
                    return ActiveNPCS.Count * 15;
                case 1:
                    return 10;
                case 2:
                    return 30;
                case 3:
                    return 40;
                case 4:
                    return 60;
                case 5:
                    return 70;

            }
        }
    }
}
