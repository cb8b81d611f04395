/*
 * Holds the game's scripted sequences, each a chain of steps that pair a condition combo with an
 * action combo, and the per-frame character events those sequences react to. LoadScriptedSequences
 * fills SequencesForEdit by parsing every .txt file in the Scripts data folder, where Name:,
 * CondOR:/CondAND: and Act: lines build steps in order; if that folder is missing or has no .txt
 * files, FakeSetupForTesting builds a fixed set in code instead. The potential, active and
 * completed lists are not stored here but read through from the current save's player data, and
 * DrawOverview shows them as a scrollable debug list. HandleCharacterSpoke and
 * HandleCharacterGifted record one character event in static fields; Update runs
 * ScriptedEventManager and then clears them. HandleEventsOnNewDay gives the sibling NPC
 * date-specific orders.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using TopDownEditor.AI;
using MonoProtoFramework.GUI;
using TopDownEditor.Weather;

namespace TopDownEditor
{
    //Wrapper around a ScriptedSequence. Handles updating conditions and completing actions
    class ScriptedSequenceManager
    {

        /// <summary>
        /// Master list of sequence definitions, filled by LoadScriptedSequences from script files
        /// or from FakeSetupForTesting. GetNewUID, GetSequenceName, GetSequences and
        /// GetFileOfPotentialSequence all search it, and AddSequence, the only method in this class
        /// that appends to it, refuses a second sequence whose UID is already present. It is
        /// separate from the three save-backed lists below, and no method in this class copies
        /// definitions into them.
        /// </summary>
        public static List<MiniScriptedSequence> SequencesForEdit = new List<MiniScriptedSequence>();
        /// <summary>
        /// Full paths of the script files found by the last load, in the order they were parsed; a
        /// parsed sequence's FileID is an index into this array. FakeSetupForTesting replaces it
        /// with a one-element array, and it stays null until a load has run, which
        /// GetFileOfPotentialSequence checks before indexing.
        /// </summary>
        private static string[] files;

        /// <summary>
        /// The potential, active and completed lists live in the loaded save's PlayerData and are
        /// read through on every access, so loading another save swaps all three at once. Each
        /// access dereferences GameStatePlayGame.saveData and then PlayerData, so reading these
        /// before a save exists throws a NullReferenceException.
        /// </summary>
        public static  List<MiniScriptedSequence> PotentialSequences { get { return GameStatePlayGame.saveData.PlayerData.PotentialSequences; } }
        public static List<MiniScriptedSequence> ActiveSequences { get { return GameStatePlayGame.saveData.PlayerData.ActiveSequences; } }
        public static List<MiniScriptedSequence> CompletedOrRemovedSequences { get { return GameStatePlayGame.saveData.PlayerData.CompletedOrRemovedSequences; } }

        /// <summary>
        /// Character involved in the event recorded since the last Update, with -1 meaning nothing
        /// is pending. As a static int it starts at 0, not -1, so the first Update after startup
        /// treats it as pending and resets it through ClearGiftedState.
        /// </summary>
        public static int characterID;
        /// <summary>
        /// Line key passed to HandleCharacterSpoke. Update resets it to an empty string after
        /// ScriptedEventManager has run, but only in an Update where characterID was not -1.
        /// </summary>
        public static string context;

        /// <summary>
        /// Item and star rating of the last gift, written together with characterID by
        /// HandleCharacterGifted. ClearGiftedState resets the item to -1 but leaves the rating
        /// untouched, so the rating keeps its old value until the next gift and should be read only
        /// alongside an item ID other than -1.
        /// </summary>
        public static int GiftRecievedID;
        public static int GiftRecievedStarRating;

        /// <summary>
        /// Records that a character said a line, then fires OnSimSayLine through
        /// BehaviourTreeManager with a null argument. The values stay set after this returns and
        /// are cleared by the next Update.
        /// </summary>
        public static void HandleCharacterSpoke(int cid, string thing)
        {
            characterID = cid;
            context = thing;

            // The two fields are assigned before the trigger, so anything reacting inside this
            // call already reads the new speaker and key.
            BehaviourTreeManager.TriggerEvent(AIEventType.OnSimSayLine, null);
        }

        /// <summary>
        /// Records a gift without firing any event; the values wait for the next Update, where
        /// ScriptedEventManager.Update runs before they are cleared. It writes the same characterID
        /// as HandleCharacterSpoke, so if both are called before one Update the later call decides
        /// the stored character while the other call's own fields stay as they were written.
        /// </summary>
        public static void HandleCharacterGifted(int cid, int item, int starRating)
        {
            characterID = cid;
            GiftRecievedID = item;
            GiftRecievedStarRating = starRating;
        }

        /// <summary>
        /// Advances scripted events, then drops the pending character event. A character event
        /// recorded between two Update calls reaches ScriptedEventManager.Update once and is then
        /// cleared; if it was recorded with character ID -1, nothing is cleared and context keeps
        /// its value.
        /// </summary>
        public static void Update()
        {
            // Runs first, while characterID, context and the gift fields still hold what was
            // recorded; swapping this with the clearing below would hide every event from it.
            ScriptedEventManager.Update();

            // Worked example: HandleCharacterSpoke(4, key) leaves characterID at 4, so this Update
            // runs the event manager, sets context to an empty string and, through
            // ClearGiftedState, sets characterID and GiftRecievedID to -1; the following Update
            // sees -1 and skips this block.
            if (characterID != -1)
            {
                context = "";

                ClearGiftedState();
            }
        }

        /// <summary>
        /// Resets the pending character and the gift item to -1, the value Update tests to decide
        /// whether anything is pending. It does not touch context or GiftRecievedStarRating; Update
        /// clears context itself just before calling this.
        /// </summary>
        public static void ClearGiftedState()
        {
            characterID = -1;
            GiftRecievedID = -1;
        }

        private static void CheckSequenceStart()
        {
          
        }


        /// <summary>
        /// Takes every sequence in the completed-or-removed list out of the active list and leaves
        /// the completed list as it is. List.Remove deletes only the first element equal to the
        /// given sequence and returns false without error when there is none, so a sequence that
        /// was never active is passed over, and one listed twice in the active list keeps its
        /// second copy.
        /// </summary>
        private static void RemoveSequencesCompleteOrTerminated()
        {
            if (CompletedOrRemovedSequences.Count > 0)
            {
                for (int i = 0; i < CompletedOrRemovedSequences.Count; i++)
                {
                    ActiveSequences.Remove(CompletedOrRemovedSequences[i]);
                }
            }
        }

        /// <summary>
        /// Runs date-specific setup on every permanent sim that is a ScriptSim_NPC. On the second
        /// intro day the sibling NPC gets a SimOrder_Day2Sibling order; on the sandbox start day it
        /// gets a SimOrder_Day14Sibling order and rain is requested, unless the save marks the
        /// sibling as hidden. On any other date the loop runs but changes nothing.
        /// </summary>
        internal static void HandleEventsOnNewDay()
        {
            // The two date helpers are called once per sim; both only compare GameStatePlayGame's
            // year, season and day fields against fixed values.
            for (int i = 0; i < SimManager.PermanentSims.Count; i++)
            {
                if (SimManager.PermanentSims[i] is ScriptSim_NPC)
                {
                    // The is test above means this as cast succeeds, so npc is never null here.
                    ScriptSim_NPC npc = SimManager.PermanentSims[i] as ScriptSim_NPC;

                    // The branches cannot both match: the intro day needs year 1 and the sandbox
                    // day year 6.
                    if (IsSecondDayOfIntro())
                    {
                        if (npc.IsNPC(NPCLookup.Sibling))
                        {
                            // The scripted behaviour is switched to ScriptedCanTalk with false as
                            // second argument before the order is pushed; PushToTop then adds the
                            // new SimOrder_Day2Sibling to BrainOrders with a null argument.
                            npc.SetCurrentScriptedBehaviour(ScriptedBehaviours.ScriptedCanTalk, false);
                            npc.BrainOrders.PushToTop<SimOrder_Day2Sibling>(null);
                        }
                    }
                    else if (IsSandboxDay())
                    {
                        // Same sibling setup as the intro day but with the later order, skipped
                        // entirely when PlayerData.SiblingHidden is set, which also skips the rain
                        // below.
                        if (npc.IsNPC(NPCLookup.Sibling) && !GameStatePlayGame.saveData.PlayerData.SiblingHidden)
                        {
                            npc.SetCurrentScriptedBehaviour(ScriptedBehaviours.ScriptedCanTalk, false);
                            npc.BrainOrders.PushToTop<SimOrder_Day14Sibling>(null);

                            // Rain is requested only inside this sibling branch, so with no
                            // sibling NPC, or a hidden one, the weather is left alone; the ?.
                            // operator skips the call when GameStatePlayGame.Weather is null.
                            GameStatePlayGame.Weather?.SetRain(50, Weather.WeatherSim.SetSpeed.Normal);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// True only on the exact date year 1, season 2, day 2, compared field by field against
        /// GameStatePlayGame's current date counters.
        /// </summary>
        internal static bool IsSecondDayOfIntro()
        {
            return GameStatePlayGame.CURRENT_YEAR == 1 && GameStatePlayGame.CURRENT_SEASON == 2 && GameStatePlayGame.CURRENT_DAY == 2;
        }

        /// <summary>
        /// True only on year 6, season 1, day 1; HandleEventsOnNewDay uses this for its
        /// sandbox-start setup.
        /// </summary>
        internal static bool IsSandboxDay()
        {
            return GameStatePlayGame.CURRENT_YEAR == 6 && GameStatePlayGame.CURRENT_SEASON == 1 && GameStatePlayGame.CURRENT_DAY == 1;
        }

        /// <summary>
        /// Builds a UID-to-sequence map over the potential, active and completed lists, in that
        /// order. Dictionary.Add throws ArgumentException when a key is already present, so the
        /// build fails if any UID appears twice within or across the three lists, including one
        /// sequence object held by two of them; the lists must be disjoint by UID for this to
        /// return.
        /// </summary>
        private static Dictionary<int, MiniScriptedSequence> CompileListOfExistingSequences()
        {
            Dictionary<int, MiniScriptedSequence> res = new Dictionary<int, MiniScriptedSequence>();

            for (int i = 0; i < PotentialSequences.Count; i++)
            {
                res.Add(PotentialSequences[i].UID, PotentialSequences[i]);
            }
            for (int i = 0; i < ActiveSequences.Count; i++)
            {
                res.Add(ActiveSequences[i].UID, ActiveSequences[i]);
            }
            for (int i = 0; i < CompletedOrRemovedSequences.Count; i++)
            {
                res.Add(CompletedOrRemovedSequences[i].UID, CompletedOrRemovedSequences[i]);
            }
            return res;
        }

        /// <summary>
        /// Pass-through to ScriptedEventManager.IsCharacterWaitingForGift; playerHasToHave defaults
        /// to true and is forwarded unchanged.
        /// </summary>
        internal static bool IsCharacterWaitingForGift(ScriptSim_NPC npc, bool playerHasToHave = true)
        {
            return ScriptedEventManager.IsCharacterWaitingForGift(npc, playerHasToHave);
        }

        /// <summary>
        /// Pass-through to ScriptedEventManager.GetItemToGiftCharacter; checkPlayerHasItem defaults
        /// to true and is forwarded unchanged, so the meaning of the returned int comes from
        /// ScriptedEventManager.
        /// </summary>
        internal static int GetItemToGiftCharacter(ScriptSim_NPC npc, bool checkPlayerHasItem = true)
        {
            return ScriptedEventManager.GetItemToGiftCharacter(npc, checkPlayerHasItem);
        }

        /// <summary>
        /// Overload without an item: passes null in the item position, whereas the overload below
        /// forwards a specific item ID to the same ScriptedEventManager method.
        /// </summary>
        internal static string GetSequenceNameForGift(ScriptSim_NPC npc)
        {
            return ScriptedEventManager.GetSequenceNameForGift(npc, null);
        }

        /// <summary>
        /// Same lookup, narrowed to one item ID.
        /// </summary>
        internal static string GetSequenceNameForGift(ScriptSim_NPC npc, int itemID)
        {
            return ScriptedEventManager.GetSequenceNameForGift(npc, itemID);
        }


        /// <summary>
        /// Scripts folder under BaseGame.DataPath, joined with a backslash; it is rebuilt on every
        /// access, so a changed DataPath is picked up by the next load.
        /// </summary>
        private static string ScriptPath { get { return BaseGame.DataPath + "\\Scripts"; } }
        //////load all scripts in directory
        public static  void LoadScriptedSequences()
        {

            // Every load starts from an empty SequencesForEdit, so a reload replaces the
            // definitions instead of appending to them, and AddSequence's clash check only
            // compares against sequences from this load. The save-backed potential, active and
            // completed lists are not touched.
            SequencesForEdit.Clear();

            // Parsing happens only when the Scripts folder exists; otherwise the fixed set from
            // FakeSetupForTesting is used, and the same happens when the folder holds no .txt
            // files.
            if (Directory.Exists(ScriptPath))
            {
                // Checks the path for txt files. 
                files = Directory.GetFiles(ScriptPath, "*.txt");
                
                // Even one .txt file switches the fallback off: if the files hold no Name: lines,
                // SequencesForEdit ends up empty rather than holding the fixed set.
                if (files.Length > 0)
                {
                  
                
                    // fileIndex doubles as the FileID of every sequence parsed from this file.
                    // Directory.GetFiles makes no promise about ordering, so FileIDs follow
                    // whatever order it returned and are only meaningful against the files array
                    // of this same load.
                    for (int fileIndex = 0; fileIndex < files.Length; fileIndex++)
                    {
                        //Read all steps in this sequence. Load sequence, add in order:
                        //First seq condition
                        //First seq actions
                        //Second seq condition
                        //Second seq actions
                        //..etc etc

                        MiniScriptedSequence sequence = null;

                        //for as many lines as there are in this file
                        ScriptedStep scriptedSequence = null;

                        // The using block closes the reader even when parsing throws, but an
                        // exception such as a UID clash or an unrecognised action or condition
                        // still ends the whole load, and the sequences parsed before it stay in
                        // SequencesForEdit.
                        using (StreamReader sr = new StreamReader(files[fileIndex]))
                        {
                            string line;
                            // Lines are matched by case-sensitive prefix in the order Name:,
                            // CondOR:/CondAND:, Act:; a line starting any other way, including a
                            // blank line or one with leading spaces, is skipped without error.
                            while ((line = sr.ReadLine()) != null)
                            {
                                // A Name: line opens a new sequence; every Cond or Act line up to
                                // the next Name: belongs to it. sequence and scriptedSequence are
                                // declared per file and start null, so a Cond or Act line before
                                // the first Name: line of a file throws a NullReferenceException.
                                if (line.StartsWith("Name:"))
                                {
                                    // Substring(5) keeps everything after the five-character
                                    // prefix with no trimming: "Name: Day2" gives " Day2" with a
                                    // leading space, and that exact text is what GetSequences and
                                    // GetSequenceName return.
                                    sequence = new MiniScriptedSequence(line.Substring(5));
                                    // Links the sequence back to files[fileIndex] for
                                    // GetFileOfPotentialSequence.
                                    sequence.FileID = fileIndex;
                                    //load sequence and first setup
                                    scriptedSequence = new ScriptedStep();
                                    // Each sequence starts with one empty step, so the first Cond
                                    // or Act line always has a step to fill.
                                    sequence.Steps.Add(scriptedSequence);

                                    // Registered before any of its steps are parsed;
                                    // SequencesForEdit holds this same object, so steps added by
                                    // later lines still appear on the registered sequence. No UID
                                    // is assigned in this method, so AddSequence checks whatever
                                    // the new object already holds and throws on a clash.
                                    AddSequence(sequence);
                                }
                                else if (line.StartsWith("CondOR:") || line.StartsWith("CondAND:"))
                                {
                                    // The whole line, prefix included, is handed over;
                                    // GetConditionBasedOnLine reads the prefix to pick OR or AND
                                    // and strips it from the first condition.
                                    ScriptedConditionCombo conditions = GetConditionBasedOnLine(line);

                                    // Worked example: Name:, CondAND:a, Act:x, CondOR:b|c, Act:y
                                    // gives two steps. CondAND fills the empty initial step, Act:x
                                    // joins it; CondOR finds that step already has a condition, so
                                    // it starts step two, where Act:y lands. Two Cond lines in a
                                    // row likewise leave one step with no actions, followed by a
                                    // new step.
                                    if (scriptedSequence.condition != null || scriptedSequence.actions != null) //handle multiple CONDITIONS in a row without actions between (common enough)
                                    {
                                        scriptedSequence = new ScriptedStep();
                                        sequence.Steps.Add(scriptedSequence);
                                    }

                                    // Only reached with a step that has neither a condition nor
                                    // actions, so nothing set earlier is overwritten.
                                    scriptedSequence.condition = conditions;
                                }
                                else if (line.StartsWith("Act:"))
                                {
                                    // Substring(4) drops the Act: prefix; the remainder is split
                                    // on '|' into one or more actions that all belong to the
                                    // current step.
                                    ScriptedActionCombo actions = GetActionBasedOnLine(line.Substring(4));
                                    // Assignment, not append: a second Act: line before the next
                                    // Cond line replaces the first line's actions. An Act: line
                                    // directly after Name: fills the initial step, which then has
                                    // no condition.
                                    scriptedSequence.actions = actions;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Folder present but with no .txt files: the fixed sequences are used instead.
                    FakeSetupForTesting();
                }
            }
            else
            {
                // No Scripts folder at all: the same fallback, which also points files at a single
                // path inside ScriptPath.
                FakeSetupForTesting();

            }
        }

        /// <summary>
        /// The name of the file the edited sequence at the index came from, or "" for none.
        /// </summary>
        internal static string GetFileOfPotentialSequence(int index)
        {
            // index is a position in SequencesForEdit, not a UID; an index outside the list makes
            // the List indexer throw ArgumentOutOfRangeException before any check below runs.
            int fileID = SequencesForEdit[index].FileID;
            // Returns an empty string when no load has set files or the FileID falls outside it, a
            // negative ID included; otherwise Path.GetFileName keeps only the last part, so a path
            // ending in Scripts\Intro.txt gives Intro.txt.
            return files != null && fileID >= 0 && fileID < files.Length ? Path.GetFileName(files[fileID]) : "";
        }

        /// <summary>
        /// One more than the highest UID in use.
        /// </summary>
        internal static int GetNewUID()
        {
            // Worked example: with UIDs 1, 2 and 51 the running value goes 0, 2, 3, 52 and 52 is
            // returned. An empty list returns 0, and since the value starts at 0, a list of only
            // negative UIDs also returns 0. Gaps are not reused: UIDs 1 and 51 give 52, not 2.
            int uid = 0;
            foreach (MiniScriptedSequence sequence in SequencesForEdit)
            {
                uid = Math.Max(uid, sequence.UID + 1);
            }
            return uid;
        }

        internal static string GetSequenceName(int uid)
        {
            // Linear search returning the first sequence with a matching UID; AddSequence keeps
            // UIDs unique in this list, so there is at most one.
            foreach (MiniScriptedSequence sequence in SequencesForEdit)
            {
                if (sequence.UID == uid)
                {
                    return sequence.Name;
                }
            }
            // No match does not throw: asking for UID 7 when none exists yields the text Unknown
            // sequence 7.
            return "Unknown sequence " + uid;
        }

        /// <summary>
        /// The names of the edited sequences, in order.
        /// </summary>
        internal static List<string> GetSequences()
        {
            // Names are collected in SequencesForEdit order, so position i here is the same
            // sequence as index i in GetFileOfPotentialSequence. Duplicate names are kept, since
            // only UIDs are checked for uniqueness.
            List<string> names = new List<string>();
            foreach (MiniScriptedSequence sequence in SequencesForEdit)
            {
                names.Add(sequence.Name);
            }
            return names;
        }

        /// <summary>
        /// add a sequence, checking it doesn't exist already
        /// </summary>
        /// <param name="sequence"></param>
        internal static void AddSequence(MiniScriptedSequence sequence)
        {
            // Linear scan over the list on every add, so adding n sequences takes on the order of
            // n squared comparisons; when the exception is thrown the list is left unchanged.
            for (int i = 0; i < SequencesForEdit.Count; i++)
            {
                if (SequencesForEdit[i].UID == sequence.UID)
                {
                    // A plain Exception carrying the clashing sequence's name; thrown during
                    // LoadScriptedSequences or FakeSetupForTesting it ends that whole build.
                    throw new Exception("Clash of UIDs for adding sequence " + sequence.Name);
                }
            }
            SequencesForEdit.Add(sequence);
        }


        /// <summary>
        /// Builds the fixed sequence set used when no script files are found. Each sequence follows
        /// one pattern: create it, set its UID and Name, then repeatedly add an empty ScriptedStep
        /// and configure the newest one through Steps[Steps.Count - 1] with a condition combo and
        /// an action combo. UIDs must stay unique within this method, since AddSequence throws on a
        /// repeat and ends the setup.
        /// </summary>
        private static void FakeSetupForTesting()
        {

            ///////////////
            //SICKLE SEQUENCE
            ////////////////
            files = new string[] { ScriptPath + "\\Week1Sequences.txt" };

            // The parameterless constructor is used, so UID and Name are set by hand below, unlike
            // the file loader, which passes the name to the constructor.
            MiniScriptedSequence sequence = new MiniScriptedSequence();
            sequence.UID = 1;
            sequence.Name = "SickleTask";

            //1. Condition - Day 5
            //2. start task - to get sickle
            sequence.Steps.Add(new ScriptedStep());
            // Steps[Steps.Count - 1] always refers to the step added on the line above, so each
            // Add must come before the lines that configure it; moving an Add below them would
            // configure the previous step instead.
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(5));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // This first step's only action is an auto-talk with the key DaySickle, the same key
            // the next step's PersonTalked condition waits on; keep the two strings identical.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Uncle_Bill, "DaySickle"));


            //3. Condition: complete intro dialog - sibling,uncle bill OR start dsequence
            //4. character line - uncle bill (after exiting)
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // The step's condition combo is set to OR, so either of its two conditions, the talk
            // or the sandbox check, is enough for it.
            sequence.Steps[sequence.Steps.Count - 1].condition.wayToCombo = Combine.OR;
            // Waits on the character and DaySickle key used by the auto-talk in the previous step.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Uncle_Bill, "DaySickle"));
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsSandbox());
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();


            // ~start task, level etc
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Sibling, "Day4"));
            // This step's actions queue three lines, open the GET_SICKLE task with 1 and true, and
            // set the task level; GET_SICKLE is completed later by ScriptedActionCompleteTask with
            // the same TaskType.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Jeremie_Smith, "Day4SickleIntro"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Geoffrey_Black, "Day4SickleIntro"));
            //start task
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.GET_SICKLE, 1, true));

            //Set level for this new step in the sequence, dialog after will be triggered by entering shaft unless in sandbox
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Candlewych_Village));

            //5. Condition: talked to johnson
            //6. give key, add levels for speaking to geoff
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Jeremie_Smith, "Day4SickleIntro"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Item reward of one key item, given in the same step as two new lines and a new task
            // level.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Blue_Mine_Key, 1));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Jeremie_Smith, "Day4SickleIntroBegone"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Geoffrey_Black, "Day4SickleIntroBegone"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Burial_Grounds));

            //7. Condition: Found ore in cave
            //8. Add lines
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // The condition is having one tin ore, not talking to anyone, unlike the steps around
            // it.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionHasItem(ItemLookup.Tin_Ore, 1));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Jeremie_Smith, "Day4GotOre"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Candlewych_Village));

            //9. Condition: Talked to  johnson, got got sickle mould
            //10. Give sickle mould
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Waits on the Day4GotOre key queued by the previous step's say-line action,
            // continuing the line-then-talked chain.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Jeremie_Smith, "Day4GotOre"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Sickle_Mould, 1));
            //11. Condition: have sickle 12. Complete the task
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // OR is set even though this combo holds a single condition.
            sequence.Steps[sequence.Steps.Count - 1].condition.wayToCombo = Combine.OR;
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionHasItem(ItemLookup.Tin_Sickle, 1));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Completes GET_SICKLE, the task type opened in the second step, then queues two
            // lines.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCompleteTask(TaskType.GET_SICKLE));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Jeremie_Smith, "ApprenticeLine"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Uncle_Bill, "MadeSickle"));

            //13 Completed 14 Talk to Uncle johnson  -> he will say offer for apprenticeship is gone
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Waits on the ApprenticeLine key queued by the previous step.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Jeremie_Smith, "ApprenticeLine"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Jeremie_Smith, "Apprentice"));

            //15 Complete.
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Jeremie_Smith, "Apprentice"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Final step of the chain, with a single ScriptedActionSetApprentice action.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetApprentice());

            // Registered only after all its steps exist; UID 1 must not be reused below.
            AddSequence(sequence);


            ///////////////
            //DAY 2
            ////////////////

            sequence = new MiniScriptedSequence();
            // sequence now refers to a new object, so the sequence registered above is no longer
            // modified by the lines that follow.
            sequence.UID = 2;
            sequence.Name = "Day2";

            //1. Condition - Day 2
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(2));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // The auto-talk key Day2 is what the PersonTalked condition of the following step
            // waits on.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Uncle_Bill, "Day2"));

            //3. Condition - talk to uncle bill day 2
            //4. give reward, give actual task, give line, give line once, give another line - sequenced and repeated
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Uncle_Bill, "Day2"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Money change of 3, given in the same step as a new BUY_BUCKET task and two lines.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionChangeMoney(3));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.BUY_BUCKET, 1, true));
            // The object initializer sets ShouldRepeat to false on this one line action only; the
            // other say-line actions keep whatever the type defaults to.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Uncle_Bill, "Day2Followup") { ShouldRepeat = false });
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Sibling, "Day2AfterDadFollowup"));

            //5. Condition: got bucket
            //6. Completion speach
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionHasItem(ItemLookup.Tin_Bucket, 1));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Uncle_Bill, "Day2GotBucket"));


            AddSequence(sequence);

            ///////////////
            //TWIG
            ////////////////
            sequence = new MiniScriptedSequence();
            // UID 3; a two-step sequence whose second step waits on the INTRO line queued by the
            // first.
            sequence.UID = 3;
            sequence.Name = "TwigIntro";

            //1. Condition - Day 2
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Uses the four-argument ScriptedConditionIsDay constructor rather than the single day
            // number used by most sequences here; the same form appears in Day13, OneYearLater,
            // JacobLetter, FWLetter and RemoveBirthdayTask.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(2, 2, 1, true));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();

            // dial actions
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddLetter(1));
            // The letter and the queued line are actions of the same step, so both are added by
            // the same condition.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Twig, "INTRO"));

            //3. Condition - talked to twig
            //4. give fishing rod
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // The INTRO key here must match the say-line action of the previous step.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Twig, "INTRO"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();

            // dial actions
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Fishing_Rod,1));

            AddSequence(sequence);

            ///////////////
            //HAZEL INTRO
            ////////////////
            sequence = new MiniScriptedSequence();
            sequence.UID = 4;
            sequence.Name = "HazelIntro";

            //1. No condition
            sequence.Steps.Add(new ScriptedStep());
            // This first step gets an action combo but no condition is assigned to it, unlike most
            // steps here; MoonIntro starts the same way.
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();

            // dial actions
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Hazel_Nutt, "INTRO"));

            //3. Condition - talked to hazel or she has something to say
            //4. cat to rescue line
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // OR, so either of the two conditions added below is enough for this step.
            sequence.Steps[sequence.Steps.Count - 1].condition.wayToCombo = Combine.OR;
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Hazel_Nutt, "INTRO"));
            //dialog requirement is incase they say the line when clicking b too quickly, its not a failsafe or anything, we cant be sure of everything
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonThingToSay(NPCLookup.Hazel_Nutt, ""));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();

            // dial actions
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Hazel_Nutt, "CatToRescue"));

            //5. Condition - talked about the cat
            //6. begin task
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Hazel_Nutt, "CatToRescue"));
            // These actions open a sequence task by the string key RESCUECATName and set a task
            // level; the completing step below names the same key, so the two strings must stay
            // identical.
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();

            // dial actions
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddSequenceTask("RESCUECATName", "RESCUECATDesc", 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Cuckoo_Wood));

            // Registered before its last step is added; SequencesForEdit holds the same object, so
            // the step appended below is still part of this sequence.
            AddSequence(sequence);

            // COMPLETE!!!
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Gated on a detected CAT_RETURNED event with 0 as second argument; the step then
            // completes the RESCUECATName task, queues a line and applies an unlock with no
            // abilityThatUnlocks set, unlike the unlock in Day6.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionDetectedEvent(EventType.CAT_RETURNED, 0));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCompleteSequenceTask("RESCUECATName"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Hazel_Nutt, "CatRescued"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionUnlock());

            //////////////
            //7. DAY 3 SEQUENCE
            /////////////
            sequence = new MiniScriptedSequence();
            // UID 5; a three-step chain gated on IsDay(3), then on two talked-to keys in turn.
            sequence.UID = 5;
            sequence.Name = "Day3";

            //1. Condition - Day 3
            //2. autotalk, sibling line, dot the i's 
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(3));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Sibling, "SiblingInteract"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Uncle_Bill, "Day3"));

            //3. Condition - talksto uncle
            //4. adds market day to calendar, adds task, sibling line etc
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Uncle_Bill, "Day3"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Two GOODS_MARKET calendar events that differ only in their first argument, both with
            // the same label and the value 14.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddCalendarEvent(3 , 2, "Goods Market", 14, CalendarEventType.GOODS_MARKET));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddCalendarEvent(10, 2, "Goods Market", 14, CalendarEventType.GOODS_MARKET));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.BUY_SEEDS, 1, true));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Uncle_Bill, "Day3Followup"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionChangeMoney(3));

            //5. Talked to uncle about becoming seasonal
            //6. Give reward
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Uncle_Bill, "Day3Followup"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // The last step only changes money by 1; it waits on the Day3Followup key queued by
            // the step above.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionChangeMoney(1));
            AddSequence(sequence);


            //////////////
            //8. ILLNESS SEQUENCE
            /////////////
            sequence = new MiniScriptedSequence();
            sequence.UID = 6;
            sequence.Name = "Illness";

            //1. Condition - Day 8
            //2. autotalk, sibling line
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(8));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Sibling, "Day5"));
            // The sibling line and the auto-talk are both actions of the first step, and the next
            // step's OR condition waits on either of their keys.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Uncle_Bill, "DayIll"));

            //3. Condition - Uncle ill lines or talked sib
            //4. apothecary lines, adds task
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Uncle_Bill, "DayIll"));  //these would play as well so they count
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Sibling, "Day5"));  //these would play as well so they count
            sequence.Steps[sequence.Steps.Count - 1].condition.wayToCombo = Combine.OR;
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Lemmy_Sipp, "Day5ApothIntro"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Boots_Winters, "Day5ApothIntro"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.CURE_ILLNESS, 1, true)); //task start since he just mentioned it, after clicking b
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Candlewych_Village));

            //5. Condition - Talked to either apoth about getting the cuckoo dew but no cuckoo dew 
            //6. clears lines, gives location 1, get rid of task level
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Lemmy_Sipp, "Day5ApothIntro"));  //these would play as well so they count
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Boots_Winters, "Day5ApothIntro"));  //these would play as well so they count
            sequence.Steps[sequence.Steps.Count - 1].condition.wayToCombo = Combine.OR; 

            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Clears the lines of both characters the previous step queued lines for, then gives
            // an item and resets the task level.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionClearCharacterLines(NPCLookup.Lemmy_Sipp));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionClearCharacterLines(NPCLookup.Boots_Winters));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Cuckoo_Dew_location_1, 1));
            // ScriptedActionSetTaskLevel is built with the parameterless constructor and LevelID
            // set to -1 through an initializer, the same form used in AppleBread and PappyCowe.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel() { LevelID = -1 });

            //7. Condition - Got dew
            //8. apothecary lines, set task level
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Waits on Cuckoo_Dew, a different item from the Cuckoo_Dew_location_1 given in the
            // step above.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionHasItem(ItemLookup.Cuckoo_Dew, 1)); 
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Lemmy_Sipp, "Day5ApothGotDew"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Boots_Winters, "Day5ApothGotDew"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Candlewych_Village));

            //9. Condition - Talked to either apoth about getting the cuckoo dew and got dew 
            //10. clears lines, gives the cure
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Lemmy_Sipp, "Day5ApothGotDew"));  //these would play as well so they count
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Boots_Winters, "Day5ApothGotDew"));  //these would play as well so they count
            sequence.Steps[sequence.Steps.Count - 1].condition.wayToCombo = Combine.OR;

            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionClearCharacterLines(NPCLookup.Lemmy_Sipp));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionClearCharacterLines(NPCLookup.Boots_Winters));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Candlewych_Green, 1));
            
            //11. Condition - Just talked to either
            //12. clears lines, gives the cure, set task level
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Waits on the Day5ApothIntro key again, this time for only one of the two characters,
            // with OR set over that single condition.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Lemmy_Sipp, "Day5ApothIntro"));  //these would play as well so they count
            sequence.Steps[sequence.Steps.Count - 1].condition.wayToCombo = Combine.OR;

            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionClearCharacterLines(NPCLookup.Lemmy_Sipp));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionClearCharacterLines(NPCLookup.Boots_Winters));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Candlewych_Green, 1));
            // Same clearing and item as the step above, plus a task level of Willowdown_Farm.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Willowdown_Farm));


            AddSequence(sequence);

            //////////////
            //9. DAY 6 SEQUENCE
            /////////////
            sequence = new MiniScriptedSequence();
            sequence.UID = 7;
            sequence.Name = "Day6";

            //1. Condition - Day 6
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(6));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Sibling, "SiblingInteract"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Uncle_Bill, "Day6"));
            // The initializer sets abilityThatUnlocks to SIBLINGRPS; the unlock in HazelIntro
            // leaves it unset.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionUnlock { abilityThatUnlocks = UnlockAbilityType.SIBLINGRPS });

            //2. Condition - talks to uncle bill day 6
            //3. add market days, add task to read the noticeboard
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Uncle_Bill, "Day6"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.READ_NOTICEBOARD, 1, true));
            // The heading text here reappears as the Heading of the
            // ScriptedActionRemoveNoticeboardNote in RemoveBirthdayTask, so change both together.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetupNoticeboardNote("Birthday Present Wanted", "Hugs are fine but some sort of gift wouldn't go amiss. Urgently required at Willowdown Farm by Uncle Bill"));
            // Two PIG_AUCTION calendar events, built with the same constructor shape as the goods
            // markets in Day3.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddCalendarEvent(6, 2, "Pig Market", 14, CalendarEventType.PIG_AUCTION));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddCalendarEvent(13, 2, "Pig Market", 14, CalendarEventType.PIG_AUCTION));




            //4. Condition - bought a pig
            //5. lines
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Advances on a detected BOUGHT_PIG event with -1 as the second argument, where the
            // other DetectedEvent conditions here pass 0, 1 or 29.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionDetectedEvent(EventType.BOUGHT_PIG, -1));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Uncle_Bill, "Day6BoughtPig"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Sibling, "Day6BoughtPig"));
          
            AddSequence(sequence);


            //////////////
            //10. DAY 7 SEQUENCE
            /////////////
            sequence = new MiniScriptedSequence();
            sequence.UID = 8;
            sequence.Name = "Day7";

            //1. Condition - Day 7
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(7));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Sibling, "SiblingInteract"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Uncle_Bill, "Day7"));

            //2. Condition - talks to uncle bill day 7
            //3. festival routine override, festive task, calendar events
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Uncle_Bill, "Day7"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // The routine override is set with false as its third argument and cleared in the next
            // step by ScriptedActionClearNPCOverride with the same character and override value,
            // so that pair must match.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetNPCRoutineOverride(NPCLookup.Uncle_Bill, NPCRoutineOverride.UncleFestival, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.DRUIDA_FESTIVE, 1, true));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddCalendarEvent(7, 2, "Druida Day", 14, CalendarEventType.DRUIDA_DAY));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddCalendarEvent(14, 2, "Druida Day", 14, CalendarEventType.DRUIDA_DAY));

            //4. Condition - day 8, remove the routines
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // The last step is gated only on IsDay(8), not on any conversation, and its only
            // action clears the override set above.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(8));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionClearNPCOverride(NPCLookup.Uncle_Bill, NPCRoutineOverride.UncleFestival));
            AddSequence(sequence);


            //////////////
            //11. COLLECTIBLES INTRO
            /////////////
            sequence = new MiniScriptedSequence();
            // UID 10; UIDs here only need to be unique, as AddSequence checks, not consecutive.
            sequence.UID = 10;
            sequence.Name = "Collecting intro";

            //1. Condition - talked to Ash
            //2. collecting line
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Single step: waits on an INTRO key for this character, then queues the Collecting
            // line for the same character.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Ash_Brown, "INTRO"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Ash_Brown, "Collecting"));

            AddSequence(sequence);






            //////////////
            //12. TUTORIAL TASKS
            /////////////

            sequence = new MiniScriptedSequence();
            // Day1Tasks to Day14Tasks, UIDs 11 to 24, are one-step sequences: an IsDay condition
            // for the matching day number and a list of ScriptedActionAddTask actions, each with
            // count 1 and false as third argument.
            sequence.UID = 11;
            sequence.Name = "Day1Tasks";

            //1. Condition - is day 1
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(1));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Day 1 adds only FEED_PIGS; later days add further task types to the same list.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1,false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 12;
            sequence.Name = "Day2Tasks";

            //1. Condition - is day 2
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(2));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Day 2 adds six tasks, appended to Actions in the order written here.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1,false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.WATER_CROPS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FILL_TROUGH, 1, false));
            // PICK_DANDELION appears on days 2 and 3 of this run; UncleFollowup adds it as well.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.PICK_DANDELION, 1, false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 13;
            sequence.Name = "Day3Tasks";

            //1. Condition - is day 3
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(3));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.PICK_DANDELION, 1, false));
            // FIND_BONE appears on days 3, 7, 10 and 14 of this run.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FIND_BONE, 1, false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 14;
            sequence.Name = "Day4Tasks";

            //1. Condition - is day 4
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(4));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FILL_TROUGH, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 15;
            sequence.Name = "Day5Tasks";

            //1. Condition - is day 5
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(5));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FILL_TROUGH, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.WATER_CROPS, 1, false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 16;
            sequence.Name = "Day6Tasks";

            //1. Condition - is day 6
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(6));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FILL_TROUGH, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 17;
            sequence.Name = "Day7Tasks";

            //1. Condition - is day 7
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(7));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FILL_TROUGH, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FIND_BONE, 1, false));
            // MAKE_RECIPE appears on days 7 and 12 of this run.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.MAKE_RECIPE, 1, false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 18;
            sequence.Name = "Day8Tasks";

            //1. Condition - is day 8
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(8));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FILL_TROUGH, 1, false));
            // COLLECT_HONEY appears only on day 8 of this run.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.COLLECT_HONEY, 1, false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 19;
            sequence.Name = "Day9Tasks";

            //1. Condition - is day 9
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(9));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FILL_TROUGH, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.WATER_CROPS, 1, false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 20;
            sequence.Name = "Day10Tasks";

            //1. Condition - is day 10
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(10));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FIND_BONE, 1, false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 21;
            sequence.Name = "Day11Tasks";

            //1. Condition - is day 11
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(11));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FILL_TROUGH, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 22;
            sequence.Name = "Day12Tasks";

            //1. Condition - is day 12
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(12));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FILL_TROUGH, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.MAKE_RECIPE, 1, false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 23;
            sequence.Name = "Day13Tasks";

            //1. Condition - is day 13
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(13));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FILL_TROUGH, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.WATER_CROPS, 1, false));
            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 24;
            sequence.Name = "Day14Tasks";

            //1. Condition - is day 14
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(14));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_PIGS, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FILL_TROUGH, 1, false));
            // GODDESS_OFFERING appears only on day 14 of this run.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.GODDESS_OFFERING, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_CAT, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FEED_DOG, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.FIND_BONE, 1, false));
            AddSequence(sequence);

            //DAY 4 - COW

            sequence = new MiniScriptedSequence();
            // UIDs 25 to 29 share a shape after their opening: open a sequence task by a string
            // key and set a task level, then complete that same key once a
            // ScriptedConditionCharacterGifted condition for a given character and number holds.
            sequence.UID = 25;
            sequence.Name = "Day4MilkTasks";

            //1. Condition - is day 4
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(4));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Uncle_Bill, "Day4"));

            //2. dialogue condition
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.wayToCombo = Combine.OR;
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Uncle_Bill, "Day4"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // The task is opened with 2 and true, where the later milk and honey tasks pass 2 and
            // false.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddSequenceTask("DAY4MILKNAME", "DAY4MILKDESC", 2, true));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Candlewych_Cottage));

            //3. condition for completion - milk gifted
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Gift condition with this character and the number 6; the completing action names
            // DAY4MILKNAME, the key opened by the previous step.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionCharacterGifted(NPCLookup.Mother_Hubbard, 6));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCompleteSequenceTask("DAY4MILKNAME"));

            AddSequence(sequence);


            //DAY 6

            sequence = new MiniScriptedSequence();
            sequence.UID = 26;
            sequence.Name = "Day6MilkTasks";

            //1. Condition - is day 9
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Gated on IsDay(9), the same condition as Day8MilkTasks, Day9MilkTasks and DayMilk.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(9));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddSequenceTask("DAY6MILKNAME", "DAY6MILKDESC", 2, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Cowpat_Farm));

            //2. condition for completion - milk gifted
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionCharacterGifted(NPCLookup.Pappy_Cowe, 6));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCompleteSequenceTask("DAY6MILKNAME"));


            AddSequence(sequence);


            //DAY 8

            sequence = new MiniScriptedSequence();
            sequence.UID = 27;
            sequence.Name = "Day8MilkTasks";

            //1. Condition - is day 9
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(9));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddSequenceTask("DAY8MILKNAME", "DAY8MILKDESC", 2, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Cuckoo_Wood));

            //2. condition for completion - milk gifted
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionCharacterGifted(NPCLookup.Hazel_Nutt, 6));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCompleteSequenceTask("DAY8MILKNAME"));

            AddSequence(sequence);


            //DAY 9

            sequence = new MiniScriptedSequence();
            sequence.UID = 28;
            sequence.Name = "Day9MilkTasks";

            //1. Condition - is day 9
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(9));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddSequenceTask("DAY9MILKNAME", "DAY9MILKDESC", 2, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Testy_Acres));

            //2. condition for completion - milk gifted
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionCharacterGifted(NPCLookup.Worzel_Scrumpy, 6));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCompleteSequenceTask("DAY9MILKNAME"));

            AddSequence(sequence);



            //DAY 10

            sequence = new MiniScriptedSequence();
            sequence.UID = 29;
            sequence.Name = "Day10HoneyTasks";

            //1. Condition - is day 10
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(10));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddSequenceTask("DAY10HONEYNAME", "DAY10HONEYDESC", 2, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Burial_Grounds));

            //2. condition for completion - honey offered to old jacob!
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Completion waits on a gift to this character with the number 68, then completes the
            // DAY10HONEYNAME key opened above.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionCharacterGifted(NPCLookup.Old_Jacob, 68));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCompleteSequenceTask("DAY10HONEYNAME"));

            AddSequence(sequence);

            //Grotto
            sequence = new MiniScriptedSequence();
            sequence.UID = 30;
            sequence.Name = "GrottoSequence";

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // One step gated on a detected ACTIVATED event with 1 as second argument; it queues a
            // line, changes an exit state named by string and completes a task type.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionDetectedEvent(EventType.ACTIVATED, 1));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Twig, "GrottoEnterPortal"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionChangeExitState(true, "Crumblechalk Mine_10"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCompleteTask(TaskType.MEET_FAIRWEATHER));

            AddSequence(sequence);



            sequence = new MiniScriptedSequence();
            sequence.UID = 32;
            sequence.Name = "HerbertOutro";

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Three-argument IsDay with the same numbers as FWLetter's four-argument condition,
            // minus the final true.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(1, 3, 6));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Herbert_Lemon, "LEAVEVALE"));

            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 33;
            sequence.Name = "UncleFollowup";

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Single step: waits on an INTRO key, then adds a PICK_DANDELION task with count 1 and
            // false.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Uncle_Bill, "INTRO"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.PICK_DANDELION, 1, false));

            AddSequence(sequence);


            sequence = new MiniScriptedSequence();
            sequence.UID = 34;
            sequence.Name = "DayMilk";

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Single step on IsDay(9) with one auto-talk and no follow-up step.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(9));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Uncle_Bill, "DayMilk"));


            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 35;
            sequence.Name = "Day10";

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(10));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // The auto-talk key Day10 is what the next step's PersonTalked condition waits on.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Uncle_Bill, "Day10"));

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Uncle_Bill, "Day10"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Adds CREATE_CUSTOM_TASK with count 1 and false.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.CREATE_CUSTOM_TASK, 1, false));

            AddSequence(sequence);




            sequence = new MiniScriptedSequence();
            sequence.UID = 36;
            sequence.Name = "LucyTask";

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Gated on IsDay(10), the same day as Day10 and Day10HoneyTasks.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(10));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Letter 2 is added here and the next step waits on ScriptedConditionLetterRead(2), so
            // the two numbers must match.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddLetter(2));

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionLetterRead(2));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddSequenceTask("DAY_9_LUCY_TITLE", "DAY_9_LUCY_DESC", 0, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.North_Gate));
            // This override is cleared in the final step by ScriptedActionClearNPCOverride with
            // the same character and value.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetNPCRoutineOverride(NPCLookup.Lucy_Arrows, NPCRoutineOverride.LucyArrowsHenge, false));


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Lucy_Arrows, "Day9Wrapup"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Completes the task key opened in the previous step, changes money by 5 and clears
            // the override set there.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCompleteSequenceTask("DAY_9_LUCY_TITLE"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionChangeMoney(5));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionClearNPCOverride(NPCLookup.Lucy_Arrows, NPCRoutineOverride.LucyArrowsHenge));


            AddSequence(sequence);




            sequence = new MiniScriptedSequence();
            sequence.UID = 37;
            sequence.Name = "Day12";

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(12));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Uncle_Bill, "DayTwig"));

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Uncle_Bill, "DayTwig"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Uses ScriptedActionGiveLetter, a different action type from the
            // ScriptedActionAddLetter used in LucyTask and Day11, and no later step waits on
            // letter 3 being read.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveLetter(3));


            AddSequence(sequence);


            //DAY 11 - ASH
            sequence = new MiniScriptedSequence();
            sequence.UID = 38;
            sequence.Name = "Day11";

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(11));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // AddLetter(4) here is paired with LetterRead(4) in the next step, the same pattern as
            // LucyTask.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddLetter(4));

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionLetterRead(4));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddSequenceTask("DAY_11_ASH_TITLE", "DAY_11_ASH_DESC", 0, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.Cuckoo_Wood));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetNPCRoutineOverride(NPCLookup.Ash_Brown, NPCRoutineOverride.AshButterfly, false));


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Ash_Brown, "Day11Intro"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Glass_Jar, 1));

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Final step waits on an INSECT_FOUND event with 29 as second argument, then queues a
            // line and completes the task key opened two steps earlier.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionDetectedEvent(EventType.INSECT_FOUND, 29));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Ash_Brown, "FoundButterfly"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCompleteSequenceTask("DAY_11_ASH_TITLE"));

            AddSequence(sequence);


            //DAY 13 - Sibling - 39
            sequence = new MiniScriptedSequence();
            sequence.UID = 39;
            sequence.Name = "Day13";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Four-argument IsDay with false as the last argument, where TwigIntro, OneYearLater,
            // JacobLetter, FWLetter and RemoveBirthdayTask pass true.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(13, 2, 1, false));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetNPCRoutineOverride(NPCLookup.Herbert_Lemon, NPCRoutineOverride.HerbertSleeping, false));
            // This override is set with true as its third argument while the one above uses false;
            // the next step clears both.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetNPCRoutineOverride(NPCLookup.Sibling, NPCRoutineOverride.SiblingNorthGate, true));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Uncle_Bill, "Day13"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddSequenceTask("DAY_13_SIBLING_TITLE", "DAY_13_SIBLING_DESC", 0, true));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel(LevelLookup.North_Gate));


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(14));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Ends the task with ScriptedActionRemoveSequenceTask rather than the complete action,
            // once IsDay(14) holds.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionRemoveSequenceTask("DAY_13_SIBLING_TITLE"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionClearNPCOverride(NPCLookup.Herbert_Lemon, NPCRoutineOverride.HerbertSleeping));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionClearNPCOverride(NPCLookup.Sibling, NPCRoutineOverride.SiblingNorthGate));


            AddSequence(sequence);

            //APPLE BREAD - 40

            sequence = new MiniScriptedSequence();
            sequence.UID = 40;
            sequence.Name = "AppleBread";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // OR over two conditions on the same character, so either one is enough for the first
            // step.
            sequence.Steps[sequence.Steps.Count - 1].condition.wayToCombo = Combine.OR;
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Finn_Crust, "INTRO"));
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonThingToSay(NPCLookup.Finn_Crust, ""));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Finn_Crust, "AppleBreadIntro"));


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Finn_Crust, "AppleBreadIntro"));
            // OR is set on a combo that holds a single condition.
            sequence.Steps[sequence.Steps.Count - 1].condition.wayToCombo = Combine.OR;
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddSequenceTask("APPLEBREAD_TITLE", "APPLEBREAD_DESC", 0, false));
            // Task level cleared with LevelID -1 in the same initializer form as the Illness
            // sequence.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel() { LevelID = -1 });

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Gift condition with the number 333; the step then completes the task key from the
            // previous step and gives a recipe item.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionCharacterGifted(NPCLookup.Finn_Crust, 333));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCompleteSequenceTask("APPLEBREAD_TITLE"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Apple_Bread_Recipe, 1));


            AddSequence(sequence);



            //POTT INTRO 41
            sequence = new MiniScriptedSequence();
            sequence.UID = 41;
            sequence.Name = "PottIntro";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Starts on the sandbox condition alone, then waits on the INTRO talk before adding an
            // OFFERING task.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsSandbox());
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Pott, "INTRO"));
            
            // complete!
            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Pott, "INTRO"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddTask(TaskType.OFFERING, 1, false));

            AddSequence(sequence);

            //sequence 42

            sequence = new MiniScriptedSequence();
            sequence.UID = 42;
            sequence.Name = "OneYearLater";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // One step that adds letter 5 on a four-argument IsDay date, with no follow-up step.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(14, 2, 7, true));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddLetter(5));

            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 43;
            sequence.Name = "PappyCowe";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Two conditions with wayToCombo left as the ScriptedConditionCombo constructor sets
            // it, unlike the steps here that set OR.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsSandbox());
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsPersonFriendship(NPCLookup.Pappy_Cowe, FriendshipRating.Friendly));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Pappy_Cowe, "BumpaINTRO"));

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Pappy_Cowe, "BumpaINTRO"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddSequenceTask("BUMPATASK_TITLE", "BUMPATASK_DESC", 0, false));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetTaskLevel() { LevelID = -1 });

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionCharacterGifted(NPCLookup.Pappy_Cowe, 853));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCompleteSequenceTask("BUMPATASK_TITLE"));
            // NPCID is set through an initializer on the secret-code action.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveFamilySecretCode() { NPCID = 16 });

            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 44;
            sequence.Name = "GameIntro";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Gated on the current level being GameStatePlayGame.INTROMAPID rather than on a date
            // or a talk.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsLevel(GameStatePlayGame.INTROMAPID));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetNPCRoutineOverride(NPCLookup.Pott, NPCRoutineOverride.PottIntro, true));

            AddSequence(sequence);


            sequence = new MiniScriptedSequence();
            sequence.UID = 45;
            sequence.Name = "SummertideYear1";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(14, 2, 1));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // NearBed is set to true through an initializer, the only auto-talk in this method
            // that sets it.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAutoTalk(NPCLookup.Uncle_Bill, "Day14") { NearBed = true });

            AddSequence(sequence);

            sequence = new MiniScriptedSequence();
            sequence.UID = 46;
            sequence.Name = "JacobLetter";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(13, 2, 1, true));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddLetter(6));


            AddSequence(sequence);


            sequence = new MiniScriptedSequence();
            sequence.UID = 47;
            sequence.Name = "FWLetter";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(1, 3, 6, true));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionAddLetter(7));


            AddSequence(sequence);



            sequence = new MiniScriptedSequence();
            sequence.UID = 48;
            sequence.Name = "RemoveBirthdayTask";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsDay(7, 2, 1, true));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Removes the noticeboard note by the heading text written in Day6's
            // ScriptedActionSetupNoticeboardNote; the two strings have to stay identical.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionRemoveNoticeboardNote() { Heading = "Birthday Present Wanted" });

            AddSequence(sequence);


            sequence = new MiniScriptedSequence();
            sequence.UID = 49;
            sequence.Name = "MoonIntro";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // Like HazelIntro, the first step has actions but no condition assigned.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Moon, "INTRO"));

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Moon, "INTRO"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // MOON_RANGED is moved through 1, 2 and 3 by the three ScriptedActionUpdateTask
            // actions of this sequence.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionUpdateTask(TaskType.MOON_RANGED, 1, false));

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionDetectedEvent(EventType.HIT_TARGET, 1));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionCharacterSayLine(NPCLookup.Moon, "TARGETHIT"));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionUpdateTask(TaskType.MOON_RANGED, 2, false));

            // Registered before its last two steps are added; SequencesForEdit holds the same
            // object, so both following steps still belong to it.
            AddSequence(sequence);

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Moon, "TARGETHIT"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Bow, 1));

            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            // Waits on ScriptedConditionIsFreeMove before setting the ranged tutorial override
            // with true and moving MOON_RANGED to 3.
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionIsFreeMove());
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionSetNPCRoutineOverride(NPCLookup.Moon, NPCRoutineOverride.MoonRangedTutorial, true));
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionUpdateTask(TaskType.MOON_RANGED, 3, false));



            // sequence now points at a new object, so the MoonIntro sequence registered above is
            // not changed further.
            sequence = new MiniScriptedSequence();
            sequence.UID = 50;
            sequence.Name = "MoonCombatItems";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Moon, "COMBAT_ITEMS"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            // suppressItemFound is set to true on both gifts through initializers, as in
            // JogonCombatItems below.
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Healing_Cream, 2) { suppressItemFound = true });
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Flame_Phial, 2) { suppressItemFound = true });
          
            AddSequence(sequence);



            sequence = new MiniScriptedSequence();
            sequence.UID = 51;
            sequence.Name = "JogonCombatItems";


            sequence.Steps.Add(new ScriptedStep());
            sequence.Steps[sequence.Steps.Count - 1].condition = new ScriptedConditionCombo(false);
            sequence.Steps[sequence.Steps.Count - 1].condition.Conditions.Add(new ScriptedConditionPersonTalked(NPCLookup.Jogon, "COMBAT_ITEMS"));
            sequence.Steps[sequence.Steps.Count - 1].actions = new ScriptedActionCombo();
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Stink_Bomb, 2) { suppressItemFound = true });
            sequence.Steps[sequence.Steps.Count - 1].actions.Actions.Add(new ScriptedActionGiveItem(ItemLookup.Tough_Skin_Powder, 2) { suppressItemFound = true });


            AddSequence(sequence);

        }

        /// <summary>
        /// Splits an action line on '|' and turns each piece into one action, keeping the pieces'
        /// order in the combo. A line with n separators yields n + 1 actions; a piece that matches
        /// no known action throws, so one bad piece aborts the whole load.
        /// </summary>
        private static ScriptedActionCombo GetActionBasedOnLine(string line)
        {
            string[] splits = line.Split('|');
            ScriptedActionCombo act = new ScriptedActionCombo();

            for (int i = 0; i < splits.Length; i++)
            {
                act.Actions.Add(GetActionToAdd(splits[i]));
            }
            return act;
        }

        /// <summary>
        /// Picks an action type by testing whether the piece starts with each type's ID converted
        /// to text, in the fixed order below; the first match wins. If one ID's text were a prefix
        /// of another's, the earlier test would take both, so a new type's ID must be checked
        /// against those tested before it.
        /// </summary>
        public static ScriptedActionBase GetActionToAdd(string inStr)
        {
            if (inStr.StartsWith((ScriptedActionCharacterSayLine.ID).ToString()))
            {
                // Substring(ID length + 1) skips the ID text and the one character after it and
                // passes only the parameters to the type's string constructor; for an ID rendered
                // as three characters, parsing starts at index 4. A piece that is only the ID text
                // makes Substring throw ArgumentOutOfRangeException, since the start index then
                // lies past the end.
                return new ScriptedActionCharacterSayLine(inStr.Substring(ScriptedActionCharacterSayLine.ID.ToString().Length + 1));
            }
            else if (inStr.StartsWith((ScriptedActionClearCharacterLines.ID).ToString()))
            {
                return new ScriptedActionClearCharacterLines(inStr.Substring(ScriptedActionClearCharacterLines.ID.ToString().Length + 1));
            }
            else if (inStr.StartsWith((ScriptedActionAddCalendarEvent.ID).ToString()))
            {
                return new ScriptedActionAddCalendarEvent(inStr.Substring(ScriptedActionAddCalendarEvent.ID.ToString().Length + 1));
            }
            else if (inStr.StartsWith((ScriptedActionAddTask.ID).ToString()))
            {
                return new ScriptedActionAddTask(inStr.Substring(ScriptedActionAddTask.ID.ToString().Length + 1));
            }
            else if (inStr.StartsWith((ScriptedActionChangeMoney.ID).ToString()))
            {
                return new ScriptedActionChangeMoney(inStr.Substring(ScriptedActionChangeMoney.ID.ToString().Length + 1));
            }
            else if (inStr.StartsWith((ScriptedActionTakeItem.ID).ToString()))
            {
                // TakeItem is tested before GiveItem; only these seven action types can come from
                // script text, while FakeSetupForTesting uses many more.
                return new ScriptedActionTakeItem(inStr.Substring(ScriptedActionTakeItem.ID.ToString().Length + 1));
            }
            else if (inStr.StartsWith((ScriptedActionGiveItem.ID).ToString()))
            {
                return new ScriptedActionGiveItem(inStr.Substring(ScriptedActionGiveItem.ID.ToString().Length + 1));
            }


            // Reached only when none of the seven prefixes matched; the plain Exception carries no
            // text from the piece that failed.
            throw new Exception("Unrecognised action to add");
        }

        /// <summary>
        /// Splits first and strips the prefix afterwards, and only from the first piece: CondOR:a|b
        /// becomes [CondOR:a, b], then [a, b], combined with OR.
        /// </summary>
        private static ScriptedConditionCombo GetConditionBasedOnLine(string line)
        {
            string[] splits = line.Split('|');

            // The conditions can either combine with or combine with and. Check that the first line starts with the word Cond.
            ScriptedConditionCombo act = new ScriptedConditionCombo(false);
            // The OR prefix is tested first; a CondAND: line does not start with CondOR:, so the
            // two tests cannot both match.
            if (line.StartsWith(("CondOR:")))
            {
                act.wayToCombo = Combine.OR;
                // Replace removes every occurrence of the prefix within the first piece, not only
                // the leading one.
                splits[0] = splits[0].Replace("CondOR:", "");
            }
            else if (line.StartsWith("CondAND:"))
            {
                act.wayToCombo = Combine.AND;
                splits[0] = splits[0].Replace("CondAND:", "");
            }

            // Cycle through the (potentially multiple) conditions and add them to the main condition
            for (int i = 0; i < splits.Length; i++)
            {
                // Each piece becomes one condition through GetConditionToAdd, which throws on an
                // unrecognised piece and so aborts the load.
                act.Conditions.Add(GetConditionToAdd(splits[i]));
            }

            return act;
        }


        // CORE
        public static ScriptedConditionBase GetConditionToAdd(string inStr)
        {
            if (inStr.StartsWith((ScriptedConditionPersonTalked.ID).ToString()))
            {
                // Skips the ID text and one separator character; a piece holding only the ID makes
                // Substring throw.
                return new ScriptedConditionPersonTalked(inStr.Substring(ScriptedConditionPersonTalked.ID.ToString().Length + 1));
            }

            else if (inStr.StartsWith((ScriptedConditionHasItem.ID).ToString()))
            {
                return new ScriptedConditionHasItem(inStr.Substring(ScriptedConditionHasItem.ID.ToString().Length + 1));
            }

            else if (inStr.StartsWith((ScriptedConditionIsDay.ID).ToString()))
            {
                return new ScriptedConditionIsDay(inStr.Substring(ScriptedConditionIsDay.ID.ToString().Length + 1));
            }

            // Reached only when none of the three prefixes matched; like the action parser, the
            // message names no piece.
            throw new Exception("Unrecognised condition to add");
        }


        /// <summary>
        /// Vertical scroll offset for DrawOverview, kept between calls; the clamps below keep it at
        /// or below 0, and it moves in steps of 40.
        /// </summary>
        static int yoffset = 0;
        /// <summary>
        /// Draws a debug list of the save's active, potential and completed/removed sequences, one
        /// CurrentInfo line per sequence under a count header, scrolled with Page Up/Page Down or
        /// the mouse wheel. Every line is drawn at x = 100, 20 units below the previous one,
        /// shifted by yoffset.
        /// </summary>
        internal static void DrawOverview(MonoProtoFramework.BaseGame game)
        {
            // The else-if applies at most one scroll direction per call; downward input lowers
            // yoffset by 40 so the list moves up the screen.
            if (BaseGame.WasKeyPressed_Old(Keys.PageDown, false) || BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {

                yoffset -= 40;
                // Lower clamp scaled by list sizes: with 3 active sequences and 10 in
                // SequencesForEdit the floor is -(3 + 10) * 20 = -260, so scrolling down goes 0,
                // -40, ..., -240, then -280 is clamped to -260.
                if (yoffset < -(((ScriptedSequenceManager.ActiveSequences.Count + ScriptedSequenceManager.SequencesForEdit.Count)) * 20))
                {
                    yoffset = -(((ScriptedSequenceManager.ActiveSequences.Count + ScriptedSequenceManager.SequencesForEdit.Count)) * 20);
                }
            }
            else if (BaseGame.WasKeyPressed_Old(Keys.PageUp, false) || BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                yoffset += 40;
                // Upper clamp keeps the first header from moving below its resting position.
                if (yoffset > 0)
                {
                    yoffset = 0;
                }
            }

            // Base position is 30 plus the offset; every draw pre-increments y by 20, so with
            // yoffset 0 the first header sits at 50, the first active entry at 70, and so on.
            int y = 30 + yoffset;
            // Headers show the count followed by a label in the plain speech style; entries use
            // the blue highlight style.
            game.DrawStyledString(ScriptedSequenceManager.ActiveSequences.Count + " active", new Vector2(100, y += 20), TextStyleEnum.SpeechStyle, MonoProtoFramework.GUI.TextAlignment.Left);
            for (int i = 0; i < ScriptedSequenceManager.ActiveSequences.Count; i++)
            {
                game.DrawStyledString(ScriptedSequenceManager.ActiveSequences[i].CurrentInfo, new Vector2(100, y += 20), TextStyleEnum.SpeechStyle_HighlightBlue, MonoProtoFramework.GUI.TextAlignment.Left);
            }
            // Potential sequences follow directly after the last active entry, continuing the same
            // y counter.
            game.DrawStyledString((ScriptedSequenceManager.PotentialSequences.Count) + " potentials", new Vector2(100, y += 20), TextStyleEnum.SpeechStyle, MonoProtoFramework.GUI.TextAlignment.Left);
            for (int i = 0; i < ScriptedSequenceManager.PotentialSequences.Count; i++)
            {
                game.DrawStyledString(ScriptedSequenceManager.PotentialSequences[i].CurrentInfo, new Vector2(100, y += 20), TextStyleEnum.SpeechStyle_HighlightBlue, MonoProtoFramework.GUI.TextAlignment.Left);
            }
            // Completed and removed sequences come last, so a long active or potential list pushes
            // them furthest down.
            game.DrawStyledString((ScriptedSequenceManager.CompletedOrRemovedSequences.Count) + " completed/removeds", new Vector2(100, y += 20), TextStyleEnum.SpeechStyle, MonoProtoFramework.GUI.TextAlignment.Left);
            for (int i = 0; i < ScriptedSequenceManager.CompletedOrRemovedSequences.Count; i++)
            {
                game.DrawStyledString(ScriptedSequenceManager.CompletedOrRemovedSequences[i].CurrentInfo, new Vector2(100, y += 20), TextStyleEnum.SpeechStyle_HighlightBlue, MonoProtoFramework.GUI.TextAlignment.Left);
            }
        }
    }
}
