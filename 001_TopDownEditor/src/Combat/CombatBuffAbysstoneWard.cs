/*
 * A permanent, non-debuff AbysstoneWard buff whose BuffAmount applies as a damage reduction
 * against one move type only.
 */
namespace TopDownEditor.Combat
{
	class CombatBuffAbysstoneWard: CombatBuffEffect
	{
		public float BuffAmount;

		public CombatBuffAbysstoneWard(Character character, float buffAmount)
			: base(character, CombatBuffType.AbysstoneWard)
		{
			this.IsPermanent = true;
			this.IsDebuff = false;
			this.BuffAmount = buffAmount;
		}

		/// <summary>
		/// Returns BuffAmount when the move is JabberwockyBelch and null for every other move type.
		/// </summary>
		public override float? CheckDamageReduction(Combat combat, Character damageSource, CombatMoveData move)
		{
			if (move.MoveType == CombatMoveType.JabberwockyBelch)
			{
				return BuffAmount;
			}
			return null;
		}
	}
}
