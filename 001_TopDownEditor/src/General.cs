/*
 * Gathers small standalone enumerations for work markers, a sprite lookup, spawn places, travel
 * methods and value comparisons.
 */
namespace TopDownEditor
{


    public enum WorkMarkerType
    {
        General,
        WorkCounter,     // work counter
        MilkCow,    // milk cow
    }

    public enum SpriteLookup
    {
        /// <summary>
        /// Digspot is the only member with an explicit value, so casting 362 to SpriteLookup yields
        /// Digspot.
        /// </summary>
        Digspot = 362,
    }

    public enum SpawnCircumstance
    {
        Any,    // anywhere
        BeeHive,  // bee hive
        Pond,     // pond
        Pool,   // pool
        River,	// river
        Waterfall   // waterfall
    }

    public enum TransportMethod
    {
        GoddessTeleport,
        Rootway,
        Outhouse,
        Walk
    }

    public enum ValueComparison
    {
        Equal_To,
        Greater_Than,
        Greater_Or_Equal_To,
        Less_Than,
        Less_Or_Equal_To,
        Not_Equal_To
    }

}
