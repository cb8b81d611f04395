/*
 * Lightning effigy that strikes the opponents present when it is created. Every 20 ticks of
 * mainTime while any remain, it picks one at random, plays a five-frame strike with a random
 * sprite variant and a thunder sound, and deals fixed damage partway through. Killed targets leave
 * the pool. It ends after a strike finishes, once the pool is empty or six strikes have started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.Combat;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
    class AuroreEffigy : Effigy
    {
        const int MAX_HITS = 6;
        const int DAMAGE = 50;
        /// <summary>
        /// Own list filled from the opponent list at construction, so opponents added later are
        /// never targeted and removals here leave Combat.Instance.opponents alone.
        /// </summary>
        List<Character> characters;
        int hits;

        SpriteIDraw lightning;
        int lightningFrames;

        Character target;
        public AuroreEffigy() : base(Modes.Aurore)
        {
            characters = new List<Character>(4);
            characters.AddRange(Combat.Instance.opponents);
            lightning = new SpriteIDraw("Combat/UI/Effigy", "lightning_a", 2f) { layer = DrawLayer.PLAYER };
            lightning.sprite.SetOrigin(NewSprite.Origins.BottomCenter);
            lightning.Visible = false;
            lightning.additive = true;
        }

        protected override void Update()
        {
            // A Hob's S move supplies the move data for the hit, while the damage itself is fixed
            // at DAMAGE.
            CombatMoveData missile = CombatData.GetMoveData(CombatEntityType.Hob, CombatMoves.S);
            if (lightningFrames > 0)
            {
                lightningFrames--;

                // A strike sets the count to 5, so the following updates see 4, 3, 2, 1, 0. The
                // shake and explosion come at 4, the flash at 4 and 3, and the damage at 2.
                if (lightningFrames == 4)
                {
                    BaseGame.camera.Shake(4f);
                    Effect.StartEffect("bomb_ground_explosion", target.Node.BasePosition, NewSprite.Origins.BottomCenter);
                }

                if (lightningFrames >= 3 && !ConfigSetup.Accessibility_ReduceFlashing)
                {
                    Renderer.LightningFlash = 1f;
                }

                if (lightningFrames == 2)
                {
                    target.Node.Hit(missile, new CombatAbilityResults() { Damage = DAMAGE}, CombatWeaponTypes.Magic);
                    if (target.Dead)
                    {
                        characters.Remove(target);
                    }
                }
                lightning.Visible = true;
            }
            else
            {
                lightning.Visible = false;
            }


            // if the delay between start lightnings is too short, balloon gets space lightning-ed,
            // since no animation can be seen before it dies
            if (mainTime % 20 == 0 && characters.Count > 0)
            {
                target = characters[BaseGame.randgenerator.Next(characters.Count)];
                // hits counts strikes started rather than kills.
                hits++;

                lightningFrames = 5;
                switch (BaseGame.randgenerator.Next(5))
                {
                    default:
                        lightning.sprite.SetSprite("Combat/UI/Effigy", "lightning_a");
                        break;
                    case 1:
                        lightning.sprite.SetSprite("Combat/UI/Effigy", "lightning_b");
                        break;
                    case 2:
                        lightning.sprite.SetSprite("Combat/UI/Effigy", "lightning_c");
                        break;
                    case 3:
                        lightning.sprite.SetSprite("Combat/UI/Effigy", "lightning_d");
                        break;

                    case 4:
                        lightning.sprite.SetSprite("Combat/UI/Effigy", "lightning_e");
                        break;
                }

                lightning.sprite.SetPosition(target.Node.BasePosition);

                // The pitch offset is -1 plus 0 to 99 hundredths, so it ranges from -1.00 up to
                // -0.01.
                SoundManager.Play("ThunderInstant", 
                    randpitch: -1f + BaseGame.randgenerator.Next(100) / 100f);
            }

            if (lightningFrames == 0)
            {
                // This is checked only when no animation is running, so End never cuts a strike
                // short.
                if (characters.Count == 0 || hits == MAX_HITS)
                {
                    End();
                 }
            }
        }

        protected override void AddDrawObjects(List<IDraw> list)
        {
            list.Add(lightning);
        }
    }
}
