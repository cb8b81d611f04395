/*
 * Lists the six fishing phases, from Neutral through Recovery.
 */
namespace TopDownEditor
{
    public enum FishingPhase
    {
        Neutral,
        Casting,
        Waiting,
        Hooked,
        Reeling,
		Recovery
    };
}
