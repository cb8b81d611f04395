/*
 * Draws a small stamina gauge above a combat character, choosing player or opponent art on first
 * use. Update places the outline above the hit sprite and sets its animation frame from whole
 * stamina points. Draw shows a continuous fill strip under the outline and a whole-point fill, and
 * it skips everything once the character's health bar is visually depleted.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
    class StaminaBar
    {
        private bool init = false;

        private Character character;

        private NewSprite spriteOuter;
        
        private SpriteFrame spriteFrameInner;
        private SpriteFrame spriteFrameInnerSmall;

        public StaminaBar(Character character)
        {
            this.character = character;

            spriteOuter = new NewSprite(2);
        }

        /// <summary>
        /// Sprite setup runs lazily on the first Update or Draw, whichever comes first.
        /// </summary>
        private void Init()
        {
            if (character.Player)
            {
                spriteOuter.SetAnimation("Combat/UI", "stamina_player_outline");
                spriteFrameInner = SpriteSheets.GetSpriteFrame("Combat/UI", "stamina_player");
                spriteFrameInnerSmall = SpriteSheets.GetSpriteFrame("Combat/UI", "stamina_small_player");
            }
            else
            {
                spriteOuter.SetAnimation("Combat/UI", "stamina_opponent_outline");
                spriteFrameInner = SpriteSheets.GetSpriteFrame("Combat/UI", "stamina_opponent");
                spriteFrameInnerSmall = SpriteSheets.GetSpriteFrame("Combat/UI", "stamina_small_opponent");
            }

            init = true;
        }

        public void Update()
        {
            if (!init)
                Init();

            // The gauge sits 20 px above twice the hit frame's height, so a 32 px frame gives -84;
            // with no frame it falls back to -96.
            int y = character.Sprite_Hit?.SpriteFrame == null ? -96 : character.Sprite_Hit.SpriteFrame.Frame.Height * -2 - 20;

            // The outline's frame is whole stamina points, never below 0.
            spriteOuter.SetAnimationFrame((int)Math.Max(0, Math.Floor(character.Stamina)));
            if (character.Player)
                spriteOuter.Update(character.Position + new Vector2(-48, y));
            else
                spriteOuter.Update(character.Position + new Vector2(-20, y));
        }

        public void Draw()
        {
            // A missing health bar counts as not depleted, so the gauge still draws.
            if (character.HealthBar?.VisuallyDepleted ?? false)
                return;

            if (!init)
                Init();

            // lerp is the missing stamina share and lerp2 the same share counted in whole points;
            // with MaxStamina 4 and Stamina 2.5, these are 0.375 and 0.5.
            float lerp = 1 - (character.Stamina / character.Config.MaxStamina);
            float lerp2 = 1 - ((float)Math.Floor(character.Stamina) / character.Config.MaxStamina);

            // Fixed fill widths: on a player gauge with lerp 0.375, the cut is Math.Round(45 *
            // 0.375) = 17 px.
            int w = character.Player ? 45 : 22;

            Vector2 offset = new Vector2(0, 0);

            if (offset.X % 2 != 0)
                offset.X++;

            // A black full-width underlay shows through where the missing share is cut off the
            // white strip's right end.
            spriteFrameInnerSmall.Draw(spriteOuter.drawPosition + offset + new Vector2(2, 0), Color.Black, 0f, null, SpriteEffects.None, true, null, false, null, new Vector2(2), false, false);
            spriteFrameInnerSmall.Draw(spriteOuter.drawPosition + offset + new Vector2(2, 0), Color.White, 0f, null, SpriteEffects.None, true, null, false,
                new Rectangle?(new Rectangle(0, 0, (int)Math.Round(w * lerp), 0)), new Vector2(2), false, false);

            spriteOuter.Draw();

            // The whole-point fill is skipped when less than one whole point remains.
            if (lerp2 < 1)
            {
                spriteFrameInner.Draw(spriteOuter.drawPosition + offset + new Vector2(0, 10), Color.White, 0f, null, SpriteEffects.None, true, null, false,
                    new Rectangle?(new Rectangle(0, 0, (int)Math.Round(w * lerp2), 0)), new Vector2(2), false, false);
            }
        }
    }
}
