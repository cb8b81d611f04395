namespace TopDownEditor.Combat
{
    /// <summary>
    /// Melee also covers short-range attacks such as a push blast.
    /// </summary>
    public enum CombatMoveRangeType
    {
        Melee, //Quick & Melee attacks, can be a short-range ranged attack like a push blast
        Ranged //An actual ranged attack
    }
}
