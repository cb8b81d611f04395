namespace TopDownEditor
{
	/// <summary>
	/// Logical combination mode, AND as 0 and OR as 1.
	/// </summary>
	public enum Combine
	{
		AND,
		OR
	}
}
