namespace TopDownEditor.Combat
{
    //Moves that a player can make in turn based combat
    public enum CombatMoves
    {
        /// <summary>
        /// A1, A2, N and S are the player's turn choices, and None is the default of 0.
        /// </summary>
        None,
        A1,
        A2,
        N,
        S
    }
}
