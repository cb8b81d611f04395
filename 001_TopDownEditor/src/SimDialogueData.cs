/*
 * Holds per-sim dialogue state: the relationship type, a cooldown, and a context entry for each
 * key. Each context entry either shares a DialogueContextData with other sims, so they draw from
 * one shuffled line rotation, or owns a copy with its own shuffle order over the same Lines list.
 * ContextTypeConfig holds the per-type settings for weight, daily uniqueness, random triggering
 * and cooldowns.
 */
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class SimDialogueData
    {
        public DialogueRelationshipType RelationshipType { get; set; }
        public ScriptSimBase Sim { get; set; }
        public float CooldownTimer { get; set; }

        public string MostRecentContextText;

        /// <summary>
        /// Keyed by the context key.
        /// </summary>
        public Dictionary<string, SimDialogueContextData> ContextData = new Dictionary<string,SimDialogueContextData>();

        internal void OutputDebugInfo()
        {
            Console.WriteLine($"Cooldown to next line {CooldownTimer}");
            foreach (var context in ContextData)
            {
                Console.WriteLine($"Context found {context.Key}");
                Console.WriteLine($"Lines to say {context.Value.ContextData.Lines.Count}");
                // Before any NextLine call, CurrentIndex is 0, so this shows the first line.
                Console.WriteLine($"Currently on {context.Value.ContextData.CurrentLine}");
            }

        }
    }

    public class SimDialogueContextData
    {
        public string Key { get; set; }
        public DialogueContextData ContextData { get; set; }

        public bool ContextDataUnique { get; set; }

        public bool UsedToday { get; set; } //a unique line used today

        public string LastLine { get; set; }

        public SimDialogueContextData(string key, DialogueContextData contextData, bool contextDataUnique = false)
        {
            Key = key;
            UsedToday = false;
            // A unique copy gets fresh shuffle state but passes along the same Lines list, so the
            // text itself is shared.
            if (contextDataUnique)
            {
                ContextData = new DialogueContextData(key, contextData.Lines, contextData.Type);
            }
            else
            {
                ContextData = contextData;
            }
        }
        public string NextLine()
        {
            // Caches the returned line so it can be read later without advancing the rotation.
            LastLine = ContextData.NextLine();
            return LastLine;
        }
    }

    public class ContextTypeConfig
    {
        public DialogueContextType Type { get; set; }
        public int Weight { get; set; }
        public bool IsGlobalDailyUnique { get; set; }
        /// <summary>
        /// Both of these default to true unless set otherwise.
        /// </summary>
        public bool IsSimDailyUnique { get; set; } = true;
        public bool CanTriggerRandomly { get; set; } = true;

        public bool IgnoreContextCooldown { get; set; }
        public bool IgnoreSimCooldown { get; set; }

        /// <summary>
        /// Null means this config sets no cooldown of its own.
        /// </summary>
        public float? OverrideContextCooldown { get; set; }

    }
}
