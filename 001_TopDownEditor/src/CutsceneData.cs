/*
 * Stores one cutscene's timeline (its length, map, a list of timeline rows and the tag lookups
 * filled at runtime) and is read from and written to XML through TimelineView's shared serializer.
 * Instance queries scan the rows in order, either for the event that finishes the "Player"
 * character row or for the text event at a given time. The static helpers work on every file in
 * the Cutscenes data folder. Any file whose UID is -1 gets an ID one above the highest UID found,
 * and the file is rewritten in place.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Xml.Serialization;
using MonoProtoFramework;
using System.IO;
using System.Xml;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
    /// <summary>
    /// One entry of CharacterTagLookup; at the end of a cutscene, TimelineView skips entries whose
    /// SimID is -1 when it repositions NPCs.
    /// </summary>
    public class CharacterLookup
    {
        /// <summary>
        /// The permanent sim ID, -1 unused
        /// </summary>
        public int SimID;
        public int CharacterAnimsID;
        public MonoProtoFramework.NewSprites.PaletteSwapInstance palette; // null if unused
        public int head; // -1 if unused
    }

    
    public class CutsceneData
    {
        /// <summary>
        /// -1 means no ID has been assigned yet, and TestAndFixCutsceneUniqueIDs replaces it.
        /// GetCutsceneID also returns -1 for a missing file.
        /// </summary>
        public int UID = -1;

        /// <summary>
        /// Length in playback steps: TimelineView adds one to playingTime per step and ends or
        /// loops playback once it reaches this value.
        /// </summary>
        public int Duration = 100;

        public int MapID;

        public string LUT;

        /// <summary>
        /// Applied to the player's facing at the end, but only when LeavePlayerAtPositionAfter is
        /// set and a final player position is found.
        /// </summary>
        public Vector2 PlayerEndFacing = new Vector2(0, -1);

        /// <summary>
        /// Excluded from XML, so this and PropTagLookup are empty after every load and must be
        /// filled at runtime.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, CharacterLookup> CharacterTagLookup = new Dictionary<string, CharacterLookup>();

        /// <summary>
        /// The prop tag name, mapped instead to the static index in PermanentProps
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, int> PropTagLookup = new Dictionary<string, int>();

        /// <summary>
        /// When true, EndOfCutscene moves the player to where the "Player" character row ends.
        /// </summary>
        public bool LeavePlayerAtPositionAfter;
        public bool LeaveNPCsAtPositionAfter;

        public List<TimelineRow> rows;

        /// <summary>
        /// Rows start empty and only Init adds the default rows, so a brand-new cutscene needs Init
        /// after construction, as TimelineView does.
        /// </summary>
        public CutsceneData()
        {
            rows = new List<TimelineRow>();
        }

        public enum Interpolates { Linear, Smooth, EaseIn, EaseOut, CubicEaseIn, CubicEaseOut };
        /// <summary>
        /// Adds the text, camera, screen effect and SFX rows in that order; calling it twice adds
        /// duplicates.
        /// </summary>
        public void Init()
        {
            rows.Add(new TimelineRow(TimelineRowType.TEXT_DYNAMIC));
            rows.Add(new TimelineRow(TimelineRowType.CAMERA));
            rows.Add(new TimelineRow(TimelineRowType.SCREEN_EFFECT));
            rows.Add(new TimelineRow(TimelineRowType.SFX));


        }
        /// <summary>
        /// Return true if the player's final position was found.
        /// </summary>
        internal bool GetPlayerFinalPosition(ref Point position)
        {
            // Check for Player Row
            for (int i = 0; i < rows.Count; i++)
            {
                // The first character row tagged "Player" whose event at Duration is a
                // CharacterKeyEvent wins. If none matches, position is left untouched and false is
                // returned.
                if (rows[i].associatedData.GetRowType() == TimelineRowType.CHARACTER)
                {
                    if ((rows[i].associatedData as TimelineCharacterData) is TimelineCharacterData tcd && tcd.CharacterTag == "Player")
                    {
                            // The event covering the final time gives the player's end position.
                            KeyEvent lastEvent = rows[i].associatedData.CheckForExisting(Duration);
                            if(lastEvent is CharacterKeyEvent cke)
                            {
                                position = lastEvent.GetEndPosition();
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sorts the events inside each row; the order of the rows themselves is unchanged.
        /// </summary>
        internal void OrderRowsByTime()
        {
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].OrderEventsByTime();
            }
        }

        internal KeyEvent GetTextAtPosition(int time)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                // Only text rows are searched, and the first one with an event at this time wins;
                // null means no text at this time. Playback calls this every step to spot new
                // text.
                if(rows[i].associatedData is TimelineTextDynamicData)
                {
                    if (rows[i].associatedData.CheckForExisting(time) is KeyEvent found)
                        return found;
                }
                
            }
            return null;
        }

        internal static int GetCutsceneID(string filepath)
        {
            CutsceneData csd = null;
            // The whole file is deserialized just to read UID. A file saved without a UID keeps
            // the field default of -1, and XML errors are not caught here.
            if (File.Exists(filepath))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                using (XmlReader reader = XmlReader.Create(filepath, settings))
                {
                    csd = (CutsceneData)TimelineView.deserializer.Deserialize(reader);
                    return csd.UID;
                }
            }
            else
            {
                return -1;
            }
            
        }

        // Save back out
        internal static void SetAndSaveCutsceneID(string filepath, int value)
        {
            // A missing file is ignored. The reader's using block closes before the writer opens
            // the same path, so the file is not held open while it is overwritten.
            if (File.Exists(filepath))
            {
                CutsceneData csd = null;
                using (XmlReader reader = XmlReader.Create(filepath))
                {
                    csd = (CutsceneData)TimelineView.deserializer.Deserialize(reader);
                }

                if (csd == null)
                    return;
                csd.UID = value;
                // Save it out

                XmlWriterSettings settings = new XmlWriterSettings()
                {
                    Indent = true
                };
                using (XmlWriter writeStream = XmlWriter.Create(filepath, settings))
                {
                    TimelineView.deserializer.Serialize(writeStream, csd);
                }
            }
        }

        /// <summary>
        /// GetNewCutsceneID rescans the folder for each fix, so files fixed earlier in the loop
        /// count. For example, UIDs 0, 3, -1, -1 become 0, 3, 4, 5.
        /// </summary>
        internal static void TestAndFixCutsceneUniqueIDs()
        {
            // Get the cutscenes folder
            string[] files = Directory.GetFiles(Path.Combine(BaseGame.DataPath, "Cutscenes"));

            for (int i = 0; i < files.Length; i++)
            {
                if (GetCutsceneID(files[i]) == -1)
                {
                    SetAndSaveCutsceneID(files[i], GetNewCutsceneID());
                }
            }
        }

        /// <summary>
        /// Returns one more than the highest UID in the folder, or 0 if the folder is empty or
        /// every UID is -1. For example, UIDs 2, 7, -1 give 8.
        /// </summary>
        internal static int GetNewCutsceneID()
        {
            int val = 0;
            // Get the cutscenes folder
            string[] files = Directory.GetFiles(Path.Combine(BaseGame.DataPath, "Cutscenes"));

            for (int i = 0; i < files.Length; i++)
            {
                if (GetCutsceneID(files[i]) >= val)
                {
                    val = GetCutsceneID(files[i]) + 1;
                }
            }
            return val;
        }
    }
}
