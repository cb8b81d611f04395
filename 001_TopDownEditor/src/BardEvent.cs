/*
 * Runs a bard performance as a world event in Candlewych village. The first Update spawns a
 * non-interactive scripted Entertainment NPC. Later Updates watch its behaviour and raise HasEnded
 * once the set is finished. Cleanup removes the NPC and clears HasEnded, so the event can run
 * again.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class BardEvent : WorldEvent
    {
        private ScriptSim_NPC bard;
        private int setID = 1;
        public BardEvent(int set)
        {
            // The constructor argument always replaces the field default and is handed to the NPC
            // as CustomData.
            setID = set;
            LocationID = LevelLookup.Candlewych_Village;
        }

        internal override void Cleanup()
        {
            base.Cleanup();
            HasEnded = false;

            if (bard != null)
            {
                bard.ScriptedBehaviour?.Cleanup();
                SimManager.RemoveTemporarySim(bard);
                // Clearing the reference makes the next Update spawn a new bard.
                bard = null;
            }
        }

        internal override void Update()
        {
            if (bard == null)
            {
                bard = SimManager.CreateScriptedNPC(new Point(6560, 2916), ScriptedBehaviours.Entertainment, SimManager.RandomGender(), CharacterManager.GetCharacter("Bard"), -1);
                (bard as ScriptSim_NPC).CustomData = setID;
                (bard as ScriptSim_NPC).CanInteract = false;
                SimManager.AddTemporarySim(bard);
            }
            else
            {
                if (bard.ScriptedBehaviour is SimOrder_Entertainment sim && sim.HasFinishedSet)
                {
                    HasEnded = true;
                }
            }
        }
    }
}
