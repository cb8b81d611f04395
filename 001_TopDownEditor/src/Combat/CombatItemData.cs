namespace TopDownEditor.Combat
{
    /// <summary>
    /// Each effect is optional; ApplyPlayerItem checks StatsBuff first, then Damage, then
    /// HealingPercentage, then RemoveDebuffs.
    /// </summary>
    class CombatItemData
    {
        /// <summary>
        /// Used together with StatsBuff and StatsBuffType; all three must be set when StatsBuff is
        /// set.
        /// </summary>
        public float? StatsBuffDuration;
        public CombatStats? StatsBuff;
        public CombatBuffType? StatsBuffType;

        public int? Damage;

        public float? HealingPercentage;

        public bool RemoveDebuffs;
    }
}
