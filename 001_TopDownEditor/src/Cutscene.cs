/*
 * Names cutscenes by fixed numbers, plus a set of screen effects and two modes for applying them.
 */
namespace TopDownEditor
{
    /// <summary>
    /// Each value is set explicitly, so declaration order does not match numeric order. For
    /// example, Funeral is 4 but is listed after FlowerShow at 12. No member has the value 15.
    /// </summary>
    public enum CutsceneID
    {
        CookingFayre = 0,
        Day1FW = 1,
        Day1Pott = 2,
        Day1Questions = 3,
        FishingCompetition = 11,
        FlowerShow = 12,
        Funeral = 4,
        FWIntro = 5,
        GrandmasterIntro = 16,
        KynseedPlanting = 6,
        SiblingMeetup = 7,
        SummertideYear1 = 8,
        TombOpen = 14,
        VegetableShow = 13,
        Wedding = 9,
        WFIntro = 10,
        StonecrownJW = 17,
        AdoptionInFarm = 20,
        AdoptionInLevel = 19,
        JabberEncounter = 18,
        FWIntoTree = 21,
        GrandmasterScene = 22,
        UnwellCleansing = 23,
        DDLSafePassage = 24,
        Day9Dream = 25,
        UnwellOutro = 26,
        JWPoppyhill = 27,
        JWWillowdown = 28,
        FrogShrineOpen = 29,
        SummertideRepeat = 30,
        GrandmastersJW = 31,
        PostTombJW = 32,
        JWCandlewychVillage = 33,
        JWDruida = 34,
        JWNaida = 35,
        JWNorthGate = 36,
        JWRivermoor = 37,
        SiblingOutsideTomb = 38,
        NPCFuneralOutlane = 39,
        NPCFuneralBurialGrounds = 40,
        NPCFuneralFestfield = 41,
        Day1PottWalk = 42,
        NorthGateOpen = 43,
        FrogmarshOpen = 44,

        /// <summary>
        /// -1 lies below every other value. CookingFayre holds 0, so a default-initialised
        /// CutsceneID is CookingFayre, not InvalidCutscene.
        /// </summary>
        InvalidCutscene = -1
    }

    /// <summary>
    /// Effects are numbered from Black at 0 to LightningFlash at 5.
    /// </summary>
    public enum CutsceneScreenEffect
    {
        Black,
        White,
        VineHands,
        SunBeam,
        InstantStorm,
        LightningFlash,
    }

    /// <summary>
    /// Linear is 0, so it is the mode a default value takes.
    /// </summary>
    public enum CutsceneScreenEffectMode
    {
        Linear,
        Smooth,
    }
}
