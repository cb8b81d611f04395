/*
 * Ice that encases the character on its node. Every frame it holds that character and arranges
 * five shard sprites in a ring above it, and AdditionalDrawObjects hands those shards to the draw
 * list. After eight landed seconds, or as soon as the node is empty or its character is dead, it
 * plays a smash sound, turns each shard into a particle and removes itself.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.Combat.Items
{
    class IceArrowIce : Item
    {
        private const int DurationSeconds = 8;

        private float lightSize;
        private List<SpriteIDraw> additionalSprites;
        private bool start;

        public IceArrowIce() : base(CombatItems.UserSpectralFlame, 0, 0, false, GroundTypes.Tall, ThrowTypes.Manual, CombatWeaponTypes.Fire, CollisionZones.Middle)
        {
            ForcedLocation = Locations.Anywhere;
            Sprite = new NewSprite("UI_Apothecary", "potion_ice_0", 2).SetOrigin(NewSprite.Origins.BottomCenter);

            additionalSprites = new List<SpriteIDraw>(6);

            // Starting at 1 with a capacity of 6 creates five shards, potion_ice_1 to
            // potion_ice_5; potion_ice_0 is the main sprite.
            for (int i = 1; i < additionalSprites.Capacity; ++i)
            {
                additionalSprites.Add(new SpriteIDraw("UI_Apothecary", string.Format("potion_ice_{0}", i), 2f) { layer = DrawLayer.PLAYER });
                  additionalSprites.Last().sprite.SetOrigin(NewSprite.Origins.MiddleCenter); 
            }
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override void ResetForPool()
        {
            lightSize = 0f;
            start = false;
        }

        protected override void Update()
        {
            if (!start)
            {
                SoundManager.Play("Combat_IceArrow_Hit");
                start = true; 
            }

            DrawPickupableObject = !landed;

            // This end check runs before the hold below, so a dead or missing character ends the
            // ice in the same frame.
            if (FramesLanded >= SECOND_SPEED * DurationSeconds || Node.GetCharacterAtNode() == null || Node.GetCharacterAtNode().Dead)
            {
                SoundManager.Play("Combat_IceArrow_Smash");
                foreach (SpriteIDraw s in additionalSprites)
                {
                    Effect.Particle(null, s.sprite.drawPosition, "UI_Apothecary", s.sprite.SpriteFrame.Name, 1, 1, 0, 0);
                }
                Deactivate();
                return;
            }

            Position = Node.BasePosition + new Vector2(0, 8);

            for (int i = 0; i < additionalSprites.Count; i++)
            {
                // Shards sit 72 degrees apart on a circle of radius 32 raised by 32 units. Their
                // height is the negated Y offset, which ranges from 0 to 64.
                Vector2 offset = VectorMath.Move((float)i / additionalSprites.Count * (float)Math.PI * 2, 32);
                offset.Y -= 32f;
                additionalSprites[i].sprite.Update(Position + offset);
                additionalSprites[i].height = (int)-offset.Y;
            }

            if (Node.GetCharacterAtNode() != null)
            {
                // Hold(2) is renewed on every Update for as long as the ice exists.
                Node.GetCharacterAtNode().Hold(2);
            }
        }

        protected override void DrawChild(BaseGame game)
        {
        }

        public override void AdditionalDrawObjects(List<IDraw> iDraws)
        {
            iDraws.AddRange(additionalSprites);
        }
    }
}
