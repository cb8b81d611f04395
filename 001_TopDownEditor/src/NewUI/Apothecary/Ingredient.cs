/*
 * Models one choppable ingredient on a chopping board. Herbs and flowers show one of four
 * per-letter sprites, meat shows a 3-by-3 sliced sheet, and with no board only the item's icon is
 * drawn. Chop and Slice are the two ways to break it down: each spawns IngredientPiece elements
 * through the board's AddIngredientPiece, adds Blood for most meat, counts down Hits or Slices,
 * and swaps the sprite frame to match. Update applies gravity and pins the element to the board
 * sprite's height. GetItemIconColor derives a representative colour from the item's icon pixels by
 * bucketing their hues.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Cooking;

namespace TopDownEditor.NewUI.Apothecary
{
  internal class Ingredient : UIElementBase, IIngredient
  {
    /// <summary>
    /// The numeric position, not the name, is used as an index into the 26-entry letter tables, so
    /// each member picks the letter at its position.
    /// </summary>
    public enum SubTypes
    {
      A,
      B,
      C,
      D,
      E,
      F,
      G,
      H,
      I,
      J,
      K,
      L,
      M,
      O,
      P,
      Q,
      R,
      S,
      T,
      U,
      V,
      W,
      X,
      Y,
      Z,
    }

    public enum Types
    {
      Herb,
      Flower,
      Meat
    }

    public static readonly Dictionary<Types, string> SpriteGroups;
    /// <summary>
    /// Herb and Flower map each subtype index to four names in the order "_3", "_2", "_1",
    /// "_piece". Meat has no entry, so lookups here need a non-meat type.
    /// </summary>
    public static readonly Dictionary<Types, string[][]> SpriteNames;

    public ChoppingBoard board { get; private set; }

    private UISprite sprite;
    private bool forCooking;
    private bool behind;
    /// <summary>
    /// Set only for meat built with a board through the Stock constructor; otherwise these names
    /// stay null, and IngredientPiece reads a null gibs name as "not meat".
    /// </summary>
    private string meatType;
    private string meatAll;
    private string meatGibs;
    private string meatBlood;
    private Vector2 velocity;
    private Vector2 offset;
    /// <summary>
    /// Resting height that Update never lets offset fall below.
    /// </summary>
    private Vector2 originalOffset;
    private Types type;
    private SubTypes subType;

    public int Hits { get; private set; }
    public int Slices { get; private set; }
    public Types Type { get { return type; } }
    public PickupableObject PickupableObject { get; private set; }

    static Ingredient()
    {
      SpriteGroups = new Dictionary<Types, string>() {
        { Types.Herb, "UI_Apothecary/Choppables/Herbs" },
        { Types.Flower, "UI_Apothecary/Choppables/Flowers" },
        { Types.Meat, "UI_Apothecary/Choppables/Meat" }
      };

      SpriteNames = new Dictionary<Types, string[][]>();
      SpriteNames.Add(Types.Herb, new string[26][]);
      SpriteNames.Add(Types.Flower, new string[26][]);

      // Both loops run 26 times, so LowerCaseLetters must hold at least 26 entries.
      string[] letters = LabelHelper.LowerCaseLetters;
      for (int i = 0; i < SpriteNames[Types.Herb].Length; i++)
        SpriteNames[Types.Herb][i] = new string[] { letters[i] + "_3", letters[i] + "_2", letters[i] + "_1", letters[i] + "_piece" };
      for (int i = 0; i < SpriteNames[Types.Flower].Length; i++)
        SpriteNames[Types.Flower][i] = new string[] { letters[i] + "_3", letters[i] + "_2", letters[i] + "_1", letters[i] + "_piece" };
    }

    /// <summary>
    /// Builds a herb or flower without reading stock. SpriteNames has no Meat key, so passing
    /// Types.Meat throws at the sprite lookup. Index 2 shows the "_1" frame.
    /// </summary>
    public Ingredient(UIElementBase parent, PickupableObject obj, Point location, ChoppingBoard board, Types type, SubTypes subType, bool forCooking)
      : base(parent, new Rectangle(location, new Point(4)), false)
    {
      PickupableObject = obj;

      this.board = board;
      // Hits allows exactly two effective chops; Slices is a budget that Slice draws down to zero.
      Hits = 2;
      Slices = 70;
      this.type = type;
      this.subType = subType;
      this.forCooking = forCooking;

      sprite = new UISprite(this, SpriteGroups[type], SpriteNames[type][(int)subType][2])
      {
        HAlign = UIElementBase.HAligns.Center,
        VAlign = UIElementBase.VAligns.Bottom
      };

      Init(location);
    }

    /// <summary>
    /// Type and subtype come from the stock item's id, and forCooking stays false. With no board
    /// only the item's icon is shown and the sprite field stays unset.
    /// </summary>
    public Ingredient(UIElementBase parent, Stock obj, Point location, ChoppingBoard board, bool behind)
      : base(parent, new Rectangle(location, new Point(4)), false)
    {
      this.board = board;
      this.behind = behind;

      PickupableObject = obj.GetItem();
      type = CookingItemLookup.GetIngredientType(PickupableObject.UniqueID);
      subType = CookingItemLookup.GetIngredientSubType(PickupableObject.UniqueID);

      Hits = 2;
      Slices = 70;

      if (board != null)
      {
        switch (type)
        {
          case Types.Meat:
            meatType = LabelHelper.LowerCaseLetters[(int)subType];
            meatAll = meatType + "_all";
            meatGibs = meatType + "_gibs";
            meatBlood = meatType + "_blood";

            sprite = new UISprite(this, SpriteGroups[type], meatAll)
            {
              HAlign = UIElementBase.HAligns.Center,
              VAlign = UIElementBase.VAligns.Bottom
            };
            sprite.Offset.Y += 4;
            // The meat sheet is cut into 3 columns by 3 rows: a random column picks a variant and
            // Chop advances the row.
            sprite.Sprite.Slice(3, 3);
            sprite.Sprite.CurrentSliceX = BaseGame.randgenerator.Next(3);
            break;
          default:
            sprite = new UISprite(this, SpriteGroups[type], SpriteNames[type][(int)subType][2])
            {
              HAlign = UIElementBase.HAligns.Center,
              VAlign = UIElementBase.VAligns.Bottom
            };
            break;
        }
      }
      else
        new UIPickupableObject(this, obj.GetItem(), false, false)
        {
          DrawQuantity = UIPickupableObject.NumberModes.None,
          DrawStars = false
        }.Align(Aligns.Center);

      Init(location);
    }

    private void Init(Point location)
    {
      offset = location.ToVector2();
      // Flowers rest 4 pixels lower than the given location.
      if (type == Types.Flower)
        offset.Y += 4;
      originalOffset = offset;
    }

    public override float SortValue(string key)
    {
      // Negated so an element lower on screen (larger Y) gets a smaller value.
      return -offset.Y;
    }

    public void Chop()
    {
      // Once both hits are used, further chops do nothing.
      if (Hits <= 0)
        return;

      if (type == Types.Meat && subType == SubTypes.C)
        SoundManager.PlaySound("ApothecaryCrunchCrystal");
      else
        SoundManager.PlaySound("ApothecaryCrunch");

      // Every piece receives Hits before the decrement and its loop index, which meat pieces use
      // to pick a sprite row. Meat passes its gibs name so its pieces behave as meat; herbs and
      // flowers pass null, because meatGibs is set only for meat.
      switch (type)
      {
        // Meat makes 3 pieces within -12..11 pixels of centre; herbs make 8 and flowers 16 within
        // -32..31, with flowers spawning 8 pixels higher.
        case Types.Meat:
          for (int i = 0; i < 3; i++)
          {
            board.AddIngredientPiece(new IngredientPiece(board, type, subType, Hits, Offset.Location + new Point(-12 + BaseGame.randgenerator.Next(24), 0), board, !behind, 1, i, forCooking, meatGibs) { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Bottom }, behind);
          }

          // Meat subtype C uses the crystal sound above and spills no blood; other meat adds 12
          // Blood elements.
          if (subType != SubTypes.C)
          {
            for (int i = 0; i < 12; i++)
            {
              Blood b = new Blood(board, Offset.Location, meatBlood);
              b.HAlign = UIElementBase.HAligns.Center;
              b.VAlign = UIElementBase.VAligns.Bottom;
            }
          }
          break;
        case Types.Herb:
          for (int i = 0; i < 8; i++)
          {
            board.AddIngredientPiece(new IngredientPiece(board, type, subType, Hits, Offset.Location + new Point(-32 + BaseGame.randgenerator.Next(64), 0), board, !behind, 1, i, forCooking, meatGibs) { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Bottom }, behind);
          }
          break;
        case Types.Flower:
          for (int i = 0; i < 16; i++)
          {
            board.AddIngredientPiece(new IngredientPiece(board, type, subType, Hits, Offset.Location + new Point(-32 + BaseGame.randgenerator.Next(64), -8), board, !behind, 1, i, forCooking, meatGibs) { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Bottom }, behind);
          }
          break;
      }

      Hits--;

      // Meat steps its sheet row: Hits 1 gives row 1 and Hits 0 gives row 2. Herbs and flowers
      // switch to "_2" only after the second chop.
      if (type == Types.Meat)
        sprite.Sprite.CurrentSliceY = 2 - Hits;
      else if (Hits <= 0)
        sprite.SetSprite(SpriteGroups[type], SpriteNames[type][(int)subType][1]);
    }

    internal void SetBoard(ChoppingBoard apothecaryBoard)
    {
      board = apothecaryBoard;
    }

    /// <summary>
    /// Once Slices reaches zero or below, the element destroys itself; starting from 70 with an
    /// amount of 5, that takes 14 calls.
    /// </summary>
    public void Slice(int amount)
    {
      Slices -= amount;

      if (type != Types.Meat)
      {
        // The piece count is the ceiling of max(1, amount×0.4): amount 1 gives 1 piece, 3 gives 2
        // (1.2 rounds up), and 5 gives 2.
        for (int i = 0; i < Math.Max(1f, amount * 0.4f); i++)
        {
          board.AddIngredientPiece(new IngredientPiece(board, type, subType, Hits, Offset.Location + new Point(-32 + BaseGame.randgenerator.Next(64), 0), board, !behind, 0.75f, i, forCooking, meatGibs) { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Bottom }, behind);
        }
        // Slices/100 truncates toward zero, so while Slices stays between -100 and 100 the index
        // is 0 and the "_3" frame shows.
        sprite.SetSprite(SpriteGroups[type], SpriteNames[type][(int)subType][(int)(Slices / 100f)]);
      }
      else
      {
        // Meat C adds a piece only one time in four; other meat always adds one piece and one
        // Blood. Piece index 2 selects the last sheet row in IngredientPiece.
        if (subType != SubTypes.C || BaseGame.randgenerator.Next(4) == 0)
          board.AddIngredientPiece(new IngredientPiece(board, type, subType, Hits, Offset.Location + new Point(-32 + BaseGame.randgenerator.Next(64), 0), board, !behind, 0.75f, 2, forCooking, meatGibs) { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Bottom }, behind);
        if (subType != SubTypes.C)
          for (int i = 0; i < 1; i++)
          {
            Blood b = new Blood(board, Offset.Location, meatBlood);
            b.HAlign = UIElementBase.HAligns.Center;
            b.VAlign = UIElementBase.VAligns.Bottom;
          }
      }

      if (Slices <= 0)
        Destroy();
    }

    public Microsoft.Xna.Framework.Color GetItemIconColor()
    {
      SpriteFrame spriteFrame = SpriteSheets.GetSpriteFrame(PickupableObject.spriteIdx, SpriteTypes.Expanded);
      // With no expanded frame, White is returned.
      if (spriteFrame == null)
        return Microsoft.Xna.Framework.Color.White;

      Microsoft.Xna.Framework.Color[] data = new Microsoft.Xna.Framework.Color[spriteFrame.Frame.Width * spriteFrame.Frame.Height];
      spriteFrame.Texture.GetData(0, spriteFrame.Frame, data, 0, data.Length);

      Dictionary<Microsoft.Xna.Framework.Color, List<Microsoft.Xna.Framework.Color>> hueCategories = new Dictionary<Microsoft.Xna.Framework.Color, List<Microsoft.Xna.Framework.Color>>();
      hueCategories.Add(Microsoft.Xna.Framework.Color.Black, new List<Microsoft.Xna.Framework.Color>(128));
      hueCategories.Add(Microsoft.Xna.Framework.Color.White, new List<Microsoft.Xna.Framework.Color>(128));
      hueCategories.Add(Microsoft.Xna.Framework.Color.Red, new List<Microsoft.Xna.Framework.Color>(128));
      hueCategories.Add(Microsoft.Xna.Framework.Color.Orange, new List<Microsoft.Xna.Framework.Color>(128));
      hueCategories.Add(Microsoft.Xna.Framework.Color.Yellow, new List<Microsoft.Xna.Framework.Color>(128));
      hueCategories.Add(Microsoft.Xna.Framework.Color.Green, new List<Microsoft.Xna.Framework.Color>(128));
      hueCategories.Add(Microsoft.Xna.Framework.Color.Blue, new List<Microsoft.Xna.Framework.Color>(128));
      hueCategories.Add(Microsoft.Xna.Framework.Color.Purple, new List<Microsoft.Xna.Framework.Color>(128));

      for (int i = 0; i < data.Length; i++)
      {
        if (data[i].A > 128)//not invisible
          hueCategories[ColorToHue(data[i])].Add(data[i]);
      }

      // A bucket replaces the current pick only when it has strictly more pixels, so Black is kept
      // if no bucket beats it.
      Microsoft.Xna.Framework.Color mostColor = Microsoft.Xna.Framework.Color.Black;
      foreach (var item in hueCategories)
        if (item.Value.Count > hueCategories[mostColor].Count)
          mostColor = item.Key;

      Vector3 totalColor = Vector3.Zero;
      foreach (Microsoft.Xna.Framework.Color color in hueCategories[mostColor])
        totalColor += color.ToVector3();
      // Only the pixels in the winning bucket are averaged.
      totalColor /= (float)hueCategories[mostColor].Count;

      return new Microsoft.Xna.Framework.Color(totalColor);
    }

    private static Microsoft.Xna.Framework.Color ColorToHue(Microsoft.Xna.Framework.Color color)
    {
      // Integer division splits each channel into four bands (0-63, 64-127, 128-191, 192-255), and
      // all three channels in one band counts as neutral. For example, (100,120,90) gives Black
      // and (200,210,220) gives White. Equal channels always share a band, so delta below is never
      // zero.
      if (color.R / 64 == color.G / 64 && color.G / 64 == color.B / 64)//grey, white, or black. 64 is just an arbitrary number inbetween 128 and 0.
      {
        if (color.R < 128)
          return Microsoft.Xna.Framework.Color.Black;
        else
          return Microsoft.Xna.Framework.Color.White;
      }

      float r = color.R / 255f;
      float g = color.G / 255f;
      float b = color.B / 255f;

      float max, min, delta;
      float h = 0f;

      max = r;
      min = r;

      if (g > max)
        max = g;
      if (b > max)
        max = b;

      if (g < min)
        min = g;
      if (b < min)
        min = b;

      delta = max - min;

      // Standard RGB-to-hue: the sector follows the largest channel, and the result becomes
      // degrees after ×60 and wrapping. For example, (255,165,0) gives 0.647×60 ≈ 38.8, which
      // falls in Orange.
      if (r == max)
        h = (g - b) / delta;
      else if (g == max)
        h = 2f + ((b - r) / delta);
      else if (b == max)
        h = 4f + ((r - g) / delta);

      h *= 60;
      if (h < 0)
        h += 360;

      float c = h;
      // Thresholds are in degrees; hues of 330 and above wrap back to Red.
      if (c < 12) return Microsoft.Xna.Framework.Color.Red;
      if (c < 40) return Microsoft.Xna.Framework.Color.Orange;
      if (c < 62) return Microsoft.Xna.Framework.Color.Yellow;
      if (c < 164) return Microsoft.Xna.Framework.Color.Green;
      if (c < 260) return Microsoft.Xna.Framework.Color.Blue;
      if (c < 330) return Microsoft.Xna.Framework.Color.Purple;
      return Microsoft.Xna.Framework.Color.Red;
    }

    protected override void Update()
    {
      // With no board the element only shows the item icon and does not move.
      if (board == null)
        return;

      // Gravity adds 0.5 per update, and the resting height acts as a floor.
      velocity.Y += 0.5f;
      offset += velocity;

      if (offset.Y > originalOffset.Y)
      {
        offset.Y = originalOffset.Y;
      }

      // Adding the board sprite's Y offset makes the ingredient move up and down with the board.
      Offset.Location = offset.ToPoint() + new Point(0, board.BoardSprite.Offset.Y);
    }

    /// <summary>
    /// Items not listed fall back to A.
    /// </summary>
    public static SubTypes GetIngredientSubType(int uniqueId)
    {
      switch ((ItemLookup)uniqueId)
      {
        case ItemLookup.Basil:
        case ItemLookup.Catnip:
          return SubTypes.B;
        case ItemLookup.Thistle:
          return SubTypes.C;
        case ItemLookup.Nettle:
          return SubTypes.E;
        case ItemLookup.Parsley:
        case ItemLookup.Mint:
          return SubTypes.F;
        case ItemLookup.Thyme:
        case ItemLookup.Chamomile:
          return SubTypes.I;
        case ItemLookup.Ginger:
          return SubTypes.M;

        default:
          return SubTypes.A;
      }
    }
  }
}
