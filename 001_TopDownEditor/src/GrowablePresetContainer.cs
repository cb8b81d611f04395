/*
 * Pairs a growable preset with an integer list index.
 */
namespace TopDownEditor
{
    internal class GrowablePresetContainer
    {
        public GrowablePreset preset;
        public int listID;

        public GrowablePresetContainer(GrowablePreset growablePreset, int idx)
        {
            this.preset = growablePreset;
            this.listID = idx;
        }
    }
}
