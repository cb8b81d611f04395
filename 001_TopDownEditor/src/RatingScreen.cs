/*
 * Plays a frame-counted reveal of a finished item's ratings. SetValues works out the durability,
 * sharpness and ore star ratings, averages them into an overall rating and places the four star
 * windows. After that, Draw must be called once per frame, because it both advances a five-stage
 * state machine and renders. The stages are dropdown, durability fill, sharpness fill, result
 * pause, then idle. Each stage after the first starts at a count of -10, which gives a short pause
 * before its animation begins. The item sprite and its name are drawn in every stage.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
	/// <summary>
	/// Fancy effect that plays when finishing a blacksmith minigame task. It calculates the star rating and other goodies.
	/// </summary>
	class RatingScreen
	{
		/// <summary>
		/// Stage lengths in Draw calls, compared against currentCount: 60 for the dropdown, 40 for
		/// each bar fill and 10 before the overall stars are completed.
		/// </summary>
		private int DropdownCount = 60;
		private int FilledDurability, EndDurability, MaxDurability, DurabilityCount= 40;
		private int FilledSharpness, EndSharpness, MaxSharpness, SharpnessCount = 40;
		private int ResultCount = 10;
		/// <summary>
		/// Incremented once per Draw call and set to -10 on each stage change, so stages 2 to 4
		/// spend ten calls idle before they animate or finish.
		/// </summary>
		private int currentCount = 0;
		/// <summary>
		/// Runs from 1 to 5; Draw only moves it forward, and SetValues sets it back to 1.
		/// </summary>
		private int CurrentStage = 1;
		
		StarRatingWindow durabilityStarRating = new StarRatingWindow();
		StarRatingWindow sharpnessStarRating = new StarRatingWindow();
		StarRatingWindow oreStarRating = new StarRatingWindow();
		internal StarRatingWindow overallStarRating = new StarRatingWindow();
		private int barLength = 250;
		
		private bool UsesSharpen = false;
		private BlacksmithBalancing balancing;
		FilledMould currentlyWorkingOn;
		PickupableObject result;

		/// <summary>
		/// A null result throws, because DrawItem reads the result's sprite and name on every
		/// frame.
		/// </summary>
		internal RatingScreen(BlacksmithBalancing balancing, FilledMould currentlyWorkingOn, PickupableObject result)
		{
			this.balancing = balancing;
			this.currentlyWorkingOn = currentlyWorkingOn;
			this.result = result;
			if (result == null)
				throw new System.Exception("Unexpected missing result");
		}
		
		public void SetValues(int EndDura, int MaxDura, int EndSharp, int MaxSharp, bool usesSharpen)
		{
			// Starts the reveal again from the dropdown with both bars empty.
			CurrentStage = 1;
			FilledDurability = 0;
			EndDurability = EndDura;
			MaxDurability = MaxDura;
			UsesSharpen = usesSharpen;
			
			FilledSharpness = 0;
			EndSharpness = EndSharp;
			MaxSharpness = MaxSharp;
			
			// Each star window sits a fixed offset below its section heading, so moving a
			// heading's position also moves its stars.
			durabilityStarRating.Init(balancing.GetDurabilityRating(currentlyWorkingOn.OreID, EndDura), new Point(0, UIPositionManager.RatingScreen_Durability.OnScreenPosition.Y+50), false);
			sharpnessStarRating.Init(balancing.GetSharpnessRating(EndSharp), new Point(0, UIPositionManager.RatingScreen_Sharpness.OnScreenPosition.Y+50), false);
			oreStarRating.Init(currentlyWorkingOn.OreQuality, new Point(0, UIPositionManager.RatingScreen_Ore.OnScreenPosition.Y+30), false);
			int overallrate;
			// Integer division at each step, for example durability 4, sharpness 3, ore 5 gives
			// ((4+3)/2 + 5)/2 = (3+5)/2 = 4; without sharpening, durability 4 and ore 5 give
			// (4+5)/2 = 4.
			if (UsesSharpen)
				overallrate = ((durabilityStarRating.rating + sharpnessStarRating.rating)/2 + oreStarRating.rating)/2;
			else
				overallrate = (durabilityStarRating.rating + oreStarRating.rating)/2;
			overallStarRating.Init(overallrate, new Point(0, UIPositionManager.RatingScreen_Overall.OnScreenPosition.Y+30), true);
		}
		
		private bool debugset;
		
		/// <summary>
		/// Sets the overall rating directly, and from then on Draw leaves out the ore, durability
		/// and sharpness sections.
		/// </summary>
		internal void DebugRatingSet(int rating)
		{
			debugset = true;
			overallStarRating.rating = rating;
		}
		
		internal void Draw(BaseGame game)
		{
			// State advances here rather than in a separate update, so the animation speed depends
			// on how often Draw is called.
			currentCount++;

			oreStarRating.ManualUpdate();
			durabilityStarRating.ManualUpdate();
			if (UsesSharpen)
				sharpnessStarRating.ManualUpdate();
			overallStarRating.ManualUpdate();
			
			switch (CurrentStage)
			{
				case 1:
					if (currentCount > DropdownCount)
					{
						CurrentStage = 2;
						currentCount = -10;
					}
					
					break;
				case 2:
					if (currentCount > DurabilityCount)
					{
						// Snaps to the exact end value, because the interpolation below stops
						// running once the count passes DurabilityCount.
						FilledDurability = EndDurability;
						CurrentStage = 3;
						currentCount = -10;
						durabilityStarRating.FillRemainingStars();
						oreStarRating.FillRemainingStars();
					}
					else if (currentCount >= 0)
					{
						// Linear interpolation from 0 to EndDurability over DurabilityCount calls,
						// for example EndDurability 80 at count 20 gives 80*20/40 = 40.
						FilledDurability = (int)PennerDoubleAnimation.Linear(currentCount, 0, EndDurability, DurabilityCount);
						// A star is added only when the rating of the value filled so far goes
						// above the stars already shown, so stars appear as the bar crosses rating
						// thresholds.
						if (balancing.GetDurabilityRating(currentlyWorkingOn.OreID, FilledDurability) >
						    durabilityStarRating.GetCurrentStars()) 
							durabilityStarRating.AddStar();
						oreStarRating.AddStar();
					}

					break;
					

				case 3:
					// Without sharpening, this stage ends on its first call, but the sharpness
					// stars are still completed.
					if ((currentCount > SharpnessCount) || !UsesSharpen)
					{
						CurrentStage = 4;
						currentCount = -10;
						sharpnessStarRating.FillRemainingStars();
					}
					else if (currentCount >= 0)
					{
						FilledSharpness = (int)PennerDoubleAnimation.Linear(currentCount, 0, EndSharpness, SharpnessCount);
						if (balancing.GetSharpnessRating(FilledSharpness) > sharpnessStarRating.GetCurrentStars()) 
							sharpnessStarRating.AddStar();
					}

					break;
				
				case 4:
					if (currentCount > ResultCount)
					{
						CurrentStage = 5;
						currentCount = -10;
						overallStarRating.FillRemainingStars(false);
					}

					break;
				case 5:
					break;
					
			}

			DrawDropdownBox(game);
			// Sections appear cumulatively, so later stages keep drawing everything revealed
			// earlier.
			if (CurrentStage >= 2 && !debugset)
				DrawOreRating(game);
			if (CurrentStage >= 2 && !debugset)
				DrawDurabilityBarAndRating(game);
			if (CurrentStage >= 3 && !debugset && UsesSharpen)
				DrawSharpnessBarAndRating(game);
			if (CurrentStage >= 4)
				DrawResult(game);
			DrawItem(game);
		}

		private void DrawDropdownBox(BaseGame game)
		{
			UI_TileBox ToDraw;
			ToDraw = new UI_TileBox(UIPositionManager.RatingScreen_ResultBox.OnScreenRect, GameStatePlayGame.HiGreenTileBoxSource);
			ToDraw.Draw(game);			
		}

		private void DrawResult(BaseGame game)
		{
			game.DrawStyledString("Overall",new Vector2(BaseGame.GameWindowWidth/2,
				UIPositionManager.RatingScreen_Overall.OnScreenPosition.Y ),
				TextStyleEnum.HEADING_SMALL,TextAlignment.CENTER);
			overallStarRating.Draw(game);			
		}
		
		private void DrawItem(BaseGame game)
		{
			int midPoint = BaseGame.GameWindowWidth/2;
			Point startPoint;
			// The sprite is drawn at twice its source size, centred horizontally with its bottom
			// edge at y = 100.
			startPoint = BaseGame.allSprites.sprites[3170].sourceSize * new Point(2);
			UI_Helpers.DrawSpriteAndGetDrawnSize(game,3170, new Point(midPoint-startPoint.X/2, 100-startPoint.Y));
			// The vertical centre of that sprite, used to centre the result item on top of it.
			float midPointY = 100 - startPoint.Y/2f;
			
			startPoint = BaseGame.allSprites.GetExpandedSprite(result.spriteIdx).sourceSize * new Point(2); 
			game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(result.spriteIdx),
				new Rectangle(
					midPoint - startPoint.X/2, 
					(int)(midPointY - startPoint.Y/2f), 
					startPoint.X, 
					startPoint.Y
				), 
				Color.White);
			game.DrawStyledString(result.Name,new Vector2(BaseGame.GameWindowWidth/2,120),
				TextStyleEnum.TITLE,TextAlignment.CENTER,GlobalFonts.HeadingsFont);			
		}
		
		private void DrawSharpnessBarAndRating(BaseGame game)
		{
			game.DrawStyledString("Sharpness",new Vector2(BaseGame.GameWindowWidth/2,
				UIPositionManager.RatingScreen_Sharpness.OnScreenPosition.Y),
				TextStyleEnum.HEADING_SMALL,TextAlignment.CENTER);
			game.DrawColoredRectangle(new Rectangle(BaseGame.GameWindowWidth/2-barLength/2, 
				UIPositionManager.RatingScreen_Sharpness.OnScreenPosition.Y + 20, barLength, 8),Color.White);
			// The fill is inset by one pixel and shortened by 4, for example FilledSharpness 50 of
			// MaxSharpness 100 gives 0.5*250-4 = 121 pixels.
			game.DrawColoredRectangle(new Rectangle(BaseGame.GameWindowWidth/2-barLength/2 + 1, 
				UIPositionManager.RatingScreen_Sharpness.OnScreenPosition.Y + 21, (int) (((double)FilledSharpness/MaxSharpness)*barLength-4), 6), 
				Color.Black);
			
			sharpnessStarRating.Draw(game);
		}

		private void DrawDurabilityBarAndRating(BaseGame game)
		{
			game.DrawStyledString("Durability",new Vector2(BaseGame.GameWindowWidth/2,
				UIPositionManager.RatingScreen_Durability.OnScreenPosition.Y),
				TextStyleEnum.HEADING_SMALL,TextAlignment.CENTER);
			game.DrawColoredRectangle(new Rectangle(BaseGame.GameWindowWidth/2-barLength/2, 
				UIPositionManager.RatingScreen_Durability.OnScreenPosition.Y+20, barLength, 8),Color.White);
			// Filled durability is clamped to the maximum, so the fill never grows past the white
			// background bar.
			game.DrawColoredRectangle(new Rectangle(BaseGame.GameWindowWidth/2-barLength/2 + 1, 
				UIPositionManager.RatingScreen_Durability.OnScreenPosition.Y+21, (int) (((double)System.Math.Min(MaxDurability,FilledDurability)/MaxDurability)*barLength-4), 6), 
				Color.Black);
			
			durabilityStarRating.Draw(game);
		}

		private void DrawOreRating(BaseGame game)
		{
			game.DrawStyledString("Ore Quality",new Vector2(BaseGame.GameWindowWidth/2,
				UIPositionManager.RatingScreen_Ore.OnScreenPosition.Y),
				TextStyleEnum.HEADING_SMALL,TextAlignment.CENTER);
			oreStarRating.Draw(game);
		}
	}
}
