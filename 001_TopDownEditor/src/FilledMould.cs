/*
 * Holds one filled mould: its mould and ore IDs (both start at -1), a name, ore quality, a
 * hammered-target count, durability and flexibility.
 */
namespace TopDownEditor
{
    public class FilledMould
    {
        public int MouldID = -1;
        public int OreID = -1;
        public string Name = "";
        public int OreQuality = 1;
        public int HammeredTargets = 0;

        internal bool NeedsSharpening()
        {
            return MouldID == 179 || MouldID == 171;
        }

        public int durability, flexibility;
    }
}
