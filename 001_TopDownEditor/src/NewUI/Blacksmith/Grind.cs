/*
 * A sharpening minigame: a stone spins each tick, carrying two rings of segments, and the player
 * holds left or right to grind the section of the top or bottom ring that sits highest on the
 * wheel. The constructor builds the sprites and both rings, marks segments valid by the ore's star
 * rating, and derives how much sharpness each ground section is worth. Update advances the
 * rotation, repositions every segment, reads input and calls GrindTopMost, which raises or lowers
 * blacksmith.Sharpness. Once no valid segment is left, a result is shown after 30 ticks, and
 * ReadyToCloseB fades the turning sound before stopping both loops.
 */
namespace TopDownEditor.NewUI.Blacksmith
{
    using MonoProtoFramework;
    using MonoProtoFramework.NewSprites;
    using MonoProtoFramework.NewUI;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System;
    using System.Collections.Generic;

    class Grind : UIElementBase
    {
        /// <summary>
        /// Segments are ground in blocks of this many consecutive ids, and each ring holds 30 such
        /// blocks.
        /// </summary>
        private const int SEGMENT_SIZE = 10;

        // Consts
        private const string SPRITEGROUP = "UI_Blacksmith";

        // Accessible properties
        public float SpeedMultiplier { get; private set; }

        // Controls
        private UISprite sword;
        private UISprite stone;
        private UISprite leftArrow;
        private UISprite rightArrow;
        private List<Segment> segmentsTop;
        private List<Segment> segmentsBottom;

        // Variables
        private float baseSpeed;
        /// <summary>
        /// Accumulated stone rotation in full turns. At the base speed of 0.006 and a multiplier of
        /// 1, one turn takes about 167 ticks.
        /// </summary>
        private float rotations;
        private int shakeCounter;
        /// <summary>
        /// Counts ticks after the last valid segment is gone. It keeps rising past 30, so the
        /// result is created only once.
        /// </summary>
        private int completeTimer;
        private Blacksmith blacksmith;
        /// <summary>
        /// Sharpness added for a newly ground section, or removed on each tick that hits an invalid
        /// segment.
        /// </summary>
        private float amountToChange;
        private SoundManager.TrackedSound turnLoop;
        private SoundManager.TrackedSound grindLoop;
        private bool grindingTop;
        private bool grindingBottom;

        // CreateElements
        public Grind(UIElementBase parent, Blacksmith blacksmith)
            : base(parent, false)
        {
            this.blacksmith = blacksmith;
            // A Fae blacksmith turns the stone about a third faster.
            this.baseSpeed = blacksmith.Fae ? 0.008f : 0.006f;

            this.stone =
                new UISprite(this, Grind.SPRITEGROUP, "grind_stone_0")
                .Align(Aligns.Center) as
                UISprite;
            this.stone.SetAnimation(
                Grind.SPRITEGROUP,
                "grind_stone");
            
            this.sword =
                new UISprite(this, Grind.SPRITEGROUP, "grind_sword_0")
                .Align(Aligns.Center) as
                UISprite;
            this.sword.SetAnimation(
                Grind.SPRITEGROUP,
                "grind_sword");
            this.sword.Sprite.PaletteSwap = new PaletteSwapInstance("BlacksmithMetal");
            this.sword.Sprite.PaletteSwap.Set(0, blacksmith.Palette);

            // The arrows are parented to the stone, and Update overwrites these offsets every
            // tick.
            this.leftArrow = new UISprite(this.stone, Grind.SPRITEGROUP, "arrow", new Point(-20, 100));
            this.rightArrow = new UISprite(this.stone, Grind.SPRITEGROUP, "arrow", new Point(20, 100));
            this.rightArrow.Sprite.SpriteEffect = SpriteEffects.FlipHorizontally;

            // The loops below use Capacity as the count, so each ring gets exactly 300 segments
            // and each segment is told the ring holds 300.
            this.segmentsTop = new List<Segment>(Grind.SEGMENT_SIZE * 30);
            for (int i = 0; i < this.segmentsTop.Capacity; i++)
            {
                this.segmentsTop.Add(new Segment(this.stone, Sides.Top, i, this.segmentsTop.Capacity, blacksmith));
            }
            this.segmentsBottom = new List<Segment>(Grind.SEGMENT_SIZE * 30);
            for (int i = 0; i < this.segmentsBottom.Capacity; i++)
            {
                this.segmentsBottom.Add(new Segment(this.stone, Sides.Bottom, i, this.segmentsBottom.Capacity, blacksmith));
            }

            int total = 0;
            foreach (Segment segment in this.segmentsTop)
            {
                if (segment.Valid)
                    total++;
            }
            foreach (Segment segment in this.segmentsBottom)
            {
                if (segment.Valid)
                    total++;
            }

            // Example: star rating 1 makes ids 0 to 79 valid on each ring, so total is 160 and
            // this is 100 / 160 * 10 = 6.25. Sixteen valid sections then add up to 100 if each is
            // ground once.
            this.amountToChange = (100f / total) * Grind.SEGMENT_SIZE;

            // Both loops start at once. Update ramps the turning loop up, and grinding drives the
            // grind loop.
            this.turnLoop = SoundManager.PlayTracked("Blacksmith_Stone_Turn", loop: true);
            this.grindLoop = SoundManager.PlayTracked("Blacksmith_Grind", loop: true);

            UI_ControlHint grindHint = new UI_ControlHint(
                this.Root,
                UIRoot.Corners.LowerRight,
                "UI_Help",
                UIManagerBase.Actions.Y);
            grindHint.Activated += () => blacksmith.DisplayHelp();
        }

