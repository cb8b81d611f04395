namespace TopDownEditor
{


    /// <summary>
    /// Contains the types for each row in the timeline
    /// </summary>
    public enum TimelineRowType
    {
        /// <summary>
        /// Each timeline row has one of these types; TEXT_PROMPT is the default value 0.
        /// </summary>
        TEXT_PROMPT,
        TEXT_DYNAMIC,
        CAMERA,
        SFX,
        MUSIC,
        CHARACTER,
        SCREEN_EFFECT,
        PROP,
        WEATHER
    }

}
