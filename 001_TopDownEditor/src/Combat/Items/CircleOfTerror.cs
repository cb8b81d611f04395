/*
 * A ground hazard that lands on its node, stays at the node's base position for 480 frames and
 * fades out over the last 30 of them. Any non-enemy that steps on it takes an explosion hit, which
 * also shakes the camera and makes the circle flash white for 30 frames. Once the fade passes
 * halfway, the circle stops hurting.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;

namespace TopDownEditor.Combat.Items
{
    class CircleOfTerror : Item
    {
        private const int LIFE = 480;

        int flash;
        bool fadingOut;
        bool elite;
        public CircleOfTerror(bool elite) : base(CombatItems.CircleOfTerror, 0, 0, false, GroundTypes.Ground, ThrowTypes.Manual, CombatWeaponTypes.Explosion, CollisionZones.Middle)
        {
            Sprite.SetAnimation(SpriteGroup, (elite ? "elitebanshee_circle_of_terror": "banshee_circle_of_terror"), true);
            Sprite.SetOrigin(new Vector2(74 + 3, 97 + 17));
            StepOnCollisionRadius = 2;

            this.elite = elite;
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {
              
        }

        protected override void ResetForPool()
        {
            fadingOut = false;
            flash = 0;
        }

        protected override void Update()
        {
            if (Node == null)
            {
                Deactivate();
                return;
            }

            if (Frames == 0)
            {
                Sprite.SetAnimation(SpriteGroup, (elite ? "elitebanshee_circle_of_terror" : "banshee_circle_of_terror"), true, true);
            }

            // Nothing below runs until LandOnNode succeeds, so the circle neither follows the node
            // nor fades while still in the air.
            if (!landed && !LandOnNode())
            {
                return;
            }

            Position = Node.BasePosition;

            float normalize = Math.Min(1f, (LIFE - Frames) / 30f);

            if (Frames >= LIFE)
            {
                Deactivate();
            }

            // A value below 0.5 means fewer than 15 frames remain (after frame 465); from then on
            // CharacterStepOn ignores characters.
            fadingOut = normalize < 0.5f;

            Sprite.SolidColor = false;
            Sprite.Color = Color.White * 0.8f * normalize;

            if (flash > 0)
            {
                flash--;

                // The flash alternates in blocks of 4 frames: flash values 27 down to 24 draw
                // solid white, 23 to 20 draw normally, and so on.
                if (flash / 4 % 2 == 0)
                {
                    Sprite.SolidColor = true;
                    Sprite.Color = Color.White * normalize;
                }
            }
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            if (!fadingOut && !character.IsEnemy)
            {
                character?.Hit(Move, ApplyAbility(), CombatWeaponTypes.Explosion, null, this, HitKnockbacks.Normal, 0f, 1f, false, true);
                flash = 30;
                BaseGame.camera.Shake(4f);
            }

            return StepOnResults.Continue;
        }
    }
}
