namespace TopDownEditor
{
    /// <summary>
    /// WhiteZone draws one button per value below MAX, cast from an int. Saved data may depend on
    /// the order, so append new states before MAX.
    /// </summary>
    public enum AnimationState
    {
        UP_IDLE,
        DOWN_IDLE,
        LEFT_IDLE,
        RIGHT_IDLE,

        UP_WALK,
        DOWN_WALK,
        LEFT_WALK,
        RIGHT_WALK,

        UP_RUN,
        DOWN_RUN,
        LEFT_RUN,
        RIGHT_RUN,

        SLEEP,

        LEFT_EXCITED,
        INFLATE,
        MILK_COW,

        RIDE_LEFT,
        RIDE_RIGHT,
        RIDE_DOWN,
        RIDE_UP,

        BREATH_IDLE,
        LEFT_BARK,
        RIGHT_BARK,
        RIGHT_EXCITED,

        MAX
    };
}
