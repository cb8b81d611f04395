namespace TopDownEditor
{
	/// <summary>
	/// Named ailment IDs from 1. Unassigned members follow the previous one, so Burn is 2,
	/// Damp_Spirits 18 and Pixellation 21.
	/// </summary>
	public enum AilmentIDLookup
	{
		Food_Poisoning = 1,
		Burn,
		Body_Odor,
		Apathy = 4,
		Melancholy,
		Strained,
		Charmless,
		Wound,
		Night_Terrors,
		Constipation,
		Fracture,
		Possessed,
		Silenced,
		Monster_Gash,
		Bee_Hair,
		Curse_Trumpeting,
		Bucolic_Plague,
		Damp_Spirits,
		Bubble_Bobblehat = 20,
		Pixellation,
		Goosedbumps,
		Swollen_Melancholy
	}
}
