using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using TopDownEditor;

namespace TopDownEditor
{
	/// <summary>
	/// Screen that shows each goddess's segment count and lets the player spend weekly points on
	/// one. Update reads input and the hover flags that Draw set on the previous frame. Draw
	/// renders either six small circles or, while assigning or showing info, a top row of icons
	/// with boons and jinxes. Both methods share selectedGoddess, which runs 0 to 5 and wraps at
	/// either end.
	/// </summary>
	public class UI_GoddessStatus : UI_ScreenBase
	{
		/// <summary>
		/// True while the info view is open. The B button, the X button, the info mapping, the info
		/// hint and the close hint all flip it (the close hint only while it is open), and Draw
		/// uses it to switch to the detailed layout.
		/// </summary>
		public bool InfoToggle;
		/// <summary>
		/// The hover flags on this and the next two lines are written by Draw each frame and read
		/// by the next Update. Clicks are therefore tested against where the hints were last drawn.
		/// </summary>
		public bool MouseOverClose;
		public bool MouseOverAssign;
		public bool MouseOverInfo;
		/// <summary>
		/// Set to the current date in Init. It is not read anywhere in this class.
		/// </summary>
		private Birthdate lastDateVisited = new Birthdate();
		/// <summary>
		/// Goddess index 0 to 5, cast to Goddess for every offering lookup. Tab, the shoulder
		/// buttons and mouse hover all change it.
		/// </summary>
		private int selectedGoddess;
		/// <summary>
		/// While true, Update only advances counter and ignores other input.
		/// GetRelevantSegmentTotalForState uses the same flag to show earlier values. After more
		/// than 200 frames both are reset.
		/// </summary>
		private bool showintroForWorshipDay;
		private bool assigningPoints;
		private int counter;
		/// <summary>
		/// Thresholds 2, 4, 6 or 8 that were just crossed by spending a point here. Draw treats
		/// them as already reached, so a beam or boon appears on the frame the point is applied.
		/// The list is cleared whenever the selected goddess changes.
		/// </summary>
		private List<int> visiblyUnlockedAffects = new List<int>();

		public UI_GoddessStatus(PlayerEntity parent) : base(parent)
		{
		}

		/// <summary>
		/// Call before showing the screen. assigningPoints is taken once from IsGoddessDay here and
		/// kept fixed for the whole visit, while other checks in this class ask IsGoddessDay live
		/// each frame.
		/// </summary>
		internal void Init()
		{
			this.assigningPoints = GameStatePlayGame.IsGoddessDay();
			this.lastDateVisited.SetCurrentDate();
			this.InfoToggle = false;
			this.selectedGoddess = 0;
			this.counter = 0;
			this.visiblyUnlockedAffects.Clear();
		}

