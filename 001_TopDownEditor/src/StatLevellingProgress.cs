/*
 * Tracks experience toward raising each of ten stats using three parallel arrays indexed by the
 * stat's integer value. Points accumulate until they reach the current threshold. The stat then
 * rises by one, any surplus carries over, and the next threshold comes from the balance table for
 * the number of levels gained so far. Gains stop once a raw stat reaches 20, or while the Learn
 * home curse is active.
 */
namespace TopDownEditor
{
    public class StatLevellingProgress
    {
        public decimal[] PointsToLevelStat = new decimal[10];
        public decimal[] PointsTowardsStat = new decimal[10];
        public int[] PointsGained = new int[10];

        public StatLevellingProgress()
        {
            for(int i = 0; i < 10; i++)
            {
                // Every stat starts with the threshold for zero levels gained.
                PointsToLevelStat[i] = GameStatePlayGame.balance.GetPointGainAmount(0);
            }
        }

        public decimal GetPointsTowardsStat(StatType stat)
        {
            return PointsTowardsStat[(int)stat];
        }

        public decimal GetPointsToLevelStat(StatType stat)
        {
            return PointsToLevelStat[(int)stat];
        }

        public void AddPointsTowardsStat(StatType stat, decimal points, CharacterStats stats)
        {
            // Points offered while the stat is capped or the curse is active are dropped, not
            // banked.
            if (CanRaiseStat(stats, stat) && !GameStatePlayGame.saveData.PlayerData.IsHomeCurseActive(CurseLevel.Learn))
            {
                PointsTowardsStat[(int)stat] += points;
                // At most one level is gained per call. For example, with a threshold of 10 and 8
                // points already held, adding 5 raises the stat once. That leaves 3 points, and
                // the new threshold comes from GetPointGainAmount(1). A surplus larger than the
                // new threshold waits for the next call.
                if (PointsToLevelStat[(int)stat] <= PointsTowardsStat[(int)stat])
                {
                    PointsGained[(int)stat]++;
                    stats.IncreaseStatByOne(stat);
                    PointsTowardsStat[(int)stat] -= PointsToLevelStat[(int)stat];
                    PointsToLevelStat[(int)stat] = GameStatePlayGame.balance.GetPointGainAmount(GetPointsGained((int)stat));
                }
            }
        }

        public bool CanRaiseStat(CharacterStats stats, StatType stat)
        {
            return stats.GetRawStat(stat) < 20;
        }

        internal int GetPointsGained(int i)
        {
            return PointsGained[i];
        }
    }
}
