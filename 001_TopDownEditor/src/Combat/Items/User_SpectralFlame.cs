/*
 * Implements a thrown flame that lands on an obstacle location, plays its appear animation and
 * then loops idle. Anyone stepping on it takes a flat 8 fire damage built inline, with no move
 * data. After landing it grows a pulsing blue light. It deactivates after BaseGame.TargetFps * 20
 * landed updates, which is 20 seconds at the target frame rate.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.Items
{
    class User_SpectralFlame : Item
    {
        private const int DurationSeconds = 20;
        private float lightSize;

        public User_SpectralFlame() : base(CombatItems.UserSpectralFlame, 128, 8, false, GroundTypes.Tall, ThrowTypes.Lob, CombatWeaponTypes.None, CollisionZones.Middle)
        {
            ForcedLocation = Locations.Obstacle;
            Sprite = new NewSprite(2).SetOrigin(new Vector2(18.5f, 52));
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override void ResetForPool()
        {
            Sprite.UnsetAnimation();
            lightSize = 0;
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            // Move is null and the damage comes from this literal result, not from ApplyAbility.
            character.Hit(
                null,
                new CombatAbilityResults { Damage = 8},
                CombatWeaponTypes.Fire,
                null, this);
            SoundManager.PlaySound("Combat_SpectralFlame_Hit");
            return StepOnResults.Continue;
        }

        protected override void Update()
        {
            // The pickup object is drawn only while the flame is in flight.
            DrawPickupableObject = !landed;

            if (FramesLanded >= BaseGame.TargetFps * DurationSeconds)
            {
                Deactivate();
            }

            if (landed && lightSize < 1.0f)
            {
                // Grows 0.1 per update, reaching full size about 10 updates after landing.
                lightSize += 0.1f;
            }

            // Once the non-looping appear animation ends, the flame switches to the looping idle.
            if (Sprite.AnimationEnded())
            {
                Sprite.SetAnimation(SpriteGroup, "spectralflame_idle", true);
            }
        }

        protected override void DrawChild(BaseGame game)
        {
            // Pulses the size by ±10% with the sine of Frames / 10. For example, lightSize 1 and
            // sine 1 give scale 1.1, a 563-pixel square centred on Position.
            var scale = lightSize * (1 + (float) Math.Sin(Frames / 10f) * .1f);
            const float glowWidth = 512f;
            var rect = new Rectangle((int)Position.X - (int)(glowWidth * scale / 2f),
                (int)Position.Y - (int)(glowWidth * scale / 2f),
                (int)(glowWidth * scale),
                (int)(glowWidth * scale));
            // A light source is added on every draw call.
            GameStatePlayGame.AddNewLightSource(new LightSource(rect, LightSource.Colors[LightSource.LightColors.BlueRuneGlow], LightSource.Shapes.Circle, LightSource.LightGroup.Exterior));
        }

        protected override void ReachDestination()
        {
            SoundManager.PlaySound("Combat_Potion_Smash");
            SoundManager.PlaySound("Combat_SpectralFlame_Start");
            LandOnNode();
            Sprite.SetAnimation(SpriteGroup, "spectralflame_appear", false);
        }
    }
}
