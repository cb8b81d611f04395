namespace TopDownEditor
{
    /// <summary>
    /// Opinion kinds.
    /// </summary>
    public enum OpinionType
    {
        HAPPY,
        SAD,
        ANGRY,
        FOLLOW
    };
}
