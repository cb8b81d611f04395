namespace TopDownEditor
{
	/// <summary>
	/// Annual competition kinds, implicit values 0 to 3 in declared order.
	/// </summary>
	public enum AnnualCompetitionType
	{
		BakeOff,
		FlowerShow,
		FishingComp,
		VegetableShow
	}
}
