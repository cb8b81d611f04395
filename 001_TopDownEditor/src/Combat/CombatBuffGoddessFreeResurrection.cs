/*
 * A permanent, non-debuff GoddessFreeResurrection buff with no fields and no overridden checks.
 */
namespace TopDownEditor.Combat
{
	class CombatBuffGoddessFreeResurrection: CombatBuffEffect
	{
		public CombatBuffGoddessFreeResurrection(Character character)
			: base(character, CombatBuffType.GoddessFreeResurrection)
		{
			this.IsPermanent = true;
			this.IsDebuff = false;
		}
	}
}
