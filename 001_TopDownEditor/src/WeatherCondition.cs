/*
 * Three weather states, with Sun as 0 and the default value.
 */
namespace TopDownEditor
{

    public enum WeatherCondition
    {
        Sun,
        Rain,
        Snow
    }

}
