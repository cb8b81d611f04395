namespace TopDownEditor
{
	/// <summary>
	/// Four body variant codes, values 0 to 3 in declared order.
	/// </summary>
	public enum BodyVariant
	{
		KM,
		KF,
		AM,
		AF
	}
}
