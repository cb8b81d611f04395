/*
 * Records, for one skill, how many of each item ID have been supplied, as a list of ID and count
 * pairs. AddItem keeps at most one entry per ID. ContainsNecessaryItem and GetProgressTowards only
 * read that list. All three treat a null list as empty, and AddItem also recreates it.
 */
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class SkillProgress
    {
        public int SkillID;
        public List<ItemsTowardsSkill> ItemsSupplied = new List<ItemsTowardsSkill>();

        public SkillProgress()
        {
        }

        /// <summary>
        /// Increments the existing entry for uniqueID, or appends one with Count 1. Example: adding
        /// 7 twice leaves a single entry with ID 7 and Count 2.
        /// </summary>
        internal void AddItem(int uniqueID)
        {
            if (ItemsSupplied == null)
            {
                ItemsSupplied = new List<ItemsTowardsSkill>();
            }
            for (int i = 0; i < ItemsSupplied.Count; i++)
            {
                if (ItemsSupplied[i].ID == uniqueID)
                {
                    ItemsSupplied[i].Count++;
                    return;
                }
            }
            ItemsSupplied.Add(new ItemsTowardsSkill()
            {
                Count = 1,
                ID = uniqueID,
            });
        }

        /// <summary>
        /// True only when an entry for itemID exists with Count at least required_count, so even a
        /// required_count of 0 needs the ID to have been supplied once.
        /// </summary>
        internal bool ContainsNecessaryItem(int itemID, int required_count)
        {
            if (ItemsSupplied == null)
            {
                return false;
            }
            for (int i = 0; i < ItemsSupplied.Count; i++)
            {
                if (ItemsSupplied[i].ID == itemID && ItemsSupplied[i].Count >= required_count)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the supplied count for itemID, or 0 when the ID has never been added.
        /// </summary>
        internal int GetProgressTowards(int itemID)
        {
            if (ItemsSupplied == null)
            {
                return 0;
            }
            for (int i = 0; i < ItemsSupplied.Count; i++)
            {
                if (ItemsSupplied[i].ID == itemID)
                {
                    return ItemsSupplied[i].Count;
                }
            }
            return 0;
        }
    }

    public class ItemsTowardsSkill
    {
        public int ID;
        public int Count;
    }
}
