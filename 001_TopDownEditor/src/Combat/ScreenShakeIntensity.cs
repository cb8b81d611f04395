namespace TopDownEditor.Combat
{
    /// <summary>
    /// As a number for individual node movement compared to random node quadrants
    /// </summary>
    public enum ScreenShakeIntensity
    {
        /// <summary>
        /// Each value is the per-node movement amount, so Heavy moves nodes three times as far as
        /// Light.
        /// </summary>
        Light = 2,
        Medium = 4,
        Heavy = 6
    }
}
