/*
 * Lists character animation states. Idle, walk and run come in groups of four, ordered up, down,
 * left, right. MAX is last, so its int value is the count of states, and the white zone's button
 * list casts every int below MAX back to a state.
 */
namespace TopDownEditor
{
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

        UP_BARK, DOWN_BARK,
        HOLD_UP, HOLD_DOWN, HOLD_LEFT, HOLD_RIGHT,
        WALK_HOLD_UP, WALK_HOLD_DOWN, WALK_HOLD_LEFT, WALK_HOLD_RIGHT,
        RUN_HOLD_UP, RUN_HOLD_DOWN, RUN_HOLD_LEFT, RUN_HOLD_RIGHT,
        SLEEPING_IN_BED_VERT,
        FISH_UP, FISH_DOWN,
        SWORD_IDLE_RIGHT, SWORD_SWEEP_RIGHT, BLOCK_RIGHT, SLING_RIGHT,

        MAX
    };
}
