/*
 * A permanent, non-debuff AbysstoneCharm buff that only holds a BuffAmount and overrides none of
 * the base checks.
 */
namespace TopDownEditor.Combat
{
	class CombatBuffAbysstoneCharm: CombatBuffEffect
	{
		public float BuffAmount;

		public CombatBuffAbysstoneCharm(Character character, float buffAmount)
			: base(character, CombatBuffType.AbysstoneCharm)
		{
			this.IsPermanent = true;
			this.IsDebuff = false;
			this.BuffAmount = buffAmount;
		}
	}
}
