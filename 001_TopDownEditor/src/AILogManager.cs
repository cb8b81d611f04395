/*
 * Saves a snapshot of every NPC sim's AI state to a JSON file under OutputFolder, and reads such a
 * snapshot back to restore routes. Save gathers NPCs from the permanent list and then the
 * temporary list, and turns each into an AILogSimData record. Each record holds ids, level, state
 * type name, position, order type names, route and destination. Load first checks that the
 * snapshot's level ID matches the current map, and does nothing else if it differs. It then uses
 * FindNPC to match each entry to a live sim and gives that sim a SimOrder_RestoreNav built from
 * the entry. FindNPC only finds permanent sims, so temporary entries are written but never
 * restored.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public static class AILogManager
    {
        /// <summary>
        /// Joined to the file name by plain concatenation in both Save and Load, so it must keep
        /// its trailing slash.
        /// </summary>
        public static string OutputFolder = "Logs/";

        /// <summary>
        /// Root of the JSON document: the map the snapshot was taken on, plus one record per NPC.
        /// </summary>
        public struct AILogData
        {
            public int CurrentLevelID;
            public List<AILogManager.AILogSimData> SimData;
        }

        /// <summary>
        /// One NPC's record. CurrentState and OrderTypes hold full type names, not the objects
        /// themselves, so Load cannot rebuild them from this data.
        /// </summary>
        public struct AILogSimData
        {
            public int UniqueID;
            public int LevelID;
            public string Name;
            public bool Permanent;
            public string CurrentState;
            public Vector2 Position;
            public List<string> OrderTypes;
            public Stack<Point> MovementPath;
            public Point Destination;
        }

        public static void Save(string filename)
        {
            // The extension check ignores case: "ai" becomes "ai.json", while "AI.JSON" is left
            // unchanged.
            if (!filename.ToUpper().EndsWith(".JSON"))
            {
                filename += ".json";
            }
            // Permanent NPCs are listed before temporary ones. Sims that are not ScriptSim_NPC are
            // skipped.
            List<ScriptSim_NPC> list = new List<ScriptSim_NPC>();
            AILogManager.AILogData data = default(AILogManager.AILogData);
            data.CurrentLevelID = GameStatePlayGame.GetCurrentMapID();
            data.SimData = new List<AILogManager.AILogSimData>();
            using (List<ScriptSimBase>.Enumerator enumerator = SimManager.PermanentSims.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ScriptSimBase entry = enumerator.Current;
                    ScriptSim_NPC scriptSim_NPC;
                    if ((scriptSim_NPC = (entry as ScriptSim_NPC)) != null)
                    {
                        list.Add(scriptSim_NPC);
                    }
                }
            }
            using (List<ScriptSimBase>.Enumerator temporaryEnumerator = SimManager.TemporarySims.GetEnumerator())
            {
                while (temporaryEnumerator.MoveNext())
                {
                    ScriptSimBase temporaryEntry = temporaryEnumerator.Current;
                    ScriptSim_NPC temporaryNpc;
                    if ((temporaryNpc = (temporaryEntry as ScriptSim_NPC)) != null)
                    {
                        list.Add(temporaryNpc);
                    }
                }
            }
            using (List<ScriptSim_NPC>.Enumerator npcEnumerator = list.GetEnumerator())
            {
                while (npcEnumerator.MoveNext())
                {
                    ScriptSim_NPC scriptSimNpc = npcEnumerator.Current;
                    AILogManager.AILogSimData simEntry = default(AILogManager.AILogSimData);
                    simEntry.UniqueID = scriptSimNpc.UniqueID;
                    simEntry.LevelID = scriptSimNpc.CurrentLevel;
                    simEntry.Name = scriptSimNpc.Name;
                    // Found by list membership. FindNPC later looks up only entries whose flag is
                    // set.
                    simEntry.Permanent = SimManager.PermanentSims.Contains(scriptSimNpc);
                    simEntry.CurrentState = scriptSimNpc.SimStateMachine.CurrentState.GetType().FullName;
                    simEntry.Position = scriptSimNpc.moveComp.Position;
                    simEntry.OrderTypes = new List<string>();
                    foreach (SimOrder current in scriptSimNpc.BrainOrders.orders)
                    {
                        simEntry.OrderTypes.Add(current.GetType().FullName);
                    }
                    simEntry.Destination = scriptSimNpc.Destination;
                    simEntry.MovementPath = scriptSimNpc.moveComp.currentRouteToDestination;
                    data.SimData.Add(simEntry);
                }
            }
            // With the default folder, "ai" is written to "Logs/ai.json".
            SerializationUtil.WriteJSONToFile<AILogManager.AILogData>(data, AILogManager.OutputFolder + filename);
        }

        public static void Load(string filename)
        {
            // Same extension rule as Save, so a name given without ".json" resolves to the same
            // file.
            if (!filename.ToUpper().EndsWith(".JSON"))
            {
                filename += ".json";
            }
            AILogManager.AILogData aILogData = SerializationUtil.LoadJSON<AILogManager.AILogData>(AILogManager.OutputFolder + filename);
            int currentMapID = GameStatePlayGame.GetCurrentMapID();
            // A snapshot applies only to the map it came from. On any other map the loader prints
            // the level it needs and restores nothing.
            if (aILogData.CurrentLevelID != currentMapID)
            {
                Console.WriteLine(string.Format("Need to be on level ID {0} to load this AI data.", aILogData.CurrentLevelID));
                return;
            }
            using (List<AILogManager.AILogSimData>.Enumerator enumerator = aILogData.SimData.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    AILogManager.AILogSimData current = enumerator.Current;
                    ScriptSim_NPC scriptSim_NPC = AILogManager.FindNPC(current);
                    // An entry is skipped when no matching NPC is found or its saved route is
                    // missing or empty.
                    if (scriptSim_NPC != null && current.MovementPath != null && current.MovementPath.Count > 0)
                    {
                        scriptSim_NPC.SetScriptedBehaviour(new SimOrder_RestoreNav(scriptSim_NPC, current));
                    }
                }
            }
        }

        /// <summary>
        /// Returns null unless the entry is marked permanent, its UniqueID is in
        /// PermanentSimLookup, and that sim's CurrentLevel still equals the saved LevelID. It also
        /// returns null when the found sim is not a ScriptSim_NPC.
        /// </summary>
        public static ScriptSim_NPC FindNPC(AILogManager.AILogSimData data)
        {
            ScriptSimBase scriptSimBase;
            if (data.Permanent && SimManager.PermanentSimLookup.TryGetValue(data.UniqueID, out scriptSimBase))
            {
                if (data.LevelID != scriptSimBase.CurrentLevel)
                {
                    return null;
                }
                return scriptSimBase as ScriptSim_NPC;
            }
            return null;
        }
    }
}
