/*
 * An editor screen that lists permanent sims' 24-hour routines, showing only those that contain a
 * chosen activity. It offers an alphabetical activity picker and a button that copies the selected
 * sim's routine onto the sim chosen in a dropdown. Init must run before Update or Draw, because it
 * creates the dropdown and builds simorder. Draw does the hit testing: it resets mouseoversim and
 * sets it while laying out rows, and the next Update reads it to change selectedSim. Escape sets
 * Finished.
 */
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
	class SimRoutineBrowser
	{
		public bool Finished { get; internal set; }
		List<SimActivity> OrderedActivities = new List<SimActivity>();
		/// <summary>
		/// Sim UniqueIDs sorted by type name; simOffset is the index of the first entry considered
		/// when drawing.
		/// </summary>
		List<int> simorder = new List<int>();
		int simOffset = 0;
		/// <summary>
		/// -1 means no sim is selected, which hides the dropdown and the copy button.
		/// </summary>
		int selectedSim = -1;
		SimActivity activityToSet;
		/// <summary>
		/// Written by DrawRoutine during Draw and read by the following Update; -1 when the mouse
		/// is over no row.
		/// </summary>
		int mouseoversim = -1;
		GUIControlDropdown characterdropdown;

		public SimRoutineBrowser()
		{
			SetupOrderedActivities();
		}

		/// <summary>
		/// Sorts the 48 activity values by their ToString names, so the picker is alphabetical
		/// rather than in enum order.
		/// </summary>
		private void SetupOrderedActivities()
		{
			SortedDictionary<string, SimActivity> OrderedDictionary = new SortedDictionary<string, SimActivity>();

			for (int i = 0; i < 48; ++i)
			{
				OrderedDictionary.Add(((SimActivity)i).ToString(), (SimActivity)i);
			}

			OrderedActivities.Clear();
			foreach (KeyValuePair<string, SimActivity> entry in OrderedDictionary)
			{
				OrderedActivities.Add(entry.Value);
			}
		}

		internal void Update()
		{
			if(BaseGame.WasKeyPressed_Old(Keys.Escape))
			{
				Finished = true;
			}

			if( BaseGame.mouseInput.GetScrollWheelDifference() > 0)
			{
				simOffset = Math.Max(simOffset - 1, 0);
			}
			else if( BaseGame.mouseInput.GetScrollWheelDifference() < 0)
			{
				// Clamped to the last resident so scrolling can never start the list past the end;
				// with no residents the result stays 0.
				simOffset = Math.Max(Math.Min(simOffset + 1, SimManager.PermanentSims.Count - 1), 0);
			}

			// Selects the row that was under the mouse in the last Draw.
			if( BaseGame.mouseInput.mouseLeftClickedOnScreen && mouseoversim != -1)
			{
				selectedSim = mouseoversim;
			}
			characterdropdown.Update();
			characterdropdown.UpdateLocation(BaseGame.GameWindowWidth - 400, 730);
		}

		internal void Draw(BaseGame game)
		{
			int xpos = 50;
			int ypos = 10;
			int count = 0;
			mouseoversim = -1;
			// Only sims whose routine contains activityToSet are drawn, and the loop stops once
			// the layout runs past the window bottom.
			for ( int i = simOffset; i < simorder.Count; ++ i)
			{
				if(SimManager.PermanentSimLookup[simorder[i]].routine != null 
					&& ContainsActivityToSet(SimManager.PermanentSimLookup[simorder[i]].routine))
				{
					SimManager.PermanentSimLookup[simorder[i]].AnimComp.EditorDraw(game, new Point(xpos + 1100, ypos + 30));
					DrawRoutine(game, SimManager.PermanentSimLookup[simorder[i]].routine, simorder[i], ref xpos, ref ypos);
					++count;
				}
				if(ypos > BaseGame.GameWindowHeight)
				{
					break;
				}
			}

			// The scrollbar appears only when the rows overflow. For example, height 1080 with 20
			// sims gives a divisor of 54, so simOffset 5 puts it at 10 + 450/54 = 18 (integer
			// division).
			if( ypos > BaseGame.GameWindowHeight)
			{
				UI_Helpers.DrawSprite(game, UI_Helpers.SCROLLBAR_SPRITE, new Point(
					1140,
					10 + simOffset * 90 / (BaseGame.GameWindowHeight / simorder.Count)));
			}


			// The picker sits in the right 400 px column with 170 px cells, which fits two per
			// row: the cell after W-230 would end past W, so it wraps.
			xpos = BaseGame.GameWindowWidth - 400;
			ypos = 20;
			game.DrawString("Pick an activity to highlight:", new Vector2(xpos, ypos), Color.White, GlobalFonts.HeadingsFont);
			ypos += 40;
			for (int i = 0; i < OrderedActivities.Count; ++i)
			{
				if(game.DrawStringInBox(OrderedActivities[i].ToString(), new Vector2(xpos, ypos),
					Color.White, activityToSet  == OrderedActivities[i] ? Color.MediumSeaGreen : Color.Black, 5, GlobalFonts.EditorFont))
				{
					if( BaseGame.mouseInput.mouseLeftClickedOnScreen)
					{
						activityToSet = OrderedActivities[i];
						// The filter has changed, so the list scrolls back to the top.
						simOffset = 0;
					}
				}
				xpos += 170;
				if(xpos + 170 > BaseGame.GameWindowWidth)
				{
					xpos = BaseGame.GameWindowWidth - 400;
					ypos += 35;
				}
			}

			if( selectedSim != -1)
			{
				characterdropdown.Draw(game, TextStyleEnum.FANCY, null);
				// The button is placed where the grid's next cell would have gone.
				if(game.DrawStringInBox("Copy routine to sim", new Vector2(xpos, ypos), Color.White, Color.Black, 5, GlobalFonts.EditorFont))
				{
					if( BaseGame.mouseInput.mouseLeftClickedOnScreen)
					{
						CopySelectedSimRoutineToDropdownCharacter();
					}
				}
			}
		}

		/// <summary>
		/// The target sim is looked up by the dropdown's option name. The call returns early if
		/// that sim has no routine, and otherwise copies the 24 hourly values one by one from the
		/// selected sim.
		/// </summary>
		private void CopySelectedSimRoutineToDropdownCharacter()
		{
			if (SimManager.PermanentSimLookup[SimManager.GetCharacterID(characterdropdown.CurrentOption)].routine == null)
			{
				return;
			}
			for ( int i = 0; i < 24; ++ i)
			{
				SimManager.PermanentSimLookup[SimManager.GetCharacterID(characterdropdown.CurrentOption)].routine.RoutineForHour[i] = SimManager.PermanentSimLookup[selectedSim].routine.RoutineForHour[i];
			}
		}

		private bool ContainsActivityToSet(SimRoutine routine)
		{
			for (int i = 0; i < routine.RoutineForHour.Length; i++)
			{
				if(routine.RoutineForHour[i] == activityToSet)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Draws one sim's block and advances xpos and ypos. The title takes 40 px, then hours 0–11
		/// and 12–23 follow in two rows 90 px apart, and ypos moves on 50 more. A hover over the 90
		/// px band from the block top, left of the picker column, marks the sim as mouseoversim.
		/// </summary>
		private void DrawRoutine(BaseGame game, SimRoutine routine, int simid, ref int xpos, ref int ypos)
		{
			if(simid == selectedSim)
			{
				game.DrawColoredRectangle(new Rectangle(5, ypos + 30, 30, 100), Color.Gold * 0.4f);
			}
			else if( BaseGame.mouseInput.MousePosition.X < BaseGame.GameWindowWidth - 400 && BaseGame.mouseInput.MousePosition.Y >= ypos && BaseGame.mouseInput.MousePosition.Y < ypos + 90)
			{
				game.DrawColoredRectangle(new Rectangle(5, ypos + 30, 30, 100), Color.White * 0.4f);
				mouseoversim = simid;
			}

			game.DrawString("Routine for " + SimManager.PermanentSimLookup[simid].Name, new Vector2(10, ypos), Color.White, GlobalFonts.HeadingsFont);
			ypos += 40;

			for (int i = 0; i < 24; ++i)
			{	
				game.DrawString("Hour " + i, new Vector2(xpos, ypos), Color.White, GlobalFonts.GUIFontSmall);
				game.DrawStringInBox(routine.RoutineForHour[i].ToString(), new Vector2(xpos, ypos + 25),
					activityToSet == routine.RoutineForHour[i] ? Color.Gold : Color.White, activityToSet == routine.RoutineForHour[i] ? Color.MediumSeaGreen : Color.Black , 5, GlobalFonts.GUIFontSmall);
				xpos += 90;
				if(i == 11)
				{
					ypos += 50;
					xpos = 50;
				}
			}
			xpos = 50;
			ypos += 40 + 10;
		}

		internal void Init()
		{
			Finished = false;
			characterdropdown = new GUIControlDropdown(new Rectangle(BaseGame.GameWindowWidth - 200, 400, 200, 30), "NPC", SimManager.GetPermanentNPCs(), 0 ,-1);
			simorder.Clear();
			for(int i = 0; i < SimManager.PermanentSims.Count; ++i)
			{
				simorder.Add(SimManager.PermanentSims[i].UniqueID);
			}
			// The comparison uses each sim's type name only; sims with equal type names have no
			// set order.
			simorder.Sort((x,y) => SimManager.PermanentSimLookup[x].GetTypeName().CompareTo(SimManager.PermanentSimLookup[y].GetTypeName()));
		}
	}

}
