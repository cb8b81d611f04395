namespace TopDownEditor
{
                             // it's a safe way to cast back and forth to ints
    public enum AnimPlayingState
    {
        PLAY,
        PAUSE
    };
}
