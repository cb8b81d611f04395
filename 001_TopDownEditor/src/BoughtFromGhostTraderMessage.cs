namespace TopDownEditor
{
    /// <summary>
    /// Sent when the player buys from the ghost trader; it carries nothing else.
    /// </summary>
    public struct BoughtFromGhostTraderMessage
    {
    }
}
