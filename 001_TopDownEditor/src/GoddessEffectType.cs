/*
 * Lists four goddess effect kinds with explicit values zero to three.
 */
namespace TopDownEditor
{
	public enum GoddessEffectType
	{
		Boon = 0,
		Jinx = 1,
		Curse = 2,
		Blessing = 3,
	}
}
