/*
 * Models a draggable mixing bowl for an apothecary screen that collects oil and wax and derives a
 * fluidity, a fill level and a mixed colour from them. When not held, the bowl glides and bounces
 * into one of three rest positions, stepping between them with left and right input. A nested
 * stirrer follows the mouse or the secondary thumbstick while the bowl sits free. Its path is kept
 * as pooled trail points, rendered into a 64x64 target and passed through a cream shader tinted
 * with the bowl's colour. AddRests must run before Update, because Update indexes restLocations.
 * Once full, a gamepad action finishes the stirrer, and the bowl slides up, spawns an
 * ApothecaryContainer and hides itself.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Apothecary {
    class Bowl : UIElementBase {
        /// <summary>
        /// True while the mouse drags the bowl; the stirrer parks at its rest point instead of
        /// stirring during that time.
        /// </summary>
        bool grabbed;
        /// <summary>
        /// Its Y offset is driven by Fullness to show the liquid level, and the stirrer draws its
        /// streak at this sprite's screen position.
        /// </summary>
        UISprite spriteFilling;

        /// <summary>
        /// One point of the stir streak, with a life that fades from 1 to 0; dead points are
        /// recycled rather than removed.
        /// </summary>
        class Trail {
            public Vector2 Offset;
            public float Life = 1f;

            /// <summary>
            /// Removing and re-adding inside the foreach is tolerated only because the method
            /// returns before the enumerator advances. Moving the reused point to the end keeps the
            /// newest points last in the list. If no dead point exists, the list simply grows.
            /// </summary>
            public static void NewOrFromPool(List<Trail> list, Vector2 offset) {
                foreach (Trail t in list) {
                    if (t.Life <= 0) {
                        t.Life = 1f;
                        t.Offset = offset;

                        list.Remove(t);
                        list.Add(t);

                        return;
                    }
                }

                list.Add(new Trail(){Offset = offset});
            }

            /// <summary>
            /// Life drops by 0.05 times fluidity, capped at 1, per update. A mix at fluidity 1 or
            /// more keeps a point for 20 updates; at fluidity 0.5 it lasts 40, so thick cream holds
            /// its streak longer.
            /// </summary>
            public void Update(Bowl bowl) {
                if (Life > 0) {
                    Life -= Math.Min(1f, bowl.Fluidity) * 0.05f;
                }
            }
        }

        /// <summary>
        /// The stirring stick, a child of the bowl whose position is rebuilt every update from its
        /// own offset plus the bowl's bounce.
        /// </summary>
        class Stirrer : UIElementBase {
            Bowl bowl;
            UISprite sprite;

            Vector2 offset;
            Vector2 velocity;

            /// <summary>
            /// The first target holds trail marks drawn white-to-black on black, and the second
            /// holds that image after the cream shader and tint.
            /// </summary>
            RenderTarget2D renderTargetStirStreak;
            RenderTarget2D renderTargetStirStreakFinal;
            Effect creamEffect;

            List<Trail> trail;
            /// <summary>
            /// Counts down updates since the thumbstick last moved, so stirring continues for 40
            /// updates after the stick is released.
            /// </summary>
            int thumbstickTimeout;

            bool finished;
            public bool IsFinished {get{return finished;}}

            public Stirrer(Bowl bowl) : base(bowl, new Rectangle(-24, 0, 32, 72)) {
                this.bowl = bowl;

                VAlign = VAligns.Center;
                HAlign = HAligns.Center;

                sprite = new UISprite(this, "UI_Apothecary", "bowl_stick") {HAlign = HAligns.Center, TutorialFlash = true};
                trail = new List<Trail>(32);
            }

            /// <summary>
            /// Picks one motion per update: fly away once finished, stir while the bowl is free,
            /// otherwise rest beside it.
            /// </summary>
            protected override void Update() {
                Vector2 previousOffset = offset;

                if (finished) {
                    UpdateFinished();
                }
                else if (!bowl.grabbed) {
                    UpdateStir();
                }
                else {
                    UpdateRest();
                }

                // The bowl's bounce is scaled by 1.25 so the stick hops a little more than the
                // bowl.
                Offset.Location = offset.ToPoint() + (bowl.BounceValue * 1.25f).ToPoint() + new Point(0, 0);
                // The flip chosen here is read by UpdateRest on later updates to decide which side
                // of the bowl the stick rests on.
                sprite.Sprite.SpriteEffect = offset.X > 0 || !bowl.grabbed ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                sprite.Sprite.SetPartialSource(new Rectangle(0, 0, sprite.Offset.Width, sprite.Offset.Height));
                int spriteHeight = sprite.Sprite.SpriteFrame.SourceSize.Y;
                // The visible stick is shortened by Fullness so it appears sunk into the filling;
                // for example, a 72-pixel frame at Fullness 10 shows 62 pixels.
                sprite.SetHeight(Math.Min(spriteHeight, spriteHeight - bowl.Fullness));

                Vector2 latestOffset = previousOffset;

                // Fills gaps in fast strokes by stepping 1 unit from the previous offset toward
                // the current one. A 2.2-unit move adds points at 0, 1 and 2 units. The current
                // position itself is added on the next update as that update's previous offset.
                if (bowl.Fullness > 2) {
                    for (bool first = true; first || Vector2.Distance(latestOffset, offset) > 0.5f; latestOffset += VectorMath.Move(VectorMath.AngleBetween(latestOffset, offset), 1f), first = false) {
                        Trail.NewOrFromPool(trail, latestOffset);
                    }
                }

                for (int i = 0; i < trail.Count; i++) {
                    trail[i].Update(bowl);
                }

                // An empty bowl renders no streak; DrawUnique then reuses whatever the targets
                // already hold.
                if (bowl.Fullness > 0) {
                    RenderStreak();
                }
            }

            /// <summary>
            /// Nothing shown clears this flag again.
            /// </summary>
            public void Finished() {
                finished = true;
            }

            /// <summary>
            /// Menus or overlays above this root freeze the stirrer in place.
            /// </summary>
            void UpdateStir() {
                if (!Root.IsCurrentRootOrOverlay) {return;}

                // The mouse stirs only when it is below y 100 or the bowl is away from station 2;
                // a controller always stirs.
                if (MousePosition.Y > 100 || bowl.Station < 2 || BaseGame.LastUsedController) {
                    Vector2 center = new Vector2(2, -8);
                    float distance = 0;
                    float angle = 0;
                    float clampDistance = 28;

                    if (BaseGame.LastUsedController) {
                        // The stick's Y is negated so up on the stick maps to up on screen.
                        Vector2 input = GameStatePlayGame.keybindings.SecondaryThumbstick() * new Vector2(1, -1);

                        if (input.LengthSquared() > BaseGame.MINIMUM_THUMBSTICK_SENSITIVITY) {
                            thumbstickTimeout = 40;
                        } else {
                            thumbstickTimeout--;
                        }

                        if (thumbstickTimeout > 0) {
                            distance = input.Length() * clampDistance;
                            angle = VectorMath.AngleBetween(Vector2.Zero, input);
                        } else {
                            UpdateRest();
                            return;
                        }
                    }
                    else {
                        // Mouse distance and angle are measured from the bowl position plus (48,
                        // 16).
                        distance = Vector2.Distance(MousePosition.ToVector2(), (bowl.Position.Location + new Point(48, 16)).ToVector2());
                        angle = VectorMath.AngleBetween((bowl.Position.Location + new Point(48, 16)).ToVector2(), MousePosition.ToVector2());
                    }

                    distance = MathHelper.Clamp(distance, 0, clampDistance);

                    // The target lies on a squashed ellipse around (2, -8). The distance is
                    // clamped to 28 and the vertical part is scaled by 0.35, so a far-off mouse
                    // gives a reach of 28 across but only about 9.8 up or down.
                    Vector2 targetPoint = VectorMath.Move(angle, distance);
                    targetPoint *= new Vector2(1, 0.35f);
                    targetPoint += center;

                    // The fourth argument scales with fluidity, so a thick mix follows the input
                    // more sluggishly.
                    offset = VectorMath.VelocityMove(offset, targetPoint, ref velocity, bowl.Fluidity / 5f, 1f, float.MaxValue, 0);

                    // Speed is capped at twice the fluidity; at fluidity 0.5 the stick moves at
                    // most 1 unit per update.
                    float velocityLimit = bowl.Fluidity * 2f;

                    if (velocity.Length() > velocityLimit) {
                        velocity.Normalize();
                        velocity *= velocityLimit;
                    }
                }
                else {
                    UpdateRest();
                }
            }

            void UpdateRest() {
                // Parks the stick 26 units to the side given by its current flip and 10 units up.
                offset = VectorMath.VelocityMove(offset, new Vector2(sprite.Sprite.SpriteEffect == SpriteEffects.None ? -26 : 26, -10), ref this.velocity, 0.5f, 1f, float.MaxValue, 0);
            }

            void UpdateFinished() {
                // Glides toward a point 180 to the right of the bowl's X offset and 120 up, then
                // hides once within 8 units.
                Vector2 target = new Vector2(bowl.Offset.X + 180, -120);
                offset = VectorMath.VelocityMove(offset, target, ref this.velocity, 0.25f, 1f, float.MaxValue, 0);

                Visible = Vector2.Distance(offset, target) > 8;
            }

            /// <summary>
            /// Disposing here is undone by RenderStreak, which recreates disposed targets, and
            /// DrawUnique skips disposed ones.
            /// </summary>
            protected override CloseStates ReadyToCloseB() {
                renderTargetStirStreak?.Dispose();
                renderTargetStirStreakFinal?.Dispose();

                return CloseStates.CanClose;
            }

            void RenderStreak() {
                // Both targets and the effect are created lazily and rebuilt together if either
                // target is missing or disposed.
                if (renderTargetStirStreak == null || renderTargetStirStreakFinal == null || (renderTargetStirStreak?.IsDisposed ?? false) || (renderTargetStirStreakFinal?.IsDisposed ?? false)) {
                    creamEffect = game.Content.Load<Effect>("creameffect");
                    creamEffect.Parameters["pixel"].SetValue(1f / 128f);

                    renderTargetStirStreak = new RenderTarget2D(game.renderer.GraphicsDevice, 64, 64);
                    renderTargetStirStreakFinal = new RenderTarget2D(game.renderer.GraphicsDevice, 64, 64);
                }

                game.GraphicsDevice.SetRenderTarget(renderTargetStirStreak);
                game.GraphicsDevice.Clear(Color.Black);
                game.renderer.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null);

                foreach (Trail t in trail) {
                    if (t.Life > 0) {
                        // Mark size shrinks with life: life 1 gives (int)4.8 = 4 pixels, life 0.5
                        // gives 2, and anything below about 0.34 gives 1. The colour fades toward
                        // the black background as the point dies.
                        Point size = new Point(Math.Max(1, (int)(1.8f + (int)(t.Life * 3))));
                        // (34, 25) moves the stick's offset space into the 64x64 target, and
                        // subtracting half the size centres each mark.
                        SpriteSheets.DrawFrame("UI_Apothecary", "bowl_trail", new Rectangle(t.Offset.ToPoint() + new Point(34, 25) + (size / new Point(-2)), size), Color.Lerp(Color.White, Color.Black, 1f - t.Life), 0f, null, SpriteEffects.None, true);
                    }
                }

                game.renderer.SpriteBatch.End();
                game.GraphicsDevice.SetRenderTarget(renderTargetStirStreakFinal);
                game.GraphicsDevice.Clear(Color.Transparent);
                // The second pass runs the trail image through the cream effect, tinted with the
                // bowl's mixed colour, onto a transparent target.
                game.renderer.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, creamEffect);

                game.renderer.SpriteBatch.Draw(renderTargetStirStreak, new Rectangle(new Point(), new Point(renderTargetStirStreak.Width)), null, bowl.MixedColor);

                game.renderer.SpriteBatch.End();
                // Restores the back buffer so later UI drawing is not left on the streak target.
                game.GraphicsDevice.SetRenderTarget(null);
            }

            protected override void DrawUnique(BaseGame game, Color color) {
                if (renderTargetStirStreak?.IsDisposed == false) {
                    if (renderTargetStirStreakFinal?.IsDisposed == false && trail.Count > 0) {
                        // The 64x64 result is drawn at double size over the filling sprite.
                        game.renderer.SpriteBatch.Draw(renderTargetStirStreakFinal, new Rectangle(bowl.spriteFilling.ScaledPosition.Location, new Point(renderTargetStirStreakFinal.Width*2)), null, Color.White);
                    }
                }
            }
        }

        /// <summary>
        /// The point inside the bowl where it was grabbed, with the edge bump added, so dragging
        /// starts without a jump.
        /// </summary>
        Point grabOffset;
        float wax;
        int oil;
        /// <summary>
        /// Computed in the constructor as 0.5 plus half of each crafting material's absolute
        /// temperature change, averaged over the materials. For example, changes of 2 and -4 give
        /// (0.5 + 1 + 2) / 2 = 1.75.
        /// </summary>
        float liquidMultiplier;

        /// <summary>
        /// Index into restLocations, from 0 to 2.
        /// </summary>
        public int Station { get; private set; }
        public float Wax { get { return wax; } private set { wax = value; } }
        public int Oil { get { return oil; } private set { oil = value; } }

        /// <summary>
        /// Oil times the multiplier, floored at 1, divided by wax, floored at 1. Oil 10, multiplier
        /// 0.5 and wax 4 give 5 / 4 = 1.25; an empty bowl gives 1.
        /// </summary>
        public float Fluidity { get { return (float)Math.Max(1f, Oil * liquidMultiplier) / Math.Max(1f, Wax); } }

        public enum FluidStates {
            VeryThick,
            Thick,
            BitThick,
            Perfect,
            Good,
            BitRunny,
            Runny,
            VeryRunny,
            NotEvenACream,
        }

        /// <summary>
        /// Maps each state to a text key resolved through TextManager when the label is shown.
        /// </summary>
        readonly Dictionary<FluidStates, string> Descriptions = new Dictionary<FluidStates, string>() {
            {FluidStates.VeryThick, "UI_Apothecary_Liquid_VeryThick"},
            {FluidStates.Thick, "UI_Apothecary_Liquid_Thick"},
            {FluidStates.BitThick, "UI_Apothecary_Liquid_BitThick"},
            {FluidStates.Perfect, "UI_Apothecary_Liquid_Perfect"},
            {FluidStates.BitRunny, "UI_Apothecary_Liquid_BitRunny"},
            {FluidStates.Runny, "UI_Apothecary_Liquid_Runny"},
            {FluidStates.VeryRunny, "UI_Apothecary_Liquid_VeryRunny"},
            {FluidStates.NotEvenACream, "UI_Apothecary_Liquid_NotEvenACream"},
            {FluidStates.Good, "UI_Apothecary_Liquid_Good"},
        };

        /// <summary>
        /// Thin values are tested first, then runny ones from the top down. Good covers two bands,
        /// 0.8 to 0.9 and above 1.25 up to 2, so Perfect is 0.9 to 1.25 inclusive. Exact edges fall
        /// to the lower band: 2 is Good and 5 is Runny.
        /// </summary>
        public FluidStates FluidState { get {
            float fluidity = Fluidity;

            if (fluidity < 0.25f) {
                return FluidStates.NotEvenACream;
            } else if (fluidity < 0.4f) {
                return FluidStates.VeryThick;
            } else if (fluidity < 0.7f) {
                return FluidStates.Thick;
            } else if (fluidity < 0.8f) {
                return FluidStates.BitThick;
            } else if (fluidity < 0.9f) {
                return FluidStates.Good;
            } else if (fluidity > 5f) {
                return FluidStates.VeryRunny;
            } else if (fluidity > 4f) {
                return FluidStates.Runny;
            } else if (fluidity > 2f) {
                return FluidStates.BitRunny;
            } else if (fluidity > 1.25) {
                return FluidStates.Good;
            }

            return FluidStates.Perfect;
        }} 

        /// <summary>
        /// Wax is truncated before summing, so fractional wax adds nothing to fullness until it
        /// reaches a whole unit.
        /// </summary>
        public int Fullness { get { return (int)wax + oil; } }
        public bool Full { get { return Fullness >= 20; } }

        public float Temperature { get; set; }
        public Color MixedColor { get; private set; }

        /// <summary>
        /// The bowl's own position, kept separate from BounceValue, which is added on top when
        /// Offset is set.
        /// </summary>
        Vector2 offset;
        Vector2 idealOffset;
        Vector2 velocity;

        Color liquidColor;
        Color waxColor;

        /// <summary>
        /// X is the wobble phase and Y its amplitude for the liquid surface.
        /// </summary>
        Vector2 fillingBounce;
        /// <summary>
        /// An eased sideways shift applied near the outer rest positions.
        /// </summary>
        Vector2 bumpAwayFromLiquidEdge;

        /// <summary>
        /// Vertical hop after landing at a rest; the stirrer adds it to its own position as well.
        /// </summary>
        public Vector2 BounceValue { get; private set; }

        Boiler boiler;
        WaxMachine waxMachine;
        Apothecary apothecary;
        Vector2[] restLocations;

        UINineSlice liquidStateBox;
        UILabel liquidStateLabel;

        Stirrer stirrer;

        public Bowl(UIElementBase parent, Point location, Apothecary apothecary) : base(parent, new Rectangle(location, new Point(70, 67))) {
            HAlign = HAligns.Center;
            VAlign = VAligns.Center;

            UISprite spriteBowl = new UISprite(this, "UI_Apothecary", "cream_bowl") {HAlign = HAligns.Center, VAlign = VAligns.Center};
            spriteBowl.TutorialFlash = true;
            spriteFilling = new UISprite(this, "UI_Apothecary", "bowl_filling") {HAlign = HAligns.Center, VAlign = VAligns.Center, TutorialFlash = true};

            UISprite bowlFront = new UISprite(this, "UI_Apothecary", "cream_bowl_front");
            bowlFront.DrawLate = true;
            bowlFront.HAlign = HAligns.Center;
            bowlFront.VAlign = VAligns.Center;
            bowlFront.TutorialFlash = true;

            stirrer = new Stirrer(this);

            waxColor = WaxMachine.WaxDrop.FrontColor;

            this.apothecary = apothecary;

            liquidMultiplier = 0.5f;

            foreach (Stock s in apothecary.GetLinkedShop().ShopData.CraftingMaterials) {
                liquidMultiplier += Math.Abs(ItemPropertyManager.GetTemperatureChange(s.GetItem().UniqueID)) * 0.5f;
            }

            liquidMultiplier /= Math.Max(1, apothecary.GetLinkedShop().ShopData.CraftingMaterials.Count);

            // The state box is parented to Root, so it stays centred on screen rather than moving
            // with the bowl.
            liquidStateBox = new UINineSlice(Root, UINineSlice.Types.Message_Generic, new Rectangle(0, 32, 128, 40), UINineSlice.Modes.SizeToContent, true, ScrollBar.Styles.Inventory) {Visible = false}.Align(Aligns.Center) as UINineSlice;
            liquidStateLabel = new UILabel(liquidStateBox, "", new Point(0, 12), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.NEWSTYLE).Align(Aligns.Center) as UILabel;
        }

        public void SetLiquidColor(Color color) {
            liquidColor = color;
        }

        /// <summary>
        /// Rest 0 and rest 2 are offsets from the boiler and wax machine, and rest 1 is fixed at
        /// (0, 128). The bowl starts placed at rest 1.
        /// </summary>
        public void AddRests(Boiler boiler, WaxMachine waxMachine) {
            this.boiler = boiler;
            this.waxMachine = waxMachine;

            restLocations = new Vector2[] {
                boiler.Offset.Location.ToVector2() + new Vector2(150, 86),
                new Vector2(0f, 128f),
                waxMachine.Offset.Location.ToVector2() + new Vector2(-150, 208)
            };

            Station = 1;
            offset = restLocations[Station];
        }

        protected override void Update() {
            // Once the apothecary is complete, or another root or overlay is on top, the bowl
            // stops moving entirely.
            if (apothecary.Mode == Apothecary.Modes.Complete) {return;}
            if (!Root.IsCurrentRootOrOverlay) {return;}

            if (!grabbed) {
                // Velocity and bounce are cleared so the move to the new station starts fresh.
                if (Station > 0 && GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_LEFT)) {
                    Station--;
                    velocity = Vector2.Zero;
                    BounceValue = Vector2.Zero;
                }
                else if (Station < 2 && GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_RIGHT)) {
                    Station++;
                    velocity = Vector2.Zero;
                    BounceValue = Vector2.Zero;
                }
                
                // A full bowl cannot be picked up.
                if (MouseOver() && !Full && BaseGame.mouseInput.MouseLeftButtonJustPressedAndCancel) {
                    grabbed = true;
                    grabOffset = MousePositionInside + bumpAwayFromLiquidEdge.ToPoint();
                }
                else if (Full) {
                    if (ActionDownOnly(Actions.UI_Gamepad0)) {
                        stirrer.Finished();
                    }

                    // Eases 10% of the remaining distance toward (0, -24) per update. The Visible
                    // check lets the container spawn only once before the bowl hides. The return
                    // skips snapping and the state box.
                    if (stirrer.IsFinished) {
                        Vector2 target = new Vector2(0f, -24f);
                        offset += (target - offset) * 0.1f;

                        if (Visible && Vector2.Distance(offset, target) < 1f) {
                            new ApothecaryContainer(Root, apothecary, 320);
                            Visible = false;
                        }

                        Offset.Location = offset.ToPoint();

                        return;
                    }
                    else {
                        idealOffset = offset;
                    }
                }
            }
                
            if (grabbed) {
                Vector2 previousOffset = Offset.Location.ToVector2();

                // Follows the mouse minus the grab point, relative to the parent, then shifts by
                // half the bowl's size and (320, 180) into the centred offset space.
                Offset.Location = (MousePosition - grabOffset - Parent.Position.Location + new Point(Offset.Width / 2, Offset.Height / 2)) - new Point(320, 180);

                int positionYBonus = 0;

                if (Offset.Location.X > 0) {
                    // The lowest allowed height rises with X, up to 36 units once X reaches about
                    // 43. For example, X = 24 gives a bonus of 20, so Y must be at least 46.
                    positionYBonus = Math.Min(36, (int)((Offset.Location.X) / 1.2f));
                }

                Offset.Location = new Point(MathHelper.Clamp(Offset.Location.X, (int)restLocations[0].X - 32, 110), MathHelper.Clamp(Offset.Location.Y, Math.Min(128, 26 + positionYBonus), 128));

                // Releasing the button, or becoming full, drops the bowl where it is, and the
                // resting logic takes over from there.
                if (!BaseGame.mouseInput.mouseLeftPressed || Full) {
                    offset = Offset.Location.ToVector2();
                    idealOffset = offset;

                    grabbed = false;
                }
            }
            else {
                // The station starts at float.MaxValue, so its distance is effectively infinite
                // and the first rest always wins the nearest-rest search.
                Vector2 station = new Vector2(float.MaxValue);
                int newStation = 0;

                // A full bowl always goes to the middle rest; a controller user keeps the chosen
                // station; a mouse user gets the nearest rest.
                if (Full) {
                    station = restLocations[1];
                    newStation = 1;
                }
                else if (BaseGame.LastUsedController) {
                    station = restLocations[Station];
                    newStation = Station;
                }
                else {
                    for (int i = 0; i < restLocations.Length; i++) {
                        if (Vector2.Distance(restLocations[i], offset) < Vector2.Distance(station, offset)) {
                            station = restLocations[i];
                            newStation = i;
                        }
                    }
                }

                // Within 8 units the bowl snaps. On the first snapping update it is launched
                // upward at 3 units per update, clanks and wobbles its liquid. Gravity then adds
                // 0.4 per update, and each landing reverses and halves the speed, so the hops
                // shrink.
                if (Vector2.Distance(offset, station) < 8f) {
                    if (Vector2.Distance(offset, station) > 0) {
                        velocity = new Vector2(0f, -3f);
                        offset = station;
                        FillingBounce(3f);

                        SoundManager.PlaySound("ApothecaryBowlClank");
                    }

                    velocity.Y += 0.4f;
                    BounceValue += velocity;

                    if (BounceValue.Y >= 0) {
                        velocity.Y *= -0.5f;
                        BounceValue = Vector2.Zero;
                    }

                    Station = newStation;
                }
                else {
                    // Outside the snap radius the bowl glides, and Station only changes once it
                    // arrives.
                    offset = VectorMath.VelocityMove(offset, station, ref velocity, 1f, 1f, float.MaxValue, 0);
                }

                Offset.Location = offset.ToPoint() + BounceValue.ToPoint();

                // The wobble phase advances by 0.2 and the amplitude falls by 0.03 per update, so
                // a bounce of 3 dies out after about 100 updates.
                if (fillingBounce.Y > 0) {
                    fillingBounce.X -= 0.2f;
                    fillingBounce.Y -= 0.03f;
                }
            }

            // The bowl is pushed left by 32 or 16 near the first rest and right by 8 near the
            // last, easing 25% of the way per update and relaxing to zero elsewhere.
            if (Offset.Location.X < restLocations[0].X - 24) {
                bumpAwayFromLiquidEdge += (new Vector2(-32, 0f) - bumpAwayFromLiquidEdge) * 0.25f;
            }
            else if (Offset.Location.X < restLocations[0].X + 30) {
                bumpAwayFromLiquidEdge += (new Vector2(-16, 0f) - bumpAwayFromLiquidEdge) * 0.25f;
            }
            else if (Offset.Location.X > restLocations[2].X - 30) {
                bumpAwayFromLiquidEdge += (new Vector2(8, 0f) - bumpAwayFromLiquidEdge) * 0.25f;
            }
            else {
                bumpAwayFromLiquidEdge += -bumpAwayFromLiquidEdge * 0.25f;
            }

            Offset.Location += bumpAwayFromLiquidEdge.ToPoint();

            // The surface sits 23 - Fullness down, plus wobble, and is never lower than 23;
            // Fullness 10 with no wobble gives 13.
            spriteFilling.Offset.Y = Math.Min(23, 23 - Fullness + (int)(Math.Sin(fillingBounce.X) * fillingBounce.Y));
            // Blends toward the wax colour by wax share; wax 5 with oil 15 gives a quarter of the
            // way to wax.
            MixedColor = Color.Lerp(liquidColor, waxColor, Wax / Fullness);
            spriteFilling.SetColor(MixedColor);

            // The description box shows and updates its text from fullness 10 up to 19, then
            // animates out once full.
            if (Fullness >= 10 && !Full) {
                liquidStateBox.AnimateIn(AnimationTypes.ZoomBounce, 1f, 1f, 0f, true, null);
                liquidStateLabel.SetText(TextManager.Get(Descriptions[FluidState]));
            }

            if (Full) {
                liquidStateBox.AnimateOut(AnimationTypes.ZoomBounce, 1f, 1f, 0f, false, false, true);
            }
        }

        void FillingBounce(float amount) {
            fillingBounce = new Vector2(0f, amount);
        }

        /// <summary>
        /// Each call adds one unit of oil, with a sound and a smaller wobble than the landing
        /// bounce.
        /// </summary>
        public void AddOil() {
            SoundManager.PlaySound("ApothecaryDropWater");
            Oil++;
            FillingBounce(2f);
        }

        public void AddWax(float amount) {
            Wax += amount;
        }

        protected override void DrawUnique(BaseGame game, Color color) {
            if (GameStatePlayGame.DrawApothDebug) {
                game.DrawString("Full: " + Fullness, ScaledPosition.Location.ToVector2() + new Vector2(0f, 156f), Color.White);
                game.DrawString("Fluid: " + Fluidity, ScaledPosition.Location.ToVector2() + new Vector2(0f, 180f), Color.White);
            }
        }
    }
}
