using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    /// <summary>
    /// An object. Keeps track of numbers to be saved 
    /// </summary>
    public class Favour 
    {
        public TaskType favourType;

        public int NPCID;

        public NoticeboardTask Task;
        public string Text = "";

        /// <summary>
        /// The first item the favour's task asks for, -1 when it asks for none.
        /// </summary>
        public int ItemID
        {
            get { return GetFirstItemRequest()?.UID ?? -1; }
        }

        /// <summary>
        /// How many of ItemID are asked for.
        /// </summary>
        public int Quantity
        {
            get { return GetFirstItemRequest()?.Count ?? 1; }
        }

        private ItemRequest GetFirstItemRequest()
        {
            NoticeboardRequestTask request = Task as NoticeboardRequestTask;
            return request?.requests.Find(wanted => wanted is ItemRequest) as ItemRequest;
        }

        /// <summary>
        /// A villager request built from one of that villager's favour triggers.
        /// </summary>
        public Favour(int requestingNPC)
        {
            GenerateFavour(requestingNPC);
        }

        private void GenerateFavour(int requestingNPC)
        {
            NPCID = requestingNPC;

            ScriptSim_NPC npc = SimManager.GetSimFromPermOrTempLists(NPCID) as ScriptSim_NPC;

            List<NoticeboardTaskTrigger> triggers = NoticeboardTaskManager.GetFavourTriggers(NPCID);

            NoticeboardTaskTrigger trigger = null;
            // Tries each trigger at most once, in random order, until one yields a task.
            List<NoticeboardTaskTrigger> candidates = new List<NoticeboardTaskTrigger>(triggers);
            do
            {
                trigger = candidates.GetRandomItem(BaseGame.randgenerator);
                candidates.Remove(trigger);
                Task = trigger.CreateTask(npc.GetAssociatedRegion(), npc.UniqueID);
            }
            //Honestly, there could be none possible and it'd be better to not give a favour
            while (Task == null && candidates.Count > 0);

            if (Task == null)
            {
                return;
            }
            
            if (string.IsNullOrEmpty(trigger.Description))
            {
                Text = "";
            }
            else if (trigger.Description.StartsWith("#"))
            {
                Text = Task.GetFavourText(trigger.Description.Replace("#", "") + "_Favour", requestingNPC);
            }
            else
            {
                Text = trigger.Description;
            }
        }
    }
}
