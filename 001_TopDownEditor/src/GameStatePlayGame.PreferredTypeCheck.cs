namespace TopDownEditor
{
    public partial class GameStatePlayGame
    {
        /// <summary>
        /// Whether a sim wants things of this kind, for finding objects it would go for.
        /// </summary>
        public delegate bool PreferredTypeCheck(PickupType type);
    }
}
