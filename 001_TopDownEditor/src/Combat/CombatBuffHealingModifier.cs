/*
 * A buff with a caller-chosen type and lifetime that turns a whole-number percentage into a
 * healing multiplier.
 */
namespace TopDownEditor.Combat
{
	class CombatBuffHealingModifier: CombatBuffEffect
	{
		public int BuffAmount;

		public CombatBuffHealingModifier(Character character, CombatBuffType buffType, int buffAmount, bool isPermanent, float duration)
			: base(character, buffType)
		{
			this.IsPermanent = isPermanent;
			this.Duration = duration;
			this.IsDebuff = false;
			this.BuffAmount = buffAmount;
		}

		public override float GetHealingModifier()
		{
			// Dividing by 100f keeps the int from truncating: 25 gives 1.25, -40 gives 0.6 and 0
			// gives 1.
			return 1f + BuffAmount / 100f;
		}
	}
}
