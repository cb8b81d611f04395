/*
 * Builds the achievements screen: a framed panel holding a grid of icon tiles, one per achievement
 * that has an entry in the saved achievement data. Open creates a new UI root that closes on an
 * outside click or the cancel hint, then adds the panel to it. Each tile shows a complete, greyed
 * or secret icon, shows the achievement name as a tooltip, and opens a detail popup when clicked.
 * The popup sizes its width from the title and its height from the description text.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using static MonoProtoFramework.NewUI.UIManagerBase;
using static MonoProtoFramework.NewUI.UIElementBase;
using static MonoProtoFramework.NewUI.UIRoot;

namespace TopDownEditor.NewUI.Screens
{
    class Achievements : UIElementBase
    {
        public static void Open()
        {
            var root = UIManagerBase.Instance.AddNewRoot(false, true, true, SoundSets.Standard, null);
            root.ClickOutsideAction = ClickOutsideActions.Close;
            new Achievements(root).Align(Aligns.TopCenter);
            new UI_ControlHint(root, Corners.TopLeft, "UI_Close", Actions.Cancel).Activated += UIManagerBase.Instance.RequestCloseRoot;
        }

        /// <summary>
        /// Fixed 596x254 panel, sized to fit the 14-column by 10-row tile grid at 39 pixels per
        /// cell plus margins.
        /// </summary>
        public Achievements(UIElementBase parent) : base(parent, new Rectangle(0, 0, 596, 254))
        {
            var bg = new UINineSlice(this, UINineSlice.Types.Message_Generic, new Rectangle(0, 0, Offset.Width, Offset.Height));
            new ThreeSlice(bg, "UI/ThreeSlice", "diary_pinned", new Point(0, 8), Offset.Width - 30, null, 0, false, false, TextStyleEnum.Banner, true).Align(Aligns.TopCenter);
            var context = new UINineSlice(bg, UINineSlice.Types.TextBox, new Rectangle(15, 24, Offset.Width - 32, Offset.Height - 40));

            // achievementCount is the integer cursor cast to AchievementType, walking values from
            // 0 up to the member count; it advances across both loops, so each grid slot takes the
            // next present achievement.
            int achievementCount = 0;
            int achievementMax = Enum.GetValues(typeof(AchievementType)).Length;
            // The grid allows at most 140 tiles, and the constructor returns as soon as the cursor
            // reaches the member count, leaving later slots empty.
            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    var v = (AchievementType)(achievementCount);

                    // Skips enum values that have no entry in the save data, so only recorded
                    // achievements get tiles; running past the last value ends construction.
                    while(!AchievementManager.SaveData.Achievements.ContainsKey(v))
                    {
                        achievementCount++;
                        v = (AchievementType)(achievementCount);
                        if (achievementCount >= achievementMax) return;
                    }

                    // Tiles sit on a 39-pixel grid starting 10 pixels in: the tile at row 1,
                    // column 2 is at (88, 49).
                    var achievement = new UISprite(context, "UI/Achievements", "back", new Point(10 + j * 39, 10 + i * 39)) { Selectable = true };
                    var icon = new UISprite(achievement, "UI/Achievements", Icon(v), new Point(3, 3)); if (!AchievementManager.GetAchievement(v).IsComplete) icon.SetColor(Color.Gray);

                    var pressable = achievement.AddFeature(new UIFeature_Pressable(achievement, Actions.Left), true) as UIFeature_Pressable;
                    // While pressed, the icon drops one pixel below its original offset, giving a
                    // push-down effect; releasing restores it.
                    pressable.StateChanged += () => icon.Offset.Y = icon.OriginalOffset.Y + (pressable.State == UIFeature_Pressable.States.Pressed ? 1 : 0);
                    // v is declared inside the inner loop, so each lambda captures that tile's own
                    // achievement.
                    pressable.Clicked += () => OpenAchievement(v);
                    new Tooltip(achievement, AchievementManager.GetAchievementName(v));
                    if (achievementCount >= achievementMax) return;
                    achievementCount++;
                }
            }
        }

        /// <summary>
        /// Chooses the sprite name: incomplete spoiler achievements hide behind a generic secret
        /// icon, other incomplete ones use the achievement name plus "_grey", and complete ones use
        /// the plain name.
        /// </summary>
        private string Icon(AchievementType achievement)
        {
            if (!AchievementManager.GetAchievement(achievement).IsComplete && AchievementManager.GetAchievement(achievement).Spoiler)
            {
                return "Secret_grey";
            }
            else if (!AchievementManager.GetAchievement(achievement).IsComplete)
            {
                return $"{achievement}_grey";
            }
            else
            {
                return achievement.ToString();
            }
        }

        /// <summary>
        /// Opens a separate root holding a detail card that closes on any input; completed
        /// achievements get a banner ribbon and title style, incomplete ones a different top piece
        /// and a solid title background.
        /// </summary>
        private void OpenAchievement(AchievementType achievement)
        {
            bool complete = AchievementManager.GetAchievement(achievement).IsComplete;
            var root = Manager.AddNewRoot(false, true, true, SoundSets.Standard, null);
            var bg = new UINineSlice(root, UINineSlice.Types.Paper_Reward, new Rectangle(0, 0, 128, 128)).Align(Aligns.Center);
            ThreeSlice banner = complete ? new ThreeSlice(bg, "UI/ThreeSlice", "banner_toollevelup", new Point(0, 11), 0, null, 0, false, true).Align(Aligns.TopCenter) as ThreeSlice : new ThreeSlice(bg, "UI/ThreeSlice", "reward_top", new Point(0, 18)).Align(Aligns.TopCenter) as ThreeSlice;

            var title = new UILabel(bg, AchievementManager.GetAchievementName(achievement), new Point(0, 16), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, complete ? TextStyleEnum.InGameTitleMedium : TextStyleEnum.InGameTP).Align(Aligns.TopCenter) as UILabel;
            if (!complete) title.SolidBackground = new Color(249, 244, 236);
            // The card is at least 156 wide, otherwise the title width plus 32 per side: a
            // 120-pixel title gives 184.
            bg.Offset.Width = Math.Max(156, title.RenderedWidth + 64);
            // The banner overhangs by 24 when complete and is 24 narrower otherwise: with a 184
            // card that gives 208 or 160.
            if (banner != null) banner.Offset.Width = bg.Offset.Width + (complete ? 24 : -24);

            // Description wraps to the card width minus 16 on each side; its height comes from the
            // label, which the next step reads.
            var text = new UILabel(bg, AchievementManager.GetAchievementDescription(achievement), new Rectangle(16, 42, bg.Offset.Width - 32, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.InGameTP, false, true);


            // Height grows to the description's bottom plus a 16-pixel margin, never less than
            // 128.
            bg.Offset.Height = Math.Max(128, text.Offset.Bottom + 16);
            root.CloseOnAnyInput();
        }
    }
}
