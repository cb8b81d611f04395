/*
 * An editor screen for one sim's 24-hour routine. SetRoutine must be called first to bind the
 * routine, id and name and to build the alphabetical activity palette. Draw shows the editable
 * routine, then a copy button, then the read-only routine of the PermanentSims entry at
 * OtherSimID, then the palette. Over an editable hour cell, the scroll wheel steps the activity by
 * enum value, a left click sets the palette activity, and a right click picks that hour's activity
 * into the palette.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
	class SimRoutineEditor
	{
		string Name;
		int UID;
		public SimRoutine routineToEdit;
		/// <summary>
		/// An index into PermanentSims, not a UniqueID; [ and ] move it within 0..Count-1.
		/// </summary>
		int OtherSimID = 0;
		public bool Finished { get; internal set; }
		List<SimActivity> OrderedActivities = new List<SimActivity>();
		SimActivity activityToSet;

		internal void Update()
		{
			if(BaseGame.WasKeyPressed_Old(Keys.Escape))
			{
				Finished = true;
			}
			if( BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets))
			{
				OtherSimID = Math.Max(0, OtherSimID - 1);
			}
			if ( BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets))
			{
				OtherSimID = Math.Min(SimManager.PermanentSims.Count - 1, OtherSimID + 1);
			}
			if( BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
			{
				// The file name comes from the id; for example, UID 12 saves to "Routine12.txt".
				SimRoutine.SaveRoutine(routineToEdit, "Routine" + UID + ".txt");
				BaseGame.AddBanner("Saved routine for " + Name);
			}
		}

		internal void Draw(BaseGame game)
		{
			int xpos = 50;
			int ypos = 10;
			DrawRoutine(game, routineToEdit, Name, true, ref xpos, ref ypos);

			if(game.DrawStringInBox("Copy from below", new Vector2(50 , ypos +70), 
				Color.White, Color.Black, 5))
			{
				if( BaseGame.mouseInput.mouseLeftClickedOnScreen)
				{
					// Overwrites all 24 hours of the edited routine with the comparison sim's, in
					// place.
					CopyRoutine(SimManager.PermanentSims[OtherSimID].routine, routineToEdit);
				}
			}

			ypos += 120;
			xpos = 50;
			DrawRoutine(game, SimManager.PermanentSims[OtherSimID].routine, SimManager.PermanentSims[OtherSimID].Name, false, ref xpos, ref ypos);

			game.DrawString("Pick an activity to set on click:", new Vector2(10 , ypos +80), Color.White, GlobalFonts.HeadingsFont);
			ypos += 120;
			xpos = 50;
			for (int i = 0; i < OrderedActivities.Count; ++i)
			{
				if (game.DrawStringInBox(OrderedActivities[i].ToString(), new Vector2(xpos, ypos),
					Color.White, activityToSet == OrderedActivities[i] ? Color.MediumSeaGreen : Color.Black, 5, GlobalFonts.EditorFont))
				{
					if(BaseGame.mouseInput.mouseLeftClickedOnScreen)
					{
						activityToSet = OrderedActivities[i];
					}
				}
				xpos += 170;
				if (xpos + 170 > BaseGame.GameWindowWidth)
				{
					xpos = 50;
					ypos += 35;
				}
			}
		}

		private void CopyRoutine(SimRoutine toCopy, SimRoutine toEdit)
		{
			for ( int i = 0; i < 24; ++ i)
			{
				toEdit.RoutineForHour[i] = toCopy.RoutineForHour[i];
			}
		}

		private void DrawRoutine(BaseGame game, SimRoutine routine, string name, bool canEdit, ref int xpos, ref int ypos)

		{
			game.DrawString("Routine for " + name, new Vector2(10, ypos), Color.White, GlobalFonts.HeadingsFont);
			ypos += 40;

			for (int i = 0; i < 24; ++i)
			{
				game.DrawString("Hour " + i, new Vector2(xpos, ypos), Color.White, GlobalFonts.EditorFont);
				if(game.DrawStringInBox(routine.RoutineForHour[i].ToString(), new Vector2(xpos, ypos + 30),
					Color.White, Color.Black, 5, GlobalFonts.EditorFont))
				{
					if( canEdit)
					{
						// The else-if order gives scrolling priority over clicks in the same
						// frame, and steps stay within 0..47, the same 48 values the palette
						// lists; for example, 47 scrolled up stays 47.
						if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
						{
							routine.RoutineForHour[i] = (SimActivity)Math.Max(0, (int)routine.RoutineForHour[i]-1);
						}
						else if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
						{
							routine.RoutineForHour[i] = (SimActivity)Math.Min(47, (int)routine.RoutineForHour[i] + 1);
						}
						else if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
						{
							routine.RoutineForHour[i] = activityToSet;
						}
						else if( BaseGame.mouseInput.mouseRightClickedOnScreen)
						{
							// Picks up the hour's activity, so a later left click on other hours
							// repeats it.
							activityToSet = routine.RoutineForHour[i];
						}
					}
				}
				xpos += 170;
				// Cells are 170 px wide; a row wraps when the next cell would pass the window
				// edge, and the next row starts 70 px lower.
				if(xpos + 170 > BaseGame.GameWindowWidth)
				{
					ypos += 70;
					xpos = 50;
				}
			}
		}

		/// <summary>
		/// Must be called before Update or Draw, since they read routineToEdit and the palette
		/// built here.
		/// </summary>
		internal void SetRoutine(SimRoutine routine, int id, string name)
		{
			routineToEdit = routine;
			Finished = false;
			UID = id;
			Name = name;
			SetupOrderedActivities();
		}

		private void SetupOrderedActivities()
		{
			SortedDictionary<string, SimActivity> OrderedDictionary = new SortedDictionary<string, SimActivity>();

			for (int i = 0; i < 48; ++i)
			{
				OrderedDictionary.Add(((SimActivity)i).ToString(), (SimActivity)i);
			}

			OrderedActivities.Clear();
			foreach(KeyValuePair<string,SimActivity > entry in OrderedDictionary)
			{
				OrderedActivities.Add(entry.Value);
			}
		}
	}
}
