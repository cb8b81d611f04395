/*
 * Flies a fire statue ball sideways, away from the x = 640 line, with a flickering light around
 * it, and resolves a hit on the character at its node when it reaches its destination. Update
 * moves the ball and grows lightSize, and DrawChild turns that size into a light rectangle.
 * ReachDestination then lets the ball fly on, explodes it, or reflects it back when a blue shot is
 * parried.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.Items
{
    /// <summary>
    /// Spawned by fire statue attack ball ability.
    /// </summary>
    class FireStatueBall : Item
    {
        private float lightSize;
        private float lightSizeOffset;
        private bool passedPlayer;
        /// <summary>
        /// Set when a parried blue shot is reflected; Explode reads it to mirror the hit effect.
        /// </summary>
        private bool reflected;

        /// <summary>
        /// Spawn with Combat_FireStatue_Explode SFX
        /// </summary>
        public FireStatueBall() : base(CombatItems.FireStatueBall, 0, 4, false, GroundTypes.None, ThrowTypes.Fly, CombatWeaponTypes.Fire, CollisionZones.Middle)
        {
            Sprite.SetAnimation(SpriteGroup, "firestatueball", true);
            Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
            // Update overwrites this with 64 on every frame.
            ownCollisionRadius = 32;
        }

        /// <summary>
        /// Enables or disables blue statue mode.
        /// </summary>
        public void IsBlue(bool isBlue)
        {
            Sprite.SetAnimation(SpriteGroup, isBlue ? "firestatueball_blue" : "firestatueball", true);
        }

        protected override void ResetForPool()
        {
            lightSize = 0;
            reflected = false;
            passedPlayer = false;
        }

        protected override void Update()
        {
            ownCollisionRadius = 64;
            height = -64;
            //Horizontal movement
            if (Node.BasePosition.X < 640)
            {
                Position += new Vector2(-speed, 0);
                Sprite.SpriteEffect = SpriteEffects.None;
            }
            else
            {
                Position += new Vector2(speed, 0);
                Sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
            }
            // Grows by 0.25 per frame up to a cap of 3, so the light reaches full size in 12
            // frames. This line also clamps the +2 that ReachDestination adds back down to 3.
            lightSize = Math.Min(3, lightSize + 0.25f);

            //Constant flickering
            if (BaseGame.UpdateFrames % 3 == 0)
                lightSizeOffset = BaseGame.randgenerator.Next(100) / 100f;

            if (!passedPlayer && Position.X < Combat.Instance.GetNode(CharacterNode.Locations.PlayerMiddle).BasePosition.X + 48)
            {
                passedPlayer = true;
            }
            if (Position.X < -128)
            {
                Deactivate();
            }
        }

        protected override void DrawChild(BaseGame game)
        {
            float size = lightSize + lightSizeOffset;
            // The light measures 128 by 64 pixels per unit of size, centred on the ball and then
            // moved 32 pixels down. At size 3.5 it is 448 by 224, with its top-left corner at (X -
            // 224, Y - 80).
            Rectangle area = new Rectangle((int)Position.X - (int)(64 * size), (int)Position.Y - (int)(32 * size), (int)(128 * size), (int)(64 * size));
            area.Location += new Point(0, 32);
            GameStatePlayGame.AddNewLightSource(new LightSource(area, LightSource.Colors[LightSource.LightColors.Lamp], LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0));
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {

        }

        protected override void ReachDestination()
        {
            CombatHitTypes? hit = Node.GetCharacterAtNode()?.Hit(Move, ApplyAbility(), CombatWeaponTypes.Fire, null, this);
            // A hit or a block ends the ball; a miss or an empty node lets it keep flying.
            if (hit == CombatHitTypes.Hit || hit == CombatHitTypes.Block)
            {
                Explode();
            }
            if (hit == CombatHitTypes.Parry)
            {
                // Only blue shots can be reflected; a parried normal shot explodes just as a
                // blocked one does.
                if (Move.MoveType == CombatMoveType.FireStatueBlueShot)
                {
                    SoundManager.PlaySound("Combat_FireStatue_Parry");
                    reflected = true;
                    Reflect(Node.GetCharacterAtNode());
                }
                else
                {
                    Explode();
                }
            }
            lightSize += 2;
        }

        private void Explode()
        {
            SoundManager.PlaySound("Combat_FireStatue_Explode");
            // The effect variant follows the move type and is mirrored when the ball was
            // reflected.
            Effect.StartEffect(Move.MoveType == CombatMoveType.FireStatueBlueShot ? "firestatue_hit_blue" : "firestatue_hit", Sprite.drawPosition + new Vector2(-32, 0),
                NewSprite.Origins.MiddleRight, reflected ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0, DrawLayer.FLYING);
            Deactivate();
        }
    }
}
