/*
 * Keeps the list of ScreenBanners and routes banner requests. When the Banners setting is on, the
 * types listed in the switch go to the popup UI and no ScreenBanner is made. Otherwise, and for
 * other types, the list is emptied and one new banner is added, so each request through these
 * methods leaves exactly one banner in it. Update, Draw and the queries walk that list in order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System.Collections.Generic;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    public static class ScreenBannerManager
    {
        public static List<ScreenBanner> activeBanners = new List<ScreenBanner>();

        public static ScreenBanner SetupTextToDisplay(BannerType type, string heading, string details, double duration = 2.0, int optionalsprite = -1, int rating = -1, bool showControls = true, bool SetPlayerMode = false, bool dontRefeshIfDuplicate = false)
        {
            // For the types handled here the method returns null, so callers have to allow for a
            // null result.
            if (NewUI.Settings.Banners)
            {
                switch (type)
                {
                    case BannerType.ConciseError:
                        PopupBanner.OpenGeneric(heading, details, duration, PopupBanner.GenericTypes.Negative, dontRefeshIfDuplicate);
                        return null;
                    case BannerType.ConciseNeutral:
                        PopupBanner.OpenGeneric(heading, details, duration, PopupBanner.GenericTypes.Neutral, dontRefeshIfDuplicate);
                        return null;
                    case BannerType.Monument:
                        PopupBanner.OpenGeneric(heading, details, duration, PopupBanner.GenericTypes.Blue, dontRefeshIfDuplicate);
                        return null;
                    case BannerType.TaskComplete:
                        PopupBanner.OpenFancyBanner(PopupBanner.FancyTypes.TaskComplete, heading, details, duration);
                        return null;
                    case BannerType.SeasonChange:
                        PopupBanner.OpenGeneric(heading, details, duration, PopupBanner.GenericTypes.CurrentSeason, dontRefeshIfDuplicate);
                        return null;
                    case BannerType.Tutorial:
                        PopupTextMessage.OpenGeneric(heading, details, false, optionalSprite: optionalsprite);
                        return null;
                    case BannerType.Large:
                        PopupTextMessage.OpenGeneric(heading, details, true, optionalSprite: optionalsprite);
                        return null;
                }
            }


            // The loop runs i++ and then i--, which leaves i at 0, so the head is removed each
            // pass until the list is empty.
            for (int i = 0; i < activeBanners.Count; i++,i--)
            {
                activeBanners.RemoveAt(i);
            }
       

            ScreenBanner newbanner = new ScreenBanner(type, heading, details, duration, optionalsprite, rating, true);
            newbanner.ShowControl = showControls;
            activeBanners.Add(newbanner);

            // The player mode changes only when asked for, and only when a current banner shows
            // any-key dismissal.
            if (SetPlayerMode)
            {//if we are showing any key-dismiss screen then we are waiting until player acknowledges reading it for screen transitions to continue
                if (IsShowingAnyKeyDismiss)
                    GameStatePlayGame.player.SetPlayerMode(PlayerMode.AnyKeyDismissRead);

            }

            return newbanner;
        }

        /// <summary>
        /// This overload ignores the Banners setting, always replaces the list, sets a key label
        /// and description, and returns nothing.
        /// </summary>
        public static void SetupTextToDisplay(BannerType type, string heading, string details, double duration, string keyName, string keyDesc, int optionalsprite = -1, int rating = -1, bool showControls = true, bool _playSound = true)
        {
            for (int i = 0; i < activeBanners.Count; i++, i--)
            {
                activeBanners.RemoveAt(i);
            }

            activeBanners.Add(new ScreenBanner(type, heading, details, duration, optionalsprite, rating, _playSound) { ShowControl = showControls,KeyName=keyName,KeyDesc=keyDesc });
        }

        public static bool IsShowingAnyKeyDismiss
        {
            get
            {
                for (int i = 0; i < activeBanners.Count; i++)
                {
                    if (activeBanners[i].IsShowingAnyKeyDismiss)
                        return true;
                }

                return false;
            }
        }

        public static void Update()
        {
            for (int i = 0; i < activeBanners.Count; i++)
            {
                activeBanners[i].Update();
            }
        }

        public static void Draw(BaseGame game)
        {
            for (int i = 0; i < activeBanners.Count; i++)
            {
                activeBanners[i].Draw(game);
            }
        }

        internal static void ClearText()
        {
            for (int i = 0; i < activeBanners.Count; i++)
            {
                activeBanners[i].ClearText();
            }
        }

        internal static bool IsDisplaying(BannerType type)
        {
            for (int i = 0; i < activeBanners.Count; i++)
            {
                if (activeBanners[i].currentType == type)
                    return true;
            }

            return false;
        }

        internal static void ShowKey()
        {
            for (int i = 0; i < activeBanners.Count; i++)
            {
                activeBanners[i].ShowControl = true;
            }
        }

        /// <summary>
        /// Returns the most recently added banner, or null when the list is empty.
        /// </summary>
        internal static ScreenBanner GetLatestBanner()
        {
            if (activeBanners.Count > 0)
                return activeBanners[activeBanners.Count - 1];

            return null;
        }
    }
}
