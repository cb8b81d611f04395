/*
 * A chopped fragment that flies out, falls to a randomly offset landing line and settles, with
 * meat and herbs bouncing and flowers fluttering down. Each update it checks whether it is still
 * on the board, follows the board's tilt, and at tilt 3 or more can be thrown right by the
 * chopper's sweep. Once the board is fully tilted and the piece is off it, the piece drifts to a
 * new landing line and is then destroyed or, with a cooking board, moved into that board's pot. A
 * static counter gives each piece a creation order.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using TopDownEditor.NewUI.Cooking;

namespace TopDownEditor.NewUI.Apothecary
{
  internal class IngredientPiece : UIElementBase
  {
    /// <summary>
    /// A larger id means a later piece; UpdateSwipe uses this order to separate overlapping pieces.
    /// </summary>
    private static int idCounter;
    private int id;

    public bool Finished { get; private set; }
    public bool Infront { get; private set; }
    public bool OnBoard { get; private set; }

    private ChoppingBoard board;
    private Vector2 velocity;
    /// <summary>
    /// Cap on horizontal speed while sliding off a fully tilted board, ranging from 1.5 to 2.49.
    /// </summary>
    private float maxVelocity;
    private float tiltOffset;
    private float flutterAnimate;
    private float flutterXOffset;
    private float flutterWeight;
    private int flutterBase;
    private bool forCooking;
    /// <summary>
    /// Set once a piece has left a fully tilted board. It stops the random push from repeating and
    /// removes the x=70 wall for cooking pieces.
    /// </summary>
    private bool droppedOffBoard;

    public Vector2 Velocity { get { return velocity; } }

    private Vector2 offset, baseOffset;
    private Ingredient.Types type;
    private UISprite sprite;
    private Ingredient.SubTypes subType;

    public IngredientPiece(UIElementBase parent, Ingredient.Types type, Ingredient.SubTypes subType, int hits, Point location, ChoppingBoard board, bool frontRow, float velocityMultiplier, int pieceThisChop, bool forCooking, string gibsSprite)
      : base(parent, new Rectangle(location, new Point(4)), false)
    {
      this.type = type;
      this.board = board;
      this.subType = subType;
      this.forCooking = forCooking;

      string spriteGroup = Ingredient.SpriteGroups[type];
      // A non-null gibs name makes the piece behave as meat from here on, even though the sprite
      // group was taken from the argument.
      if (gibsSprite != null)
        type = this.type = Ingredient.Types.Meat;

      switch (type)
      {
        case Ingredient.Types.Meat:
          sprite = new UISprite(this, spriteGroup, gibsSprite);
          sprite.Sprite.Slice(3, 5);
          sprite.Sprite.CurrentSliceX = BaseGame.randgenerator.Next(3);
          // The gibs sheet is 3 by 5: piece 0 of a chop uses rows 2-3, piece 1 uses rows 0-1, and
          // any other index uses row 4.
          if (pieceThisChop == 0)
            sprite.Sprite.CurrentSliceY = 2 + BaseGame.randgenerator.Next(2);
          else if (pieceThisChop == 1)
            sprite.Sprite.CurrentSliceY = 0 + BaseGame.randgenerator.Next(2);
          else
            sprite.Sprite.CurrentSliceY = 4;
          // Horizontal speed ranges from -1.5 to 1.4 and vertical from -3 to -6.8, then both are
          // scaled by 1 for chops or 0.75 for slices.
          velocity = new Vector2((-1.5f + BaseGame.randgenerator.Next(30) * 0.1f), (-3 - BaseGame.randgenerator.Next(20) * 0.2f)) * velocityMultiplier;
          break;
        case Ingredient.Types.Herb:
          sprite = new UISprite(this, spriteGroup, Ingredient.SpriteNames[type][(int)subType][3]);
          sprite.Sprite.Slice(6, 3);
          sprite.Sprite.SetRandomSlice();
          velocity = new Vector2((-1.5f + BaseGame.randgenerator.Next(30) * 0.1f), (-2 - BaseGame.randgenerator.Next(20) * 0.1f)) * velocityMultiplier;
          break;
        case Ingredient.Types.Flower:
          sprite = new UISprite(this, spriteGroup, Ingredient.SpriteNames[type][(int)subType][3]);
          sprite.Sprite.Slice(6, 3);
          // Flowers flutter around column 1 or 4, and a random weight 0-2 picks row 2, 1 or 0.
          flutterBase = BaseGame.randgenerator.Next(2) == 0 ? 1 : 4;
          flutterWeight = BaseGame.randgenerator.Next(3);
          sprite.Sprite.CurrentSlice = new Point(flutterBase, 2 - (int)flutterWeight);
          // The weight is then rescaled and floored at 1.5: weight 0 gives 0.75-1.2, which is
          // raised to 1.5, and weight 2 gives 2.25-2.7. Falling speed is capped at half this
          // value.
          flutterWeight = (flutterWeight + 1) * 0.75f + BaseGame.randgenerator.Next(10) * 0.05f;
          if (flutterWeight < 1.5f)
            flutterWeight = 1.5f;
          velocity = new Vector2((-1.5f + BaseGame.randgenerator.Next(30) * 0.1f), (-2 - BaseGame.randgenerator.Next(10) * 0.1f)) * velocityMultiplier;
          break;
      }
      sprite.UpdateAutoSize();

      maxVelocity = 1.5f + BaseGame.randgenerator.Next(100) * 0.01f;

      id = idCounter;
      idCounter++;

      offset = location.ToVector2();
      // The landing line is -8 to 7 pixels from the spawn height. A piece that lands lower than it
      // spawned, or any front-row piece, counts as in front.
      baseOffset = offset + new Vector2(0f, -8 + BaseGame.randgenerator.Next(16));
      if (baseOffset.Y > offset.Y | frontRow)
        Infront = true;
    }

    public override float SortValue(string key)
    {
      // Sorting uses the landing line rather than the current height, so a piece keeps its layer
      // while airborne.
      return -baseOffset.Y;
    }

    /// <summary>
    /// Kicks only a piece resting or falling at its landing line, by amount × (50..74) × a type
    /// factor: meat 0.003-0.012, herb 0.002-0.011, flower 0.002-0.0065. For example, amount 10 with
    /// 50 and 0.003 gives velocity.Y = -1.5.
    /// </summary>
    public void Bounce(float amount)
    {
      if (offset.Y >= baseOffset.Y && velocity.Y >= 0f)
      {
        float bounce = 0.003f + BaseGame.randgenerator.Next(10) * 0.001f;

        if (type == Ingredient.Types.Herb)
          bounce = 0.002f + BaseGame.randgenerator.Next(10) * 0.001f;
        if (type == Ingredient.Types.Flower)
          bounce = 0.002f + BaseGame.randgenerator.Next(10) * 0.0005f;

        velocity.Y = -amount * ((50f + BaseGame.randgenerator.Next(25)) * bounce);
      }
    }

    protected override void Update()
    {
      if (Finished)
        return;

      // With no cooking board a piece counts as on the board up to 160 pixels right of the board's
      // offset; with one, only up to 32.
      if (board.CookingBoard == null)
        OnBoard = offset.X <= board.Offset.X + 96 + 64;
      else
        OnBoard = offset.X <= board.Offset.X + 32;

      if (board.BoardTilt > 0)
        UpdateTiltOffset();

      // UpdateTiltOffset may finish the piece and destroy or reparent it, so processing stops
      // here.
      if (Finished)
        return;

      if (board.BoardTilt >= 3)
        UpdateSwipe();

      switch (type)
      {
        case Ingredient.Types.Herb:
        case Ingredient.Types.Meat:
          velocity.Y += .3f;
          offset += Velocity;

          // On landing, a fall faster than 2 rebounds (meat keeps half its speed, herbs 35%) and X
          // speed is halved; slower falls stop dead. For example, meat landing at 4 leaves at -2.
          if (velocity.Y >= 0 && offset.Y >= baseOffset.Y)
          {
            offset.Y = baseOffset.Y;

            if (Velocity.Y > 2f)
            {
              if (type == Ingredient.Types.Meat)
                velocity.Y *= -.5f;
              else
                velocity.Y *= -.35f;

              velocity.X *= 0.5f;
            }
            else
              velocity = Vector2.Zero;
          }

          break;
        case Ingredient.Types.Flower:
          velocity.Y += .075f;

          if (velocity.Y > 0.5f * flutterWeight)
            velocity.Y = 0.5f * flutterWeight;

          if (velocity.X != 0)
            velocity.X *= forCooking ? 0.99f : 0.96f;

          offset += Velocity;

          if (velocity.Y >= 0 && offset.Y >= baseOffset.Y)
          {
            offset.Y = baseOffset.Y;

            velocity = Vector2.Zero;
          }
          else if (velocity.Y >= 0)
          {
            // While falling, the frame swings between columns flutterBase-1 and flutterBase+1 and
            // the sway shifts the piece by up to ±6 pixels; the last sway is kept after landing.
            flutterAnimate += 0.1f;
            sprite.Sprite.CurrentSliceX = flutterBase + (int)Math.Round(Math.Sin(flutterAnimate));
            flutterXOffset = (float)Math.Sin(flutterAnimate) * 6f;
          }

          break;
      }

      // offset.X may not pass 180, and a drawn position left of -70 is pushed back with a
      // rightward speed of 2.
      if (offset.X > 180f)
        offset.X = 180f;

      Offset.Location = offset.ToPoint() + new Point((int)flutterXOffset, (int)tiltOffset);

      if (Offset.X < -70)
      {
        Offset.X = -70;
        velocity.X = 2;
      }

      // A wall at x=70 sends pieces back leftward. For cooking pieces it applies until they drop
      // off or the board tilts fully; for apothecary pieces it applies only in powder chopping
      // mode.
      if (forCooking && !droppedOffBoard && !board.BoardTiltFull && offset.X > 70)
      {
        offset.X = 70;
        velocity.X = -2;
      }
      if (!forCooking && board.Apothecary?.Mode == Apothecary.Modes.PowderChopping && offset.X > 70)
      {
        offset.X = 70;
        velocity.X = -2;
      }
    }

    /// <summary>
    /// Off a fully tilted board, the piece is steered to a new landing line and finished on
    /// reaching it. Otherwise it gets a vertical shift that grows with its distance right of the
    /// board.
    /// </summary>
    private void UpdateTiltOffset()
    {
      if (board.BoardTiltFull && !OnBoard)//if board is tilted all the way up and this iingredient is currently off the board
      {
        if (forCooking)//changed velocity little bit to make them not hit each other as much
        {
          // Cooking pieces get one random push, 0-1.98 for flowers and 0-3.96 for others, plus a
          // minimum speed while still left of board.Offset.X+112.
          if (!droppedOffBoard)
            if (type == Ingredient.Types.Flower)
              velocity.X = (BaseGame.randgenerator.Next(100) / 100f) * 2;
            else
              velocity.X = (BaseGame.randgenerator.Next(100) / 100f) * 4;
          if (forCooking && offset.X < board.Offset.X + 112)
          {
            if (type == Ingredient.Types.Flower)
            {
              if (velocity.X < 0.3f)
                velocity.X = 0.3f;
            }
            else
            {
              if (velocity.X < 2f)
                velocity.X = 2f;
            }
          }
          // After leaving the board the landing line is 16-95 in FlipGrill or Blender mode, with
          // flowers up to 47 further. It is 48 in other cooking modes and 32 in the apothecary.
          switch (CookingManager.Mode)
          {
            case CookingManager.Modes.FlipGrill:
            case CookingManager.Modes.Blender:
              baseOffset.Y = 16 + BaseGame.randgenerator.Next(80);
              if (type == Ingredient.Types.Flower)
                baseOffset.Y += BaseGame.randgenerator.Next(48);
              break;

            default:
              baseOffset.Y = 48;
              break;
          }
        }
        else//apothecary
        {
          if (forCooking)
          {
            if (offset.X < board.Offset.X + 112 && velocity.X < 1f)
              velocity.X = 1f;
          }
          baseOffset.Y = 32;
        }

        if (offset.Y >= baseOffset.Y)
        {
          Finished = true;
          if (board.CookingBoard == null)
            Destroy();
          else
            SetParent(board.CookingBoard.EitherPot, true);
        }

        if (velocity.X > maxVelocity)
          velocity.X = maxVelocity;

        droppedOffBoard = true;
      }
      else
      {
        // Example with no cooking board, tilt 3, and a piece 164 pixels right of the board: effect
        // = (164-64)×0.04 = 4, and tiltOffset = 12 − 15.84 = −3.84, drawn as −3.
        float totalOffset = (board.CookingBoard == null ? 64 : 0);
        float effect = ((offset.X - board.Offset.X - totalOffset) * 0.04f);
        if (board.CookingBoard != null)
          effect *= 0.5f;
        tiltOffset = board.BoardTilt * effect;

        tiltOffset -= 16 * (board.BoardTilt * 0.33f);
      }
    }

    /// <summary>
    /// While the chopper is mostly down, an on-board piece lying between the chopper's previous and
    /// current x, shifted by mod, is caught and thrown right of the blade.
    /// </summary>
    private void UpdateSwipe()
    {
      if (OnBoard)
      {
        if (board.ChopperMostlyDown)
        {
          float mod = 0;
          // mod grows as the landing line rises above the board, so pieces further back meet the
          // blade further right.
          if (board.CookingBoard == null)
            mod = board.Offset.Y - baseOffset.Y + 32;//this is 32 its multipled by 3 if on board
          else
            mod = board.Offset.Y - baseOffset.Y + 96;//this is 32 its multipled by 3 if on board
          Infront = offset.X >= board.PreviousChopperX + mod + 16;
          bool catch_it = Infront && offset.X < board.ChopperX + mod + 24;
          if (catch_it)
          {
            if (offset.X <= board.Offset.X + 100 + 64 && board.ChopperX > board.PreviousChopperX)
            {
              offset.X = MathHelper.Min(board.Offset.X + 110 + 64, board.ChopperX + mod) + 22;
              int diff = (int)(board.ChopperX - board.PreviousChopperX);
              // Resting pieces pop up at -1 - diff×0.4, clamped to -2..0 (diff 3 gives -2);
              // airborne pieces keep their vertical speed. X speed is 1 plus a random value below
              // min(4, diff + a random value below diff), so diff 3 gives 1 to 4.
              float velocityY = baseOffset.Y == offset.Y ? MathHelper.Clamp(-1 - diff * 0.4f, -2f, 0) : velocity.Y;
              velocity = new Vector2(1 + BaseGame.randgenerator.Next(Math.Min(4, diff + BaseGame.randgenerator.Next(diff))), velocityY);
              // Each earlier piece within 3 pixels pushes this one 2 more pixels right, spreading
              // stacked pieces apart.
              foreach (UIElementBase b in board.children)
              {
                if (b.GetType() == typeof(IngredientPiece))
                {
                  if (((IngredientPiece)b).id < id)//larger id = lighter piece
                  {
                    if (Vector2.Distance(b.Offset.Location.ToVector2(), Offset.Location.ToVector2()) < 3)
                    {
                      offset.X += 2;
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
  }
}
