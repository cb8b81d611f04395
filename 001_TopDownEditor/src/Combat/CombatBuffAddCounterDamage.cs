/*
 * A buff with a caller-chosen type and lifetime that reports a fixed extra counter damage through
 * AddCounterDamage.
 */
using System;

namespace TopDownEditor.Combat
{
	class CombatBuffAddCounterDamage: CombatBuffEffect
	{
		public int Damage;

		public CombatBuffAddCounterDamage(Character character, CombatBuffType buffType,  int damage, bool isPermanent, float duration)
			: base(character, buffType)
		{
			// Duration is stored even when isPermanent is true.
			this.IsPermanent = isPermanent;
			this.Duration = duration;
			this.IsDebuff = false;
			this.Damage = damage;
		}

		public override Int32 AddCounterDamage()
		{
			return Damage;
		}
	}
}
