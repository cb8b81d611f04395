namespace TopDownEditor
{


	//-----------------------------------------------------------------------
	// SKILL STUFF
	//-----------------------------------------------------------------------
	public enum SkillTreeType
	{
		/// <summary>
		/// Values follow position; reordering changes which skill tree a stored number selects.
		/// </summary>
		GARDEN,
		FISHING,
		MELEE,
		COOKING,
		RANGED,
		EXPLORE,
		BARD,
		NATURE
	}

	public enum SkillID
	{
		/// <summary>
		/// Values follow position; add new skills at the end so stored skill numbers keep their
		/// meaning.
		/// </summary>
		Hook_Item,            // get stuff from the bottom of the pools  
		Parry,
		Fish_Eye,
		Fish_Food,            // global animal yield bonus  
		Angling_Map,
		Accurate_Aim,
		Land_Radius,
		Ripple_Radius,
		Codswallop,           // you don't have to use the food if you've got this one
		Hardy,
		Reproduce,
		Hydrate,
		Tasty,
		Quick_Grow,
		Never_Rot,
		Bounty,
		Supersweet,
		Jamboree,
		Pie2,
		Culinary_Magic,
		Tri_Combo,
		Extra_Pet,
		Syphon,               // increase amount of power gained from the statuettes 
		Goddess_Power,            // +1 power for every statue you have > 6
		Second_Wind,
		Boundless,
		Hammerfall,
		Strongarm,
		Scavenge,             // bonus item when killing monsters  
		Finisher,
		ReflectingArrow,
		SplitArrow,
		Headshot,             // bullseye - higher crit chance
		ElementalMate,
		Moonrise,
		Brassfinder,          // gives bonus coins when picking or mining
		Jarfinder,
		MiningExpert,
		HappyCamper,          // regen full hp when resting near faerie beacon
		KnockerFriend,
		Duggernaut,           // dig faster
		Knockerworkers,
		NaturesBounty,
		DoughNut,
		CherryOnTop,
		RodsStewArt,
		JoinTheClub
	}

}
