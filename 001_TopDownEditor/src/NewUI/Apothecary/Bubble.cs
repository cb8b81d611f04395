/*
 * Animates a short-lived bubble that rises, sways and steps through its colour's frames, and
 * recycles instances through a shared static pool. GetFromPool hands out a pooled or new bubble,
 * and Update advances its life each frame. Once life reaches 1, Update calls ReturnToPool, which
 * resets the counters and detaches the bubble for the next GetFromPool.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;

using System.Collections.Generic;
using System.Linq;
using static MonoProtoFramework.BaseGame;

namespace TopDownEditor.NewUI.Apothecary
{
    public class Bubble : MonoProtoFramework.NewUI.UIElementBase
    {
        static List<Bubble> pool = new List<Bubble>(32);

        /// <summary>
        /// Reuses the last returned bubble if there is one; a reused bubble keeps the lifeSpeed and
        /// sprite row chosen in its constructor.
        /// </summary>
        public static Bubble GetFromPool(UIElementBase parent, Point offset, PotionIngredient.PotionColors color = PotionIngredient.PotionColors.White)
        {
            if(pool.Count == 0)
            {
                return new Bubble(parent, offset, color) { HAlign = HAligns.Center };
            }

            var hat = pool.Last();
            pool.Remove(hat);
            hat.SetOffsetAndBase(offset);
            hat.SetParent(parent, false);
            hat.SetPotionColor(color);
            return hat;
        }

        public static void ReturnToPool(Bubble bubble)
        {
            bubble.frames = 0;
            bubble.life = 0;
            bubble.yOffset = 0;
            bubble.SetParent(null, false);
            pool.Add(bubble);
        }

        
        int baseX;
        int baseY;
        int frames;
        int baseSliceX;
        float life;
        float lifeSpeed;
        float yOffset;
        float ySpeedMultiplier;
        UISprite sprite;

        Bubble(UIElementBase parent, Point offset, PotionIngredient.PotionColors potionColor = PotionIngredient.PotionColors.White) : base(parent, new Rectangle(offset, Point.Zero), false)
        {
            // Next(25) gives 0 to 24, so lifeSpeed is 0.01 to 0.058, which is a life of about 17
            // to 100 frames.
            lifeSpeed = 0.01f + (randgenerator.Next(25) / 500f);
            sprite = new UISprite(this, "UI_Apothecary", "potion_bubble_a") { HAlign = HAligns.Center, VAlign = VAligns.Center };
            // The 56 columns fit eight colours of seven frames each, matching the multiples of 7
            // returned by PotionColourToSliceX.
            sprite.Sprite.SliceBordered(56, 4);
            sprite.Sprite.CurrentSliceY = randgenerator.Next(4);
            SetOffsetAndBase(offset);
            ySpeedMultiplier = 1;
            SetPotionColor(potionColor);
        }

        void SetOffsetAndBase(Point offset)
        {
            Offset.Location = offset;
            baseX = offset.X;
            baseY = offset.Y;
        }

        public void SetPotionColor(PotionIngredient.PotionColors potionColor)
        {
            baseSliceX = PotionColourToSliceX(potionColor);
        }

        int PotionColourToSliceX(PotionIngredient.PotionColors color)
        {
            switch (color)
            {
                case PotionIngredient.PotionColors.Black:
                    return 28;
                case PotionIngredient.PotionColors.White:
                    return 42;
                case PotionIngredient.PotionColors.Red:
                    return 7;
                case PotionIngredient.PotionColors.Green:
                    return 49;
                case PotionIngredient.PotionColors.Blue:
                    return 35;
                case PotionIngredient.PotionColors.Orange:
                    return 14;
                case PotionIngredient.PotionColors.Yellow:
                    return 21;
                case PotionIngredient.PotionColors.Purple:
                default:
                    return 0;
            }
        }

        protected override void Update()
        {
            frames++;
            life += lifeSpeed;
            // yOffset falls by 10 per unit of life, so each bubble rises about 10 pixels over its
            // life whatever its speed.
            yOffset -= 10 * lifeSpeed * ySpeedMultiplier;
            
            // After truncation the sway stays mostly within one pixel either side.
            Offset.X = baseX + (int)(Math.Sin(frames * 0.1f) * 2);
            Offset.Y = baseY + (int)yOffset;
            // Walks the colour's seven frames as life runs from 0 to 1; for example, life 0.5 at
            // base 14 shows column 17.
            sprite.Sprite.CurrentSliceX = baseSliceX + (int)(life * 7);

            // The bubble recycles itself from inside its own Update.
            if(life >= 1f)
            {
                ReturnToPool(this);
            }
        }
    }
}
