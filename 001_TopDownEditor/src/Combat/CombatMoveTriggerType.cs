namespace TopDownEditor.Combat
{
    /// <summary>
    /// If this is set on a Special Move, it will not be rolled until the condition of this type has been met
    /// </summary>
    public enum CombatMoveTriggerType
    {
        /// <summary>
        /// The enemy can use this while below its own HealthPercentage if between 0.01 and 0.99
        /// </summary>
        SelfHealthBelow = 0,
        /// <summary>
        /// The enemy can use this while any enemy's HealthPercentage is below this, if between 0.01 and 0.99
        /// </summary>
        EnemyHealthBelow,
        /// <summary>
        /// The enemy can use this while any ally's HealthPercentage is below this, if between 0.01 and 0.99
        /// </summary>
        AllyHealthBelow,
        /// <summary>
        /// The enemy can use this while any ally's HealthStaminaPercentage is below this, if between 0.01 and 0.99
        /// </summary>
        AllyStaminaBelow,
        /// <summary>
        /// Meant as a super move, but only when all allies are still alive
        /// </summary>
        AlliesAlive,
        /// <summary>
        /// Previously used just for turret set - used to check if only one particular turret exists
        /// </summary>
        OnlyOneHagTurret,
        /// <summary>
        /// Used for puzzle, could also be used in other battles
        /// </summary>
        PlayerNodeNoItem,
        /// <summary>
        /// Useful for group battles, like the square where a bunch of pirates come for an ambush
        /// </summary>
        OnlyOneRemnant,
        /// <summary>
        /// Like the earlier values, these gate when a Special Move may be rolled. SelfHealthBelow
        /// is pinned to 0, so new triggers should be appended at the end to keep the later values
        /// stable.
        /// </summary>
        BarghestsAlive,
        OnlyOneSummon
    }
}
