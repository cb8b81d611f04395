namespace TopDownEditor
{
	/// <summary>
	/// Box content kinds, numbered 0 to 3 in declared order.
	/// </summary>
	public enum BoxContentType
	{
		BRASS,
		ITEMS,
		TOOLXP,
		LOOTTABLERECIPE
	}
}
