/*
 * FaeHome is the only member and is set to 1, so the value 0 matches no member.
 */
namespace TopDownEditor
{
    public enum InterestPointCustomDataType
    {
        FaeHome = 1,
    }
}
