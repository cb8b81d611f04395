namespace TopDownEditor.Combat
{
    public enum CombatTargetType
    {
        /// <summary>
        /// Self is pinned to 0. The remaining values are positional, so new values should be
        /// appended.
        /// </summary>
        Self = 0, //Used for buffs/debuffs like putting enemy to sleep, or dropping a fire phial on the ground
        Ally, //Healing, redirection in some cases
        AllAllies, //Used for healing, probably not redirection
        Enemy, //Attacking
        EnemyOpposite, //Attacking on the opposite side, such as knockbacks and full swings
        SpawnAlly,
        Item,
        AllItems,
        EnemySupportAttack,
        All
    }
}
