/*
 * Runs a kiln baking minigame in three steps: the player pushes a paddle carrying the dish into
 * the oven, times presses against a swinging arrow on a meter that holds one zone per ingredient,
 * then watches the paddle slide back out before the bake is scored. Baking steps through States
 * once per Update. It waits for the paddle to rest inside, starts BakingMeter and waits for it to
 * report Complete, then animates the paddle out and calls SetStarRating once before moving to
 * Done. BakingMeter owns the arrow and the zones. Each Zone opens and closes its own orange and
 * green bands over time, and on a hit calls back into Baking.Flare to light the kiln. Results go
 * to the shared CookingManager tallies and to a MinigameProgress pop-up or CookingManager.Fail.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor.NewUI.Cooking
{
    class Baking : UIElementBase
    {
        #region Inner Classes

        /// <summary>
        /// Phases run in declaration order; Done has no case in Update, so the element goes idle
        /// there.
        /// </summary>
        public enum States
        {
            PaddleIn,
            Zones,
            PaddleOut,
            Done
        }

        /// <summary>
        /// A vertical meter, 22 by 258 pixels, whose arrow sweeps between pixels 19 and 239.
        /// Zone.PixelPosition maps 0..1 onto that same span, so zone centres and the arrow share
        /// one coordinate system.
        /// </summary>
        public class BakingMeter : UIElementBase
        {
            /// <summary>
            /// One ingredient's target on the meter. Its bands open and close as life advances. The
            /// first Hit, or life reaching 1, fixes Outcome, and after that neither Update nor Hit
            /// changes anything.
            /// </summary>
            class Zone
            {
                public enum Outcomes
                {
                    /// <summary>
                    /// Initial value until a hit or timeout.
                    /// </summary>
                    StillLive,
                    Red,
                    Orange,
                    Green
                }

                BakingMeter meter;
                float position;
                float radius;
                /// <summary>
                /// Smoothed half-height of the orange band, eased toward twice radius so the outer
                /// band trails the inner one.
                /// </summary>
                float tripleRadius;
                /// <summary>
                /// Negative during the delay before the bands open, then runs 0 to 1 across one
                /// open-and-close cycle.
                /// </summary>
                float life;
                float lifeMultiplier;
                UISprite divide1;
                UISprite divide2;
                UISprite divide3;
                UISprite divide4;
                UISolidColor orange;
                UISolidColor green;
                UIPickupableObject ingredientIcon;
                float greenRadiusMultiplier;
                bool greenAvailable;
                bool orangeAvailable;

                public Outcomes Outcome { get; private set; }

                /// <summary>
                /// Bands span between pairs of divider sprites, as placed by the last Update. A
                /// negative height means the band is closed, and then no arrow pixel can pass the
                /// range test in Hit.
                /// </summary>
                int GreenTop { get { return divide2.Offset.Y + 3; } }
                int GreenHeight { get { return divide3.Offset.Y - divide2.Offset.Y; } }
                int OrangeTop { get { return divide1.Offset.Y + 3; } }
                int OrangeHeight { get { return divide4.Offset.Y - divide1.Offset.Y; } }


                public PickupableObject Ingredient { get; private set; }

                public Zone(BakingMeter meter, PickupableObject obj, float position)
                {
                    this.meter = meter;
                    this.position = position;
                    Ingredient = obj;

                    // The icon sits to the right of the meter, vertically centred on the zone's
                    // pixel.
                    ingredientIcon = new UIPickupableObject(meter, obj, false, false) { DrawQuantity = UIPickupableObject.NumberModes.None, DrawStars = false };
                    int pixelPosition = PixelPosition(position);
                    ingredientIcon.Offset.Location = new Point(24, pixelPosition - ingredientIcon.Offset.Height / 2);

                    int rating = obj.StarRating;
                    if (obj.UniqueID == 389 || obj.UniqueID == 326) //manually override egg's 2 stars to 3 so that it doesn't have a "too-easy" zone (this is technically a bug, as this technique means that oil has 3 stars as well, which is unacceptable, so rather than the star value itself, we override the star related values here)
                        rating = 3; //same goes for salt
                    // Higher ratings make the cycle run faster and the green band narrower: rating
                    // 3 gives lifeMultiplier 4.6 and greenRadiusMultiplier 1.4, while rating 0
                    // gives 4 and 2.
                    lifeMultiplier = 4 + (float)rating / 5;
                    // Starting below zero delays the bands by the ingredient's BakeTime, counted
                    // down at 1/60 per Update.
                    life = -CookingItemLookup.GetIngredientData(obj.UniqueID).Value.BakeTime;
                    greenRadiusMultiplier = 2 - (float)rating / 5;
                    // Bands start with zero height; Update resizes them every Update.
                    orange = new UISolidColor(meter, new Rectangle(9, 19, 4, 0), new Color(255, 162, 20));
                    green = new UISolidColor(meter, new Rectangle(9, 19, 4, 0), new Color(90, 197, 79));
                    divide1 = new UISprite(meter, SpriteGroup, "meter_divide", new Point(3, 0));
                    divide2 = new UISprite(meter, SpriteGroup, "meter_divide_small", new Point(3, 0));
                    divide3 = new UISprite(meter, SpriteGroup, "meter_divide_small", new Point(3, 0));
                    divide4 = new UISprite(meter, SpriteGroup, "meter_divide", new Point(3, 0));
                }

                public int CentrePixelPosition()
                {
                    return PixelPosition(position);
                }
                /// <summary>
                /// Maps 0..1 to pixels 19..239; for example, 0.25 gives 74 and 0.75 gives 184.
                /// </summary>
                public static int PixelPosition(float position)
                {
                    return (int)(19 + 220 * position);
                }

                /// <summary>
                /// Update recomputes radius from life once life is non-negative, so this change
                /// lasts only until then.
                /// </summary>
                public void Shrink()
                {
                    radius -= 1;
                }

                /// <summary>
                /// Scores a press at the given arrow pixel. Green is tested first, so a press
                /// inside both bands counts as green, and anything outside both is red. Every
                /// branch flares the kiln, and only the first hit counts. A skewer and a flag in
                /// the outcome's colour are left at the arrow pixel as a marker.
                /// </summary>
                public void Hit(int arrowPixelPosition)
                {
                    if (Outcome != Outcomes.StillLive) return;

                    if (arrowPixelPosition >= GreenTop && arrowPixelPosition <= GreenTop + GreenHeight)
                    {
                        meter.baking.Flare();

                        Outcome = Outcomes.Green;
                        SoundManager.PlaySound("Cooking_Bake_Good");
                    }
                    else if (arrowPixelPosition >= OrangeTop && arrowPixelPosition <= OrangeTop + OrangeHeight)
                    {
                        meter.baking.Flare();

                        Outcome = Outcomes.Orange;
                        SoundManager.PlaySound("Cooking_Bake_Average");
                        ingredientIcon.Shake(1);
                    }
                    else
                    {
                        meter.baking.Flare();

                        Outcome = Outcomes.Red;
                        SoundManager.PlaySound("Cooking_Bake_Bad");
                        meter.Shake(1);
                        ingredientIcon.Shake(1);
                    }

                    UISprite skewerSprite;
                    skewerSprite = new UISprite(meter, SpriteGroup, "meter_skewer", new Point(0, arrowPixelPosition));
                    skewerSprite.Sprite.SetOrigin(new Vector2(3, 2));
                    skewerSprite.AnimateIn(AnimationTypes.ToLeft, 3, 1);
                    UISprite flagSprite = new UISprite(meter, SpriteGroup, Outcome == Outcomes.Red ? "flag_red" : (Outcome == Outcomes.Orange ? "flag_orange" : "flag_green"), new Point(23, arrowPixelPosition));
                    flagSprite.Sprite.SetOrigin(new Vector2(0, 7));
                    flagSprite.AnimateIn(AnimationTypes.ToLeft, 2, -1);
                }

                /// <summary>
                /// Advances life, then rebuilds the divider positions and band rectangles around
                /// the zone's centre pixel.
                /// </summary>
                public void Update()
                {
                    if (Outcome != Outcomes.StillLive) return;

                    if (life < 0)
                    {
                        // Clamped at 0 so the open phase always starts from sin(0) = 0.
                        life = Math.Min(life + (1 / 60f), 0);
                    }
                    else
                    {
                        // With rating 3 this adds 0.001725 per Update, so the open phase takes
                        // about 580 Updates; radius peaks at 16 when life is 0.5.
                        life += 0.000375f * lifeMultiplier;
                        radius = (float)Math.Sin(life * (float)(Math.PI)) * 16;
                    }

                    int pixelPosition = PixelPosition(position);
                    // The green half-height is reduced by 10, so green appears only once radius *
                    // greenRadiusMultiplier exceeds 10. At radius 16 and rating 3 this is 16 * 1.4
                    // - 10 = 12.4, truncated to 12.
                    int smallRadius = (int)(radius * greenRadiusMultiplier - 10);
                    // Closes 20% of the remaining gap each Update.
                    tripleRadius += (radius * 2 - tripleRadius) * 0.2f;

                    divide1.Offset.Y = pixelPosition + (int)(-tripleRadius);
                    divide2.Offset.Y = pixelPosition + (-smallRadius);
                    divide3.Offset.Y = pixelPosition + (smallRadius);
                    divide4.Offset.Y = pixelPosition + (int)(tripleRadius);

                    // A closed band hides its dividers. When smallRadius is negative, divide2 lies
                    // below divide3 and GreenHeight is negative.
                    greenAvailable = GreenHeight > 0;
                    divide2.Visible = greenAvailable;
                    divide3.Visible = greenAvailable;
                    orangeAvailable = OrangeHeight > 0;
                    divide1.Visible = orangeAvailable;
                    divide4.Visible = orangeAvailable;

                    orange.Offset.Y = OrangeTop;
                    orange.Offset.Height = OrangeHeight;
                    green.Offset.Y = GreenTop;
                    green.Offset.Height = GreenHeight;

                    // Running out of life without a hit counts as a burn.
                    if (life >= 1)
                    {
                        Outcome = Outcomes.Red;
                    }
                }
            }

            /// <summary>
            /// active is set by Begin; counter is the sine phase that drives the arrow.
            /// </summary>
            bool active;
            float counter;
            UISprite arrow;
            List<Zone> zones;
            Baking baking;

            public bool Complete { get; private set; }
            public bool TotalBurn { get; private set; }
            /// <summary>
            /// Set by SetStarRating: TotalBurn when no zone ended green or orange, anyBurn when any
            /// zone ended orange or red.
            /// </summary>
            public bool anyBurn { get; private set; }

            public BakingMeter(Baking parent, Point offset, List<PickupableObject> ingredients) : base(parent, new Rectangle(offset, new Point(22, 258)), false)
            {

                baking = parent;
                new UISprite(this, SpriteGroup, "meter_back", Point.Zero);

                zones = new List<Zone>(ingredients.Count);
                foreach (PickupableObject obj in ingredients)
                {
                    // Zones are spaced evenly with half a gap at each end; three ingredients sit
                    // at 1/6, 1/2 and 5/6.
                    zones.Add(new Zone(this, obj, (zones.Count + 0.5f) / ingredients.Count));
                }

                arrow = new UISprite(this, SpriteGroup, "meter_arrow");
                arrow.Sprite.SetOrigin(new Vector2(8, 10));

                // Phase pi/2 gives sin = 1, so the arrow rests at pixel 239, the bottom end,
                // before it starts moving.
                counter = (float)(0.5f * Math.PI);
            }

            /// <summary>
            /// Adds each zone's outcome to the CookingManager tallies, so every call counts the
            /// zones again; zones still StillLive add nothing. Orange both sets anyBurn and keeps
            /// the bake from being a total burn.
            /// </summary>
            public void SetStarRating()
            {
                bool percentage = true;
                foreach (Zone zone in zones)
                {
                    switch (zone.Outcome)
                    {
                        case Zone.Outcomes.Green:
                            CookingManager.KilnGoods++;
                            percentage = false;
                            break;
                        case Zone.Outcomes.Orange:
                            CookingManager.KilnOKs++;
                            percentage = false;
                            anyBurn = true;
                            break;
                        case Zone.Outcomes.Red:
                            CookingManager.KilnBads++;
                            anyBurn = true;
                            break;
                    }
                }
                if (percentage)
                {
                    TotalBurn = true;
                }
            }

            /// <summary>
            /// Only sets a flag, which is why Baking can call it on every Update of the Zones
            /// phase.
            /// </summary>
            public void Begin()
            {
                active = true;
            }

            /// <summary>
            /// The arrow is repositioned on every Update, but its phase advances only while active
            /// and not Complete. It therefore rests at pixel 239 before Begin and freezes where it
            /// stopped afterwards. One full swing takes 2 * pi / 0.02, about 314 Updates.
            /// </summary>
            protected override void Update()
            {
                if (active && !Complete)
                {
                    counter += 0.02f;
                }
                float val = (float)Math.Sin(counter);
                // sin in -1..1 maps to pixels 19..239, matching Zone.PixelPosition.
                int arrowPixelPosition = 129 + (int)(val * 110);
                arrow.Offset.Y = arrowPixelPosition;

                if (active && !Complete)
                {
                    foreach (Zone zone in zones)
                    {
                        zone.Update();
                    }

                    // A press goes to the zone whose centre is nearest the arrow, with ties going
                    // to the earlier zone. If that zone is already decided, Hit ignores it and the
                    // press is spent.
                    if (Root.ActionDownOnly(Actions.NewPress))
                    {
                        Zone closest = null;
                        float closestDistance = float.MaxValue;
                        foreach (Zone zone in zones)
                        {
                            float distance = Math.Abs(zone.CentrePixelPosition() - arrowPixelPosition);
                            if (closest == null || distance < closestDistance)
                            {
                                closest = zone;
                                closestDistance = distance;
                            }
                        }
                        closest.Hit(arrowPixelPosition);
                    }
                    bool live = false;
                    foreach (Zone zone in zones)
                    {
                        if (zone.Outcome == Zone.Outcomes.StillLive)
                        {
                            live = true;
                        }
                    }
                    // Once every zone is decided, completion still waits until the arrow is at
                    // pixel 20 or less, or 237 or more, near either end of its swing.
                    if (!live)
                    {
                        if (arrowPixelPosition <= 20 || arrowPixelPosition >= 237)
                        {
                            Complete = true;
                        }
                    }
                }
            }
        }

        #endregion

        #region Vars
        /// <summary>
        /// Centre of the paddle's rectangle, which follows it as it moves.
        /// </summary>
        public Point PaddlePos { get { return paddleRect.Position.Center; } }

        const string SpriteGroup = "UI_Cooking/Baking";
        /// <summary>
        /// The paddle's starting Y offset, fully out of the oven, while a Y near 0 means inside.
        /// The same value is used as the meter's X offset.
        /// </summary>
        const int DefaultPaddlePos = 128;

        States state;
        UIElementBase paddleRect;
        SoundEffectInstance fireLoop;
        public BakingMeter Meter { get { return meter; } }
        BakingMeter meter;
        /// <summary>
        /// Updates left of the bright kiln animation after a hit.
        /// </summary>
        int flareFrames;
        /// <summary>
        /// Consecutive Updates the paddle has rested inside without the mouse button held.
        /// </summary>
        int framesPaddleInOven = 0;
        /// <summary>
        /// Set by a click on this element; from then on the paddle is pushed up 4 pixels per
        /// Update, about 32 Updates from 128 to 0.
        /// </summary>
        bool autoInsertPaddle;
        /// <summary>
        /// Progress of the paddle's exit: 0 to 1 moves it, and 1 to 2 is a pause before scoring.
        /// </summary>
        float lerpPaddleOut;
        UISprite kiln;
        UISprite item;
        UIPickupableObject result;
        UIFeature_Draggable draggable;
        #endregion

        public Baking(UIElementBase parent, List<PickupableObject> ingredients) : base (parent, false)
        {
            kiln = new UISprite(this, SpriteGroup, "kiln_back_c_0").Align(Aligns.TopMiddle) as UISprite;

            paddleRect = new UIEmpty(this, new Rectangle(0, DefaultPaddlePos, 43, 144)).Align(Aligns.TopMiddle);
            draggable = paddleRect.AddFeature(new UIFeature_Draggable(paddleRect, 0, 0, -DefaultPaddlePos, 0, true, false), true) as UIFeature_Draggable;
            UISprite paddle = new UISprite(paddleRect, SpriteGroup, "kiln_paddle");

            // Picks the sprite shown on the paddle. Pudding, and Sandwich except at
            // ProgressCounter 2, show the result item's own sprite instead of an uncooked one.
            switch (CookingManager.Mode)
            {
                case CookingManager.Modes.Pie:
                    item = new UISprite(paddle, SpriteGroup, "pie_uncooked", new Point(0, 16)).Align(Aligns.Bottom) as UISprite;
                    break;
                case CookingManager.Modes.Bread:
                    item = new UISprite(paddle, SpriteGroup, "bread_uncooked", new Point(0, 16)).Align(Aligns.Bottom) as UISprite;
                    break;
                case CookingManager.Modes.Pudding:
                    item = new UISprite(paddle, new PickupableObject(CookingManager.ResultItem).spriteIdx, new Point(0, 16)).Align(Aligns.Bottom) as UISprite;
                    break;
                case CookingManager.Modes.Sandwich:
                    if (CookingManager.ProgressCounter == 2)
                    {
                        item = new UISprite(paddle, SpriteGroup, "bread_uncooked", new Point(0, 16)).Align(Aligns.Bottom) as UISprite;
                    }
                    else
                    {
                        item = new UISprite(paddle, new PickupableObject(CookingManager.ResultItem).spriteIdx, new Point(0, 16)).Align(Aligns.Bottom) as UISprite;
                    }
                    break;
            }

            new UISprite(this, SpriteGroup, "kiln", new Point(0, -77)).Align(Aligns.TopMiddle);

            meter = new BakingMeter(this, new Point(DefaultPaddlePos, 0), ingredients).Align(Aligns.TopMiddle) as BakingMeter;

            // The looping fire sound plays until StopSounds runs when the element closes.
            fireLoop = SoundManager.PlayLoopingSound("Cooking_Bake_Fire");

            // Clicking this element sets autoInsertPaddle; the handler is removed once the paddle
            // is inside.
            UIFeature_Pressable pres = AddFeature(new UIFeature_Pressable(this, Actions.NewPress, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.MouseOverRoot), true) as UIFeature_Pressable;
            pres.Clicked += new Action(delegate
            {
                autoInsertPaddle = true;
            });
            OnClose += new Action(StopSounds);
        }

        void StopSounds()
        {
            fireLoop.Stop();
        }

        protected override void Update()
        {
            // Pauses every phase while this element's root is not the current root or overlay.
            if (!Root.IsCurrentRootOrOverlay) return;
            switch (state)
            {
                case States.PaddleIn:
                    kiln.SetAnimation(SpriteGroup, "kiln_back_c");
                    
                    if (autoInsertPaddle)
                    {
                        draggable.ManualMove(new Point(0, -4));
                    }
                    else if (BaseGame.LastUsedController)
                    {
                        // The stick's vertical sign is flipped because screen Y grows downward, so
                        // pushing up moves the paddle toward the oven.
                        draggable.ManualMove((GameStatePlayGame.keybindings.PrimaryThumbstick() * new Vector2(4, -4)).ToPoint());
                    }
                    // A Y of 2 or less counts as fully inside; holding the mouse button resets the
                    // count.
                    if (paddleRect.Offset.Y <= 2 && !MouseLeftButtonPressed)
                    {
                        framesPaddleInOven++;
                    }
                    else
                    {
                        framesPaddleInOven = 0;
                    }


                    // Needs more than 30 consecutive resting Updates, so the paddle must settle
                    // rather than just touch the top.
                    if (framesPaddleInOven > 30)
                    {
                        state = States.Zones;
                        draggable.Enabled = false;
                        // Relies on the press feature added in the constructor being the first
                        // entry in this element's features, so that later clicks stop pushing the
                        // paddle.
                        features.RemoveAt(0); //shoddy!!!
                    }
                    break;
                case States.PaddleOut:
                    kiln.SetAnimation(SpriteGroup, "kiln_back_c");
                    lerpPaddleOut += 0.01f;
                    // SmoothStep eases the paddle from 0 to 128 over the first 100 Updates; the
                    // clamp then holds it at 128 for the remaining 100.
                    paddleRect.Offset.Y = (int)MathHelper.SmoothStep(0, DefaultPaddlePos, MathHelper.Min(1, lerpPaddleOut));
                    if (lerpPaddleOut >= 2)
                    {
                        state = States.Done;
                        // Scored only here, and the state changes to Done in the same step, so the
                        // tallies are counted once.
                        meter.SetStarRating();
                        if (meter.TotalBurn)
                        {
                            CookingManager.Fail("UI_Cooking_Burned");
                        }
                        else
                        {
                            MinigameProgress.States stage = MinigameProgress.States.Complete;
                            // Sandwich at ProgressCounter 2 reports StageClear rather than
                            // Complete.
                            if (CookingManager.Mode == CookingManager.Modes.Sandwich && CookingManager.ProgressCounter == 2)
                            {
                                stage = MinigameProgress.States.StageClear;
                            }
                            // Any orange or red zone downgrades the result to OK.
                            if (meter.anyBurn)
                            {
                                MinigameProgress.PopUp(MinigameProgress.Types.OK, stage, "UI_Cooking_Baking_OK");
                            }
                            else
                            {
                                MinigameProgress.PopUp(MinigameProgress.Types.Good, stage);
                            }
                        }
                    }
                    break;
                case States.Zones:
                    // Counts down the value set by Flare; the bright kiln frame shows while it
                    // stays above zero.
                    if (flareFrames > 0)
                    {
                        flareFrames -= 1;
                    }
                    kiln.SetAnimation(SpriteGroup, flareFrames > 0 ? "kiln_back_a" : "kiln_back_b");

                    // The meter starts moving on the first Update of this phase.
                    meter.Begin();
                    if (meter.Complete)
                    {
                        // Swaps the paddle's item to its cooked look before it slides out; Pudding
                        // and other Sandwich stages keep their current sprite.
                        state = States.PaddleOut;
                        switch (CookingManager.Mode)
                        {
                            case CookingManager.Modes.Pie:
                                item.SetSprite(new PickupableObject(CookingManager.ResultItem).spriteIdx);
                                break;
                            case CookingManager.Modes.Bread:
                                item.SetSprite(SpriteGroup, "bread_cooked");
                                break;
                            case CookingManager.Modes.Sandwich:
                                if (CookingManager.ProgressCounter == 2)
                                {
                                    item.SetSprite(SpriteGroup, "bread_cooked");
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Called by a Zone on every hit, whatever the outcome.
        /// </summary>
        public void Flare()
        {
            flareFrames = 30;
        }
    }
}
