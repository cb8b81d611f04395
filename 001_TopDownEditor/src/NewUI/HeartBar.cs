/*
 * Shows a sim's friendship rating as three purple hearts left of a middle heart and three red
 * hearts right of it. The rating comes from the sim's cumulative happiness plus an offset that
 * SetHappinessOffset can add. UpdateSprites picks the middle sprite and the visible hearts from
 * the rating. It is called by the constructor and by SetHappinessOffset, and also every frame when
 * there is no progress bar. With showPartialProgress, Update instead sizes a bar under the hearts
 * that grows right in red or left in purple from a center gap.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor.NewUI {
	internal class HeartBar : UIElementBase {
		/// <summary>
		/// A neutral rating fills half a step each way; each further rating adds a full 14-pixel
		/// step.
		/// </summary>
		private const int PROGRESS_HALF_WIDTH = 7;
		private const int PROGRESS_FULL_WIDTH = PROGRESS_HALF_WIDTH * 2;

		private UISprite heartMiddle;
		private UISprite[] purpleHearts;
		private UISprite[] redHearts;
		private ScriptSimBase sim;
		private ThreeSlice progressBar;
		private bool small;
		private int offsetHappiness;

		public HeartBar( UIElementBase parent, Point offset, ScriptSimBase sim, UISimRow.Styles style, bool showPartialProgress = false ) : base( parent, new Rectangle( offset.X, offset.Y, 84, 13 ), false ) {
			this.sim = sim;
			// Paper style uses the smaller heart sprites and tighter spacing, e.g. purple hearts
			// at x 0, 7, 14 rather than 1, 14, 27.
			small = style == UISimRow.Styles.Paper;

			new UISprite( this, "UI/Status", style == UISimRow.Styles.Paper ? "hearts_back_paper" : style == UISimRow.Styles.Stone ? "hearts_back_stone" : "hearts_back" );

			purpleHearts = new UISprite[3];
			redHearts = new UISprite[3];

			for ( int i = 0; i < 3; i++ ) {
				purpleHearts[i] = new UISprite( this, "UI/Status", small ? "heart_purple_small" : "heart_purple", new Point( small ? i * 7 : 1 + i * 13, 1 ) );
			}
			for ( int i = 0; i < 3; i++ ) {
				redHearts[i] = new UISprite( this, "UI/Status", small ? "heart_red_small" : "heart_red", new Point( small ? 29 + i * 7 : 47 + i * 13, 1 ) );
			}

			heartMiddle = new UISprite( this, "UI/Status", small ? "heart_middle_small" : "heart_middle", new Point( small ? 24 : 41, small ? 0 : 1 ) );

			if ( showPartialProgress ) {
				UISprite progressMask = new UISprite( this, "UI/Status", "hearts_progress", new Point( 6, 13 ) );
				progressBar = new ThreeSlice( progressMask, "UI/Status", "hearts_progress_red", new Point( 1, 1 ), 0, null, 0, false, false, TextStyleEnum.NewUI, true, false );
				new UISprite( progressMask, "UI/Status", "hearts_progress_cover" );
			}

			UpdateSprites( false );
		}

		/// <summary>
		/// Shows a tentative change to happiness. With animateChanges, hearts that change spring in
		/// or out and post a notice.
		/// </summary>
		public void SetHappinessOffset( int offset, bool animateChanges ) {
			offsetHappiness = offset;
			UpdateSprites( animateChanges );
		}

		/// <summary>
		/// Lets callers wait until heart springs finish.
		/// </summary>
		public bool IsAHeartAnimating() {
			foreach ( var heart in redHearts ) {
				if ( heart.Animating ) {
					return true;
				}
			}
			foreach ( var heart in purpleHearts ) {
				if ( heart.Animating ) {
					return true;
				}
			}
			return false;
		}

		protected override void Update() {
			int cumulative = sim.saveData.HappinessCumulative + offsetHappiness;

			FriendshipRating rating = PlayerOpinion.RatingFromCumulative( cumulative );
			float progress = sim.Opinion.GetRatingProgress( cumulative );

			// With a bar, the heart sprites are not refreshed here; they change only through the
			// constructor and SetHappinessOffset.
			if ( progressBar != null ) {
				progressBar.SetSprite( "hearts_progress_red" );

				if ( rating == FriendshipRating.Neutral ) {
					// Remaps neutral progress from 0..1 to -1..1. For example, 0.75 becomes 0.5, a
					// 4-pixel red bar starting at x 39. 0.25 becomes -0.5, a 4-pixel purple bar
					// ending at x 34.
					progress -= 0.5f;
					progress *= 2;

					if ( progress >= 0 ) {
						progressBar.Offset.Width = (int) Math.Round( (float) PROGRESS_HALF_WIDTH * progress );
						progressBar.Offset.X = 39;
					}
					else {
						progressBar.SetSprite( "hearts_progress_purple" );
						progressBar.Offset.Width = (int) Math.Round( (float) PROGRESS_HALF_WIDTH * Math.Abs( progress ) );
						progressBar.Offset.X = 34 - progressBar.Offset.Width;
					}
				}
				else if ( rating > FriendshipRating.Neutral ) {
					switch ( rating ) {
						case FriendshipRating.Friendly:
							// Friendly fills 7 to 21 px, Like 21 to 35, and Love the full 35.
							progressBar.Offset.Width = PROGRESS_HALF_WIDTH + (int) Math.Round( progress * PROGRESS_FULL_WIDTH );
							break;
						case FriendshipRating.Like:
							progressBar.Offset.Width = PROGRESS_HALF_WIDTH + (int) Math.Round( (1 + progress) * PROGRESS_FULL_WIDTH );
							break;
						case FriendshipRating.Love:
							progressBar.Offset.Width = PROGRESS_FULL_WIDTH * 2 + PROGRESS_HALF_WIDTH;
							break;
					}
					progressBar.Offset.X = 39;
				}
				else {
					progressBar.SetSprite( "hearts_progress_purple" );
					// Progress is inverted so the purple bar lengthens as the rating falls. X = 34
					// - width keeps its right end fixed at 34.
					progress = 1 - progress;

					switch ( rating ) {
						case FriendshipRating.Unfriendly:
							progressBar.Offset.Width = PROGRESS_HALF_WIDTH + (int) Math.Round( progress * PROGRESS_FULL_WIDTH );
							break;
						case FriendshipRating.Dislike:
							progressBar.Offset.Width = PROGRESS_HALF_WIDTH + (int) Math.Round( (1 + progress) * PROGRESS_FULL_WIDTH );
							break;
						case FriendshipRating.Hatred:
							progressBar.Offset.Width = PROGRESS_FULL_WIDTH * 2 + PROGRESS_HALF_WIDTH;
							break;
					}
					progressBar.Offset.X = 34 - progressBar.Offset.Width;
				}
				// A zero width hides the bar instead of drawing an empty slice.
				progressBar.Visible = progressBar.Offset.Width > 0;
			}
			else if ( Root.IsCurrentRootOrOverlay ) {
				UpdateSprites( false );
			}
		}

		private void UpdateSprites( bool animateChanges ) {
			int cumulative = sim.saveData.HappinessCumulative + offsetHappiness;

			int rating = (int) PlayerOpinion.RatingFromCumulative( cumulative );

			// Rating 3 is treated as the neutral middle. Below it the middle heart turns purple,
			// above it red.
			if ( rating < 3 ) {
				heartMiddle.SetSprite("UI/Status", small ? "heart_middle_purple_small" : "heart_middle_purple");
			}
			else if ( rating > 3 ) {
				heartMiddle.SetSprite("UI/Status", small ? "heart_middle_red_small" : "heart_middle_red");
			}
			else {
				heartMiddle.SetSprite("UI/Status", small ? "heart_middle_small" : "heart_middle");
			}

			for ( int i = 0; i < 3; i++ ) {
				// Purple hearts fill from the middle outward: rating 2 shows only heart 2, and
				// rating 0 shows all three.
				bool shouldBeVisible = i >= rating;
				if ( animateChanges ) {
					if ( shouldBeVisible ) {
						if ( !purpleHearts[i].Visible ) {
							// A purple heart appearing means friendship went down. Each heart that
							// changes posts its own notice, so a two-step drop posts two.
							Overlays.MainOverlay.ItemCollection.AddBlock( Overlays.ItemCollection.Specials.NPCInfo, false, TextManager.Get( "UI_Info_FriendshipDown" ), sim.UniqueID );
						}
						purpleHearts[i].AnimateIn( AnimationTypes.FastSpring );
					}
					else {
						if ( purpleHearts[i].Visible ) {
							Overlays.MainOverlay.ItemCollection.AddBlock( Overlays.ItemCollection.Specials.NPCInfo, false, TextManager.Get( "UI_Info_FriendshipUp" ), sim.UniqueID );
						}
						purpleHearts[i].AnimateOut( AnimationTypes.FastSpring );
					}
				}
				else {
					purpleHearts[i].Visible = shouldBeVisible;
				}
			}

			for ( int i = 0; i < 3; i++ ) {
				// Red hearts fill outward as well: rating 4 shows heart 0, and rating 6 shows all
				// three.
				bool shouldBeVisible = i <= rating - 4;
				if ( animateChanges ) {
					if ( shouldBeVisible ) {
						if ( !redHearts[i].Visible ) {
							Overlays.MainOverlay.ItemCollection.AddBlock( Overlays.ItemCollection.Specials.NPCInfo, false, TextManager.Get( "UI_Info_FriendshipUp" ), sim.UniqueID );
						}
						redHearts[i].AnimateIn( AnimationTypes.FastSpring );
					}
					else {
						if ( redHearts[i].Visible ) {
							Overlays.MainOverlay.ItemCollection.AddBlock( Overlays.ItemCollection.Specials.NPCInfo, false, TextManager.Get( "UI_Info_FriendshipDown" ), sim.UniqueID );
						}
						redHearts[i].AnimateOut( AnimationTypes.FastSpring );
					}
				}
				else {
					redHearts[i].Visible = shouldBeVisible;
				}
			}
		}
	}
}
