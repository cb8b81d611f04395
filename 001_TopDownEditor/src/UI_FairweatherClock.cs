/*
 * Draws the clock panel of the play-game HUD from global game state: a base sprite, a season
 * sprite, a sprite that orbits with the time of day with the hour printed on it, and the day
 * number. While the WatermanReminder item is held, it also draws a mail icon and a reminder icon.
 * The mail animation frame is a static field, so it persists between calls and is shared by every
 * caller.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class UI_FairweatherClock
    {
		/// <summary>
		/// Offset 0 to 3 added to the mail sprite index; Draw advances it only while unread mail is
		/// shown, so otherwise it keeps its last value.
		/// </summary>
		static int MailFrame = 0;
		public static void Draw(BaseGame game, bool timemoving)
		{
            UI_Helpers.DrawSprite(game, 7918, UIPositionManager.FairweatherClock.OnScreenPosition, Color.White);

            // Any season value other than 2, 3 or 4 keeps this default sprite.
            int seasonSprite = 7931;
            if (GameStatePlayGame.CURRENT_SEASON == 2)
            { seasonSprite = 7935; }
            if (GameStatePlayGame.CURRENT_SEASON == 3)
            { seasonSprite = 7939; }
            if (GameStatePlayGame.CURRENT_SEASON == 4)
            { seasonSprite = 7943; }
            UI_Helpers.DrawSprite(game, seasonSprite, UIPositionManager.FairweatherClock.OnScreenPosition + new Point(82, 24), Color.White);

            int orbitSpeed = 84;

            // The orbit is centred 77 px right of the FairweatherMachination position, not the
            // clock. The second argument is half the day's minutes less 90, so 0 minutes gives -90
            // and 720 gives 270.
            Vector2 OrbitPosition = VectorMath.GetPositionOnCircle(
                UIPositionManager.FairweatherMachination.OnScreenPosition.ToVector2() + new Vector2(77, 0f), 
                ((GameStatePlayGame.GetDayTimeInMinutes() * 0.5f)  -90), 
                orbitSpeed);
            var drawnSize = UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, GetOrbitSprite(), OrbitPosition.ToPoint());

            game.DrawStyledString(GameStatePlayGame.TimeOfDay.ToString(), OrbitPosition.ToPoint().ToVector2(), TextStyleEnum.HEADLINE, TextAlignment.CENTER, GlobalFonts.GUIFont);

            game.DrawStyledString("Day", UIPositionManager.FairweatherMachination.OnScreenPosition.ToVector2() + new Vector2(36, 4), TextStyleEnum.HEADLINE, TextAlignment.CENTER, GlobalFonts.GUIFont);
            game.DrawStyledString(GameStatePlayGame.CURRENT_DAY.ToString(), UIPositionManager.FairweatherMachination.OnScreenPosition.ToVector2() + new Vector2(120, 4), TextStyleEnum.HEADLINE, TextAlignment.CENTER, GlobalFonts.GUIFont);

            if (GameStatePlayGame.HasFairweatherItem(FairweatherItemID.WatermanReminder))
            {
			    if (GameStatePlayGame.player.HasNewMailsToRead())
			    {
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, (26137 + MailFrame), UIPositionManager.FairweatherClock.OnScreenPosition + new Point(100, 126));
                    // The frame steps only on ticks where Counter is a multiple of 20, wrapping 3
                    // back to 0, so the icon cycles through 26137 to 26140.
                    if (GameStatePlayGame.Counter % 20 == 0)
                    {
                        MailFrame++;
                        if (MailFrame > 3)
                        { MailFrame = 0; }
                    }
			    }

                if (GameStatePlayGame.HasFairweatherItem(FairweatherItemID.WatermanReminder))
                {
                    // A reminder stored for today makes the icon flip between 7930 and 7929 as
                    // Counter crosses 50; a calendar event alone draws 7929 steadily.
                    if (UI_Calendar.HasCalendarEventToday() || GameStatePlayGame.saveData.PlayerData.DayReminders.Contains(GameStatePlayGame.CURRENT_DAY))
                    {
                        if (GameStatePlayGame.saveData.PlayerData.DayReminders.Contains(GameStatePlayGame.CURRENT_DAY))
                        {
                            UI_Helpers.DrawCenteredSprite(game, (7929 + (GameStatePlayGame.Counter < 50 ? 1 : 0)), UIPositionManager.FairweatherClock.OnScreenPosition + new Point(100, 84), Color.White);
                        }
                        else
                        {
                            UI_Helpers.DrawCenteredSprite(game, 7929, UIPositionManager.FairweatherClock.OnScreenPosition + new Point(100, 84), Color.White);
                        }
                    }
                }
            }
		}

        private static int GetOrbitSprite()
        {
            // At night the index is 7919 plus a day number mod 8, so 7919 to 7926. Before hour 6
            // the previous day is used: day 9 at hour 3 gives 7919, and day 9 at hour 22 gives
            // 7920.
            if (GameStatePlayGame.IsNight())
            {
                if (GameStatePlayGame.TimeOfDay < 6)
                { return 7920 - 1 + ((GameStatePlayGame.CURRENT_DAY - 1) % 8 ); }
                else
                { return 7920 - 1 + (GameStatePlayGame.CURRENT_DAY % 8); }
            }

            return 7928;
        }
    }
}
