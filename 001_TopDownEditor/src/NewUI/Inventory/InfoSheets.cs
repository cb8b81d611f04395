/*
 * Builds an inventory info panel of toggleable sheets and fills it from whichever item is hovered
 * in one or more object grids. Sheet 0 holds the title, description and trait plaques, sheet 1
 * holds a tool experience bar, and sheet 2 holds a scrolling list of rating conditions and
 * proverbs. Each grid's hover change calls SetObject, which picks a sheet by item type, fills the
 * matching labels and then moves the shared title, description and star widgets onto that sheet.
 * An NPC mode, entered through ToggleMode, keeps the NPC sheet showing while SetObject keeps
 * updating the item sheets behind it.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
namespace TopDownEditor.NewUI.Inventory {
  class InfoSheets : UIElementBase {
    /// <summary>
    /// The same tag is used by AddSheet to create the NPC sheet and by ToggleMode to show it, so
    /// both refer to one sheet.
    /// </summary>
    private const string NPC_SHEET_TAG = "NPC";
    public enum Modes {
      ItemDefault,
      NPC
    }
    /// <summary>
    /// Sheets are added in Init in a fixed order (0 basic, 1 tool, 2 proverbs), and the
    /// defaultSheet numbers used in SetObject depend on that order.
    /// </summary>
    public ToggleSheets ToggleSheets { get; private set; }
    public bool ForCombat { get; set; } = false;
    /// <summary>
    /// In ItemDefault mode SetObject switches the visible sheet; in NPC mode it only fetches the
    /// target sheet and leaves the NPC sheet visible.
    /// </summary>
    Modes mode;
    /// <summary>
    /// Index of the item sheet SetObject last chose; ToggleMode returns to it when leaving NPC
    /// mode.
    /// </summary>
    int defaultSheet;
    bool showTraits;
    List<UI_ObjectGrid> grids;
    /// <summary>
    /// Once set, this grid is kept until a later pass finds a grid that reports itself or a parent
    /// as selected.
    /// </summary>
    UI_ObjectGrid currentGrid;
    UILabel basicTitle;
    UILabel basicDescription;
    UILabel basicDescription2;
    StarArc starRating;
    UILabel toolLevel;
    UIElementBase traitsHolder;
    UILabel[] basicTraits;
    UILabel[] proverbInfo;
    UIEmpty proverbBottom;
    UIScrollableBox proverbScroller;
    ThreeSlice experienceBar;
    UIElementBase experienceBack;
    UIElementBase experienceBase;
    /// <summary>
    /// Each constructor moves the panel 2 pixels left of the given offset and passes the grid list,
    /// which may be empty, to Init.
    /// </summary>
    public InfoSheets(UIElementBase parent, Rectangle offset, bool floating, bool showTraits = true) : base(parent, new Rectangle(offset.X - 2, offset.Y, offset.Width, offset.Height), false) {
      Init(offset, new List<UI_ObjectGrid>(), floating, showTraits);
    }
    public InfoSheets(UIElementBase parent, Rectangle offset, UI_ObjectGrid grid, bool floating, bool showTraits = true)
      : base(parent, new Rectangle(offset.X - 2, offset.Y, offset.Width, offset.Height), false) {
      Init(offset, new List<UI_ObjectGrid>() { grid }, floating, showTraits);
    }
    public InfoSheets(UIElementBase parent, Rectangle offset, List<UI_ObjectGrid> grids, bool floating, bool showTraits = true) : base(parent, new Rectangle(offset.X - 2, offset.Y, offset.Width, offset.Height), false) {
      Init(offset, grids, floating, showTraits);
    }
    /// <summary>
    /// The grids are copied into a list owned by this panel, and the hover handlers below are
    /// attached to that copy.
    /// </summary>
    void Init(Rectangle offset, List<UI_ObjectGrid> grids, bool floating, bool showTraits) {
      this.grids = new List<UI_ObjectGrid>();
      this.grids.AddRange(grids);
      this.showTraits = showTraits;
      // The toggle area is the full offset size at the origin; floating panels get a vertical
      // toggle layout and docked ones a horizontal layout.
      ToggleSheets = new ToggleSheets(this, new Rectangle(Point.Zero, offset.Size), floating ? ToggleSheets.Types.Vertical : ToggleSheets.Types.Horizontal);
      if (grids == null) { ToggleSheets.DontBounce = true; }
      UIElementBase sheet = ToggleSheets.AddSheet();
      // Both description labels start at Y 16, and SetObject later moves the second one below the
      // first by its rendered height.
      basicDescription = new UILabel(sheet, "", new Rectangle(0, 16, sheet.Offset.Width, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.Paper, false, true) {
        LineHeight = 18
      };
      basicDescription2 = new UILabel(sheet, "", new Rectangle(0, 16, sheet.Offset.Width, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.Paper, false, true) {
        LineHeight = 18
      };
      starRating = new StarArc(sheet, 0, Point.Zero, StarArc.Layout.Horizontal, 20).Align(Aligns.Center) as StarArc;
      // The title banner is at least 100 pixels wide, otherwise the sheet width minus 24, and sits
      // 21 pixels above the sheet. basicTitle is its child, which is why SetObject moves the
      // banner through basicTitle.Parent.
      UIElementBase title = new ThreeSlice(sheet, "UI/ThreeSlice", "paper_title", new Point(floating ? 2 : -2, -21), Math.Max(100, sheet.Offset.Width - 24), null, 0, false, false, TextStyleEnum.Shadow).Align(Aligns.Center);
      basicTitle = new UILabel(title, "", new Rectangle(0, 2, title.Offset.Width - 4, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.Heading, false, true) {
        TruncateWithEllipsis = true
      }.Align(Aligns.Top) as UILabel;
      // Anchored to the sheet bottom; SetObject hides it when there are no traits to show.
      traitsHolder = new UIEmpty(sheet, new Rectangle(floating ? 2 : 0, -46, sheet.Offset.Width, 0)).Align(Aligns.Bottom);
      if (showTraits) {
        new ThreeSlice(traitsHolder, "UI/ThreeSlice", "paper_border1", new Point(0, -18), sheet.Offset.Width, null, 0, false, false, TextStyleEnum.Shadow).Align(Aligns.Bottom);
        basicTraits = new UILabel[3];
        // Three trait plaques are stacked 17 pixels apart from the bottom, so the third sits at Y
        // 34.
        for (int i = 0; i < 3; i += 1) {
          UIElementBase trait = new ThreeSlice(traitsHolder, "UI/ThreeSlice", "paper_brackets", new Point(0, i * 17), 112, null, 0, false, false, TextStyleEnum.Shadow).Align(Aligns.Bottom);
          basicTraits[i] = new UILabel(trait, "", new Rectangle(0, 0, 128, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.Paper, false, true).Align(Aligns.Center) as UILabel;
        }
      }
      // The tool sheet's experience bar is nested inside its background at X 4 and starts 4 pixels
      // wide; SetObject stretches it by XP progress.
      UIElementBase toolInfo = ToggleSheets.AddSheet();
      experienceBase = new UIEmpty(toolInfo, toolInfo.Offset);
      toolLevel = new UILabel(experienceBase, "", new Point(0, -24 - 18), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.Paper).Align(Aligns.Bottom) as UILabel;
      new ThreeSlice(experienceBase, "UI/ThreeSlice", "paper_border1", new Point(0, -16 - 24), toolInfo.Offset.Width - 2, null, 0, false, false, TextStyleEnum.Shadow).Align(Aligns.Bottom);
      experienceBack = new ThreeSlice(experienceBase, "UI/ThreeSlice", "paper_experience_back", new Point(0, -30), toolInfo.Offset.Width - 18, null, 0, false, false, TextStyleEnum.Shadow).Align(Aligns.Bottom);
      experienceBar = new ThreeSlice(experienceBack, "UI/ThreeSlice", "paper_experience_bar", new Point(4, 0), 4, null, 0, false, false, TextStyleEnum.Shadow);
      new ThreeSlice(experienceBase, "UI/ThreeSlice", "paper_border2", new Point(0, -16), toolInfo.Offset.Width - 2, null, 0, false, false, TextStyleEnum.Shadow).Align(Aligns.Bottom);
      UIElementBase filtered = ToggleSheets.AddSheet(32);
      // The scroller reaches 4 pixels past each side of the sheet (width plus 8) and starts 12
      // pixels down.
      proverbScroller = new UIScrollableBox(filtered, new Rectangle(-4, 12, filtered.Offset.Width + 8, filtered.Offset.Height - 12), UINineSlice.Types.Invisible, true, true, 16, true, ScrollBar.Styles.Paper);
      proverbInfo = new UILabel[7];
      // Rows 0 to 3 show rating conditions with a star icon and rows 4 to 6 show proverbs with a
      // proverb icon. Each icon sits in the label's 14 pixel left margin and is the label's first
      // child, which SetObject tints through children[0].
      for (int i = 0; i < 7; i += 1) {
        proverbInfo[i] = new UILabel(proverbScroller, "", new Rectangle(14, 0, filtered.Offset.Width - 21, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Default, TextStyleEnum.Paper, false, true) { LineHeight = 15, SpaceParagraphs = false };
        new UISprite(proverbInfo[i], "UI/Icons", i < 4 ? "mini_star" : "mini_proverb", new Point(-14, 1));
      }
      // A 1x1 marker that SetObject places below the last row so the scroll content covers every
      // row.
      proverbBottom = new UIEmpty(proverbScroller, new Rectangle(1, 1, 1, 1));
      // Each grid refreshes the panel from its own hovered slot. With no grids there is nothing to
      // describe, so the trait area starts hidden.
      if (grids.Count > 0) {
        foreach (UI_ObjectGrid grid in this.grids) {
          grid.OnChangeHovered += delegate {
            SetObjectGridItem(grid);
          };
        }
      } else {
        traitsHolder.Visible = false;
      }
      if (grids.Count > 0) {
        // Fills the panel once from the first grid so it does not start empty.
        SetObjectGridItem(grids[0]);
      }
    }
    public UIElementBase AddSheet(Modes mode) {
      // The NPC sheet is added with argument 0 under the shared tag, and ToggleMode later shows it
      // by that tag.
      return ToggleSheets.AddSheet(0, NPC_SHEET_TAG);
    }
    /// <summary>
    /// Calling with the current mode returns to ItemDefault and defaultSheet; any other call enters
    /// NPC mode. The hint names the view the next call would open: from ItemDefault,
    /// ToggleMode(NPC) sets the item-info hint and shows the NPC sheet, and a second
    /// ToggleMode(NPC) sets the NPC-info hint and returns to the item sheet.
    /// </summary>
    public void ToggleMode(Modes mode, UI_ControlHint controlHint) {
      if (this.mode == mode) {
        switch (this.mode) {
          case Modes.NPC:
            controlHint.SetText(TextManager.Get("UI_NPCInfo"));
            break;
        }
        this.mode = Modes.ItemDefault;
        ToggleSheets.SetSheet(defaultSheet);
      } else {
        controlHint.SetText(TextManager.Get("UI_ItemInfo"));
        this.mode = Modes.NPC;
        ToggleSheets.SetSheet(NPC_SHEET_TAG);
      }
    }
    public void SetObjectGridItem(UI_ObjectGrid grid) {
      // A null grid or an empty hovered slot yields null, which clears the panel.
      SetObject(grid?.Hovered?.PickupableObject);
    }
    public void SetObject(PickupableObject pickupable) {
      PickupableObject item = pickupable;
      // Undoes what earlier calls or Set may have changed, so each item starts from the same
      // hidden, left-aligned state.
      basicDescription.SpaceParagraphs = true;
      traitsHolder.Visible = true;
      bool success = false;
      bool shouldSetTitle = true;
      basicDescription2.Visible = false;
      basicDescription2.TextHAlignment = UILabel.TextHAlignments.Left;
      basicDescription2.Align(Aligns.Left);
      starRating.Visible = false;
      experienceBase.Visible = false;
      // On null the text is cleared but the visible sheet and widget parents stay as they were.
      if (item == null) {
        basicTitle.SetText("", false);
        basicDescription.SetText("", false);
        basicDescription2.SetText("", false);
        if (showTraits) {
          for (int i = 0; i < 3; i += 1) {
            basicTraits[i].SetText("", false);
          }
        }
      } else if (item.instancePickupType == PickupType.PROVERB) {
        basicTitle.SetText(item.DisplayName, false);
        basicDescription.SetText("", false);
        basicDescription2.SetText("", false);
        if (showTraits) {
          for (int i = 0; i < 3; i += 1) {
            basicTraits[i].SetText("", false);
          }
        }
      } else {
        // Receives the sheet chosen by the branches below; the shared widgets are moved onto it at
        // the end.
        UIElementBase newParent = null;
        // The first grid fills an empty currentGrid, and any later grid that is selected replaces
        // it. With grids A and B and nothing selected, A is kept; if B is selected, B wins.
        foreach (UI_ObjectGrid grid in grids) {
          if (currentGrid == null || grid.IsSelfOrParentSelected) {
            currentGrid = grid;
          }
        }
        if (currentGrid?.FilteredProverbs == true) {
          defaultSheet = 2;
          // In NPC mode the proverb sheet is only fetched, so its content updates without being
          // shown.
          if (mode == Modes.ItemDefault) {
            newParent = ToggleSheets.SetSheet(defaultSheet);
          } else {
            newParent = ToggleSheets.GetSheet(defaultSheet);
          }
          // Resets the scroll to the top for each new item.
          proverbScroller.Content.SetScroll(Vector2.Zero, true);
          ProverbSet proverb = LootManager.ItemProverbs[item.UniqueID];
          ItemRatingConditions ratingConditions = ItemRatingManager.GetConditionsForItem(item.UniqueID);
          // Counts how many of the four rating conditions exist; rows 0 to count-1 are then shown.
          int heightSheet = 0;
          RatingInfo ratingInfo = GameStatePlayGame.saveData.PlayerData.GetItemRatingInfo(item.UniqueID);
          for (int i = 0; i < 7; i += 1) {
            switch (i) {
              case 0:
                if (ratingConditions == null || ratingConditions.firstCondition == null) {
                  proverbInfo[i].SetText("", false);
                } else {
                  heightSheet += 1;
                  proverbInfo[i].SetText(ratingConditions.firstCondition.GetTextForCondition());
                }
                break;
              case 1:
                if (ratingConditions == null || ratingConditions.secondCondition == null) {
                  proverbInfo[i].SetText("", false);
                } else {
                  heightSheet += 1;
                  proverbInfo[i].SetText(ratingConditions.secondCondition.GetTextForCondition());
                }
                break;
              case 2:
                if (ratingConditions == null || ratingConditions.thirdCondition == null) {
                  proverbInfo[i].SetText("", false);
                } else {
                  heightSheet += 1;
                  proverbInfo[i].SetText(ratingConditions.thirdCondition.GetTextForCondition());
                }
                break;
              case 3:
                if (ratingConditions == null || ratingConditions.fourthCondition == null) {
                  proverbInfo[i].SetText("", false);
                } else {
                  heightSheet += 1;
                  proverbInfo[i].SetText(ratingConditions.fourthCondition.GetTextForCondition());
                }
                break;
              case 4:
                proverbInfo[i].SetText(LootManager.FullItemLookup[proverb.LocationProverb1].DisplayDescription, false);
                break;
              case 5:
                if (proverb.LocationProverb2 == -1) {
                  proverbInfo[i].SetText("", false);
                } else {
                  proverbInfo[i].SetText(LootManager.FullItemLookup[proverb.LocationProverb2].DisplayDescription, false);
                }
                break;
              case 6:
                if (proverb.UseProverb == -1) {
                  proverbInfo[i].SetText("", false);
                } else {
                  proverbInfo[i].SetText(LootManager.FullItemLookup[proverb.UseProverb].DisplayDescription, false);
                }
                break;
            }
          }
          // Rows stack by the larger of line height and rendered height, with an 8 pixel gap
          // before each proverb row. With four conditions and 15 pixel rows, rows 0 to 3 sit at 0,
          // 15, 30 and 45, and rows 4 to 6 at 68, 91 and 114. The bottom marker then goes to 129
          // plus 16, which is 145. With no conditions, rows 0 to 3 are skipped and row 4 starts at
          // 0 with no gap.
          int proverbOffset = 0;
          for (int i = 0; i < 7; i++) {
            if (i < 4) {
              proverbInfo[i].Visible = (i < heightSheet);
            }
            if (i >= 4 || heightSheet != 0) {
              if (i > ((heightSheet == 0) ? 4 : 3)) {
                proverbOffset += 8;
              }
              proverbInfo[i].Offset.Y = proverbOffset;
              proverbOffset += Math.Max(proverbInfo[i].LineHeight, proverbInfo[i].RenderedHeight);
            }
          }
          proverbBottom.Offset.Y = proverbOffset + 16;
          bool showHide = false;
          // Runs after layout, so unknown rows are blanked but keep the space their text took.
          // Conditions use ratingInfo.KnowsRatingInfo with a 1-based index (j + 1). Unknown rows
          // get a half-transparent black icon, and proverb slots stored as -1 get a fully
          // transparent icon.
          for (int j = 0; j < 7; j++) {
            bool known;
            if (j >= 4) {
              switch (j) {
                case 5:
                  known = proverb.HasLocationProverb2();
                  break;
                case 4:
                  known = proverb.HasLocationProverb1();
                  break;
                default:
                  known = proverb.HasUseProverb();
                  break;
              }
            } else {
              known = ratingInfo != null && ratingInfo.KnowsRatingInfo(j + 1);
            }
            bool isKnown = known;
            if (!isKnown) {
              proverbInfo[j].SetText("", false);
            }
            if ((j == 5 && proverb.LocationProverb2 == -1) || (j == 6 && proverb.UseProverb == -1)) {
              ((proverbInfo[j].children[0] as UISprite)).SetColor(Color.Transparent);
            } else {
              ((proverbInfo[j].children[0] as UISprite)).SetColor(isKnown ? Color.White : Color.Lerp(Color.Transparent, Color.Black, 0.5f));
            }
            if (isKnown) {
              showHide = true;
            }
          }
          // If nothing in the list is known, the item title is left blank.
          if (!showHide) {
            shouldSetTitle = false;
          }
          success = true;
        } else {
          // Containers, tools and weapons use sheet 1; books use sheet 0. Any other type leaves
          // success false and falls through to the trait path below.
          switch (item.instancePickupType) {
            case PickupType.CONTAINER:
            case PickupType.TOOLS:
            case PickupType.WEAPON:
              defaultSheet = 1;
              if (mode == Modes.ItemDefault) {
                newParent = ToggleSheets.SetSheet(defaultSheet);
              } else {
                newParent = ToggleSheets.GetSheet(defaultSheet);
              }
              if (item.CanGainXP) {
                ToolLevel toolLevel = item.GetToolLevel();
                int level = toolLevel.Level;
                float currentXP = toolLevel.CurrentXP;
                float xpToNextLevel = toolLevel.GetXPToNextLevel();
                experienceBase.Visible = true;
                // The bar fills the background's width minus 8 by the XP fraction, with a floor of
                // 4. With a 108 pixel background and 30 of 120 XP, the bar is 25 pixels wide.
                experienceBar.Offset.Width = (int)Math.Max(4f, (experienceBar.Parent.Offset.Width - 8) * (currentXP / xpToNextLevel));
                this.toolLevel.SetText(toolLevel.GetItemLevelName(), false);
              }
              // Bottle contents go in the centered second description, and the star arc is shown
              // only when the contents have a rating.
              if (item.bottle != null) {
                if (item.bottle.contents == BottleContent.CREATURE && item.bottle.creatureContent != null) {
                  basicDescription2.SetText(TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_Inventory_BottleContains", item.bottle.creatureContent.DisplayName, null), false);
                } else {
                  // The text group key is built from the content enum name.
                  basicDescription2.SetText(TextManager.GiveMeTextFromSingleLineGroup("BottleContentContains" + item.bottle.contents.ToString(), null, true, ""), false);
                }
                basicDescription2.Visible = true;
                basicDescription2.TextHAlignment = UILabel.TextHAlignments.Center;
                basicDescription2.Align(Aligns.Center);
                if (item.bottle.DoesContentHaveStarRating()) {
                  starRating.SetStars(item.bottle.StarRating);
                  starRating.Visible = true;
                }
              }
              success = true;
              break;
            case PickupType.BOOK_LORE_FOR_NEWUI_INVENTORY:
            case PickupType.BOOK_USEFUL_FOR_NEWUI_INVENTORY:
            case PickupType.BOOK_NONSENSE_FOR_NEWUI_INVENTORY:
              defaultSheet = 0;
              if (mode == Modes.ItemDefault) {
                newParent = ToggleSheets.SetSheet(defaultSheet);
              } else {
                newParent = ToggleSheets.GetSheet(defaultSheet);
              }
              success = true;
              break;
          }
        }
        // Unhandled types use sheet 0 with traits. Recipes take their traits from the recipe
        // result id, shown as a red banner if the recipe is missing. Insects use id -1.
        if (!success) {
          defaultSheet = 0;
          if (mode == Modes.ItemDefault) {
            newParent = ToggleSheets.SetSheet(defaultSheet);
          } else {
            newParent = ToggleSheets.GetSheet(defaultSheet);
          }
          int id = item.UniqueID;
          if (item.typeOfPickup == PickupType.RECIPE) {
            if (RecipeManager.FindRecipe(item.Name) != null) {
              id = RecipeManager.FindRecipe(item.Name).result;
            } else {
              BaseGame.AddBanner("Not found recipe for item " + item.Name, Color.Red);
            }
          } else if (item.instancePickupType == PickupType.INSECT_FOR_NEWUI_INVENTORY) {
            id = -1;
          }
          if (showTraits) {
            ItemTraitDetails traitInfoForItem = ItemTraitManager.GetTraitInfoForItem(id);
            for (int i = 0; i < 3; i += 1) {
              // Slots beyond the trait count are empty. Trait names show only if the item has its
              // use proverb, otherwise UNKNOWN. Made food whose recipe the player has not created,
              // and uncreated recipes, are forced to UNKNOWN.
              string traitName = traitInfoForItem != null && i < traitInfoForItem.itemTraits.Count ? (item.HasUseProverb() ? StringCache.GetTraitTag((int)traitInfoForItem.itemTraits[i]) : LabelHelper.UNKNOWN) : "";
              if (item.IsMadeFood && !GameStatePlayGame.saveData.PlayerData.HasCreatedRecipe(item.UniqueID)) {
                traitName = LabelHelper.UNKNOWN;
              } else if (item.typeOfPickup == PickupType.RECIPE && !GameStatePlayGame.saveData.PlayerData.HasCreatedRecipe(id)) {
                traitName = LabelHelper.UNKNOWN;
              }
              basicTraits[i].SetText(traitName, false);
            }
            // Hides the plaques when there is no trait info or the list is empty.
            if (traitInfoForItem == null || traitInfoForItem.itemTraits?.Count == 0) {
              traitsHolder.Visible = false;
            }
          }
        }
        basicTitle.SetText(shouldSetTitle ? item.DisplayName : "", false);
        // Description choice, first match wins: combat text, then blank for filtered proverbs,
        // then blank for insects, then a book excerpt, then the item's own description.
        if (ForCombat || currentGrid?.Inventory?.Configuration == UIInventory.Configurations.Combat) {
          basicDescription.SetText(item.GetCombatItemDescription(), false);
        } else if (currentGrid?.FilteredProverbs == true) {
          basicDescription.SetText("", false);
        } else if (item.instancePickupType == PickupType.INSECT_FOR_NEWUI_INVENTORY) {
          basicDescription.SetText("", false);
        } else if (item.instancePickupType == PickupType.BOOK_LORE_FOR_NEWUI_INVENTORY || item.instancePickupType == PickupType.BOOK_NONSENSE_FOR_NEWUI_INVENTORY || item.instancePickupType == PickupType.BOOK_USEFUL_FOR_NEWUI_INVENTORY) {
          // Uses the first non-empty paragraph. The leading quote counts toward the 100 character
          // limit, so a 150 character paragraph keeps 99 of its characters before "...", then a
          // closing quote and the read-more line are added.
          foreach (string descriptionFromIndex in BookManager.Books[item.UniqueID].Paragraphs) {
            if (descriptionFromIndex.Length > 0) {
              string excerpt = "\"" + descriptionFromIndex;
              if (excerpt.Length > 100) {
                excerpt = excerpt.Substring(0, 100) + "...";
              }
              excerpt = excerpt + "\"\n" + TextManager.Get("UI_Inventory_ReadMore");
              basicDescription.SetText(excerpt, false);
              break;
            }
          }
          // Book traits are never filled, so the plaques are hidden.
          traitsHolder.Visible = false;
        } else {
          basicDescription.SetText(item.DisplayDescription, false);
        }
        // The second description sits 8 pixels under the first and the stars 8 under that. A first
        // description at Y 16 that renders 54 pixels tall puts the second at Y 78.
        this.basicDescription2.Offset.Y = this.basicDescription.Offset.Y + this.basicDescription.RenderedHeight + 8;
        this.starRating.Offset.Y = this.basicDescription2.Offset.Y + this.basicDescription2.RenderedHeight + 8;
        // Moves the shared widgets onto the sheet chosen above so they appear on whichever sheet
        // is current.
        basicTitle.Parent.SetParent(newParent, false);
        basicDescription.SetParent(newParent, false);
        basicDescription2.SetParent(newParent, false);
        starRating.SetParent(newParent, false);
      }
    }
    /// <summary>
    /// Shows free text without an item and replaces null with empty strings. It turns off paragraph
    /// spacing, which SetObject turns back on, and changes neither the sheet nor widget parents.
    /// </summary>
    public void Set(string title, string description) {
      if (title == null) {
        title = "";
      }
      if (description == null) {
        description = "";
      }
      basicTitle.SetText(title, false);
      basicDescription.SetText(description, false);
      basicDescription.SpaceParagraphs = false;
      basicTitle.Visible = true;
      basicDescription.Visible = true;
      experienceBase.Visible = false;
    }
  }
}
