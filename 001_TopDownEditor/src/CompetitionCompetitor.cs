/*
 * Sets up an NPC entrant for an annual competition. The constructor sums the NPC's stats that the
 * competition names, then derives a capped target score from that total plus a random bonus.
 * Entries starts empty for callers to fill.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class CompetitionCompetitor
    {
        public ScriptSim_NPC Sim;
        public int TargetScore;
        public List<PickupableObject> Entries = new List<PickupableObject>();
        public int StatTotal;

        public CompetitionCompetitor(ScriptSim_NPC sim, AnnualCompetition competition)
        {
            this.Sim = sim;
            StatTotal = GetStatTotal(sim, competition);

            // Integer half of the total plus 5 to 15 (Next excludes 16), held to 1..30; e.g. total
            // 21 gives 15..25, total 40 gives 35..45 and is capped at 30.
            this.TargetScore = MathHelper.Clamp((StatTotal/2) + BaseGame.randgenerator.Next(5, 16), 1, 30);
        }

        public static int GetStatTotal(ScriptSim_NPC sim, AnnualCompetition competition)
        {
            int value = 0;
            // An empty stat list yields 0.
            foreach (StatType statType in competition.CompetitionStats)
            {
                value += sim.stats.GetStat(statType);
            }
            return value;
        }
    }
}
