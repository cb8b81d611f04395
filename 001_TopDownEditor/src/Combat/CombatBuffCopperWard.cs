/*
 * A permanent, non-debuff CopperWard buff whose BuffAmount applies as a damage reduction against
 * one move type only.
 */
namespace TopDownEditor.Combat
{
	class CombatBuffCopperWard: CombatBuffEffect
	{
		public float BuffAmount;

		public CombatBuffCopperWard(Character character, float buffAmount)
			: base(character, CombatBuffType.CopperWard)
		{
			this.IsPermanent = true;
			this.IsDebuff = false;
			this.BuffAmount = buffAmount;
		}

		/// <summary>
		/// Returns BuffAmount when the move is BansheeSoulShatterScream and null for every other
		/// move type.
		/// </summary>
		public override float? CheckDamageReduction(Combat combat, Character damageSource, CombatMoveData move)
		{
			if (move.MoveType == CombatMoveType.BansheeSoulShatterScream)
			{
				return BuffAmount;
			}
			return null;
		}
	}
}
