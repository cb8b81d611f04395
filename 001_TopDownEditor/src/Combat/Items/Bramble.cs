/*
 * Bramble obstacle on a node that grows four vine sprites around it, absorbs three hits and then
 * withers away. The sprites sprout one after another, each hit dissolves a further part, and once
 * the last pair has fully dissolved the item deactivates. Enemies walk through it, while other
 * characters are forced into melee.
 */
using MonoProtoFramework;
using System;
using TopDownEditor;
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat.Items
{
    class Bramble : Item, IHittable
    {
        int hp;

        /// <summary>
        /// Offsets from the node base for the left, top, bottom and right sprites; the indices
        /// match the dissolve order below.
        /// </summary>
        Vector2[] offsets;
        NewSprite[] sprites;

        public Bramble() :
            base(CombatItems.Bramble, 0, 0, false, GroundTypes.Ground, ThrowTypes.Manual, CombatWeaponTypes.LightSlash, CollisionZones.Side)
        {
            sprites = new NewSprite[4];
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i] = new NewSprite(2).SetOrigin(NewSprite.Origins.MiddleCenter);
            }

            offsets = new Vector2[]
            {
                new Vector2(-40, 0),
                new Vector2(0, -20),
                new Vector2(0, 20),
                new Vector2(40, 0)
            };
        }

        protected override void ResetForPool() { }

        /// <summary>
        /// Init restores the three hit points and undoes any dissolve, so a pooled bramble starts
        /// whole.
        /// </summary>
        protected override void Init()
        {
            hp = 3;

            foreach (NewSprite sprite in sprites)
            {
                sprite.Dissolve = 0;
                sprite.DissolveColorSet = NewSprite.DissolveColorSets.DarkBushGreen;
            }

            SoundManager.PlaySound("Combat_VineNode");
        }

        protected override void Update()
        {
            Position = Node.BasePosition;

            for (int i = 0; i < sprites.Length; i++)
            {
                // Sprite i is held off screen at the start of its grow animation until Frames
                // exceeds i × 8, so the four sprites sprout 8 frames apart; for example, the third
                // (i = 2) appears from frame 17.
                if (i * 8 >= Frames)
                {
                    sprites[i].Update(new Vector2(-64));
                    sprites[i].SetAnimation(SpriteGroup, "bramble_grow", false, true);
                }
                else
                {
                    sprites[i].Update(Position + offsets[i]);

                    if (sprites[i].AnimationEnded("bramble_grow"))
                    {
                        sprites[i].SetAnimation(SpriteGroup, "bramble_idle");
                    }
                }
            }

            // Each lost hit point dissolves more sprites by 0.02 per frame: left at 2 hp, right at
            // 1, and top and bottom at 0. The last pair takes 50 frames to vanish before
            // deactivation, and further hits below zero change nothing.
            if (hp < 3)
            {
                sprites[0].Dissolve = Math.Min(sprites[0].Dissolve + 0.02f, 1);
            }

            if (hp < 2)
            {
                sprites[3].Dissolve = Math.Min(sprites[3].Dissolve + 0.02f, 1);
            }

            if (hp < 1)
            {
                sprites[1].Dissolve = Math.Min(sprites[1].Dissolve + 0.02f, 1);
                sprites[2].Dissolve = Math.Min(sprites[2].Dissolve + 0.02f, 1);

                if (sprites[1].Dissolve >= 1)
                {
                    Deactivate();
                }
            }
        }

        /// <summary>
        /// Each hit costs one hit point and always reports a hit.
        /// </summary>
        public override CombatHitTypes Hit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal, float hitPitch = 0, float knockbackMultiplier = 0, bool ignoreDistance = false, bool hitStop = true)
        {
            hp--;
            return CombatHitTypes.Hit;
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            return character.IsEnemy ? StepOnResults.Continue : StepOnResults.ForceMelee;
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false) { }

        protected override void DrawChild(BaseGame game)
        {
            foreach (NewSprite sprite in sprites)
            {
                sprite.Draw();
            }
        }
    }
}
