/*
 * Runs the cauldron of the potion mini-game. Ingredients push per-colour swings and a temperature
 * offset into it, and each frame it settles Temperature from that offset plus the burner handle,
 * spawns glyphs while a colour is out of balance and bubbles while hot, and drives the ice pieces
 * and loop volumes from Temperature. Once enough ingredients are in and neither colour nor
 * temperature needs fixing, it adds a bottle and switches the shared Apothecary into pouring mode.
 * From then on Update only lifts the cauldron and ends the mini-game after 180 frames, and in
 * Complete mode it only lowers the cauldron back.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using static MonoProtoFramework.BaseGame;

namespace TopDownEditor.NewUI.Apothecary
{
    public class PotionBoiler : MonoProtoFramework.NewUI.UIElementBase
    {
        /// <summary>
        /// This is the temperature band counted as good; outside it RequireTemperatureFixing is
        /// true, and ice only shows at or below the low edge.
        /// </summary>
        const float TEMPERATURE_LOW = 0.34f;
        const float TEMPERATURE_HIGH = 0.66f;

        public int IngredientsAdded { get; private set; }
        /// <summary>
        /// Holds the accumulated imbalance for each colour, with one entry for every PotionColors
        /// value; a colour is out of balance while its entry is above 0.
        /// </summary>
        Dictionary<PotionIngredient.PotionColors, float> colorSwing;
        PotionIngredient.PotionColors mainColorSwing;
        int frames;
        int glyphCounter;
        public float SecondsPotionWasBad { get { return framesPotionIsBad / 60f; } }
        int ingredientLimit;
        int pourCounter;
        /// <summary>
        /// Starts high so a fresh potion gets no 90-frame grace period; RequireFixing zeroes it
        /// while anything is off.
        /// </summary>
        int framesSincePotionIsGood;
        /// <summary>
        /// Counts only while a colour needs fixing, not while the temperature is off, and
        /// SecondsPotionWasBad reads it at 60 frames per second.
        /// </summary>
        int framesPotionIsBad;
        float temperatureOffset;
        public float Temperature { get; private set; }
        float tempChangevelocity;

        UIElementBase contents;
        UIElementBase cauldronSprite;
        UIElementBase front;
        UIElementBase cauldronBase;
        UIElementBase thermometer;
        Vector2 velocity;
        Vector2 offset;
        public Point CauldronBase { get { return cauldronBase.Offset.Location; } }
        ApothecaryContainer bottle;
        public Apothecary Apothecary { get; private set; }
        SoundEffectInstance loop1;
        SoundEffectInstance loop2;

        Fire fire;
        Ice[] ice;
        List<int> iceOrder;

        public PotionBoiler(Apothecary apothecary, Point offset, bool controlHandle = true) : base(apothecary, new Rectangle(offset, new Point(256,64)), false)
        {
            Apothecary = apothecary;
            // This background instance draws only the burner base and skips its Update; the second
            // Fire below holds the flame, the handle and the Value that Update reads.
            new Fire(this, new Point(16, 68), true, controlHandle).Align(Aligns.TopCenter);
            colorSwing = new Dictionary<PotionIngredient.PotionColors, float>();
            cauldronBase = new UIEmpty(this, new Point(16, 32)).Align(Aligns.TopCenter);
            cauldronSprite = new UISprite(cauldronBase, "UI_Apothecary", "cauldron").Align(Aligns.TopCenter);
            contents = new UIEmpty(cauldronBase, new Point(0, 40)).Align(Aligns.TopCenter);
            front = new UISprite(cauldronBase, "UI_Apothecary", "cauldron_front") { DrawLate = true }.Align(Aligns.TopCenter);
            fire = new Fire(this, new Point(16, 68), false, controlHandle).Align(Aligns.TopCenter) as Fire;

            // Eleven ice pieces sit 7 pixels apart with nox running from -5 to 5, raised by up to
            // 7 pixels at the ends and staggered over two rows; for example, i = 0 lands at (-19,
            // 51) and the middle piece i = 5 at (16, 70).
            int iceLength = 11;
            ice = new Ice[iceLength];
            iceOrder = new List<int>(iceLength);
            for (int i = 0; i < iceLength; i++)
            {
                float nox = (float)(i - iceLength / 2);
                var pos = new Point(16 + (int)(nox * 7), (int)(Math.Sin(-Math.Abs(nox / iceLength)) * 16));
                if(i % 2 == 1)
                {
                    pos.Y += 70;
                }
                else
                {
                    pos.Y += 58;
                }
                ice[i] = new Ice(this, pos, apothecary).Align(Aligns.Center) as Ice;
                iceOrder.Add(i);
            }
            // Random sort keys shuffle the indices, giving each piece a distinct divider from 1 to
            // 11 in ChangeTemp, so the pieces freeze in a random order.
            iceOrder = iceOrder.OrderBy(r => BaseGame.randgenerator.Next(1000)).ToList();

            foreach (PotionIngredient.PotionColors col in Enum.GetValues(typeof(PotionIngredient.PotionColors)))
            {
                colorSwing.Add(col, 0);
            }
            thermometer = new PotionThermometer(cauldronBase, new Point(-16,32), this).Align(Aligns.CenterRight);
            Temperature = 0.5f;
            loop1 = SoundManager.PlayLoopingSound("ApothecaryPotionLoop1", 0);
            loop2 = SoundManager.PlayLoopingSound("ApothecaryPotionLoop2", 0);
            framesSincePotionIsGood = 1000;
            // Both loops start at volume 0 and are stopped when the element closes.
            OnClose += StopSound;
        }

        /// <summary>
        /// Shakes the cauldron sprites, the thermometer and the ice, but not the contents or the
        /// fire.
        /// </summary>
        public void ShakeCauldron()
        {
            cauldronSprite.Shake(1, ShakeModes.Remove);
            front.Shake(1, ShakeModes.Remove);
            thermometer.Shake(1, ShakeModes.Remove);
            foreach (var ice in ice)
            {
                ice.Shake(1, ShakeModes.Remove);
            }
        }

        void StopSound()
        {
            loop1.Stop();
            loop2.Stop();
        }

        public void SetIngredientLimit(int limit)
        {
            ingredientLimit = limit;
        }

        /// <summary>
        /// For example, a TemperatureOffset of 1 adds about 0.21. Even at the ±0.65 clamp, the
        /// burner's full ±0.5 brings the target to 0.35 or 0.65, inside the good band. Update
        /// recomputes mainColorSwing as the strongest colour each frame.
        /// </summary>
        public void AddIngredient(PotionIngredient ingredient)
        {
            colorSwing[ingredient.PotionColor] += ingredient.ColorIntensity;
            temperatureOffset += ingredient.TemperatureOffset / 4.75f;
            temperatureOffset = MathHelper.Clamp(temperatureOffset, -0.65f, 0.65f);
            mainColorSwing = ingredient.PotionColor;
            IngredientsAdded++;
        }

        /// <summary>
        /// Because Update makes mainColorSwing the largest entry, this is true while any colour is
        /// above 0.
        /// </summary>
        bool RequireColorFixing()
        {
            return colorSwing[mainColorSwing] > 0;
            
        }

        bool RequireTemperatureFixing()
        {
            return Temperature < TEMPERATURE_LOW || Temperature > TEMPERATURE_HIGH;
        }

        /// <summary>
        /// This has a side effect: while colour or temperature is off it zeroes
        /// framesSincePotionIsGood. It keeps returning true until 90 good frames have passed, so a
        /// potion must stay balanced that long before it counts as finished.
        /// </summary>
        public bool RequireFixing()
        {
            if (RequireColorFixing() || RequireTemperatureFixing())
            {
                framesSincePotionIsGood = 0;
                return true;
            }
            
            if(framesSincePotionIsGood < 90)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing before the first ingredient. A fixer first drains the opposite colour while
        /// that colour is above -2; past that it raises its own colour, capped at 4, which
        /// unbalances the potion again. For example, a Blue fixer of 1 with Orange at 1.5 leaves
        /// Orange at 0.5, but with Orange at -2 it lifts Blue to 1.
        /// </summary>
        public void AddColorFixer(PotionIngredient.PotionColors color, float amount)
        {

            if (IngredientsAdded > 0)
            {
                if (colorSwing[InvertColor(color)] > -2)
                {
                    colorSwing[InvertColor(color)] -= amount;

                    return;
                }
                colorSwing[color] += amount;
                if(colorSwing[color] > 4)
                {
                    colorSwing[color] = 4;
                }
            }
        }

        /// <summary>
        /// Pairs the colours into four opposites; any unlisted value falls through to Purple.
        /// </summary>
        PotionIngredient.PotionColors InvertColor(PotionIngredient.PotionColors color)
        {
            switch (color)
            {
                
                case PotionIngredient.PotionColors.Black:
                    return PotionIngredient.PotionColors.White;
                case PotionIngredient.PotionColors.White:
                    return PotionIngredient.PotionColors.Black;
                case PotionIngredient.PotionColors.Blue:
                    return PotionIngredient.PotionColors.Orange;
                case PotionIngredient.PotionColors.Orange:
                    return PotionIngredient.PotionColors.Blue;
                case PotionIngredient.PotionColors.Green:
                    return PotionIngredient.PotionColors.Red;
                case PotionIngredient.PotionColors.Red:
                    return PotionIngredient.PotionColors.Green;
                case PotionIngredient.PotionColors.Purple:
                    return PotionIngredient.PotionColors.Yellow;
                case PotionIngredient.PotionColors.Yellow:
                default:
                    return PotionIngredient.PotionColors.Purple;
            }
        }

        protected override void Update()
        {
            // Complete and pouring modes bypass the simulation, so the per-frame checks and
            // TestComplete only run during normal play.
            if(Apothecary.Mode == Apothecary.Modes.Complete)
            {
                ReturnPotToFire();
                return;
            }

            if (Apothecary.Mode == Apothecary.Modes.PotionPouring)
            {
                PourPotion();
                return;
            }


            frames++;
            framesSincePotionIsGood++;
            glyphCounter++;
            // Stored here so that pouring and lowering start from the cauldron's current position.
            offset = cauldronBase.Offset.Location.ToVector2();
            var swing = colorSwing.First();
            // Ties keep the earlier entry, because only a strictly larger value replaces it.
            foreach (var col in colorSwing)
            {
                if (col.Value > swing.Value)
                {
                    swing = col;
                }
            }
            mainColorSwing = swing.Key;

            if (RequireColorFixing())
            {
                framesPotionIsBad++;
                // Glyphs come faster as the swing grows: a swing of 2 needs the counter above 70,
                // so one glyph appears every 71 frames.
                if (glyphCounter > 90 - (int)(colorSwing[mainColorSwing] * 10))
                {
                    glyphCounter = 0;
                    new PotionGlyph(this, mainColorSwing, colorSwing[mainColorSwing], new Point(16, 200)).Align(Aligns.TopCenter);
                    // Re-raises the foreground fire after each new glyph child is added.
                    BringChildToTop(fire);
                }
            }
            else
            {
                // With the counter at 100 while the potion is balanced, the first bad frame spawns
                // a glyph at once.
                glyphCounter = 100;
            }

            // loop1 follows Temperature directly, while loop2 stays silent up to 0.5 and is full
            // at 1; for example, Temperature 0.75 gives volumes of 0.75 and 0.5.
            loop1.Volume = MathHelper.Clamp(Temperature, 0, 1);
            loop2.Volume = MathHelper.Clamp((Temperature * 2) - 1, 0, 1);

            

            // The target is 0.5 plus the ingredients' offset plus the burner's -0.5 to 0.5,
            // clamped to 0..1; for example, an offset of 0.2 with the handle at 0.8 targets 1.0.
            // tempChangevelocity carries the easing state between frames.
            var targetTemperature = MathHelper.Clamp(0.5f + temperatureOffset + fire.Value, 0, 1);
            Temperature = VectorMath.VelocityMove(Temperature, targetTemperature, ref tempChangevelocity, 0.025f, 0.5f);
            if (Temperature > TEMPERATURE_HIGH)
            {
                // The bubble count grows above 0.75: Temperature 0.7 gives one bubble per frame,
                // 0.8 gives two and 1.0 gives four.
                for (int i = 0; i < 1 + (Temperature - 0.75f) * 10; i++)
                {
                    AddBubble();
                }
            }

            for (int i = 0; i < ice.Length; i++)
            {
                ice[i].ChangeTemp(Temperature, iceOrder[i] + 1);
            }

            TestComplete();
        }

        void ReturnPotToFire()
        {
            // Eases the cauldron base's Y toward 32 with X unchanged, sharing the offset and
            // velocity fields with PourPotion.
            offset = VectorMath.VelocityMove(offset, new Vector2(offset.X, 32), ref velocity, 0.2f, 1f);
            cauldronBase.Offset.Location = offset.ToPoint();
        }

        void PourPotion()
        {
            offset = VectorMath.VelocityMove(offset, new Vector2(offset.X, -52), ref velocity, 0.2f, 1f);
            cauldronBase.Offset.Location = offset.ToPoint();
            pourCounter++;

            // Pouring lasts 180 frames in this mode before the mini-game is completed.
            if(pourCounter >= 180)
            {
                Apothecary.CompleteMiniGame();
            }
        }

        void TestComplete()
        {

            // If SetIngredientLimit is never called, the limit stays 0, so only RequireFixing
            // gates completion. Switching to PotionPouring keeps later Update calls from reaching
            // this check.
            if(IngredientsAdded >= ingredientLimit && !RequireFixing())
            {
                bottle = new ApothecaryContainer(Root, Apothecary, Position.X - 243);
                Apothecary.SetMode(Apothecary.Modes.PotionPouring);
                
            }
        }

        void AddBubble()
        {
            var dist = randgenerator.Next(360);
            // mult is the sine of a random fraction of π/2, so it spans 0 to nearly 1 weighted
            // toward the high end, giving lengths of 8 to 32 pixels; halving Y squashes the spread
            // into an ellipse.
            var mult = (float)Math.Sin(((randgenerator.Next(1000) / 1000f) * (MathHelper.PiOver2)));
            var newOffset = VectorMath.Move(dist, 8 + (24 * mult)) * new Vector2(1, 0.5f);
            // Bubbles take the current strongest colour and are parented to contents inside the
            // cauldron base.
            var bubble = Bubble.GetFromPool(contents, newOffset.ToPoint(), mainColorSwing);
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            
        }


        /// <summary>
        /// Each ice shard has its own temperature that lags the pot's. It fades in at or below
        /// TEMPERATURE_LOW; after warming above it, it jitters for 30 frames and then fades out.
        /// </summary>
        class Ice : UIElementBase
        {
            static readonly string[] SpriteNames = new string[]
            {
                "potion_ice_0", "potion_ice_1", "potion_ice_2", "potion_ice_3", "potion_ice_4", "potion_ice_5"
            };

            int shake;
            UISprite sprite;
            float temperature;
            float velocity;
            Apothecary apothecary;

            public Ice(UIElementBase parent, Point offset, Apothecary apothecary) : base(parent, new Rectangle(offset, Point.Zero), false)
            {
                this.apothecary = apothecary;
                sprite = new UISprite(this, "UI_Apothecary", RandomSpriteName()) { DrawLate = true }.Align(Aligns.Center) as UISprite;
                Visible = false;
                temperature = 0.5f;
            }

            static string RandomSpriteName()
            {
                return SpriteNames[randgenerator.Next(SpriteNames.Length)];
            }

            protected override void Update()
            {
                if(temperature > TEMPERATURE_LOW)
                {
                    if(shake < 30)
                    {
                        shake++;
                    }
                    else
                    {
                        AnimateOut(AnimationTypes.Fade, 4, 1, 0, false, false, true);
                    }
                }
                else
                {
                    // The frost sound plays only on the frame the shard becomes visible, and not
                    // once the mini-game is Complete.
                    if(!Visible && apothecary.Mode != Apothecary.Modes.Complete)
                    {
                        SoundManager.Play("ApothecaryFrost", 1);
                    }
                    AnimateIn(AnimationTypes.Fade, 1f, 0.5f, 0, true);
                    shake = 0;
                }
                // Round(sin(shake)) gives -1, 0 or 1, a one-pixel jitter while warming; shake
                // stays 0 while frozen, so the shard rests at its original X.
                Offset.X = OriginalOffset.X + (int)Math.Round(Math.Sin(shake / 1f));

            }

            /// <summary>
            /// Only shards whose divider exceeds 25 times the pot temperature follow the pot, and
            /// larger dividers follow more slowly; the rest ease back to 0.5. For example, a pot at
            /// 0.2 gives 5, so shards with dividers 6 to 11 cool and can freeze while 1 to 5 stay
            /// warm; at 0, all eleven follow.
            /// </summary>
            public void ChangeTemp(float potTemperature, float divider)
            {
                if(potTemperature * 25 < divider)
                {
                    temperature = VectorMath.VelocityMove(temperature, potTemperature, ref velocity, 0.2f / divider);
                }
                else
                {
                    temperature = VectorMath.VelocityMove(temperature, 0.5f, ref velocity, 0.2f);
                }
                
            }
        }

        /// <summary>
        /// Value maps handleValue's range of 0..1 to -0.5..0.5; without a control handle,
        /// handleValue stays 0.5 and Value is 0.
        /// </summary>
        public class Fire : UIElementBase
        {
            UISprite fireSprite;
            UISprite handleSprite;
            UIFeature_Draggable draggable;
            float animateFire;
            float animateJiggle;
            float handleValue;
            float oldHandleValue;
            float jiggleHandle;
            bool background;
            SoundEffectInstance click;
            /// <summary>
            /// Maps the eleven handle positions to slices 0..5 and back down; past the middle the
            /// sprite is flipped instead.
            /// </summary>
            static readonly int[] handleFrames = new int[] { 0, 1, 2, 3, 4, 5, 4, 3, 2, 1, 0 };

            public float Value
            {
                get
                {
                    return -0.5f + handleValue;
                }
            }

            public Fire(UIElementBase parent, Point offset, bool background, bool controlHandle = true) : base(parent, new Rectangle(offset, new Point(128, 96)), false)
            {
                if (background)
                {
                    new UISprite(this, "UI_Apothecary", "fire_base", new Point(0, 32)) { HAlign = HAligns.Center };
                    this.background = true;
                    return;
                }

                fireSprite = new UISprite(this, "UI_Apothecary", "fire", new Point(0, 28)) { HAlign = HAligns.Center, DrawLate = true };
                fireSprite.Sprite.SliceBordered(5, 3);

                new UISprite(this, "UI_Apothecary", "fire_base_front", new Point(0, 32)) { HAlign = HAligns.Center };

                if (controlHandle)
                {
                    draggable = AddFeature(new UIFeature_Draggable(this, -100000, 100000, -100000, 100000, true, true), true) as UIFeature_Draggable;
                    handleSprite = new UISprite(this, "UI_Apothecary", "fire_slider", new Point(0, 46)) { HAlign = HAligns.Center, TutorialFlash = true };
                    handleSprite.Sprite.SliceBordered(6, 1);
                }
                handleValue = 0.5f;



            }

            protected override void Update()
            {
                if (background)
                {
                    return;
                }

                // This frame is taken before input and compared with the new frame so the click
                // plays once per step. For example, a handleValue of 0.55 lerps to 5.5, which
                // truncates to frame 5.
                var lastFrame = (int)MathHelper.Lerp(0, handleFrames.Length - 1, handleValue);
                if (draggable != null)
                {
                    if (draggable.State == UIFeature_Draggable.States.Dragging)
                    {
                        // The drag is relative to the value at grab time, and 64 pixels of
                        // horizontal drag cross the whole range.
                        handleValue = oldHandleValue + draggable.AmountMovedSinceGrab.X / 64f;
                    }
                    else
                    {
                        // Held Left or Right moves the handle 0.02 per frame, or 50 frames end to
                        // end; the snapshot below makes a later drag start from here.
                        if (Root.ActionHeld(UIManagerBase.Actions.Right))
                        {
                            handleValue += 0.02f;
                        }
                        if (Root.ActionHeld(UIManagerBase.Actions.Left))
                        {
                            handleValue -= 0.02f;
                        }

                        oldHandleValue = handleValue;

                    }
                }
                handleValue = MathHelper.Clamp(handleValue, 0, 1);
                var thisFrame = (int)MathHelper.Lerp(0, handleFrames.Length - 1, handleValue);
                // wat is 0..5, and the first six handleFrames entries equal their index, so the
                // slice assigned below equals wat.
                var wat = handleFrames[thisFrame];

                if (handleSprite != null)
                {
                    if (handleSprite.Sprite.CurrentSliceX != wat)
                    {
                        handleSprite.Sprite.CurrentSliceX = handleFrames[wat];
                        jiggleHandle = 1;
                    }

                    handleSprite.Sprite.SpriteEffect = handleValue > 0.5f ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                    animateJiggle += 0.25f;

                    handleSprite.Offset.X = -38 + (int)(((float)thisFrame / fireSprite.Sprite.Slices.X) * 38) + (int)(Math.Sin(animateJiggle * 2) * 2 * jiggleHandle);
                    handleSprite.Offset.Y = 46 + (int)(Math.Sin((float)thisFrame / fireSprite.Sprite.Slices.X * MathHelper.PiOver2) * 2);

                    if (thisFrame != lastFrame)
                    {
                        if(click != null)
                        {
                            click.Stop();
                        }

                        // Stops the previous click so steps don't overlap; the third argument
                        // rises from -0.3 at frame 0 to about 0.61 at frame 10.
                        click = SoundManager.PlaySound("ApothecaryBunsenClick", 0.25f, -0.1f + ((float)thisFrame / handleFrames.Length) - 0.2f);
                    }
                }

                // A slice change sets the jiggle to 1, and it decays over 20 frames.
                if (jiggleHandle > 0)
                {
                    jiggleHandle -= 0.05f;
                }
                if (jiggleHandle < 0)
                {
                    jiggleHandle = 0;
                }
                // The flame advances 0.15 slices a frame at the lowest setting and about 0.22 at
                // the highest, cycling through five columns.
                animateFire += 0.15f + ((0.1f * thisFrame) / 15);

                fireSprite.Sprite.CurrentSliceX = (int)(animateFire % 5);
                // Higher handle frames choose lower rows: frames 0 to 2 use row 2, 3 to 6 use row
                // 1, and 7 to 10 use row 0.
                if(thisFrame < 3)
                {
                    fireSprite.Sprite.CurrentSliceY = 2;
                }
                else if(thisFrame < 7)
                {
                    fireSprite.Sprite.CurrentSliceY = 1;
                }
                else
                {
                    fireSprite.Sprite.CurrentSliceY = 0;
                }
            }
        }
    }
}
