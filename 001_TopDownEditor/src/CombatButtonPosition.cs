/*
 * Lists four button positions and None, which is last with value four.
 */
namespace TopDownEditor
{
	public enum CombatButtonPosition
	{
		APos,
		XPos,
		YPos,
		BPos,
		None
	}
}
