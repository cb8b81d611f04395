/*
 * Holds a completed order's reward and applies it to a sim. XP goes toward each listed stat,
 * doubled when doublexp is set. The mood and energy changes follow.
 */
using System.Collections.Generic;

namespace TopDownEditor
{
	public class OrderEffect
	{
		public List<StatType> AffectedStats;

		public int XPGain;
		public int MoodChange;
		public int EnergyChange;

        internal void RewardCompletion(ScriptSimBase sim, bool doublexp = false)
        {
			// With no stats listed, only the mood and energy changes are applied.
			if (AffectedStats != null)
			{
                    for (int i = 0; i < AffectedStats.Count; i++)
                    {
                        GameStatePlayGame.saveData.PlayerData.AddPointsTowardStats(sim.UniqueID, AffectedStats[i], doublexp ? XPGain * 2: XPGain);
                        
                    }
                
			}
			sim.saveData.orderRota.AdjustMood(MoodChange);
			sim.saveData.AdjustEnergy(sim, EnergyChange);
		}
	}
}
