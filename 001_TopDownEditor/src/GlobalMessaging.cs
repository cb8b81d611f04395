/*
 * Routes struct messages from senders to subscribed handlers by message type alone. Each T gets
 * its own MessageType<T> static class, so its owner-to-handler map and handler list exist once per
 * message type and never mix. Owners subscribe and unsubscribe using themselves as the key, and
 * SendMessage then invokes every registered handler for T synchronously. The remaining structs are
 * payloads carrying the data each event hands to its handlers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public static class GlobalMessageService
    {
        /// <summary>
        /// A second Subscribe for the same owner and T is ignored, and the first handler is kept.
        /// </summary>
        public static void Subscribe<T>(object owner, Action<T> action) where T : struct
        {
            MessageType<T>.Subscribe(owner, action);
        }

        public static void Unsubscribe<T>(object owner) where T : struct
        {
            MessageType<T>.Unsubscribe(owner);
        }

        /// <summary>
        /// All handlers finish before this returns; with no subscribers for T it does nothing.
        /// </summary>
        public static void SendMessage<T>(T t) where T : struct
        {
            // Walks the list backwards so a handler that unsubscribes itself mid-dispatch only
            // shifts entries already visited; the newest subscriber runs first.
            for (int i = GlobalMessageService.MessageType<T>.Actions.Count - 1; i >= 0; i--)
            {
                // A null handler stored by Subscribe is skipped here.
                GlobalMessageService.MessageType<T>.Actions[i]?.Invoke(t);
            }
        }

        private static class MessageType<T> where T : struct
        {
            public static void Subscribe(object owner, Action<T> action)
            {
                if (GlobalMessageService.MessageType<T>.Subscribers.ContainsKey(owner))
                {
                    return;
                }
                GlobalMessageService.MessageType<T>.Subscribers.Add(owner, action);
                GlobalMessageService.MessageType<T>.Actions.Add(action);
            }

            public static void Unsubscribe(object owner)
            {
                // An unknown owner returns with nothing changed, so a second Unsubscribe has no
                // effect.
                if (!GlobalMessageService.MessageType<T>.Subscribers.TryGetValue(owner, out var value))
                {
                    return;
                }
                GlobalMessageService.MessageType<T>.Subscribers.Remove(owner);
                // List.Remove drops the first entry equal to this delegate, matched by delegate
                // equality.
                GlobalMessageService.MessageType<T>.Actions.Remove(value);
            }

            /// <summary>
            /// Keys compare with the owner's Equals and GetHashCode; Actions holds the same
            /// handlers in subscription order for dispatch.
            /// </summary>
            public static Dictionary<object, Action<T>> Subscribers = new Dictionary<object, Action<T>>();
            public static List<Action<T>> Actions = new List<Action<T>>();
        }
    }

    public struct BuyShopMessage
    {
        public Shop Shop;

        public BuyShopMessage(Shop shop)
        {
            Shop = shop;
        }
    }
    /// <summary>
    /// Internal, unlike the other payloads, so only code in this assembly can name it to send or
    /// subscribe.
    /// </summary>
    internal struct EnemyDefeatedMessage
    {
        internal TopDownEditor.Combat.Character Enemy;
        internal PickupableObject Weapon;

        internal EnemyDefeatedMessage(TopDownEditor.Combat.Character enemy, PickupableObject weapon)
        {
            this.Enemy = enemy;
            this.Weapon = weapon;
        }
    }

    public struct GamePlayedMessage
    {
        public PlayGameType GameType;

        public GamePlayedMessage(PlayGameType gameType)
        {
            GameType = gameType;
        }
    }

    public struct EventParticipationMessage
    {
        public ScriptedEventType EventType;

        public EventParticipationMessage(ScriptedEventType eventType)
        {
            EventType = eventType;
        }
    }

    public struct NoticeboardTaskCompletedMessage
    {
        public NoticeboardTask Task;

        public NoticeboardTaskCompletedMessage(NoticeboardTask task)
        {
            Task = task;
        }
    }

    public struct EnteredLevelMessage
    {
        public int LevelID;

        public EnteredLevelMessage(int levelID)
        {
            LevelID = levelID;
        }
    }

    public struct PickupableObjectBounceMessage
    {
        public PickupableObject Object;

        public PickupableObjectBounceMessage(PickupableObject obj)
        {
            Object = obj;
        }
    }

    public struct ParticipatedInAnnualDanceMessage
    {
        public AnnualDanceType DanceType;

        public ParticipatedInAnnualDanceMessage(AnnualDanceType danceType)
        {
            DanceType = danceType;
        }
    }

    public struct HourChangedMessage
    {
        public int Hour;

        public HourChangedMessage(int hour)
        {
            Hour = hour;
        }
    }

    public struct DayChangedMessage
    {
        public int Day;

        public DayChangedMessage(int day)
        {
            Day = day;
        }
    }

    public struct YearChangedMessage
    {
        public int Year;

        public YearChangedMessage(int year)
        {
            Year = year;
        }
    }

    public struct FailedRouteMessage
    {
        public ScriptSimBase Sim;
        public Point Destination;

        public FailedRouteMessage(ScriptSimBase sim, Point destination)
        {
            Sim = sim;
            Destination = destination;
        }
    }
}
