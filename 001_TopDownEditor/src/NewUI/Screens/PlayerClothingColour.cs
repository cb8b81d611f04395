/*
 * Lets the player recolour two clothing palette slots and pay a fixed item cost for the change.
 * The flow runs Open → dialogue → OpenSelector → constructor. Update then writes the selector
 * values into the save data every frame, and the player's look is refreshed from it, so the
 * preview follows the selection live. Cancel writes the starting colours back. Accept takes the
 * items, and the colours already written stay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens {
  class PlayerClothingColour : UIElementBase {
    const int COST = 50;

    PaletteSelector colour1;
    PaletteSelector colour2;

    int lastValue1;
    int lastValue2;
    int dandelions;
    int cost;
    BrassDisplay dandelionDisplay;
    UILabel costLabel;
    bool cancelled;

    UI_ControlHint accept;

    /// <summary>
    /// Plays the intro conversation the first time the player meets this sim, and the normal one
    /// after that. The name is marked as known straight away, so later visits take the normal
    /// branch.
    /// </summary>
    public static void Open(ScriptSimBase dandy) {
      UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true);
      root.BlurGameWorld = Blurer.Modes.None;
      
      if(!GameStatePlayGame.player.KnowsInfo(InfoType.NAME, dandy.UniqueID)) {
        new DialogueConversation(root, dandy, DialogueConversation.Modes.CustomGroup,
          "DandyLeonIntro", false, null, 4, false).SetEndAction(OpenSelector);
      } else {
        new DialogueConversation(root, dandy, DialogueConversation.Modes.CustomSingle, 
          "DandyLeonNormal", false, null, 4, false).SetEndAction(OpenSelector);
      }

      GameStatePlayGame.player.AddKnownInfo(dandy as ScriptSim_NPC, InfoType.NAME);
    }

    /// <summary>
    /// Runs when the dialogue ends. Any open roots, including the dialogue's own, are asked to
    /// close before the selector gets a fresh root.
    /// </summary>
    public static void OpenSelector() {
      if(UIManagerBase.Instance.HasCurrentRootOrRootToAdd) UIManagerBase.Instance.RequestCloseAllRoots();
      
      UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true);
      new PlayerClothingColour(root);
    }

    PlayerClothingColour(UIElementBase parent) : base(parent, false) {
      UIElementBase center = new UINineSlice(this, UINineSlice.Types.Message_Generic, new Rectangle(0, 0, 220, 197)).Align(Aligns.Center);
      new ThreeSlice(center, "UI/ThreeSlice", "diary_pinned", new Point(0, 64), center.Offset.Width-32, TextManager.Get("UI_Dandy_Clothing"),
        -3, false, false, TextStyleEnum.DiaryHeading, true, false, new Color(64, 30, 57)).
        Align(Aligns.TopCenter);
      colour1 = new PaletteSelector(center, new Point(0, 80), "Player", "ClothingMain").Align(Aligns.TopCenter) as PaletteSelector;
      // The starting save values become each selector's default. Cost and Cancel both compare
      // against these defaults.
      colour1.SetDefault(GameStatePlayGame.saveData.PlayerData.clothingColor1);
      colour2 = new PaletteSelector(center, new Point(0, 104), "Player", 
        (int)GameStatePlayGame.player.PlayerGender == (int)Gender.Male ? "ClothingSubM" : "ClothingSubF").
        Align(Aligns.TopCenter) as PaletteSelector;
      colour2.SetDefault(GameStatePlayGame.saveData.PlayerData.clothingColor2);

      UISim playerSims = new UISim(center, 0, new Point(0, 32), true, UISim.Types.FullSprite).Align(Aligns.TopCenter) as UISim;
      playerSims.UISprite.Sprite.PaletteSwap = GameStatePlayGame.player.animComponent.PaletteSwap;
      dandelionDisplay = new BrassDisplay(center, new Point(0, 120+24), BrassDisplay.Backdrops.Black, true, true, 64, null, 302).
        Align(Aligns.TopCenter) as BrassDisplay;
      costLabel = new UILabel(center, "UI_Cost", new Point(0, 120+44)).Align(Aligns.TopCenter) as UILabel;

      accept = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Buy", UIManagerBase.Actions.Confirm);
      // Called here while cost is still 0, so the label starts as the no-change text and Buy
      // starts disabled.
      UpdateBuyLabel();
      UIElementBase cancel = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Cancel", UIManagerBase.Actions.Decline);
      cancel.Activated += Cancel;
      accept.Activated += Accept;

      Root.CentralBottomControlHintOffset = -62;

      // Counted once on opening. Later inventory changes are not picked up while the screen is
      // open.
      dandelions = GameStatePlayGame.player.Inventory.GetItemIDCount(302);
    }

    /// <summary>
    /// Restores the colours from the defaults. The cancelled flag stops Update from writing the
    /// selector values over them again before the root closes.
    /// </summary>
    void Cancel() {
      GameStatePlayGame.saveData.PlayerData.clothingColor1 = colour1.DefaultValue;
      GameStatePlayGame.saveData.PlayerData.clothingColor2 = colour2.DefaultValue;

      Manager.RequestCloseRoot();
      cancelled = true;
    }

    void Accept() {
      // Not enough items only shakes the counter, and the screen stays open.
      if(dandelions < cost) { dandelionDisplay.Shake(); return; }

      // The display is given the remaining count directly. The items are then removed one by one,
      // cost times.
      dandelionDisplay.overriddenValue = dandelions - cost;
      for(int i=0; i<cost; i++) GameStatePlayGame.player.Inventory.RemoveOneItemOfID(302);

      Manager.RequestCloseRoot();
    }

    void UpdateBuyLabel() {
      // Buy is enabled only when something changed and the player can afford it.
      accept.Disabled = cost > 0 && dandelions >= cost ? DisabledValues.Undisabled : DisabledValues.Disabled;

      if(cost > 0) costLabel.SetText(TextManager.GetSub("UI_Dandy_Cost", StringCache.Get(cost), StringCache.GetItemTag(302))); else
      costLabel.SetText(TextManager.Get("UI_Dandy_NoChange"));
    }

    protected override void Update() {
      if(!cancelled) {
        GameStatePlayGame.saveData.PlayerData.clothingColor1 = colour1.Value;
        GameStatePlayGame.saveData.PlayerData.clothingColor2 = colour2.Value;
      }
      // Any change costs the same flat amount. Changing one colour gives a count of 1 → 50, and
      // changing both gives 2 → still 50. No change gives 0.
      cost = (colour1.Value != colour1.DefaultValue ? 1 : 0) + (colour2.Value != colour2.DefaultValue ? 1 : 0);
      cost = cost > 0 ? COST : 0;

      // The label is only rebuilt when a selector value differs from the last frame.
      if(lastValue1 != colour1.Value || lastValue2 != colour2.Value) {
        lastValue1 = colour1.Value;
        lastValue2 = colour2.Value;

        UpdateBuyLabel();
      }

      GameStatePlayGame.player.UpdateCustomisations();
    }
  }
}
