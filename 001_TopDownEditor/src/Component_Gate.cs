/*
 * Draws a gate or door for an interactable object, choosing between open and closed sprites from
 * the object's Open flag. Init should run first so Offset's size matches the closed sprite at
 * double scale; Offset.Location supplies the draw offset. Each Draw call moves a private lerp
 * value toward 1 while open and toward 0 while closed. That value nudges the closed sprite and is
 * passed to Renderer.RestartSpriteBatch_Door while the gate is not fully open. Two sprite ids on
 * the farm map take a separate flipped path without this animation. The closed sprite id can be
 * replaced by a shop component or lowered by three on two maps when a token is held.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;

namespace TopDownEditor
{

    public class Component_Gate
    {
        /// <summary>
        /// These are indexes into BaseGame.allSprites.sprites; an OpenSprite of -1 means no open
        /// sprite is drawn.
        /// </summary>
        public int OpenSprite = 1446;
        public int ClosedSprite = 1450;

        public Rectangle Offset;
        /// <summary>
        /// Progress from 0 (closed) to 1 (open), stepped once per Draw call, so its speed depends
        /// on how often Draw runs.
        /// </summary>
        private float lerp = 0;

        internal void Draw(BaseGame game, InteractableObject interact)
        {
            if (GameStatePlayGame.IsCurrentMap(LevelLookup.Willowdown_Farm))
            {
                // On this map these two open ids are drawn flipped and return early, so lerp is
                // never updated for them; 9133's open sprite is shifted 100 pixels left.
                if (OpenSprite == 9133)
                {
                    if (interact.Open)
                    {
                        UI_Helpers.DrawExpandedSprite(game, OpenSprite, interact.Location.Location + Offset.Location - new Point(100, 0), flipHorizontally: true);
                    }
                    else
                    {
                        UI_Helpers.DrawExpandedSprite(game, ClosedSprite, interact.Location.Location + Offset.Location, flipHorizontally: true);
                    }

                    return;
                }
                else if (OpenSprite == 7900)
                {
                    if (interact.Open)
                    {
                        UI_Helpers.DrawExpandedSprite(game, OpenSprite, interact.Location.Location + Offset.Location, flipHorizontally: true);
                    }
                    else
                    {
                        UI_Helpers.DrawExpandedSprite(game, ClosedSprite, interact.Location.Location + Offset.Location, flipHorizontally: true);
                    }

                    return;
                }
            }

            // Example: lerp 0.2 gives offset 2, moving the closed sprite down two pixels; at 0, or
            // at 0.5 and above, there is no shift.
            int offset = (lerp > 0 && lerp < 0.5f) ? 2 : 0;
            // The closed sprite's destination is twice its source size, the same size Init gives
            // Offset.
            Rectangle sourcerect = new Rectangle(interact.Location.Location + Offset.Location + new Point(0, offset), BaseGame.allSprites.sprites[ClosedSprite].sourcerect.Size * new Point(2));
            if (interact.Open)
            {
                // Opening adds 0.2 per call, clamped at 1; closing removes 0.15, so from 1 it
                // takes seven calls to reach 0.
                lerp = Math.Min(lerp + 0.2f, 1);
                if (OpenSprite != -1)
                {
                    UI_Helpers.DrawExpandedSprite(game, OpenSprite, interact.Location.Location + Offset.Location, flipHorizontally: interact.Flip != 0);
                }
            }
            else
            {
                lerp = Math.Max(lerp - 0.15f, 0);
                // While closing, an odd X is moved one pixel left so the doubled sprite sits on an
                // even x.
                if (sourcerect.X % 2 == 1)
                    sourcerect.Location += new Point(-1, 0);
            }

            // Sprite 2405 is drawn only while open; other open sprites are drawn here even when
            // closed, beneath the closed sprite drawn next.
            if (OpenSprite != 2405 || interact.Open)
                if (OpenSprite != -1)
                {
                    UI_Helpers.DrawExpandedSprite(game, OpenSprite, interact.Location.Location + Offset.Location, flipHorizontally: interact.Flip != 0);
                }

            {
                // The block below always runs and picks the closed sprite id to draw.
                int sprite = ClosedSprite;
                if (interact.shopComp != null)
                {
                    sprite = interact.shopComp.GetSpriteForShop(interact.HomeID, ClosedSprite);
                }
                else if (GameStatePlayGame.IsCurrentMap(LevelLookup.Tir_Na_Nog) && GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Cabaret_du_Fae_token))
                {
                    // Subtracting 3 selects the sprite three ids earlier.
                    sprite -= 3;
                }
                else if (GameStatePlayGame.IsCurrentMap(LevelLookup.E_ergreen) && GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Cabaret_du_Fae_token))
                {
                    sprite -= 3;
                }

                // only draw the actual gate if it's going to appear in lit zone
                if (lerp < 1 && !GameStateGameModeEditor.IsInEditor)
                {
                    SpriteFrame frame = SpriteSheets.GetSpriteFrame(sprite, default(SpriteTypes));
                    bool yLit = true;
                    // Frames wider than 55 pixels are flagged to the renderer as wideAndUnlit;
                    // yLit is always true.
                    bool wideAndUnlit = frame.SourceSize.X > 55;
                    // The renderer gets lerp minus 0.25, floored at 0, so the first quarter of
                    // opening passes 0.
                    Renderer.RestartSpriteBatch_Door(Math.Max(0f, lerp - 0.25f), frame, true, yLit, wideAndUnlit);
                    game.DrawSprite(BaseGame.allSprites.sprites[sprite], sourcerect, Color.White * interact.SpriteAlpha, interact.Flip);
                    // The default batch is restarted so the door settings do not carry over to
                    // later draws.
                    Renderer.RestartSpriteBatch();
                }
                else if (GameStateGameModeEditor.IsInEditor)
                {
                    // In the editor the closed sprite is drawn plainly whatever lerp is.
                    game.DrawSprite(BaseGame.allSprites.sprites[sprite], sourcerect, Color.White * interact.SpriteAlpha, interact.Flip);
                }
            }
        }

        internal void Init()
        {
            // Only the size is set here; Offset.Location keeps whatever its owner assigned.
            Offset.Size = BaseGame.allSprites.sprites[ClosedSprite].sourcerect.Size * new Point(2);
        }
    }
}
