namespace TopDownEditor
{
	/// <summary>
	/// Challenge kinds numbered 0 to 15 by declaration order, PigPopper first.
	/// </summary>
	public enum ChallengeType
	{
		PigPopper,
		MonsterSlayer,
		GoodLover,
		BadLover,
		WeddingMad,
		AnimalLover,
		Generous,
		Gardener,
		StatueSmasher,
		AnimalRace,
		Fisherman,
		GrassCutter,
		PotionMixer,
		Salesman,
		Crafter,
		Chef
	}
}
