/*
 * Shows two pop-up UI pieces: a language picker opened from the title screen, and a banner that
 * can announce a tool reaching a new level. The language picker lists languages from TextManager
 * in a new centred root and preselects the configured default. Accepting stores the chosen code,
 * reloads the text, closes the root and rebuilds the title buttons. A banner is built in a modal
 * root or an overlay root, and then filled through chained Add calls. Its Update moves the rank
 * sprite through its frames with a bounce easing, and Select or Cancel closes it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI.Screens.Title;

namespace TopDownEditor.NewUI {
    class LanguageSelect : UIElementBase {
        public static void Open(TitleScreen title) {
            var root = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.Default, null);
            var me = new LanguageSelect(root, title);
            me.Align(Aligns.Center);
        }

        /// <summary>
        /// The 1x1 base rectangle only anchors the element; children are placed by their own
        /// alignment.
        /// </summary>
        private LanguageSelect(UIElementBase parent, TitleScreen title) : base(parent, new Rectangle(0, 0, 1, 1)) {
            // names and codes are filled in step, so a list index chosen in the UI maps straight
            // to the matching language code.
            List<LanguageOption> langs = TextManager.LanguageOptions;
            List<string> names = new List<string>();
            List<string> codes = new List<string>();
            foreach (LanguageOption lang in langs) {
                names.Add(lang.Name);
                codes.Add(lang.LanguageCode);
            }

            var bg = new UINineSlice(this, UINineSlice.Types.Inventory, new Rectangle(0, 0, 256, 60)) { NoPadding = true };
            bg.Align(UIElementBase.Aligns.Center);

            int width = 224;
            // The change callback does nothing; the selection is read only when Accept fires.
            var list = new UISideList(bg, null, names, new Point(16, 16), width, 0, (value) => { }, UISideList.Styles.Default, width);

            var select = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Accept", UIManagerBase.Actions.Select);
            select.Activated += () => {
                SetLanguage(codes[list.Value], title);
            };
            var cancel = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Cancel", UIManagerBase.Actions.Cancel);
            cancel.Activated += () => {
                Manager.RequestCloseRoot();
            };

            Root.CentralBottomControlHintOffset = -140;

            // Preselects the entry matching the configured default language; if none matches, the
            // list keeps its initial position.
            for(int i = 0; i < codes.Count; i++) {
                if (ConfigSetup.DefaultLanguage == codes[i]) {
                    list.Set(i);
                }
            }

        }

        /// <summary>
        /// The language is saved and the text reloaded before CreateButtons, so the rebuilt title
        /// buttons use strings from the new language.
        /// </summary>
        private void SetLanguage(string code, TitleScreen title) {
            ConfigSetup.SetLanguage(code);
            TextManager.LoadText();

            Manager.RequestCloseRoot();
            title.CreateButtons(true);

        }
    }

    class Banner : UIElementBase {
        /// <summary>
        /// Indexed by rank, so entries 0 and 1 are blank; RankSprites holds only keys 2 through 10,
        /// so AddRank expects an item level in that range.
        /// </summary>
        static string[] RankSpriteGroups = new string[] { "", "", "Rank UI 02 46x90.png", "Rank UI 03 46x90.png", "Rank UI 04 46x90.png", "Rank UI 05 46x90.png", "Rank UI 06 46x90.png", "Rank UI 07 50x100.png", "Rank UI 08 50x100.png", "Rank UI 09 80x110.png", "Rank UI 10 80x110.png" };
        static Dictionary<int, string[]> RankSprites = new Dictionary<int, string[]>();

        /// <summary>
        /// For each rank group, copies the frame names in the sheet's enumeration order; the last
        /// name serves as the resting frame.
        /// </summary>
        static Banner() {
            for (int i = 2; i <= 10; i++) {
                string key = RankSpriteGroups[i];
                RankSprites[i] = new string[SpriteSheets.SpritesByName[key].Count];
                int index = 0;
                foreach (var kvp in SpriteSheets.SpritesByName[key]) {
                    RankSprites[i][index] = kvp.Key;
                    index++;
                }
            }
        }

        /// <summary>
        /// A modal banner gets its own root that takes input; otherwise it sits on the Over overlay
        /// layer.
        /// </summary>
        public static Banner Create(BannerType type, bool modal, int? duration = null) {
            UIRoot root;
            if (modal) {
                root = BaseGame.uiManager.AddNewRoot(false, true, true);
            } else {
                root = BaseGame.uiManager.AddNewOverlayRoot(UIRoot.OverlayLayers.Over);
            }

            return new Banner(root, type, duration);
        }

        /// <summary>
        /// Chains the builder calls, so the title, level bonus message and rank sprite land on one
        /// modal banner.
        /// </summary>
        public static Banner CreateToolLevelUp(PickupableObject item) {
            return Create(BannerType.ToolLevelup, true).AddTitle(TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_Items_LevelAchieved", item.GetNameForItemLevel())).AddMessage(item.GetLevelBonus()).AddRank(item);
        }

        System.Nullable<int> duration;
        int rank = 0;
        float rankAnimation;
        UISprite rankSprite;

        UINineSlice nineSlice;

        private Banner(UIElementBase parent, BannerType type, int? duration) : base(parent) {
            this.duration = duration;
            nineSlice = new UINineSlice(this, UINineSlice.Types.Banner, new Rectangle(0, 0, 256, 72)) { Padding = 8 }.Align(Aligns.Center) as UINineSlice;
            nineSlice.AnimateIn(AnimationTypes.FromTopSlow);

            // Select, Cancel or a left click all close the banner by closing its root.
            AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Select, null, UIFeature_Pressable.MouseClicks.LeftClick, UIFeature_Pressable.ActiveModes.RootActive, false, Close), true);
            AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Cancel, null, UIFeature_Pressable.MouseClicks.LeftClick, UIFeature_Pressable.ActiveModes.RootActive, false, Close), true);
        }

        void Close() {
            Manager.RequestCloseRoot();
        }

        public Banner AddTitle(string title) {
            new UILabel(nineSlice, title, new Point(0, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Center, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.MenuTitleText).Align(Aligns.Top);
            return this;
        }

        public Banner AddMessage(string message) {
            new UILabel(nineSlice, message, new Point(0, 20), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Center, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.MenuText).Align(Aligns.Top);
            return this;
        }

        public Banner AddRank(PickupableObject item) {
            rank = item.GetItemLevel();
            rankAnimation = 0;
            // Starts on the last frame, which is the frame shown when the animation is at rest.
            rankSprite = new UISprite(this, RankSpriteGroups[rank], RankSprites[rank][RankSprites[rank].Length - 1], Point.Zero).Align(Aligns.Center) as UISprite;
            rankSprite.IgnoreSizeAndPosition = true;
            new UIPickupableObject(rankSprite, item, false, false) { DrawStars = false, DrawQuantity = UIPickupableObject.NumberModes.None }.Align(Aligns.Top);
            return this;
        }

        protected override void Update() {
            if(rankSprite != null) {
                // Places the sprite from half the banner height plus half the frame height minus
                // half its width; a 72-high banner with a 46x90 frame gives 36 + 45 - 23 = 58.
                rankSprite.Offset.Y = nineSlice.Offset.Height / 2 + rankSprite.Sprite.SpriteFrame.SourceSize.Y / 2 - rankSprite.Sprite.SpriteFrame.SourceSize.X / 2;

                // Holds the animation back for the first 10 frames of the root so the banner can
                // slide in first.
                if (Root.Frames > 10) {
                    // Steps 0.015 per update, so the animation reaches 1 after about 67 updates
                    // and then stays there.
                    rankAnimation = Math.Min(1f, rankAnimation + 0.015f);
                    // The eased value maps from the last frame toward frame 0; with 10 frames, an
                    // eased value of 0.5 gives (1 - 0.5) * 9 = 4.5, which is truncated to 4. The
                    // bounce sends the index back up briefly before it settles.
                    int index = (int)((1.0 - PennerDoubleAnimation.BounceEaseOut(rankAnimation, 0, 1, 1)) * (RankSprites[rank].Length - 1));
                    rankSprite.Sprite.SpriteFrame = SpriteSheets.GetSpriteFrame(RankSpriteGroups[rank], RankSprites[rank][index]);
                }

            }
        }
    }
}
