/*
 * Represents one horizontal slice of an ingredient sprite on the chopping board, stored as a start
 * and length fraction of the sprite frame's width, which is drawn, cut, squished, bounced and
 * dropped into a pot. AttemptSlice splits a piece at the knife into this piece and a new one
 * created by the board, shrinks this piece's range, and places the two so they abut. World
 * coordinates are twice the UI element coordinates: a piece's middle is its parent or board
 * position times two plus PositionOffset. SetBoard must be called before any member that reads the
 * board, and Update drives the bounce, knife stickiness and the fall after DropOffBoard.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using static TopDownEditor.NewUI.Cooking.CookingItemLookup;

namespace TopDownEditor.NewUI.Cooking
{
    internal class Choppable : UIElementBase, IIngredient, ISortable
    {
        public PickupableObject Ingredient { get; private set; }

        /// <summary>
        /// PositionInside applies half of this on each side of the cut, in element units, so a cut
        /// must land at least 2 units (4 world pixels) inside each edge; ShuntAside uses the full 4
        /// units.
        /// </summary>
        private const int Leeway = 4;
        /// <summary>
        /// Subtracted from the pot's world Y to get a dropped piece's resting height, and added
        /// below the parent's centre when the piece is drawn in the top-down pie.
        /// </summary>
        public const int SizeLimit = 32;

        private SpriteFrame frame;
        private ChoppableConfig config;

        private ChoppingBoard board;

        private SimplePot simplePot;
        private Pot pot;
        private Vector2 velocity;

        private PaletteSwapInstance paletteSwap;

        /// <summary>
        /// The knife this piece follows vertically after a slice that sets it; Update clears it
        /// once the knife's Drop is low or the piece is wider than 48.
        /// </summary>
        private FilletKnife stickToKnife;
        private float stickToKnifeOffset;
        private float stickToKnifeVelocity;

        /// <summary>
        /// Random per piece, chosen in the constructor by cooking mode; RestingPoint scales it by
        /// the distance from the pot's position.
        /// </summary>
        private int potLandOffset;
        private bool landedInPot;

        private float knifePosition;
        private float squish;
        private float squishVelocity;

        /// <summary>
        /// Time input for the bounce-ease width scale: 0.25 for a whole ingredient, 1 (no
        /// animation) for a cut piece.
        /// </summary>
        private float animateInLerp;
        private float verticalOffset;

        private float bounceVelocity;
        private float bounceY;

        private float topDownAngle;
        private float topDownDistance;

        /// <summary>
        /// When the board's pot is not a Pot, the piece rests at -24 plus potLandOffset scaled by
        /// its horizontal distance from the pot, clamped to 0..1 of the pot's offset width; e.g. an
        /// offset of 20 at half that width gives -14. A Pot always gives -24.
        /// </summary>
        private int RestingPoint
        {
            get
            {
                if (!(board.EitherPot is Pot))
                {
                    return -24 + (int)
                    (
                        potLandOffset *
                        MathHelper.Clamp(
                            Math.Abs((Position.X + PositionOffset.X) - board.EitherPot.Position.X) / board.EitherPot.Offset.Width,
                            0, 1
                        )
                    );
                }
                else
                    return -24;
            }
        }

        public Texture2D Texture { get; private set; }

        private Vector2 originalPositionOffset;
        /// <summary>
        /// Offset that only modifies the offset of the unique drawing component, not the bounding box.
        /// </summary>
        public Vector2 PositionOffset;

        public string Sound { get; private set; }
        public bool Flashing { get; set; }
        public bool InTopDownPie { get; set; }

        /// <summary>
        /// A dropped-off piece is placed relative to its new parent, a dropped-on piece relative to
        /// the board, and any other piece relative to the board's BasePosition; each is doubled
        /// into world space before PositionOffset is added.
        /// </summary>
        public Vector2 WorldMiddlePosition
        {
            get 
            {
                if (DroppedOff)
                    return Parent.Position.Location.ToVector2() * 2 + PositionOffset;
                else if (DroppedOn)
                    return board.Position.Location.ToVector2() * 2 + PositionOffset;
                else
                    return board.BasePosition * 2 + PositionOffset;
            }
        }
        public float WorldLeftPosition => WorldMiddlePosition.X - WorldWidth / 2;
        public float WorldRightPosition => WorldMiddlePosition.X + WorldWidth / 2;

        public bool DroppedOn { get; private set; }
        public bool DroppedOff { get; private set; }

        // 0.0 to 1.0
        private float startPosition;
        private float lengthPosition;

        /// <summary>
        /// Length fraction times frame width times two, truncated and then bumped to an even number
        /// so that half the width is whole; e.g. 0.37 of a 50-pixel frame gives 37, which becomes
        /// 38.
        /// </summary>
        public float WorldWidth
        {
            get
            {
                int intWidth = (int)(lengthPosition * frame.Frame.Width * 2);
                if (intWidth % 2 == 1)
                    intWidth++;
                return intWidth;
            }
        }

        public Choppable(UIElementBase parent, PickupableObject ingredient, float start, float length, SimplePot simplePot, Pot pot, int? id, Texture2D texture)
            :
            base(parent, false)
        {
            this.startPosition = start;
            this.lengthPosition = length;

            Ingredient = ingredient;

            var data = GetIngredientData(ingredient.UniqueID);
            frame = SpriteSheets.GetSpriteFrame("Cooking_Chopping", data.Value.SpriteName);
            Sound = data.Value.Sound;

            this.simplePot = simplePot;
            this.pot = pot;

            // Ids 0, 1 and 2 get fixed offsets; null or any other id places the piece 48 above its
            // base.
            switch (id)
            {
                case 0:
                    PositionOffset = new(-310, -112);
                    break;
                case 1:
                    PositionOffset = new(-352, -50);
                    break;
                case 2:
                    PositionOffset = new(-405, 12);
                    break;
                default:
                    PositionOffset = new(0, -48);
                    break;
            }



            originalPositionOffset = PositionOffset;

            // Hard pieces bounce after a cut and squishy pieces react to Squish; the other squish
            // types leave both flags false.
            config = new ChoppableConfig()
            {
                Hard = data.Value.Squish == IngredientData.SquishTypes.Hard,
                Squishy = data.Value.Squish == IngredientData.SquishTypes.Squishy,
                Squishiness = 512,
            };

            this.knifePosition = 0.5f;
            this.squish = 0;

            // Bread and Sandwich modes give offsets 0..23; every other mode gives -24..23.
            switch (CookingManager.Mode)
            {
                case CookingManager.Modes.Bread:
                case CookingManager.Modes.Sandwich:
                    potLandOffset = BaseGame.randgenerator.Next(24);
                    break;
                default:
                    potLandOffset = -24 + BaseGame.randgenerator.Next(48);
                    break;
            }

            // A passed-in texture is used as is. Without one, palette-swap data decides between a
            // recoloured copy and the shared sprite sheet texture.
            if (texture == null)
            {
                if (data.Value.PaletteSwap1 != 0 || data.Value.PaletteSwap2 != 0)
                {
                    paletteSwap = new("FishFillet");
                    paletteSwap.Set("Skin", data.Value.PaletteSwap1);
                    paletteSwap.Set("Flesh", data.Value.PaletteSwap2);

                    // The frame's whole texture is drawn through the palette swap into a new
                    // target that was cleared to transparent, and that target becomes this piece's
                    // texture; Dispose frees it on close.
                    RenderTarget2D newRenderTarget = new RenderTarget2D(
                        Renderer.StaticGraphicsDevice, frame.Texture.Width, frame.Texture.Height,
                        false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents
                    );

                    Renderer.StaticGraphicsDevice.SetRenderTarget(newRenderTarget);
                    Renderer.StaticGraphicsDevice.Clear(Color.Transparent);

                    Renderer.StaticSpriteBatch.Begin();

                    Renderer.RestartSpriteBatch_PaletteSwap(paletteSwap, false, null, false, null, null, true);
                    Renderer.StaticSpriteBatch.Draw(frame.Texture, new Vector2(0), Color.White);

                    Renderer.StaticSpriteBatch.End();

                    Texture = newRenderTarget;
                }
                else
                    Texture = frame.Texture;
            }
            else
                Texture = texture;

            // Length 1 means an uncut ingredient: it plays a chop sound for honey and meat, scales
            // in from 0.25 and starts with an upward bounce.
            if (length == 1)
            {
                switch (Sound)
                {
                    case "honey":
                    case "meat":
                        SoundManager.Play("Cooking_Chop_Meat");
                        break;
                }

                animateInLerp = 0.25f;
                bounceVelocity = -4;
            }
            else
            {
                animateInLerp = 1;
            }

            // Ties texture cleanup to the element closing.
            OnClose += new(Dispose);
        }

        /// <summary>
        /// Only hard pieces up to 64 wide bounce, with a velocity from -1.5 to -2.9 that is halved
        /// above 32 wide; e.g. a roll of 10 gives -2.5, or -1.25 for a 40-wide piece.
        /// </summary>
        private void BounceIfHard()
        {
            if (config.Hard && WorldWidth <= 64)
            {
                bounceVelocity = -1.5f - BaseGame.randgenerator.Next(15) / 10f;
                if (WorldWidth > 32)
                    bounceVelocity *= 0.5f;
            }
        }

        /// <summary>
        /// The shared sprite sheet texture is never disposed; any other texture is, including one
        /// passed to the constructor.
        /// </summary>
        private void Dispose()
        {
            if (Texture != frame.Texture)
                Texture?.Dispose();
        }

        /// <summary>
        /// The key is ignored; pieces always sort by their world middle X.
        /// </summary>
        public float SortValue(string? key = null)
        {
            return WorldMiddlePosition.X;
        }

        protected override void Update()
        {
            // Pieces shown in the top-down pie are static, so no animation runs.
            if (InTopDownPie)
                return;

            // Squish eases back towards zero after Squish sets it.
            if (config.Squishy)
                squish = VectorMath.VelocityMove(squish, 0, ref squishVelocity, 1, float.MaxValue, 2);

            // Bounce
            bounceVelocity += 0.4f;
            // Negative bounceY is above rest. Gravity of 0.4 per update pulls it down, and on
            // reaching 0 the velocity reverses at half speed, so a landing speed of 3 rebounds at
            // -1.5.
            bounceY += bounceVelocity;
            if (bounceY >= 0)
            {
                bounceVelocity *= -0.5f;
                bounceY = 0;
            }

            // Stick to Knife (Honey)
            if (stickToKnife != null)
            {
                int knifeHeight = 64;

                // The piece lets go once the knife's Drop is at or below 48 (three quarters of 64)
                // or the piece is wider than 48. Otherwise it is lifted by half the knife's
                // distance below 64, divided by 1 + width/24; e.g. Drop 56 with width 24 gives -2.
                if (stickToKnife.Drop <= knifeHeight * 0.75f || WorldWidth > 48)
                    stickToKnife = null;
                else
                {
                    float divisor = 1 + WorldWidth / 24f;
                    stickToKnifeOffset = (int)((stickToKnife.Drop - knifeHeight) * 0.5f / divisor);
                }

                stickToKnifeVelocity = 0;
            }
            else if (stickToKnifeOffset < 0)
            {
                // After release, a lifted piece sinks back to 0, its speed growing by 0.02 per
                // update up to about 0.5.
                if (stickToKnifeVelocity < 0.5f)
                    stickToKnifeVelocity += 0.02f;

                stickToKnifeOffset += stickToKnifeVelocity;

                if (stickToKnifeOffset > 0)
                    stickToKnifeOffset = 0;
            }

            // Drop off
            if (DroppedOff)
            {
                // Resting height is the parent's top in world space, minus SizeLimit, plus
                // RestingPoint.
                float restingHeight = Parent.Position.Y * 2 - SizeLimit + RestingPoint;

                // Check Fall
                if (WorldMiddlePosition.Y + verticalOffset < restingHeight)
                    velocity.Y += 0.5f;
                else
                {
                    // The splash plays only on the first update that reaches the resting height.
                    velocity = Vector2.Zero;

                    if (!landedInPot)
                    {
                        SoundManager.PlaySound("Cooking_Splash");
                        landedInPot = true;
                    }
                }

                // Horizontal speed decays by 1% per update. The while loop moves the piece left
                // one pixel at a time until its right edge is inside the parent's right edge in
                // world space.
                velocity.X *= 0.99f;
                PositionOffset += velocity;

                while (WorldRightPosition > Parent.Position.Right * 2)
                    PositionOffset.X--;
            }

            // From 0.25 the scale-in takes 30 updates to reach 1.
            animateInLerp = Math.Min(1, animateInLerp + 0.025f);
        }

        public void SetBoard(ChoppingBoard board)
        {
            this.board = board;
        }

        /// <summary>
        /// Reparents the piece to the board and puts the knife back on top of the board's children.
        /// </summary>
        public void DropOnBoard()
        {
            DroppedOn = true;
            SetParent(board, false);
            board.BringChildToTop(board.Knife);
        }
        public void DropOffBoard(UIElementBase newParent, float velocity)
        {
            DroppedOff = true;

            var old = Parent;
            SetParent(newParent, false);

            // Adds the doubled offset between the old and new parent, so the world position is
            // unchanged when WorldMiddlePosition switches to the new parent.
            Point difference = old.Position.Location - Parent.Position.Location;
            PositionOffset += difference.ToVector2() * 2;

            // Speed is capped at 8 and then scaled by a random 30% to 99%; e.g. an input of 10
            // with a roll of 20 gives 8 × 0.5 = 4.
            this.velocity.X = Math.Min(8, velocity) * (30 + BaseGame.randgenerator.Next(70)) * 0.01f;
        }

        /// <summary>
        /// Maps an element-space X to a fraction across the piece, 0 at the left edge and 1 at the
        /// right; e.g. left edge 100, width 40 and input 60 give (120 − 100) / 40 = 0.5.
        /// </summary>
        public float WorldPositionToPosition(float worldPosition)
        {
            float result = (worldPosition * 2 - WorldLeftPosition);
            result /= WorldWidth;
            return result;
        }
        public bool PositionInside(float worldPosition)
        {
            float position = WorldPositionToPosition(worldPosition - Leeway / 2);
            float leewayPosition = WorldPositionToPosition(worldPosition + Leeway / 2);
            return position > 0 && leewayPosition < 1;
        }

        /// <summary>
        /// Moves a position in element space to just past the nearer edge when it lies over the
        /// piece and either landing on it is disallowed or the position is within Leeway of that
        /// edge.
        /// </summary>
        public void ShuntAside(ref float worldPosition, bool disallowLandingOn)
        {
            float position = WorldPositionToPosition(worldPosition);
            float leeway1Position = WorldPositionToPosition(worldPosition - Leeway);
            float leeway2Position = WorldPositionToPosition(worldPosition + Leeway);

            float distLeft = Math.Abs(worldPosition - WorldLeftPosition / 2);
            float distRight = Math.Abs(worldPosition - WorldRightPosition / 2);

            if (distLeft < distRight)
            {
                // left
                if (position > 0 && (disallowLandingOn || leeway1Position < 0))
                    worldPosition = WorldLeftPosition / 2 - 1;
            }
            else
            {
                // right
                if (position < 1)
                    if (disallowLandingOn || leeway2Position > 1)
                        worldPosition = WorldRightPosition / 2 + 1;
            }
        }

        /// <summary>
        /// Squish only acts on squishy pieces and cuts inside the leeway. It records where the
        /// knife is and maps amount 0..1 to squish 0..0.2; e.g. 0.5 gives 0.1.
        /// </summary>
        public void Squish(float worldPosition, float amount)
        {
            if (!config.Squishy)
                return;
            if (!PositionInside(worldPosition))
                return;

            knifePosition = WorldPositionToPosition(worldPosition);
            squish = MathHelper.Lerp(0, 0.2f, MathHelper.Clamp(amount, 0, 1));
        }

        /// <summary>
        /// With justTesting set, the method only reports whether a cut here would land inside the
        /// piece and changes nothing.
        /// </summary>
        public bool AttemptSlice(FilletKnife knife, float worldPosition, bool justTesting = false)
        {
            if (!PositionInside(worldPosition))
                return false;
            else if (justTesting)
                return true;

            float position = WorldPositionToPosition(worldPosition);


            #region Divide (1)
            // The cut at fraction p keeps the left part here and gives the rest to the new piece;
            // e.g. start 0, length 1 and p 0.25 leave this piece at 0..0.25 and the new piece at
            // 0.25 with length 0.75.
            float dividedLength = lengthPosition - lengthPosition * position;
            float dividedStart = this.startPosition + lengthPosition * position;

            this.lengthPosition *= position;
            #endregion

            var choppable = board.AddChoppable(this, dividedStart, dividedLength);
            choppable.SetBoard(board);
            choppable.DropOnBoard();

            #region Divide (2)
            // Shifts this piece left by half the new width and centres the new piece at this
            // centre plus both half-widths, so the edges meet; e.g. widths 26 and 76 give offsets
            // -38 and 13, meeting at -25.
            int extra1 = (int)Math.Ceiling(choppable.WorldWidth / 2);
            PositionOffset.X -= extra1;

            choppable.PositionOffset.X = (int)Math.Ceiling(PositionOffset.X + WorldWidth / 2 + choppable.WorldWidth / 2);
            #endregion

            // Each piece's squish is anchored at the cut edge it now has, and the new piece
            // carries over the current squish.
            this.knifePosition = 1;
            choppable.knifePosition = 0;

            choppable.squish = squish;

            // Pieces under 64 wide get a random vertical scatter of -8..7.
            if (WorldWidth < 64)
                this.verticalOffset = (-8 + BaseGame.randgenerator.Next(16));
            if (choppable.WorldWidth < 64)
                choppable.verticalOffset = (-8 + BaseGame.randgenerator.Next(16));


            // After sorting, the chop sound comes from the leftmost piece.
            board.SortChoppables();

            string sound = board.Choppables[0].Sound;
            switch (sound)
            {
                case "carrot":
                    SoundManager.Play("Cooking_Chop_Carrot");
                    break;
            }

            // Ingredient 68 scatters at a quarter of the usual height, makes both pieces stick to
            // the knife, and adds a HoneyDrop at the knife's target position relative to the
            // board, sent to the back.
            if (Ingredient.UniqueID == 68)
            {
                verticalOffset *= 0.25f;
                choppable.verticalOffset *= 0.25f;

                stickToKnife = knife;
                choppable.stickToKnife = knife;

                HoneyDrop drop = new HoneyDrop(Parent, (int)knife.TargetKnifePos - board.Position.X, knife);
                Parent.SendChildToBack(drop);

                // The first UISprite among the parent's children is then sent back as well, so it
                // ends up behind the drop.
                for (int i = 0; i < Parent.children.Count; i++)
                {
                    if (Parent.children[i] is UISprite sprite)
                    {
                        Parent.SendChildToBack(sprite);
                        break;
                    }
                }
            }

            BounceIfHard();
            choppable.BounceIfHard();

            return true;
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            if (Texture == null) 
                return;

            // The source rectangle covers only this piece's fraction of the frame width, rounded
            // to whole pixels.
            Point size = frame.Frame.Size;
            int width = (int)Math.Round(lengthPosition * size.X);

            Rectangle sourceRectangle = new(
                (int)Math.Round(startPosition * size.X), 0,
                width, size.Y
            );

            // The origin is bottom-centre, so pieces sit on their world middle and scale from it.
            Vector2 center = new Vector2(sourceRectangle.Width / 2, sourceRectangle.Height);

            if (Flashing)
                Renderer.RestartSpriteBatch_Outline(Color.White * Manager.GeneralFlasher, true, Texture, Renderer.State == Renderer.States.Game);
            else
                Renderer.RestartSpriteBatch_CookingSquish(sourceRectangle, Texture, knifePosition, squish, false);

            // Scale Animation
            float scaleWidth = (float)PennerDoubleAnimation.BounceEaseOut(animateInLerp, 0, 2, 1);

            Vector2 drawPosition;
            if (InTopDownPie)
            {
                // A zero angle counts as unset, so the random angle and a distance of 0..111 are
                // picked on the first draw in the pie and then kept.
                if (topDownAngle == 0)
                {
                    topDownAngle = MathHelper.ToRadians(BaseGame.randgenerator.Next(360));
                    topDownDistance = BaseGame.randgenerator.Next(112);
                }

                drawPosition =
                    Parent.Position.Center.ToVector2() * 2 +
                    new Vector2(0, SizeLimit) +
                    VectorMath.Move(topDownAngle, topDownDistance);
            }
            else
                drawPosition = WorldMiddlePosition + new Vector2(0, verticalOffset + bounceY + stickToKnifeOffset);

            Renderer.StaticSpriteBatch.Draw(
                Texture,
                drawPosition,
                sourceRectangle,
                color,
                0,
                center,
                new Vector2(scaleWidth, 2),
                SpriteEffects.None,
                0
            );

            // Returns the sprite batch to its default state after the outline or squish shader.
            Renderer.RestartSpriteBatch();
        }

        /// <summary>
        /// Per-ingredient flags set once in the constructor from the ingredient's squish type.
        /// </summary>
        private struct ChoppableConfig
        {
            public bool Hard;
            public bool Squishy;
            public float Squishiness;
        }
    }
}
