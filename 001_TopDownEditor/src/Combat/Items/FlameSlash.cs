/*
 * Moves a lobbed flame slash that speeds up from rest and drops a flameslash effect each time it
 * covers a fixed distance, while carrying a growing light. On arrival it hits the character at its
 * node, then fades its light out and deactivates once the light reaches zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.Items
{
    class FlameSlash : Item
    {
        private const int Interval = 30;
        private float lightSize;
        /// <summary>
        /// Distance covered since the last effect; an effect is spawned each time this passes 25.
        /// </summary>
        private float count;

        public FlameSlash() : base(CombatItems.FlameSlash, 0, 4, true, GroundTypes.None, ThrowTypes.Lob, CombatWeaponTypes.Fire, CollisionZones.Middle)
        {

        }

        protected override void ResetForPool()
        {
            lightSize = 0;
        }

        protected override void Update()
        {
            // Starting at 25 makes the first effect spawn on frame 1, as soon as speed rises above
            // zero.
            if (Frames == 0)
                count = 25;
            // Speed ramps by 0.25 per frame, from 0 to its cap of 5 at frame 20. At full speed an
            // effect spawns every 5 frames.
            speed = Math.Min(5, Frames * 0.25f);
            count += speed;
            if (!ReachedDestination && count > 25)
            {
                count -= 25;
                Effect effect = Effect.StartEffect("flameslash", Position + new Vector2(0, 0), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING);
                effect.Sprite.SetOrigin(new Vector2(40, 71));
                SoundManager.PlaySound("Combat_Nymph_Flameslash_Effect", 0.25f);
            }
            if (ReachedDestination)
            {
                // After the hit the light shrinks by 0.1 per frame, so a light of 3 fades out in
                // 30 frames.
                lightSize = Math.Max(0, lightSize - 0.1f);
                if (lightSize <= 0)
                {
                    Deactivate();
                }
            }
            else
            {
                // Grows by 0.05 per frame up to 4, which takes 80 frames from 0.
                lightSize = Math.Min(4, lightSize + 0.05f);
            }
        }

        protected override void DrawChild(BaseGame game)
        {
            // The rectangle is 128 by 64 pixels per unit of lightSize around Position, shifted 32
            // pixels right and 32 pixels down. Two light sources are added with this same
            // rectangle.
            Rectangle area = new Rectangle((int)Position.X - (int)(64 * lightSize), (int)Position.Y - (int)(32 * lightSize), (int)(128 * lightSize), (int)(64 * lightSize));
            area.Location += new Point(32, 32);
            GameStatePlayGame.AddNewLightSource(new LightSource(area, LightSource.Colors[LightSource.LightColors.Lamp], LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0));
            GameStatePlayGame.AddNewLightSource(new LightSource(area, LightSource.Colors[LightSource.LightColors.Lamp], LightSource.Shapes.Circle, LightSource.LightGroup.Exterior, 0));
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {

        }

        protected override void ReachDestination()
        {
            CombatHitTypes? hit = Node.GetCharacterAtNode()?.Hit(Move, ApplyAbility(), CombatWeaponTypes.Fire, Owner, this);
            // Adds a flash on impact, which the fade in Update then removes.
            lightSize += 2;
        }
    }
}
