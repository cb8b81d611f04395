/*
 * A permanent, non-debuff GoddessRecoverUsedItem buff that only stores a Chance value and
 * overrides no base checks.
 */
namespace TopDownEditor.Combat
{
	class CombatBuffGoddessRecoverUsedItem: CombatBuffEffect
	{
		public int Chance;

		public CombatBuffGoddessRecoverUsedItem(Character character, int chance)
			: base(character, CombatBuffType.GoddessRecoverUsedItem)
		{
			this.Chance = chance;
			this.IsPermanent = true;
			this.IsDebuff = false;
		}
	}
}
