/*
 * Implements a thrown stink bomb that lands as a looping cloud on an obstacle location. While
 * active, each character that steps in triggers the player item effect and a HitForNothing. After
 * BaseGame.TargetFps * 20 Frames it plays its finish animation and stops affecting characters. It
 * deactivates when that finish animation ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.Items
{
    class User_StinkBomb : Item
    {
        private const int DurationSeconds = 20;
        private bool ended;

        public User_StinkBomb() : base(CombatItems.UserStinkBomb, 128, 8, false, GroundTypes.Tall, ThrowTypes.Lob, CombatWeaponTypes.None, CollisionZones.Middle)
        {
            ForcedLocation = Locations.Obstacle;

            Sprite = new NewSprite(2);
            Sprite.SetOrigin(new Vector2(50, 70));
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override void ReachDestination()
        {
            SoundManager.PlaySound("Combat_Potion_Smash");
            SoundManager.PlaySound("Combat_StinkBomb");
            Sprite.SetAnimation(SpriteGroup, "stink_idle", true);
            LandOnNode();
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            if (ended)
            {
                return StepOnResults.Continue;
            }

            // ApplyPlayerItem is called on every step-on while the cloud is active.
            ApplyPlayerItem();

            character.HitForNothing(CombatWeaponTypes.None);

            return StepOnResults.Continue;
        }

        protected override void Update()
        {
            DrawPickupableObject = !landed;
            // Before landing, only the pickup-object visibility is updated.
            if (!landed)
            {
                return;
            }

            // The cloud is drawn 32 pixels below the node's base, with height -32.
            Position = Node.BasePosition + new Vector2(0, 32);
            height = -32;

            // The limit counts Frames, not FramesLanded, so flight time counts toward the 20
            // seconds.
            if (!ended & Frames >= BaseGame.TargetFps * DurationSeconds)
            {
                ended = true;
                Sprite.SetAnimation(SpriteGroup, "stink_finish", false);
            }

            if (ended && Sprite.AnimationEnded())
            {
                Deactivate();
            }
        }

        protected override void ResetForPool()
        {
            ended = false;
        }

    }
}
