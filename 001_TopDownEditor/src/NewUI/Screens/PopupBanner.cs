/*
 * Shows timed notification banners as overlay roots and stacks them top to bottom in the order
 * they were opened. Each open call builds one root with a ThreeSlice banner and its clipped text,
 * and adds a Banner element to the shared static list. Each frame, every Banner reads that list to
 * work out its own vertical slot. The list is pruned whenever a banner root closes. Generic
 * banners with the same heading and text refresh the existing one instead of stacking a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using static MonoProtoFramework.NewUI.UIElementBase;

namespace TopDownEditor.NewUI.Screens {
  static class PopupBanner {
    public enum GenericTypes {
      Blue,
      Negative,
      Neutral,
      CurrentSeason,
    }

    /// <summary>
    /// Invisible element on each banner root that moves the whole root to its place in the stack.
    /// </summary>
    class Banner : UIElementBase {
      public string text1;
      public string text2;
      public UILabel label1;
      public UILabel label2;
      public UIElementBase banner;
      public UIElementBase bannerScissor;
      Vector2 pos;
      Vector2 target;
      bool firstUpdate;

      public Banner(UIElementBase parent) : base(parent, new Rectangle(0,0,0,0)) {}

      /// <summary>
      /// The target Y is the summed height of all earlier banners, plus 2 pixels each. A banner
      /// whose element is hidden is skipped, and one with no element is always counted. With a
      /// first banner 40 high, the second targets 42. The first update snaps to the target, and
      /// later ones move a tenth of the remaining gap: from 0 toward 42 gives 4.2, then 7.98.
      /// </summary>
      protected override void Update() {
        int o = 0;
        for(int i=0; i<banners.Count; i++) {
          if(banners[i] == this) {
            target.Y = o;
            break;
          }
          if(banners[i].banner == null || banners[i].banner.Visible) o += banners[i].Parent.LowestChildBottom() + 2;
        }

        if(firstUpdate) {
          pos += (target-pos)*0.1f;
        } else {
          pos = target;
          firstUpdate = true;
        }

        Rectangle oldBound = Root.Offset;
        Root.Offset.Location = pos.ToPoint();
        // Positions are only recalculated when the location actually changed.
        if(oldBound != Root.Offset) Root.UpdatePosition();
      }
    }

    public enum FancyTypes {
      TaskComplete,
      Marriage,
      Achievement,
    }


    /// <summary>
    /// Keeps only banners whose overlay root is still alive, so closed banners stop taking up stack
    /// space.
    /// </summary>
    static void RemoveOldBanners() {
      banners.RemoveAll(b => !UIManagerBase.Instance.OverlayRootAlive(b.Root));
    }

    /// <summary>
    /// Returns true when a banner that is not closing already shows the same heading and text,
    /// which tells the caller not to build a new one. Unless refreshing is turned off, the match is
    /// made visible and gets a new close timer. It is also raised to the top, shaken and animated
    /// in again, so a repeat shows up as a bounce. For example, a duration of 2.0 gives 120 frames.
    /// </summary>
    static bool TestExistingBanner(string heading, string text, double duration, bool dontRefeshIfDuplicate) {
      RemoveOldBanners();

      foreach(Banner b in banners) {
        if(b.Root.Animation == UIElementBase.Animations.Closing) continue;
        if (b?.text1 == heading && b?.text2 == text) {
          if(dontRefeshIfDuplicate) return true;
          
          b.Root.CancelAnimation();
          b.Root.Visible = true;
          b.Root.SetCloseAfterFrames((int)(duration*60));

          UIManagerBase.Instance.BringOverlayRootToTop(b.Root);

          b.Root.Shake(0.5f, ShakeModes.PositiveNegative);
          b.banner.AnimateIn(AnimationTypes.BlowInLeft, 1, 1);
          b.bannerScissor.AnimateIn(AnimationTypes.BlowInLeft, 1, 1);
          SoundManager.Play("UI_Banner_Bounce");

          return true;
        }
      }

      return false;
    }
    
    static List<Banner> banners = new List<Banner>();

    /// <summary>
    /// Attaches to the most recently added banner, whether generic or fancy. Nothing happens when
    /// the list is empty.
    /// </summary>
    public static void SetupOnCloseForLatestBanner(Action onClose) {
      if(banners.Count > 0) banners[banners.Count-1].OnClose += onClose;
    }

    public static void OpenGeneric(string heading, string text, double duration = 2.0, GenericTypes type = GenericTypes.Blue, bool dontRefeshIfDuplicate = false) {
      if(TestExistingBanner(heading, text, duration, dontRefeshIfDuplicate)) return;

      // Newlines are flattened to spaces so the text stays on one line.
      if(text != null && text.Contains('\n')) text = text.Replace('\n', ' ');

      UIRoot root = CreateRoot(duration);
      root.DoNotUpdateDuringTransitions = true;
      UIElementBase empty = new UIEmpty(root, new Point(0, 24)).Align(Aligns.TopCenter).
        AnimateIn(AnimationTypes.Fade, 1, 1, 10);
      
      // Construct
      UIElementBase banner = null;
      int verticalOffset = 0;
      TextStyleEnum fontModifier = TextStyleEnum.Banner;
      // Sets the text's top offset and style for each type. Types that change the font also sit
      // lower.
      switch(type) {
        case GenericTypes.Blue:
          verticalOffset = 3;
          break;
        case GenericTypes.Negative:
          verticalOffset = 15;
          fontModifier = TextStyleEnum.BannerWarnings;
          break;
        case GenericTypes.Neutral:
          verticalOffset = 15;
          fontModifier = TextStyleEnum.BannerHints;
          break;
        case GenericTypes.CurrentSeason:
          verticalOffset = 8;
          break;
      }
      int secondLine = 0;
      // A missing second line pushes the heading down 7 pixels so it is more centred.
      if(text == null || text.Length == 0) { secondLine = 7; }
      // Both labels are made without a parent so their rendered widths can size the banner first.
      // They are moved under the clipping element afterwards.
      UILabel heading1 = new UILabel(null, heading, new Point(0, verticalOffset+secondLine), UILabel.TextHAlignments.Left, 
        UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, fontModifier, true).Align(Aligns.TopCenter) as UILabel;
      UILabel heading2 = new UILabel(null, text, new Point(0, 14+verticalOffset), UILabel.TextHAlignments.Left, 
        UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, fontModifier, false).Align(Aligns.TopCenter) as UILabel;
      // The wider label plus 48 sets the width. A heading of 100 and text of 80 give 148, and the
      // blue type adds another 48 on top.
      int desiredWidth = Math.Max(heading1.RenderedWidth+48, heading2.RenderedWidth+48);
      int shrinkAmount = 21;
      switch(type) {
        case GenericTypes.Blue: banner = new ThreeSlice(empty, "UI/ThreeSlice", "banner_generic", new Point(0, 7), desiredWidth+48, null, 0, false, true).Align(Aligns.TopCenter);
          break;
        case GenericTypes.Negative: banner = new ThreeSlice(empty, "UI/ThreeSlice", "banner_negative", new Point(0, 7), desiredWidth).Align(Aligns.TopCenter);
          shrinkAmount = 5;
          break;
        case GenericTypes.Neutral: banner = new ThreeSlice(empty, "UI/ThreeSlice", "banner_neutral", new Point(0, 7), desiredWidth).Align(Aligns.TopCenter);
          shrinkAmount = 5;
          break;
        case GenericTypes.CurrentSeason:
        string sprite = "season_spring";
          // Seasons 2–4 choose their own sprite. Any other value falls back to spring.
          if(GameStatePlayGame.CURRENT_SEASON == 2) sprite = "season_summer";
          if(GameStatePlayGame.CURRENT_SEASON == 3) sprite = "season_autumn";
          if(GameStatePlayGame.CURRENT_SEASON == 4) sprite = "season_winter";
          banner = new ThreeSlice(empty, "UI/ThreeSlice", sprite, new Point(0, 7), desiredWidth+64).Align(Aligns.TopCenter);
          shrinkAmount = 16;
          break;
      }
      // Covers the banner's full size and clips its children. The horizontal shrink keeps text
      // inside the banner's ends, and each type has its own amount.
      UIElementBase bannerScissor = new UIEmpty(banner, new Rectangle(Point.Zero, banner.Offset.Size)).Align(Aligns.TopCenter);
      bannerScissor.ScissorChildren = true;
      bannerScissor.ScissorShrink = new Point(shrinkAmount, 0);
      UIElementBase textHolder = new UIEmpty(empty, Point.Zero).AnimateIn(AnimationTypes.Fade, 1);
      heading1.SetParent(bannerScissor, false);
      heading2.SetParent(bannerScissor, false);

      // Animate
      banner.AnimateIn(AnimationTypes.FallDown, 1, 32);
      bannerScissor.AnimateIn(AnimationTypes.FallDown, 1, 32);
      banner.SetCloseAnimation(AnimationTypes.FallDown, 1, 32);
      bannerScissor.SetCloseAnimation(AnimationTypes.FallDown, 1, 32);

      // Stores the heading and text so TestExistingBanner can find this banner again later.
      banners.Add(new Banner(root) {label1 = heading1, label2 = heading2, text1 = heading, text2 = text, banner = banner, bannerScissor = bannerScissor});
    }

    /// <summary>
    /// No duplicate check is made here, so the same fancy banner can stack more than once.
    /// </summary>
    public static void OpenFancyBanner(FancyTypes type, string heading, string text, double duration) {
      RemoveOldBanners();

      // Construct the common fields
      string bottomSheet, topSheet;
      // TaskComplete has no case of its own and uses the default sheets.
      switch(type) {
        case FancyTypes.Marriage:
          bottomSheet = "marriage";
          topSheet = "marriage_top";
          break;
        case FancyTypes.Achievement:
          bottomSheet = "achievement";
          topSheet = "achievement_top";
          break;
        default:
          bottomSheet = "task_complete";
          topSheet = "task_complete_top";
          break;
      }

      UIRoot root = CreateRoot(duration);
      root.DoNotUpdateDuringTransitions = true;
      UIElementBase empty = new UIEmpty(root, new Point(0, 24)).Align(Aligns.TopCenter).
        AnimateIn(AnimationTypes.Fade, 1);

      // Construct different banner in each case
      UILabel newText = new UILabel(null, text, new Point(0, 12), UILabel.TextHAlignments.Left, 
        UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.BannerHints, false).Align(Aligns.TopCenter) as UILabel;
      UILabel heading1 = new UILabel(null, heading, new Point(0, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, 
        int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Banner, true).Align(Aligns.TopCenter) as UILabel;
      // Fancy banners pad by 96. The heading strip on top is 34 narrower than the banner.
      int desiredWidth = Math.Max(newText.RenderedWidth+96, heading1.RenderedWidth+96);
      UIElementBase banner = new ThreeSlice(empty, "UI/ThreeSlice", bottomSheet, new Point(0, 7), desiredWidth, null, 0, false, true).Align(Aligns.TopCenter);
      UIElementBase bannerScissor = new UIEmpty(banner, new Rectangle(Point.Zero, banner.Offset.Size)).Align(Aligns.TopCenter);
      bannerScissor.ScissorChildren = true;
      bannerScissor.ScissorShrink = new Point(36, 0);
      UIElementBase textHolder = new UIEmpty(empty, Point.Zero).AnimateIn(AnimationTypes.Fade, 1);
      UIElementBase textbanner = new ThreeSlice(textHolder, "UI/ThreeSlice", topSheet, new Point(0, 0), desiredWidth - 34, null, 0, false, true).Align(Aligns.TopCenter);
      newText.SetParent(bannerScissor, false);
      heading1.SetParent(textbanner, false);
      banner.AnimateIn(AnimationTypes.BlowInLeft, 0.5f, 2);
      bannerScissor.AnimateIn(AnimationTypes.BlowInLeft, 0.5f, 2);
      textbanner.AnimateIn(AnimationTypes.BlowInLeft, 1, 2);
      banner.SetCloseAnimation(AnimationTypes.BlowInLeft, 1, 4);
      bannerScissor.SetCloseAnimation(AnimationTypes.BlowInLeft, 1, 4);
      textbanner.SetCloseAnimation(AnimationTypes.BlowInLeft, 1, 2);

      // Fancy Bits
      switch(type) {
        case FancyTypes.TaskComplete:
        case FancyTypes.Achievement:
          string itemsSheet = "task_complete_banner1";
          string starsSheet = "task_complete_banner2";
          if(type == FancyTypes.Achievement) {
            itemsSheet = "achievement_banner1";
            starsSheet = "achievement_banner2";
          }
          // Both decorations hang off the banner's right edge. They are sent to the back so they
          // draw behind the banner's other children.
          UIElementBase stars = new ThreeSlice(banner, "UI/ThreeSlice", starsSheet, new Point(-48, 36), 20, null, 0, true).Align(Aligns.TopRight).
            AnimateIn(AnimationTypes.WaveFall, 0.75f, 1);
          UIElementBase taskItems = new ThreeSlice(banner, "UI/ThreeSlice", itemsSheet, new Point(-39, 36), 27, null, 0, true).Align(Aligns.TopRight).
            AnimateIn(AnimationTypes.WaveFall, 0.75f, 1);
          taskItems.SetCloseAnimation(AnimationTypes.WaveFall, 1, 1);
          stars.SetCloseAnimation(AnimationTypes.WaveFall, 1, 1);
          banner.SendChildToBack(stars);
          banner.SendChildToBack(taskItems);
          break;
        case FancyTypes.Marriage:
          UIElementBase rings = new UISprite(banner, "UI/Misc", "marriage_rings", new Point(0, 29)).Align(Aligns.TopCenter);
          break;
      }
      
      // Registered without texts or elements. It still stacks, and its null banner means it always
      // counts toward the offsets of later banners.
      banners.Add(new Banner(root));
    }

    /// <summary>
    /// Overlay root shared by both banner kinds. It keeps updating during modal screens and fades
    /// out after duration×60 frames. It prunes the banner list once it has closed.
    /// </summary>
    static UIRoot CreateRoot(double duration) {
      UIRoot root = UIManagerBase.Instance.AddNewOverlayRoot();
      root.UpdateOverlayEvenDuringModal = true;
      root.SetCloseAnimation(AnimationTypes.Fade, 0.5f, 0);
      root.CloseAfterFrames = (int)(duration*60);
      root.AfterClose += RemoveOldBanners;
      SoundManager.Play("UI_Banner_Open");
      root.CloseSound = "UI_Banner_Close";
      return root;
    }
  }
}
