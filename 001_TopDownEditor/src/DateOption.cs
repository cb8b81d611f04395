/*
 * Date activities; NONE is listed last and has the value 5, so a default DateOption is COOK_MEAL.
 */
namespace TopDownEditor
{
    public enum DateOption
    {
        COOK_MEAL,
        VISIT_PLACE,
        GO_TO_SHOW,
        GET_GIFT,
        PLAY_MUSIC,
        NONE
    }
}
