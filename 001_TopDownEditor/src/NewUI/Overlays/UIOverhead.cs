/*
 * Draws a world-space overlay above one sim, or above the player when constructed with a null sim,
 * showing its name, a typewriter speech box, up to three status or trait icons, and an item holder
 * with carried items, a number or a pet. Update re-reads the owner's position each frame and eases
 * each part's offset toward a target, so parts slide rather than jump when others appear or
 * vanish. Dialogue and the item holder work as keep-alives: SetDialogue and SetItem set a counter
 * to 2, DrawUnique lowers it, and Update hides the part once it reaches 0, so callers must refresh
 * them every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using TopDownEditor.Combat;
using TopDownEditor.NewUI.Screens;
using static MonoProtoFramework.BaseGame;

namespace TopDownEditor.NewUI.Overlays
{
  public class UIOverhead : UIElementBase
  {
    /// <summary>
    /// Update frames that trait icons stay up before SetIcon takes the icon back; the count only
    /// runs down while no root screen is current or queued.
    /// </summary>
    private const int TRAIT_FRAMES = 240;
    private const string SG = "UI/NPCOverlay";
    private const string SGTrait  = "UI/NPCOverlay/TraitIcons";

    /// <summary>
    /// Scratch list shared by every instance: the Stock and PickupableObject overloads fill it with
    /// ids, pass it on, then empty it.
    /// </summary>
    private static List<int> tempItemIds = new List<int>();
    public int LastFrameActive;
    private UILabel name;
    private UILabel dialogue;
    private UISprite icon;
    private UISprite icon2;
    private UISprite icon3;
    /// <summary>
    /// Offsets below are eased a quarter of the way toward their target on each Update.
    /// </summary>
    private Vector2 iconOffset;
    private Vector2 itemOffset;
    private Vector2 dialogueOffset;
    private ScriptSimBase sim;
    private BuffEffect buff;
    /// <summary>
    /// While above zero, SetIcon is skipped so the trait icons set by SetTraitIcons stay on screen.
    /// </summary>
    private int traitIconTimer;
    private UISprite itemDisplaySprite;
    private UISprite itemDisplaySpriteBack;
    private List<UISprite> itemDisplayObject;
    private UIOverhead.SetItemTypes itemType;
    private UILabel number;
    /// <summary>
    /// Keep-alive counters: set to 2 by SetDialogue or SetItem and lowered in DrawUnique, so a part
    /// is hidden after two draws with no refresh.
    /// </summary>
    private int dialogueFrames;
    private int itemFrames;
    /// <summary>
    /// Number of entries of itemDisplayObject that Update lays out; the list itself only grows.
    /// </summary>
    private int itemsCarried;
    private UIOverhead.ItemDisplay itemDisplay;
    private int frames;
    /// <summary>
    /// Per-instance phase for the sleep bob, from 0 to 999999, so bobbing icons of different sims
    /// are out of step.
    /// </summary>
    private int randomOffset;
    /// <summary>
    /// True when built with a null sim; in that case name and dialogue stay null, which is why
    /// later code reaches them through null checks.
    /// </summary>
    private bool player;
    private bool bobIcon;

    public UIOverhead(ScriptSimBase sim)
      : base((UIElementBase) null, false)
    {
      this.sim = sim;
      if (sim != null)
      {
        this.name = new UILabel((UIElementBase) this, sim.DisplayName, Point.Zero, UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.DontRecalculate, TextStyleEnum.LABEL_DARK, false, null, true)
        {
          DrawAtWorldPosition = true,
          DoNotQueue = true,
          LineHeight = 16,
          CanPressToCompleteTypewrite = false
        };
        // Dialogue wraps at 150 pixels wide and is written out typewriter style.
        this.dialogue = new UILabel((UIElementBase) this, "", new Rectangle(0, 0, 150, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Typewriter, TextStyleEnum.LABEL_LIGHT, false, true)
        {
          DrawAtWorldPosition = true,
          DoNotQueue = true,
          LineHeight = 16,
          CanPressToCompleteTypewrite = false
        };
      }
      else
        this.player = true;
      this.icon = new UISprite((UIElementBase) this, SG, "introduce")
      {
        OverrideDrawPosition = true
      };
      this.icon2 = new UISprite((UIElementBase) this, SG, "introduce")
      {
        OverrideDrawPosition = true
      };
      this.icon3 = new UISprite((UIElementBase) this, SG, "introduce")
      {
        OverrideDrawPosition = true
      };
      // Bottom-center origin makes each icon sit above its position, so it grows upward from the
      // anchor.
      this.icon.Sprite.SetOrigin(NewSprite.Origins.BottomCenter);
      this.icon2.Sprite.SetOrigin(NewSprite.Origins.BottomCenter);
      this.icon3.Sprite.SetOrigin(NewSprite.Origins.BottomCenter);
      this.itemDisplaySpriteBack = new UISprite((UIElementBase) this, SG, "itemholder_progress_back_0")
      {
        OverrideDrawPosition = true
      };
      this.itemDisplaySpriteBack.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
      // This animation is not played for display; SetProgress picks its frame from a percent.
      this.itemDisplaySpriteBack.SetAnimation(SG, "itemholder_progress_back", false, new int?(int.MaxValue), false);
      this.itemDisplaySprite = new UISprite((UIElementBase) this, SG, "itemholder")
      {
        OverrideDrawPosition = true
      };
      this.itemDisplaySprite.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
      this.itemDisplayObject = new List<UISprite>();
      // Only shown by SetItem with SetItemTypes.Number.
      this.number = new UILabel((UIElementBase) this, "", Point.Zero, UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.DontRecalculate, TextStyleEnum.LABEL_DARK, false, null, true);
      this.number.DrawAtWorldPosition = true;
      this.number.DoNotQueue = true;
      this.number.Visible = false;
      this.number.CanPressToCompleteTypewrite = false;
      this.randomOffset = BaseGame.randgenerator.Next(1000000);
    }

    /// <summary>
    /// Adds one more item slot as a child of the holder sprite, starting on the in-game sprite of
    /// item 1 until SetItem gives it the real sprite.
    /// </summary>
    private void AddDisplayObject()
    {
      this.itemDisplayObject.Add(new UISprite((UIElementBase) this.itemDisplaySprite, LootManager.FullItemLookup[1].inGameSpriteIdx, Point.Zero, SpriteTypes.Expanded)
      {
        OverrideDrawPosition = true
      }.Align(UIElementBase.Aligns.Completion) as UISprite);
      this.itemDisplayObject.Last<UISprite>().Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
    }

    /// <summary>
    /// Runs every frame: finds the anchor, refreshes trait icons from the buff, picks the status
    /// icon, then places every part relative to the anchor.
    /// </summary>
    protected override void Update()
    {
      this.IgnoreMouseover = true;
      ++this.frames;


      // Anchor is the top center of the owner's bounds, 8 pixels up for the player and 24 for
      // sims; babies get a further 12 below.
      Vector2 anchor = this.sim == null ? new Vector2(GameStatePlayGame.player.MovementComp.Location.Center.X, GameStatePlayGame.player.MovementComp.Location.Top - 8) : new Vector2(this.sim.moveComp.Location.Center.X, this.sim.moveComp.Location.Top - 24);
      if (this.sim?.IsBaby() ?? false)
        anchor.Y -= 12f;
      // Buffs are only checked while no root screen is up, and trait icons are rebuilt only when
      // the buff object changes, not every frame.
      if (!this.Manager.HasCurrentRootOrRootToAdd)
      {
        BuffEffect b = null;

        if (player) {
          b = GameStatePlayGame.player.activeBuff;
        } else {
          b = sim?.saveData.CurrentBuff;
        }

        if (b != this.buff) {
          this.buff = b;

          if (this.buff is TraitEffect traitEff) {
            this.SetTraitIcons(traitEff.details);
          }
        }
      }
      // Cleared each frame; SetIcon turns it back on only for a sleeping sim.
      this.bobIcon = false;
      if (this.traitIconTimer > 0)
      {
        if (!this.Manager.HasCurrentRootOrRootToAdd)
          --this.traitIconTimer;
      }
      else
        this.SetIcon();
      Vector2 nameOffset = new Vector2(0.0f, 0.0f);
      Vector2 iconNudge = new Vector2(0.0f, -6f);
      // With no name, the icon row is shifted left 16 per extra icon to center it: with all three
      // visible, icons at 0, 32 and 64 land at -32, 0 and 32.
      if (this.name?.Visible != true)
      {
        if (icon2.Visible)
          iconNudge.X -= 16f;
        if (icon3.Visible)
          iconNudge.X -= 16f;
      }

      if (!this.player)
      {
        // Name needs summary info turned on, the player within status range and no active combat;
        // NPCs also need their name known, and ghosts must be visible.
        if (GameStatePlayGame.DisplaySummaryInfo && sim.IsPlayerVisible(GameStatePlayGame.STATUS_TEXT_RANGE, false) && !Combat.Combat.Instance.Active)
        {
          if (!(this.sim is ScriptSim_NPC) || this.sim.PlayerKnows(InfoType.NAME))
          {
            if (!this.sim.IsGhost || this.sim.IsGhostVisible)
            {
              this.name.SetText(this.sim.DisplayName, false);
              this.name.Visible = true;
              // Name is right-aligned so its right edge sits on the anchor.
              this.name.WorldPosition = anchor + new Vector2(-this.name.RenderedWidth, 0.0f) + nameOffset;
              this.name.SolidBackground = Color.Black * UILabel.TextBackgroundStrengthNormalized;
            }
            else
              this.name.Visible = false;
          }
          else
            this.name.Visible = false;
        }
        else
          this.name.Visible = false;
        // Dialogue rises to -16 when a name or icon is showing, else drops to 8; from 8 toward -16
        // the first step gives 8 + (-24 × 0.25) = 2.
        this.dialogueOffset += (new Vector2(0.0f, (this.name.Visible || this.icon.Visible ? -16 : 8)) - this.dialogueOffset) * 0.25f;
        if (this.dialogueFrames > 0)
        {
          this.dialogue.Visible = true;
          // Speech box sits left of the anchor with its bottom edge at the anchor plus offset.
          this.dialogue.WorldPosition = anchor + new Vector2(-this.dialogue.RenderedWidth, -this.dialogue.RenderedHeight) + this.dialogueOffset;
          this.dialogue.SolidBackground = Color.Black * UILabel.TextBackgroundStrengthNormalized;
        }
        else
          this.dialogue.Visible = false;
      }
      // Icons ease toward name width + 18 while the name shows, else back to 0; X is rounded on
      // the next line so icons land on whole pixels.
      this.iconOffset += ((this.name?.Visible ?? false ? new Vector2(this.name.RenderedWidth + 18, 0.0f) + nameOffset : Vector2.Zero) - this.iconOffset) * 0.25f;
      this.icon.OverridenPosition = anchor + new Vector2((int) Math.Round(this.iconOffset.X), this.iconOffset.Y) + new Vector2(0.0f, 18f) + new Vector2(0.0f, this.icon.ShakeOffset.Y) + iconNudge;
      // Sleep bob of ±2 pixels with a period of about 94 frames (2π × 15).
      if (this.bobIcon)
        this.icon.OverridenPosition += new Vector2(0.0f, (float) Math.Sin((this.randomOffset + this.frames) / 15f) * 2f);
      this.icon2.OverridenPosition = this.icon.OverridenPosition + new Vector2(32f, 0.0f);
      this.icon3.OverridenPosition = this.icon.OverridenPosition + new Vector2(64f, 0.0f);

      // Holder, progress back and number hide once itemFrames has run out, i.e. after two draws
      // without a SetItem call.
      if (this.itemFrames <= 0)
      {
        this.itemDisplaySprite.Visible = false;
        this.itemDisplaySpriteBack.Visible = false;
        this.number.Visible = false;
      }
      // Items ride above the speech box by its height when it shows, else 8 down; the player
      // ignores easing and is fixed at 18.
      this.itemOffset += (new Vector2(0.0f, (this.dialogue?.Visible ?? false ? -this.dialogue.RenderedHeight : 8)) - this.itemOffset) * 0.25f;
      // Holder bob of ±2 pixels with a period of about 63 frames.
      Vector2 bob = new Vector2(0.0f, (float)Math.Sin(this.frames * 0.1f) * 2f);
      if (player)
        itemOffset.Y = 18f;
      this.itemDisplaySprite.OverridenPosition = anchor + this.dialogueOffset + this.itemOffset + bob + new Vector2(0.0f,2.0f) + new Vector2(0.0f, this.itemDisplaySprite.ShakeOffset.Y);
      // Number label sits 48 pixels above the holder.
      this.number.WorldPosition = this.itemDisplaySprite.OverridenPosition + new Vector2(0.0f, -48f);
      this.itemDisplaySpriteBack.OverridenPosition = this.itemDisplaySprite.OverridenPosition;
      for (int index = 0; index < this.itemsCarried; ++index)
      {
        // Items are spread evenly from -8 to 8: three items give -8, 0 and 8. A single item would
        // lerp to -8 (divisor clamps to 1), so it is forced to 0 below.
        int xOffset = (int) MathHelper.Lerp(-8f, 8f, index / Math.Max(1f, this.itemsCarried - 1));
        if (this.itemsCarried == 1)
          xOffset = 0;
        this.itemDisplayObject[index].OverridenPosition = this.itemDisplaySprite.OverridenPosition + new Vector2(xOffset, -24f);
        // Pets, drawn from a top-center origin, are lifted a further 40 pixels.
        if (this.itemType == UIOverhead.SetItemTypes.Pet)
          this.itemDisplayObject[index].OverridenPosition.Y += -40f;
      }
    }

    /// <summary>
    /// Hides all three icons, then shows one per trait that has a sprite in
    /// NPCOverheadManager.TraitSprites, placing it by the trait's index: index 0 uses icon, 1 uses
    /// icon2, and every later index shares icon3, so the last such trait wins. A trait with no
    /// sprite leaves its slot empty. The timer is set only when the list has entries, so an empty
    /// list just hides the icons.
    /// </summary>
    private void SetTraitIcons(ItemTraitDetails trait) {
      this.icon.Visible = false;
      this.icon2.Visible = false;
      this.icon3.Visible = false;

      for (int i = 0; i < trait.itemTraits.Count; i++) {
        if (NPCOverheadManager.TraitSprites.ContainsKey(trait.itemTraits[i])) {
          UISprite thisIcon = null;
          switch (i) {
            case 0:
              thisIcon = icon;
              break;

            case 1:
              thisIcon = icon2;
              break;

            default:
              thisIcon = icon3;
              break;
          }
          thisIcon.Sprite.SetSprite(SGTrait, NPCOverheadManager.TraitSprites[trait.itemTraits[i]], false);
          thisIcon.Visible = true;
          thisIcon.Shake(1f, UISprite.ShakeModes.Random);
        }

        traitIconTimer = TRAIT_FRAMES;
      }
    }

    /// <summary>
    /// Picks the single status icon by priority: hidden by HideOverheadIcons; else, when awake, the
    /// first opinion; else hidden if inactive or draw-overridden; sleep (bobbing); introduce for an
    /// NPC whose name is unknown and who has an important line; important_dialogue for an NPC not
    /// named "NPC" whose next chat is not plain Chat; otherwise hidden. With a null sim every path
    /// ends hidden. The previous sprite name and visibility are kept so the icon shakes only when
    /// it appears or changes.
    /// </summary>
    private void SetIcon()
    {
      string spriteName = icon.Sprite.SpriteFrame.Name;
      bool wasVisible = this.icon.Visible;
      this.icon.Visible = true;
      this.icon2.Visible = false;
      this.icon3.Visible = false;
      if (sim?.HideOverheadIcons ?? false) {
        this.icon.Visible = false;
        return;
      }
      
      bool opinion = false;
      if (sim?.Sleeping == false) {
        // Only the first opinion in the list is shown.
        if ((sim?.Opinion.GetOpinions().Count ?? 0) > 0) {
          opinion = true;
          OpinionReaction opinionReaction = this.sim.Opinion.GetOpinions()[0];
          switch (opinionReaction.Type) {
            case OpinionType.ADORING:
              this.icon.Sprite.SetSprite(SG, "adoring", false);
              break;
            case OpinionType.AMUSED:
              this.icon.Sprite.SetSprite(SG, "amused", false);
              break;
            case OpinionType.ANGRY:
              this.icon.Sprite.SetSprite(SG, "angry", false);
              break;
            case OpinionType.ANNOYED:
              this.icon.Sprite.SetSprite(SG, "annoyed", false);
              break;
            case OpinionType.DISGUSTED:
              this.icon.Sprite.SetSprite(SG, "disgusted", false);
              break;
            case OpinionType.HAPPY:
              this.icon.Sprite.SetSprite(SG, "happy", false);
              break;
            case OpinionType.SAD:
              this.icon.Sprite.SetSprite(SG, "sad", false);
              break;
            case OpinionType.SCARED:
              this.icon.Sprite.SetSprite(SG, "scared", false);
              break;
            case OpinionType.PLAY_BABY:
              // The opinion's FrameRandomiser picks one of four baby play animations.
              switch (opinionReaction.FrameRandomiser % 4) {
                case 0:
                  this.icon.Sprite.SetAnimation(SG, "baby_play_a");
                  break;
                case 1:
                  this.icon.Sprite.SetAnimation(SG, "baby_play_b");
                  break;
                case 2:
                  this.icon.Sprite.SetAnimation(SG, "baby_play_c");
                  break;
                case 3:
                  this.icon.Sprite.SetAnimation(SG, "baby_play_d", false);
                  break;
              }
              break;
            // Opinion types without an icon clear the flag so the status checks below still run.
            default:
              this.icon.Visible = false;
              opinion = false;
              break;
          }
        }
      }
      if (!opinion && sim != null) {
        if (!sim.Active || sim.DrawOverride)
          this.icon.Visible = false;
        else if (sim.Sleeping) {
          this.icon.Sprite.SetSprite(SG, "sleep", false);
          this.bobIcon = true;
        }
        else if (sim is ScriptSim_NPC && !sim.PlayerKnows(InfoType.NAME) && sim.saveData.simChatData.HasImportantLine())
          this.icon.Sprite.SetSprite(SG, "introduce", false);
        else if (sim is ScriptSim_NPC && Chat.WhatWillCharacterSay(sim) != Chat.Chats.Chat && sim.Name != "NPC")
          this.icon.Sprite.SetSprite(SG, "important_dialogue", false);
        else
          this.icon.Visible = false;
      }
      else
      {
        if (opinion)
          this.icon.Visible = true;
        else
          this.icon.Visible = false;
      }
      // Shake on appearance or a sprite change, not every frame the icon stays the same.
      if (this.icon.Visible && (!wasVisible || spriteName != this.icon.Sprite.SpriteFrame.Name))
        this.icon.Shake(1f, UISprite.ShakeModes.Random);
    }

    /// <summary>
    /// Passes whether the label is currently hidden, so the first call after a gap is treated
    /// differently from repeats while it shows; must be called each frame to keep the box up.
    /// </summary>
    public void SetDialogue(string text)
    {
      this.dialogue.SetText(text, !this.dialogue.Visible);
      this.dialogueFrames = 2;
    }

    /// <summary>
    /// Shows one entry in the holder: a number as text, a pet looked up in
    /// SimManager.PermanentSimLookup, or by default an item from LootManager, where a negative id
    /// leaves the holder empty. Every slot is hidden first and at least one is made, so only slot 0
    /// can show. The holder shakes when it was hidden or its sprite changed. percent feeds the
    /// progress bar for Brass and CountUp.
    /// </summary>
    public void SetItem(
      int itemId,
      UIOverhead.ItemDisplay display,
      float? percent = null,
      UIOverhead.SetItemTypes type = UIOverhead.SetItemTypes.Item)
    {
      foreach (UISprite uiSprite in this.itemDisplayObject)
        uiSprite.Visible = false;
      if (this.itemDisplayObject.Count < 1)
        this.AddDisplayObject();
      this.itemDisplay = display;
      this.itemsCarried = 1;
      this.itemType = type;
      switch (type)
      {
        case UIOverhead.SetItemTypes.Number:
          this.number.SetText(StringCache.Get(itemId), false);
          this.number.Visible = true;
          this.number.TextHAlignment = UILabel.TextHAlignments.Center;
          break;
        case UIOverhead.SetItemTypes.Pet:
          SpriteFrame previousPetFrame = this.itemDisplayObject[0].Sprite.SpriteFrame;
          this.itemDisplayObject[0].SetSprite(SimManager.PermanentSimLookup[itemId].AnimComp.GetEditorDrawSprite(0).UID);
          if (!this.itemDisplaySprite.Visible || previousPetFrame != this.itemDisplayObject[0].Sprite.SpriteFrame)
            this.itemDisplaySprite.Shake(1f, UISprite.ShakeModes.Random);
          this.itemDisplayObject[0].Sprite.SetOrigin(NewSprite.Origins.TopCenter);
          this.itemDisplayObject[0].Visible = true;
          this.number.Visible = false;
          break;
        default:
          if (itemId < 0)
          {
            this.itemDisplayObject[0].Visible = false;
          }
          else
          {
            int inGameSprite = LootManager.FullItemLookup[itemId].GetInGameSprite();
            SpriteFrame previousItemFrame = this.itemDisplayObject[0].Sprite.SpriteFrame;
            this.itemDisplayObject[0].SetSprite(inGameSprite);
            if (!this.itemDisplaySprite.Visible || previousItemFrame != this.itemDisplayObject[0].Sprite.SpriteFrame)
              this.itemDisplaySprite.Shake(1f, UISprite.ShakeModes.Random);
            this.itemDisplayObject[0].Visible = true;
          }
          this.number.Visible = false;
          break;
      }
      this.SetItemDisplaySprite(display, percent);
      this.itemFrames = 2;
    }

    /// <summary>
    /// Shows the progress back and maps percent onto its animation frames.
    /// </summary>
    private void SetProgress(float percent)
    {
      this.itemDisplaySpriteBack.Visible = true;
      this.itemDisplaySpriteBack.Sprite.Animation.SetFrameLerp(percent, this.itemDisplaySpriteBack.Sprite, false);
    }

    /// <summary>
    /// Converts stock entries to ids through the shared scratch list, then empties it for the next
    /// caller.
    /// </summary>
    public void SetItem(List<Stock> itemId, UIOverhead.ItemDisplay display)
    {
      foreach (Stock stock in itemId)
        UIOverhead.tempItemIds.Add(stock.UID);
      this.SetItem(UIOverhead.tempItemIds, display);
      UIOverhead.tempItemIds.Clear();
    }

    public void SetItem(List<PickupableObject> itemId, UIOverhead.ItemDisplay display)
    {
      foreach (PickupableObject pickupableObject in itemId)
        UIOverhead.tempItemIds.Add(pickupableObject.UniqueID);
      this.SetItem(UIOverhead.tempItemIds, display);
      UIOverhead.tempItemIds.Clear();
    }

    /// <summary>
    /// Shows several items, one slot each, adding slots as needed. An empty list only hides the
    /// slots and does not refresh itemFrames, so the holder fades out after two draws. The holder
    /// shakes when it was hidden or the item count changed, and the progress is given as 0.
    /// </summary>
    public void SetItem(List<int> itemId, UIOverhead.ItemDisplay display)
    {
      foreach (UISprite uiSprite in this.itemDisplayObject)
        uiSprite.Visible = false;
      if (itemId.Count == 0)
        return;
      while (this.itemDisplayObject.Count < itemId.Count)
        this.AddDisplayObject();
      this.itemDisplay = display;
      int itemsCarried = this.itemsCarried;
      this.itemsCarried = itemId.Count;
      for (int index = 0; index < itemId.Count; ++index)
      {
        int inGameSprite = LootManager.FullItemLookup[itemId[index]].GetInGameSprite();
        this.itemDisplayObject[index].SetSprite(inGameSprite);
        this.itemDisplayObject[index].Visible = true;
      }
      this.itemFrames = 2;
      if (!this.itemDisplaySprite.Visible || itemsCarried != this.itemsCarried)
        this.itemDisplaySprite.Shake(1f, UISprite.ShakeModes.Random);
      this.SetItemDisplaySprite(display, new float?(0.0f));
    }

    /// <summary>
    /// Brass uses the money holder and shows progress only when a percent is given; CountUp always
    /// shows progress, 0 if none is given; Normal and CountDown use the plain holder with no
    /// progress.
    /// </summary>
    private void SetItemDisplaySprite(UIOverhead.ItemDisplay display, float? percent)
    {
      this.itemDisplaySprite.Visible = true;
      this.itemDisplaySpriteBack.Visible = false;
      switch (display)
      {
        case UIOverhead.ItemDisplay.Brass:
          this.itemDisplaySprite.SetSprite(SG, "itemholder_money");
          if (!percent.HasValue)
            break;
          this.SetProgress(percent.Value);
          break;
        case UIOverhead.ItemDisplay.CountUp:
          this.itemDisplaySprite.SetSprite(SG, "itemholder_progress_front");
          this.SetProgress(percent ?? 0.0f);
          break;
        default:
          this.itemDisplaySprite.SetSprite(SG, "itemholder");
          break;
      }
    }

    /// <summary>
    /// Only lowers the keep-alive counters; the visible parts are drawn as child elements.
    /// </summary>
    protected override void DrawUnique(BaseGame game, Color color)
    {
      --this.dialogueFrames;
      --this.itemFrames;
    }

    /// <summary>
    /// Chooses how SetItem reads its itemId: as an item, as a number to print, or as a pet's sim
    /// id.
    /// </summary>
    public enum SetItemTypes
    {
      Item,
      Number,
      Pet,
    }

    /// <summary>
    /// Frame style for the item holder; CountDown is drawn the same as Normal.
    /// </summary>
    public enum ItemDisplay
    {
      Normal,
      Brass,
      CountUp,
      CountDown,
    }
  }
}
