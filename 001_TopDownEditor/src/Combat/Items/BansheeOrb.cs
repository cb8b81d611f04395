/*
 * Runs a three-state orb. On its first Update it binds to the character at its node, glides over
 * to hover above that character, and then follows it until that character dies or the 480-frame
 * lifetime ends. HitAway switches it to a heal flight toward the lowest-HP character in the
 * combat's opponent list, other than the protected one. Reaching that target heals it and removes
 * the orb. Both position and height are eased each frame through VectorMath.VelocityMove, and
 * alpha fades over the last 30 frames except during the heal flight.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;

namespace TopDownEditor.Combat.Items
{
    class BansheeOrb : Item
    {
        /// <summary>
        /// Lifetime in Update frames. It also drives the fade, which starts 30 frames earlier (at
        /// frame 450) and reaches zero here.
        /// </summary>
        private const int LIFE = 480;

        /// <summary>
        /// Order matters: Update tests state &lt; KnockToHeal, so the first two states expire with
        /// the lifetime and the heal flight never does.
        /// </summary>
        private enum States
        {
            GoToCharacter,
            Idle,
            KnockToHeal,
        }

        public Character ProtectTarget { get; private set; }

        private States state;

        private Vector2 velocity;
        private Vector2 targetPosition;
        private Character healTarget;

        private float heightVelocity;
        private float targetHeight;

        private int healAmount;

        public BansheeOrb(bool elite) : base(CombatItems.BansheeOrb, 0, 0, false, GroundTypes.Ground, ThrowTypes.Manual, CombatWeaponTypes.None, CollisionZones.Middle)
        {
            Sprite.SetAnimation(SpriteGroup, (elite ? "elitebanshee_orb" : "banshee_orb"), true);
            Sprite.SetOrigin(new Vector2(9f));
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {

        }

        protected override void ResetForPool()
        {
            state = States.GoToCharacter;
            velocity = Vector2.Zero;
            healTarget = null;
            ProtectTarget = null;
            targetHeight = 0f;
            // The orb starts 64 units up, and targetHeight stays 0 until GoToCharacter sets a
            // negative hover height.
            height = 64;
        }

        /// <summary>
        /// Picks the opponent with the smallest NormalizedHP, excluding ProtectTarget; on a tie the
        /// earlier one stays because the comparison is strict. If there is no other opponent,
        /// healTarget stays null and the next Update deactivates the orb.
        /// </summary>
        public void HitAway(int healAmount)
        {
            SoundManager.PlayTracked("Combat_Banshee_Orb_Return", Position);
            state = States.KnockToHeal;
            // Initial sideways push of 24, which VelocityMove then steers toward the heal target.
            velocity = new Vector2(24, 0);
            healTarget = null;
            this.healAmount = healAmount;

            foreach (Character c in Owner.Combat.opponents)
            {
                if (c != ProtectTarget)
                {
                    if (healTarget == null || c.NormalizedHP < healTarget.NormalizedHP)
                    {
                        healTarget = c;
                    }
                }
            }
        }

        protected override void Update()
        {
            // ProtectTarget is null after ResetForPool, so on the first Update the orb binds to
            // whoever is at its node and starts 32 units left of and above the owner. If nobody is
            // there it stays null, and GoToCharacter deactivates it.
            if (ProtectTarget == null)
            {
                ProtectTarget = Node.GetCharacterAtNode();
                Position = Owner.Position + new Vector2(-32, -32);
                targetPosition = Position;
            }

            if (Frames >= LIFE && state < States.KnockToHeal)
            {
                Deactivate();
                return;
            }

            float origSpeed = 0.1f;
            float addAccel = 0;

            switch (state)
            {
                case States.GoToCharacter:
                    if (ProtectTarget == null)
                    {
                        Deactivate();
                        return;
                    }

                    // Hover height scales with the character: a Height of 20 gives -20 * 2 - 32 =
                    // -72.
                    targetHeight = -ProtectTarget.Height * 2 - 32;
                    targetPosition = ProtectTarget.Position + new Vector2(0, 8);

                    // Within 1 unit the orb stops easing, and Idle snaps it onto the character
                    // every frame instead.
                    if (Vector2.Distance(Position, targetPosition) < 1f)
                    {
                        state = States.Idle;
                        velocity = Vector2.Zero;
                    }
                    break;

                case States.Idle:
                    if (ProtectTarget.Dead)
                    {
                        Deactivate();
                        return;
                    }

                    targetHeight = -ProtectTarget.Height * 2 - 32;
                    Position = ProtectTarget.Position + new Vector2(0, 8);
                    break;

                case States.KnockToHeal:
                    if (healTarget == null || healTarget.Dead)
                    {
                        Deactivate();
                        return;
                    }
                    origSpeed = 0.05f;

                    addAccel = 2f;

                    targetPosition = healTarget.Position + new Vector2(0, 8);
                    targetHeight = -healTarget.Height;

                    if (Vector2.Distance(Position, targetPosition) < 8)
                    {
                        SoundManager.PlayTracked("Combat_Banshee_Orb_Heal", Position);
                        // Heals half of the target's Stats.Health, truncated to int (45 gives 22),
                        // and then removes the orb.
                        healTarget.Heal((int)(healTarget.Stats.Health / 2));
                        
                        Deactivate();
                    }
                    break;
            }

            Position = VectorMath.VelocityMove(Position, targetPosition, ref velocity, origSpeed, 1f, float.MaxValue, addAccel);
            height = VectorMath.VelocityMove(height, targetHeight, ref heightVelocity, 0.1f, float.MaxValue, 1.0f);

            // Example: at frame 465, normalize is 15 / 30 = 0.5, which gives 0.4 alpha. Before
            // frame 450 it is clamped to 1.
            float normalize = Math.Min(1f, (LIFE - Frames) / 30f);

            // The heal flight can outlast LIFE, where normalize would go negative, so it is forced
            // fully opaque.
            if (state == States.KnockToHeal)
            {
                normalize = 1f;
            }


            Sprite.Color = Color.White * 0.8f * normalize;
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            return StepOnResults.Continue;
        }
    }
}
