/*
 * Stages a three-performer mummer show in Candlewych village. The first Update spawns a lead
 * Entertainment NPC carrying the set ID, plus two MummerExtra NPCs, all non-interactive temporary
 * sims. The event ends when the lead's behaviour reports a finished set. Cleanup removes all three
 * and clears HasEnded.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class MummerEvent : WorldEvent
    {
        private ScriptSim_NPC mummer1;
        private ScriptSim_NPC mummer2;
        private ScriptSim_NPC mummer3;
        private int setID = 3;
        public MummerEvent(int set)
        {
            setID = set;
            LocationID = LevelLookup.Candlewych_Village;
        }

        internal override void Cleanup()
        {
            HasEnded = false;
            // mummer1 stands for the whole group, because Update creates the three together and
            // Cleanup clears them together. Only the lead's behaviour gets a Cleanup call.
            if (mummer1 != null)
            {
                mummer1.ScriptedBehaviour?.Cleanup();
                SimManager.RemoveTemporarySim(mummer1);
                SimManager.RemoveTemporarySim(mummer2);
                SimManager.RemoveTemporarySim(mummer3);
                mummer1 = null;
                mummer2 = null;
                mummer3 = null;
            }
        }

        internal override void Update()
        {
            if (mummer1 == null)
            {
                mummer1 = SimManager.CreateScriptedNPC(new Point(6540, 2900), ScriptedBehaviours.Entertainment, SimManager.RandomGender(), CharacterManager.GetCharacter("Mummer1"), -1);
                (mummer1 as ScriptSim_NPC).CustomData = setID;
                // The extras stand at x 6480 and 6630, on either side of the lead at 6540.
                mummer2 = SimManager.CreateScriptedNPC(new Point(6480, 2916), ScriptedBehaviours.MummerExtra, SimManager.RandomGender(), CharacterManager.GetCharacter("Mummer2"), -1);
                mummer3 = SimManager.CreateScriptedNPC(new Point(6630, 2916), ScriptedBehaviours.MummerExtra, SimManager.RandomGender(), CharacterManager.GetCharacter("Mummer3"), -1);


                (mummer1 as ScriptSim_NPC).CanInteract = false;
                (mummer2 as ScriptSim_NPC).CanInteract = false;
                (mummer3 as ScriptSim_NPC).CanInteract = false;
                SimManager.AddTemporarySim(mummer1);
                SimManager.AddTemporarySim(mummer2);
                SimManager.AddTemporarySim(mummer3);
            }
            else
            {
                // Only the lead is polled; the extras' behaviours play no part in ending the
                // event.
                if (mummer1.ScriptedBehaviour is SimOrder_Entertainment sim && sim.HasFinishedSet)
                {
                    HasEnded = true;
                }
            }
        }
    }
}
