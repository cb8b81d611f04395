namespace TopDownEditor
{
	/// <summary>
	/// Whether an item check matches by item ID or by item filter.
	/// </summary>
	public enum CheckItemType
	{
		ItemID,
		ItemFilter
	}
}
