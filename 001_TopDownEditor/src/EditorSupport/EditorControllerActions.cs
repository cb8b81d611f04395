namespace TopDownEditor
{
    /// <summary>
    /// Binding IDs under which the editor panels register their key actions.
    /// </summary>
    public enum EditorControllerActions
    {
        StartOnlyButton,
    }
}
