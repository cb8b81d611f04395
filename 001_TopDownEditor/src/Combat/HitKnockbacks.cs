namespace TopDownEditor.Combat
{
    /// <summary>
    /// What effect to play for knockbacks
    /// </summary>
    public enum HitKnockbacks
    {
        /// <summary>
        /// Normal - show the attacking entity getting knocked back to a new tile
        /// </summary>
        Normal, 
        /// <summary>
        /// Opposite - show the defending entity getting knocked back to a new tile - used for blocking/crossing
        /// </summary>
        Opposite, 
        /// <summary>
        /// None - No knock back animation
        /// </summary>
        None,
        Heavy
    }
}
