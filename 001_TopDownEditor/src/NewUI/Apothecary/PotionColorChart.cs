/*
 * Shows a draggable colour-chart panel on the apothecary screen with eight tinted glyphs arranged
 * in a ring around its centre. On each update the chart decides whether the glyphs are active from
 * the drag feature's state and the left mouse button. Each glyph then eases its own size and its
 * distance from the centre toward full or toward nothing. While the left button is held, the
 * chart's offset accelerates upward, and once the button is let go it drifts back down. In both
 * cases the offset is clamped to the drag feature's limits and is written to the panel only when
 * the drag feature is not Released.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Apothecary
{
    class PotionColorChart : UIElementBase
    {
        /// <summary>
        /// Chart motion state: velocity is movement per update in pixels (only Y changes), and
        /// offset is the panel position it builds up and writes back into the dragged sprite.
        /// </summary>
        Vector2 velocity;
        Vector2 offset;

        /// <summary>
        /// Drag feature attached to the chart sprite; its State decides whether Update writes the
        /// sprite's position.
        /// </summary>
        UIFeature_Draggable draggable;

        /// <summary>
        /// One coloured marker on the chart ring that grows from zero size to full size while
        /// sliding from its starting offset out to twice that distance from the centre.
        /// </summary>
        class Glyph : UIElementBase
        {
            /// <summary>
            /// Animation progress in [0, 1]. At 0 the glyph has zero size at its starting offset,
            /// and at 1 it is full size at double the offset.
            /// </summary>
            float lerp;

            /// <summary>
            /// Set by the chart on each update. The glyph only eases toward it by 0.05 per update,
            /// so a full grow or shrink takes 20 updates.
            /// </summary>
            public bool Active
            {
                get; set;
            }

            Apothecary apothecary;

            UISprite sprite;

            /// <summary>
            /// Ring position given at construction and the start point of the outward slide.
            /// </summary>
            Vector2 originalOffset;

            Vector2 offset;

            /// <summary>
            /// Full sprite size captured once and used as 100% when scaling in Update.
            /// </summary>
            Vector2 spriteSize;

            UIFeature_Draggable draggable;

            public Glyph(UIElementBase parent, UIFeature_Draggable parentDraggable, PotionIngredient.PotionColors color, Vector2 offset, Apothecary apothecary)
                : base(parent, new Rectangle(offset.ToPoint(), Point.Zero), false)
            {
                this.apothecary = apothecary;
                draggable = parentDraggable;

                originalOffset = offset;
                string spriteName;

                // Picks the sheet entry for the colour. Any colour not listed, such as White,
                // falls back to the white glyph.
                switch (color)
                {
                    case PotionIngredient.PotionColors.Black:
                        spriteName = "miniglyph_black";
                        break;
                    case PotionIngredient.PotionColors.Blue:
                        spriteName = "miniglyph_blue";
                        break;
                    case PotionIngredient.PotionColors.Orange:
                        spriteName = "miniglyph_orange";
                        break;
                    case PotionIngredient.PotionColors.Red:
                        spriteName = "miniglyph_red";
                        break;
                    case PotionIngredient.PotionColors.Green:
                        spriteName = "miniglyph_green";
                        break;
                    case PotionIngredient.PotionColors.Yellow:
                        spriteName = "miniglyph_yellow";
                        break;
                    case PotionIngredient.PotionColors.Purple:
                        spriteName = "miniglyph_purple";
                        break;
                    default:
                        spriteName = "miniglyph_white";
                        break;
                }

                sprite = new UISprite(this, "UI_Apothecary", spriteName, Point.Zero).Align(Aligns.Center) as UISprite;
                sprite.SetColor(PotionIngredient.PotionColorToColor(color));

                // Every glyph except Black gets a one-pixel black outline.
                if (color != PotionIngredient.PotionColors.Black)
                {
                    sprite.Sprite.SetOutline(Color.Black, 1, false);
                }

                spriteSize = sprite.Offset.Size.ToVector2();
            }

            protected override void Update()
            {
                // Steps progress up or down by 0.05 and clamps it, so a half-grown glyph reverses
                // smoothly if Active flips partway.
                lerp = MathHelper.Clamp(lerp + (Active ? 0.05f : -0.05f), 0, 1);

                // In Complete mode the glyphs snap to hidden whatever Active says.
                if (apothecary.Mode == Apothecary.Modes.Complete)
                {
                    lerp = 0;
                }

                // Smooth-stepped position between the ring offset and twice it. For example, a
                // ring offset of (24, 0) at lerp 0.5 lands at (36, 0).
                offset = Vector2.SmoothStep(originalOffset, originalOffset * 2, lerp);
                Offset.Location = offset.ToPoint();

                // Size scales linearly with lerp, unlike the smoothed position. Truncation to int
                // means very small lerp values give zero size.
                sprite.SetWidth((int)(lerp * spriteSize.X));
                sprite.SetHeight((int)(lerp * spriteSize.Y));
            }
        }

        /// <summary>
        /// The eight ring glyphs, whose Active flag the chart sets together.
        /// </summary>
        List<Glyph> glyphs;

        public PotionColorChart(Apothecary apothecary, Point offset)
            : base(apothecary, new Rectangle(offset, Point.Zero), false)
        {
            // Chart body sprite. The glyphs are its children, so they move with it when it is
            // dragged or slid.
            var element = new UISprite(this, "UI_Apothecary", "potion_colorchart", new Point(4, 16));
            element.TutorialFlash = true;

            draggable = element.AddFeature(new UIFeature_Draggable(element), true) as UIFeature_Draggable;

            glyphs = new List<Glyph>(8);

            // Each glyph's start offset comes from VectorMath.Move with its own angle and 24. The
            // eight angles cover every 45-degree direction once, since -225 equals 135, 225 equals
            // -135 and 270 equals -90.
            glyphs.Add(new Glyph(element, draggable, PotionIngredient.PotionColors.Blue, VectorMath.Move(MathHelper.ToRadians(-225), 24), apothecary).Align(Aligns.Center) as Glyph);
            glyphs.Add(new Glyph(element, draggable, PotionIngredient.PotionColors.Green, VectorMath.Move(MathHelper.ToRadians(45), 24), apothecary).Align(Aligns.Center) as Glyph);
            glyphs.Add(new Glyph(element, draggable, PotionIngredient.PotionColors.Yellow, VectorMath.Move(MathHelper.ToRadians(0), 24), apothecary).Align(Aligns.Center) as Glyph);
            glyphs.Add(new Glyph(element, draggable, PotionIngredient.PotionColors.Orange, VectorMath.Move(MathHelper.ToRadians(-45), 24), apothecary).Align(Aligns.Center) as Glyph);
            glyphs.Add(new Glyph(element, draggable, PotionIngredient.PotionColors.Red, VectorMath.Move(MathHelper.ToRadians(225), 24), apothecary).Align(Aligns.Center) as Glyph);
            glyphs.Add(new Glyph(element, draggable, PotionIngredient.PotionColors.Purple, VectorMath.Move(MathHelper.ToRadians(180), 24), apothecary).Align(Aligns.Center) as Glyph);
            glyphs.Add(new Glyph(element, draggable, PotionIngredient.PotionColors.White, VectorMath.Move(MathHelper.ToRadians(90), 24), apothecary).Align(Aligns.Center) as Glyph);
            glyphs.Add(new Glyph(element, draggable, PotionIngredient.PotionColors.Black, VectorMath.Move(MathHelper.ToRadians(270), 24), apothecary).Align(Aligns.Center) as Glyph);
        }

        protected override void Update()
        {
            foreach (var glyph in glyphs)
            {
                // By default the glyphs show only while the drag feature is Released; the
                // held-button branch below overrides this and shows them all.
                glyph.Active = draggable.State == UIFeature_Draggable.States.Released;
            }

            if (Root.ActionHeld(UIManagerBase.Actions.ClickLeft))
            {
                // Upward speed grows by 0.15 per update. After four updates velocity is -0.6, and
                // the chart has moved 1.5 pixels up (0.15 + 0.3 + 0.45 + 0.6).
                velocity.Y -= 0.15f;

                // Drops any leftover downward speed from the falling branch, so the upward motion
                // takes over at once.
                if (velocity.Y > 0)
                {
                    velocity.Y = 0;
                }

                offset += velocity;
                // Clamping happens after moving, so the panel stays within the drag limits.
                // Velocity itself is not reset, so it keeps building while the panel is pinned at
                // a limit.
                offset = draggable.ClampVectorToLimits(offset);

                // When Released, the offset still advances but the sprite is left where it is.
                if (draggable.State != UIFeature_Draggable.States.Released)
                {
                    draggable.Element.Offset.Location = offset.ToPoint();
                }

				foreach (var glyph in glyphs)
				{
					glyph.Active = true;
				}
                
            }
            else
            {
                // Released with no button held: offset is resynced from the sprite's actual
                // position and the update stops, so the next slide starts from there.
                if (draggable.State == UIFeature_Draggable.States.Released)
                {
                    velocity = Vector2.Zero;
                    offset = draggable.Element.Offset.Location.ToVector2();
                    return;
                }

                // Falling cancels any upward speed, then accelerates downward by 0.05 per update,
                // a third of the rise rate.
                if (velocity.Y < 0)
                {
                    velocity.Y = 0;
                }

                velocity.Y += 0.05f;

                offset += velocity;
                offset = draggable.ClampVectorToLimits(offset);

                draggable.Element.Offset.Location = offset.ToPoint();
            }
        }
    }
}
