/*
 * Defines a task that completes after the player plays a game of PlayGameType. Update subscribes
 * to GamePlayedMessage on its first call. OnGamePlayed only records a matching game in
 * GameWasPlayed, and a later Update turns that into completion and unsubscribes.
 */
using System;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class NoticeboardPlayGameTask : NoticeboardTask
    {
        public PlayGameType PlayGameType;

        /// <summary>
        /// Serialized, unlike _subscribed, so a played game survives a save while a loaded task
        /// subscribes again.
        /// </summary>
        public bool GameWasPlayed;

        [XmlIgnore]
        private bool _subscribed;

        public NoticeboardPlayGameTask()
        {

        }

        public NoticeboardPlayGameTask(int triggerUID) : base(triggerUID)
        {

        }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.PlayGame;
        }

        protected override string InternalGetTaskDisplayText()
        {
            return $"Play a game of {PlayGameType}";
        }

        protected override string InternalGetNoticeboardText()
        {
            return $"Play a game of {PlayGameType}";
        }

        internal override void LogTaskComplete()
        {
        }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        protected override string InternalGetPinnedTaskText()
        {
            return $"Play a game of {PlayGameType}";
        }

        protected override string InternalGetDisplayDescription()
        {
            return $"Play a game of {PlayGameType}";
        }

        internal override void Update()
        {
            if (!_subscribed)
            {
                GlobalMessageService.Subscribe<GamePlayedMessage>(this, OnGamePlayed);
                _subscribed = true;
            }

            if (GameWasPlayed)
            {
                // When a follower is required, completion waits until that sim is following the
                // player, then ends the follow before the task completes.
                if (SimFollow)
                {
                    ScriptSimBase target = SimManager.GetSimFromPermOrTempLists(SimFollowID);
                    if (!GameStatePlayGame.player.IsSimFollowing(target))
                        return;
                    target.Personality.StopFollowing();
                }

                Completed = true;
                GlobalMessageService.Unsubscribe<GamePlayedMessage>(this);
            }
        }

        /// <summary>
        /// Other game types are ignored, and nothing here clears the flag.
        /// </summary>
        public void OnGamePlayed(GamePlayedMessage message)
        {
            if (message.GameType == PlayGameType)
            {
                GameWasPlayed = true;
            }
        }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
