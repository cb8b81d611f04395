/*
 * Holds one competitor's final score and entries. A null sim marks the result as the player's, so
 * IsPlayer is derived in the constructor and Sim stays null for the player.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
    public class CompetitionResult
    {
        public bool IsPlayer;
        public ScriptSim_NPC Sim;
        public int Score;
        public List<PickupableObject> Entries;

        public CompetitionResult(ScriptSim_NPC sim, int score, List<PickupableObject> entries)
        {
            this.IsPlayer = sim == null;
            this.Sim = sim;
            this.Score = score;
            this.Entries = entries;
        }
    }
}
