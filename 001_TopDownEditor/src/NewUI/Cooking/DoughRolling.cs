/*
 * Runs a dough-rolling minigame. Eight Dough wedges sit at 45° steps around a centre, and a
 * RollingPin that the player drags with the mouse or thumbstick stretches them. The wedges are
 * drawn into an offscreen render target and then composited onto the screen. Update drives a
 * three-stage machine: in Rolling, UpdateRolling turns input into Roll, Lift and Return calls on
 * the pin; in MovePie, coverage against a pie mask has been measured and the tin slides in; CutLid
 * shows the result. The element is 640x360 with Centre as its middle, while the pin works in
 * doubled 1280x720 space, hence the many *2 and /2 conversions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Cooking
{
    internal class DoughRolling : UIElementBase
    {
        /// <summary>
        /// Keeps a logical position in doubled space, a smoothed spritePosition that follows it,
        /// and an eased angle snapped to one of four sprite orientations.
        /// </summary>
        private class RollingPin
        {
            /// <summary>
            /// Point the pin glides to after Finish: 128 left of Centre.X, at Centre.Y * 2 (360).
            /// </summary>
            private static readonly Vector2 RestPosition = new Vector2(Centre.X - 128, Centre.Y * 2);
            public Vector2 Position => position;

            /// <summary>
            /// The pointer angle in whole degrees, rounded to the nearest multiple of 45.
            /// </summary>
            public int Degrees { get; private set; }

            private NewSprite sprite, spriteShadow;
            private bool finished;
            private float targetAngle, angle, mouseAngle;
            private float totalDistance;
            private float height;
            /// <summary>
            /// Always 0, 45, 90 or 135. Opposite directions share one orientation because the pin
            /// looks the same turned by half a turn.
            /// </summary>
            private int spriteDegrees;

            private Vector2 spritePosition;
            private Vector2 position;
            private Vector2 restPosition;

            public bool AtRestPosition = Vector2.Distance(RestPosition, RestPosition) < 1;

            public RollingPin()
            {
                sprite = new NewSprite(2);
                sprite.SetAnimation(SpriteGroup, "straight");
                sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                spriteShadow = new NewSprite(2);
                spriteShadow.SetAnimation(SpriteGroup, "straight");
                spriteShadow.SetOrigin(NewSprite.Origins.MiddleCenter);
            }

            /// <summary>
            /// Example: 1.2 rad gives 68.75°, truncated to 68; 68/45 rounds to 2, so Degrees is 90.
            /// Since 90 % 180 is not 0 but 90 % 90 is, spriteDegrees is 90. Likewise -90 maps to
            /// 90, 180 to 0 and -45 to 135.
            /// </summary>
            public void SetAngle(float angle)
            {
                Degrees = (int)MathHelper.ToDegrees(angle);
                Degrees = (int)Math.Round(Degrees / 45f) * 45;
                int older = spriteDegrees;
                if (Degrees % 180 == 0)
                {
                    spriteDegrees = 0;
                }
                else if (Degrees % 90 == 0)
                {
                    spriteDegrees = 90;
                }
                else if (Degrees == -45 || Degrees == 135)
                {
                    spriteDegrees = 135;
                }
                else if (Degrees == 45 || Degrees == -135)
                {
                    spriteDegrees = 45;
                }
                // When the orientation jumps by more than 90 (for example 135 to 0), the current
                // angle is shifted by π so the easing in Update turns the short way. Example: from
                // 2.36 rad it becomes -0.79 and then eases toward 0.
                if (older - spriteDegrees > 90) this.angle -= MathHelper.Pi;
                if (older - spriteDegrees < -90) this.angle += MathHelper.Pi;
                sprite.SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically;
                // Update eases angle toward this value; SetAngle only sets the target.
                targetAngle = MathHelper.ToRadians(spriteDegrees);
            }

            /// <summary>
            /// After this, every Update glides the pin toward RestPosition and lays it horizontal.
            /// </summary>
            public void Finish()
            {
                finished = true;
            }

            /// <summary>
            /// Called once per frame in the Rolling and MovePie states.
            /// </summary>
            public void Update(bool pinDown)
            {
                if (finished)
                {
                    // Closes 10% of the remaining gap each frame.
                    position += ((RestPosition - position) * 0.1f);
                    sprite.SetPosition(position);
                    // π gives Degrees 180, which maps to spriteDegrees 0.
                    SetAngle(MathHelper.Pi);
                }
                // Exponential easing: 25% of the remaining angle per frame.
                angle += (targetAngle - angle) * 0.25f;
                sprite.Rotation = angle + MathHelper.PiOver2;
                spriteShadow.SpriteFrame = sprite.SpriteFrame;
                spriteShadow.Color = Color.Black * 0.25f;
                // The shadow drops 8 units below the pin while it is lifted and sits directly
                // under it while pressed, so the pin seems to rise and fall.
                spriteShadow.SetPosition(sprite.drawPosition + (pinDown ? new Vector2(0, 0) : new Vector2(0, 8)));
                spriteShadow.Rotation = sprite.Rotation;
            }

            /// <summary>
            /// Projects the pointer movement onto the pin's rolling axis, and diagonal orientations
            /// average X and Y. Example: at 45° a move of (4,2) gives distance 3. The accumulated
            /// distance, clamped to ±180, is doubled and applied along the current eased angle from
            /// the lifted rest position. The result is then kept inside the press area.
            /// </summary>
            public void Roll(Vector2 distanceMoved, Dough[] doughs, float totalUsage)
            {
                float distance = 0f;
                Vector2 oldPosition = position;
                switch (spriteDegrees)
                {
                    case 135:
                        distance = (-distanceMoved.X + distanceMoved.Y) / 2f;
                        break;
                    case 45:
                        distance = (distanceMoved.X + distanceMoved.Y) / 2f;
                        break;
                    case 90:
                        distance = (distanceMoved.Y);
                        break;
                    case 0:
                        distance = (distanceMoved.X);
                        break;
                }
                totalDistance = MathHelper.Clamp(totalDistance + distance, -180, 180);
                position = new Vector2(640, 360) + restPosition + VectorMath.Move(angle, totalDistance * -2);
                // Steps the position 1 unit per pass along the angle toward the doubled-space
                // centre until it lies within PressCentreRadius of it.
                while (Vector2.Distance(position, Centre * 2) > PressCentreRadius)
                {
                    position += VectorMath.Move(VectorMath.AngleBetween(position, Centre * 2), 1);
                }
                // With a radius of 256, the X clamp's lower bound equals the radius.
                position.Y = MathHelper.Clamp(position.Y, 128, 592);
                position.X = MathHelper.Clamp(position.X, PressCentreRadius, 1024);
                // Controller movement is smoothed more (25% per frame) than mouse movement (50%).
                if (BaseGame.LastUsedController)
                {
                    spritePosition += (position - spritePosition) * 0.25f;
                }
                else
                {
                    spritePosition += (position - spritePosition) * 0.5f;
                }
                switch (spriteDegrees)
                {
                    case 90:
                    case 135:
                        // Cycles the three animation frames every 15 units along the axis;
                        // subtracting from 1000 keeps the value positive for on-screen
                        // coordinates. Example: Y = 300 gives 1000 - 20 = 980, and 980 % 3 = 2, so
                        // frame 2.
                        sprite.SetAnimationFrame((int)((1000 - spritePosition.Y / 15f) % 3f));
                        break;
                    case 0:
                    case 45:
                        sprite.SetAnimationFrame((int)((1000 - spritePosition.X / 15f) % 3f));
                        break;
                }

                sprite.SetPosition(spritePosition);

                // Stretches only when the pin really moved more than 1 unit this frame.
                if (Vector2.Distance(oldPosition, position) > 1f)
                {
                    // At most 1.6 per call: the distance is clamped to ±16 and then scaled by 0.1.
                    float distanceToStretch = MathHelper.Clamp(distance, -16, 16) * 0.1f;
                    Vector2 newDimensions = (position / 2 - Centre);
                    int thickness = 96;

                    // Dough i faces i*45°, so each orientation touches the two opposite wedges
                    // along its axis. Tips are in element space, so they are doubled to match the
                    // pin. A wedge is stretched only when the pin is within 96 units beyond its
                    // tip and rolling outward; the negative side negates the amount so Stretch
                    // always receives a positive value.
                    switch (spriteDegrees)
                    {
                        case 0:
                            if (position.X > doughs[6].Tip.X * 2f && position.X < doughs[6].Tip.X * 2f + thickness && distanceToStretch > 0) doughs[6].Stretch(distanceToStretch, totalUsage);
                            if (position.X > doughs[2].Tip.X * 2f - thickness && position.X < doughs[2].Tip.X * 2f && distanceToStretch < 0) doughs[2].Stretch(-distanceToStretch, totalUsage);
                            break;
                        case 45:
                            if (position.X > doughs[7].Tip.X * 2f && position.X < doughs[7].Tip.X * 2f + thickness && distanceToStretch > 0) doughs[7].Stretch(distanceToStretch, totalUsage);
                            if (position.X > doughs[3].Tip.X * 2f - thickness && position.X < doughs[3].Tip.X * 2f && distanceToStretch < 0) doughs[3].Stretch(-distanceToStretch, totalUsage);
                            break;
                        case 90:
                            if (position.Y > doughs[0].Tip.Y * 2f && position.Y < doughs[0].Tip.Y * 2f + thickness && distanceToStretch > 0) doughs[0].Stretch(distanceToStretch, totalUsage);
                            if (position.Y > doughs[4].Tip.Y * 2f - thickness && position.Y < doughs[4].Tip.Y * 2f && distanceToStretch < 0) doughs[4].Stretch(-distanceToStretch, totalUsage);
                            break;
                        case 135:
                            if (position.Y > doughs[1].Tip.Y * 2f && position.Y < doughs[1].Tip.Y * 2f + thickness && distanceToStretch > 0) doughs[1].Stretch(distanceToStretch, totalUsage);
                            if (position.Y > doughs[5].Tip.Y * 2f - thickness && position.Y < doughs[5].Tip.Y * 2f && distanceToStretch < 0) doughs[5].Stretch(-distanceToStretch, totalUsage);
                            break;
                    }
                }
            }

            /// <summary>
            /// Keeps the release point relative to the doubled-space centre so that Return and the
            /// next Roll start from it.
            /// </summary>
            public void Lift()
            {
                restPosition = position - new Vector2(640, 360);
            }

            /// <summary>
            /// Runs each frame while the pin is up. totalDistance restarts at 0 so the next press
            /// rolls from restPosition. More than 10 units from Centre, the pin snaps its angle to
            /// the pointer direction and eases 30% toward a point up to 128 units (64 doubled) out
            /// along it. Nearer than that, restPosition jumps straight to the doubled pointer
            /// offset.
            /// </summary>
            public void Return(Vector2 mousePos)
            {
                totalDistance = 0;
                if (Vector2.Distance(Centre, mousePos) > 10)
                {
                    mouseAngle = VectorMath.AngleBetween(Centre, mousePos);
                    SetAngle(mouseAngle);
                    float distanceFromCentre = MathHelper.Clamp(Vector2.Distance(mousePos, Centre), 0, 64) * 2f;

                    restPosition += (VectorMath.Move(mouseAngle, distanceFromCentre) - restPosition) * 0.3f;
                }
                else
                {
                    restPosition = (mousePos - Centre) * 2f;
                }
                position = new Vector2(640, 360) + restPosition;

                spritePosition += ((position - spritePosition) * 0.1f);
                // The sprite sits 8 units above the logical position while the pin is lifted.
                sprite.SetPosition(position + new Vector2(0, -8));
            }

            public void Draw()
            {
                spriteShadow.Draw();
                sprite.Draw();
            }
        }

        /// <summary>
        /// One semicircular wedge of dough. length is the target stretch and stretchedLength is the
        /// displayed value, which springs toward it. tip is the wedge's outer point, used for the
        /// pin's hit tests and for the bridge sprite to the right neighbour.
        /// </summary>
        private class Dough
        {
            /// <summary>
            /// length.Y is capped at 33. UsageShare reaches 1 at 19, so a single wedge can give up
            /// to about 1.74.
            /// </summary>
            public const int MaxStretch = 33;
            public const float MaxUsageShare = 19;

            private Vector2 length;
            private Vector2 stretchedLength;
            private Vector2 velocity;
            // The point from which neighbouring doughs attach to
            private Vector2 tip;
            public Vector2 Tip => tip;

            public float UsageShare => length.Y / MaxUsageShare;

            public float TotalStretch => length.Y;
            /// <summary>
            /// True once the spring has settled to within 0.01 of the target.
            /// </summary>
            public bool Relaxed => Math.Abs(stretchedLength.Length() - length.Length()) < 0.01f;

            private NewSprite sprite, inverseSprite, testPixel;
            private List<NewSprite> dots;
            private Dough neighbourRight, neighbourLeft;
            private float angle;

            /// <summary>
            /// length starts at (0.35, 0.35), and Stretch(3, 0) raises length.Y to 3.35 and
            /// stretchedLength.Y to 3.6. The neighbours are still null at this point, so nothing
            /// spreads.
            /// </summary>
            public Dough(float degrees)
            {
                angle = MathHelper.ToRadians(degrees);
                sprite = new NewSprite(SpriteGroup, "semicircle", default);
                sprite.SetOrigin(new Vector2(128, 112));
                sprite.SetScale(new Vector2(BaseScale));
                testPixel = new NewSprite("Pixel", "Pixel", default);

                sprite.Rotation = angle;
                length = new Vector2(BaseScale);
                stretchedLength = new Vector2(0);
                dots = new List<NewSprite>(8);
                for (int i = 0; i < 8; i++)
                {
                    dots.Add(new NewSprite("Pixel", "Pixel", default));
                    dots.Last().Color = new Color(255, 217, 113);
                }

                inverseSprite = new NewSprite(SpriteGroup, "inverse", default);
                inverseSprite.SetOrigin(NewSprite.Origins.BottomCenter);
                Stretch(3, 0);
            }

            public void SetNeighbour(Dough right, Dough left)
            {
                neighbourRight = right;
                neighbourLeft = left;
            }

            /// <summary>
            /// Real length only grows while totalUsage is below 1. After that, rolling only bumps
            /// stretchedLength, which springs back. The displayed stretch overshoots by 1.2x,
            /// capped at 1.2 times length.Y and at 32. A primary call passes amount/6 to each
            /// neighbour and amount/16 to the second neighbours. Example: 1.6 gives 0.267 and 0.1.
            /// asSecondary stops further spreading.
            /// </summary>
            public void Stretch(float amount, float totalUsage, bool asSecondary = false)
            {
                if (totalUsage < 1)
                {
                    length += new Vector2(0, amount);
                }
                length.Y = Math.Min(length.Y, MaxStretch);
                stretchedLength += new Vector2(0, amount * 1.2f);
                stretchedLength.Y = Math.Min(stretchedLength.Y, length.Y * 1.2f);
                stretchedLength.Y = Math.Min(stretchedLength.Y, MaxStretch - 1);
                if (!asSecondary)
                {
                    neighbourRight?.Stretch(amount / 6, totalUsage, true);
                    neighbourLeft?.Stretch(amount / 6, totalUsage, true);
                    neighbourRight?.neighbourRight.Stretch(amount / 16, totalUsage, true);
                    neighbourLeft?.neighbourLeft.Stretch(amount / 16, totalUsage, true);
                }
            }

            /// <summary>
            /// Requires SetNeighbour to have been called first, because the bridge reads
            /// neighbourRight.tip.
            /// </summary>
            public void Update()
            {
                // Springs the displayed length toward the target, carrying velocity between
                // frames; Relaxed reports when it has settled.
                stretchedLength = VectorMath.VelocityMove(stretchedLength, length, ref velocity, 0.1f, 1, float.MaxValue);
                sprite.SetPosition(Centre + VectorMath.Move(angle + MathHelper.PiOver2, stretchedLength.Y * -1f));
                // Each unit of stretch adds 0.015 to the vertical scale.
                float scaleY = BaseScale + stretchedLength.Y * 0.015f;
                sprite.SetScale(new Vector2(BaseScale, scaleY));
                float distance = Vector2.Distance(sprite.drawPosition, new Vector2(640, 360) / 2);
                // Pushes the tip out by part of the press radius scaled with the wedge. At the
                // base scale 0.35 this adds 256 * 0.35 / 1.95 ≈ 45.9.
                distance += PressCentreRadius * scaleY / 1.95f;

                tip = new Vector2(640, 360) / 2 + VectorMath.Move(angle - MathHelper.PiOver2, distance);
                testPixel.Update(tip);
                testPixel.Color = Color.Black;
                for (int i = 0; i < dots.Count; i++)
                {
                    dots[i].SetScale(new Vector2(2));
                    dots[i].Update(Centre + VectorMath.Move(angle - MathHelper.PiOver4 - (4 + i) * 0.1f, distance / 2));
                }

                // The inverse sprite fills the gap between this tip and the right neighbour's tip:
                // it sits at their midpoint, is rotated along the line between them, and is scaled
                // by their distance over 340.
                inverseSprite.SetPosition((tip + neighbourRight.tip) / 2);
                inverseSprite.Rotation = VectorMath.AngleBetween(tip, neighbourRight.tip);
                inverseSprite.SetScale(new Vector2(Vector2.Distance(tip, neighbourRight.tip) / 340));
            }

            public void Draw(BaseGame game, Color color)
            {
                sprite.Color = color;
                sprite.Draw();
            }

            /// <summary>
            /// DrawUnique draws every wedge before any bridge, so the bridges sit on top of all
            /// wedges.
            /// </summary>
            public void Draw2(BaseGame game, Color color)
            {
                inverseSprite.Color = color;
                inverseSprite.Draw();
            }
        }

        /// <summary>
        /// Subscribed to Root.OnClose; DrawUnique checks IsDisposed so nothing draws into a freed
        /// target.
        /// </summary>
        protected void DisposeOfTargets()
        {
            renderTargetOne.Dispose();
            renderTargetTwo.Dispose();
            renderTargetCalculate.Dispose();
        }

        private const string SpriteGroup = "UI_Cooking/RollingPin";
        /// <summary>
        /// (320,180), the middle of the 640x360 element; doubled, it becomes the pin's (640,360).
        /// </summary>
        private static readonly Vector2 Centre = new Vector2(640, 360) / 2;
        private const float BaseScale = 0.35f;
        /// <summary>
        /// Bounds both where the pin can travel and where a mouse press may start.
        /// </summary>
        private const float PressCentreRadius = 256;

        private float doughHeight;

        private bool displayedComplete;
        private States state = States.Rolling;
        private UIElementBase slab;
        private Dough[] doughs;
        private RenderTarget2D renderTargetOne, renderTargetTwo, renderTargetCalculate;
        private Vector2 pinDownPosition, lastThumbstick;
        private UIElementBase tin;
        private float lerpMoveTin, lerpCutEdge;
        private bool pinDown;
        private RollingPin pin;
        private float coveredAmount;
        private int rating;

        /// <summary>
        /// Moves the pot's ingredient pieces into the tin at a random integer angle below 360 and
        /// distance below 80. The loop walks a copy of the child list so that reparenting does not
        /// alter the collection being enumerated.
        /// </summary>
        public DoughRolling(UIElementBase parent, ChopToPot chopToPot) : base(parent, new Rectangle(0, 0, 640, 360))
        {
            slab = new UISprite(this, SpriteGroup, "slab").Align(Aligns.Centre);
            new UISprite(slab, SpriteGroup, "uiring").Align(Aligns.Centre);
            tin = new UISprite(this, SpriteGroup, "tin", new Point(400, 0)).Align(Aligns.Centre);
            List<UIElementBase> children = new List<UIElementBase>(chopToPot.SimplePot.children.Count);
            children.AddRange(chopToPot.SimplePot.children);
            foreach (UIElementBase element in children)
            {
                if (!(element is Choppable) && !(element is AngledChoppable) && !(element is TopDownEditor.NewUI.Apothecary.IngredientPiece)) continue;
                element.SetParent(tin, false);
            
                float angle = BaseGame.randgenerator.Next(360);
                float distance = BaseGame.randgenerator.Next(80);
                element.Align(Aligns.Centre);
                element.SetLocationAndOriginalLocation(VectorMath.Move(angle, distance).ToPoint());
                if (element is Choppable choppable)
                {
                    choppable.InTopDownPie = true;
                }
                if (element is AngledChoppable angled)
                {
                    angled.InTopDownPie = true;
                    angled.Offset.Location += new Point(0, 16);
                }
            }

            // Index i faces i*45°. Neighbours wrap around the ring: the right neighbour of 7 is 0
            // and the left neighbour of 0 is 7.
            doughs = new Dough[4 * 2];
            for (int i = 0; i < doughs.Length; i++)
            {
                doughs[i] = new Dough(i * 45);
            }
            for (int i = 0; i < doughs.Length; i++)
            {
                doughs[i].SetNeighbour(doughs[i == doughs.Length - 1 ? 0 : i + 1], doughs[i == 0 ? doughs.Length - 1 : i - 1]);
            }
            // One receives the drawn dough, Two the masked or outlined result, and Calculate is
            // read back in CalculateCoverage.
            renderTargetOne = new RenderTarget2D(Renderer.Instance.GraphicsDevice, 640, 360);
            renderTargetTwo = new RenderTarget2D(Renderer.Instance.GraphicsDevice, 640, 360);
            renderTargetCalculate = new RenderTarget2D(Renderer.Instance.GraphicsDevice, 640, 360);
            pin = new RollingPin();
            Root.OnClose += DisposeOfTargets;
        }

        /// <summary>
        /// Averages UsageShare over the eight wedges and caps it at 1. Example: at the initial 3.35
        /// each share is about 0.176, so the total is 0.176. Reaching 1 needs an average length.Y
        /// of 19.
        /// </summary>
        private float TotalUsage()
        {
            float amount = 0;
            foreach (Dough d in doughs)
            {
                amount += d.UsageShare;
            }
            amount /= (4 * 2);
            return Math.Min(1, amount);
        }

        /// <summary>
        /// Dough springs update in every state, so they keep settling after rolling ends.
        /// </summary>
        protected override void Update()
        {
            if (CookingManager.DrawDebug)
            {
                if (coveredAmount > 0f)
                {
                    CookingManager.DebugLabel.SetText($"Usage: {Math.Round(TotalUsage() * 100f)}%\nCoverage: {Math.Round(coveredAmount * 100f, 2)}%\nRating: {rating}");
                }
                else
                {
                    CookingManager.DebugLabel.SetText($"Usage: {Math.Round(TotalUsage() * 100f)}%");
                }
            }
            switch (state)
            {
                case States.Rolling:
                    UpdateRolling();
                    pin.Update(pinDown);
                    break;
                case States.MovePie:
                    // 100 frames of progress. doughHeight follows sin(πt)*128, peaking at 128
                    // halfway and returning to 0, while the tin's X offset smooth-steps from its
                    // start to 0.
                    lerpMoveTin = Math.Min(lerpMoveTin + 0.01f, 1);
                    doughHeight = (float)Math.Sin(lerpMoveTin * MathHelper.Pi) * 128;
                    tin.Offset.X = (int)MathHelper.SmoothStep(tin.OriginalOffset.X, 0, lerpMoveTin);
                    if (lerpMoveTin >= 1 && pin.AtRestPosition) state = States.CutLid;
                    pin.Update(pinDown);
                    break;
                case States.CutLid:
                    // Closes 10% of the gap per frame, so it reaches 0.9999 after about 88 frames;
                    // displayedComplete makes the popup show once.
                    lerpCutEdge += (1 - lerpCutEdge) * 0.1f;
                    if (!displayedComplete && lerpCutEdge >= 0.9999f)
                    {
                        if (rating == 5)
                            MinigameProgress.PopUp(MinigameProgress.Types.Good, MinigameProgress.States.StageClear);
                        else
                            MinigameProgress.PopUp(MinigameProgress.Types.OK, MinigameProgress.States.StageClear, "UI_Cooking_Rolling_Waste");
                        displayedComplete = true;
                    }
                    break;
            }
            foreach (Dough d in doughs)
            {
                d.Update();
            }
        }

        /// <summary>
        /// Three branches: the pin is pressed and rolling; the dough is used up and the code waits
        /// for it to settle; or the pin is up and following the pointer.
        /// </summary>
        private void UpdateRolling()
        {
            if (pinDown)
            {
                if (BaseGame.LastUsedController)
                {
                    // Scales the stick by 180 with Y inverted, then negates it to match the mouse
                    // convention (previous minus current), and caps the step at 4. Example: stick
                    // (1,0) becomes (180,0), then (-180,0), then (-4,0).
                    Vector2 gamePadMove = (GameStatePlayGame.keybindings.PrimaryThumbstick() * new Vector2(360, -360)) / 2;
                    Vector2 move = -gamePadMove;
                    if (move.Length() > 4)
                    {
                        move.Normalize();
                        move *= 4;
                    }
                    pinDownPosition += move;
                    pinDownPosition = (Vector2.Zero);
                    pin.Roll(move, doughs, TotalUsage());
                    // Releasing Select lifts the pin and stores where it stopped.
                    if (!Root.ActionHeld(UIManagerBase.Actions.Select))
                    {
                        pinDown = false;
                        pin.Lift();
                    }
                }
                else
                {                
                    // Previous pointer minus current, in halved coordinates; dragging right yields
                    // a negative X.
                    Vector2 move = (pinDownPosition - (BaseGame.mouseInput.MousePosition.Location.ToVector2() / 2));
                    pinDownPosition = (BaseGame.mouseInput.MousePosition.Location.ToVector2() / 2);
                    pin.Roll(move, doughs, TotalUsage());
                    if (!Root.MouseLeftButtonPressed)
                    {
                        pinDown = false;
                        pin.Lift();
                    }
                }
            }
            else if (TotalUsage() >= 1)
            {
                // True when every wedge is Relaxed. Because the state changes inside, Finish and
                // CalculateCoverage run once.
                if (doughs.Select(d => d.Relaxed).Contains(false) == false)
                {
                    pin.Finish();
                    CalculateCoverage();
                    state = States.MovePie;
                }
            }
            else
            {
                // The controller keeps the last stick direction stronger than 0.5 as a 16-unit
                // offset with Y inverted. That is more than 10 from Centre, so Return always snaps
                // the angle to it.
                if (BaseGame.LastUsedController)
                {
                    if (GameStatePlayGame.keybindings.PrimaryThumbstick().Length() > 0.5f)
                    {
                        lastThumbstick = GameStatePlayGame.keybindings.PrimaryThumbstick();
                        lastThumbstick.Normalize();
                        lastThumbstick *= new Vector2(16, -16);
                    }
                    pin.Return(Centre + lastThumbstick);
                }
                else
                {
                    Vector2 mousePos = MousePosition.ToVector2();
                    pin.Return(mousePos);
                }
                if (Root.ActionDownOnly(UIManagerBase.Actions.Select))
                {
                    if (BaseGame.LastUsedController)
                    {
                        pinDownPosition = new Vector2(0);
                    }
                    else
                    {
                        pinDownPosition = MousePosition.ToVector2();
                    }

                    // A mouse press counts only within 256 of (320,180), which is Centre.
                    if (BaseGame.LastUsedController || Vector2.Distance(new Vector2(320, 180), pinDownPosition) < PressCentreRadius)
                    {
                        pinDown = true;
                        SoundManager.PlaySound("Cooking_Pin_Down");
                    }
                }
            }
        }

        /// <summary>
        /// Ends the shared batch and draws all wedges, then all bridges, into renderTargetOne
        /// cleared to transparent. It then restores the previous target and restarts the batch with
        /// the same settings the caller expects.
        /// </summary>
        protected override void DrawUnique(BaseGame game, Color color)
        {
            if (renderTargetOne.IsDisposed) return;
            Renderer.StaticSpriteBatch.End();

            Renderer.SetRenderTargetAndStoreCurrent(renderTargetOne);
            Renderer.StaticGraphicsDevice.Clear(Color.Transparent);
            Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                                                           SamplerState.PointClamp);
            foreach (Dough d in doughs)
            {
                d.Draw(game, color);
            }
            foreach (Dough d in doughs)
            {
                d.Draw2(game, color);
            }
            Renderer.StaticSpriteBatch.End();
            Renderer.RestorePreviousRenderTarget();
            Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                                                           SamplerState.PointClamp);
        }

        /// <summary>
        /// In CutLid, the dough is masked with PieMask into renderTargetTwo twice. The second call
        /// passes a factor that grows from 1 to 1.2 with lerpCutEdge. The result is drawn at
        /// 1280x720 with an outline.
        /// </summary>
        protected override void AfterChildrenDraw(BaseGame game, Color color)
        {
            if (state == States.CutLid)
            {
                Renderer.StaticSpriteBatch.End();
                Renderer.SetRenderTargetAndStoreCurrent(null);
                Renderer.MaskTexture(renderTargetOne, renderTargetTwo, SpriteSheets.GetSpriteFrame("FullScreens", "PieMask").Texture, BlendState.AlphaBlend, Color.Transparent, Renderer.MaskAgainst.White, false, false, false);
                Renderer.MaskTexture(renderTargetOne, renderTargetTwo, SpriteSheets.GetSpriteFrame("FullScreens", "PieMask").Texture, BlendState.AlphaBlend, null, Renderer.MaskAgainst.White, true, false, false, 1f + (lerpCutEdge * 0.2f));
                Renderer.RestorePreviousRenderTarget();
                Renderer.StartSpriteBatch();
                Renderer.RestartSpriteBatch_Outline(new Color(209, 101, 42), false, renderTargetTwo, false, null, true);
                Renderer.StaticSpriteBatch.Draw(renderTargetTwo, new Rectangle(0, Root.Position.Y, 1280, 720), color);
                Renderer.RestartSpriteBatch();
            }
            else
            {
                // Outside CutLid, the dough is drawn enlarged by doughHeight and shifted back by
                // half, so it grows about its centre. Example: 128 gives an offset of -64 and a
                // size of 1408x848.
                Renderer.RestartSpriteBatch_Outline(new Color(209, 101, 42), false, renderTargetTwo, false, null, true);
                Renderer.StaticSpriteBatch.Draw(renderTargetOne, new Rectangle((int)(doughHeight * -0.5f) + Root.Position.X * 2, (int)(doughHeight * -0.5f) + Root.Position.Y * 2, 1280 + (int)doughHeight, 720 + (int)doughHeight), color);
                Renderer.StaticSpriteBatch.End();

                Renderer.StaticSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                                                           SamplerState.PointClamp);
            }

            // The pin is drawn last, on top in every state.
            pin.Draw();
        }


        /// <summary>
        /// Counts pure red pixels in PieMask, then draws the mask with the masked dough over it and
        /// counts the red still visible. Coverage is 1 minus visible over total. Example: 10000 red
        /// with 300 left gives 0.97, rating 3. If the mask held no red, 0/0 gives NaN, every
        /// comparison fails, and the rating is 1.
        /// </summary>
        public void CalculateCoverage()
        {
            float amount = 0, amount2 = 0;
            SpriteFrame pie = SpriteSheets.GetSpriteFrame("FullScreens", "PieMask");
            var data = new Color[pie.Texture.Width * pie.Texture.Height];
            pie.Texture.GetData(data);
            foreach (Color c in data)
            {
                if (c == Color.Red)
                {
                    amount++;
                }
            }


            //Here is the trick, I'm masking the dough texture with the mask from the pie
            Renderer.MaskTexture(renderTargetOne, renderTargetTwo, SpriteSheets.GetSpriteFrame("FullScreens", "PieMask").Texture, BlendState.AlphaBlend, Color.Transparent, Renderer.MaskAgainst.White, false, false, false);
            // Sets the target directly on the device rather than through the store-and-restore
            // helper.
            Renderer.StaticGraphicsDevice.SetRenderTarget(renderTargetCalculate);


            //Here is another trick, I'm comparing the color data of the the pie mask and dough texture
            Renderer.StartSpriteBatch();
            Renderer.StaticSpriteBatch.Draw(pie.Texture, new Rectangle(0, 0, 640, 360), Color.White);
            Renderer.RestartSpriteBatch_Outline(new Color(209, 101, 42), false, renderTargetTwo, false, null, true);
            Renderer.StaticSpriteBatch.Draw(renderTargetTwo, new Rectangle(0, 0, 640, 360), Color.White);
            Renderer.StaticSpriteBatch.End();

            // Reuses the same array, which relies on the mask texture having the same pixel count
            // as the 640x360 target.
            renderTargetCalculate.GetData(data);
            foreach (Color c in data)
            {
                if (c == Color.Red)
                {
                    amount2++;
                }
            }
            coveredAmount = 1f - (amount2 / amount);
            if (coveredAmount >= 0.99f)
            {
                rating = 5;
            }
            else if (coveredAmount > 0.98f)
            {
                rating = 4;
            }
            else if (coveredAmount > 0.96f)
            {
                rating = 3;
            }
            else if (coveredAmount > 0.94f)
            {
                rating = 2;
            }
            else
            {
                rating = 1;
            }

            // Averages with the previous stars using Math.Round's round-half-to-even: 4 and 3 give
            // 3.5, which rounds to 4; 3 and 2 give 2.5, which rounds to 2.
            CookingManager.ResultStars = (int)Math.Round((CookingManager.ResultStars + rating) / 2f);
        }

        /// <summary>
        /// Stages in the order Update moves through them.
        /// </summary>
        private enum States
        {
            Rolling, MovePie, CutLid
        }
    }
}