        /// <summary>
        /// Each call lowers the turning loop by 0.01 and asks to wait. From its cap of 0.5 that
        /// takes 50 calls before both loops stop.
        /// </summary>
        protected override CloseStates ReadyToCloseB()
        {
            if (this.turnLoop.Volume > 0f)
            {
                this.turnLoop.Volume = Math.Max(0f, this.turnLoop.Volume - 0.01f);
                return CloseStates.Wait;
            }
            this.turnLoop.Instance.Stop();
            this.grindLoop.Instance.Stop();
            return CloseStates.Ready;
        }

        // Tick
        protected override void Update()
        {
            // The turning loop is only raised while no root is waiting to close, so it does not
            // fight the fade in ReadyToCloseB.
            if (this.Manager.AwaitCloseRoots == 0)
            {
                this.turnLoop.Volume = Math.Min(0.5f, this.turnLoop.Volume + 0.01f);
            }

            this.leftArrow.Offset.Y = 58;
            this.rightArrow.Offset.Y = 58;
            this.leftArrow.Offset.X = -6;
            this.rightArrow.Offset.X = 58;

            // The grinding flags are rebuilt from input on every tick.
            this.grindingTop = false;
            this.grindingBottom = false;

            // SpeedMultiplier is the value set by the previous tick's branch below. It starts at
            // 0, so the first tick does not turn the stone.
            this.rotations += this.baseSpeed * this.SpeedMultiplier;

            // The animation cycles 8 times per turn, played in reverse. Example with 4 frames and
            // rotations 0.1: 0.8 * 4 = 3.2, mod 4 gives 3, so the frame is 4 - 1 - 3 = 0.
            this.stone.Sprite.SetAnimationFrame(
                this.stone.Sprite.Animation.TotalFrames - 1 -
                (int)(((this.rotations * 8) * this.stone.Sprite.Animation.TotalFrames) %
                this.stone.Sprite.Animation.TotalFrames));

            bool validRemains = false;
            foreach (Segment segment in this.segmentsTop)
            {
                segment.Rotate(this.rotations);
                if (segment.Valid)
                    validRemains = true;
            }
            foreach (Segment segment in this.segmentsBottom)
            {
                segment.Rotate(this.rotations);
                if (segment.Valid)
                    validRemains = true;
            }

            if (!validRemains)
            {
                this.completeTimer++;
                if (this.completeTimer == 30)
                {
                    // The result is a critical one if the final sharpness is at least 50, and the
                    // rounded sharpness is passed in as a plus string.
                    new MinigameProgress(
                        MinigameProgress.Purposes.Blacksmith,
                        this.Root,
                        this.blacksmith.Sharpness >= 50 ?
                            MinigameProgress.Types.Crit :
                            MinigameProgress.Types.Okay,
                        MinigameProgress.States.StageClear,
                        "UI_Blacksmith_Grind",
                        StringCache.GetPlus((int)Math.Round(this.blacksmith.Sharpness)), 
                        null, 
                        this.blacksmith);
                }
            }
            else
            {
                // Left grinds the top ring and right the bottom one. If both are held, left wins.
                if (this.blacksmith.PressedLeft(this.Root))
                    this.grindingTop = true;
                else if (this.blacksmith.PressedRight(this.Root))
                    this.grindingBottom = true;
            }

            if (this.grindingTop)
            {
                this.sword.Sprite.SetAnimationFrame(0);
                this.sword.Offset.Y = -1;
                this.GrindTopMost(Sides.Top);
                // Grinding halves the stone's speed on the next tick.
                this.SpeedMultiplier = 0.5f;
            }
            else if (this.grindingBottom)
            {
                this.sword.Sprite.SetAnimationFrame(2);
                this.sword.Offset.Y = 1;
                this.GrindTopMost(Sides.Bottom);
                this.SpeedMultiplier = 0.5f;
            }
            else
            {
                // Resetting here makes the first error of the next grind shake the stone and play
                // the error sound.
                this.shakeCounter = 0;

                this.sword.Sprite.SetAnimationFrame(1);
                this.sword.Offset.Y = 0;
                // When idle, the grind loop fades by 0.1 per tick, while GrindTopMost raises it by
                // 0.5 per grinding tick.
                this.grindLoop.Volume = Math.Max(0f, this.grindLoop.Volume - 0.1f);
                
                this.SpeedMultiplier = 1f;
            }
        }

