/*
 * Abstract base class for noticeboard tasks. It holds the state a task is saved with (giver,
 * completion flag, time limit, rewards, localisation keys) and the logic that turns that state
 * into display text and rewards. Subclasses supply Update, the item checks, the task type and the
 * Internal* text hooks, and may override the On* event callbacks, which do nothing here. The text
 * getters use a localisation key when one is set and fall back to a subclass hook otherwise; key
 * text goes through GetStoryTaskText, which fills the name tags line by line. All text building
 * shares one static StringBuilder, so these methods must not be interleaved.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using MonoProtoFramework;
using System.Text;
using Microsoft.Xna.Framework;
using System.Linq;
using TopDownEditor.Combat;
namespace TopDownEditor
{
	// Lets XmlSerializer write and read each listed subclass wherever a NoticeboardTask is
	// declared; a subclass not listed here cannot be serialized in that position.
	[XmlInclude(typeof(NoticeboardCookingTask))]
	[XmlInclude(typeof(NoticeboardLostItemTask))]
	[XmlInclude(typeof(NoticeboardItemWantedTask))]
	[XmlInclude(typeof(NoticeboardRequestTask))]
	[XmlInclude(typeof(NoticeboardFarmWateringTask))]
	[XmlInclude(typeof(NoticeboardTinkererBlacksmithTask))]
	[XmlInclude(typeof(NoticeboardFakeTask))]
	[XmlInclude(typeof(NoticeboardPrankFamilyTask))]
	[XmlInclude(typeof(NoticeboardBuyShopTask))]
	[XmlInclude(typeof(NoticeboardKillEnemiesTask))]
	[XmlInclude(typeof(NoticeboardHireSimTask))]
	[XmlInclude(typeof(NoticeboardGoToRegionsTask))]
	[XmlInclude(typeof(NoticeboardAutoCompleteTask))]
	[XmlInclude(typeof(NoticeboardFindBookTask))]
	[XmlInclude(typeof(NoticeboardPlayGameTask))]
	[XmlInclude(typeof(NoticeboardRescueTask))]
	[XmlInclude(typeof(NoticeboardDateTask))]
	[XmlInclude(typeof(NoticeboardMineTask))]
	[XmlInclude(typeof(NoticeboardFarmGrowingTask))]
	[XmlInclude(typeof(NoticeboardMakeFriendTask))]
	[XmlInclude(typeof(NoticeboardGiveSimItemTraitTask))]	
	[XmlInclude(typeof(NoticeboardBuyAllShopItemsTask))]
	[XmlInclude(typeof(NoticeboardWinCompetitionTask))]
	[XmlInclude(typeof(NoticeboardCombatCountersTask))]
	[XmlInclude(typeof(NoticeboardCombatComboTask))]	
	[XmlInclude(typeof(NoticeboardScriptedEventTask))]	
	[XmlInclude(typeof(NoticeboardEventParticipationTask))]	
	[XmlInclude(typeof(NoticeboardClearWitchHunterTask))]	
	[XmlInclude(typeof(NoticeboardAnnualDanceTask))]
	[XmlInclude(typeof(NoticeboardGoddessOfferingTask))]
	public abstract class NoticeboardTask
	{
		public int			TaskGiverID;
		// Set by subclasses when the task's goal is met, and read elsewhere, for example by
		// IsNPCStoryEndConditionMet.
		public bool			Completed;
		// Null means the task never expires.
		public IngameTime	TimeLimit;
			
		// Null is treated as no rewards by every method below.
		public List<NoticeboardReward>	rewards;
		
		public int			TriggerUID = -1;
		public int			TextID = -1;
		public int			NoticeID = -1;
		public int			SimFollowID = -1;
		// A UI element excluded from serialization; Bump and Debump need it assigned.
		[XmlIgnore]
		public UI_TileBox	taskbox;
		public string		OverrideDescription = "";
		public string		ShowPopup = "";
		public bool			SimFollow;
        public bool         IsWitchHunterTask;
        public bool         SuppressTaskUpdate = false;
        #region StoryTaskLoc

        public string       NameKey = "";
        public string       PinnedKey = "";
        public string       ShortDescKey = "";
        public string       DescKey = "";
        public string       StoryTaskTargetName = "";
        // When set, names the NPC used for {FULLNAME} in key text instead of the task giver.
        public int			StoryTaskTextNPCID = -1;
        // Filled by HandleGiftComplete and -1 until a gift completes the task.
        public int          GiftedItemStarRating = -1;
        public int          GiftedItemID = -1;
        // Returned as-is by the base GetMapID; -1 by default.
        public int          ThatterwayMapIDOverride = -1;
        #endregion StoryTaskLoc
        
		public NoticeboardTask(){}
		// Stores the trigger that created the task; the parameterless constructor, which
		// XmlSerializer needs, leaves it at -1.
		public NoticeboardTask(int triggerUID)
		{
			TriggerUID = triggerUID;
		}
		internal bool HasExpired()
		{
			if (TimeLimit == null) return false;
			return TimeLimit.HasTimePassed();
		}
		internal abstract void Update();
		// Shared by every task instance and by subclasses. Each builder method clears it first, so
		// a caller must take the returned string before starting another build.
		protected static StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// Get the favour description text, ignoring any set displaydescription data
        /// </summary>
        public string GetFavourText(string key, int simID)
        {
            // Each line of the key goes through the InternalGetFavourText hook, has {FULLNAME}
            // replaced with the sim's name and ends with a line break, unlike GetStoryTaskText,
            // which joins lines directly.
            stringBuilder.Clear();
            ScriptSimBase sim = SimManager.GetSimFromPermOrTempLists(simID);
            List<Text> lines = TextManager.GetLinesByKey(key);
            foreach (Text line in lines)
            {
                string replace = InternalGetFavourText((string)line);
                replace = replace.Replace("{FULLNAME}", sim.Name);
                stringBuilder.AppendLine(replace);
            }
            return stringBuilder.ToString();
        }
        protected virtual string InternalGetFavourText(string text)
        {
            return text;
        }
        internal string GetTaskDisplayText()
        {
            // A set NameKey wins over the subclass hook.
            if (!String.IsNullOrWhiteSpace(NameKey))
            {
                return GetTaskNameByKey();
            }
            else
            {
                return InternalGetTaskDisplayText();
            }
        }
		protected virtual string InternalGetTaskDisplayText()
		{
			return "";
		}

        internal string GetNoticeboardText()
        {
            // Order of choice: ShortDescKey, then DescKey, then the subclass hook.
            if (!String.IsNullOrWhiteSpace(ShortDescKey))
            {
                return GetTaskShortDescByKey();
            }
            else if (!String.IsNullOrWhiteSpace(DescKey))
            {
                return GetTaskDescByKey();
            }
            else
            {
                return InternalGetNoticeboardText();
            }
        }
		protected virtual string InternalGetNoticeboardText()
		{
			return "";
		}
        internal virtual bool ShouldOnlyLeadToRegion()
        {
            return true;
        }

        /// <summary>
        /// Return Vector2.Zero for no exact target.
        /// </summary>
        internal virtual Vector2 GetExactThatterwayTarget()
        {
            return Vector2.Zero;
        }

        /// <summary>
        /// The postbox of the sim's home, Vector2.Zero when the sim or the postbox is missing.
        /// </summary>
        protected Vector2 GetTargetBasedOnNPCID(int simID)
        {
            ScriptSimBase target = SimManager.GetSimFromPermOrTempLists(simID);
            if (target == null) return Vector2.Zero;
            InteractableObject postbox = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Postbox, target.AssociatedHome);
            return postbox == null ? Vector2.Zero : postbox.GetNavPoint().ToVector2();
        }


		internal virtual bool UseInternalGetDisplayDescription()
		{
			return false;
        }
		internal string GetDisplayDescription()
		{
			// DescKey is used unless the subclass opts for its own description through
			// UseInternalGetDisplayDescription.
			if (!UseInternalGetDisplayDescription() &&
				!String.IsNullOrWhiteSpace(DescKey))
            {
                return GetTaskDescByKey();
            }
            else
            {
                return InternalGetDisplayDescription();
            }
		}
		protected virtual string InternalGetDisplayDescription()
		{
			return "";
		}

        internal virtual bool UseInternalGetPinnedTaskText()
        {
            return false;
        }

        internal string GetPinnedTaskText()
        {
            // Order of choice: PinnedKey, then NameKey, then the hook; both key branches are
            // skipped while UseInternalGetDisplayDescription returns true.
            if (!UseInternalGetDisplayDescription() && !String.IsNullOrEmpty(PinnedKey))
            {
                return GetPinnedTextByKey();
            }
            else if (!UseInternalGetDisplayDescription() && !String.IsNullOrWhiteSpace(NameKey))
            {
                return GetTaskNameByKey();
            }
            else
            {
                return InternalGetPinnedTaskText();
            }
        }
        protected virtual string InternalGetPinnedTaskText()
        {
            return "";
        }
		internal abstract bool RequiresItemDelivery();
        internal virtual void OnDateFinished(ScriptSimBase sim)
        {

        }

        internal virtual void OnItemMined(ItemLookup itemLookup)
        {

        }
        internal virtual void OnCompetitionFinished(AnnualCompetitionType type, List<CompetitionResult> results)
        {

        }

        internal virtual void OnCombatCounter(CombatDungeonType dungeonType)
        {
        }
        internal virtual void OnCombatCombo(CombatDungeonType dungeonType)
        {

        }
		internal abstract bool RequiresItem(int itemID);
		internal abstract TriggerTaskType GetTaskType();
		internal abstract void LogTaskComplete();

        protected string GetStoryTaskText(string key, string internalText = null)
        {
            // Returns empty text for a blank key or a key with no lines.
            if (String.IsNullOrWhiteSpace(key))
            {
                return "";
            }
            List<Text> lines = TextManager.GetLinesByKey(key);
            if (lines == null || lines.Count == 0)
            {
                return "";
            }
            stringBuilder.Clear();
            foreach (Text line in lines)
            {
                // For each line the subclass hook runs first, then {INTERNAL}, then the name tags,
                // so hook output may itself contain tags that get filled.
                string replace = line.String;
                replace = InternalGetStoryTaskText(replace);
                // {INTERNAL} stays in the text when no internal text is given.
                if (!String.IsNullOrEmpty(internalText))
                {
                    replace = replace.Replace("{INTERNAL}", internalText);
                }
                // Falls back to the task giver when StoryTaskTextNPCID is -1 or does not resolve
                // to an NPC; if neither is found, {FULLNAME} and {TARGETNAME} stay unreplaced.
                var npc = StoryTaskTextNPCID == -1 ? null : SimManager.GetSimFromPermOrTempLists(StoryTaskTextNPCID) as ScriptSim_NPC;
                if (npc == null)
                {
                    npc = SimManager.GetSimFromPermOrTempLists(TaskGiverID) as ScriptSim_NPC;
                }
                if (npc != null)
                {
                    replace = replace.Replace("{FULLNAME}", npc.Name).
                        Replace("{TARGETNAME}", StoryTaskTargetName);
                }
                var taskGiver = SimManager.GetSimFromPermOrTempLists(TaskGiverID) as ScriptSim_NPC;
                if (taskGiver != null)
                {
                    replace = replace.Replace("{TASKGIVERNAME}", taskGiver.Name);
                }
                // Lines are joined with no separator.
                stringBuilder.Append(replace);
            }
            return stringBuilder.ToString();
		}


        internal virtual string InternalGetStoryTaskText(string text)
        {
            return text;
        }
        internal string GetTaskNameByKey()
        {
            return GetStoryTaskText(NameKey, null);
        }
        internal string GetPinnedTextByKey()
        {
            // The hook's result fills {INTERNAL} in the pinned key's text.
            string internalText = InternalGetPinnedTaskText();
            return GetStoryTaskText(PinnedKey, internalText);
        }
        internal string GetTaskDescByKey()
        {
            string internalText = InternalGetDisplayDescription();
            string replaceText = GetStoryTaskText(DescKey, internalText);
            // Appends the rating-range note once if any reward is MoneyScaledByUnknownGiftedItems
            // with both OneStarValue and FiveStarValue set, that is, not -1.
            bool hasUpdatedReward = false;
            if (rewards != null)
            {
                foreach (var reward in rewards)
                {
                    if (reward.rewardType == RewardType.MoneyScaledByUnknownGiftedItems &&
                        reward.OneStarValue != -1 &&
                        reward.FiveStarValue != -1)
                    {

                        hasUpdatedReward = true;
                    }
                }
            }
            if (hasUpdatedReward)
            {
                replaceText += TextManager.Get("UI_Reward_MoneyScaledByRatingRange_Desc");
            }            
            return replaceText;
        }
        internal string GetTaskShortDescByKey()
        {
            return GetStoryTaskText(ShortDescKey, null);
        }
        public virtual CombatDungeonType? GetDungeonType()
        {
            return null;
        }

        internal string GetRewardText()
		{
			if (rewards == null) return "Rewards: None";

			// Upfront rewards are left out of the list; for example, one upfront and two other
			// rewards give two lines.
			var visibleRewards = rewards.Where(r => !r.IsUpfront);

			if (visibleRewards.Count() == 0) return "Rewards: None";
			
			stringBuilder.Clear();
			foreach (var r in visibleRewards)
			{
				stringBuilder.AppendLine(r.GetRewardInfo());
			}
            string rewardText = stringBuilder.ToString();
            // Clears the shared builder after copying, so no reward text is left in it.
            stringBuilder.Clear();
            return rewardText;
		}
		internal void ExpireCleanup()
		{
			// Only a permanent task giver reacts, with one SAD reaction; a giver found only in the
			// temporary list gets none.
			if (SimManager.PermanentSimLookup.ContainsKey(TaskGiverID))
			{
				SimManager.PermanentSimLookup[TaskGiverID].Opinion.AddReaction(OpinionType.SAD, 1, false, false);
			}
		}
        /// <summary>
        /// Gives any upfront rewards
        /// </summary>
        internal void GiveUpfrontReward()
        {
            if (rewards == null) return;
            // Upfront and completion rewards split the list between them, so each reward is given
            // by exactly one of these two methods.
            for (int i = 0; i < rewards.Count; i++)
            {
                var reward = rewards[i];
                if (reward.IsUpfront)
                {
                    reward.GiveReward(TaskGiverID, this);
                }
            }            
        }
        /// <summary>
        /// Upon completion any non-upfront rewards given
        /// </summary>
        internal void GiveReward()
        {
            if (rewards == null) return;
            for (int i = 0; i < rewards.Count; i++)
            {
                var reward = rewards[i];
                if (!reward.IsUpfront)
                {
                    reward.GiveReward(TaskGiverID, this);
                }
            }
        }
        /// <summary>
        /// The face value reward of the task
        /// </summary>
        internal int GetBrassReward()
        {
            if (rewards == null)
                return 0;
            // Returns the amount of the first non-upfront MoneyPerStarRating or FaeMoney reward
            // and ignores later ones; returns 0 when there is none.
            for (int i = 0; i < rewards.Count; i++)
            {
                var reward = rewards[i];
                if (!reward.IsUpfront)
                {
                    if (reward.rewardType == RewardType.MoneyPerStarRating || 
                        reward.rewardType == RewardType.FaeMoney)
                    {
                        return reward.amount;
                    }
                }
            }
            return 0;
        }
        // Subclasses tied to a level return that level's ID instead; for example, the
        // go-to-regions task returns its first region's level.
        internal virtual int GetMapID()
        {
            return ThatterwayMapIDOverride;
        }

		// Moves the task box up by 2, and Debump moves it back down by 2, so a Bump followed by a
		// Debump restores the original position.
		internal void Bump()
		{
			taskbox.AdjustLocation(taskbox.Location.X, taskbox.Location.Y - 2, taskbox.Location.Width, taskbox.Location.Height);
		}
		internal void Debump()
		{
			taskbox.AdjustLocation(taskbox.Location.X, taskbox.Location.Y + 2, taskbox.Location.Width, taskbox.Location.Height);
		}
		internal virtual void CraftedItem(PickupableObject result)
        {
        }

        /// <summary>
        /// <para>Called when gift given to a Sim through the UI to check if this taks' gift requirements are met.</para>
        /// <para>Return true if the Brain's orders should be cleared.</para>
        /// </summary>
        public virtual bool OnGiftRecievedFromUI(ItemLookup itemType, int starRating, int quantity)
        {
            return false;
        }

        // Records the gift's item and star rating, clears the scripted gifted state and, unless
        // complete is false, finishes the task.
        protected void HandleGiftComplete(ItemLookup itemType, int starRating, bool complete = true)
        {
            GiftedItemStarRating = starRating;
            GiftedItemID = (int)itemType;
            ScriptedSequenceManager.ClearGiftedState();
            if (complete)
            {
                Completed = true;
            }
        }

	}
}
