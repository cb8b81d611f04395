namespace TopDownEditor.Combat
{
    /// <summary>
    /// This is the role an entity plays in battle. It is separate from its CombatEntityType.
    /// </summary>
    public enum CombatEntityCategory
    {
        Melee,
        Ranged,
        Support, //Meant to help their teammates, includes healing and buffs/debuffs
        Turret
    }
}
