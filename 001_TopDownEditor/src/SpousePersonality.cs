/*
 * Declares a sim personality that adds nothing to the base personality's behaviour.
 */
namespace TopDownEditor
{
    public class SpousePersonality : SimPersonality
    {

    }
}
