/*
 * Identifies each kind of combat participant, from the player and pets to every enemy and its
 * elite form, plus the All value.
 */
namespace TopDownEditor.Combat
{
    public enum CombatEntityType
    {
        All = -1,
        /// <summary>
        /// All is set to -1, so numbering continues from it: Player is 0, Pet 1, Hob 2, and so on.
        /// </summary>
        Player,
        Pet, // Space cat etc
        Hob,
        Lob,
        Nob,
        Nymph,
        ForestHag,
        ForestHagTurret,
        FireStatue,
        SimonSaysMushroom,
        PrizeJar,
        Dummy, //Used for training battles, punishing time waster!
        RangedTarget,
        Croaker,
        WaterHag,
        Spriggan,
        SprigganBig,
        Fachen,
        GreaterNob,
        Barghest,
        NightHag,
        Ogyr,
        Remnant,
        Banshee,
        Jabberwocky,
        EliteForestHag,
        EliteWaterHag,
        EliteNightHag,
        EliteFachen,
        EliteOgyr,
        EliteBanshee,
        NobElite
    }
}