		internal override void Update()
		{
			// Sets Finished but does not return, so the rest of this frame's input is still
			// handled.
			if (this.IsExitKeyPressed())
			{
				this.Finished = true;
			}

			if (this.showintroForWorshipDay)
			{
				// Timer for the worship-day intro. At 60 and 100 frames
				// GetRelevantSegmentTotalForState changes which values it returns, and at 201 the
				// intro ends.
				this.counter++;
				if (this.counter > 200)
				{
					this.showintroForWorshipDay = false;
					this.counter = 0;
				}
			}
			else
			{
				// Tab without Shift, or the right shoulder button, moves forward; Shift+Tab or the
				// left shoulder button moves back. Both wrap within 0 to 5, so stepping forward
				// from 5 gives 0.
				if ((BaseGame.IsShiftDown() == false && BaseGame.WasKeyPressed(Keys.Tab, false)) ||
					BaseGame.WasButtonPressed(Buttons.RightShoulder))
				{
					SoundManager.PlaySound("UITick", 1f, 0f, false);
					this.selectedGoddess++;
					if (this.selectedGoddess > 5)
					{
						this.selectedGoddess = 0;
					}
					// Reveal markers belong to the goddess they were earned on, so they are
					// dropped when the selection changes.
					this.visiblyUnlockedAffects.Clear();
				}
				if ((BaseGame.IsShiftDown() && BaseGame.WasKeyPressed(Keys.Tab, false)) ||
					BaseGame.WasButtonPressed(Buttons.LeftShoulder))
				{
					SoundManager.PlaySound("UITick", 1f, 0f, false);
					this.selectedGoddess--;
					if (this.selectedGoddess < 0)
					{
						this.selectedGoddess = 5;
					}
					this.visiblyUnlockedAffects.Clear();
				}

				// Clicking close only ends the screen when info is hidden. When info is shown, the
				// same click matches the toggle condition below and returns to the main view
				// instead.
				if (this.MouseOverClose && !this.InfoToggle && GameStatePlayGame.IsPrimaryMouseButtonClicked())
				{
					this.Finished = true;
				}
				if (BaseGame.IsButtonJustDown(Buttons.X) || 
					GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_DISCARD_NOT_USED) ||
					(this.MouseOverInfo && GameStatePlayGame.IsPrimaryMouseButtonClicked()) ||
					(this.MouseOverClose && this.InfoToggle && GameStatePlayGame.IsPrimaryMouseButtonClicked()) ||
					 BaseGame.WasButtonPressed(Buttons.B))
				{
					// The control hint labels follow the new state. With info open, the close hint
					// reads "Back" because it now leaves the info view.
					this.InfoToggle = !this.InfoToggle;
					UIPositionManager.GoddessControlHint_Back.Text = this.InfoToggle ? "Back" : "Close";
					UIPositionManager.GoddessControlHint_Info.Text = this.InfoToggle ? "Hide Info" : "Show Info";
				}

				if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) ||
					BaseGame.WasButtonPressed(Buttons.A) ||
					(this.MouseOverAssign && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
				{
					// Points can only be spent on Goddess Day and only while weekly points remain.
					if (GameStatePlayGame.IsGoddessDay())
						if (GameStatePlayGame.saveData.PlayerData.offeringData.CurrentWeeklyPoints > 0)
						{
							// The switch uses the count before the point is applied. Counts 1, 3,
							// 5 and 7 sit one below a threshold, so each plays its own sound and
							// adds the threshold to reach. For example, a count of 3 plays Boon2
							// and adds 4. Draw then shows the down beam and the second boon
							// straight away.
							switch (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess))
							{
								case 1:
									SoundManager.PlaySound("Boon1", 1f, 0f, false);
									this.visiblyUnlockedAffects.Add(2);
									break;
								case 3:
									SoundManager.PlaySound("Boon2", 1f, 0f, false);
									this.visiblyUnlockedAffects.Add(4);
									break;
								case 5:
									SoundManager.PlaySound("Boon3", 1f, 0f, false);
									this.visiblyUnlockedAffects.Add(6);
									break;
								case 7:
									SoundManager.PlaySound("Blessing", 1f, 0f, false);
									this.visiblyUnlockedAffects.Add(8);
									break;
								// Even counts and negative counts play the rising sound. A count
								// of 8 returns before spending, so no point is used and no event
								// is raised once the goddess is full.
								default:
									if (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) != 8)
									{
										SoundManager.PlaySound("BoonBarRising", 1f, 0f, false);
									}
									else
									{
										return;
									}
									break;
							}
							GameStatePlayGame.saveData.PlayerData.offeringData.ApplyPointToGoddess((Goddess) this.selectedGoddess);

							// Logs one worship point to the player's event controller for every
							// point spent here.
							GameStatePlayGame.player.eventsController.Add(EventType.WORSHIP_PT, 1);
						}
				}
			}
		}

		internal override void Draw(BaseGame game)
		{
			// The background sprite changes whenever info is open or it is Goddess Day.
			UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, (this.InfoToggle || GameStatePlayGame.IsGoddessDay()) ? 7149 : 6585, BaseGame.GameWindowRect.Center, null,
				0f, null, Vector2.One, SpriteEffects.None);

			// In the normal view the six goddesses are drawn as circles. Goddess 0 goes last, in
			// the sixth slot, so the screen order is 1, 2, 3, 4, 5, 0.
			if (this.assigningPoints == false && this.InfoToggle == false)
			{
				this.DrawGoddessCircle(game, 1, UIPositionManager.Goddess_Circle1.OnScreenPosition,
					this.GetRelevantSegmentTotalForState(1));
				this.DrawGoddessCircle(game, 2, UIPositionManager.Goddess_Circle2.OnScreenPosition,
					this.GetRelevantSegmentTotalForState(2));
				this.DrawGoddessCircle(game, 3, UIPositionManager.Goddess_Circle3.OnScreenPosition,
					this.GetRelevantSegmentTotalForState(3));
				this.DrawGoddessCircle(game, 4, UIPositionManager.Goddess_Circle4.OnScreenPosition,
					this.GetRelevantSegmentTotalForState(4));
				this.DrawGoddessCircle(game, 5, UIPositionManager.Goddess_Circle5.OnScreenPosition,
					this.GetRelevantSegmentTotalForState(5));
				this.DrawGoddessCircle(game, 0, UIPositionManager.Goddess_Circle6.OnScreenPosition,
					this.GetRelevantSegmentTotalForState(0));
			}
			else
			{
				// The detailed view shows a top row of icons instead. Each icon's base sprite
				// depends on the sign of that goddess's count, and the offset equals the goddess
				// index. Goddess 0 sits at the far right with no offset.
				int goddessClickedByMouse = -1;

				if (UI_Helpers.DrawExpandedSpriteIsMouseOver(game, ((GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount(Goddess.Druida) < 0) ? 18282 : 18250) + 1,
					new Point(80, 20)))
				{
					goddessClickedByMouse = 1;
				}

				if (UI_Helpers.DrawExpandedSpriteIsMouseOver(game, ((GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount(Goddess.Freyl) < 0) ? 18282 : 18250) + 2,
					new Point(200, 20)))
				{
					goddessClickedByMouse = 2;
				}

				if (UI_Helpers.DrawExpandedSpriteIsMouseOver(game, ((GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount(Goddess.Hyalis) < 0) ? 18282 : 18250) + 3,
					new Point(320, 20)))
				{
					goddessClickedByMouse = 3;
				}

				if (UI_Helpers.DrawExpandedSpriteIsMouseOver(game, ((GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount(Goddess.Aurore) < 0) ? 18282 : 18250) + 4,
					new Point(880, 20)))
				{
					goddessClickedByMouse = 4;
				}

				if (UI_Helpers.DrawExpandedSpriteIsMouseOver(game, ((GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount(Goddess.Morvenna) < 0) ? 18282 : 18250) + 5,
					new Point(1000, 20)))
				{
					goddessClickedByMouse = 5;
				}

				if (UI_Helpers.DrawExpandedSpriteIsMouseOver(game, ((GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount(Goddess.Naida) < 0) ? 18282 : 18250),
					new Point(1120, 20)))
				{
					goddessClickedByMouse = 0;
				}

				// Hovering selects a goddess only after the mouse has moved and when the last
				// input was not a controller. A cursor left resting on an icon therefore does not
				// undo a Tab or shoulder-button choice.
				if (goddessClickedByMouse != -1 && !BaseGame.LastUsedController &&
					BaseGame.mouseInput.HasMouseLocationChanged(false))
				{
					if (this.selectedGoddess != goddessClickedByMouse)
					{
						this.selectedGoddess = goddessClickedByMouse;
						SoundManager.PlaySound("UITick", 1f, 0f, false);
						this.visiblyUnlockedAffects.Clear();
					}
				}

				// Converts the goddess index into its slot in the row, which runs 1 to 5 and then
				// 0. The 440 pixel jump after slot 2 matches the gap between x 320 and x 880 in
				// the icon row. For example, goddess 4 gives slot 3, and the highlight lands at x
				// 136 + 360 + 440 = 936, which is 56 pixels right of its icon at 880, the same
				// offset as slot 0 (136 against 80).
				var highlightIndex = this.selectedGoddess - 1;
				if (highlightIndex < 0) highlightIndex = 5;

				UI_Helpers.DrawItemSelectHighlight(game,
					new Point(68 + 68 + highlightIndex * 120 + (highlightIndex > 2 ? 440 : 0), 58 + 12),
					new Point(54),
					true, 3426);
			}

			// Beams are tinted purple when the selected goddess's count is negative.
			Color segmentColour = (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) < 0) ? Color.Purple : Color.White;

			// Each beam appears once its positive threshold is reached or just revealed. Negative
			// counts use the mirrored threshold, so -2 lights the left beam, which +6 lights on
			// the positive side. The up beam needs exactly 8 or -8.
			if (visiblyUnlockedAffects.Contains(8) || (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) == 8) ||
				GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) == -8)
			{
				UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6587, UIPositionManager.Goddess_UpBeam.OnScreenPosition, segmentColour,
					0f, null, Vector2.One, SpriteEffects.None);
			}


			if (visiblyUnlockedAffects.Contains(2) || (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) >= 2) ||
				GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) <= -6)
			{
				UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6588, UIPositionManager.Goddess_RightBeam.OnScreenPosition, segmentColour,
					0f, null, Vector2.One, SpriteEffects.None);
			}

			if (visiblyUnlockedAffects.Contains(6) || (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) >= 6) ||
				GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) <= -2)
			{
				UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6589, UIPositionManager.Goddess_LeftBeam.OnScreenPosition, segmentColour,
					0f, null, Vector2.One, SpriteEffects.None);
			}

			if (visiblyUnlockedAffects.Contains(4) || (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) >= 4) ||
				GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) <= -4)
			{
				UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6590, UIPositionManager.Goddess_DownBeam.OnScreenPosition, segmentColour,
					0f, null, Vector2.One, SpriteEffects.None);
			}

			// Markers for reached boons are drawn only in the detailed view. Negative thresholds
			// use the mirrored slot and are tinted red, so -2 marks the third boon position and -6
			// marks the first.
			if (assigningPoints || InfoToggle)
			{
				if (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)this.selectedGoddess) >= 2)
					UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 7150, UIPositionManager.Goddess_FirstBoon.OnScreenPosition, null,
						0f, null, Vector2.One, SpriteEffects.None);
				else if (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)this.selectedGoddess) <= -2)
					UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 7150, UIPositionManager.Goddess_ThirdBoon.OnScreenPosition, Color.Red);

				if (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)this.selectedGoddess) >= 4)
					UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 7150, UIPositionManager.Goddess_SecondBoon.OnScreenPosition, null,
						0f, null, Vector2.One, SpriteEffects.None);
				else if (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)this.selectedGoddess) <= -4)
					UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 7150, UIPositionManager.Goddess_SecondBoon.OnScreenPosition, Color.Red);

				if (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)this.selectedGoddess) >= 6)
					UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 7150, UIPositionManager.Goddess_ThirdBoon.OnScreenPosition, null,
						0f, null, Vector2.One, SpriteEffects.None);
				else if (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)this.selectedGoddess) <= -6)
					UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 7150, UIPositionManager.Goddess_FirstBoon.OnScreenPosition, Color.Red);

				if (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)this.selectedGoddess) >= 8)
					UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 7150, UIPositionManager.Goddess_Blessing.OnScreenPosition, null,
						0f, null, Vector2.One, SpriteEffects.None);
				else if (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)this.selectedGoddess) <= -8)
					UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 7150, UIPositionManager.Goddess_Blessing.OnScreenPosition, Color.Red);

				// With info hidden during assigning, every boon row is forced to show. With info
				// shown, rows follow the sign of the count.
				this.DrawBoonInfo(game, !this.InfoToggle);
			}

			UI_Helpers.DrawCenteredMiniBox(game, GoddessOffering.GetGoddess((Goddess)this.selectedGoddess), UIPositionManager.Goddess_Label.OnScreenPosition,
				false);

			if (selectedGoddess >= 0 && selectedGoddess < 6)
			{
				this.DrawCenterGoddessInfo(game);
			}

			// Cleared each frame so the assign hint cannot be clicked once it stops being drawn.
			MouseOverAssign = false;
			if (GameStatePlayGame.IsGoddessDay())
			{
				if (GameStatePlayGame.saveData.PlayerData.offeringData.CurrentWeeklyPoints > 0)
				{
					MouseOverAssign = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.GoddessControlHint_Assign, MappingLookup.UI_ACCEPT);
				}
			}

			MouseOverClose = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.GoddessControlHint_Back, MappingLookup.UI_CANCEL);
			if (assigningPoints == false)
			{
				// When assigning points, the info hint is not drawn and MouseOverInfo keeps its
				// last value.
				MouseOverInfo = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.GoddessControlHint_Info, MappingLookup.GAME_DISCARD_NOT_USED);
			}

			if (GameStatePlayGame.saveData.PlayerData.offeringData.CurrentWeeklyPoints > 0)
			{
				// The x position divides by 6 before multiplying, using integer maths. The text
				// reads, for example, "3 Grace to spend on Goddess Day" on other days, with the
				// suffix dropped on Goddess Day.
				game.DrawStyledString(GameStatePlayGame.saveData.PlayerData.offeringData.CurrentWeeklyPoints + " Grace to spend" + (GameStatePlayGame.IsGoddessDay() ? "" : " on Goddess Day"),
					new Vector2(BaseGame.GameWindowWidth / 6 * 5, (BaseGame.GameWindowHeight - 150)),
					TextStyleEnum.NORMAL, TextAlignment.VERTICAL);
			}

			if (BaseGame.LastUsedController)
			{
				// Labels for the shoulder buttons that cycle goddesses, shown only for controller
				// input.
				UI_Helpers.DrawMiniBox(game, "LB", new Point(20, 30), false);
				UI_Helpers.DrawMiniBox(game, "RB", new Point(BaseGame.GameWindowWidth - 80, 30), false);
			}
		}

		/// <summary>
		/// Returns the count a circle should show. Outside the intro this is the live count. During
		/// the intro, frames 0 to 59 show the earlier value from PreviousValues. Frames 60 to 99
		/// show 0 if that earlier value was positive and keep it if it was zero or negative. From
		/// frame 100 the live count is shown.
		/// </summary>
		private int GetRelevantSegmentTotalForState(int GID)
		{
			if (this.showintroForWorshipDay)
			{
				if (this.counter < 60)
				{
					return GameStatePlayGame.saveData.PlayerData.offeringData.PreviousValues[GID];
				}
				if (this.counter < 100)
				{
					if (GameStatePlayGame.saveData.PlayerData.offeringData.PreviousValues[GID] > 0)
					{
						return 0;
					}
					return GameStatePlayGame.saveData.PlayerData.offeringData.PreviousValues[GID];
				}
				return GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) GID);
			}
			return GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) GID);
		}

		/// <summary>
		/// Draws the large central icon for the selected goddess using the same base-plus-index
		/// rule as the icon row. It then adds a segment overlay chosen by count: a count of 3 uses
		/// sprite 18236, and a count of -3 uses 18264.
		/// </summary>
		private void DrawCenterGoddessInfo(BaseGame game)
		{
			UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game,
				((GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) < 0) ? 18282 : 18250) +
				this.selectedGoddess, UIPositionManager.Goddess_CircleCenter.OnScreenPosition);

			if (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) != 0)
			{
				if (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) > 0)
				{
					UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game,
						18233 + GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess),
						UIPositionManager.Goddess_CircleCenter.OnScreenPosition);
				}
				else
				{
					UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game,
						18261 - GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess),
						UIPositionManager.Goddess_CircleCenter.OnScreenPosition);
				}
			}

			// Boon rows also appear in the normal view when info is open or a threshold has just
			// been revealed.
			if (this.InfoToggle || this.visiblyUnlockedAffects.Count > 0)
			{
				this.DrawBoonInfo(game, this.assigningPoints);
			}
		}

		/// <summary>
		/// Chooses the boon list for counts of zero or more, or when forced, and the jinx list
		/// otherwise. Each boon row is shown when forced, just revealed or info is open, and is
		/// marked unlocked at 2, 4, 6 or 8. Jinx rows are placed in reverse boon slots and unlock
		/// at -2, -4, -6 and -8.
		/// </summary>
		private void DrawBoonInfo(BaseGame game, bool alwaysShowGood)
		{
			if (alwaysShowGood || (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) >= 0))
			{
				if (alwaysShowGood || this.visiblyUnlockedAffects.Contains(2) || this.InfoToggle)
					this.DrawBoon(game, UIPositionManager.Goddess_FirstBoon.OnScreenPosition + new Point(2, -4), UIPositionManager.Goddess_FirstBoonText.OnScreenPosition,
						GoddessOffering.GetFirstBoonText((Goddess) this.selectedGoddess), 18278,
						(GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) >= 2));
				if (alwaysShowGood || this.visiblyUnlockedAffects.Contains(4) || this.InfoToggle)
					this.DrawBoon(game, UIPositionManager.Goddess_SecondBoon.OnScreenPosition + new Point(2, -4),
						UIPositionManager.Goddess_SecondBoonText.OnScreenPosition, GoddessOffering.GetSecondBoonText((Goddess) this.selectedGoddess), 18278,
						(GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) >= 4));
				if (alwaysShowGood || this.visiblyUnlockedAffects.Contains(6) || this.InfoToggle)
					this.DrawBoon(game, UIPositionManager.Goddess_ThirdBoon.OnScreenPosition + new Point(2, -4), UIPositionManager.Goddess_ThirdBoonText.OnScreenPosition,
						GoddessOffering.GetThirdBoonText((Goddess) this.selectedGoddess), 18278,
						(GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) >= 6));
				if (alwaysShowGood || this.visiblyUnlockedAffects.Contains(8) || this.InfoToggle)
					this.DrawBoon(game, UIPositionManager.Goddess_Blessing.OnScreenPosition + new Point(2, -4), UIPositionManager.Goddess_BlessingText.OnScreenPosition,
						GoddessOffering.GetBlessingText((Goddess) this.selectedGoddess), 18279,
						(GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) >= 8));
			}
			else
			{
				this.DrawBoon(game, UIPositionManager.Goddess_ThirdBoon.OnScreenPosition, UIPositionManager.Goddess_ThirdBoonText.OnScreenPosition,
					GoddessOffering.GetFirstJinxText((Goddess) this.selectedGoddess), 18280,
					(GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) <= -2));
				this.DrawBoon(game, UIPositionManager.Goddess_SecondBoon.OnScreenPosition, UIPositionManager.Goddess_SecondBoonText.OnScreenPosition,
					GoddessOffering.GetSecondJinxText((Goddess) this.selectedGoddess), 18280,
					(GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) <= -4));
				this.DrawBoon(game, UIPositionManager.Goddess_FirstBoon.OnScreenPosition, UIPositionManager.Goddess_FirstBoonText.OnScreenPosition,
					GoddessOffering.GetThirdJinxText((Goddess) this.selectedGoddess), 18280,
					(GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) <= -6));
				this.DrawBoon(game, UIPositionManager.Goddess_Blessing.OnScreenPosition, UIPositionManager.Goddess_BlessingText.OnScreenPosition,
					GoddessOffering.GetCurseText((Goddess) this.selectedGoddess), 18281,
					(GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) <= -8));
			}
		}

		/// <summary>
		/// The icon is always drawn. The text box is drawn active or inactive depending on
		/// unlocked.
		/// </summary>
		private void DrawBoon(BaseGame game, Point onScreenPosition, Point textPosition, string text, int sprite, bool unlocked)
		{
			UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, sprite, onScreenPosition);

			if (unlocked)
				UI_Helpers.DrawCenteredMiniBox(game, text, textPosition, unlocked);
			else
				UI_Helpers.DrawInactiveCenteredMiniBox(game, text, textPosition);
		}

		/// <summary>
		/// Draws one small circle and selects its goddess when the moving mouse is over the drawn
		/// bounds. The base sprite depends on whether the circle is selected and, only for the
		/// selected circle, on the sign of the count. The index is added last. The overlay uses
		/// 18241 + count for positive counts and 18269 - count for negative ones, so -2 gives
		/// 18271.
		/// </summary>
		private void DrawGoddessCircle(BaseGame game, int GID, Point circleCenter, int segmentcount)
		{
			Rectangle bounds = UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game,
				((segmentcount < 0) ? ((this.selectedGoddess != GID) ? 18228 : 18288) : ((this.selectedGoddess != GID) ? 18228 : 18256)) + GID, circleCenter);

			if (!BaseGame.LastUsedController && BaseGame.mouseInput.HasMouseLocationChanged(false))
			{
				if (bounds.Intersects(BaseGame.mouseInput.MousePosition))
				{
					if (this.selectedGoddess != GID)
					{
						this.selectedGoddess = GID;
						SoundManager.PlaySound("UITick", 1f, 0f, false);
						this.visiblyUnlockedAffects.Clear();
					}
				}
			}

			if (segmentcount != 0)
			{
				if (segmentcount > 0)
				{
					UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, 18241 + segmentcount, circleCenter);
				}
				else
				{
					UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, 18269 - segmentcount, circleCenter);
				}
			}
		}

		/// <summary>
		/// Chooses a colour for one segment. With a total of 5, segments 0 to 4 are gold and the
		/// rest grey. With a total of -3, segments 0 to 2 are red and the rest grey.
		/// </summary>
		private Color GetColorForSegment(int segmentToDraw, int totalSegments)
		{
			if (totalSegments < 0)
			{
				return (-totalSegments <= segmentToDraw) ? Color.Gray : Color.Red;
			}
			return (totalSegments <= segmentToDraw) ? Color.Gray : Color.Gold;
		}

		/// <summary>
		/// Plays the same sounds and stops at 8 in the same way as spending a point in Update. It
		/// does not check weekly points, does not reveal thresholds and does not log an event.
		/// </summary>
		internal override void DebugAdd()
		{
			switch (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess))
			{
				case 1:
					SoundManager.PlaySound("Boon1", 1f, 0f, false);
					break;
				case 3:
					SoundManager.PlaySound("Boon2", 1f, 0f, false);
					break;
				case 5:
					SoundManager.PlaySound("Boon3", 1f, 0f, false);
					break;
				case 7:
					SoundManager.PlaySound("Blessing", 1f, 0f, false);
					break;
				default:
					if (GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess) this.selectedGoddess) != 8)
					{
						SoundManager.PlaySound("BoonBarRising", 1f, 0f, false);
					}
					else
					{
						return;
					}
					break;
			}
			GameStatePlayGame.saveData.PlayerData.offeringData.ApplyPointToGoddess((Goddess) this.selectedGoddess);
		}

		internal void DebugSubtract()
		{
			// Removes a point from the selected goddess with no sound and no other checks.
			GameStatePlayGame.saveData.PlayerData.offeringData.RemovePointToGoddess((Goddess) this.selectedGoddess);
		}

		internal override void ResolutionChange()
		{
		}
	}

	/// <summary>
	/// Row of five selectable options driven by the mouse and the Left and Right keys. Exactly one
	/// option is highlighted at a time, and it matches selected.
	/// </summary>
	public class UI_InteractWidget
	{
		private List<InteractOption> options;
		private int selected = 0;

		public UI_InteractWidget()
		{
			this.options = new List<InteractOption>();
			// Each box is 150 pixels wide and the boxes are spaced 100 pixels apart, so
			// neighbouring boxes overlap by 50 pixels. Only the first starts highlighted, to match
			// selected = 0.
			this.options.Add(new InteractOption()
			{
				Text = "Option 1",
				Sprite = 47358,
				surroundingBox = new UI_TileBox(new Rectangle(100, 100, 150, 64), GameStatePlayGame.ChatTileBoxSource),
				Highlighted = true
			});
			this.options.Add(new InteractOption()
			{
				Text = "Option 2",
				Sprite = 47359,
				surroundingBox = new UI_TileBox(new Rectangle(200, 100, 150, 64), GameStatePlayGame.ChatTileBoxSource),
			});
			this.options.Add(new InteractOption()
			{
				Text = "Option 3",
				Sprite = 46483,
				surroundingBox = new UI_TileBox(new Rectangle(300, 100, 150, 64), GameStatePlayGame.ChatTileBoxSource),
			});
			this.options.Add(new InteractOption()
			{
				Text = "Option 4",
				Sprite = 46478,
				surroundingBox = new UI_TileBox(new Rectangle(400, 100, 150, 64), GameStatePlayGame.ChatTileBoxSource),
			});
			this.options.Add(new InteractOption()
			{
				Text = "Option 5",
				Sprite = 46632,
				surroundingBox = new UI_TileBox(new Rectangle(500, 100, 150, 64), GameStatePlayGame.ChatTileBoxSource),
			});
		}

		public void Update()
		{
			// Every option is updated before any hover test, so the tests read each option's
			// iconArea after its Update has run this frame.
			for (int i = 0; i < this.options.Count; i++)
			{
				this.options[i].Update();
			}

			for (int i = 0; i < this.options.Count; i++)
			{
				// Hover is ignored after controller input or when the mouse has not moved. The
				// first option under the cursor wins, and the loop stops there.
				if (!BaseGame.LastUsedController && BaseGame.mouseInput.HasMouseLocationChanged(false))
				{
					//check for mouse on icon
					if (this.options[i].iconArea.Intersects(BaseGame.mouseInput.MousePosition))
					{
						this.selected = i;
						this.SetHighlighted(this.selected);
						break;
					}
				}
			}

			if (BaseGame.WasKeyPressed(Keys.Left, false))
			{
				this.selected--;
				// Left and Right wrap around, so pressing Left on option 0 selects option 4.
				if (this.selected < 0) this.selected = this.options.Count - 1;

				this.SetHighlighted(this.selected);
			}

			if (BaseGame.WasKeyPressed(Keys.Right, false))
			{
				this.selected++;
				if (this.selected > this.options.Count - 1) this.selected = 0;

				this.SetHighlighted(this.selected);
			}
		}

		/// <summary>
		/// Clears every other highlight so only the given index stays highlighted.
		/// </summary>
		private void SetHighlighted(int selected)
		{
			for (int i = 0; i < this.options.Count; i++)
			{
				if (i == selected)
				{
					this.options[i].Highlighted = true;
				}
				else
				{
					this.options[i].Highlighted = false;
				}
			}
		}

		public void Draw(BaseGame game)
		{
			for (int i = 0; i < this.options.Count; i++)
			{
				this.options[i].Draw(game);
			}

			// The selected option is drawn a second time, after all the others, so it appears
			// above the neighbours that overlap it.
			this.options[this.selected].Draw(game);
		}
	}
}
