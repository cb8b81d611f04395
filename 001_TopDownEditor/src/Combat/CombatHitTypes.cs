namespace TopDownEditor.Combat
{
    /// <summary>
    /// This is the outcome of IHittable.Hit, which tells the caller whether damage and end-of-hit
    /// effects ran.
    /// </summary>
    public enum CombatHitTypes
    {
        /// <summary>
        /// Entity was hit with the attack, dealing damage and running end-of-hit effects
        /// </summary>
        Hit,
        /// <summary>
        /// Entity is blocking and has stagger points, so the move is considered blocked
        /// </summary>
        Block,
        /// <summary>
        /// Entity is blocking with a shield and deals a counter attack!
        /// </summary>
        Parry,
        /// <summary>
        /// Entity avoided the attack with a dash, hit was not blocked by a shield in front of them, did not need
        /// to line up the attack exactly
        /// </summary>
        Miss,
        /// <summary>
        /// An implementation of IHittable that returns this value is not using the Hit codebase specific to this project
        /// </summary>
        NotOverridden,
        None, Critical, Supereffective
    }
}
