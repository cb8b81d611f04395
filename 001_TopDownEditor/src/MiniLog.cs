/*
 * Collects LogEntry records stamped with the current in-game season, day, hour and minute. It
 * writes them one per line, after a short header, to Log.txt under the save path, and reads a
 * named log back from the log path. Entries are recorded only while save data exists, and outside
 * debug mode the list is capped by dropping the oldest entry. LogEntryType's declared order
 * defines the integer codes stored in each entry, so reordering or inserting members changes how
 * existing log files read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TopDownEditor
{
    public class MiniLog
    {
        public List<LogEntry> LogEntries = new List<LogEntry>();
        /// <summary>
        /// Parameters left out stay int.MaxValue so GetSaveString can trim them. When a new entry
        /// pushes the count to 10001, the oldest is removed, leaving 10000 after each add outside
        /// debug mode.
        /// </summary>
        public void AddEntry(LogEntryType logEntryType, int p1 = int.MaxValue, int p2 = int.MaxValue, int p3 = int.MaxValue, int p4 = int.MaxValue, int p5 = int.MaxValue)
        {
            if (GameStatePlayGame.saveData != null)
            {
                LogEntries.Add(new LogEntry() { season = (byte)GameStatePlayGame.CURRENT_SEASON, day = (byte)GameStatePlayGame.CURRENT_DAY, hour = (byte)GameStatePlayGame.TimeOfDay, minute = (byte)GameStatePlayGame.GetMinutesPassed(), typeLog = (ushort)logEntryType, param1 = p1, param2 = p2, param3 = p3, param4 = p4, param5 = p5 });
                if (!BaseGame.IsDebugEnabled && LogEntries.Count > 10000)
                {
                    LogEntries.RemoveAt(0);
                }
            }
        }

        internal void Save()
        {
            if (!Directory.Exists(BaseGame.SavePath))
            {
                Directory.CreateDirectory(BaseGame.SavePath);
            }


            string logfilepath = Path.Combine(BaseGame.SavePath, "Log.txt");

            SaveLogToFile(logfilepath);
        }

        /// <summary>
        /// Opening the StreamWriter overwrites any existing file. LoadLog keeps only lines that
        /// contain ';', so header lines without one are skipped when reading back.
        /// </summary>
        internal void SaveLogToFile(string filepath)
        {
            using (StreamWriter sw = new StreamWriter(filepath))
            {
                if (GameStatePlayGame.currentMap != null)
                {
                    sw.WriteLine("Current map is " + GameStatePlayGame.currentMap.MapName);
                }
                if (GameStatePlayGame.player != null && GameStatePlayGame.player.MovementComp != null)
                {
                    sw.WriteLine("Player is at " + GameStatePlayGame.player.MovementComp.Location);
                }
                sw.WriteLine("Current map is " + Program.GetGameVersionInfo());
                foreach (LogEntry entry in LogEntries)
                {
                    sw.WriteLine(entry.GetSaveString());
                }
            }


        }

        /// <summary>
        /// Reads from LogPath, not from SavePath where Save writes. The file is opened before the
        /// list is cleared, so if opening fails the current entries stay intact.
        /// </summary>
        internal void LoadLog(string currentOption)
        {
            string logfilepath = Path.Combine(BaseGame.LogPath, currentOption + ".txt");
            using (StreamReader sw = new StreamReader(logfilepath))
            {
                LogEntries.Clear();
                string line;
                while ((line = sw.ReadLine()) != null)
                {
                    if (line.Contains(";"))
                    {
                        LogEntries.Add(LogEntry.Parse(line));
                    }
                }
            }
        }

        /// <summary>
        /// Writes only when the config flag is on, and each write replaces the previous Log.txt.
        /// </summary>
        internal void AutoSave()
        {
            if (ConfigSetup.AutosaveLog == true)
            {
                Save();
            }
        }
    }

    public enum LogEntryType
    {
        ENTERED_LEVEL,
        OPENED_SHOP,
        SIM_ORDER_CHANGED,
        TASK_COMPLETE,
        GOT_ITEM,
        PLAYER_STATE_CHANGED,
        SIM_POSITION_SET,
        OUT_OF_LEVEL_TRANSACTION,
        TRANSACTION_RANDOM_CHANCE,
        TRANSACTION_NO_ITEMS_OR_FLAGGED_INTEREST,
        ALREADY_GIFTED_NPC,
        GIFTED_CHARACTER,
        EVENT_STARTED,
        EVENT_ENDED,
        RACE_STATE,
        XP_GAINED,
        OPINION_CHANGED,
        FRIENDSHIP_CHANGED,
        SLEPT,
        NAV_FAILED,
        PLAYER_POSITION,
        PLAYER_NAV_PROCESSED,
        PLAYER_NAV_FAILED,
        OFFSCREEN_MOVE,
        CONVERSATION_START,
        CONVERSATION_END,
        MENU_ACTION,
        TASK_COMPLETION_FAILED,
        LOST_ITEM_COMPLETE,
        COOKING_COMPLETE,
        ITEMWANTED_COMPLETE,
        FARMWATERING_COMPLETE,
        RESCUE_COMPLETE,
        OUT_OF_LEVEL_PATIENT,
        OUT_OF_LEVEL_WINDOW_SHOPPER,
        NPC_INFO,
        REQUEST_COMPLETE,
        SHOP_SIM_SPAWNED,
        SHOP_SIM_ENTEREDSHOP,
        SHOP_SIM_FIRSTINLINE,
        SHOP_SIM_SERVED,
        SCRIPTED_BEHAVIOUR,
        SCRIPTED_BEHAVIOUR_ALREADY_SET,
        SET_ACTIVE_TASK,
        SHOP_PERK_TRIGGERED,
        SHOP_PERK_FAILED,
        PODIUM_REFRESH,
        SOLD_SHOP,
        CLEARLINES,
        OVERRIDELINES,
        PENDANT_OR_RING_BONUS,

    }
}
