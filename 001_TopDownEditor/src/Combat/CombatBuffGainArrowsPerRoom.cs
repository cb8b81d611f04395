/*
 * A permanent, non-debuff GoddessArrowsPerRoom buff that holds an Amount, 1 by default, and
 * overrides no base checks.
 */
namespace TopDownEditor.Combat
{
	class CombatBuffGainArrowsPerRoom: CombatBuffEffect
	{
		public int Amount;

		public CombatBuffGainArrowsPerRoom(Character character, int amount = 1)
			: base(character, CombatBuffType.GoddessArrowsPerRoom)
		{
			this.Amount = amount;
			this.IsPermanent = true;
			this.IsDebuff = false;
		}
	}
}
