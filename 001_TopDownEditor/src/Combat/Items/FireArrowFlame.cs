/*
 * A burning patch placed on a node. It lasts three seconds after landing and deals 2 fire damage
 * to whoever stands on the node whenever FramesLanded is a multiple of 35. It also emits a pulsing
 * circular light that grows in after landing.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;

namespace TopDownEditor.Combat.Items
{
    class FireArrowFlame : Item
    {
        private const int DurationSeconds = 3;

        private float lightSize;

        public FireArrowFlame() : base(CombatItems.UserSpectralFlame, 0, 0, false, GroundTypes.Tall, ThrowTypes.Manual, CombatWeaponTypes.Fire, CollisionZones.Middle)
        {
            ForcedLocation = Locations.Anywhere;
            Sprite = new NewSprite(2).SetOrigin(new Vector2(18.5f, 52));
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override void ResetForPool()
        {
            Sprite.UnsetAnimation();
            lightSize = 0f;
        }

        protected override void Update()
        {
            // ResetForPool clears the animation, so a null animation marks the first Update of
            // each activation and the start sound plays once. The idle animation is set further
            // down in the same frame.
            if (Sprite.Animation == null)
            {
                SoundManager.Play("Combat_SpectralFlame_Start");
            }

            DrawPickupableObject = !landed;

            if (FramesLanded >= SECOND_SPEED * DurationSeconds)
            {
                Deactivate();
                return;
            }

            // The light grows by 0.1 per frame, so it reaches full size about ten frames after
            // landing.
            if (landed && lightSize < 1f)
            {
                lightSize += 0.1f;
            }

            Position = Node.BasePosition + new Vector2(0, 8);

            if (Sprite.Animation == null)
            {
                Sprite.SetAnimation(SpriteGroup, "firearrow_idle", true);
            }

            if (FramesLanded % 35 == 0 &&  Node.GetCharacterAtNode() != null)
            {
                Node.GetCharacterAtNode().Hit(null, new CombatAbilityResults { Damage = 2 }, CombatWeaponTypes.Fire, null, this, HitKnockbacks.None, 0f, 1f, false, false);
                SoundManager.Play("Combat_SpectralFlame_Hit");
            }

        }

        protected override void DrawChild(BaseGame game)
        {
            // The light pulses by plus or minus 10% around lightSize. For example, lightSize 1
            // with the sine at 0 gives a 512 by 512 rectangle that starts 256 units left of and
            // above Position.
            float size = lightSize * (1f + (float)Math.Sin(Frames / 10f) * 0.1f);
            int s = 512;
            Rectangle rect = new Rectangle((int)Position.X - (int)(s * size / 2), (int)Position.Y - (int)(s * size / 2), (int)(s * size), (int)(s * size));


            GameStatePlayGame.AddNewLightSource(new LightSource(rect, LightSource.Colors[LightSource.LightColors.Lamp], LightSource.Shapes.Circle, LightSource.LightGroup.Exterior));
        }

    }
}
