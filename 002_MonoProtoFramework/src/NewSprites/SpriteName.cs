namespace MonoProtoFramework
{
    /// <summary>
    /// Indexes of sprites the code names, in the sprite list it draws them from (see each).
    /// </summary>
    public enum SpriteName
    {
        /// <summary>Standard list: the arrow pointing down (drawn flipped for up).</summary>
        ARROW = 4150,
        /// <summary>Standard list: the up arrow button (number entries).</summary>
        UI_ARROW = 6205,
        /// <summary>Standard list: the down arrow button.</summary>
        UI_ARROW_DOWN = 6206,
        /// <summary>Standard list: the bubble that fills as a task goes on.</summary>
        Prairie_ParticleExpandingDisc = 6183,
        /// <summary>Expanded list: the confused sparkle over a studying sim; its index is not
        /// given anywhere in the code, so it is left out of the lists (nothing is drawn).</summary>
        Prairie_ParticleConfusion = -1,
        /// <summary>Expanded list: the map icon of a market sale.</summary>
        MapIconSale = 23098,
        /// <summary>Expanded list: the price tag beside a price being set; its index is not given
        /// anywhere in the code, so it is left out of the lists (nothing is drawn).</summary>
        Price_Stickertag = -2,
    }
}

namespace MonoProtoFramework.NewSprites
{
    /// <summary>
    /// The seasons numbered as the game counts them (1 spring to 4 winter); None is any season.
    /// </summary>
    public enum Seasons
    {
        None, Spring, Summer, Autumn, Winter,
    }
}
