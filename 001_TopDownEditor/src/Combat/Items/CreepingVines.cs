/*
 * Grows a row of up to six vine sprites between two positions that Throw takes from the owner's
 * node and this item's node. It then plays two grab animations that fear and chip at whatever
 * character stands on the item's node, and finally retracts and deactivates. Update drives every
 * phase from the single counter vineCount. While it is below vineMax it counts vines laid, one per
 * finished animation. After that it counts frames: the first grab at vineMax, the second 30 frames
 * later, retraction from 240 and deactivation at 300. AdditionalDrawObjects reads the same counter
 * to choose which sprites to submit.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;

namespace TopDownEditor.Combat.Items
{
    /// <summary>
    /// Spawned by forest hag walk away ability.
    /// </summary>
    class CreepingVines : Item
    {
        /// <summary>
        /// Has two roles: the number of vines fully grown while it is below vineMax, then a
        /// per-frame timer that keeps rising past vineMax up to 300.
        /// </summary>
        private int vineCount;
        /// <summary>
        /// Number of vines to lay, from 0 to 6. Throw sets it, and it never exceeds the six vine
        /// sprites allocated in the constructor.
        /// </summary>
        private int vineMax;
        /// <summary>
        /// Makes the grab sound play once per use; ResetForPool clears it.
        /// </summary>
        private bool hasFeared;
        private SpriteIDraw[] grabSprites;
        private SpriteIDraw[] vineSprites;
        /// <summary>
        /// Stays true through the whole grab and retraction phase, because vineCount only keeps
        /// growing past vineMax.
        /// </summary>
        public bool FullLength => vineCount >= vineMax;

        /// <summary>
        /// Spawn with Combat_ForestHag_Vines and Combat_ForestHag_VineLoop SFX
        /// </summary>
        public CreepingVines() : base(CombatItems.CreepingVines, 0, 0, false, GroundTypes.None, ThrowTypes.Manual, CombatWeaponTypes.None, CollisionZones.Middle)
        {
            // The six slots match the Math.Min(6, ...) cap in Throw; raising one without the other
            // would index past the array.
            vineSprites = new SpriteIDraw[6];
            grabSprites = new SpriteIDraw[2];
            for (int i = 0; i < vineSprites.Length; i++)
            {
                vineSprites[i] = new SpriteIDraw
                {
                    layer = DrawLayer.PLAYER
                };
            }
            for (int i = 0; i < grabSprites.Length; i++)
            {
                grabSprites[i] = new SpriteIDraw
                {
                    layer = DrawLayer.PLAYER
                };
            }
        }

        protected override void Init()
        {

        }

        protected override void Throw()
        {
            vineCount = 0;
            // The integer cast followed by division by 32 floors the result: a distance of 150
            // gives 4 vines, anything under 32 gives 0, and anything from 192 up gives 6.
            vineMax = Math.Min(6, (int)Vector2.Distance(Owner.Node.Position(Combat.Instance.Player), Node.Position(Owner)) / 32); //Each vine = 32 pixels
            for (int i = 0; i < vineMax; i++)
            {
                // Spreads the vines evenly with both ends included, so 4 vines get fractions 0,
                // 1/3, 2/3 and 1. Math.Max keeps a single vine from dividing by zero and places it
                // at fraction 0.
                float pos = (float)i / Math.Max(1, vineMax - 1);
                Vector2 position = Vector2.Lerp(Owner.Node.Position(Combat.Instance.Player), Node.Position(Owner), pos);
                vineSprites[i].sprite.SetPosition(position);
            }
            // The two grab sprites sit 16 pixels below and 16 pixels above the item's base
            // position.
            grabSprites[0].sprite.SetPosition(Node.BasePosition + new Vector2(0, 16));
            grabSprites[1].sprite.SetPosition(Node.BasePosition + new Vector2(0, -16));
        }

        protected override void Update()
        {
            if (vineCount < vineMax) //Vines being laid out
            {
                // A vine counts as laid only once its non-looping growth animation ends, so the
                // vines appear one after another.
                if (vineSprites[vineCount].sprite.AnimationEnded())
                {
                    vineCount++;
                    SoundManager.PlaySound("Combat_ForestHag_VineLoop", 1f, 0f, true);
                }
                if (vineCount < vineMax)
                {
                    // Alternates between two growth animations by index: even vines use the a
                    // animation and odd vines the b animation.
                    vineSprites[vineCount].sprite.SetAnimation(SpriteGroup, vineCount % 2 == 0 ? "creepingvines_a" : "creepingvines_b", false).SetOrigin(NewSprite.Origins.MiddleCenter);
                    vineSprites[vineCount].sprite.Update();
                }
            }
            else
            {
                // Owner death is checked only once all vines are laid. Jumping to 240 skips any
                // grab steps not yet reached and goes straight to retraction.
                if ((Owner?.Dead ?? false) && vineCount < 240) //If caster dies before grab goes all the way up
                {
                    vineCount = 240; //Go to vine demolosh
                }
                //Player gets grabbed by vines
                if (vineCount == vineMax)
                {
                    // Runs on the first frame of the grab phase. The increment below moves
                    // vineCount past vineMax in the same frame, which is when
                    // AdditionalDrawObjects starts drawing this sprite.
                    grabSprites[0].sprite.SetAnimation(SpriteGroup, "creepingvines_grab", false, true).SetOrigin(new Vector2(35, 40));
                    SoundManager.PlaySound("Combat_ForestHag_Vines");
                    SoundManager.PlaySound("Combat_ForestHag_VineLoop", 1f, 0f, true);
                }
                //Other vine after first grab
                if (vineCount == vineMax + 30)
                {
                    grabSprites[1].sprite.SetAnimation(SpriteGroup, "creepingvines_grab", false, true).SetOrigin(new Vector2(35, 40));
                    SoundManager.PlaySound("Combat_ForestHag_Vines", 1f, .5f);
                    SoundManager.PlaySound("Combat_ForestHag_VineLoop", 1f, 0f, true);
                }
                // From this point vineCount works purely as a frame counter.
                vineCount++;
                grabSprites[0].sprite.Update();
                grabSprites[1].sprite.Update();
                Character grabbee = Node.GetCharacterAtNode();
                //Grab animation
                if (vineCount < 240)
                {
                    if (grabbee != null)
                    {
                        // Fear is renewed on every frame that the character stays on the node.
                        grabbee.Fear(20);
                        // The gap between hits shrinks by 3 frames per level. At level 5 the
                        // interval is 35, so hits land at counts 35, 70, 105 and so on. Every
                        // second hit (70, 140, 210) uses heavy knockback.
                        int interval = 50 - Combat.Instance.CurrentLevel * 3;
                        if (vineCount % interval == 0)
                        {
                            // Damage is 1 but drops to 0 once HP is 1 or less, so the vines alone
                            // never take the last point.
                            grabbee.Hit(null, new CombatAbilityResults { Damage = grabbee.HP <= 1 ? 0 : 1 }, CombatWeaponTypes.Bio, null, null, vineCount % (interval * 2) == 0 ? HitKnockbacks.Heavy : HitKnockbacks.Normal);
                        }
                        if (!hasFeared)
                        {
                            SoundManager.PlaySound("Combat_ForestHag_VineGrab");
                            hasFeared = true;
                        }
                    }
                }
                //Player killed animation sequence
                else
                {
                    //Initial demolosh grab
                    if (vineCount == 240)
                    {
                        SoundManager.PlaySound("Combat_ForestHag_VineGrab", 1f, 1f);
                        SoundManager.PlaySound("Combat_ForestHag_VineGrab");
                        SoundManager.PlaySound("Combat_ForestHag_VineGrab", 1f, -1f);
                    }
                    //Lerps vine length to 0
                    for (int i = 0; i < vineSprites.Length; i++)
                    {
                        // Each vine's value starts 20 frames further along per index. At count
                        // 240, vine 0 is at 1, vine 1 at about 0.33 and vine 2 below 0; vine 0
                        // reaches 0 at count 270.
                        vineSprites[i].sprite.Animation?.SetFrameLerp(1f - (vineCount + i * 20 - 240) / 30f, vineSprites[i].sprite);
                    }
                    //Lerps grab length to 0
                    if (vineCount >= 240)
                    {
                        foreach (SpriteIDraw sprite in grabSprites)
                            sprite.sprite.Animation?.SetFrameLerp(1f - (vineCount - 180) / 30f, sprite.sprite);
                    }
                    // Deactivates 60 frames after retraction starts at 240.
                    if (vineCount >= 300)
                    {
                        Deactivate();
                    }
                }
            }
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {

        }

        public override void AdditionalDrawObjects(List<IDraw> iDraws)
        {
            // Includes the vine that is still growing (index vineCount) but stops at vineMax.
            for (int i = 0; i < Math.Min(vineCount + 1, vineMax); i++)
            {
                vineSprites[i].height = 32;
                iDraws.Add(vineSprites[i]);
            }
            // Each grab sprite is drawn only after its animation has started: the first from
            // vineMax + 1, the second from vineMax + 31.
            if (vineCount > vineMax)
                iDraws.Add(grabSprites[0]);
            if (vineCount > vineMax + 30)
                iDraws.Add(grabSprites[1]);
        }

        protected override void ResetForPool()
        {
            // vineCount and vineMax need no reset here because Throw sets them.
            hasFeared = false;
            foreach (var spriteID in vineSprites)
            {
                spriteID.sprite.UnsetAnimation();
            }
        }
    }
}
