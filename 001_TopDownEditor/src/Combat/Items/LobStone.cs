/*
 * A blunt stone thrown on a ThrowPast path, with an arc peak of 16, 18 pixels per frame and a
 * trail, whose arrival hit plays impact sounds.
 */
using MonoProtoFramework;

namespace TopDownEditor.Combat.Items
{
	internal class LobStone : Item
	{
		public LobStone() : base(CombatItems.LobStone, 16, 18, true, GroundTypes.None, ThrowTypes.ThrowPast, CombatWeaponTypes.Blunt)
		{
		}

		protected override void ResetForPool() { }
		protected override void Update() { }
		public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
		{
			switch (animation)
			{
				case Animations.Idle: Sprite.SetAnimation(SpriteGroup, "stone_lob_idle", loop); break;
				case Animations.Throw: Sprite.SetAnimation(SpriteGroup, "stone_lob_throw", loop); break;
				case Animations.Thrown: Sprite.SetAnimation(SpriteGroup, "stone_thrown", loop); break;
			}
			if (frame != null)
			{
				Sprite.SetAnimationFrame(frame.Value);
			}
		}


		/// <summary>
		/// Hits with weapon type None rather than the Blunt type given to the base; a parry plays
		/// the hit sound and reflects the stone, a hit or block plays two sounds and deactivates
		/// it, and any other result leaves it flying.
		/// </summary>
		protected override void ReachDestination()
		{
			// Try hit
			Character hitChar = Node.GetCharacterAtNode(true);
			if (hitChar != null)
			{
				CombatHitTypes value = hitChar.Hit(Move, ApplyAbility(), CombatWeaponTypes.None, null, this, HitKnockbacks.Normal, 0f, 1f, false, true);
				switch (value)
				{
					case CombatHitTypes.Parry:
						SoundManager.PlaySound("Combat_Lob_Stone_Hit", 1f, 1f);
						Reflect(Node.GetCharacterAtNode(true)); break;
					case CombatHitTypes.Hit:
					case CombatHitTypes.Block:
						SoundManager.PlaySound("Combat_Hit", 0.5f, 0f);
						SoundManager.PlaySound("Combat_Lob_Stone_Hit", 1f, 0f);
						Deactivate();
						break;
				}
			}
		}
	}
}
