namespace TopDownEditor
{
	/// <summary>
	/// Species IDs set explicitly, not sequential and not in declared order, with Unknown as -1.
	/// Casting an unlisted ID gives an unnamed value rather than failing, so Enum.IsDefined is
	/// needed to check it.
	/// </summary>
	public enum AnimalSpecies
	{
		OrangeCat = 2,
		BlackCat = 71,
		GreyCat = 73,
		WhiteCat = 72,
		Dog = 1,
		ElderDog = 227,
		PuppyDog = 226,
		BrownPig = 4,
		BluePig = 25,
		PinkPig = 3,
		WhitePig = 5,
		Pug = 116,
		Bumpa = 149,
		Ram = 141,
		Ewe = 142,
		Lamb = 143,
		Owl = 235,
		cat_black_kitten = 412,
		cat_black_old = 413,
		cat_grey_kitten = 414,
		cat_grey_old = 415,
		cat_orange_kitten = 419,
		cat_orange_old = 418,
		cat_white_kitten = 416,
		cat_white_old = 417,
		chicklet = 428,
		chicken_old = 429,
		pig_brown_baby = 425,
		pig_brown_old = 420,
		pig_blue_baby = 426,
		pig_blue_old = 421,
		pig_pink_baby = 424,
		pig_pink_old = 422,
		pig_white_baby = 427,
		pig_white_old = 423,
		puppy_pug = 430,
		pug_old = 431,
		Unknown = -1
	}
}
