namespace TopDownEditor.Combat
{
    /// <summary>
    /// Value has meaning, do not insert new values into the middle of the enum
    /// </summary>
    public enum CombatMoveType
    {
        /// <summary>
        /// Invalid is 0, so a default or unset move reads as Invalid. New moves must be added after
        /// JabberwockyDarkClouds so existing stored values are not shifted.
        /// </summary>
        Invalid,
        HobKnifeStrike,
        HobFlurry, //Shield bash combo w/ knockback melee attack, meant to destroy shields so that knife strikes can hit the player behind it
        HobBombNode, //Player drops a bomb that will explode or be kneed by a hob
        HobGloryCharge, //Run back and forth until its stagger points break, move should be disabled after the first turn
        LobDrainingPhial,
        LobStonesThrow,
        LobPoisonNode,
        LobStaminaUpAllies,
        NobBigChopper,
        NobBoomeraxe,
        NobBombNode,
        NobRally,
        NymphSting,
        NymphFlameSlash,
        NymphStickyBlob,
        NymphHivemind,
        ForestHagThornySmash,
        ForestHagCreepingVines,
        ForestHagVineNode,
        ForestHagTurretPlant,
        ForestHagTurretShot,
        FireStatueRedShot, //Gentle nudge on player tile set
        FireStatueBlueShot,
        CroakerTongueTwister,
        CroakerFrogMarch,
        CroakerToadInTheHole,
        CroakerFrogChorus,
        WaterHagWetSlash, //Hand of death attack type with normal hit animation
        WaterHagHandOfDeath, //Hand of death attack
        WaterHagLotteryTricket, //Hand of Death Node
        WaterHagRaindropDead,
        SprigganSpikeMulligan,
        SprigganStunningBowl,
        SprigganBristle,
        SprigganSpringStrike,
        FachenClubSandwich,
        FachenStraightMaceFlush,
        FachenFlatFlooted,
        FachenSpringBunion,
        GreaterNobBigChop,
        GreaterNobBoomeraxe,
        GreaterNobRallyingRoar,
        GreaterNobBerzerkBellow,
        BarghestSnap,
        BarghestSnappySnap,
        BarghestBurningBark,
        BarghestHowlsMovingAssault,
        NightHagFlashOfLight,
        NightHagMeatyOreSmash,
        NightHagRaiseTheDead,
        NightHagLanternOfProtection,
        OgyrBatMan,
        OgyrBatARock,
        OgyrStonewall,
        OgyrSendInTheHounds,
        RemnantThreeKnifeTrick,
        RemnantHewGrant,
        RemnantDamnOCles,
        RemnantGripOfFear,
        BansheeIScreamClones,
        BansheeSoulShatterScream,
        BansheeCircleOfTerror,
        BansheeGuardianSpirit,
        JabberwockyBelch,
        JabberwockyJabberjaw,
        JabberwockyDarkTornado,
        JabberwockyDarkClouds
    }
}