        /// <summary>
        /// Rounds the top-most id down to its block, for example 137 to 130, and grinds ids 130 to
        /// 139. An error on any segment takes precedence: the tick loses sharpness even if fresh
        /// valid segments were also ground.
        /// </summary>
        private void GrindTopMost(Sides side)
        {
            List<Segment> segments = side == Sides.Top ? this.segmentsTop : this.segmentsBottom;
            Segment topMost = this.TopMost(side);
            int segmentBase = topMost.SegmentId;
            segmentBase /= Grind.SEGMENT_SIZE;
            segmentBase *= Grind.SEGMENT_SIZE;

            bool errored = false;
            bool grinded = false;
            foreach (Segment segment in segments)
            {
                if (segment.SegmentId >= segmentBase && segment.SegmentId < segmentBase + Grind.SEGMENT_SIZE)
                {
                    // A block earns sharpness only on the first tick that touches a valid segment
                    // not yet ground.
                    if (segment.Valid && (!segment.Grinded))
                    {
                        grinded = true;
                    }
                    // Grind is called on every segment in the block, already ground ones included.
                    // It returns true only when it starts a new red fade on an invalid segment.
                    if (segment.Grind())
                    {
                        errored = true;
                    }
                }
            }
            if (errored)
            {
                this.blacksmith.Sharpness -= this.amountToChange;
                // The shake and error sound play on every other errored tick of one grind.
                if (this.shakeCounter % 2 == 0)
                {
                    this.stone.Shake(1f, ShakeModes.XOnly);
                    this.sword.Shake(0.5f, ShakeModes.Default);
                    SoundManager.Play("Blacksmith_Grind_Error");
                }
                this.shakeCounter++;
            }
            else if (grinded)
            {
                this.blacksmith.Sharpness += this.amountToChange;
            }

            // One spark is spawned per grinding tick, offset left for the top ring and right for
            // the bottom ring.
            new Spark(
                this.Root,
                new Point(side == Sides.Top ? -26 : 16, 0), side == Sides.Top ? Spark.Modes.TopGrind : Spark.Modes.BottomGrind,
                this)
                .Align(Aligns.Center);

            this.grindLoop.Volume = Math.Min(1f, this.grindLoop.Volume + 0.5f);
        }
        /// <summary>
        /// Picks the segment with the greatest WheelPosition.Y. On a tie the earlier one in the
        /// list is kept.
        /// </summary>
        private Segment TopMost(Sides side)
        {
            List<Segment> segments = side == Sides.Top ? this.segmentsTop : this.segmentsBottom;
            Segment topMost = null;
            foreach (Segment segment in segments)
            {
                if (topMost == null || segment.WheelPosition.Y > topMost.WheelPosition.Y)
                {
                    topMost = segment;
                }
            }
            return topMost;
        }

