/*
 * Fog levels from None, the default 0, to Thick at 2.
 */
namespace TopDownEditor.Weather
{
    public enum FogType
    {
        None,
        Normal,
        Thick
    }
}
