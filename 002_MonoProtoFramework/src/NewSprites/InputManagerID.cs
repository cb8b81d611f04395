namespace MonoProtoFramework
{
    /// <summary>
    /// The ids screens give their key actions in BaseGame.inputManager, so that each can remove
    /// its own (RemoveAllKeyActionsForID) without touching the others'. Numbered clear of the
    /// plain numbers screens use.
    /// </summary>
    public static class InputManagerID
    {
        public const int ID10_UIScreen = 10;
        public const int UI_GENERIC = 20;
        public const int UIPREP_BOX = 21;
        public const int RACING = 22;
        public const int RIGHT_STICK = 23;
    }
}
