/*
 * A buff with a caller-chosen type and lifetime that reports a fixed number of extra parry frames
 * through AddParryFrames.
 */
using System;

namespace TopDownEditor.Combat
{
	class CombatBuffAddParryFrames: CombatBuffEffect
	{
		public int ParryFrames;

		public CombatBuffAddParryFrames(Character character, CombatBuffType buffType,  int parryFrames, bool isPermanent, float duration)
			: base(character, buffType)
		{
			this.IsPermanent = isPermanent;
			this.Duration = duration;
			this.IsDebuff = false;
			this.ParryFrames = parryFrames;
		}

		/// <summary>
		/// Returns the stored ParryFrames on every call.
		/// </summary>
		public override Int32 AddParryFrames()
		{
			return ParryFrames;
		}
	}
}
