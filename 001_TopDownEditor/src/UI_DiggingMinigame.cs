/*
 * Runs a grid-based digging minigame screen. Each round hides one cell, and every other cell holds
 * its Manhattan distance to it; the player spends a limited number of taps, which reveal those
 * distances, before digging. Digging the hidden cell plays a dig-out animation driven by
 * countBeforeNext over the same DiggingGrid array, grants a depth-based reward and then moves one
 * depth down. Digging a wrong cell with no taps left ends the screen. Draw fills mouseOverPoint
 * from the mouse and Update acts on the value the last Draw left. InitForUse reads the best
 * shovel, which sets MaxDepth, MaxTaps and the cursor icon for the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
  class UI_DiggingMinigame : UI_ScreenBase
  {
    public static double INVENTORY_HELD_TIME_TILL_MOVE = 0.2;

    private int CurrentDepth = 1;
    private int MaxDepth = 1;
    private int MaxTaps = 3;
    private int HighestDepth = 1;
    /// <summary>
    /// Between animations the hidden cell holds 0 and every other cell its distance to it. During
    /// the animation -1 marks undug cells, 0 marks dug cells, and 1 to 9 marks cells being dug,
    /// with a code for the neighbour they were reached from.
    /// </summary>
    private int[,] DiggingGrid;
    private Point mouseOverPoint;
    /// <summary>
    /// A cell tapped twice is listed twice and costs two taps.
    /// </summary>
    private List<Point> TappedPoints = new List<Point>();
    private int tapsLeft = 3;
    /// <summary>
    /// Non-zero only while the dig-out animation runs. It drops by one per Update and blocks all
    /// input until it reaches 0.
    /// </summary>
    private int countBeforeNext;
    /// <summary>
    /// Ticks between animation steps; Draw splits each step into frames of PER_TICK ticks.
    /// </summary>
    private const int TILE_SPEED = 15;
    private const int PER_TICK = 3;
    private bool showingHelpInfo;
    private bool mouseOverHelp;
    private int SpadeIcon;

    public UI_DiggingMinigame(PlayerEntity player)
      : base(player)
    {
      GenerateDiggingGrid();
    }

    /// <summary>
    /// Rereads the shovel before building the grid, because the grid's tap count comes from
    /// MaxTaps.
    /// </summary>
    public override bool InitForUse()
    {
      CurrentDepth = 1;
      SetupForBestSpade();
      GenerateDiggingGrid();
      return base.InitForUse();
    }

    private bool SpecialDig = false;

    internal void Setup(bool specialDig)
    {
      SpecialDig = specialDig;
    }

    /// <summary>
    /// Checks shovels from best to worst and stops at the first one owned. With none, the player
    /// gets 2 taps and depth 1. Duggernaut adds 2 depth on top, so a Copper_Shovel owner with that
    /// skill can reach depth 6.
    /// </summary>
    private void SetupForBestSpade()
    {
      MaxTaps = 3;
      if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Hyalite_Shovel))
      {
        MaxDepth = 6;
        SpadeIcon = LootManager.FullItemLookup[290].spriteIdx;
      }
      else if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Abysstone_Shovel))
      {
        MaxDepth = 6;
        SpadeIcon = LootManager.FullItemLookup[279].spriteIdx;
      }
      else if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Shadderwryth_Shovel))
      {
        MaxDepth = 5;
        SpadeIcon = LootManager.FullItemLookup[257].spriteIdx;
      }
      else if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Copper_Shovel))
      {
        MaxDepth = 4;
        SpadeIcon = LootManager.FullItemLookup[202].spriteIdx;
      }
      else if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Iron_Shovel))
      {
        MaxDepth = 3;
        SpadeIcon = LootManager.FullItemLookup[191].spriteIdx;
      }
      else if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Zinc_Shovel))
      {
        MaxDepth = 3;
        SpadeIcon = LootManager.FullItemLookup[213].spriteIdx;
      }
      else if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Luminium_Shovel))
      {
        MaxDepth = 2;
        SpadeIcon = LootManager.FullItemLookup[268].spriteIdx;
      }
      else if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Tin_Shovel))
      {
        MaxDepth = 1;
        SpadeIcon = LootManager.FullItemLookup[246].spriteIdx;
      }
      else
      {
        MaxTaps = 2;
        MaxDepth = 1;
        SpadeIcon = 25155;
      }

      if (GameStatePlayGame.player.HasSkill(SkillID.Duggernaut))
        MaxDepth += 2;
    }

    public override void Cleanup()
    {
      base.Cleanup();
    }

    /// <summary>
    /// Each side is 5 plus Next(max(0, depth - 3), depth - 1), whose upper bound is exclusive. So
    /// depths 1 and 2 give 5, depth 3 gives 5 or 6, and depth 4 gives 6 or 7. The hidden cell is
    /// the one the loop skips, left at 0 by the new array.
    /// </summary>
    private void GenerateDiggingGrid()
    {
      DiggingGrid = new int[5 + BaseGame.randgenerator.Next(Math.Max(0, CurrentDepth - 3), CurrentDepth - 1),
        5 + BaseGame.randgenerator.Next(Math.Max(0, CurrentDepth - 3), CurrentDepth - 1)];
      TappedPoints.Clear();
      tapsLeft = MaxTaps;
      mouseOverPoint = Point.Zero;

      int i = BaseGame.randgenerator.Next(DiggingGrid.GetLength(0));
      int j = BaseGame.randgenerator.Next(DiggingGrid.GetLength(1));

      for (int k = 0; k < DiggingGrid.GetLength(0); ++k)
      {
        for (int l = 0; l < DiggingGrid.GetLength(1); ++l)
        {
          if (k != i || l != j)
            DiggingGrid[k, l] = Math.Abs(k - i) + Math.Abs(l - j);
        }
      }
    }

    internal double heldDelay = -1;
    internal override void Update()
    {
      // Every multiple of TILE_SPEED triggers a step, including 0, just before HandleMoveOn.
      if (countBeforeNext > 0)
      {
        --countBeforeNext;

        if (countBeforeNext % TILE_SPEED == 0)
          AdjustTransitionGrid();

        if (countBeforeNext == 0)
          HandleMoveOn();

        return;
      }

      // F1 or clicking the help indicator toggles help, and while help is open, B or accept also
      // closes it. The return keeps that same press from reaching the grid.
      if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_HELP)
        || (mouseOverHelp && GameStatePlayGame.IsPrimaryMouseButtonClicked())
        || ((showingHelpInfo) && (BaseGame.WasButtonPressed_Old(Buttons.B)
        || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT))))
      {
        showingHelpInfo = !showingHelpInfo;
        return;
      }
      else if (showingHelpInfo)
        return;

      if (mouseOverPoint.X != -1 && mouseOverPoint.Y != -1)
      {
        if (GameStatePlayGame.IsPrimaryMouseButtonClicked() || BaseGame.WasButtonPressed_Old(Buttons.A))
        {
          if (DiggingGrid[mouseOverPoint.X, mouseOverPoint.Y] == 0)
          {
            SoundManager.Play("Pickaxe_Mine");
            // 10000 only has to outlast the animation; AdjustTransitionGrid cuts it to TILE_SPEED
            // once every cell is dug.
            countBeforeNext = 10000;
            SetupTransitionGrid();
            // The reward uses CurrentDepth before HandleMoveOn raises it at the end of the
            // animation.
            HandleRewardForDepth();
          }
          else if (tapsLeft > 0)
          {
            SoundManager.Play("Pickaxe_Dirt");
            TappedPoints.Add(mouseOverPoint);
            --tapsLeft;
          }
          else
          {
            ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "Dig fail!", "You hit hard rock, better luck next time!", 3);
            SoundManager.Play("Pickaxe_Stone");
            Finished = true;
          }
        }
      }

      // A held stick repeats a move every INVENTORY_HELD_TIME_TILL_MOVE seconds. Releasing it
      // resets heldDelay to -1, so the next push moves at once; each move is clamped to the grid.
      if (BaseGame.gametime.TotalGameTime.TotalSeconds > heldDelay)
      {
        StickDirection dir = BaseGame.GetLeftStickAsDirection();
        switch (dir)
        {
          case StickDirection.LEFT:
            if (mouseOverPoint.X > 0)
              mouseOverPoint.X--;
            break;
          case StickDirection.RIGHT:
            if (mouseOverPoint.X < DiggingGrid.GetLength(0) - 1)
              mouseOverPoint.X++;
            break;
          case StickDirection.UP:
            if (mouseOverPoint.Y > 0)
              mouseOverPoint.Y--;
            break;
          case StickDirection.DOWN:
            if (mouseOverPoint.Y < DiggingGrid.GetLength(1) - 1)
              mouseOverPoint.Y++;
            break;
        }

        if (dir != StickDirection.NONE)
        {
          SoundManager.PlaySound("UITick", 1);
          heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + INVENTORY_HELD_TIME_TILL_MOVE;
        }
        else
          heldDelay = -1;
      }

      if (BaseGame.IsDebugEnabled && GameStatePlayGame.IsSecondaryMouseButtonClicked())
      {
        GenerateDiggingGrid();
      }
    }

    /// <summary>
    /// The special-dig and Burial_Grounds checks run apart from the chain below. That chain gives
    /// exactly one of: the once-per-game jar from depth 2 in full game mode, a bone (1 in 5), a jar
    /// (1 in 5 of the rest, so 4 in 25), or brass.
    /// </summary>
    private void HandleRewardForDepth()
    {
      if (SpecialDig)
      {
        if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Shadderwryth_Shovel) && GameStatePlayGame.player.ptm.GetActiveTasksOfType(TaskType.BURIED_PAST) > 0 && CurrentDepth >= 5)
        {
          NewUI.Screens.Books.Read(111);
          GameStatePlayGame.player.Inventory.Add(LootManager.GetNewPickupableBasedOnID(ItemLookup.Legendary_Sword_1));
          GameStatePlayGame.player.ptm.CompleteTask(TaskType.BURIED_PAST);
        }
        else
          ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Dig end!", "Nothing found, maybe you couldn't dig deep enough?", 3);
      }

      if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Hyalite_Shovel) && CurrentDepth >= 5
        && GameStatePlayGame.IsMidnight() && GameStatePlayGame.IsCurrentMap(LevelLookup.Burial_Grounds))
      {
        PickupableObject itemFound = LootManager.GetNewPickupableBasedOnID(ItemLookup.Legendary_Sword_5);
        GameStatePlayGame.player.StoreObject(itemFound, true);
      }
      else
        ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Dig end!", "Nothing found, maybe you couldn't dig deep enough?", 3);

      if (!GameStatePlayGame.GivenGuaranteedJarForGame && GameStatePlayGame.FullGameMode && CurrentDepth >= 2)
      {
        ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Dig success!", "Found an old jar, this looks handy for catching stuff", 3);
        PickupableObject itemFound = LootManager.GetNewPickupableBasedOnID(ItemLookup.Glass_Jar);
        GameStatePlayGame.player.StoreObject(itemFound);
        GameStatePlayGame.GivenGuaranteedJarForGame = true;
      }
      else if (BaseGame.randgenerator.Next(5) == 0)
      {
        ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Dig success!", "Found a bone, creepy but probably what your dog has been after", 3);
        PickupableObject itemFound = LootManager.GetNewPickupableBasedOnID(ItemLookup.Bone);
        GameStatePlayGame.player.StoreObject(itemFound);
      }
      else if (BaseGame.randgenerator.Next(5) == 0)
      {
        ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Dig success!", "Found an old jar, this looks handy for catching stuff", 3);
        PickupableObject itemFound = LootManager.GetNewPickupableBasedOnID(ItemLookup.Glass_Jar);
        if ((GameStatePlayGame.player.HasSkill(SkillID.Jarfinder))
          && BaseGame.randgenerator.Next(2) == 0)
          GameStatePlayGame.player.StoreObject(itemFound);
        GameStatePlayGame.player.StoreObject(itemFound);
      }
      else
      {
        // Next excludes its upper bound, so depth 1 gives 1 to 4 brass and depth 3 gives 3 to 14,
        // plus 10 with Brassfinder.
        int donation = BaseGame.randgenerator.Next(CurrentDepth, CurrentDepth * 5);
        if (GameStatePlayGame.player.HasSkill(SkillID.Brassfinder))
          donation += 10;
        ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseNeutral, "Dig success!", String.Format("Found {0} buried brass, time to buy something good!", donation), 3);
        GameStatePlayGame.player.ChangeBrass(donation);
      }
    }

    /// <summary>
    /// One animation step: cells that were half-dug become 0. Then each 0 cell claims its undug
    /// orthogonal neighbours, and its diagonal ones where neither shared orthogonal neighbour is
    /// already dug. For a 5 by 5 grid dug at the centre, step one marks the 8 surrounding cells and
    /// step two the outer 16.
    /// </summary>
    private void AdjustTransitionGrid()
    {
      for (int i = 0; i < DiggingGrid.GetLength(0); ++i)
      {
        for (int j = 0; j < DiggingGrid.GetLength(1); ++j)
        {
          if (DiggingGrid[i, j] > 0)
            DiggingGrid[i, j] = 0;
        }
      }

      bool hit = false;
      for (int i = 0; i < DiggingGrid.GetLength(0); ++i)
      {
        for (int j = 0; j < DiggingGrid.GetLength(1); ++j)
        {
          if (DiggingGrid[i, j] == 0)
          {
            AffectNearbyTile(i + 1, j, 6);
            AffectNearbyTile(i - 1, j, 4);
            AffectNearbyTile(i, j - 1, 2);
            AffectNearbyTile(i, j + 1, 8);

            AffectDiagonal(i + 1, j, i, j + 1, i + 1, j + 1, 9);
            AffectDiagonal(i - 1, j, i, j + 1, i - 1, j + 1, 7);
            AffectDiagonal(i - 1, j, i, j - 1, i - 1, j - 1, 1);
            AffectDiagonal(i + 1, j, i, j - 1, i + 1, j - 1, 3);
          }
          else
            hit = true;
        }
      }

      // With no undug or half-dug cell left, the counter drops to TILE_SPEED, so the round ends
      // one step later.
      if (!hit && countBeforeNext > TILE_SPEED)
        countBeforeNext = TILE_SPEED;
    }

    private void AffectDiagonal(int x1, int y1, int x2, int y2, int destx, int desty, int newvalue)
    {
      if (IsTileValid(destx, desty) && (GetTileValue(x1, y1) != 0 && GetTileValue(x2, y2) != 0))
        AffectNearbyTile(destx, desty, newvalue);
    }

    /// <summary>
    /// Off-grid reads return -2, so AffectDiagonal treats the grid edge like an undug cell.
    /// </summary>
    private int GetTileValue(int x1, int y1)
    {
      if (IsTileValid(x1, y1))
        return DiggingGrid[x1, y1];
      else
        return -2;
    }

    private void AffectNearbyTile(int x, int y, int newvalue)
    {
      if (IsTileValid(x, y) && DiggingGrid[x, y] == -1)
        DiggingGrid[x, y] = newvalue;
    }

    private bool IsTileValid(int x, int y)
    {
      return DiggingGrid.GetLength(0) > x && DiggingGrid.GetLength(1) > y && y >= 0 && x >= 0;
    }

    /// <summary>
    /// The found cell becomes the single dug seed that AdjustTransitionGrid grows from.
    /// </summary>
    private void SetupTransitionGrid()
    {
      for (int i = 0; i < DiggingGrid.GetLength(0); ++i)
      {
        for (int j = 0; j < DiggingGrid.GetLength(1); ++j)
          DiggingGrid[i, j] = -1;
      }

      DiggingGrid[mouseOverPoint.X, mouseOverPoint.Y] = 0;
    }

    /// <summary>
    /// HighestDepth keeps the deepest level reached. Passing MaxDepth ends the screen, awards tool
    /// XP and resets the depth. The grid is rebuilt in every case, so a finished screen still holds
    /// a fresh depth-1 grid.
    /// </summary>
    private void HandleMoveOn()
    {
      ++CurrentDepth;
      if (CurrentDepth > HighestDepth)
        HighestDepth = CurrentDepth;
      if (CurrentDepth > MaxDepth)
      {
        Finished = true;
        _parent.GainToolXP();
        CurrentDepth = 1;
      }
      GenerateDiggingGrid();
    }

    internal override void Draw(BaseGame game)
    {
      // In mouse mode the selection is cleared and then refilled below from the tile under the
      // cursor. It stays -1 over no tile, which Update treats as no target.
      if (!BaseGame.LastUsedController)
      {
        mouseOverPoint.X = -1;
        mouseOverPoint.Y = -1;
      }

      UI_TileBox tbox = new UI_TileBox(new Rectangle(303, 156, 605, 412), GameStatePlayGame.CelticBackdropTileBoxSource);
      tbox.Draw(game, new Color(92, 46, 46));
      game.DrawStyledString("Depth " + CurrentDepth, new Vector2(UIPositionManager.DiggingDepth.OnScreenPosition.X + 10, UIPositionManager.DiggingDepth.OnScreenPosition.Y - 30),
        TextStyleEnum.OKINAWA_SMALL, TextAlignment.CENTER);
      UI_Helpers.DrawSprite(game, 7491, UIPositionManager.DiggingDepth.OnScreenPosition);
      // The depth marker moves down 32 pixels per depth level.
      UI_Helpers.DrawSprite(game, 7494, new Point(UIPositionManager.DiggingDepth.OnScreenPosition.X - 20, UIPositionManager.DiggingDepth.OnScreenPosition.Y - 30 + CurrentDepth * 32));

      const int TILE_SIZE = 64;
      // Centres the grid: a 5-column grid is 320 pixels wide, so it starts 160 pixels left of the
      // window centre.
      Point drawLoc = new Point(BaseGame.GameWindowWidth / 2 - DiggingGrid.GetLength(0) * TILE_SIZE / 2, BaseGame.GameWindowHeight / 2 - DiggingGrid.GetLength(1) * TILE_SIZE / 2);
      int extraArr = 0;
      const int OFFSET_PER_ROW = 3 * 15;
      for (int i = 0; i < DiggingGrid.GetLength(0); ++i)
      {
        for (int j = 0; j < DiggingGrid.GetLength(1); ++j)
        {
          Rectangle tilerect = new Rectangle(drawLoc.X + i * TILE_SIZE, drawLoc.Y + j * TILE_SIZE, TILE_SIZE, TILE_SIZE);
          if (tilerect.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
          {
            mouseOverPoint.X = i;
            mouseOverPoint.Y = j;
          }

          // Between animations every tile uses the plain sprite. During one, dug cells use the dug
          // sprite, undug cells the plain one, and cells being dug the dug sprite plus an animated
          // overlay.
          if (countBeforeNext == 0)
            UI_Helpers.DrawExpandedSprite(game, 21133 + extraArr, tilerect.Location);
          else if (DiggingGrid[i, j] == 0)
            UI_Helpers.DrawCenteredSprite(game, 7492, tilerect.Center);
          else if (DiggingGrid[i, j] == -1)
            UI_Helpers.DrawExpandedSprite(game, 21133 + extraArr, tilerect.Location);
          else
          {
            UI_Helpers.DrawCenteredSprite(game, 7492, tilerect.Center);
            // timeBeforeForAnimation runs from 0 to 4 across each step. Example: value 6 with
            // countBeforeNext % 15 = 9 gives (15 - 9) / 3 = 2, and an offset of 45 + 1 * 45 + 0 -
            // 1 + 2 * 135 = 359.
            int timeBeforeForAnimation = countBeforeNext % TILE_SPEED != 0 ? (TILE_SPEED - countBeforeNext % TILE_SPEED) / PER_TICK : 0;
            int extraOffset = OFFSET_PER_ROW + (DiggingGrid[i, j] - 1) / 3 * OFFSET_PER_ROW + (DiggingGrid[i, j] % 3) - 1 + timeBeforeForAnimation * 3 * OFFSET_PER_ROW;
            UI_Helpers.DrawExpandedSprite(game, 21133 + extraArr + extraOffset, tilerect.Location);
          }

          if (extraArr > 9)
            extraArr = 0;

          // Tapped cells show their distance to the hidden cell, but only between animations.
          if (TappedPoints.Contains(new Point(i, j))
            && countBeforeNext == 0)
            game.DrawStyledString(DiggingGrid[i, j].ToString(), tilerect.Center.ToVector2(),
              TextStyleEnum.OKINAWA_SMALL, TextAlignment.CENTER);
        }
      }

      if (mouseOverPoint.X != -1 && mouseOverPoint.Y != -1)
        UI_Helpers.DrawItemSelectHighlight(game, new Point(drawLoc.X + mouseOverPoint.X * TILE_SIZE + TILE_SIZE / 2, drawLoc.Y + mouseOverPoint.Y * TILE_SIZE + TILE_SIZE / 2), new Point(36));

      // With a controller the spade icon sits beside the selected cell; with the mouse it follows
      // the cursor.
      if (BaseGame.LastUsedController)
        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, SpadeIcon, new Point(drawLoc.X + mouseOverPoint.X * TILE_SIZE + TILE_SIZE / 2 + 14, drawLoc.Y + mouseOverPoint.Y * TILE_SIZE + TILE_SIZE / 2 - 28));
      else
        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, SpadeIcon, BaseGame.mouseInput.MousePosition.Location + new Point(16), 2);

      if (BaseGame.LastUsedController)
        UI_Helpers.DrawControlIndicator(game, "A",
        tapsLeft > 0 ? "Taps Left: " + tapsLeft : "Dig here", new Point(BaseGame.GameWindowWidth - 260, BaseGame.GameWindowHeight - 80), false);
      else
        UI_Helpers.DrawControlIndicator(game, BaseGame.allSprites.GetExpandedSprite(UI_SpecificHelp.GetPrimaryMouseSprite()),
        tapsLeft > 0 ? "Taps Left: " + tapsLeft : "Dig here", new Point(BaseGame.GameWindowWidth - 260, BaseGame.GameWindowHeight - 80));

      if (showingHelpInfo)
        UI_Helpers.DrawWordsInBox(game, TextManager.GiveMeTextFromSingleLineGroup("DiggingHELP"), UIPositionManager.Ledger_TipRect.OnScreenRect,
          TextStyleEnum.OKINAWA_SMALL, GameStatePlayGame.SimpleTileBoxSource, 100);

      // mouseOverHelp is refreshed only in mouse mode; the controller branch draws the indicator
      // without keeping its hover result.
      if (BaseGame.LastUsedController)
      {
        UI_Helpers.DrawControlIndicatorIsMouseOver(game, "", showingHelpInfo ? "Close" : "Help", new Point(BaseGame.GameWindowWidth - 300, BaseGame.GameWindowHeight - 170));
        UI_Helpers.DrawSprite(game, GameStatePlayGame.Counter < 50 ? 8049 : 8050, new Point(BaseGame.GameWindowWidth - 297, BaseGame.GameWindowHeight - 164));
      }
      else
        mouseOverHelp = UI_Helpers.DrawControlIndicatorIsMouseOver(game, "F1", showingHelpInfo ? "Close" : "Help", new Point(BaseGame.GameWindowWidth - 300, BaseGame.GameWindowHeight - 170));
    }

    internal override void ResolutionChange()
    {

    }

  }
}
