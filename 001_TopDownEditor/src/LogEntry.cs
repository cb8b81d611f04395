/*
 * Holds one timestamped game event: a numeric type code plus up to five integer parameters.
 * GetSaveString writes it as a semicolon-separated line and Parse reads that line back. The
 * meaning of each parameter depends on the type code. GetLogTypeFormat turns an entry into
 * readable text by resolving IDs against the global sim, level, item, loot table and shop lookups.
 * ReferencesCharacterID, GetXPos and GetYPos pick out character IDs and coordinates for the types
 * that carry them. A parameter equal to int.MaxValue counts as unused, so trailing fields can be
 * dropped when saving.
 */
using MonoProtoFramework;
using System;
using System.Linq;

namespace TopDownEditor
{
  public class LogEntry
    {
        /// <summary>
        /// The in-game timestamp as captured by the logger, each part narrowed to a byte.
        /// </summary>
        public byte season, day, hour, minute;
        /// <summary>
        /// The integer value of a LogEntryType member, so it depends on that enum's declared order.
        /// </summary>
        public int typeLog;
        /// <summary>
        /// Generic slots whose meaning depends on typeLog; int.MaxValue marks a slot as unset when
        /// the entry is created through MiniLog.AddEntry.
        /// </summary>
        public int param1, param2, param3, param4, param5;

        /// <summary>
        /// Builds text such as "&lt;season name&gt; 3 - 14:05". A minute below 10 gets a leading
        /// zero, so minute 5 prints as "05" while 15 prints as "15".
        /// </summary>
        string time {  get {
                return  $"{GameStatePlayGame.ConvertSeasonToName(this.season)} {this.day} - {this.hour}:{(this.minute < 10 ? "0" + this.minute : this.minute.ToString())}"; ; } }

        /// <summary>
        /// Fields are read by position. Any field past the end of the line keeps its default of 0,
        /// not int.MaxValue. For example "1;2;8;30;4" yields param1 to param5 all 0, and saving
        /// that entry writes all ten fields as zeros.
        /// </summary>
        internal static LogEntry Parse(string line)
        {
            // An empty line still yields one empty field, so ParseByte is always called at least
            // once, for season.
            string[] details = line.Split(';');
            LogEntry logEntry = new LogEntry();
            if (details.Length >= 1)
            {
                logEntry.season = details[0].ParseByte();
            }
            if (details.Length >= 2)
            {
                logEntry.day = details[1].ParseByte();
            }
            if (details.Length >= 3)
            {
                logEntry.hour = details[2].ParseByte();
            }
            if (details.Length >= 4)
            {
                logEntry.minute = details[3].ParseByte();
            }
            if (details.Length >= 5)
            {
                logEntry.typeLog = details[4].ParseInt();
            }
            if (details.Length >= 6)
            {
                logEntry.param1 = details[5].ParseInt();
            }
            if (details.Length >= 7)
            {
                logEntry.param2 = details[6].ParseInt();
            }
            if (details.Length >= 8)
            {
                logEntry.param3 = details[7].ParseInt();
            }
            if (details.Length >= 9)
            {
                logEntry.param4 = details[8].ParseInt();
            }
            if (details.Length >= 10)
            {
                logEntry.param5 = details[9].ParseInt();
            }

            return logEntry;
        }

        internal string GetReadableString()
        {
            return $"{time}: {GetLogTypeFormat()}";
        }

        /// <summary>
        /// Checks from param5 downward, and the first set parameter decides how many fields are
        /// written. Every lower parameter is written as it stands, even if unset. With param1 = 7
        /// and the rest unset the result ends in ";7". With only param3 set, param1 and param2 are
        /// written as 2147483647.
        /// </summary>
        internal string GetSaveString()
        {
            if (param5 != int.MaxValue)
            {
                return $"{season};{day};{hour};{minute};{typeLog};{param1};{param2};{param3};{param4};{param5}";
            }
            if (param4 != int.MaxValue)
            {
                return $"{season};{day};{hour};{minute};{typeLog};{param1};{param2};{param3};{param4}";
            }
            if (param3 != int.MaxValue)
            {
                return $"{season};{day};{hour};{minute};{typeLog};{param1};{param2};{param3}";
            }
            if (param2 != int.MaxValue)
            {
                return $"{season};{day};{hour};{minute};{typeLog};{param1};{param2}";
            }
            if (param1 != int.MaxValue)
            {
                return $"{season};{day};{hour};{minute};{typeLog};{param1}";
            }
            return $"{season};{day};{hour};{minute};{typeLog}";
        }

