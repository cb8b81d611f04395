namespace TopDownEditor.Combat
{
    public enum WishingWellRewardType
    {
        /// <summary>
        /// The "Must be enough to use it" notes mean the reward grants at least the amount needed
        /// for one use.
        /// </summary>
        SlightHeal,
        FlamePhial, //Must be enough to use it
        HealingCream, //May use if less than the minimum needed for Toughness Powder
        ToughnessPowder, //Must be enough to use it
        StinkBomb, //Must be enough to use it
        TriggerRain, //Must be enough to use it
        RestockArrows, //Also restocks arrows if you are low on staff, cannot be higher than actual arrows that should be
        IntelligenceUp,
        DoubleLootNextBattle,
        ConstitutionUp,
        TemporaryShield,
        DoubleDamageNextBattle,
        StaminaUp,
        AccuracyUp,
        BowTempLevel,
        StrengthUp,
        StatsUp,
        SwordTempLevel,
        JackpotOnDungeonClear
    }
}
