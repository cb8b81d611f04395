/*
 * Completes a noticeboard task when any member of a home, other than the task giver, comes to rate
 * the player lower than a recorded baseline. Load sets HomeID and snapshots each member's
 * Opinion.CurrentRating into FriendshipRatings. Update compares current ratings with that
 * snapshot, records members seen for the first time, and sets Completed on the first drop.
 * FriendshipRatings is XmlIgnore, so after loading from save it starts empty and Update rebuilds
 * the baseline.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class NoticeboardPrankFamilyTask : NoticeboardTask
    {
        public int HomeID;

        /// <summary>
        /// Keyed by the sim object rather than by ID. It is not saved.
        /// </summary>
        [XmlIgnore]
        public Dictionary<ScriptSimBase, FriendshipRating> FriendshipRatings = new Dictionary<ScriptSimBase, FriendshipRating>();

        public NoticeboardPrankFamilyTask() : base() { }
        public NoticeboardPrankFamilyTask(int triggerUID) : base(triggerUID) { }

        public void Load(int homeID)
        {
            this.HomeID = homeID;

            List<ScriptSimBase> people = SimManager.GetPeopleForHome(HomeID);
            for (int i = 0; i < people.Count; i++)
            {
                if (people[i].UniqueID != TaskGiverID)
                {
                    // The key check keeps existing baselines and avoids a duplicate-key exception
                    // if Load runs twice.
                    if (!FriendshipRatings.ContainsKey(people[i]))
                        FriendshipRatings.Add(people[i], people[i].Opinion.CurrentRating);
                }
            }
        }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.PrankFamily;
        }

        internal override void LogTaskComplete()
        {

        }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        internal override void Update()
        {
            List<ScriptSimBase> people = SimManager.GetPeopleForHome(HomeID);
            for (int i = 0; i < people.Count; i++)
            {
                if (people[i].UniqueID != TaskGiverID)
                {
                    FriendshipRating value;

                    if (FriendshipRatings.TryGetValue(people[i], out value))
                    {
                        // Only a decrease counts. A rise does not update the stored baseline, so a
                        // later drop is measured against the original value.
                        if (people[i].Opinion.CurrentRating < value)
                        {
                            Completed = true;
                            return;
                        }
                    }
                    else
                    {
                        FriendshipRatings.Add(people[i], people[i].Opinion.CurrentRating);
                    }
                }
            }
        }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
