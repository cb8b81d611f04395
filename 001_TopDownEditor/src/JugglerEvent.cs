/*
 * Runs a juggler performance in Candlewych village as a world event. Update spawns a scripted
 * Entertainment NPC on its first call and afterwards sets HasEnded once that behaviour reports
 * HasFinishedSet. Cleanup tears the NPC down and clears HasEnded.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class JugglerEvent : WorldEvent
    {
        private ScriptSim_NPC juggler;
        private int setID = 2;
        public JugglerEvent(int set)
        {
            setID = set;
            LocationID = LevelLookup.Candlewych_Village;
        }

        internal override void Cleanup()
        {
            base.Cleanup();
            HasEnded = false;

            if (juggler != null)
            {
                juggler.ScriptedBehaviour?.Cleanup();
                SimManager.RemoveTemporarySim(juggler);
                // Clearing the reference makes the next Update spawn a fresh juggler, so a timing
                // wrapper that calls Update again restarts the event.
                juggler = null;
            }
        }

        internal override void Update()
        {
            if (juggler == null)
            {
                juggler = SimManager.CreateScriptedNPC(new Point(6540, 2890), ScriptedBehaviours.Entertainment, SimManager.RandomGender(), CharacterManager.GetCharacter("Juggler"), -1);
                (juggler as ScriptSim_NPC).CustomData = setID;
                (juggler as ScriptSim_NPC).CanInteract = false;
                SimManager.AddTemporarySim(juggler);
            }
            else
            {
                if (juggler.ScriptedBehaviour is SimOrder_Entertainment sim && sim.HasFinishedSet)
                {
                    HasEnded = true;
                }
            }
        }
    }
}
