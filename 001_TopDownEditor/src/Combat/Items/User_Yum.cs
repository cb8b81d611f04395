/*
 * Implements a thrown item that lands on an obstacle location, loops its idle animation and calls
 * SlowMovement(0.1f) on every character that steps on it. After BaseGame.TargetFps * 20 landed
 * updates it switches to a non-looping finish animation and deactivates once the sprite reports
 * its animation ended.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.Items
{
    class User_Yum : Item
    {
        private const int DurationSeconds = 20;

        public User_Yum() : base(CombatItems.UserYum, 128, 8, false, GroundTypes.Ground, ThrowTypes.Lob, CombatWeaponTypes.None, CollisionZones.Middle)
        {
            ForcedLocation = Locations.Obstacle;
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override void ResetForPool()
        {
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            character.SlowMovement(0.1f);
            return StepOnResults.Continue;
        }

        protected override void ReachDestination()
        {
            SoundManager.PlaySound("Combat_Potion_Smash");
            Sprite.SetAnimation(SpriteGroup, "yum_idle", true);
            LandOnNode();
        }

        protected override void Update()
        {
            DrawPickupableObject = !landed;

            // Past the limit, the same finish animation is requested on every update.
            if (FramesLanded >= BaseGame.TargetFps * DurationSeconds)
            {
                Sprite.SetAnimation(SpriteGroup, "yum_finish", false);
            }

            if (Sprite.AnimationEnded())
            {
                Deactivate();
            }

            // The origin is reapplied on every update rather than once in the constructor.
            Sprite.SetOrigin(new Vector2(32, 48));
        }
    }
}