        /// <summary>
        /// Only SIM_POSITION_SET carries a position, with x in param2 and y in param3; every other
        /// type yields 0.
        /// </summary>
        internal int GetYPos()
        {
            switch ((LogEntryType)typeLog)
            {
                case LogEntryType.SIM_POSITION_SET:
                    return param3;
            }
            return 0;
        }

        /// <summary>
        /// Where the character ID sits depends on the type. Most sim events keep it in param1.
        /// Conversations match either participant, param1 or param2. Gifting and NPC info keep it
        /// in param2, because param1 holds the item or the info type there. Unlisted types return
        /// false even if a parameter happens to equal the ID.
        /// </summary>
        internal bool ReferencesCharacterID(int characterID)
        {
            switch ((LogEntryType)typeLog)
            {
                case LogEntryType.SIM_ORDER_CHANGED:
                case LogEntryType.SIM_POSITION_SET:
                case LogEntryType.ALREADY_GIFTED_NPC:
                case LogEntryType.OPINION_CHANGED:
                case LogEntryType.FRIENDSHIP_CHANGED:
                case LogEntryType.NAV_FAILED:
                case LogEntryType.LOST_ITEM_COMPLETE:
                case LogEntryType.COOKING_COMPLETE:
                case LogEntryType.ITEMWANTED_COMPLETE:
                case LogEntryType.FARMWATERING_COMPLETE:
                case LogEntryType.REQUEST_COMPLETE:
                case LogEntryType.SHOP_SIM_SPAWNED:
                case LogEntryType.SHOP_SIM_ENTEREDSHOP:
                case LogEntryType.SHOP_SIM_FIRSTINLINE:
                case LogEntryType.SHOP_SIM_SERVED:
                case LogEntryType.SCRIPTED_BEHAVIOUR:
                case LogEntryType.SCRIPTED_BEHAVIOUR_ALREADY_SET:
                case LogEntryType.RESCUE_COMPLETE:
                    return (characterID == this.param1);
                case LogEntryType.CONVERSATION_START:
                case LogEntryType.CONVERSATION_END:
                    return (characterID == this.param1 || characterID == param2);

                case LogEntryType.GIFTED_CHARACTER:
                case LogEntryType.NPC_INFO:
                    return characterID == param2;

            }
            return false;
        }

        internal int GetXPos()
        {
            switch ((LogEntryType)typeLog)
            {
                case LogEntryType.SIM_POSITION_SET:
                    return param2;
            }
            return 0;
        }

