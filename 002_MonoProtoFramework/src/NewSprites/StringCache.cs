using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    /// <summary>
    /// The strings the UI shows for numbers, times, dates, keys and buttons, made once and kept, so
    /// drawing a label each frame makes no garbage. The names of game things (items, traits,
    /// seasons) come from the game through ItemName, TraitName and SeasonName.
    /// </summary>
    public static class StringCache
    {
        /// <summary>An item's name by its id and star rating (null for none).</summary>
        public static Func<int, int?, string> ItemName = (id, stars) => "Item " + id;
        /// <summary>A trait's name by its id.</summary>
        public static Func<int, string> TraitName = id => "Trait " + id;
        /// <summary>A season's name by its number, 1 (spring) to 4 (winter).</summary>
        public static Func<int, string> SeasonName = season => season >= 1 && season <= 4 ? new[] { "Spring", "Summer", "Autumn", "Winter" }[season - 1] : "";

        public const string CURRENCY = " brass";

        private static Dictionary<string, Dictionary<object, string>> caches = new Dictionary<string, Dictionary<object, string>>();

        private static string Cached(string kind, object key, Func<string> make)
        {
            Dictionary<object, string> cache;
            if (!caches.TryGetValue(kind, out cache))
            {
                cache = new Dictionary<object, string>();
                caches[kind] = cache;
            }
            string value;
            if (!cache.TryGetValue(key, out value))
            {
                value = make();
                cache[key] = value;
            }
            return value;
        }

        public static string Get(this int value)
        {
            return Cached("int", value, () => value.ToString(BaseGame.parsingCulture));
        }

        public static string Get(long value)
        {
            return Cached("long", value, () => value.ToString(BaseGame.parsingCulture));
        }

        public static string Get(float value)
        {
            return Get((int)Math.Round(value));
        }

        public static string Get(char value)
        {
            return Cached("char", value, () => value.ToString());
        }

        public static string Get<T>(T value) where T : struct, Enum
        {
            return Cached("enum", value, () => value.ToString());
        }

        /// <summary>"+5", "-3" ("0" for 0).</summary>
        public static string GetPlus(int value)
        {
            return Cached("plus", value, () => value > 0 ? "+" + value : value.ToString());
        }

        /// <summary>"x5"; with showOne false, 1 gives "".</summary>
        public static string GetX(int value, bool showOne = true)
        {
            return value == 1 && !showOne ? "" : Cached("x", value, () => "x" + value);
        }

        public static string GetAppend(int value, string append)
        {
            return Cached("append" + append, value, () => value + append);
        }

        public static string GetPrepend(string prepend, int value)
        {
            return Cached("prepend" + prepend, value, () => prepend + value);
        }

        public static string GetCost(int value)
        {
            return GetAppend(value, CURRENCY);
        }

        public static string GetSecond(int seconds)
        {
            return GetAppend(seconds, "s");
        }

        /// <summary>"1st", "2nd", "11th", "23rd".</summary>
        public static string GetOrdinal(int value)
        {
            return Cached("ordinal", value, () =>
            {
                int tens = Math.Abs(value) % 100, units = Math.Abs(value) % 10;
                string suffix = tens >= 11 && tens <= 13 ? "th" : units == 1 ? "st" : units == 2 ? "nd" : units == 3 ? "rd" : "th";
                return value + suffix;
            });
        }

        /// <summary>The hour of the day as "9am", "12pm"; hours past 23 wrap.</summary>
        public static string GetTime(int hour)
        {
            return Cached("time", hour, () =>
            {
                int h = ((hour % 24) + 24) % 24;
                return (h % 12 == 0 ? 12 : h % 12) + (h < 12 ? "am" : "pm");
            });
        }

        public static string GetDuration(int hours, int minutes)
        {
            return Cached("duration", hours * 60 + minutes, () => hours > 0 ? (minutes > 0 ? hours + "h " + minutes + "m" : hours + "h") : minutes + "m");
        }

        /// <summary>
        /// "5th Spring" (on two lines with anotherLine); given today's date, today and tomorrow
        /// read "Today" and "Tomorrow".
        /// </summary>
        public static string GetDate(int day, int season, int? currentDay = null, int? currentSeason = null, bool anotherLine = false)
        {
            if (currentDay.HasValue && currentSeason.HasValue && season == currentSeason.Value)
            {
                if (day == currentDay.Value)
                    return "Today";
                if (day == currentDay.Value + 1)
                    return "Tomorrow";
            }
            return Cached(anotherLine ? "date2" : "date", season * 1000 + day, () => GetOrdinal(day) + (anotherLine ? "\n" : " ") + SeasonName(season));
        }

        public static string GetItemTag(int id, int? stars = null)
        {
            return Cached("item", (long)id * 100 + (stars ?? 0), () => ItemName(id, stars));
        }

        public static string GetTraitTag(int id)
        {
            return Cached("trait", id, () => TraitName(id));
        }

        /// <summary>A key's name as shown to the player ("Space", "A", "Left Shift", "1").</summary>
        public static string GetKeyName(Keys key)
        {
            return Cached("key", key, () =>
            {
                string name = key.ToString();
                if (key >= Keys.D0 && key <= Keys.D9)
                    return name.Substring(1);
                if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                    return "Num " + name.Substring(6);
                if (key == Keys.OemMinus) return "-";
                if (key == Keys.OemComma) return ",";
                if (key == Keys.OemPeriod) return ".";
                if (name.StartsWith("Left") || name.StartsWith("Right"))
                    return System.Text.RegularExpressions.Regex.Replace(name, "^(Left|Right)", "$1 ");
                return name;
            });
        }

        /// <summary>A key as an icon in text: its name in brackets.</summary>
        public static string GetKeyIcon(Keys key)
        {
            return Cached("keyicon", key, () => "[" + GetKeyName(key) + "]");
        }

        /// <summary>A pad button as an icon in text: its short name in brackets ("[A]", "[LB]").</summary>
        public static string GetButtonForFont(Buttons button)
        {
            return Cached("button", button, () =>
            {
                switch (button)
                {
                    case Buttons.LeftShoulder: return "[LB]";
                    case Buttons.RightShoulder: return "[RB]";
                    case Buttons.LeftTrigger: return "[LT]";
                    case Buttons.RightTrigger: return "[RT]";
                    case Buttons.LeftStick: return "[LS]";
                    case Buttons.RightStick: return "[RS]";
                    default: return "[" + button.ToString().Replace("DPad", "D-Pad ") + "]";
                }
            });
        }
    }
}
