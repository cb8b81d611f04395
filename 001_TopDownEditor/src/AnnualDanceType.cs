namespace TopDownEditor
{
	/// <summary>
	/// Annual dance kinds, implicit values 0 to 3 in declared order.
	/// </summary>
	public enum AnnualDanceType
	{
		Blossom,
		Maypole,
		Samain,
		Fel
	}
}
