/*
 * Plays a tick-driven animation of a relationship rating change: a popup fills with hearts, the
 * hearts fly into a big heart, the big heart steps through frames, and mini hearts in an arc
 * flash, hold and shrink. Update advances count on each call unless paused, and moves to the next
 * AnimStage once count passes GetCurrentStageDuration. Draw picks sprites and positions from
 * stage, count and the rating and percent fields. SetTest loads new values and restarts, while the
 * debug keys change the same fields without restarting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;

namespace TopDownEditor
{
	public class RelationshipThing
	{
		private int startFrame = 26512;

		//test data
		private int popupheartcount = 5; //1 to 5

		/// <summary>
		/// Draw adds percentchange to this and maps the result onto an offset of 0 to 12 on the big
		/// heart's frame.
		/// </summary>
		private int percentfull = 55; //0 to 100
		private int percentchange = 100; //-100 to 100
		private int oldrating = 4; //1 to 7
		private int newrating = 5; //1 to 7

		/// <summary>
		/// When false, stage runs past End instead of wrapping to Start; no draw case matches then,
		/// so nothing is drawn.
		/// </summary>
		public bool repeat = true;

		//settings
		private int popuphearttime = 12;

		private int miniheartpopintime = 8;
		/// <summary>
		/// A change of exactly 0 counts as going down, which selects the down variants of the
		/// popup, popup hearts and flash frames.
		/// </summary>
		private bool goingup => percentchange > 0;

		/// <summary>
		/// newrating follows whether the percent would pass 100 or drop under 0: startheart 4,
		/// current 80 and delta 30 give 110, so newrating is 5. popupheartcount is one heart per 5
		/// percent of change, clamped to 1..5, so delta 30 gives 6 and then 5, and delta 3 gives 0
		/// and then 1. An overflow at rating 7, or an underflow at 1, clamps back to the same
		/// rating, so ProgressCount skips the change stages.
		/// </summary>
		internal void SetTest(int startheart, int currentpercent, int percentdelta)
		{
			oldrating = startheart;
			percentfull = currentpercent;
			percentchange = percentdelta;
			if (percentfull + percentchange > 100)
			{
				newrating = oldrating + 1;
			}
			else if (percentfull + percentchange < 0)
			{
				newrating = oldrating - 1;
			}
			else
			{
				newrating = oldrating;
			}
			popupheartcount = MathHelper.Clamp(Math.Abs(percentchange / 5), 1, 5);
			newrating = MathHelper.Clamp(newrating, 1, 7);
			Restart();
		}

		internal void Update()
		{
			if (!pause)
				ProgressCount();

			DebugAid();
		}

		/// <summary>
		/// count runs from 0 up to and including the stage duration, so a stage lasts duration + 1
		/// calls; Start, with duration 10, lasts 11. Sounds fire on entering Hearts and
		/// HeartsIntoNPCHeart.
		/// </summary>
		private void ProgressCount()
		{
			if (count < GetCurrentStageDuration())
			{
				count++;
			}
			else
			{
				count = 0;
				stage++;
				if (stage == AnimStage.Hearts)
				{
					SoundManager.PlaySound("HeartTing");
				}
				if (stage == AnimStage.HeartsIntoNPCHeart)
				{
					SoundManager.PlaySound("HeartPlop");
				}
				// With equal ratings, HeartChange and MiniHeartFlash are skipped. Because this
				// check runs before the next one, the level-up sound cannot play for an unchanged
				// rating.
				if (stage == AnimStage.HeartChange && oldrating == newrating)
				{
					stage = AnimStage.MiniHeartHold;
				}
				if (stage == AnimStage.HeartChange && IsNewRatingUp())
				{
					SoundManager.PlaySound("FriendshipLvlIncrease");
				}
				if (stage > AnimStage.End && repeat)
				{
					stage = AnimStage.Start;
				}
			}
		}

		/// <summary>
		/// Runs only in debug mode while Command.Active is not set. OemPlus steps one tick even
		/// while paused. Arrows change the percents by 10 within their ranges, and digits 1 to 7
		/// set oldrating, or newrating with Shift held. None of these recompute newrating or
		/// popupheartcount.
		/// </summary>
		private void DebugAid()
		{
			if (!BaseGame.IsDebugEnabled || Command.Active)
				return;

			//control
			if (BaseGame.WasKeyPressed(Keys.OemPlus))
			{
				ProgressCount();
			}
			if (BaseGame.WasKeyPressed(Keys.Space))
			{
				pause = !pause;
			}
			if (BaseGame.WasKeyPressed(Keys.Home))
			{
				Restart();
			}

			//alter data
			if (BaseGame.WasKeyPressed(Keys.Left))
			{
				percentfull -= 10;
				if (percentfull < 0)
					percentfull = 0;
			}
			if (BaseGame.WasKeyPressed(Keys.Right))
			{
				percentfull += 10;
				if (percentfull > 100)
					percentfull = 100;
			}
			if (BaseGame.WasKeyPressed(Keys.Up))
			{
				percentchange += 10;
				if (percentchange > 100)
					percentchange = 100;
			}
			if (BaseGame.WasKeyPressed(Keys.Down))
			{
				percentchange -= 10;
				if (percentchange < -100)
					percentchange = -100;
			}

			if (BaseGame.WasKeyPressed(Keys.D1))
			{
				if (BaseGame.IsShiftDown())
					newrating = 1;
				else
					oldrating = 1;
			}
			if (BaseGame.WasKeyPressed(Keys.D2))
			{
				if (BaseGame.IsShiftDown())
					newrating = 2;
				else
					oldrating = 2;
			}
			if (BaseGame.WasKeyPressed(Keys.D3))
			{
				if (BaseGame.IsShiftDown())
					newrating = 3;
				else
					oldrating = 3;
			}
			if (BaseGame.WasKeyPressed(Keys.D4))
			{
				if (BaseGame.IsShiftDown())
					newrating = 4;
				else
					oldrating = 4;
			}
			if (BaseGame.WasKeyPressed(Keys.D5))
			{
				if (BaseGame.IsShiftDown())
					newrating = 5;
				else
					oldrating = 5;
			}
			if (BaseGame.WasKeyPressed(Keys.D6))
			{
				if (BaseGame.IsShiftDown())
					newrating = 6;
				else
					oldrating = 6;
			}
			if (BaseGame.WasKeyPressed(Keys.D7))
			{
				if (BaseGame.IsShiftDown())
					newrating = 7;
				else
					oldrating = 7;
			}
		}

		private void Restart()
		{
			stage = AnimStage.Start;
			count = 0;
		}

		/// <summary>
		/// Hearts allows popuphearttime per popup heart (5 hearts give 60), which matches the
		/// reveal times in DrawPopupHearts. HeartsIntoNPCHeart allows 15 per heart, which matches
		/// the stagger in GetPopupHeartOffset. Every enum member has a case, so the default only
		/// serves stages past End.
		/// </summary>
		private int GetCurrentStageDuration()
		{
			switch (stage)
			{
				default: return 25;
				case AnimStage.Start:
					return 10;
				case AnimStage.PopupAppear:
					return 50;
				case AnimStage.Popup:
					return 15;
				case AnimStage.Hearts:
					return popuphearttime * popupheartcount;
				case AnimStage.PopupFade:
					return 20;
				case AnimStage.NPCHeartAppear:
					return oldrating * miniheartpopintime;
				case AnimStage.HeartsIntoNPCHeart:
					return 15 * popupheartcount;
				case AnimStage.HeartChange:
					return 60;
				case AnimStage.MiniHeartFlash:
					return 60;
				case AnimStage.MiniHeartHold:
					return 30;
				case AnimStage.MiniHeartsDisappear:
					return 40;
				case AnimStage.End:
					return 50;
			}
		}

		internal void Draw(BaseGame game, Point popuppos, Point heart)
		{
			Point popupstart = popuppos;
			Point miniheartstart = heart + new Point(25, 30);
			Point bigheartstart = heart;
			// This must be set before DrawPopupHearts runs, because GetPopupHeartOffset reads it;
			// the flying hearts end at popuppos plus this, which is heart + (10, 10).
			popupToBigHeart = bigheartstart - popupstart + new Point(10);

			// The value shown is percentfull before HeartsIntoNPCHeart and a linear blend toward
			// percentfull + percentchange during it. After that it is the wrapped final value, and
			// during MiniHeartFlash it ramps only the part past the rating boundary.
			int intermediatepercent = percentfull;
			if (stage == AnimStage.MiniHeartFlash)
			{
				if (intermediatepercent + percentchange > 100)
				{
					// Overflow: percentfull 80 with change 30 leaves 10 past 100, so the value
					// ramps from 0 to 10 over the 60-tick stage; at count 30 it is 5.
					intermediatepercent = (int)((double)count / GetCurrentStageDuration() * (intermediatepercent + percentchange - 100));
				}
				else if (intermediatepercent + percentchange < 0)
				{
					// Underflow: percentfull 20 with change -30 is 10 below 0, so the value ramps
					// from 100 down to 90; at count 30 it is 95.
					intermediatepercent = 100 + (int)((double)count / GetCurrentStageDuration() * (intermediatepercent + percentchange));
				}
			}
			else if(stage > AnimStage.HeartsIntoNPCHeart)
			{
				intermediatepercent += percentchange;
			}
			else if (stage == AnimStage.HeartsIntoNPCHeart)
			{
				intermediatepercent += (int)((double)count / GetCurrentStageDuration() * (percentchange));
			}

			// While the hearts fly in, the value is clamped to 0..100; in later stages it wraps by
			// 100, so a final 110 shows as 10 and -10 shows as 90.
			if (intermediatepercent < 0)
			{
				if (stage == AnimStage.HeartsIntoNPCHeart)
				{
					intermediatepercent = 0;
				}
				else
				{
					intermediatepercent += 100;
				}
			}
			else if (intermediatepercent > 100)
			{
				if (stage == AnimStage.HeartsIntoNPCHeart)
				{
					intermediatepercent = 100;
				}
				else
				{
					intermediatepercent -= 100;
				}
			}
			// Maps 0..100 onto 0..12 with truncation: 55 gives 6.6, which becomes 6.
			int heartpercent = (int)((intermediatepercent / 100f) * 12);

			if(stage == AnimStage.MiniHeartFlash && !goingup)
			{
				heartpercent = -heartpercent;
			}

			switch (stage)
			{
				case AnimStage.PopupAppear:
					UI_Helpers.DrawExpandedSprite(game, GetPopupSprite(), popupstart, Color.White * ((float)count / GetCurrentStageDuration()));
					break;
				case AnimStage.Popup:
					UI_Helpers.DrawExpandedSprite(game, GetPopupSprite(), popupstart);
					break;
				case AnimStage.Hearts:
					UI_Helpers.DrawExpandedSprite(game, GetPopupSprite(), popupstart);
					DrawPopupHearts(game, popupstart);
					break;
				case AnimStage.PopupFade:
					UI_Helpers.DrawExpandedSprite(game, GetPopupSprite(), popupstart, Color.White * ((float)(GetCurrentStageDuration() - count) / GetCurrentStageDuration()));
					DrawPopupHearts(game, popupstart);
					break;
				case AnimStage.NPCHeartAppear:
					DrawPopupHearts(game, popupstart);
					UI_Helpers.DrawExpandedSprite(game, (GetOldHeartStartFrame() + heartpercent), bigheartstart);
					//Mini Hearts pop in
					DrawMiniHeartsAppear(game, miniheartstart, true);
					break;
				case AnimStage.HeartsIntoNPCHeart:
					//popup hearts move towards the big heart
					DrawPopupHearts(game, popupstart);
					int cachedpercent = heartpercent != 0 ? -19 : 0;
					if (heartpercent == 0 && !goingup)
						cachedpercent = 19;

					UI_Helpers.DrawExpandedSprite(game, (GetOldHeartStartFrame() + heartpercent + cachedpercent), bigheartstart);
					DrawMiniHeartsAppear(game, miniheartstart, false);
					break;
				case AnimStage.HeartChange:
					// The frame steps every 10 ticks from GetHeartChangeSprite: up to 5 steps
					// forward on a rise (reached at count 50), or up to 6 back otherwise (reached
					// at 60).
					if (IsNewRatingUp())
					{
						UI_Helpers.DrawExpandedSprite(game, GetHeartChangeSprite() + (Math.Min(5, (count / 10))), bigheartstart);
					}
					else
					{
						UI_Helpers.DrawExpandedSprite(game, GetHeartChangeSprite() - (Math.Min(6, (count / 10))), bigheartstart);
					}
					DrawMiniHeartsAppear(game, miniheartstart, false);
					break;
				case AnimStage.MiniHeartFlash:
					// The big heart uses the new rating's frames, shifted by a further -19 when
					// going down. The mini heart count is newrating on a rise and oldrating on a
					// drop, and all of them use the newrating sprite.
					UI_Helpers.DrawExpandedSprite(game, (GetNewHeartStartFrame() + heartpercent + (!goingup ? -19 : 0)), bigheartstart);
					//mini hearts going up to max with the big hearts up to max, only the last new is different
					for (int i = 0; i < (IsNewRatingUp() ? newrating : oldrating); i++)
					{
						// Places mini heart i at radius 32 around miniheartstart, at angles from
						// -180 in steps of 30, so slot 6 sits at 0.
						Point relativeheartpos = miniheartstart + VectorMath.GetPositionOnCircle(Vector2.Zero, -180 + (i * (180 / 6.0f)), 32).ToPoint();
						if (i == (IsNewRatingUp() ? newrating - 1 : oldrating - 1))
						{
							// Only the last heart flashes: count % 20 above 10 picks the plain
							// sprite, otherwise the sprite shifted by 7 on a rise or 14 on a drop,
							// so it alternates about every 10 ticks.
							UI_Helpers.DrawExpandedSprite(game, count % 20 > 10 ? GetMiniHeartSprite(newrating) : GetMiniHeartSprite(newrating) + (IsNewRatingUp() ? 7 : 14), relativeheartpos);
						}
						else
						{
							UI_Helpers.DrawExpandedSprite(game, GetMiniHeartSprite(newrating), relativeheartpos);
						}
					}
					break;
				case AnimStage.MiniHeartHold:
					UI_Helpers.DrawExpandedSprite(game, (GetNewHeartStartFrame() + heartpercent), bigheartstart);
					for (int i = 0; i < newrating; i++)
					{
						Point relativeheartpos = miniheartstart + VectorMath.GetPositionOnCircle(Vector2.Zero, -180 + (i * (180 / 6.0f)), 32).ToPoint();
						UI_Helpers.DrawExpandedSprite(game, GetMiniHeartSprite(newrating), relativeheartpos);
					}
					break;
				case AnimStage.MiniHeartsDisappear:
					UI_Helpers.DrawExpandedSprite(game, (GetNewHeartStartFrame() + heartpercent), bigheartstart);
					for (int i = 0; i < newrating; i++)
					{
						Point relativeheartpos = miniheartstart + VectorMath.GetPositionOnCircle(Vector2.Zero, -180 + (i * (180 / 6.0f)), 32).ToPoint();
						// Shrinks in two steps: an offset of 0 for counts 0 to 14, 7 for 15 to 29,
						// and 14 from 30 on.
						UI_Helpers.DrawExpandedSprite(game, GetMiniHeartSprite(newrating) - Math.Min(14, ((count / 15) * 7)), relativeheartpos);
					}
					break;
				case AnimStage.End:
					//draw a full new bar
					UI_Helpers.DrawExpandedSprite(game, (GetNewHeartStartFrame() + heartpercent), bigheartstart);
					break;
			}

			if (GameStatePlayGame.DrawDebug)
			{
				game.DrawStyledString("Stage: " + stage.ToString(), new Vector2(10, 400));
				game.DrawStyledString(count + ": " + GetCurrentStageDuration(), new Vector2(10, 440));
				game.DrawStyledString(percentfull + "%", new Vector2(10, 460));
				game.DrawStyledString(oldrating + " to " + newrating, new Vector2(10, 480), TextStyleEnum.FRIENDSHIP_LEVEL);
				game.DrawStyledString((goingup ? "UP" : "DOWN") + percentchange + "%", new Vector2(10, 500), TextStyleEnum.FRIENDSHIP_LEVEL);
				game.DrawStyledString(pause ? "Paused" : "", new Vector2(10, 520), TextStyleEnum.FRIENDSHIP_LEVEL);
			}
		}

		/// <summary>
		/// Draws oldrating mini hearts in the same arc as the later stages. With popin, the sprites
		/// are offset by 14 for counts 0 to 9, by 7 for 10 to 19, and by 0 from 20.
		/// </summary>
		private void DrawMiniHeartsAppear(BaseGame game, Point miniheartstart, bool popin)
		{
			for (int i = 0; i < oldrating; i++)
			{
				Point relativeheartpos = miniheartstart + VectorMath.GetPositionOnCircle(Vector2.Zero, -180 + (i * (180 / 6.0f)), 32).ToPoint();
				UI_Helpers.DrawExpandedSprite(game, GetMiniHeartSprite(oldrating) - (popin ? Math.Max(0, (2 - count / 10) * 7) : 0), relativeheartpos);
			}
		}

		private int GetPopupSprite()
		{
			return 24797 + ((oldrating - 1) * 2) + (goingup ? 0 : 1);
		}

		private bool IsNewRatingUp()
		{
			return newrating > oldrating;
		}

		private int GetHeartChangeSprite()
		{
			if (newrating < oldrating)
				return GetOldHeartStartFrame() + 19; //19 frames of heart frames

			return GetOldHeartStartFrame() - 5;
		}

		private int GetMiniHeartSprite(int rating)
		{
			return 24984 - (rating - 1);
		}

		private int GetOldHeartStartFrame()
		{
			if (stage != AnimStage.MiniHeartFlash || goingup)
				return startFrame - ((oldrating - 1) * 57);
			else
				return startFrame - ((oldrating - 1) * 57) + 12;
		}

		private int GetNewHeartStartFrame()
		{
			if (stage != AnimStage.MiniHeartFlash || goingup)
				return startFrame - ((newrating - 1) * 57);
			else
				return startFrame - ((newrating - 1) * 57) + 12;
		}

		/// <summary>
		/// During Hearts, heart k appears once count exceeds k * popuphearttime (12, 24, 36 or 48
		/// ticks). In every other stage all popupheartcount hearts are drawn at once, at offsets
		/// that differ for up and down.
		/// </summary>
		private void DrawPopupHearts(BaseGame game, Point offset)
		{
			int spritenum = goingup ? 25014 : 25002;

			UI_Helpers.DrawExpandedSprite(game, spritenum, offset + GetPopupHeartOffset(0, goingup ? new Point(-4, 38) : new Point(-10, 34)));

			if (stage != AnimStage.Hearts || count > popuphearttime)
				if (popupheartcount > 1)
					UI_Helpers.DrawExpandedSprite(game, spritenum, offset + GetPopupHeartOffset(1, goingup ? new Point(14, 16) : new Point(18, 20)));

			if (stage != AnimStage.Hearts || count > popuphearttime * 2)
				if (popupheartcount > 2)
					UI_Helpers.DrawExpandedSprite(game, spritenum, offset + GetPopupHeartOffset(2, goingup ? new Point(46, 10) : new Point(46, 6)));

			if (stage != AnimStage.Hearts || count > popuphearttime * 3)
				if (popupheartcount > 3)
					UI_Helpers.DrawExpandedSprite(game, spritenum, offset + GetPopupHeartOffset(3, goingup ? new Point(78, 16) : new Point(74, 20)));

			if (stage != AnimStage.Hearts || count > popuphearttime * 4)
				if (popupheartcount > 4)
					UI_Helpers.DrawExpandedSprite(game, spritenum, offset + GetPopupHeartOffset(4, goingup ? new Point(96, 38) : new Point(102, 34)));
		}

		/// <summary>
		/// Heart k waits 15 * k ticks into HeartsIntoNPCHeart, then eases with SmoothStep from
		/// startpoint to popupToBigHeart over 15 ticks. For example, heart 2 moves during counts 31
		/// to 45 and then stays at the end point.
		/// </summary>
		private Point GetPopupHeartOffset(int heart, Point startpoint)
		{
			if (stage == AnimStage.HeartsIntoNPCHeart && count > (heart * 15))
			{
				Vector2 lerpedpos = Vector2.SmoothStep(Vector2.Zero, popupToBigHeart.ToVector2() - startpoint.ToVector2(), Math.Min(1, (count - (heart * 15)) / 15f));
				return startpoint + lerpedpos.ToPoint();
			}
			else
			{
				return startpoint;
			}
		}

		private AnimStage stage;
		private int count;

		private bool pause;
		
		private Point popupToBigHeart;

		/// <summary>
		/// Member order is the playback order: ProgressCount increments the stage and Draw compares
		/// stages with &gt; and &lt;, so reordering the members changes behaviour.
		/// </summary>
		private enum AnimStage
		{
			Start,

			//a popup fades in
			PopupAppear,
			Popup,

			//hearts get added to popup with a sound
			Hearts,

			//popup fades
			PopupFade,

			//the big heart and the mini hearts appear
			NPCHeartAppear,

			//the hearts fly from popup to big heart
			HeartsIntoNPCHeart,

			//the big heart changes frames up or down
			HeartChange,

			/*
			 * Flashes heart increments up, or falters down to new rating
			 */
			MiniHeartFlash,

			MiniHeartHold,

			//Mini hearts shrink away
			MiniHeartsDisappear,
			End
		}
	}
}
