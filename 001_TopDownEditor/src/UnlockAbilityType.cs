/*
 * Names the two abilities that can be unlocked, CAT_BUYING as 0 and SIBLINGRPS as 1.
 */
namespace TopDownEditor
{

	//-----------------------------------------------------------------------
	//-----------------------------------------------------------------------
	public enum UnlockAbilityType
	{
		CAT_BUYING,
		SIBLINGRPS,
	}
}
