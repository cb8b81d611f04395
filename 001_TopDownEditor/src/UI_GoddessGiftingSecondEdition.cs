/*
 * Runs the goddess offering screen: the player places rated items into six slots, one per goddess,
 * and each placement pushes points into that goddess's modifier and into its two neighbours on a
 * six-position wheel. InitForUse loads the rating table from a text file, restores the six slots
 * kept in the save data and replays their points. Update then handles input, and Draw renders the
 * wheel and records which controls the mouse is over; the next Update reads those flags.
 * Confirming copies the modifier values into the save data, takes the items from the inventory and
 * switches to a results view built from each goddess's segment count.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.IO;

namespace TopDownEditor
{
  class UI_GoddessGiftingSecondEdition : UI_Gifting
  {
    /// <summary>
    /// The six slots live in the save data rather than in this object, so placed items survive
    /// closing and reopening the screen. Slot index i is used as the goddess index throughout, and
    /// a UID of -1 marks an empty slot.
    /// </summary>
    private List<Stock> currentOfferings
    {
      get { return GameStatePlayGame.saveData.PlayerData.offeringData.CurrentOfferings; }
    }

    /// <summary>
    /// Result-view entries rebuilt by GenerateResultEffectsList; ConfirmAccept compares their
    /// counts to choose the sound.
    /// </summary>
    List<GoddessEffect> positive = new List<GoddessEffect>();
    List<GoddessEffect> negative = new List<GoddessEffect>();

    /// <summary>
    /// Wheel angle offsets. Update moves endrotation by 60 per goddess step and Draw moves rotation
    /// 3 toward it each frame, so a step animates over 20 frames and lands exactly on the target
    /// because 60 is a multiple of 3.
    /// </summary>
    private int rotation;
    private int endrotation;

    /// <summary>
    /// True from a wheel step until rotation reaches endrotation; while it is set, Draw hides the
    /// item in the bowl.
    /// </summary>
    private bool rotationMove;

    /// <summary>
    /// These flags are written during Draw and read by the following Update, so a click acts on
    /// what was hovered in the previous frame.
    /// </summary>
    private bool mouseOverNext;
    private bool mouseOverPrevious;
    private bool mouseOverConfirm;
    private bool mouseOverCancel;
    private bool mouseOverRemove;
    private bool mouseOverBowl;

    /// <summary>
    /// Switches both Draw and Update to the read-only results view.
    /// </summary>
    private bool showingResults;

    /// <summary>
    /// Index of the goddess modifier under the mouse. Draw resets it to -1 each frame and the
    /// modifiers' Draw calls fill it; only the debug point commands read it.
    /// </summary>
    private int mouseOverGoddess = -1;

    /// <summary>
    /// One modifier per goddess, indexed like the slots.
    /// </summary>
    private List<OfferingModifier> modifiers = new List<OfferingModifier>();

    /// <summary>
    /// Rows of the rating table; row n holds the points for a star rating of n + 1.
    /// </summary>
    private List<OfferingBalance> balance = new List<OfferingBalance>();

    /// <summary>
    /// Non-zero while modifier values are animating. It is set to itemProgressMaxCount when points
    /// change, then held at 1 by Update until every modifier has adjusted; Draw passes the
    /// modifiers itemProgressMaxCount minus this value.
    /// </summary>
    private int adjustingToItemProgress = 0;
    private int itemProgressMaxCount = 60;

    public UI_GoddessGiftingSecondEdition(PlayerEntity parent) : base(parent)
    {

    }

    protected override string InitHelp()
    {
      return "GoddessOfferingHELP";
    }

    public override bool InitForUse()
    {
      LoadRatingBalance();
      interactableObject = _parent.ObjToInteract;
      CurrentGoddess = 1;
      rotation = 0;
      endrotation = 0;

      // A save that already recorded an offering opens straight into the results view.
      if (GameStatePlayGame.saveData.PlayerData.MadeOffering == true)
      {
        showingResults = true;
        GenerateResultEffectsList();
      }
      else if (GameStatePlayGame.saveData.PlayerData.MadeOffering == false && GameStatePlayGame.IsGoddessDay())
      {
        showingResults = false;
      }

      // First use creates six empty slots, so every later index from 0 to 5 is valid.
      if (currentOfferings.Count == 0)
      {
        currentOfferings.Add(new Stock() { UID = -1 });
        currentOfferings.Add(new Stock() { UID = -1 });
        currentOfferings.Add(new Stock() { UID = -1 });
        currentOfferings.Add(new Stock() { UID = -1 });
        currentOfferings.Add(new Stock() { UID = -1 });
        currentOfferings.Add(new Stock() { UID = -1 });
      }

      // Modifiers are rebuilt every time the screen opens, and the points of any offerings still
      // held in the slots are applied to them again.
      modifiers.Clear();
      modifiers.Add(new OfferingModifier());
      modifiers.Add(new OfferingModifier());
      modifiers.Add(new OfferingModifier());
      modifiers.Add(new OfferingModifier());
      modifiers.Add(new OfferingModifier());
      modifiers.Add(new OfferingModifier());
      // The points are summed first, because AdjustValue drops a target that has not finished
      // animating, and neighbouring slots share a modifier.
      int[] heldPoints = new int[6];
      // Neighbours wrap around the wheel: slot 0's left is 5 and slot 5's right is 0. For example,
      // a held item in slot 0 adds its secondaryleft points to heldPoints[5].
      for (int i = 0; i < 6; i++)
      {
        if (currentOfferings[i].UID != -1)
        {
          int primary;
          int secondaryleft;
          int secondaryright;
          GetPointsForRating(currentOfferings[i].StarRating, currentOfferings[i].Count, out primary, out secondaryleft, out secondaryright);
          heldPoints[i] += primary;
          heldPoints[i == 0 ? 5 : i - 1] += secondaryleft;
          heldPoints[i == 5 ? 0 : i + 1] += secondaryright;
          // Starting the animation makes Update block input until the restored values settle.
          adjustingToItemProgress = itemProgressMaxCount;
        }
      }
      for (int i = 0; i < 6; i++)
      {
        modifiers[i].AdjustValue(heldPoints[i]);
      }

      // Opening with nothing targeted still gets an offering-plinth object of its own.
      if (interactableObject == null)
      {
        interactableObject = new InteractableObject() { type = InteractType.OfferingPlinth };
      }

      box.ShowRatings = true;
      // Taken from the player's whole inventory and returned by InitForUse: true if either the
      // boon-like or the jinx-like category has at least one grouped item. It is computed before
      // the item box is set up.
      var result = GameStatePlayGame.player.Inventory.GetGroupedItemsForCategory(FilterForItems.GODDESS_BOON_LIKE_NEWUI).Count > 0 || GameStatePlayGame.player.Inventory.GetGroupedItemsForCategory(FilterForItems.GODDESS_JINX_LIKE_NEWUI).Count > 0;
      box.InitItemBox(UIPositionManager.Gifting_ItemGridSize.OnScreenRect, UIPositionManager.Gifting_ItemGridBorder.OnScreenRect, FilterForItems.GODDESS_FOOD);
      box.SetupFilters(new List<FilterForItems>() { FilterForItems.GODDESS_BOON_LIKE_NEWUI, FilterForItems.GODDESS_JINX_LIKE_NEWUI });

      DrawCharacter = false;

      OverrideControlPrompts = true;
      return result;
    }

    /// <summary>
    /// Reads one comma-separated row per line, the first three fields being primary, left and right
    /// points, in file order, so line one serves 1-star items. If the file is missing the list
    /// stays empty; any later lookup for a 1 to 5 star rating needs at least five rows.
    /// </summary>
    private void LoadRatingBalance()
    {
      balance.Clear();
      string fileName = Path.Combine(BaseGame.DataPath, "OfferingBalance.txt");

      if (File.Exists(fileName))
      {
        using (StreamReader sw = new StreamReader(fileName))
        {
          string line;
          while ((line = sw.ReadLine()) != null)
          {
            string[] split = line.Split(',');
            balance.Add(new OfferingBalance() { primary = UtilityFunctions.ParseInt(split[0]), secondaryleft = UtilityFunctions.ParseInt(split[1]), secondaryright = UtilityFunctions.ParseInt(split[2]) });
          }
        }
      }
    }

    /// <summary>
    /// Clears FlaggedForUse on one matching pickup per slot; empty slots are skipped inside
    /// SetFlagForOffering.
    /// </summary>
    public override void Cleanup()
    {
      base.Cleanup();

      for (int i = 0; i < currentOfferings.Count; i++)
      {
        SetFlagForOffering(currentOfferings[i], false);
      }
    }

    /// <summary>
    /// Checks run in priority order. The help screen, the modifier animation and an active confirm
    /// dialog each return early, so no other input is handled until they are done.
    /// </summary>
    internal override void Update()
    {
      CommonUpdate();

      if (IsOnHelpScreen())
      {
        return;
      }

      // Each frame with the animation running steps every modifier; the counter drops to 0 only on
      // the frame all six report HasAdjusted.
      if (adjustingToItemProgress > 0)
      {
        adjustingToItemProgress = 0;
        for (int i = 0; i < 6; i++)
        {
          modifiers[i].Update();

          if (!modifiers[i].HasAdjusted())
          {
            adjustingToItemProgress = 1;
          }
        }
        return;
      }
      // While the confirm dialog is handling input, the item box stops taking mouse selection.
      if (ConfirmUpdate())
      {
        box.UseMouseSelection = false;
        return;
      }
      box.UseMouseSelection = true;
      if (buttonDownOnUI)
      {
        if (IsExitKeyPressed() || mouseOverCancel && GameStatePlayGame.IsPrimaryMouseButtonClicked())
        {
          Finished = true;
        }
      }

      // In the results view only accept and the exit checks above are live.
      if (showingResults)
      {
        if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT))
        {
          Finished = true;
        }
        return;
      }
      box.Update();

      // Accept, or a click inside the item grid, places the selected item in the top goddess's
      // slot.
      if (box.GetSelectedItem() != -1)
      {
        if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) ||
            (GameStatePlayGame.IsPrimaryMouseButtonClicked() && UIPositionManager.Gifting_ItemGridSize.OnScreenRect.Intersects(BaseGame.mouseInput.MousePosition)))
        {
          SetupModifierEffect(box.GetSelectedItem());
        }
      }

      // T and Y step the box's filter down or up.
      if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.T))
      {
        box.FilterDown();
      }
      if (BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Y))
      {
        box.FilterUp();
      }

      // The discard mapping, a click on the bowl or a click on the remove hint empties the current
      // slot by passing -1.
      if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_DISCARD_NOT_USED) ||
              (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverBowl) || 
              (mouseOverRemove && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
      {
        SetupModifierEffect(-1);
      }

      if (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.Y) ||
          GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_ACTION) ||
          (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverConfirm))
      {
        SoundManager.PlaySound("UITick");
        confirmState = ConfirmState.ACTIVE_USE;
      }

      // Previous goddess: shoulder button, Shift+Tab, or a click on the left wheel arrow when the
      // last input was not a controller. The wheel turns by +60 and the index wraps from 0 to 5.
      if (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.LeftShoulder) ||
          ((BaseGame.IsShiftDown() && BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Tab)) || (!BaseGame.LastUsedController && mouseOverPrevious && GameStatePlayGame.IsPrimaryMouseButtonClicked())))
      {
        rotationMove = true;
        SoundManager.PlaySound("GoddessSwitch");
        endrotation += 60;
        CurrentGoddess--;
        if (CurrentGoddess < 0)
        {
          CurrentGoddess = 5;
        }

        box.RefreshItems();
      }
      // Mirrors the previous-goddess step with -60 and a wrap from 5 to 0, so goddess 5 becomes 0.
      if (BaseGame.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.RightShoulder) ||
          ((!BaseGame.IsShiftDown() && BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Tab)) || (!BaseGame.LastUsedController && mouseOverNext && GameStatePlayGame.IsPrimaryMouseButtonClicked())))
      {
        rotationMove = true;
        SoundManager.PlaySound("GoddessSwitch");
        endrotation -= 60;
        CurrentGoddess++;
        if (CurrentGoddess > 5)
        {
          CurrentGoddess = 0;
        }

        box.RefreshItems();
      }
    }

    /// <summary>
    /// Places the box's selected item, or nothing when newvalue is -1, in the top goddess's slot.
    /// Points are applied as the difference between the new and old contents, so a swap adds only
    /// the change: if the old item gave 3 primary points and the new one gives 6, that modifier
    /// gets +3. Removing an item gives new points of 0 and undoes the old ones.
    /// </summary>
    private void SetupModifierEffect(int newvalue)
    {
      int index = GetCurrentTopGoddess();
      int primary;
      int secondaryleft;
      int secondaryright;
      // The slot's Count holds the filter index saved when the slot was filled, so the old points
      // are computed with the same sign rule as when they were added.
      GetPointsForRating(currentOfferings[index].UID == -1 ? 0 : currentOfferings[index].StarRating, currentOfferings[GetCurrentTopGoddess()].Count, out primary, out secondaryleft, out secondaryright);
      int primarynew;
      int secondaryleftnew;
      int secondaryrightnew;
      GetPointsForRating(newvalue == -1 ? 0 : box.GetCurrentStarRating(), box.filterIdx, out primarynew, out secondaryleftnew, out secondaryrightnew);
      SetupModifierChange(index, primarynew - primary, secondaryleftnew - secondaryleft, secondaryrightnew - secondaryright);

      // The old item's pickup is unflagged before the slot is overwritten, then the new one is
      // flagged; with a UID of -1 either call does nothing.
      SetFlagForOffering(currentOfferings[GetCurrentTopGoddess()], false);
      currentOfferings[GetCurrentTopGoddess()].UID = newvalue;
      currentOfferings[GetCurrentTopGoddess()].StarRating = box.GetCurrentStarRating();
      currentOfferings[GetCurrentTopGoddess()].Count = box.filterIdx;
      SetFlagForOffering(currentOfferings[GetCurrentTopGoddess()], true);
      // Restarts the modifier animation, which blocks input in Update until it settles.
      adjustingToItemProgress = itemProgressMaxCount;
      SoundManager.PlaySound("UITick");
      if (newvalue != -1)
      {
        SoundManager.PlaySound(modifiers[index].GetSFXForValue());
      }

      box.RefreshItems();
    }

    /// <summary>
    /// Flips FlaggedForUse on the first pickup with the same UniqueID and StarRating whose flag
    /// differs, then stops, so one call changes one pickup. Two slots holding the same item and
    /// rating therefore mark two separate pickups. With no match the inventory is left unchanged.
    /// </summary>
    private void SetFlagForOffering(Stock stock, bool flagged)
    {
      if (stock.UID != -1)
      {
        for (int j = 0; j < GameStatePlayGame.player.Inventory.pickups.Count; j++)
        {
          if (GameStatePlayGame.player.Inventory.pickups[j].UniqueID == stock.UID && 
              GameStatePlayGame.player.Inventory.pickups[j].StarRating == stock.StarRating && 
              GameStatePlayGame.player.Inventory.pickups[j].FlaggedForUse != flagged)
          {
            GameStatePlayGame.player.Inventory.pickups[j].FlaggedForUse = flagged;
            return;
          }
        }
      }
    }

    /// <summary>
    /// Star ratings 1 to 5 select balance rows 0 to 4. Any other rating, such as the 0 used for an
    /// empty slot, leaves all three points at 0. An affect of 1 negates them: a row of 5,2,1 at
    /// rating 3 with affect 1 gives -5, -2 and -1.
    /// </summary>
    private void GetPointsForRating(int starRating, int affect, out int primary, out int secondaryleft, out int secondaryright)
    {
      int index = -1;
      primary = 0;
      secondaryleft = 0;
      secondaryright = 0;
      switch (starRating)
      {
        case 1: index = 0; break;
        case 2: index = 1; break;
        case 3: index = 2; break;
        case 4: index = 3; break;
        case 5: index = 4; break;
      }

      if (index != -1)
      {
        primary = balance[index].primary;
        secondaryleft = balance[index].secondaryleft;
        secondaryright = balance[index].secondaryright;
      }

      if (affect == 1)
      {
        primary = -primary;
        secondaryleft = -secondaryleft;
        secondaryright = -secondaryright;
      }
    }

    /// <summary>
    /// Adds the three values to the top goddess and to its wrapped neighbours; with top goddess 5,
    /// the right value goes to modifier 0.
    /// </summary>
    private void SetupModifierChange(int topgoddess, int selectedeffect, int adjacentlefteffect, int adjacentrighteffect)
    {
      modifiers[topgoddess].AdjustValue(selectedeffect);
      modifiers[topgoddess == 0 ? 5 : topgoddess - 1].AdjustValue(adjacentlefteffect);
      modifiers[topgoddess == 5 ? 0 : topgoddess + 1].AdjustValue(adjacentrighteffect);
    }

    /// <summary>
    /// Runs when the confirm dialog is accepted. It marks the offering in the save data, resets the
    /// missed-week count, copies each modifier's CurrentValue into the save's points and removes
    /// the offered items from the inventory.
    /// </summary>
    protected override void ConfirmAccept()
    {
      showingResults = true;
      GameStatePlayGame.saveData.PlayerData.MadeOffering = true;
      GameStatePlayGame.saveData.PlayerData.offeringWeeksMissed = 0;
      if (GameStatePlayGame.player.ObjToInteract != null)
      {
        GameStatePlayGame.player.ObjToInteract.SetGivenOffering();
      }
      for (int i = 0; i < 6; i++)
      {
        GameStatePlayGame.saveData.PlayerData.offeringData.SetPoints(i, modifiers[i].CurrentValue);
      }

      for (int i = 0; i < currentOfferings.Count; i++)
      {
        if (currentOfferings[i].UID != -1)
        {
          currentOfferings[i].TakePickupsFromPlayer();
        }
      }
      // Built after SetPoints, so the segment counts it reads are taken after the new points are
      // stored. A tie between the positive and negative counts plays the unhappy sound.
      GenerateResultEffectsList();
      if (positive.Count > negative.Count)
      {
        SoundManager.PlaySound("OfferingHappy");
      }
      else
      {
        SoundManager.PlaySound("OfferingUnhappy");
      }
    }

    /// <summary>
    /// A segment count n above zero adds entries 1 to n, and one below zero adds -1 down to n; a
    /// count of -4 gives three jinxes and a curse. The effect type cast is 3 for level 4, 0 for
    /// other positives, 2 for level -4 and 1 for other negatives.
    /// </summary>
    private void GenerateResultEffectsList()
    {
      positive.Clear();

      for (int i = 0; i < 6; i++)
      {
        for (int j = 1; j <= GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)i); j++)
        {
          positive.Add(new GoddessEffect() { Text = GetText(j, i), goddessEffect = (GoddessEffectType)(j == 4 ? 3 : 0) });
        }
      }

      negative.Clear();

      for (int i = 0; i < 6; i++)
      {
        for (int j = -1; j >= GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)i); j--)
        {
          negative.Add(new GoddessEffect() { Text = GetText(j, i), goddessEffect = (GoddessEffectType)(j == -4 ? 2 : 1) });
        }
      }
    }

    /// <summary>
    /// Counts filled slots, so four placed items give "4 of 6 Offerings have been made."
    /// </summary>
    protected override string GetTextForConfirm()
    {
      int count = 0;
      for (int i = 0; i < currentOfferings.Count; i++)
      {
        if (currentOfferings[i].UID != -1)
        {
          count++;
        }
      }

      return count + " of 6 Offerings have been made.\nAre you sure you want to proceed?";
    }

    /// <summary>
    /// The debug commands adjust the saved points of the goddess under the mouse, as recorded
    /// during the last Draw.
    /// </summary>
    internal override void DebugAdd()
    {
      if (mouseOverGoddess != -1)
      {
        GameStatePlayGame.saveData.PlayerData.offeringData.ApplyPointToGoddess((Goddess)mouseOverGoddess);
      }
    }
    internal override void DebugSub()
    {
      if (mouseOverGoddess != -1)
      {
        GameStatePlayGame.saveData.PlayerData.offeringData.RemovePointToGoddess((Goddess)mouseOverGoddess);
      }
    }
    /// <summary>
    /// Draws one of three views: help with the rating table, the results view, or the editing
    /// wheel. The wheel branch also advances the rotation animation, so the animation runs in step
    /// with Draw calls rather than Update.
    /// </summary>
    internal override void Draw(BaseGame game)
    {
      Point textPos = new Point(80, 26);

      if (IsOnHelpScreen())
      {
        DrawHelp(game);
        // The table reads balance rows 0 to 4, so the help view needs five loaded rows.
        var b = new UI_TileBox(new Rectangle(280, BaseGame.GameWindowHeight - 200, BaseGame.GameWindowWidth - 560, 190), GameStatePlayGame.SimpleDarkerTileBoxSource);
        b.Draw(game);
        game.DrawStyledString(string.Format("1 Star     {0}pts to selected     {1}pts to left      {2}pts to right", balance[0].primary, balance[0].secondaryleft, balance[0].secondaryright), new Vector2(320, b.Location.Y + 20), TextStyleEnum.BODY_TEXT, TextAlignment.LEFT);
        game.DrawStyledString(string.Format("2 Star     {0}pts to selected     {1}pts to left      {2}pts to right", balance[1].primary, balance[1].secondaryleft, balance[1].secondaryright), new Vector2(320, b.Location.Y + 50), TextStyleEnum.BODY_TEXT, TextAlignment.LEFT);
        game.DrawStyledString(string.Format("3 Star     {0}pts to selected     {1}pts to left      {2}pts to right", balance[2].primary, balance[2].secondaryleft, balance[2].secondaryright), new Vector2(320, b.Location.Y + 80), TextStyleEnum.BODY_TEXT, TextAlignment.LEFT);
        game.DrawStyledString(string.Format("4 Star     {0}pts to selected     {1}pts to left      {2}pts to right", balance[3].primary, balance[3].secondaryleft, balance[3].secondaryright), new Vector2(320, b.Location.Y + 110), TextStyleEnum.BODY_TEXT, TextAlignment.LEFT);
        game.DrawStyledString(string.Format("5 Star     {0}pts to selected     {1}pts to left      {2}pts to right", balance[4].primary, balance[4].secondaryleft, balance[4].secondaryright), new Vector2(320, b.Location.Y + 140), TextStyleEnum.BODY_TEXT, TextAlignment.LEFT);
      }
      else if (showingResults)
      {
        for (int i = 0; i < 6; i++)
        {
          // The results wheel is centred one symbol width left of the screen middle and uses a
          // base angle of 270 instead of the 210 of the editing wheel, with symbols 60 apart.
          Point pos = VectorMath.GetPositionOnCircle(new Vector2(BaseGame.GameWindowWidth / 2 - BaseGame.allSprites.sprites[UIIndex.Goddess_Symbol1].sourceSize.X, UIPositionManager.Goddess_SymbolMiddle.OnScreenPosition.Y), i * 60 + 270 + rotation, UIPositionManager.Goddess_SymbolMiddle.OnScreenRect.Width).ToPoint();
          UI_Helpers.DrawSpriteIsMouseOver(game, UIIndex.Goddess_Symbol1 + i, pos);
          if (currentOfferings[i].UID != -1)
          {
            // The item sprite keeps the same offset from its symbol as the bowl item has from the
            // bowl.
            LootManager.FullItemLookup[currentOfferings[i].UID].DrawInventorySprite(game, (pos + (UIPositionManager.Goddess_BowlItem.OnScreenPosition - UIPositionManager.Goddess_Bowl.OnScreenPosition)));
          }
        }

        // Positive effects list down the left at x 10 and negative ones at x 1000, 70 pixels per
        // row.
        for (int i = 0; i < positive.Count; i++)
        {
          UI_Helpers.DrawSpriteIsMouseOver(game, positive[i].GetSprite(), new Point(10, 10 + (i * 70)));
          game.DrawStyledString(positive[i].Text, new Vector2(10 + textPos.X, 10 + textPos.Y + (i * 70)), TextStyleEnum.BUTTON_TEXT, TextAlignment.LEFT, GlobalFonts.GUIFontSmall);
        }
        for (int i = 0; i < negative.Count; i++)
        {
          UI_Helpers.DrawSpriteIsMouseOver(game, negative[i].GetSprite(), new Point(1000, 10 + (i * 70)));
          game.DrawStyledString(negative[i].Text, new Vector2(1000 + textPos.X, 10 + textPos.Y + (i * 70)), TextStyleEnum.BUTTON_TEXT, TextAlignment.LEFT, GlobalFonts.GUIFontSmall);
        }

        // Warnings appear only from day 7 or in sandbox; missed weeks take precedence over the
        // Goddess Day reminder.
        if (GameStatePlayGame.CURRENT_DAY >= 7 || GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
        {
          if (GameStatePlayGame.saveData.PlayerData.offeringWeeksMissed > 0)
          {
            game.DrawStyledString("The Goddesses are displeased with your lack of offerings", new Vector2(BaseGame.GameWindowWidth / 2, 500), TextStyleEnum.STATUS_WARNING_BAD, TextAlignment.CENTER);
          }
          else if (!GameStatePlayGame.IsGoddessDay())
          {
            UI_Helpers.DrawCenteredMiniBox(game, "Return on Goddess Day for offerings", new Point(BaseGame.GameWindowWidth / 2, 500), false);
          }
        }

        mouseOverCancel = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Goddess_BHint, MappingLookup.UI_CANCEL);
      }
      else
      {
        // Caps how far the bowl symbol is pushed down while the wheel turns: 4 pixels per unit of
        // remaining rotation, at most 240 at the start of a step and 0 once it settles.
        const int endAnimation = 60;
        // All items other than active item.
        {
          UI_Helpers.DrawSprite(game, UIIndex.Goddess_Stone, UIPositionManager.Goddess_Stone.OnScreenPosition);
          UI_Helpers.DrawSprite(game, UIIndex.Goddess_Bowl, UIPositionManager.Goddess_Bowl.OnScreenPosition - new Point(54, 6));
          // Active item
          mouseOverBowl = UI_Helpers.DrawSpriteIsMouseOver(game, UIIndex.Goddess_Symbol1 + GetSymbolCorrection(GetCurrentTopGoddess()), UIPositionManager.Goddess_Bowl.OnScreenPosition + new Point(0, 4 * Math.Min(endAnimation, Math.Abs(rotation - endrotation))));
          if (GameStatePlayGame.DrawDebug)
          {
            game.DrawString(((Goddess)GetCurrentTopGoddess()).ToString(), new Vector2(500, 10), Color.Black);
          }
        }


        // Hover state captured here drives clicks in the next Update; the spotlight sprite
        // switches while the button is held.
        mouseOverPrevious = UI_Helpers.DrawSpriteIsMouseOver(game, UIIndex.Goddess_WheelLeft, UIPositionManager.Goddess_WheelLeft.OnScreenPosition);
        if (mouseOverPrevious)
        {
          UI_Helpers.DrawSpriteIsMouseOver(game, (GameStatePlayGame.IsPrimaryMouseButtonPressed() ? UIIndex.Goddess_WheelLeft_SpotlightActive : UIIndex.Goddess_WheelLeft_Spotlight), UIPositionManager.Goddess_WheelLeft.OnScreenPosition);
        }
        // Controller users see the text sprite, everyone else the arrow.
        if (BaseGame.LastUsedController)
        {
          UI_Helpers.DrawSprite(game, UIIndex.Goddess_WheelLeftText, UIPositionManager.Goddess_WheelLeftText.OnScreenPosition);
        }
        else
        {
          UIPositionManager.Goddess_LeftArrow.Draw(game);
        }

        mouseOverNext = UI_Helpers.DrawSpriteIsMouseOver(game, UIIndex.Goddess_WheelRight, UIPositionManager.Goddess_WheelRight.OnScreenPosition);
        if (mouseOverNext)
        {
          UI_Helpers.DrawSpriteIsMouseOver(game, (GameStatePlayGame.IsPrimaryMouseButtonPressed() ? UIIndex.Goddess_WheelRight_SpotlightActive : UIIndex.Goddess_WheelRight_Spotlight), UIPositionManager.Goddess_WheelRight.OnScreenPosition);
        }
        if (BaseGame.LastUsedController)
        {
          UI_Helpers.DrawSprite(game, UIIndex.Goddess_WheelRightText, UIPositionManager.Goddess_WheelRightText.OnScreenPosition);
        }
        else
        {
          UIPositionManager.Goddess_RightArrow.Draw(game);
        }

        // The bowl item is hidden while the wheel is turning.
        if (rotationMove == false)
        {
          if (currentOfferings[GetCurrentTopGoddess()].UID != -1)
          {
            LootManager.FullItemLookup[currentOfferings[GetCurrentTopGoddess()].UID].DrawInventorySprite(game, UIPositionManager.Goddess_BowlItem.OnScreenPosition);
          }
        }

        mouseOverGoddess = -1;
        for (int i = 0; i < 6; i++)
        {
          // Editing wheel: each goddess index i sits at angle i*60 + 210 + rotation.
          Point pos = VectorMath.GetPositionOnCircle(UIPositionManager.Goddess_SymbolMiddle.OnScreenPosition.ToVector2(), i * 60 + 210 + rotation, UIPositionManager.Goddess_SymbolMiddle.OnScreenRect.Width).ToPoint();

          var seg = GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)i);
          var val = modifiers[i].CurrentValue;
          // The progress passed runs from 0 when a change starts up to itemProgressMaxCount once
          // adjusting is over; each modifier may set mouseOverGoddess through the ref.
          modifiers[i].Draw(game, pos, itemProgressMaxCount - adjustingToItemProgress, i, ref mouseOverGoddess);
          if (GameStatePlayGame.DrawDebug)
          {
            game.DrawString(((Goddess)i).ToString(), pos.ToVector2(), Color.Black);
          }
        }

        UIPositionManager.Goddess_Name.Text = ((Goddess)GetCurrentTopGoddess()).ToString();
        UIPositionManager.Goddess_Name.Draw(game);

        UIPositionManager.Goddess_Description.Text = GoddessOffering.GetGoddessDescription((Goddess)(GetCurrentTopGoddess()));
        UIPositionManager.Goddess_Description.Draw(game);

        // The effect list slides in from the left. x is 10 minus 4 per unit of remaining rotation,
        // capped at 70, so a fresh step starts it at -230; texts appear only once the wheel is at
        // rest.
        int y = 80;
        int x = 10 - (Math.Min(70, Math.Abs(rotation - endrotation)) * 4);
        var show = rotation == endrotation;
        // Positive rows run from level 4 at the top down to level 1, so row i shows GetText(4 -
        // i).
        for (int i = 0; i < 4; i++)
        {
          UI_Helpers.DrawSpriteIsMouseOver(game, GetPositiveSprite(i), new Point(x, y + (i * 70)));
          if (show)
          {
            game.DrawStyledString(GetText(4 - i, GetCurrentTopGoddess()), new Vector2(x + textPos.X, y + textPos.Y + (i * 70)), TextStyleEnum.BUTTON_TEXT, TextAlignment.LEFT, GlobalFonts.GUIFontSmall);
          }
        }
        y = y + 300;
        // Negative rows run from -1 at the top to -4, so row i shows GetText(-i - 1).
        for (int i = 0; i < 4; i++)
        {
          UI_Helpers.DrawSpriteIsMouseOver(game, GetNegativeSprite(i), new Point(x, y + (i * 70)));
          if (show)
          {
            game.DrawStyledString(GetText(-i - 1, GetCurrentTopGoddess()), new Vector2(x + textPos.X, y + textPos.Y + (i * 70)), TextStyleEnum.BUTTON_TEXT, TextAlignment.LEFT, GlobalFonts.GUIFontSmall);
          }
        }

        // Steps rotation by 3 per frame toward the target. When it lands on a full turn both
        // values return to 0; six previous-steps, for example, leave rotation at 360 and reset it
        // to 0.
        if (rotationMove)
        {
          rotation += rotation > endrotation ? -3 : 3;
          if (rotation == endrotation)
          {
            rotationMove = false;
            if (rotation % 360 == 0)
            {
              rotation = 0;
              endrotation = 0;
            }
          }
        }
        if (GameStatePlayGame.DrawDebug)
        {
          BaseGame.DebugStrings.Add(rotation + " -> " + endrotation);
        }
        base.Draw(game);

        UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Goddess_AHint, MappingLookup.UI_ACCEPT);
        mouseOverCancel = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Goddess_BHint, MappingLookup.UI_CANCEL);
        // The remove hint exists only while the slot holds an item, so its hover flag is cleared
        // first.
        mouseOverRemove = false;
        if (currentOfferings[GetCurrentTopGoddess()].UID != -1)
        {
          mouseOverRemove = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Goddess_XHint, MappingLookup.GAME_DISCARD_NOT_USED);
        }
        mouseOverConfirm = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Goddess_YHint, MappingLookup.GAME_ACTION, Microsoft.Xna.Framework.Input.Buttons.Y);
        DrawConfirm(game);
      }

    }

    /// <summary>
    /// Maps a goddess index to its symbol sprite offset, one lower with a wrap: 0 gives 5 and 3
    /// gives 2.
    /// </summary>
    internal static int GetSymbolCorrection(int i)
    {
      if (i == 0)
      {
        return 5;
      }
      return i - 1;
    }

    /// <summary>
    /// Levels 1 to 4 map to three boon texts and the blessing, and -1 to -4 to three jinx texts and
    /// the curse. Any other level returns a placeholder string built from the two values.
    /// </summary>
    private string GetText(int i, int goddess)
    {
      switch (i)
      {
        case 1: return GoddessOffering.GetFirstBoonText((Goddess)goddess);
        case 2: return GoddessOffering.GetSecondBoonText((Goddess)goddess);
        case 3: return GoddessOffering.GetThirdBoonText((Goddess)goddess);
        case 4: return GoddessOffering.GetBlessingText((Goddess)goddess);

        case -1: return GoddessOffering.GetFirstJinxText((Goddess)goddess);
        case -2: return GoddessOffering.GetSecondJinxText((Goddess)goddess);
        case -3: return GoddessOffering.GetThirdJinxText((Goddess)goddess);
        case -4: return GoddessOffering.GetCurseText((Goddess)goddess);
      }
      return i + " " + goddess + " not setup";
    }

    /// <summary>
    /// Picks the sprite ID for negative row i from the top goddess's current amount. Row 3 uses one
    /// ID at -4 or below and another otherwise; rows 0 to 2 use the first when the amount is below
    /// -i and non-zero. With an amount of -2 that holds for rows 0 and 1 but not for row 2.
    /// </summary>
    private int GetNegativeSprite(int i)
    {
      if (i == 3)
      {
        if (modifiers[GetCurrentTopGoddess()].GetCurrentAmount() <= -4)
        {
          return 7551;
        }
        return 7547;
      }
      else
      {
        if (modifiers[GetCurrentTopGoddess()].GetCurrentAmount() < -i && modifiers[GetCurrentTopGoddess()].GetCurrentAmount() != 0)
        {
          return 7552;
        }
        return 7548;
      }
    }

    /// <summary>
    /// Row 0 switches at an amount of 4 or more, and row i from 1 to 3 switches at 4 - i or more.
    /// An amount of 2 therefore meets rows 2 and 3 but not rows 0 and 1.
    /// </summary>
    private int GetPositiveSprite(int i)
    {
      if (i == 0)
      {
        if (modifiers[GetCurrentTopGoddess()].GetCurrentAmount() >= 4)
        {
          return 7549;
        }
        return 7545;
      }
      else
      {
        if (modifiers[GetCurrentTopGoddess()].GetCurrentAmount() >= 4 - i)
        {
          return 7550;
        }
        return 7546;
      }
    }

    /// <summary>
    /// Static, so other code can read which goddess is on top without an instance.
    /// </summary>
    internal static int GetCurrentTopGoddess()
    {
      return CurrentGoddess;
    }

    /// <summary>
    /// Static, so the selection is shared by every instance. InitForUse resets it to 1, and the
    /// wheel steps keep it within 0 to 5.
    /// </summary>
    private static int CurrentGoddess = 1;
  }
}
