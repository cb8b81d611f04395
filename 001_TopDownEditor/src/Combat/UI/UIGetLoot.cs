/*
 * Builds the loot bag window shown after a combat room, for viewing every item collected in the
 * run, or for a given list of non-combat items. Init lays out the bag and fills a shared static
 * list with the items to show. After combat it also awards weapon experience, brass and arrows,
 * and records the loot on the combat. The list feeds an object grid and is then cleared. Update
 * credits the battle brass and keeps the continue hint locked until the experience bars finish and
 * 60 frames pass; the hint then runs Finish, or JustClose in the all-loot view.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Overlays;

namespace TopDownEditor.Combat.UI {
  internal class UIGetLoot : UIElementBase {
    private const string SpriteGroup = "Combat/UI/Loot";

    public const string TAG = "UIGetLoot";

    private Combat combat;
    private UIElementBase panel;
    private UI_ControlHint controlHint;
    private WeaponExperience experienceA;
    private WeaponExperience experienceB;
    private bool allLoot = false;
    private int battleBrass = 0;

    /// <summary>
    /// With justAllLoot true, the window only displays the combat's accumulated LootItems and
    /// awards nothing.
    /// </summary>
    public UIGetLoot(UIRoot root, Combat combat, bool justAllLoot = false) : base(root, new Rectangle(0, 0, 0, 0), false) {
      Init(combat, justAllLoot, "UI_Continue", null);
    }
    /// <summary>
    /// Leaves combat null, so Update shifts the panel up by 40 more and Finish closes the root
    /// instead of choosing a room.
    /// </summary>
    public UIGetLoot(UIRoot root, List<PickupableObject> nonCombatItems, string closeText) : base(root, new Rectangle(0, 0, 0, 0), false) {
      Init(null, false, closeText, nonCombatItems);
    }
    private void Init(Combat combat, bool allLoot, string closeText, List<PickupableObject> nonCombatItems) {
      Root.Tag = TAG;

      // The big layout uses a 4-row grid with an info sheet; offset 96 stretches the bag, e.g. the
      // back becomes 246 high at y 96 and bag_bottom moves to y 218.
      var big = allLoot || nonCombatItems != null;
      this.combat = combat;
      var offset = big ? 96 : 0;
      this.allLoot = allLoot;

      //Main
      panel = new UIEmpty(Root, new Rectangle(0, 0, 0, 360)).Align(Aligns.Center);
      new UINineSlice(panel, UINineSlice.Types.Bag_Back, new Rectangle(0, (48 + offset / 2), 197, (150 + offset))).Align(Aligns.Center);
      new UISprite(panel, SpriteGroup, "bag_top", new Point(0, 0)).Align(Aligns.Center);
      new UISprite(panel, SpriteGroup, "bag_bottom", new Point(0, 122 + offset)).Align(Aligns.Center);

      if (!allLoot && combat != null) {
        var brass = BrassDisplay.CreateTopMiddle(Root);
        brass.LockColorToWhite = true;
      }

      SoundManager.Play("Combat_LootStart");
      var arrows = 0;
      battleBrass = 0;
      if (nonCombatItems != null) {
        tempLoot.AddRange(nonCombatItems);
      } else if (allLoot) {
        // Merges entries sharing UniqueID and StarRating by adding Count to each matching tempLoot
        // entry; an unmatched entry is added as a new object with Count 1.
        foreach (var a in combat.LootItems) {
          var add = false;
          foreach (var loot in tempLoot) {
            if (loot.UniqueID == a.UniqueID && loot.StarRating == a.StarRating) {
              loot.Count += a.Count;
              add = true;
            }
          }
          if (!add) tempLoot.Add(new PickupableObject((ItemLookup)a.UniqueID) { StarRating = a.StarRating, Count = 1 });
        }
      } else {

        //Weapon A
        experienceA = new WeaponExperience(panel, new Point(-28, 150), combat.UI.WeaponToggle.WeaponA.UniqueID > 0 ? combat.UI.WeaponToggle.WeaponA : combat.UI.WeaponToggle.WeaponB).Align(Aligns.Center) as WeaponExperience;
        // experienceB exists only when the master bow entry is found, and each arrow hit of a
        // defeated opponent adds 1 bow experience.
        var bowPickupableObject = LootManager.GetMasterItemEntryFromUID(ItemLookup.Bow);
        if (bowPickupableObject != null) {
          experienceB = new WeaponExperience(panel, new Point(28, 150), bowPickupableObject).Align(Aligns.Center) as WeaponExperience;
        }
        foreach (var a in combat.OpponentsDefeated) {
          if (experienceA != null) experienceA.AddEnemyDefeated(combat, a.Key, a.Value);
          if (bowPickupableObject != null) {
            for (var i = 0; i < a.Key.ArrowHits; i++) {
              experienceB.AddExperience(1);
            }
          }
        }
        var brass = 0;

        //Add loot
        if (combat.Mode == Combat.Modes.Normal) {
          foreach (var a in combat.OpponentsDefeated) {
            foreach (var loot in a.Key.Loot) {
              ApplyLoot(loot, tempLoot, ref brass, ref arrows);
            }
          }
        }
        //Add location drops
        if (combat.CurrentRoom.BonusDrops != null) foreach (var loot in combat.CurrentRoom.BonusDrops) {
          ApplyLoot(loot, tempLoot, ref brass, ref arrows);
        }

        // The combat's LootMoney grows now, but the player's brass changes only in Update at frame
        // 60.
        combat.LootMoney += brass;
        battleBrass += brass;

        foreach (var item in tempLoot) {
          combat.LootItems.Add(item);
        }
        var soundDone = false;
        // Arrow drops give at most one arrow; the per-room arrow buff adds one more, e.g. 3
        // dropped arrows plus the buff give 2 and the plural label.
        arrows = Math.Min(arrows, 1);
        var arrowSurge = CombatBuffManager.GetBuff<CombatBuffGainArrowsPerRoom>(combat.Player);
        if (arrowSurge != null) {
          arrows++;
        }
        if (arrows > 0) {
          // No cap is applied here; the label just appends the max text once Arrows reaches
          // MaxArrows.
          combat.Player.Arrows += arrows;
          if (arrows == 1) {
            new UILabel(panel, TextManager.Get("UI_Combat_OneArrow") + (combat.Player.Arrows >= combat.Player.MaxArrows ? TextManager.Get("UI_Combat_ArrowsMax") : ""), new Point(0, 116), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Speed, TextStyleEnum.UIDefault).Align(Aligns.TopCenter).AnimateIn(UIElementBase.AnimationTypes.Pop, 2, 1, 15);
          } else if (arrows > 1) {
            new UILabel(panel, TextManager.GetSub("UI_Combat_Arrows", arrows.ToString()) + (combat.Player.Arrows >= combat.Player.MaxArrows ? TextManager.Get("UI_Combat_ArrowsMax") : ""), new Point(0, 116), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Speed, TextStyleEnum.UIDefault).Align(Aligns.TopCenter).AnimateIn(UIElementBase.AnimationTypes.Pop, 2, 1, 15);
          }
          SoundManager.Play("PickUp", 1, 0, 15);
          // Tells the scavenge sound below to pass 0.1f instead of 0 when the arrow sound already
          // played.
          soundDone = true;
        }

        //Scavenge skill
        if (GameStatePlayGame.player.HasSkill(SkillID.Scavenge)) {
          // One chance in three.
          if (BaseGame.randgenerator.Next(3) == 0) {
            combat.Player.Arrows += 1;
            new UILabel(panel, TextManager.Get("UI_Combat_ScavengeArrow") + (combat.Player.Arrows >= combat.Player.MaxArrows ? TextManager.Get("UI_Combat_ArrowsMax") : ""), new Point(0, 132), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Speed, TextStyleEnum.UIDefault).Align(Aligns.TopCenter).AnimateIn(UIElementBase.AnimationTypes.Pop, 2, 1, 30);
            SoundManager.Play("PickUp", 1, (soundDone ? 0.1f : 0), 30);
          }
        }

      }
      // In the all-loot view these items were already added to the inventory after their own
      // rooms, so only new loot is added.
      if (!allLoot) {
        foreach (var item in tempLoot) {
          GameStatePlayGame.player.Inventory.Add(item);
        }
      }

      //Loot!
      var lootPanel = new UIEmpty(panel, new Rectangle((big ? -4 : 4), (big ? 120 : 112) + 96, 168, 40 * (big ? 4 : 2))).Align(Aligns.TopCenter);
      var grid = new UI_ObjectGrid(lootPanel, Point.Zero, new Point(4, big ? 4 : 2), UIPickupableObject.Features.None, null, tempLoot);
      if (big) {
        var infoSheet = new NewUI.Inventory.InfoSheets(panel, new Rectangle(164, (big ? 112 : 66), 128, (big ? 180 : 96)), grid, false, false).Align(Aligns.Center) as NewUI.Inventory.InfoSheets;
        panel.SendChildToBack(infoSheet);
      } else {
        grid.AddTooltipForCurrentItems();
      }

      // tempLoot is static, so clearing it keeps these items out of the next window's Init.
      tempLoot.Clear();

      //Buttons
      Root.CentralBottomControlHintOffset = combat == null ? -32 : -54;

      if (!allLoot) {
        // The view-all-loot hint appears only after combat rooms past the first; the non-combat
        // path never gets it.
        if (combat == null || combat.CurrentRoomNumber > 1) {
          if (nonCombatItems == null) {
            var controlHint = new UI_ControlHint(Root, allLoot ? UIRoot.Corners.BottomRight : UIRoot.Corners.BottomLeft, "UI_Combat_ViewAllLoot", UIManagerBase.Actions.Action3);
            controlHint.Activated += new Action(Ending.ViewLoot);
          }
        }
      }
      // Assigns the field, unlike the local of the same name above, because Update locks and
      // unlocks this hint.
      this.controlHint = new UI_ControlHint(Root, allLoot ? UIRoot.Corners.BottomRight : UIRoot.Corners.BottomLeft, allLoot ? "UI_Close" : closeText, UIManagerBase.Actions.Action2, null, true);
      if (allLoot) {
        // done regardless of combat OR non-combat
        this.controlHint.Activated += new Action(JustClose);
      } else {
        this.controlHint.Activated += new Action(Finish);
      }
    }

    /// <summary>
    /// Arrow special drops add to arrows and brass adds to the brass count, each returning early;
    /// any other item type adds Quantity separate pickups with the drop's star rating.
    /// </summary>
    private void ApplyLoot(CombatLootDrop loot, List<PickupableObject> tempLoot, ref int brassCount, ref int arrows) {
      if (loot.SpecialDropType != null) {
        switch (loot.SpecialDropType) {
          case CombatSpecialDropType.Arrow:
            arrows += loot.Quantity;
            return;
        }
      }
      if (loot.ItemType == ItemLookup.Brass) {
        brassCount += loot.Quantity;
        return;
      }


      if (loot.ItemType != null) {
        for (var i = 0; i < loot.Quantity; i++) {
          var pickup = new PickupableObject(loot.ItemType.Value) {
            StarRating = loot.StarRating.Value
          };
          tempLoot.Add(pickup);
        }
      }
    }

    /// <summary>
    /// Shared by every instance and by both constructors' paths.
    /// </summary>
    static List<PickupableObject> tempLoot = new List<PickupableObject>(8);

    protected override void Update() {

      // Runs when the root's frame count equals 60, the same moment the hint can unlock.
      if (Root.Frames == 60) {
        GameStatePlayGame.player.ChangeBrass(battleBrass);
      }

      // A null experience bar gives null, not false, so a missing bow bar does not keep the hint
      // locked.
      if (!allLoot && (experienceA?.Finished == false || experienceB?.Finished == false || Root.Frames < 60)) {
        controlHint.Disabled = DisabledValues.Locked;

      } else {
        controlHint.Disabled = DisabledValues.Active;
      }
      // Set every frame, so the panel holds this height regardless of its alignment.
      panel.Offset.Y = allLoot ? -100 : -80;
      if (combat == null) panel.Offset.Y -= 40;
    }
    private void CloseWindow() {
      Manager.RequestCloseRoot();
    }
    private void JustClose() {
      UIManagerBase.Instance.RequestCloseRoot();
    }
    /// <summary>
    /// In a tutorial, forces all UI closed, reopens the overlay and hotbar, then advances the
    /// tutorial instead of selecting a room.
    /// </summary>
    private void Finish() {
      SoundManager.PlaySound("Combat_LootEnd", 1);
      if (combat?.Tutorial != null) {
        UIManagerBase.Instance.ForceClose();
        MainOverlay.Open();
        PCHotbar.Open();
        combat.Tutorial.Next();
      } else {
        if (combat != null) {
          combat.SelectNextRoom();
        } else {
          Manager.RequestCloseRoot();
        }
      }
    }
  }
}
