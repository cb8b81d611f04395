/*
 * Lists what a combat node holds; Empty is zero, the default.
 */
namespace TopDownEditor
{
	public enum CombatNodeContent
	{
		Empty,
		Vine,
		Stamina,
		Trap
	}
}
