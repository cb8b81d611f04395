/*
 * Lists fairweather item identifiers, valued 0 for Clock through 22 for ChemistrySet, and
 * fairweather states with NONE as the zero default. No member has an explicit value, so inserting
 * one shifts every later number.
 */
namespace TopDownEditor
{
    public enum FairweatherItemID
    {
        Clock,
        GluttonTrough,
        WoodenKey,
        HomeSweetHome,
        ForgetMeSeeds,
        Mirror,
        WatermanReminder,
        ForgivenessVase,
        JudithCharm,
        Turdis,
        Terrarium,
        Calmonica,
        FogHorn,
        Snowglobe,
        WutherRing,
        HiyaSyntheticBucket,
        Bugpass,
        InspectGadget,
        SeedReplicatron,
        WasteNot,
        DivineDiviner,
        MachineTool,
        ChemistrySet,
    }

    public enum FairweatherState
    {
        NONE,
        END_OF_YEAR,
        SUCCESSOR,
        SUCCESSOR_UPROOT,
        TREE_COLLAPSE
    }
}
