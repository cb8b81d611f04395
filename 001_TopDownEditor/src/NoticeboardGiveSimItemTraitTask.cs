/*
 * Noticeboard task asking the player to give a set of sims an item with a given trait. Update
 * moves each sim from SimIDs into CompletedSimIDs once it has the trait, and completes the task
 * when every listed sim is done. Story text shows a single name or a checklist of names, and the
 * navigation methods point at the first sim's level and its home's postbox.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MonoProtoFramework;

using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class NoticeboardGiveSimItemTraitTask : NoticeboardTask
    {
        public ItemTrait Trait;
        /// <summary>
        /// Sims to satisfy; only the first one decides the map and the route target.
        /// </summary>
        public List<int> SimIDs = new List<int>();
        /// <summary>
        /// Only grows, and each ID is added once because Update checks Contains first.
        /// </summary>
        public List<int> CompletedSimIDs = new List<int>();

        public NoticeboardGiveSimItemTraitTask()
        {
            
        }

        public NoticeboardGiveSimItemTraitTask(int triggerUID) : base(triggerUID)
        {
            
        }

        protected override string InternalGetFavourText(string text)
        {
            string traitName = TextManager.GetLinesByKey(String.Format("Trait{0}", Trait))[0].String;
            return text.Replace("{TRAITNAME}", traitName);
        }

        internal override string InternalGetStoryTaskText(string text)
        {
            for (int i = 0; i < SimIDs.Count; i++)
            {
                ScriptSim_NPC sim = SimManager.GetSimFromPermOrTempLists(SimIDs[i]) as ScriptSim_NPC;
                // One sim fills {FULLNAME}. Several sims fill {FULLNAME_1}, {FULLNAME_2} and so
                // on, each prefixed with a ticked or empty box depending on whether that sim is
                // done.
                if (SimIDs.Count == 1)
                {
                    text = text.Replace("{FULLNAME}", sim.Name);
                }
                else
                {
                    // The doubled braces in the format produce literal braces, so i = 0 yields
                    // {FULLNAME_1}.
                    text = text.Replace(String.Format("{{FULLNAME_{0}}}", i + 1), (CompletedSimIDs.Contains(SimIDs[i]) ? "☑ " : "☐ ") + sim.Name);
                }
            }

            string traitName = TextManager.GetLinesByKey(String.Format("Trait{0}", Trait))[0].String;
            text = text.Replace("{TRAITNAME}", traitName);
            return text;
        }

        internal override TriggerTaskType GetTaskType()
        {
            return TriggerTaskType.GiveSimItemTrait;
        }

        internal override void LogTaskComplete()
        {
            
        }

        internal override bool RequiresItemDelivery()
        {
            return false;
        }

        internal override bool ShouldOnlyLeadToRegion()
        {
            // With no sims or an unknown first sim, the route leads only to the region. Otherwise
            // it is exact only when the player is already on that sim's level.
            if (SimIDs.Count == 0)
            {
                return true;
            }

            ScriptSimBase theSim = SimManager.GetSimFromPermOrTempLists(SimIDs[0]);

            if (theSim == null)
            {
                return true;
            }

            return GameStatePlayGame.GetCurrentMapID() != theSim.AssociatedLevel;
        }

        internal override int GetMapID()
        {
            if (SimIDs.Count == 0)
            {
                // -1 stands for no known map.
                return -1;
            }

            ScriptSimBase theSim = SimManager.GetSimFromPermOrTempLists(SimIDs[0]);
            if (theSim == null) return -1;
            return theSim.AssociatedLevel;
        }

        internal override Vector2 GetExactThatterwayTarget()
        {
            if (SimIDs.Count == 0)
            {
                return Vector2.Zero;
            }

            ScriptSimBase theSim = SimManager.GetSimFromPermOrTempLists(SimIDs[0]);

            if (theSim == null)
            {
                return Vector2.Zero;
            }

            // The route target is the nav point of the postbox at the first sim's home;
            // Vector2.Zero is returned when the sim or postbox is missing.
            InteractableObject postbox = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Postbox, theSim.AssociatedHome);
            if (postbox == null)
            {
                return Vector2.Zero;
            }

            return postbox.GetNavPoint().ToVector2();
        }

        internal override void Update()
        {
            foreach (var id in SimIDs)
            {
                // Only sims found in the permanent lookup can count as done.
                if (!CompletedSimIDs.Contains(id) && SimManager.PermanentSimLookup.TryGetValue(id, out var sim) && sim.HasItemTrait(Trait))
                {
                    CompletedSimIDs.Add(id);
                }
            }

            // Because the test is >=, an empty SimIDs list completes on the first Update.
            if (CompletedSimIDs.Count >= SimIDs.Count)
            {
                Completed = true;
            }
        }

        internal override bool RequiresItem(int itemID)
        {
            return false;
        }
    }
}
