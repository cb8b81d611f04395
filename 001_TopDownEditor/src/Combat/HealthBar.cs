/*
 * Draws a combat character's HP bar each frame, plus stamina and, for players, arrow and
 * effigy-charge meters. Update must run before Draw because it sets the eased depletion values
 * (lerp, staminaLerp, lerpArrows) and the canAnimateDown flag that Draw reads. Player bars sit at
 * a fixed screen spot and show stamina balls, small stamina balls next to the character and, with
 * the Goddess_Power skill, effigy and skill meters. Opponent bars follow the combat location and
 * show a stamina strip. End must be called to remove the effigy input icon's overlay root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

using TopDownEditor.NewUI;

namespace TopDownEditor.Combat
{
    class HealthBar
    {
        private static readonly Color EffigyColor = new Color(200, 36, 200);
        private static readonly Color BoundlessColor = new Color(0, 255, 220);
        private static readonly Color HammerfallColor = new Color(247, 56, 74);

        /// <summary>
        /// Fill colours indexed by HP in thirds: Draw uses floor(HP/MaxHP*3) clamped to 0..2, so
        /// 50/100 gives 1.5 → index 1, and full HP clamps 3 to index 2.
        /// </summary>
        private static readonly Color[] Colors = new[]
        {
            new Color(196, 36, 48),
            new Color(255, 162, 20),
            new Color(90, 197, 79)
        };

        private Character character;

        /// <summary>
        /// True while a player bar's front fraction is above 0.8 in the latest Draw; it is reset at
        /// the start of every Draw.
        /// </summary>
        public bool Flashing { get; private set; }

        private NewSprite spriteOuter;
        private NewSprite spriteStaminaBall;
        private SpriteFrame spriteFrameInner;
        private SpriteFrame spriteFrameStamina;

        private NewSprite spriteEffigyOuter;
        private SpriteFrame spriteFrameEffigyInner;
        private InputIcon effigyInputIcon;

        private SpriteFrame spriteFramePlayerSmallSkill;
        private SpriteFrame spriteFramePlayerBigSkill;

        private List<NewSprite> arrows;
        private NewSprite miniStamina;

        /// <summary>
        /// lerp is the eased depleted share of HP (0 full, 1 empty) and targetLerp the exact share;
        /// lerpArrows eases toward the held arrow count.
        /// </summary>
        private float lerp;
        private float targetLerp;
        private float lerpArrows;

        private float miniStaminaValue;

        /// <summary>
        /// Depleted share of stamina; it is eased only while the character is hit frozen and is
        /// exact otherwise.
        /// </summary>
        private float staminaLerp;
        private float targetStaminaLerp;

        private bool canAnimateDown;
        private bool inverse;
        private bool elite;

        /// <summary>
        /// counter counts Draws since HP last changed and drives the 4-on, 4-off blinks;
        /// lastKnownHP lets Update detect that change.
        /// </summary>
        private int counter;
        private int lastKnownHP;

        public bool Visible = true;

        private int MaxHP
        {
            get
            {
                return !overrideMaxHP.HasValue ? character.Stats.Health : overrideMaxHP.Value;
            }
        }

        private int? overrideMaxHP;
        /// <summary>
        /// True once eased depletion passes 0.99. Draw then draws nothing, and StaminaBar also
        /// stops drawing.
        /// </summary>
        public bool VisuallyDepleted
        {
            get
            {
                return lerp > 0.99f;
            }
        }

        /// <summary>
        /// Number of Boundless and Hammerfall skills held, 0 to 2. It picks one of three effigy
        /// outlines and decides which skill meters exist.
        /// </summary>
        private int extraSkills;

        /// <summary>
        /// Players always use the Combat/UI atlas, while opponents use the elite atlas when elite
        /// is set; inverse and overrideMaxHP only change how HP is shown.
        /// </summary>
        public HealthBar(Character character, bool inverse = false, int? overrideMaxHP = default(int?), bool elite = false)
        {
            string atlasID = elite ? "Combat/UI/Elite" : "Combat/UI";

            this.character = character;

            this.inverse = inverse;
            this.overrideMaxHP = overrideMaxHP;
            this.elite = elite;

            if (character.Player)
            {
                spriteOuter = new NewSprite("Combat/UI", "player_health_outer", 2).SetOrigin(MonoProtoFramework.NewSprites.NewSprite.Origins.BottomCenter);
                // Five vertical slices, one for each max stamina from 3 upward; Update picks slice
                // MaxStamina - 3, so a max of 5 uses slice 2.
                spriteOuter.Slice(1, 5);
                spriteFrameInner = SpriteSheets.GetSpriteFrame("Combat/UI", "player_health_inner");
                spriteStaminaBall = new NewSprite("Combat/UI", "player_stamina_inner", 2);
                // Slice 11 is a full ball and slices 0 to 10 are partly filled balls.
                spriteStaminaBall.Slice(12, 1);

                miniStamina = new NewSprite("Combat/UI", "stamina", 2);
                // Fill levels 0 to 3 for the small balls drawn next to the character.
                miniStamina.Slice(4, 1);

                if (GameStatePlayGame.player.HasSkill(SkillID.Goddess_Power))
                {
                    spriteFrameEffigyInner = SpriteSheets.GetSpriteFrame("Combat/UI", "player_effigy_charge_inner");

                    extraSkills = 0;
                    if (GameStatePlayGame.player.HasSkill(SkillID.Boundless))
                        extraSkills++;

                    if (GameStatePlayGame.player.HasSkill(SkillID.Hammerfall))
                        extraSkills++;

                    spriteEffigyOuter = new NewSprite("Combat/UI", extraSkills == 2 ? "player_effigy_charge3_outer" : extraSkills == 1 ? "player_effigy_charge2_outer" : "player_effigy_charge1_outer", 2);

                    if (extraSkills >= 1)
                        spriteFramePlayerBigSkill = SpriteSheets.GetSpriteFrame("Combat/UI", "player_bigskill");

                    if (extraSkills >= 2)
                        spriteFramePlayerSmallSkill = SpriteSheets.GetSpriteFrame("Combat/UI", "player_smallskill");

                    UIRoot overlayRoot = UIManagerBase.Instance.AddNewOverlayRoot(UIRoot.OverlayLayers.Menu);
                    effigyInputIcon = new InputIcon(overlayRoot, Input.CombatActions.Effigy, InputIcon.Alts.None, InputIcon.MouseMotions.None, new Point(234, 24));
                }
            }
            else
            {
                spriteOuter = new NewSprite(atlasID, "opponent_health_outer", 2).SetOrigin(MonoProtoFramework.NewSprites.NewSprite.Origins.BottomCenter);
                spriteFrameInner = SpriteSheets.GetSpriteFrame(atlasID, "opponent_health_inner");
                spriteFrameStamina = SpriteSheets.GetSpriteFrame(atlasID, "opponent_stamina");
            }
        }

        public void End()
        {
            // Only players with Goddess_Power own an icon; destroying its root removes the overlay
            // root that the constructor added.
            if (effigyInputIcon != null)
            {
                effigyInputIcon.Root.Destroy();
            }
        }

        public void Update(Vector2 position, bool canAnimateDown)
        {
            if (character.Player)
            {
                // The sprites are re-picked on every update, so the Boundless look follows the
                // player's current state.
                spriteStaminaBall.SetSprite("Combat/UI", ((Player)character).Boundless ? "player_stamina_inner_boundless" : "player_stamina_inner");
                miniStamina.SetSprite("Combat/UI", ((Player)character).Boundless ? "stamina_boundless" : "stamina");

                position = new Vector2(160, 32);
                spriteOuter.CurrentSliceY = character.Config.MaxStamina - 3;

                UpdateArrows(position);

                if (miniStaminaValue < (int)character.Stamina)
                    miniStaminaValue = Math.Min((int)character.Stamina, miniStaminaValue + .2f);
                if (miniStaminaValue > (int)character.Stamina)
                    miniStaminaValue = Math.Max((int)character.Stamina, miniStaminaValue - .2f);
            }

            this.canAnimateDown = canAnimateDown;

            // Opponent bars are placed in world space, so the combat location is subtracted to get
            // the screen position.
            spriteOuter.Update(position - (character.Player ? Vector2.Zero : Combat.Instance.CombatLocationV));

            targetLerp = 1 - MathHelper.Clamp(character.HP / (float)MaxHP, 0, 1);
            // Each update moves the depletion an eighth of the remaining gap, but only when the
            // character is dead or animation is allowed without a half hit freeze; going from 0
            // toward 0.5, the first step gives 0.0625.
            if (character.HP <= 0 || (!character.HalfHitFrozen && canAnimateDown))
                lerp += (targetLerp - lerp) / 8;

            targetStaminaLerp = 1 - MathHelper.Clamp(character.Stamina / character.Config.MaxStamina, 0, 1);
            if (character.HitFrozen)
            {
                if (!character.HalfHitFrozen && canAnimateDown)
                    staminaLerp += (targetStaminaLerp - staminaLerp) / 8;
            }
            else
                staminaLerp = targetStaminaLerp;

            // The snap also fires whenever lerp is above its target, so a heal or regen shows at
            // once while a loss eases; inside 0.001 below the target, it ends the easing tail.
            if (lerp > targetLerp - .001f)
                lerp = targetLerp;
            if (staminaLerp > targetStaminaLerp - .001f)
                staminaLerp = targetStaminaLerp;

            // A changed HP restarts the blink cycle that Draw uses.
            if (lastKnownHP != character.HP)
                counter = 0;

            lastKnownHP = character.HP;
        }

        private void UpdateArrows(Vector2 position)
        {
            // Without a bow, the method returns before creating anything, so arrows stays null and
            // Draw skips them.
            if (!(character as Player).HasBow)
                return;

            // The list is built once, sized by MaxArrows at the first call.
            if (arrows == null)
            {
                arrows = new List<NewSprite>();
                for (int i = 0; i < ((Player)character).MaxArrows; i++)
                {
                    NewSprite arrowSprite = new NewSprite("Combat/UI", "arrow", 2);
                    arrowSprite.Slice(2, 1);
                    arrows.Add(arrowSprite);
                }
            }

            int max = ((Player)character).MaxArrows;
            int arrowCount = ((Player)character).Arrows;

            // lerpArrows moves 40% of the gap per update; falling from 3 toward 2, it goes 2.6,
            // then 2.36.
            lerpArrows += (arrowCount - lerpArrows) * .4f;

            for (int i = 0; i < max; i++)
            {
                Vector2 offset = position + new Vector2(-96, 64) + new Vector2(i * 24, 0);
                // Slice 1 marks the last held arrow and every empty slot; slice 0 marks the rest.
                arrows[i].CurrentSliceX = i >= arrowCount - 1 ? 1 : 0;
                // Empty slots slide right as lerpArrows falls: slot 2 with lerpArrows 2.6 moves (3
                // - 2.6) * 32 = 12.8 px, nearing 32 px as it reaches 2.
                if (i >= arrowCount)
                    offset.X += (i + 1 - lerpArrows) * 32;
                arrows[i].Update(offset);
            }
        }

        public void Draw()
        {
            if (!Visible)
                return;

            // Flashing is cleared before the depleted return, so hidden bars report false.
            Flashing = false;

            if (VisuallyDepleted)
                return;

            counter++;

            Vector2 posOffset = Vector2.Zero;
            if (character.Player)
                posOffset += new Vector2(10, 8);

            int w = spriteOuter.SpriteFrame.SourceSize.X;
            int iw = spriteFrameInner.Frame.Size.X;

            Vector2 offset = new Vector2(-w, 0);

            // An odd outline width such as 45 gives -45, which becomes -44 and keeps the offset
            // even.
            if (offset.X % 2 != 0)
                offset.X++;

            if (character.Player)
                offset.X += 68;

            // Each fraction is the share cut off a fill's right end. With inverse set, the front
            // and trailing fractions swap roles and are flipped, so the bar fills as HP is lost.
            float lerp = inverse ? 1 - this.lerp : this.targetLerp;
            float lerp2 = inverse ? 1 - this.targetLerp : this.lerp;

            spriteOuter.Draw();

            // The trailing white layer is solid while animation is allowed; otherwise it blinks 4
            // of every 8 Draws after the last HP change.
            if (!character.HalfHitFrozen && canAnimateDown || counter % 8 < 4)
            {
                spriteFrameInner.Draw(spriteOuter.drawPosition + offset + posOffset, Color.White, 0f, null, SpriteEffects.None, true, null, false,
                    new Rectangle?(new Rectangle(0, 0, (int)Math.Round(iw * lerp2), 0)), new Vector2(2), false, false);
            }

            Color innerColor = Colors[(int)Math.Floor(MathHelper.Clamp(character.HP / (float)MaxHP * 3, 0, 2))];

            // Without inverse, this means less than a fifth of MaxHP is left; the fill then turns
            // white for 2 of every 16 update frames.
            if (character.Player && lerp > .8f)
            {
                Flashing = true;
                if (BaseGame.UpdateFrames % 16 < 2)
                    innerColor = Color.White;
            }

            spriteFrameInner.Draw(spriteOuter.drawPosition + offset + posOffset, innerColor, 0f, null, SpriteEffects.None, true, null, false,
                 new Rectangle?(new Rectangle(0, 0, (int)Math.Round(iw * lerp), 0)), new Vector2(2), false, false);

            if (character.Player)
            {
                // The row starts 28 px further left for each max stamina above 3, matching the
                // wider outline slice.
                Vector2 stamPos = (spriteOuter.drawPosition + offset + posOffset) + new Vector2(128 - (character.config.MaxStamina - 3) * 28, 22);
                // Stamina is a float, so a partial last ball is also drawn: with Stamina 2.5,
                // balls 0 and 1 use slice 11 and ball 2 uses slice (int)(0.5 * 11) = 5.
                for (int i = 0; i < character.Stamina; i++)
                {
                    if (i < (int)character.Stamina)
                        spriteStaminaBall.CurrentSliceX = 11;
                    else
                        spriteStaminaBall.CurrentSliceX = (int)((character.Stamina - i) * 11);

                    spriteStaminaBall.SetPosition(stamPos);
                    spriteStaminaBall.Draw();
                    stamPos.X += 28;
                }

                if (spriteFrameEffigyInner != null)
                {
                    Vector2 pos = spriteOuter.drawPosition + new Vector2(160, 0);

                    spriteEffigyOuter.SetPosition(pos);
                    spriteEffigyOuter.Draw();

                    bool isFull = Combat.Instance.Player.EffigyChargeNormalized >= 1f;

                    // The input prompt shows only when the charge is full in a combat room, and it
                    // drops 1 px below its original offset while full.
                    effigyInputIcon.Visible = Combat.Instance.CurrentRoom.IsCombatRoom && Combat.Instance.Player.EffigyChargeNormalized >= 1f;
                    effigyInputIcon.Offset.Y = effigyInputIcon.OriginalOffset.Y + (isFull ? 1 : 0);

                    Color effigyColor = isFull ? Color.Lerp(EffigyColor, Color.White, (float)Math.Sin(BaseGame.UpdateFrames / 15f)) : EffigyColor;
                    // (1 - charge) of the frame width is cut off the right end, so the fill grows
                    // with charge.
                    spriteFrameEffigyInner.Draw(spriteEffigyOuter.drawPosition + new Vector2(8), effigyColor, 0f, null, SpriteEffects.None, true, null, false,
                         new Rectangle?(new Rectangle(0, 0, (int)Math.Round(spriteFrameEffigyInner.Frame.Width * (1 - Combat.Instance.Player.EffigyChargeNormalized)), 0)), new Vector2(2), false, false);

                    if (spriteFramePlayerBigSkill != null)
                    {
                        // The big meter shows Boundless charge when that skill is held and
                        // Hammerfall charge otherwise.
                        float amt = GameStatePlayGame.player.HasSkill(SkillID.Boundless) ? Combat.Instance.Player.BoundlessChargeNormalized : Combat.Instance.Player.HammerfallChargeNormalized;
                        Color tintColor = GameStatePlayGame.player.HasSkill(SkillID.Boundless) ? BoundlessColor : HammerfallColor;
                        spriteFramePlayerBigSkill.Draw(spriteEffigyOuter.drawPosition + new Vector2(16, 32), tintColor, 0f, null, SpriteEffects.None, true, null, false,
                             new Rectangle?(new Rectangle(0, 0, (int)Math.Round(spriteFramePlayerBigSkill.Frame.Width * (1 - amt)), 0)), new Vector2(2), false, false);

                        // This frame exists only with both skills, so the big meter then shows
                        // Boundless and this one shows Hammerfall.
                        if (spriteFramePlayerSmallSkill != null)
                        {
                            spriteFramePlayerSmallSkill.Draw(spriteEffigyOuter.drawPosition + new Vector2(24, 40), HammerfallColor, 0f, null, SpriteEffects.None, true, null, false,
                                 new Rectangle?(new Rectangle(0, 0, (int)Math.Round(spriteFramePlayerSmallSkill.Frame.Width * (1 - Combat.Instance.Player.HammerfallChargeNormalized)), 0)), new Vector2(2), false, false);
                        }
                    }
                }

                // The small balls are hidden when combat bans them, on victory, while the player
                // is leaving or while at a campfire.
                if (!Combat.Instance.BanStaminaBalls && !(character as Player).Victory && (int)(character as Player).LeaveDirection == 0 && character.State != Character.States.Campfire)
                {
                    Vector2 offsetAmount = Vector2.Zero;
                    // Without stamina regen, the row jitters horizontally by
                    // Math.Round(Math.Sin(frames)), which is -1, 0 or 1 px.
                    if (character.Status_NoStaminaRegen > 0)
                        offsetAmount.X = (float)Math.Round(Math.Sin(BaseGame.UpdateFrames));

                    for (int i = 0; i < character.Config.MaxStamina; i++)
                    {
                        // With Stamina 1.5, ball 0 clamps 4.5 to slice 3, ball 1 gets (int)1.5 =
                        // 1, and ball 2 clamps -1.5 to 0.
                        miniStamina.CurrentSliceX = (int)MathHelper.Clamp((character.Stamina - i) * 3, 0, 3);
                        miniStamina.SetPosition(character.Position - Combat.Instance.CombatLocationV + offsetAmount + new Vector2(character.Config.MaxStamina * -9, 0) + new Vector2(i * 18, 16));
                        miniStamina.Draw();
                    }
                }
            }
            else
            {
                // iw is reused here for the width of the stamina strip.
                iw = spriteFrameStamina.Frame.Size.X;

                Vector2 stamPos = (spriteOuter.drawPosition + offset + posOffset) + new Vector2(8, 22);
                if (elite)
                    stamPos.Y += 8;

                // The trailing white strip always blinks; it stands out only while staminaLerp
                // lags behind its target during a hit freeze.
                if (counter % 8 < 4)
                {
                    spriteFrameStamina.Draw(stamPos, Color.White, 0f, null, SpriteEffects.None, true, null, false,
                        new Rectangle?(new Rectangle(0, 0, (int)Math.Round(iw * staminaLerp), 0)), new Vector2(2), false, false);
                }


                // The blue front shows what is left once the target depletion is cut off; the
                // blinking white segment behind it trails via staminaLerp.
                spriteFrameStamina?.Draw(stamPos, new Color(0, 152, 220), 0f, null, SpriteEffects.None, true, null, false,
                    new Rectangle?(new Rectangle(0, 0, (int)Math.Round(iw * targetStaminaLerp), 0)), new Vector2(2), false, false);
            }

            if (arrows != null)
            {
                for (int i = 0; i < arrows.Count; i++)
                {
                    // An arrow is drawn while i + 1 < lerpArrows + 0.9: with lerpArrows 2.2, slot
                    // 2 passes (3 < 3.1), and it vanishes once lerpArrows drops below 2.1.
                    if (i + 1 < lerpArrows + .9f)
                        arrows[i].Draw();
                }
            }
        }
    }
}
