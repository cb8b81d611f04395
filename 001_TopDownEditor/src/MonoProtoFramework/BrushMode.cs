namespace MonoProtoFramework
{
	/// <summary>
	/// Brush operating modes, numbered 0 to 5 in declared order.
	/// </summary>
	public enum BrushMode
	{
		ADD,
		REPLACE,
		REMOVE_CURRENT,
		REMOVE_ANY,
		RESET_SIZE,
		LAYER
	}
}
