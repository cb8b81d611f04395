/*
 * A permanent HyaliteCharm buff that blocks a projectile on a random roll, with BuffAmount as the
 * percentage threshold.
 */
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor.Combat
{
	class CombatBuffHyaliteCharm: CombatBuffEffect
	{
		public int BuffAmount;
		public List<CombatEntityType> CoveredTypes = new List<CombatEntityType> { CombatEntityType.Hob, CombatEntityType.Lob, CombatEntityType.Nob };

		public CombatBuffHyaliteCharm(Character character, int buffAmount)
			: base(character, CombatBuffType.HyaliteCharm)
		{
			this.IsPermanent = true;
			this.IsDebuff = false;
			this.BuffAmount = buffAmount;
		}

		public override bool CheckBlockProjectile()
		{
			// Next(0, 100) yields 0 to 99 and the test is inclusive, so a BuffAmount of 25 passes
			// on 26 of 100 rolls.
			return BaseGame.randgenerator.Next(0, 100) <= BuffAmount;
		}
	}
}
