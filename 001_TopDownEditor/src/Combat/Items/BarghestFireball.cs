/*
 * A lobbed fireball that turns its sprite to face its direction of travel each frame, leaves
 * alternating flame effects behind it, and hits characters it passes over. Landing on one of the
 * three player-side nodes makes it explode with a ring of effects and hit that node. Landing
 * anywhere else lets it sit for two seconds before it is removed. Incoming hits report Hit and
 * change nothing.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;

namespace TopDownEditor.Combat.Items
{
    class BarghestFireball : Item
    {
        private Vector2 lastPosition;
        private float lastKnownHeight;

        public BarghestFireball() : base(CombatItems.BarghestFireball, 156, 8, false, GroundTypes.Ground, ThrowTypes.Lob, CombatWeaponTypes.None, CollisionZones.Middle)
        {

        }

        protected override void ResetForPool()
        {

        }

        protected override void Update()
        {
            speed = 4f;
            ownCollisionRadius = 8 * 4;

            // Angle from the previous frame's raised position to the current one, which is the
            // direction of flight including the arc. lastPosition is then updated for the next
            // frame.
            float angle = VectorMath.AngleBetween(lastPosition, Position + new Vector2(0, -height));

            lastPosition = Position + new Vector2(0, -height);

            Sprite.Rotation = -angle + MathHelper.ToRadians(180);

            Vector2 pos = Position + new Vector2(0, height);

            // Even and odd frames alternate between effect pairs. The opposite sine phases (Frames
            // / 5 versus Frames / -5) swing the two trails to opposite sides, up to 16 units along
            // the flight angle.
            if (Frames % 2 == 0)
            {
                Effect.StartEffect(BaseGame.randgenerator.Next(2) == 0 ? "fireball_medium" : "fireball_large_b", pos + VectorMath.Move(angle, (float)Math.Sin(Frames / 5f) * 8 * 2), NewSprite.Origins.MiddleCenter, layer:DrawLayer.FLYING);
            }
            else
            {
                Effect.StartEffect(BaseGame.randgenerator.Next(2) == 0 ? "fireball_med_b" : "fireball_large", pos + VectorMath.Move(angle, (float)Math.Sin(Frames / -5f) * 8 * 2), NewSprite.Origins.MiddleCenter, layer: DrawLayer.FLYING);
            }

            if (landed)
            {
                // Only a landing on PlayerTop, PlayerMiddle or PlayerBottom explodes; other nodes
                // fall through to the timeout below.
                if (Node.Location == CharacterNode.Locations.PlayerTop || Node.Location == CharacterNode.Locations.PlayerMiddle || Node.Location == CharacterNode.Locations.PlayerBottom)
                {
                    SoundManager.PlayTracked("Combat_Barghest_Fireball_Explode", Position);
                    // A step of 72 degrees places five effects, at 0, 72, 144, 216 and 288
                    // degrees, each 24 units from the centre.
                    for (int i = 0; i < 360; i += 360 / 5)
                    {
                        // lastKnownHeight still holds the height saved at the end of the previous
                        // Update, so it reflects the height before landing. A negative value means
                        // the fireball was above ground, which selects the raised airburst instead
                        // of the ground blast.
                        if (lastKnownHeight < 0)
                        {
                            Effect.StartEffect("bomb_explosion", Position + new Vector2(0, -8 * 3) + VectorMath.Move(MathHelper.ToRadians(i), 8 * 3), NewSprite.Origins.MiddleCenter, layer: DrawLayer.FLYING);
                        }
                        else
                        {
                            Effect.StartEffect("bomb_ground_explosion", Position + VectorMath.Move(MathHelper.ToRadians(i), 8 * 3), NewSprite.Origins.BottomCenter, layer: DrawLayer.FLYING);
                        }
                    }
                    Effect.StartEffect("bomb_explosion", Position + new Vector2(0, -8 * 3), NewSprite.Origins.MiddleCenter, frameLength: 10, layer: DrawLayer.FLYING);
                    Node.Hit(Move, ApplyAbility(), CombatWeaponTypes.Explosion, Owner, this);
                    Deactivate();
                }

                // Fallback removal after two seconds on the ground, which covers landings that did
                // not explode.
                if (FramesLanded > SECOND_SPEED * 2)
                {
                    Deactivate();
                }
            }

            lastKnownHeight = height;
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override void Init()
        {
            SoundManager.PlayTracked("Combat_Barghest_Fireball", Owner.Position);
            Sprite.SetAnimation(SpriteGroup, "barghest_fireball", true);
            Sprite.SetOrigin(new Vector2(50f, 60));

            Sprite.Animation.SetFrame(1, Sprite);
            Sprite.Rotation = 0f; // reset the sprite rotation 
        }

        protected override void ReachDestination()
        {
            // On arrival the fireball registers on the node and its height is zeroed.
            LandOnNode();
            height = 0;
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            // cant fireball over the toad 
            if (CombatBuffManager.CheckMoveEffectFailed(character, CombatMoveType.CroakerToadInTheHole))
            {
                return StepOnResults.Continue;
            }

            // Damage comes from ApplyAbility, with no attacking character or item passed.
            character.Hit(Move, ApplyAbility(), CombatWeaponTypes.None, null, null, HitKnockbacks.Normal, 0f, 1.0f, false, true);

            return StepOnResults.Continue;
        }

        /// <summary>
        /// Any incoming hit reports Hit without calling the base handling, so the fireball keeps
        /// flying.
        /// </summary>
        public override CombatHitTypes Hit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal, float hitPitch = 0, float knockbackMultiplier = 0, bool ignoreDistance = false, bool hitStop = true)
        {
            return CombatHitTypes.Hit;
        }
    }
}