        // Classes
        private class Segment : UIElementBase
        {
            public int SegmentId { get; private set; }
            private int maxSegments;
            public Vector2 WheelPosition { get; private set; }
            private UISolidColor solid;
            private bool valid;
            public bool Valid { get { return this.valid; } }
            private float width;
            private bool grinded;
            public bool Grinded { get { return this.grinded; } }
            private Sides side;
            private float redFade;
            /// <summary>
            /// Validity is fixed here from the ore's star rating. Ratings other than 1 to 5 fall
            /// back to one zone of 50.
            /// </summary>
            public Segment(UIElementBase parent, Sides side, int segment, int maxSegments, Blacksmith blacksmith)
                : base(parent, new Rectangle(0, 0, 1, 2), false)
            {
                this.side = side;
                this.SegmentId = segment;
                this.maxSegments = maxSegments;
                this.solid = new UISolidColor(this, new Rectangle(0, 0, 2, 2), Color.White);

                int validZones = 1;
                int validSize = 50;
                int invalidSize = 0;
                switch (blacksmith.Ore.StarRating)
                {
                    case 1:
                    case 2:
                        validZones = 1;
                        validSize = 80;
                        break;
                    case 3:
                    case 4:
                        validZones = 2;
                        validSize = 70;
                        invalidSize = 25;
                        break;
                    case 5:
                        validZones = 3;
                        validSize = 60;
                        invalidSize = 25;
                        break;
                }

                // Zone i starts at i * (validSize + invalidSize). For star 5 the valid ids are 0
                // to 59, 85 to 144 and 170 to 229, and the rest of the 300 are invalid.
                for (int i = 0; i < validZones; i++)
                {
                    int zone = i * validSize + i * invalidSize;
                    if (this.SegmentId >= zone && this.SegmentId < zone + validSize)
                    {
                        this.valid = true;
                    }
                }
            }
            /// <summary>
            /// The angle is the stone's rotation plus this segment's share of a turn, times 2π. The
            /// segment is drawn only while Y is positive, and X maps to a vertical offset of 81 ±
            /// 76.
            /// </summary>
            public void Rotate(float stoneRotations)
            {
                float rotationStep = (float)this.SegmentId / this.maxSegments;
                float rotated = (stoneRotations + rotationStep) * (float)(Math.PI * 2);
                this.WheelPosition = VectorMath.Move(rotated, 1f);
                this.Visible = this.WheelPosition.Y > 0;

                // A valid segment is widened to 6 by Grind and shrinks back by 0.4 per tick to 2,
                // which takes 10 ticks.
                this.width = Math.Max(2, this.width - 0.4f);
                this.solid.Offset.Width = (int)this.width;
                this.Offset.Y = 81 + (int)Math.Round(this.WheelPosition.X * 76);
                this.Offset.X = this.side == Sides.Top ? 7 : 55;
                this.Offset.X++;
                this.Offset.X -= (int)(this.width / 2);

                // This is true for every other block of 10. The darkening below is scaled by
                // redFade, so it only shows during a fade.
                bool odd = this.SegmentId / SEGMENT_SIZE % 2 == 0;

                if (this.valid)
                {
                    // Valid segments brighten from grey toward lime as |Y| grows, starting from a
                    // floor of 0.25, and move toward white as they fade.
                    this.solid.Color = Color.Lerp(Color.Lerp(new Color(60, 60, 60), Color.Lime, Math.Min(1f, 0.25f + Math.Abs(this.WheelPosition.Y))), Color.White, this.redFade);
                }
                else
                {
                    this.solid.Color = Color.Lerp(Color.Lerp(new Color(30, 30, 30), new Color(100, 100, 100), Math.Abs(this.WheelPosition.Y)), Color.Red, this.redFade);
                }
                if (odd)
                {
                    this.solid.Color = Color.Lerp(this.solid.Color, Color.Black, 0.2f * this.redFade);
                }

                // A fade lasts 50 ticks. When it ends, a valid segment becomes invalid, so
                // grinding it again later starts a red fade that counts as an error.
                if (this.redFade > 0)
                {
                    this.redFade = Math.Max(0, this.redFade - 0.02f);
                    if (this.redFade == 0 && this.valid)
                    {
                        this.valid = false;
                    }
                }

                this.UpdatePosition(true);
            }
            /// <summary>
            /// Returns false while a fade is running, so holding the grind on the same segment
            /// reports at most one error per fade.
            /// </summary>
            public bool Grind()
            {
                this.grinded = true;
                if (this.valid)
                {
                    this.width = 6;
                }
                if (this.redFade == 0f)
                {
                    this.redFade = 1f;
                    return !this.valid;
                }
                return false;
            }
        }
        private enum Sides
        {
            Top,
            Bottom
        }
    }
}
