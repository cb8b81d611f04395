/*
 * Builds a 40x48 colour-adding station whose potion colour decides which of four tools it holds: a
 * squeezed Pourer, a stretched Teat, a cheese-making Chopper, or a cranked Grinder. Each tool
 * reads the owning ColorFixer's BackRow, Interactive and TutorialFlash flags every frame. Each
 * tool turns mouse or controller input into ColorFixerParticle objects or a falling Cheese, and
 * these feed the boiler through AddColorFixer with the potion colour and a strength. All tool
 * updates stop while the boiler's Apothecary is in Complete or PotionPouring mode. The station is
 * positioned by its drop slots only after the UI hierarchy exists.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Apothecary
{
    internal class ColorFixer : UIElementBase
    {
        /// <summary>
        /// Sprite group that every nested tool uses for its sprite lookups.
        /// </summary>
        private const string SpriteGroup = "UI_Apothecary/Additives";
        /// <summary>
        /// Chosen in the constructor; it picks the tool, the cheese sprites and the colour that
        /// particles report to the boiler.
        /// </summary>
        public PotionIngredient.PotionColors PotionColor { get; private set; }
        /// <summary>
        /// Copied each frame onto the tools' sprites so they flash during a tutorial.
        /// </summary>
        public bool TutorialFlash { get; set; }
        /// <summary>
        /// When true, tools show their dark sprites instead of the main ones.
        /// </summary>
        public bool BackRow { get; set; }
        /// <summary>
        /// Gates the tools' pressable and draggable features, and the Grinder's trigger input.
        /// </summary>
        public bool Interactive { get; set; }

        private PotionBoiler boiler;
        /// <summary>
        /// Moves 0.02 per frame toward 0.5 while in the back row and toward 1 otherwise, so a full
        /// swing takes 25 frames.
        /// </summary>
        private float colorLerp;
        private UI_DropSlots dropSlots;

        /// <summary>
        /// The offset given here is replaced by the drop slot location in InitAfterHierachyCreated.
        /// </summary>
        public ColorFixer(UIElementBase parent, Point offset, UI_DropSlots dropSlots, PotionIngredient.PotionColors color, PotionBoiler boiler)
            : base(parent, new Rectangle(offset, new Point(40, 48)), false)
        {
            this.dropSlots = dropSlots;
            PotionColor = color;
            this.boiler = boiler;

            // Each tool constructor attaches itself as a child, so its return value is not kept.
            // Red and any colour not listed fall to the default Grinder. The Teat is placed 49 px
            // down to balance its sprites, which are drawn at -49.
            switch (color)
            {
                case PotionIngredient.PotionColors.Black:
                    new Pourer(this, Point.Zero, this, "black_base", "colorfixer_black_dark");
                    break;
                case PotionIngredient.PotionColors.White:
                    new Teat(this, new Point(0, 49), this, "white_base", "colorfixer_white_dark");
                    break;
                case PotionIngredient.PotionColors.Purple:
                    new Pourer(this, Point.Zero, this, "purple_base", "colorfixer_purple_dark");
                    break;
                case PotionIngredient.PotionColors.Yellow:
                    new Chopper(Point.Zero, this, "yellow_base", "colorfixer_yellow_dark");
                    break;
                case PotionIngredient.PotionColors.Blue:
                    new Grinder(Point.Zero, this, "blue_base", "colorfixer_blue_dark");
                    break;
                case PotionIngredient.PotionColors.Green:
                    new Chopper(Point.Zero, this, "green_base", "colorfixer_green_dark");
                    break;
                case PotionIngredient.PotionColors.Orange:
                    new Teat(this, new Point(0, 49),this, "orange_base", "colorfixer_orange_dark");
                    break;
                default:
                    new Grinder(Point.Zero, this, "red_base", "colorfixer_red_dark");
                    break;
            }
        }


        protected override void Update()
        {
            if (BackRow)
                colorLerp -= 0.02f;
            else
                colorLerp += 0.02f;
            colorLerp = MathHelper.Clamp(colorLerp, 0.5f, 1f);
        }

        /// <summary>
        /// Runs after the whole hierarchy exists, so the drop slots can work out where this fixer
        /// goes.
        /// </summary>
        public override void InitAfterHierachyCreated()
        {
            Offset.Location = dropSlots.Place(this).Value;
        }

        /// <summary>
        /// Crank tool: dragging horizontally or pulling an analogue trigger advances a grind
        /// counter, and each whole unit it changes by spawns one Grinder particle, up to 4 per
        /// frame.
        /// </summary>
        private class Grinder : UIElementBase
        {
            ColorFixer fixer;
            UIFeature_Draggable draggable;
            /// <summary>
            /// Drives the three-frame crank animation; ungrabbedAnimation is the base value a new
            /// drag or trigger pull starts from.
            /// </summary>
            float animation;
            float ungrabbedAnimation;
            /// <summary>
            /// Grind counter; lastGrind holds its integer value from the previous frame, and the
            /// difference sets the particle count.
            /// </summary>
            float grind;
            /// <summary>
            /// Smoothed copy of the analogue trigger, changed by at most 0.05 per frame.
            /// </summary>
            float triggerGrind;
            int lastGrind;
            UISprite spriteMain;
            UISprite spriteDark;
            UISprite spriteGrinder;

            public Grinder(Point offset, ColorFixer fixer, string spriteMainName, string spriteBackName) : base(fixer, new Rectangle(offset, new Point(40, 16)), false)
            {
                spriteMain = new UISprite(this, SpriteGroup, spriteMainName) { HAlign = HAligns.Center, DrawLate = true };


                spriteGrinder = new UISprite(this, SpriteGroup, "grinder", new Point(0, 49)) { HAlign = HAligns.Center };
                // Three vertical frames that CurrentSliceY cycles through.
                spriteGrinder.Sprite.Slice(1, 3);


                this.fixer = fixer;

                // The grab area is a separate 40x32 region below the 16 px high crank. Its drag
                // limits of ±100000 make movement effectively unbounded.
                var grindPart = new UIEmpty(this, new Rectangle(0, 40, 40, 32));
                draggable = grindPart.AddFeature(new UIFeature_Draggable(grindPart, -100000, 100000, -100000, 100000)) as UIFeature_Draggable;

                spriteDark = new UISprite(this, SpriteGroup, spriteBackName) { HAlign = HAligns.Center};
            }


            protected override void Update()
            {
                // Returning early freezes grind, animation and sprite visibility in these modes.
                if (fixer.boiler.Apothecary.Mode == Apothecary.Modes.Complete || fixer.boiler.Apothecary.Mode == Apothecary.Modes.PotionPouring)
                    return;

                spriteDark.Visible = fixer.BackRow;
                spriteMain.Visible = !fixer.BackRow;
                spriteGrinder.Visible = !fixer.BackRow;
                spriteMain.TutorialFlash = fixer.TutorialFlash;
                spriteGrinder.TutorialFlash = fixer.TutorialFlash;

                // Mouse dragging is turned off while the Closing action is held.
                draggable.Enabled = fixer.Interactive && !Root.ActionHeld(UIManagerBase.Actions.Closing);

                float trigger = GameStatePlayGame.keybindings.MappingAnalogue(MappingLookup.UI_SECONDARYTAB_NEXT);

                // Rises 0.05 per frame but never past the trigger: a trigger of 0.12 gives 0.05,
                // 0.10, then 0.12.
                if (fixer.Interactive && triggerGrind < trigger)
                {
                    triggerGrind += 0.05f;
                    triggerGrind = Math.Min(triggerGrind, trigger);
                }
                else if (triggerGrind > (fixer.Interactive ? trigger : 0f))
                {
                    // Falls toward the trigger, or toward 0 when not interactive. Reaching 0
                    // resets grind and lastGrind so a later drag or pull starts from zero.
                    triggerGrind -= 0.05f;
                    if (triggerGrind <= 0f)
                    {
                        grind = 0f;
                        lastGrind = 0;
                    }
                    // Keeps the decay from undershooting its target.
                    triggerGrind = Math.Max(triggerGrind, fixer.Interactive ? trigger : 0f);
                }


                // In trigger mode grind is set absolutely, not added to. For example, triggerGrind
                // going from 0.10 to 0.15 moves grind from 5 to 7.5, giving |5 - 7| = 2 particles.
                if (triggerGrind > 0f)
                {
                    var movement = draggable.AmountMovedThisFrame.X;
                    var lastActualGrind = grind;
                    lastGrind = (int)grind;
                    grind = triggerGrind * 50f;

                    var diff = triggerGrind - lastActualGrind;

                    // At -0.2 per grind unit, 15 grind units turn the crank through all three
                    // frames once.
                    animation = (ungrabbedAnimation) + grind * -0.2f;
                }

                else if (draggable.State == UIFeature_Draggable.States.Grabbed)
                {

                    var movement = draggable.AmountMovedThisFrame.X;
                    lastGrind = (int)grind;
                    // Horizontal drag pixels add straight onto grind. Because the particle count
                    // uses Abs, dragging left also produces particles.
                    grind += movement;

                    // Uses total movement since the grab, measured from the animation saved while
                    // idle, so the crank does not jump when grabbed.
                    animation = (ungrabbedAnimation) + draggable.AmountMovedSinceGrab.X * -0.2f;
                }
                else
                {
                    // While idle, the current pose is saved as the base and lastGrind is synced so
                    // no particles spawn.
                    ungrabbedAnimation = animation;
                    lastGrind = (int)grind;
                }

                //sprite updates
                int oldSprite = spriteGrinder.Sprite.CurrentSliceY;

                // C# % keeps the sign of the dividend, so negative values are wrapped first: -1.4
                // becomes 1.6, which is slice 1.
                while (animation < 0)
                    animation += 3;

                spriteGrinder.Sprite.CurrentSliceY = ((int)animation) % 3;

                // The grinder sound plays on every frame change of the crank.
                if (oldSprite != spriteGrinder.Sprite.CurrentSliceY)
                    MonoProtoFramework.SoundManager.PlaySound("ApothecaryGrinder", 1);

                // Particles are parented to the fixer's parent so they can fall outside it. They
                // start at x -12..11 and y 69..76 relative to the fixer.
                for (int i = 0; i < Math.Min(4, Math.Abs(lastGrind - (int)grind)); i++)
                    new ColorFixerParticle(fixer.Parent, fixer.Offset.Location + new Point(-12 + BaseGame.randgenerator.Next(24), 76- BaseGame.randgenerator.Next(8)), Types.Grinder, fixer.PotionColor, fixer.boiler);
                
            }
        }

        /// <summary>
        /// Cheese tool: holding a press grows a stack of cheese chunks, and releasing drops it into
        /// the boiler, where it melts and adds colour.
        /// </summary>
        private class Chopper : UIElementBase
        {
            ColorFixer fixer;
            UIFeature_Pressable pressable;
            int amountLeft;
            /// <summary>
            /// Frame countdown to the next cheese: 5 at start and 60 after each release. It stays
            /// at 0 until the next release.
            /// </summary>
            int waitForNewCheese;
            UISprite spriteMain;
            UISprite spriteDark;
            /// <summary>
            /// Set only once a press has extended the current cheese, so a release drops only
            /// cheese that was actually pressed.
            /// </summary>
            bool active;
            Cheese cheese;

            public Chopper(Point offset, ColorFixer fixer, string spriteMainName, string spriteBackName) : base(fixer, new Rectangle(offset, new Point(40, 48)), false)
            {
                spriteMain = new UISprite(this, SpriteGroup, spriteMainName) { HAlign = HAligns.Center, DrawLate = true };
                this.fixer = fixer;
                // Presses come from the Closing action or a left click while the mouse is over the
                // chopper.
                pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Closing, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.WhenMouseOver, false)) as UIFeature_Pressable;
                pressable.StateChanged += StateChanged;
                amountLeft = Offset.Height;
                spriteDark = new UISprite(this, SpriteGroup, spriteBackName) { HAlign = HAligns.Center};
                waitForNewCheese = 5;
            }

            private void StateChanged()
            {
            }

            protected override void Update()
            {
                if (fixer.boiler.Apothecary.Mode == Apothecary.Modes.Complete || fixer.boiler.Apothecary.Mode == Apothecary.Modes.PotionPouring)
                    return;

                spriteMain.Visible = !fixer.BackRow;
                spriteDark.Visible = fixer.BackRow;
                pressable.Enabled = fixer.Interactive;

                spriteMain.TutorialFlash = fixer.TutorialFlash;

                // Pressing while no cheese exists, during the wait, does nothing.
                if (pressable.State == UIFeature_Pressable.States.Pressed)
                {
                    if (cheese != null)
                    {
                        active = true;
                        cheese.Extend();
                    }
                }
                else
                {
                    if (active)
                    {
                        // Release re-parents the cheese to the boiler, so the chopper can drop its
                        // reference without removing the falling cheese.
                        cheese?.Release();
                        active = false;
                        cheese = null;
                        waitForNewCheese = 60;
                    }
                }

                if (waitForNewCheese > 0)
                {
                    waitForNewCheese--;
                    if (waitForNewCheese == 0)
                        NewCheese();
                }
            }

            private void NewCheese()
            {
                // Sent to the back so the chopper's sprites draw over the cheese.
                cheese = new Cheese(this, new Point(0, 38));
                SendChildToBack(cheese);
            }

            private class Cheese : UIElementBase
            {
                /// <summary>
                /// Starts as Growing, the first enum member.
                /// </summary>
                States state;
                /// <summary>
                /// Starts at 8, so the first Extend adds a chunk at once; after that, each chunk
                /// takes about 40 pressed frames at 0.2 per frame.
                /// </summary>
                float size = 8;
                /// <summary>
                /// Eased toward chunks * 8; while growing it pushes the whole cheese down.
                /// </summary>
                float chunkOffset;
                float chunkOffsetVelocity;
                /// <summary>
                /// Set to 1 on release and reduced by 0.1 per frame; falling waits until it reaches
                /// 0, which takes about 10 frames.
                /// </summary>
                float shake;
                float velocity;
                /// <summary>
                /// Vertical displacement applied by SetOffsetY on top of OriginalOffset.Y.
                /// </summary>
                float y;
                /// <summary>
                /// Counts the bottom sprite plus every added middle sprite, up to 6.
                /// </summary>
                int chunks = 1;
                /// <summary>
                /// Absolute Y where the cheese lands: 74 px below the boiler's position.
                /// </summary>
                int landingY;
                Chopper chopper;
                SoundEffectInstance sizzle;
                List<UISprite> sprites;

                public Cheese(Chopper chopper, Point offset) : base(chopper, new Rectangle(offset, new Point(32, 8)), false)
                {
                    HAlign = HAligns.Center;
                    sprites = new List<UISprite>();
                    // Any colour other than green uses the yellow cheese sprites.
                    var spriteBottom = new UISprite(this, SpriteGroup, chopper.fixer.PotionColor == PotionIngredient.PotionColors.Green ? "green_cheese_bottom" : "yellow_cheese_bottom", Point.Zero);
                    sprites.Add(spriteBottom);
                    this.chopper = chopper;
                    landingY = chopper.fixer.boiler.Position.Y + 74;
                }

                public void Extend()
                {
                    if (chunks < 6)
                    {
                        size += 0.2f;
                        if (size >= 8)
                        {
                            size -= 8;
                            // Each middle sprite is stacked 8 px above the previous one, and every
                            // even chunk count is flipped so the stack alternates.
                            var spriteMiddle = new UISprite(this, SpriteGroup, chopper.fixer.PotionColor == PotionIngredient.PotionColors.Green ? "green_cheese_middle" : "yellow_cheese_middle", new Point(0, chunks * -8));
                            if (chunks % 2 == 0)
                                spriteMiddle.Sprite.SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                            sprites.Add(spriteMiddle);
                            chunks++;
                            MonoProtoFramework.SoundManager.PlaySound("ApothecaryCheese-Down", 1);
                        }
                    }
                }

                public void Release()
                {
                    shake = 1;
                    state = States.Falling;
                    var spriteBottom = sprites.Last();
                    // The last sprite added, the topmost, becomes the top piece, or the mini piece
                    // if only the bottom sprite exists.
                    spriteBottom.SetSprite(SpriteGroup, chopper.fixer.PotionColor == PotionIngredient.PotionColors.Green ? (sprites.Count == 1 ? "green_cheese_mini" : "green_cheese_top") : (sprites.Count == 1 ? "yellow_cheese_mini" : "yellow_cheese_top"));

                    MonoProtoFramework.SoundManager.PlaySound("ApothecaryCheese-Slice", 1);
                    // Converts the position into boiler-relative coordinates before re-parenting.
                    // Subtracting chunkOffset balances the y that SetOffsetY adds back, so the
                    // cheese does not visibly jump.
                    SetLocationAndOriginalLocation(new Point(16, -(int)chunkOffset + Offset.Y + Parent.Position.Location.Y - chopper.fixer.boiler.Position.Location.Y));
                    SetOffsetY();
                    // Drawn late while falling, so it appears in front until near the boiler.
                    foreach (var sprite in sprites)
                        sprite.DrawLate = true;
                    SetParent(chopper.fixer.boiler);
                }

                protected override void Update()
                {
                    // Eases chunkOffset toward 8 px per chunk; while growing, y follows it, so the
                    // element slides down as chunks appear above it.
                    chunkOffset = VectorMath.VelocityMove(chunkOffset, chunks * 8, ref chunkOffsetVelocity, 1f, float.MaxValue, 1.2f);
                    if (state == States.Growing)
                        y = (int)chunkOffset;

                    shake = MathHelper.Clamp(shake - 0.1f, 0, 1);
                    // Horizontal wobble of up to ±2 px that dies out with shake.
                    Offset.X = OriginalOffset.X + (int)(Math.Sin(shake * 10) * 2);

                    // Only the bottom sprite follows BackRow, and only before release.
                    if (sprites.Count > 0 && state == States.Growing)
                        sprites[0].SetSprite(SpriteGroup, chopper.fixer.BackRow ? (chopper.fixer.PotionColor == PotionIngredient.PotionColors.Green ? "green_cheese_bottom_dark" : "yellow_cheese_bottom_dark") : (chopper.fixer.PotionColor == PotionIngredient.PotionColors.Green ? "green_cheese_bottom" : "yellow_cheese_bottom"));

                    bool destroy = false;

                    switch (state)
                    {
                        case States.Falling:
                            if (shake <= 0)
                            {
                                // Gravity of 0.1 per frame, applied only after the release shake
                                // has ended.
                                velocity += 0.1f;
                                y += velocity;
                            }
                            // Drawing late is turned off 80 px above the landing line so the
                            // cheese falls behind the boiler's front.
                            if (sprites[0].DrawLate && Position.Y > landingY - 80)
                            {
                                foreach (var sprite in sprites)
                                    sprite.DrawLate = false;
                            }

                            // A fast fall can overshoot by several pixels, so the cheese steps
                            // back up one pixel at a time. Only the first landing switches to
                            // Melting and starts the sounds.
                            while (Position.Y > landingY)
                            {
                                y--;
                                SetOffsetY();
                                UpdatePosition();
                                velocity = 0;
                                if (state != States.Melting)
                                {
                                    state = States.Melting;
                                    MonoProtoFramework.SoundManager.Play("ApothecaryCheese-Land", 1f);
                                    sizzle = MonoProtoFramework.SoundManager.Play("ApothecaryCheese-Sizzle", 1f);
                                }
                            }
                            break;

                        case States.Melting:
                            float yWas = y;
                            // Sinking speeds up by 0.0025 per frame and reaches its 0.5 cap after
                            // 200 frames.
                            velocity = Math.Min(velocity + 0.0025f, 0.5f);
                            y += velocity;
                            SetOffsetY();
                            UpdatePosition();
                            // The sizzle fades by 0.05 per frame once the cheese has sunk more
                            // than one chunk short of its full height.
                            if (Position.Y > landingY + ((chunks * 8) - 8) && sizzle != null)
                                sizzle.Volume = MathHelper.Max(0f, sizzle.Volume - 0.05f);
                            // Once sunk past its full height, the cheese is pulled back in 0.1
                            // steps, marked for destruction and the sizzle stops.
                            while (Position.Y > landingY + (chunks * 8))
                            {
                                y -= 0.1f;
                                SetOffsetY();
                                UpdatePosition();
                                destroy = true;
                                if (sizzle?.State == Microsoft.Xna.Framework.Audio.SoundState.Playing)
                                    sizzle.Stop();
                            }

                            // Each frame the boiler gets the sink distance divided by 8.3121:
                            // sinking 0.5 px adds about 0.06, so 48 px over six chunks adds about
                            // 5.8 in total.
                            chopper.fixer.boiler.AddColorFixer(chopper.fixer.PotionColor, (y - yWas) / 8.3121f);
                            break;
                    }

                    foreach (var sprite in sprites)
                    {
                        // Parts sunk more than 8 px below the landing line are hidden, so the
                        // cheese appears to melt away.
                        sprite.Visible = (sprite.Position.Y < landingY + 8);
                        sprite.TutorialFlash = chopper.fixer.TutorialFlash;
                    }




                    SetOffsetY();
                    // After release, the applied offset sits 1 px above y.
                    if (state != States.Growing)
                        Offset.Y--;

                    // Destroyed last, after this frame's sprite updates.
                    if (destroy)
                        Destroy();
                }

                private void SetOffsetY()
                {
                    Offset.Y = OriginalOffset.Y + (int)(y);
                }

                enum States
                {
                    Growing,
                    Falling,
                    Melting
                }
            }
        }

        /// <summary>
        /// Squeeze bottle: holding a press builds squeeze by 0.075 per frame, and between 0.3 and
        /// 1.8 each frame drops one Liquid particle.
        /// </summary>
        private class Pourer : UIElementBase
        {
            UIFeature_Pressable pressable;
            ColorFixer fixer;
            UISprite spriteDark;
            UISprite spriteMain;
            UISprite spriteNozzle;
            SoundEffectInstance squirtSound;

            public Pourer(UIElementBase parent, Point offset, ColorFixer fixer, string spriteName, string spriteNameBack) : base(parent, new Rectangle(offset, new Point(40, 48)), false)
            {
                this.fixer = fixer;
                pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Closing, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.WhenMouseOver, false)) as UIFeature_Pressable;
                pressable.StateChanged += StateChange;

                spriteMain = new UISprite(this, SpriteGroup, spriteName) { HAlign = HAligns.Center, DrawLate = true };

                // The nozzle has four horizontal frames chosen from the squeeze.
                spriteNozzle = new UISprite(this, SpriteGroup, fixer.PotionColor == PotionIngredient.PotionColors.Purple ? "purple_squirter" : "black_squirter", new Point(9, 49));
                spriteNozzle.Sprite.Slice(4, 1);
                spriteDark = new UISprite(this, SpriteGroup, spriteNameBack) {  HAlign = HAligns.Center};
            }

            /// <summary>
            /// The squirt sound plays on each change into the Pressed state.
            /// </summary>
            private void StateChange()
            {
                if (pressable.State == UIFeature_Pressable.States.Pressed)
                    MonoProtoFramework.SoundManager.Play("ApothecarySquirterSquirt");
            }

            /// <summary>
            /// While the element is disabled, only the dark sprite shows.
            /// </summary>
            protected override void DisabledUpdate()
            {
                spriteDark.Visible = true;
                spriteMain.Visible = false;
            }

            /// <summary>
            /// Starting from 0, particles begin at about frame 4 and stop at frame 24, about 21 per
            /// press. Releasing caps squeeze at 1, so pressing again resumes from at most 1.
            /// </summary>
            float squeeze;
            /// <summary>
            /// Frames spent released or fully squeezed; the pour sound stops at the 40th.
            /// </summary>
            int notPressedCount;

            protected override void Update()
            {
                if (fixer.boiler.Apothecary.Mode == Apothecary.Modes.PotionPouring || fixer.boiler.Apothecary.Mode == Apothecary.Modes.Complete)
                    return;

                spriteDark.Visible = fixer.BackRow;
                spriteMain.Visible = !fixer.BackRow;
                spriteMain.TutorialFlash = fixer.TutorialFlash;
                spriteNozzle.TutorialFlash = fixer.TutorialFlash;
                pressable.Enabled = fixer.Interactive;

                if (pressable.State == UIFeature_Pressable.States.Pressed)
                {

                    // The pour sound starts once, when the squeeze passes 1.5.
                    if (squeeze >= 1.5 && squeeze < 1.8f && squirtSound == null)
                        squirtSound = MonoProtoFramework.SoundManager.Play("ApothecarySquirterPour");

                    if (squeeze < 1.8f)
                    {
                        squeeze += 0.075f;
                        if (squeeze >= 0.3f)
                        {
                            var particle = new ColorFixerParticle(fixer.Parent, fixer.Offset.Location + new Point(1, 60), Types.Liquid, fixer.PotionColor, fixer.boiler);
                            // Particle Update sets Y velocity to 8 before it moves, so this value
                            // is replaced on the first frame.
                            particle.Velocity = new Vector2(0, 80 * 0.125f);
                        }
                    }
                }
                else
                {
                    // Decays by 0.05 per frame toward 0 after being capped.
                    if (squeeze > 1)
                        squeeze = 1;

                    if (squeeze > 0)
                        squeeze -= 0.05f;
                }


                if (pressable.State != UIFeature_Pressable.States.Pressed || squeeze >= 1.8f)
                {
                    notPressedCount++;
                    if (squirtSound != null && notPressedCount == 40)
                    {
                        squirtSound.Stop();
                        squirtSound = null;
                    }
                }
                else
                    notPressedCount = 0;

                // SmoothStep maps squeeze 0..1 to frames 0..3: squeeze 0.5 gives 1.5, which is
                // frame 1, and any squeeze of 1 or more gives frame 3.
                spriteNozzle.Sprite.CurrentSliceX = (int)MathHelper.SmoothStep(0f, 3f, MathHelper.Clamp(squeeze, 0, 1));
            }
        }

        /// <summary>
        /// Stretchy teat: its end point is pulled by a mouse drag, or by the secondary thumbstick
        /// while Closing is held. DrawUnique bends the sprite toward the end point, and pulling
        /// downward squirts particles from the nozzle.
        /// </summary>
        private class Teat : UIElementBase
        {
            /// <summary>
            /// Grows 0.04 per squirt and caps the squirts of one pull. It decays only when the end
            /// point is back within 2 px of rest.
            /// </summary>
            float squirt;
            /// <summary>
            /// The parent's X from last frame; when the parent moves, the released teat gets a
            /// sideways kick.
            /// </summary>
            int lastOffsetX;
            /// <summary>
            /// At 1 the flow loop starts and at 15 the movement loop starts, both at volume 0.
            /// </summary>
            int framesGrabbed;
            int framesSinceSquirt;
            ColorFixer fixer;
            UIFeature_Draggable draggable;
            /// <summary>
            /// Current end point; endOffsetDefault (20, 32) is where it rests.
            /// </summary>
            Vector2 endOffset;
            Vector2 endOffsetDefault;
            Vector2 endVelocity;
            SpriteFrame nozzleSprite;
            SpriteFrame nozzleDarkSprite;
            /// <summary>
            /// Written by DrawUnique in scaled screen space and read by Squirt, so particles come
            /// from the last drawn nozzle position.
            /// </summary>
            Point nozzleLocation;
            SoundEffectInstance soundLoop;
            SoundEffectInstance soundLoopSquirt;
            UISprite spriteMain;
            UISprite spriteDark;

            public Teat(UIElementBase parent, Point offset, ColorFixer fixer, string spriteMainName, string spriteBackName) : base(parent, new Rectangle(offset, new Point(40, 48)), false)
            {
                HAlign = HAligns.Center;
                // Drawn at -49 to balance the +49 offset the ColorFixer gives the Teat.
                spriteMain = new UISprite(this, SpriteGroup, spriteMainName, new Point(0, -49)) { HAlign = HAligns.Center, DrawLate = true };
                spriteDark = new UISprite(this, SpriteGroup, spriteBackName, new Point(0, -49)) { HAlign = HAligns.Center};
                this.fixer = fixer;

                draggable = AddFeature(new UIFeature_Draggable(this, -100000, 100000, -100000, 100000)) as UIFeature_Draggable;
                draggable.Grabbed += Grabbed;

                endOffsetDefault = new Vector2(20, 32);
                endOffset = endOffsetDefault;

                nozzleSprite = SpriteSheets.GetSpriteFrame(SpriteGroup, "teat_nozzle", false);
                nozzleDarkSprite = SpriteSheets.GetSpriteFrame(SpriteGroup,"teat_nozzle_dark", false);

                // Closing the UI stops both sound loops.
                OnClose += StopSound;
            }

            private void Grabbed()
            {
                MonoProtoFramework.SoundManager.PlaySound("ApothecaryTeat-Start", 1f, 0f, false);
            }

            protected override void Update()
            {
                if (fixer.boiler.Apothecary.Mode == Apothecary.Modes.Complete || fixer.boiler.Apothecary.Mode == Apothecary.Modes.PotionPouring)
                    return;

                spriteMain.Visible = !fixer.BackRow;
                spriteDark.Visible = fixer.BackRow;

                spriteMain.TutorialFlash = fixer.TutorialFlash;

                var lastEndOffset = endOffset;

                framesSinceSquirt++;

                int mover = 28;
                int vertSquirtStart = 16;

                // Controller path: the thumbstick is scaled to 28 px with Y flipped. Small pushes
                // under 14 px use acceleration 0.1 and maximum speed 1; larger ones use 0.5 and
                // 0.5.
                if (fixer.Interactive && Root.ActionHeld(UIManagerBase.Actions.Closing))
                {
                    framesGrabbed++;
                    // Mouse dragging is disabled so it cannot compete with the stick.
                    draggable.Enabled = false;

                    var secondaryAxis = GameStatePlayGame.keybindings.SecondaryThumbstick() * mover * new Vector2(1, -1);
                    float increased = ((secondaryAxis.Length() < mover * 0.5f) ? 0.1f : 0.5f);
                    float maxVelocity = ((secondaryAxis.Length() < mover * 0.5f) ? 1f : 0.5f);

                    endOffset = VectorMath.VelocityMove(endOffset, endOffsetDefault + secondaryAxis, ref endVelocity, maxVelocity, increased);
  
                    float trigger = Math.Min(1f, GameStatePlayGame.keybindings.SecondaryThumbstick().Length());

                    // Squirts once the end is more than 16 px below rest, while squirt is below
                    // the stick strength, capped at 1.
                    if (endOffset.Y - endOffsetDefault.Y > vertSquirtStart && squirt < Math.Min(1f, trigger))
                        Squirt();
                }
                else if (draggable.State == UIFeature_Draggable.States.Grabbed)
                {
                    framesGrabbed++;

                    // Mouse path: distance from the grab point reaches full strength at 64 px and
                    // is eased out to at most 28 px. For example, 32 px gives 0.5, and 28 * (1 -
                    // 0.5^4) is about 26.25 px.
                    var mouseGrabPos = draggable.MousePositionInsideOnGrab.ToVector2();
                    var mouseDistLine = Vector2.Distance(MousePositionInside.ToVector2(), mouseGrabPos);

                    float distanceMouse = Math.Min(1f, (mouseDistLine / 64f));
                    float mouseDistance = (float)PennerDoubleAnimation.QuartEaseOut(distanceMouse, 0, mover, 1);
                    float mouseAngle = VectorMath.AngleBetween(mouseGrabPos, (MousePositionInside.ToVector2()));

                    endOffset = endOffsetDefault + VectorMath.Move(mouseAngle, mouseDistance);

                    // Squirts when the mouse is more than 16 px below the grab point and squirt is
                    // below the pull strength.
                    if (MousePositionInside.Y > mouseGrabPos.Y + vertSquirtStart && squirt < Math.Min(1f, distanceMouse))
                        Squirt();
                }
                else
                {
                    framesGrabbed = 0;
                    draggable.Enabled = fixer.Interactive;
                    // Parent movement pushes the end point the opposite way, and then it springs
                    // back to rest.
                    endVelocity.X += (lastOffsetX - Parent.Offset.X) * 0.1f;
                    endOffset = VectorMath.VelocityMove(endOffset, endOffsetDefault, ref endVelocity, 2, 0.1f);
                    // Called every released frame, so sounds never outlast a pull.
                    StopSound();
                }

                // For a full pull, squirt climbs 0.04 per frame to 1, about 25 squirts, and cannot
                // refill until the teat is near rest again.
                if (endOffset.Y <= endOffsetDefault.Y + 2 && squirt > 0)
                    squirt -= 0.05f;

                lastOffsetX = Parent.Offset.X;

                if (framesGrabbed == 1)
                    soundLoopSquirt = SoundManager.PlayLoopingSound("ApothecaryTeat-Flow", 0f);

                if (framesGrabbed == 15)
                    soundLoop = SoundManager.PlayLoopingSound("ApothecaryTeat-Loop", 0f);

                //update sound
                if (framesGrabbed >= 15)
                {
                    float dist = Vector2.Distance(endOffsetDefault, endOffset);
                    // Volume follows how far the end moved this frame times how stretched it is,
                    // divided by 16 and capped at 1. When movement drops, volume falls 0.2 per
                    // frame.
                    float soundDist = MathHelper.Min((Vector2.Distance(lastEndOffset, endOffset) * dist) / 16f, 1f);

                    if (soundLoop.Volume < soundDist)
                        soundLoop.Volume = soundDist;
                    else
                        soundLoop.Volume = Math.Max(soundLoop.Volume - 0.2f, 0);

                    // Pitch rises with stretch and reaches 1 at 32 px.
                    soundLoop.Pitch = MathHelper.Min(dist / 32f, 1f);
                }

                //fade out loop squirt sound after 5 frames
                if (framesSinceSquirt > 5 && soundLoopSquirt != null)
                    soundLoopSquirt.Volume = MathHelper.Max(0, soundLoopSquirt.Volume - 0.05f);
            }

            protected override void OnDestroy()
            {
                StopSound();
            }

            private void StopSound()
            {
                soundLoop?.Stop();
                soundLoopSquirt?.Stop();
            }

            /// <summary>
            /// Raises the flow loop's volume by 0.1 and restarts the fade timer. The first call
            /// leaves squirt at 0.04, so no particle spawns until the second.
            /// </summary>
            private void Squirt()
            {
                if (soundLoopSquirt != null)
                    soundLoopSquirt.Volume = MathHelper.Min(1, soundLoopSquirt.Volume + 0.1f);
                framesSinceSquirt = 0;
                squirt += 0.04f;
                if (squirt > 0.05f)
                {
                    // The angle from (20, 0) to the end point sets the particle's direction, and
                    // its speed is 4 - squirt, so later squirts are slower.
                    var angle = VectorMath.AngleBetween(new Vector2(20, 0), endOffset);
                    // Turns the scaled screen nozzle position back into coordinates relative to
                    // the fixer's parent.
                    var particle = new ColorFixerParticle(fixer.Parent, nozzleLocation / Scale - fixer.Parent.Position.Location + new Point(-128, 3), Types.Teat, fixer.PotionColor, fixer.boiler);

                    particle.Velocity = VectorMath.Move(angle, 4 - squirt);
                    particle.Rotate = MathHelper.ToDegrees(angle) + 90;


                }
            }

            /// <summary>
            /// Draws the teat one source pixel at a time, skipping the outer columns. Each row is
            /// shifted by the end offset times its row fraction, so the top stays fixed and the
            /// bottom follows the end point.
            /// </summary>
            protected override void DrawUnique(BaseGame game, Color color)
            {
                var sprite = SpriteSheets.GetSpriteFrame(SpriteGroup, fixer.BackRow ? "teat_dark" : "teat");
                float rotate = 0f;

                // Switches to an outline batch for the tutorial flash; the plain batch is restored
                // at the end.
                if (fixer.TutorialFlash)
                    Renderer.RestartSpriteBatch_Outline(Color.White * Manager.TutorialFlasher, true, sprite.Texture, false, null, false);

                for (int x = 1; x < sprite.Frame.Width - 1; x++)
                {
                    for (int y = 0; y < sprite.Frame.Height; y++)
                    {
                        float linePos = (y / (float)sprite.Frame.Height);

                        var distAway = endOffset - endOffsetDefault;

                        // Pulling down stretches rows vertically: for a frame H rows tall, a pull
                        // of H px doubles the row height. Pulling up never shrinks below 1.
                        var scale = new Vector2(1, Math.Max(1f, 1f + (distAway.Y / sprite.Frame.Height)));
                        // A sideways pull reduces the stretch more toward the right-hand columns.
                        var scaleDist = (x / (float)sprite.Frame.Width) * (distAway.X-1) / sprite.Frame.Width;
                        scale.Y -= scaleDist;
                        scale.Y = Math.Max(scale.Y, 1f);

                        Vector2 drawPosition = (Position.Location.ToVector2() + new Vector2(2, -1) + new Vector2(x, y));
                        drawPosition *= Scale.ToVector2();

                        drawPosition.Y += (int)(distAway.Y * linePos * scale.Y);
                        drawPosition.X += (float)Math.Round(distAway.X * linePos);

                        var scalePoint = scale.ToPoint();
                        // Odd scales are rounded up to even, so a scale of 1 is drawn 2 wide.
                        if (scalePoint.X % 2 == 1)
                            scalePoint.X++;
                        if (scalePoint.Y % 2 == 1)
                            scalePoint.Y++;
                        scalePoint *= Scale;

                        var partRotate = distAway.X * -0.01f;

                        sprite.Draw(new Rectangle(drawPosition.ToPoint(), scalePoint), Color.White, partRotate, new Vector2(0.5f, 0) * Scale.ToVector2(), SpriteEffects.None, true, new Rectangle(x, y, Scale.X, Scale.Y));


                        // The centre column's bottom pixel gives the nozzle its position and
                        // rotation.
                        if (x == sprite.Frame.Width/2 && y == sprite.Frame.Height-1)
                        {
                            nozzleLocation = drawPosition.ToPoint();
                            rotate = partRotate;
                        }
                    }
                }

                var nozzle = fixer.BackRow ? nozzleDarkSprite : nozzleSprite;
                // The dark nozzle is nudged 4 px right and 1 px down.
                if (fixer.BackRow)
                    nozzleLocation.X += 4;
                if (fixer.BackRow)
                    nozzleLocation.Y += 1;

                nozzle.Draw(new Rectangle(nozzleLocation, nozzle.Frame.Size * Scale), Color.White, rotate, new Vector2(1.5f, 0) * Scale.ToVector2(), SpriteEffects.None, true, null);


                if (fixer.TutorialFlash)
                    Renderer.RestartSpriteBatch();
            }
        }

        /// <summary>
        /// Particle that moves by its velocity each frame. Once its absolute Y passes 80 px below
        /// the boiler's position, it adds its strength in its colour to the boiler and destroys
        /// itself.
        /// </summary>
        public class ColorFixerParticle : UIElementBase
        {
            PotionBoiler boiler;
            PotionIngredient.PotionColors potionColor;
            Color color;
            Types type;
            Vector2 velocity;
            /// <summary>
            /// Liquid 0.06, Teat 0.035, Grinder 0.015; CrushedLiquid keeps 0, and Slicer is set
            /// each frame to 0.2 times its height.
            /// </summary>
            float strength;
            /// <summary>
            /// While above 0 the particle draws half-way to white, counting down one per frame.
            /// </summary>
            int whiteFrames;
            /// <summary>
            /// Float position so sub-pixel velocity is not lost in the integer Offset.
            /// </summary>
            Vector2 offset;
            public float Rotate { get; set; }

            public Vector2 Velocity
            {
                get { return velocity; }
                set
                {
                    velocity = value;
                }
            }

            public ColorFixerParticle(UIElementBase parent, Point offset, Types fromType, PotionIngredient.PotionColors color, PotionBoiler boiler) : base(parent, new Rectangle(offset, Point.Zero), false)
            {
                HAlign = HAligns.Center;
                type = fromType;
                this.boiler = boiler;
                potionColor = color;
                this.color = PotionIngredient.PotionColorToColor(potionColor);

                // Slicer has no case here and keeps the zero size from the base constructor.
                switch (fromType)
                {
                    case Types.Liquid:
                        Offset.Size = new Point(2, 8);
                        strength = 0.06f;
                        break;
                    case Types.Teat:
                        Offset.Size = new Point(2, 8);
                        strength = 0.035f;
                        break;
                    case Types.Grinder:
                        Offset.Size = new Point(2);
                        strength = 0.015f;
                        break;
                    case Types.CrushedLiquid:
                        Offset.Size = new Point(8, 4);
                        break;
                }

                this.offset = Offset.Location.ToVector2();
            }

            /// <summary>
            /// Moves the colour toward another: an amount of 0.5 gives the midpoint.
            /// </summary>
            public void BlendColor(Color color, float amount)
            {
                this.color = Color.Lerp(this.color, color, amount);
            }

            protected override void Update()
            {
                switch (type)
                {
                    case Types.CrushedLiquid:
                        velocity.Y += 0.2f;
                        if (velocity.Y > 4)
                            velocity.Y = 4;
                        break;
                    case Types.Teat:
                    case Types.Liquid:
                        // Teat and Liquid particles always fall 8 px per frame as a 9 px streak;
                        // their X velocity is kept, so Teat particles drift sideways.
                        velocity.Y = 8;
                        Offset.Height = 1 + (int)velocity.Y;
                        break;
                    case Types.Grinder:
                        // From rest, a grinder particle reaches its 4 px cap after about 54
                        // frames.
                        velocity.Y += 0.075f;
                        if (velocity.Y > 4)
                            velocity.Y = 4;
                        break;
                    case Types.Slicer:
                        strength = Offset.Height * 0.2f;
                        velocity.Y += 0.1f;

                        if (velocity.Y > 6)
                            velocity.Y = 6;
                        break;
                }

                if (whiteFrames > 0)
                    whiteFrames--;

                offset += Velocity;
                Offset.Location = offset.ToPoint();

                // The check uses absolute positions, so it holds whatever the particle's parent
                // is.
                if (Position.Location.Y > boiler.Position.Y + 80)
                {
                    boiler.AddColorFixer(potionColor, strength);
                    Destroy();
                }
            }

            public void SetWhite(int forFrames)
            {
                whiteFrames = forFrames;
            }

            protected override void DrawUnique(BaseGame game, Color color)
            {
                // During the white frames, the colour is drawn half-way to white.
                if (whiteFrames > 0)
                    game.DrawColoredRectangle(ScaledPosition, Color.Lerp(this.color, Color.White, 0.5f), Rotate);
                else
                    game.DrawColoredRectangle(ScaledPosition, this.color, Rotate);
            }
        }

        /// <summary>
        /// Source tool of a particle; it selects the particle's size, strength and fall motion.
        /// </summary>
        public enum Types
        {
            CrushedLiquid,
            Teat,
            Liquid,
            Grinder,
            Slicer
        }
    }
}
