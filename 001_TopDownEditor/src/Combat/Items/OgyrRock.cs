/*
 * Implements a thrown rock that flies past at a fixed speed and never rests on the ground.
 * Everything happens in ReachDestination, which hits whatever character stands on the destination
 * node and reacts to the outcome.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.Items
{
    class OgyrRock : Item
    {
        public OgyrRock()
            : base(CombatItems.OgyrRock, 0, 32, true, GroundTypes.None, ThrowTypes.ThrowPast, CombatWeaponTypes.Blunt)
        {
        }

        protected override void ResetForPool()
        {
        }

        protected override void Update()
        {
        }

        public override void SetAnimation(Item.Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override void Init()
        {
            // Travels at 24 per update, drawn from a height offset of 70 down to 20, with a
            // collision radius of 1.
            this.speed = 24.0f;
            this.height = 0.0f;
            this.startHeightOffset = 70;
            this.endHeightOffset = 20;
            this.ownCollisionRadius = 1;

            Sprite.SetAnimation(SpriteGroup, "ogyr_rock", false);
            Sprite.SetOrigin(new Vector2(6, 6));
        }

        protected override void ReachDestination()
        {
            // The result is null when the node is empty; then no sound plays and the rock is not
            // deactivated here.
            CombatHitTypes? result = this.Node.GetCharacterAtNode(true)?.Hit(this.Move, this.ApplyAbility(), CombatWeaponTypes.None, null, this);
            if (result.HasValue)
            {
                switch (result.Value)
                {
                    case CombatHitTypes.Hit:
                    case CombatHitTypes.Block:
                        SoundManager.PlaySound("Combat_Hit", 0.5f);
                        SoundManager.PlaySound("Combat_Lob_Stone_Hit");
                        this.Deactivate();
                        break;
                    // A parry sends the rock back toward the parrying character through Reflect
                    // instead of ending it. Outcomes other than Hit, Block and Parry take no
                    // branch.
                    case CombatHitTypes.Parry:
                        SoundManager.PlaySound("Combat_Lob_Stone_Hit", 1f, 1f);
                        this.Reflect(this.Node.GetCharacterAtNode(true));
                        return;
                }
            }
        }
    }
}
