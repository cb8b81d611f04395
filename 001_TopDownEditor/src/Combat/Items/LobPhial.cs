/*
 * Lobs a phial of one of two kinds chosen at construction: a red draining phial or a green poison
 * phial. On arrival the red phial checks the character at its node. It smashes, is reflected on a
 * parry, or lands and leaves a puddle that stops stamina regeneration for anyone who steps in. The
 * green phial always lands and becomes a poison cloud that hits any non-enemy stepping on it.
 * Update waits on the landed time, 600 frames for the puddle and 1200 for the cloud, then plays a
 * finish animation and deactivates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.Items
{
    /// <summary>
    /// Spawns by forest nymph poison lob and puppet blink leap abilities.
    /// </summary>
    class LobPhial : Item
    {
        public enum PhialColors
        {
            Green,
            Red
        }
        /// <summary>
        /// A second sprite used only by the red phial, for its puddle; DrawChild draws it under the
        /// main sprite.
        /// </summary>
        private NewSprite puddleSprite;

        /// <summary>
        /// Red maps to DrainingPhial and any other colour to LobPoison. All later behaviour
        /// switches on CombatItem rather than on the colour.
        /// </summary>
        public LobPhial(PhialColors color) : base(color == PhialColors.Red ? CombatItems.DrainingPhial : CombatItems.LobPoison, 128, 8, true, GroundTypes.Tall, ThrowTypes.Lob, CombatWeaponTypes.LightSlash, CollisionZones.Middle)
        {
            puddleSprite = new NewSprite(2);
            // Update sets this same offset again on every frame.
            NodeOffset = new Vector2(0, -24);
        }

        protected override void ResetForPool()
        {
            puddleSprite.UnsetAnimation();
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false)
        {
            // Any animation not listed for the item's type leaves the sprite unchanged.
            switch (CombatItem)
            {
                case CombatItems.DrainingPhial:
                    switch (animation)
                    {
                        case Animations.Idle:
                            Sprite.SetAnimation(SpriteGroup, "redphial_idle", loop);
                            break;
                        case Animations.Throw:
                            Sprite.SetAnimation(SpriteGroup, "redphial_lob_throw", loop);
                            break;
                        case Animations.Thrown:
                            Sprite.SetAnimation(SpriteGroup, "redphial_thrown", loop);
                            break;
                    }
                    break;
                case CombatItems.LobPoison:
                    switch (animation)
                    {
                        case Animations.Idle:
                            Sprite.SetAnimation(SpriteGroup, "greenphial_lob_idle", loop);
                            break;
                        case Animations.Throw:
                            Sprite.SetAnimation(SpriteGroup, "greenphial_lob_throw", loop);
                            break;
                        case Animations.Thrown:
                            Sprite.SetAnimation(SpriteGroup, "greenphial_thrown", loop);
                            break;
                    }
                    break;
            }
            // A requested frame is applied only when the sprite has an animation to apply it to.
            if (Sprite.Animation != null && frame.HasValue)
            {
                Sprite.SetAnimationFrame(frame.Value);
            }
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            if (CombatItem == CombatItems.DrainingPhial)
            {
                // The step sound plays only when the character is not already under the
                // no-stamina-regen status, so standing in the puddle does not repeat it on each
                // call.
                if (character.Status_NoStaminaRegen == 0)
                    SoundManager.PlaySound("Combat_Potion_PuddleStep");
                // The status is reapplied with 2 on every step call.
                character.NoStaminaRegen(2);
                return StepOnResults.Continue;
            }
            // Poison hurts only non-enemies; enemies pass through untouched. Both phial kinds
            // return Continue.
            if (!character.IsEnemy)
                character.Hit(Move, ApplyAbility(), CombatWeaponTypes.Blunt, null, this);
            return StepOnResults.Continue;
        }

        protected override void Update()
        {
            NodeOffset = new Vector2(0, -24);
            switch (CombatItem)
            {
                case CombatItems.DrainingPhial:
                    if (landed)
                    {
                        // The puddle follows the main sprite's draw position.
                        puddleSprite.Update(Sprite.drawPosition);
                        // After 600 landed frames the puddle plays its finish animation, and the
                        // item deactivates once that animation ends.
                        if (FramesLanded > 600)
                        {
                            puddleSprite.SetAnimation(SpriteGroup, "redphial_finish", false);
                            if (puddleSprite.AnimationEnded())
                            {
                                Deactivate();
                            }
                        }
                    }
                    break;
                case CombatItems.LobPoison:
                    // The green cloud lasts 1200 landed frames before its finish animation
                    // replaces the idle one.
                    if (landed && FramesLanded > 1200)
                    {
                        Sprite.SetAnimation(SpriteGroup, "poisoncloud_finish", false);
                        if (Sprite.AnimationEnded())
                        {
                            Deactivate();
                        }
                    }
                    break;
            }
        }

        protected override void DrawChild(BaseGame game)
        {
            // The puddle is drawn first so the phial sprite appears on top of it.
            puddleSprite.Draw();
            Sprite.Draw();
        }

        protected override void ReachDestination()
        {
            switch (CombatItem)
            {
                case CombatItems.DrainingPhial:
                    CombatHitTypes? hit = Node.GetCharacterAtNode()?.Hit(Move, ApplyAbility(), CombatWeaponTypes.Blunt, null, this);
                    // Only a miss or an empty node leaves a puddle. A parry reflects the phial,
                    // and any other result, such as a hit or a block, smashes it with no puddle.
                    switch (hit)
                    {
                        case null:
                        case CombatHitTypes.Miss:
                            LandOnNode();
                            Sprite.SetAnimation(SpriteGroup, "redphial_smash", false);
                            puddleSprite.SetAnimation(SpriteGroup, "redphial_puddle", true);
                            puddleSprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                            SoundManager.PlaySound("Combat_Potion_Smash");
                            SoundManager.PlaySound("Combat_Potion_Puddle", 0.5f);
                            break;
                        case CombatHitTypes.Parry:
                            SoundManager.PlaySound("Combat_Potion_Parry");
                            Reflect(Node.GetCharacterAtNode());
                            break;
                        default:
                            //Smash
                            SoundManager.PlaySound("Combat_Potion_Smash");
                            Deactivate();
                            break;
                    }
                    break;
                case CombatItems.LobPoison:
                    // The green phial lands whoever stands at the node, with no hit check; its
                    // damage comes later through CharacterStepOn.
                    LandOnNode();
                    // Clears any rotation left over from the lob before the cloud animation
                    // starts.
                    Sprite.Rotation = 0;
                    Sprite.SetAnimation(SpriteGroup, "poisoncloud_idle", true);
                    SoundManager.PlaySound("Combat_Potion_Smash");
                    SoundManager.PlaySound("Combat_Potion_Poison");
                    break;
            }
        }
    }
}