        /// <summary>
        /// Types without a case, for example PLAYER_POSITION or TASK_COMPLETION_FAILED, fall
        /// through to the empty string. Only GetName checks that an ID exists; the other lookups
        /// index directly with the stored parameter.
        /// </summary>
        private string GetLogTypeFormat()
        {
            switch ((LogEntryType)typeLog)
            {
                case LogEntryType.ENTERED_LEVEL:
                    return "Entered level " + GetLevelName(param1);
                case LogEntryType.OPENED_SHOP:
                    // Here param1 is the level ID and param2 the home ID used in the home lookup.
                    return "Opened shop " + GetLevelName(param1) + " called " + GameStatePlayGame.Overview.HomeLookup[param2].Name;
                case LogEntryType.SIM_ORDER_CHANGED:
                    return "SimOrder changed " + GetName(param1) + " changed to " + (SimActivity)param2;
                case LogEntryType.TASK_COMPLETE:
                    return "Task complete " + (TaskType)param1;
                case LogEntryType.GOT_ITEM:
                    return "Player got item " + GetItemName(param1);
                case LogEntryType.PLAYER_STATE_CHANGED:
                    return "Player state change " + (PlayerMode)param1;
                case LogEntryType.SIM_POSITION_SET:
                    return $"{GetName(param1)} set to position {param2},{param3}";
                case LogEntryType.OUT_OF_LEVEL_TRANSACTION:
                    // For the OUT_OF_LEVEL_* types, param1 is the home ID of the shop. param2 is
                    // an item ID for a transaction and a sim ID for a patient.
                    return "Out of level transaction for shop " + GameStatePlayGame.saveData.GetShopForHomeID(param1).Name + " to buy " + GetItemName(param2);
                case LogEntryType.OUT_OF_LEVEL_PATIENT:
                    return "Out of level transaction for shop " + GameStatePlayGame.saveData.GetShopForHomeID(param1).Name + " to buy " + GetName(param2);
                case LogEntryType.OUT_OF_LEVEL_WINDOW_SHOPPER:
                    return "Out of level window shopper for shop " + GameStatePlayGame.saveData.GetShopForHomeID(param1).Name ;
                case LogEntryType.TRANSACTION_RANDOM_CHANCE:
                    // param2 indexes LootManager.LootTables directly.
                    return $"Out of level transaction for shop {GameStatePlayGame.saveData.GetShopForHomeID(param1).Name} failed from random chance because you had no suitable item for the customer from loot table {LootManager.LootTables[param2].Name}";
                case LogEntryType.TRANSACTION_NO_ITEMS_OR_FLAGGED_INTEREST:
                    return "Out of level transaction failed from no items/podiums or already flagged interest";
                case LogEntryType.ALREADY_GIFTED_NPC:
                    return GetName(param1) + " already gifted this day, no opinion change";
                case LogEntryType.GIFTED_CHARACTER:
                    // param1 is the item given and param2 the character who received it.
                    return "Gifted " + GetName(param2) + " an " + GetItemName(param1);
                case LogEntryType.EVENT_STARTED:

                    return $"Event started of type {(WorldEventType)param1}";
                case LogEntryType.EVENT_ENDED:

                    return $"Event ended of type {(WorldEventType)param1}";
                case LogEntryType.RACE_STATE:

                    return $"Race state changed to {(RaceState)param1}";
                case LogEntryType.XP_GAINED:

                    return $"{param1} XP gained for current tool";
                case LogEntryType.OPINION_CHANGED:

                    return $"{GetName(param1)} had their opinion changed by {param2} pts";
                case LogEntryType.FRIENDSHIP_CHANGED:

                    return $"{GetName(param1)} had their opinion changed to level {param2}";
                case LogEntryType.SLEPT:
                    return $"Slept for {param1} hours until {param2}";
                case LogEntryType.NAV_FAILED:
                    // A param1 of -1 means no sim was known, so only the target tile in
                    // param2,param3 is shown. Otherwise param4,param5 give the start tile.
                    if (param1 == -1)
                    {
                        return $"Nav failed for unknown sim headed to tile {param2},{param3}";
                    }
                    return $"Nav failed for {GetName(param1)} headed to tile {param2},{param3} from {param4},{param5}";
                case LogEntryType.CONVERSATION_START:
                    return $"Conversation start between {GetName(param1)} and {GetName(param2)}";
                case LogEntryType.CONVERSATION_END:
                    return $"Conversation end between {GetName(param1)} and {GetName(param2)}";
                case LogEntryType.MENU_ACTION:
                    return $"Menu action {(MenuActionType)param1}";

                case LogEntryType.LOST_ITEM_COMPLETE:
                    return $"Lost item completed {GetName(param1)} in level {GetLevelName(param2)} for item {GetItemName(param3)}";
                case LogEntryType.COOKING_COMPLETE:
                    return $"Cooking task completed {GetName(param1)} of type {(CookingRequestType)param2} minimum rating {param3}";
                case LogEntryType.ITEMWANTED_COMPLETE:
                    return $"Wanted item completed {GetName(param1)} wanted item {GetItemName(param2)}";

                case LogEntryType.FARMWATERING_COMPLETE:
                    return $"Farm watering completed for {GetName(param1)}";
                case LogEntryType.RESCUE_COMPLETE:
                    return $"Rescue completed of {GetName(param1)}";
                case LogEntryType.REQUEST_COMPLETE:
                    // The text order differs from the stored order: quantity is param4, item
                    // param2, star rating param3.
                    return $"Request complete - {GetName(param1)} for {param4} x {GetItemName(param2)} of {param3} stars";
                case LogEntryType.NPC_INFO:
                    return $"Discovered info {(InfoType)param1} for {GetName(param2)}";
                case LogEntryType.SHOP_SIM_SPAWNED:
                    return $"{(ShopType)param2} : Spawned sim {GetName(param1)} at {param3},{param4}";
                case LogEntryType.SHOP_SIM_ENTEREDSHOP:
                    return $"{(ShopType)param2} : Sim {GetName(param1)} entered";
                case LogEntryType.SHOP_SIM_FIRSTINLINE:
                    return $"{(ShopType)param2} : Sim {GetName(param1)} first in line";
                case LogEntryType.SHOP_SIM_SERVED:
                    // Only a param3 of exactly 1 reads as accepted; any other value, including an
                    // unset one, reads as declined.
                    return $"{(ShopType)param2} Sim {GetName(param1)} served {(param3 == 1 ? "accepted" : "declined")}";
                case LogEntryType.SCRIPTED_BEHAVIOUR:
                    return $"Scripted Behaviour Started for {GetName(param1)} to {(ScriptedBehaviours)param2}";
                case LogEntryType.SCRIPTED_BEHAVIOUR_ALREADY_SET:
                    return $"Scripted Behaviour Started for {GetName(param1)} to {(ScriptedBehaviours)param2} but already set was previously {(ScriptedBehaviours)param3}";
                case LogEntryType.SET_ACTIVE_TASK:
                    return $"Set active task";
                case LogEntryType.SHOP_PERK_TRIGGERED:
                    // param1 holds the perk. The other parameters change meaning by perk, with
                    // param2 being the shop's home ID in most branches.
                    if(param1 == (int)ShopPerk.PeoplePerson)
                    {
                        return $"Shop {GetShopName(param2)} perk triggered People Person for {GetName(param3)} with {param4} bonus rep";
                    }
                    else if (param1 == (int)ShopPerk.BS_LodeOfStuff03)
                    {
                        return $"Shop {GetShopName(param2)} perk triggered Shop Lode 3 to upgrade to {param3} rating";
                    }
                    else if ((ShopPerk)param1 == ShopPerk.TipSpecialisation)
                    {
                        return $"Shop {GetShopName(param2)} tip specialisation perk triggered for {param3} brass";
                    }
                    else if ((ShopPerk)param1 == ShopPerk.AP_Exotic_EveningHunt01)
                    {
                        return $"Evening hunt 1 triggered for item {(ItemLookup)param1}";
                    }
                    else if ((ShopPerk)param1 == ShopPerk.AP_Exotic_EveningHunt02)
                    {
                        return $"Evening hunt 2 triggered for item {(ItemLookup)param1}";
                    }
                    else
                    { 
                    return $"Shop {GetShopName(param2)} perk triggered {(ShopPerk)param1}";
                    }
                case LogEntryType.SHOP_PERK_FAILED:
                    return $"Shop {GetShopName(param2)} perk failed {(ShopPerk)param1} as no space";
                case LogEntryType.PODIUM_REFRESH:
                    return $"Shop podium refresh for {GetShopName(param1)}";
                case LogEntryType.SOLD_SHOP:
                    return $"Sold shop {GetShopName(param1)}";
                case LogEntryType.CLEARLINES:
                    return $"Cleared lines for {GetName(param1)}";
                case LogEntryType.OVERRIDELINES:
                    return $"Overridden lines for {GetName(param1)}";
                case LogEntryType.PENDANT_OR_RING_BONUS:
                    return $"Got bonus friendship points from pendant or ring on base value {param1}";
            }

            return "";
        }

        /// <summary>
        /// GetShopName, GetLevelName and GetItemName each pass the ID straight to the matching
        /// lookup without checking it.
        /// </summary>
        private string GetShopName(int id)
        {
            return GameStatePlayGame.saveData.GetShopForHomeID(id).Name;
        }

        private string GetLevelName(int id)
        {
            return GameStatePlayGame.Overview.MapLookup[id].LevelName;
        }

        private string GetItemName(int id)
        {
            return LootManager.FullItemLookup[id].Name;
        }

        /// <summary>
        /// Both 0 and an ID missing from PermanentSimLookup give "Unknown", so name text still
        /// builds for sims that no longer exist.
        /// </summary>
        private string GetName(int id)
        {
            if (id == 0)
            {
                return "Unknown";
            }
            if (!SimManager.PermanentSimLookup.ContainsKey(id))
            {
                return "Unknown";
            }
            return SimManager.PermanentSimLookup[id].Name;
        }

        /// <summary>
        /// Agrees with GetXPos and GetYPos: only SIM_POSITION_SET entries have a position.
        /// </summary>
        internal bool ContainsLocation()
        {
            return typeLog == (int)LogEntryType.SIM_POSITION_SET;
        }
    }
}
