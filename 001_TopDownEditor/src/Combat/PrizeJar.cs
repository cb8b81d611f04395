/*
 * A loot jar that rises out of the ground, waits to be smashed, then ends the battle as won. On
 * creation it fetches the current room's loot for its rarity and, if there is any, prepares a
 * sprite of the first item. Until it is hit, Update plays the rarity's rise animation with camera
 * shakes. OverrideHit accepts a single hit, and only after the rise animation ends. After the hit
 * the jar breaks into particles and the loot bobs above it. Cutscene mode is held for 240 updates,
 * after which the battle is won and the jar is recorded as a defeated opponent.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;
using TopDownEditor.Combat;
using System;

namespace TopDownEditor.Combat
{
    class PrizeJar : Character
    {
        CombatDropRarity type;
        public CombatDropRarity Rarity { get; private set; }

        NewSprite lootSprite;
        /// <summary>
        /// Set by the accepted hit; Unhit clears it together with hitFrames.
        /// </summary>
        bool hit = false;
        /// <summary>
        /// Updates counted since the hit; drives the cutscene timing and when the loot sprite is
        /// drawn.
        /// </summary>
        int hitFrames = 0;

        public PrizeJar(Combat combat, CharacterNode.Locations location, CombatDropRarity type) : base(Categories.Puzzle, CombatEntityType.PrizeJar, combat, CharacterNode.Locations.OpponentLeft, 0)
        {
            this.type = type;
            config.CanChangeNodes = false;

            Rarity = type;

            SpriteGroup = "Combat/Puzzles/PrizeJar";
            Sprite = new NewSprite(2);
            Sprite_Hit = Sprite;

            SoundManager.PlaySound("Combat_PrizeJar_Pop");

            // Loot for this rarity is taken when the jar spawns; only the first item's sprite is
            // shown.
            Loot.AddRange(CombatGenerator.GetCurrentRoomLootDrops(combat, type));
            if (Loot.Count > 0)
            {
                lootSprite = new NewSprite(LootManager.FullItemLookup[(int)Loot[0].ItemType.Value].spriteIdx, SpriteTypes.Expanded, 2);
                lootSprite.SetOrigin(NewSprite.Origins.BottomCenter);
            }
        }

        public override CombatHitTypes OverrideHit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, 
            Character byChar = null, 
            TopDownEditor.Combat.Items.Item byItem = null, 
            HitKnockbacks knockbackType = HitKnockbacks.Normal)
        {
            // Hits miss while the rise animation plays and after the first accepted hit, so only
            // one smash counts.
            if (hit || !Sprite.AnimationEnded())
            {
                return CombatHitTypes.Miss;
            }

            Flash();

            BaseGame.HitStop(5);
            BaseGame.camera.Shake(4);

            SoundManager.PlaySound("Combat_PrizeJar_Smash");

            hit = true;
            return CombatHitTypes.Hit;
        }


        public override void DoMove() { }

        protected override string GetAnimation(Animations name) { return ""; }

        protected override void Update()
        {
            Stamina = 0;

            if (!hit)
            {
                // Shakes on each update during the first four rise frames, and once more with the
                // landing sound at frame 11.
                if (Sprite.Animation?.CurrentFrame < 4)
                {
                    BaseGame.camera.Shake(2);
                }

                if (Sprite.Animation?.HitFrame(11) ?? false)
                {
                    BaseGame.camera.Shake(2);
                    SoundManager.PlaySound("Combat_PrizeJar_Land");
                }

                // The rise animation is set on every update before the hit; the green jar uses
                // origin y 49 and the blue and red jars 65.
                switch (type)
                {
                    case CombatDropRarity.Common:
                        Sprite.SetAnimation(SpriteGroup, "green_rise", false);
                        Sprite.SetOrigin(new Vector2(20, 49));
                        break;
                    case CombatDropRarity.Uncommon:
                        Sprite.SetAnimation(SpriteGroup, "blue_rise", false);
                        Sprite.SetOrigin(new Vector2(20, 65));
                        break;
                    case CombatDropRarity.Rare:
                        Sprite.SetAnimation(SpriteGroup, "red_rise", false);
                        Sprite.SetOrigin(new Vector2(20, 65));
                        break;
                }
                return;
            }
            else
            {
                // Runs while the sprite still has a frame and the hit stop has ended: it drops the
                // shadow and animation and spawns 24 particles, one for each pair h 0 to 3, i 0 to
                // 5.
                if (Sprite.SpriteFrame != null && !HitFrozen)
                {
                    Sprite_Shadow = null;
                    Sprite.UnsetAnimation();
                    string appendage = "";
                    switch (Rarity)
                    {
                        case CombatDropRarity.Common:
                            appendage = "green_smash";
                            break;
                        case CombatDropRarity.Uncommon:
                            appendage = "blue_smash";
                            break;
                        case CombatDropRarity.Rare:
                            appendage = "red_smash";
                            break;
                    }
                    for (int h = 0; h < 4; h++)
                    {
                        for (int i = 0; i < 6; i++)
                        {
                            Effect.Particle(this, Vector2.Zero, SpriteGroup, appendage, 4, 6, h, i);
                        }
                    }
                }
            }

            // Only reached after the hit, since the unhit branch returns early; loot bobs 24
            // pixels above the jar, with a 2-pixel sine swing over the frame count.
            lootSprite?.Update(Position + new Vector2(0, -24 + (float)Math.Sin(BaseGame.UpdateFrames * 0.1f) * 2));

            hitFrames++;

            if (hitFrames < 240) // Keep track of frames because it's an immobile character - can't track distance
            {
                Combat.CutsceneMode = true;
            }
            else if (!Combat.BattleWon)
            {
                // After 240 updates cutscene mode ends; if the battle is not already won, it is
                // won and the jar is listed among the defeated opponents.
                Combat.CutsceneMode = false;
                Combat.WinBattle(false);
                Combat.Instance.OpponentsDefeated.Add(this, null);
            }
        }

        /// <summary>
        /// Clearing both values lets the jar be hit again and sends Update back to the rise branch.
        /// </summary>
        void Unhit()
        {
            hit = false;
            hitFrames = 0;
        }

        protected override void DrawChild()
        {
            // Loot is drawn from the fifth update after the hit; once any UI root is open, the
            // loot sprite is discarded for good.
            if (hitFrames > 4)
            {
                if (BaseGame.uiManager.CurrentRoot != null)
                {
                    lootSprite = null;
                }
                lootSprite?.Draw();
            }
        }
    }
}
