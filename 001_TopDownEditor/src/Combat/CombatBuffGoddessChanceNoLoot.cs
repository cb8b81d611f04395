/*
 * A permanent, non-debuff GoddessChanceNoLoot buff that only stores a Chance value and overrides
 * no base checks.
 */
namespace TopDownEditor.Combat
{
	class CombatBuffGoddessChanceNoLoot: CombatBuffEffect
	{
		public int Chance;

		public CombatBuffGoddessChanceNoLoot(Character character, int chance)
			: base(character, CombatBuffType.GoddessChanceNoLoot)
		{
			this.Chance = chance;
			this.IsPermanent = true;
			this.IsDebuff = false;
		}
	}
}
