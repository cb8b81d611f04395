/*
 * A permanent, non-debuff GoddessLootLoseStars buff that holds an Amount, 1 by default, and
 * overrides no base checks.
 */
namespace TopDownEditor.Combat
{
	class CombatBuffGoddessLootLoseStars: CombatBuffEffect
	{
		public int Amount;

		public CombatBuffGoddessLootLoseStars(Character character, int amount = 1)
			: base(character, CombatBuffType.GoddessLootLoseStars)
		{
			this.Amount = amount;
			this.IsPermanent = true;
			this.IsDebuff = false;
		}
	}
}
