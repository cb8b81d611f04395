/*
 * Holds the game's debug overlays: a frame-rate readout, a 100-pixel grid with mouse coordinates,
 * a list of named read-only counters, and a screen of editable variables shown as sliders. Update
 * runs each frame and reads keys through BaseGame. It toggles the overlays with F8 for frame rate,
 * F9 for the grid and Left Alt+V for edit mode, and in edit mode it moves the selection and
 * changes the selected variable. Counters are created with InitCounter and refreshed with
 * UpdateCounter. Variables are registered with AddVariable, which keeps the name dictionary,
 * ordered name list and slider list in step, and are read back with SyncVariable.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.Debug
{
	public class DebugManager
	{
        /// <summary>
        /// Static, so one flag is shared by every DebugManager; F8 flips it in Update and Draw
        /// reads it.
        /// </summary>
        public static bool showfps;

        private bool mouseCoordsAndGrid;
        private bool altervariablemode;
        /// <summary>
        /// Draw shows the counter list only when this is true and edit mode is off.
        /// </summary>
        private bool showvariablemode;

		private FrameRateCounter frameratecounter;
		private Dictionary<string, IntCounter> intcounters;
		private Dictionary<string, FloatCounter> floatcounters;
		private Dictionary<string, DecimalCounter> decimalcounters;
        private Dictionary<string, DoubleCounter> doublecounters;
        private Dictionary<string, Vector2Counter> vector2counters;
        private Dictionary<string, Vector3Counter> vector3counters;

		/// <summary>
		/// These three collections stay aligned: variableslist[i] names the entry of
		/// variabledictionary that variable_sliders[i] shows, because AddVariable appends to all
		/// three together and ClearVariables empties them together.
		/// </summary>
		private Dictionary<string, VariableBase> variabledictionary;
        private List<GUIControlSlider> variable_sliders;
        private List<string> variableslist;

        /// <summary>
        /// Index into variableslist of the selected variable; it stays 0 on an empty list, which is
        /// why each edit step also checks it against the list count.
        /// </summary>
        private int variableindex;
        /// <summary>
        /// First visible slider row; only rows from here up to MAX_VARIABLES_ON_SCREEN further are
        /// updated, drawn and repositioned.
        /// </summary>
        private int firstonscreenvariable;
        /// <summary>
        /// Recomputed from the window height on every edit-mode Update, so the initial 10 holds
        /// only until then.
        /// </summary>
        private int MAX_VARIABLES_ON_SCREEN = 10;

        /// <summary>
        /// The header is drawn 30 pixels left of START_X at START_Y, and the first slider row sits
        /// one SLIDER_GAP lower, at y = 115.
        /// </summary>
        public static int START_X = 50;
        public static int START_Y = 80;
        public static int SLIDER_TOTAL_HEIGHT = 22;
        /// <summary>
        /// Vertical distance between slider rows, and also the divisor in the rows-per-screen
        /// count.
        /// </summary>
        private static int SLIDER_GAP = 35;

        public bool VariableEditMode { get { return altervariablemode; } }

		public DebugManager ()
		{
            showfps = false;
            mouseCoordsAndGrid = false;
            altervariablemode = false;
            showvariablemode = true;

            variabledictionary = new Dictionary<string, VariableBase>();
            variableslist = new List<string>();
            variable_sliders = new List<GUIControlSlider>();

			frameratecounter = new FrameRateCounter();
			intcounters = new Dictionary<string, IntCounter>();
			floatcounters = new Dictionary<string, FloatCounter>();
			decimalcounters = new Dictionary<string, DecimalCounter>();
			doublecounters = new Dictionary<string, DoubleCounter>();
            vector2counters = new Dictionary<string, Vector2Counter>();
            vector3counters = new Dictionary<string, Vector3Counter>();
		}

		/// <summary>
		/// Advances the frame-rate counter every frame, even while it is hidden, then applies the
		/// hotkeys; the variable-editing keys are read only while edit mode is on.
		/// </summary>
		public void Update(GameTime gametime)
		{
			frameratecounter.Update(gametime);

            if (BaseGame.WasKeyPressed(Keys.F8))
            {
                showfps = !showfps;
            }

            if (BaseGame.WasKeyPressed(Keys.F9))
            {
                mouseCoordsAndGrid = !mouseCoordsAndGrid;
            }

            // Left Alt must be held on the frame V is pressed. Leaving the mode this way calls
            // BaseGame.CallConfigChanged; entering it does not.
            if (BaseGame.IsKeyDown(Keys.LeftAlt) && BaseGame.WasKeyPressed(Keys.V))
            {
                altervariablemode = !altervariablemode;

                if (!altervariablemode)
                    BaseGame.CallConfigChanged();
            }

            if (altervariablemode)
            {
                // Rows that fit below the header with a 20-pixel bottom margin; e.g. a 720-pixel
                // window gives (720 - 80 - 20) / 35 = 17 rows.
                MAX_VARIABLES_ON_SCREEN = (BaseGame.GameWindowHeight - START_Y - 20) / SLIDER_GAP;

                // Only the visible rows get input; the bound also stops at the slider count so a
                // short list is not indexed past its end.
                for (int i = firstonscreenvariable; i < (firstonscreenvariable + MAX_VARIABLES_ON_SCREEN) && i < variable_sliders.Count; i++)
                {
                    variable_sliders[i].Update();
                }

                // Right Shift with comma or period jumps the selected variable to its minimum or
                // maximum, as Home and End do below. Each edit step checks variableindex against
                // the list count first, because with no variables registered index 0 is out of
                // range.
                if (BaseGame.IsKeyDown(Keys.RightShift) && BaseGame.WasKeyPressed(Keys.OemComma) && variableindex < variableslist.Count && (variabledictionary.ContainsKey(variableslist[variableindex])))
                {
                    variabledictionary[variableslist[variableindex]].SetToMin(0);
                }

                if (BaseGame.IsKeyDown(Keys.RightShift) && BaseGame.WasKeyPressed(Keys.OemPeriod) && variableindex < variableslist.Count && (variabledictionary.ContainsKey(variableslist[variableindex])))
                {
                    variabledictionary[variableslist[variableindex]].SetToMax(0);
                }

                // Enter only clears the flag, with no CallConfigChanged call, and the remaining
                // checks below still run this frame.
                if (BaseGame.WasKeyPressed(Keys.Enter))
                {
                    altervariablemode = false;
                }

                if (BaseGame.WasKeyPressed(Keys.End, false) && variableindex < variableslist.Count && (variabledictionary.ContainsKey(variableslist[variableindex])))
                {
                    variabledictionary[variableslist[variableindex]].SetToMax(0);
                }

                if (BaseGame.WasKeyPressed(Keys.Home, false) && variableindex < variableslist.Count && (variabledictionary.ContainsKey(variableslist[variableindex])))
                {
                    variabledictionary[variableslist[variableindex]].SetToMin(0);
                }

                // Up, a forward wheel scroll or D-pad up moves the selection one row up, wrapping
                // from the first variable to the last. The new selection becomes the top visible
                // row, so with 20 variables, moving up from index 0 selects 19 and shows it first.
                if (BaseGame.WasKeyPressed(Keys.Up) || BaseGame.mouseInput.GetScrollWheelDifference() > 0 || BaseGame.WasButtonPressed(Buttons.DPadUp))
                {
                    if (variableindex > 0)
                    {
                        variableindex--;
                        UpdateFirstOnscreenVariable(variableindex);
                    }
                    else if (variableslist.Count > 0)
                    {
                        variableindex = (variableslist.Count - 1);
                        UpdateFirstOnscreenVariable(variableindex);
                    }
                }

                // Down wraps to 0 after the last variable. When every variable fits on screen the
                // view stays at row 0; otherwise the selected row becomes the top row. With 30
                // variables, for example, moving from 3 to 4 puts row 4 first.
                if (BaseGame.WasKeyPressed(Keys.Down) || BaseGame.mouseInput.GetScrollWheelDifference() < 0 || BaseGame.WasButtonPressed(Buttons.DPadDown))
                {
                    if (variableindex < variableslist.Count - 1)
                    {
                        variableindex++;
                        UpdateFirstOnscreenVariable(variableslist.Count < MAX_VARIABLES_ON_SCREEN ? 0 : variableindex);
                    }
                    else
                    {
                        variableindex = 0;
                        UpdateFirstOnscreenVariable(0);
                    }
                }

                // Right Shift picks the small step and Right Control the large one; Shift wins
                // when both are held, and with neither the normal step is used. Right below
                // follows the same rule.
                if (BaseGame.WasKeyPressed(Keys.Left) || BaseGame.WasButtonPressed(Buttons.DPadLeft))
                {
                    if (variableindex < variableslist.Count && (variabledictionary.ContainsKey(variableslist[variableindex])))
                    {
                        if (BaseGame.IsKeyDown(Keys.RightShift))
                        {
                            variabledictionary[variableslist[variableindex]].DecSmall(0);
                        }
                        else if (BaseGame.IsKeyDown(Keys.RightControl))
                        {
                            variabledictionary[variableslist[variableindex]].DecLarge(0);
                        }
                        else
                        {
                            variabledictionary[variableslist[variableindex]].DecNormal(0);
                        }
                    }
                }

                if (BaseGame.WasKeyPressed(Keys.Right) || BaseGame.WasButtonPressed(Buttons.DPadRight))
                {
                    if (variableindex < variableslist.Count && (variabledictionary.ContainsKey(variableslist[variableindex])))
                    {
                        if (BaseGame.IsKeyDown(Keys.RightShift))
                        {
                            variabledictionary[variableslist[variableindex]].IncSmall(0);
                        }
                        else if (BaseGame.IsKeyDown(Keys.RightControl))
                        {
                            variabledictionary[variableslist[variableindex]].IncLarge(0);
                        }
                        else
                        {
                            variabledictionary[variableslist[variableindex]].IncNormal(0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves only the sliders about to be shown; off-screen rows keep old locations until they
        /// scroll into view. Row i goes to START_Y + SLIDER_GAP + (i - first) * SLIDER_GAP, so with
        /// first = 4, row 4 lands at y = 115 and row 5 at 150.
        /// </summary>
        private void UpdateFirstOnscreenVariable(int newfirst)
        {
            firstonscreenvariable = newfirst;

            for (int i = firstonscreenvariable; i < Math.Min(firstonscreenvariable + MAX_VARIABLES_ON_SCREEN, variable_sliders.Count); i++)
            {
                int slidery = START_Y + SLIDER_GAP + (i - firstonscreenvariable) * SLIDER_GAP;
                variable_sliders[i].UpdateLocation(START_X, slidery);
            }
        }

        /// <summary>
        /// Draws frame rate, then the grid, then either the slider screen or the counter list. The
        /// slider screen paints gray over the whole window, so the frame rate and grid drawn before
        /// it are covered while edit mode is on.
        /// </summary>
        public void Draw(GameTime gametime, BaseGame game)
		{
            if (showfps)
            {
                frameratecounter.Draw(game);
            }

            if (mouseCoordsAndGrid)
            {
                // The label sits 25 pixels above the cursor and shows the mouse position plus the
                // X and Y of BaseGame.PixelWindowRect, so the numbers can differ from where the
                // label is drawn.
                Vector2 stringlocation = new Vector2(BaseGame.mouseInput.MousePosition.X, BaseGame.mouseInput.MousePosition.Y - 25);
                string coordstring = string.Format("({0},{1})",
                BaseGame.mouseInput.MousePosition.X + (int)BaseGame.PixelWindowRect.X,
                BaseGame.mouseInput.MousePosition.Y + (int)BaseGame.PixelWindowRect.Y);

                game.DrawColoredRectangle(new Rectangle(BaseGame.mouseInput.MousePosition.X, BaseGame.mouseInput.MousePosition.Y, 2, 2), Color.Pink);
                game.DrawString(coordstring, stringlocation, Color.White);

                // Horizontal lines fall every 100 pixels from y = 0; a 720-pixel window gives 720
                // / 100 + 1 = 8 lines, the last at y = 700. The vertical lines follow the same
                // rule across the width.
                for (int i = 0; i < ((BaseGame.GameWindowHeight / 100) + 1); i++)
                {
                    game.DrawLine(Color.Purple, new Vector2(0, i * 100), new Vector2(BaseGame.GameWindowWidth, i * 100), 2);
                }
                for (int i = 0; i < ((BaseGame.GameWindowWidth / 100) + 1); i++)
                {
                    game.DrawLine(Color.Purple, new Vector2(i * 100, 0), new Vector2(i * 100, BaseGame.GameWindowHeight), 2);
                }
            }

            //Draw Variables
            Vector2 drawloc = new Vector2(START_X - 30, START_Y);

            if (altervariablemode)
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Gray);
                game.DrawString("ALTER VARIABLE MODE", drawloc, Color.BlueViolet);

                // Same row range as in Update. The selected row gets a yellow-green backdrop that
                // starts 20 pixels left of and 8 pixels above the slider and is three slider
                // widths wide and 32 pixels high. It is drawn before the slider so it stays behind
                // it.
                for (int i = firstonscreenvariable; i < (firstonscreenvariable + MAX_VARIABLES_ON_SCREEN) && i < variable_sliders.Count; i++)
                {
                    if (i == variableindex)
                    {
                        game.DrawColoredRectangle(new Rectangle(
                            variable_sliders[i].Location.X - 20,
                            variable_sliders[i].Location.Y - 8,
                            variable_sliders[i].Location.Width * 3,
                            32),
                            Color.YellowGreen);
                    }

                    variable_sliders[i].Draw(game);
                }
            }
            else if (showvariablemode)
            {
                // Counters are grouped by type, not by creation order: int and float lines in
                // black, then decimal, Vector2, Vector3 and double lines in white. Each line is 30
                // pixels below the last, starting at (20, 80).
                foreach (KeyValuePair<string, IntCounter> kvp in intcounters)
                {
                    game.DrawString(kvp.Value.GetStringToDraw(), drawloc, Color.Black);
                    drawloc.Y += 30;
                }

                foreach (KeyValuePair<string, FloatCounter> kvp in floatcounters)
                {
                    game.DrawString(kvp.Value.GetStringToDraw(), drawloc, Color.Black);
                    drawloc.Y += 30;
                }

                foreach (KeyValuePair<string, DecimalCounter> kvp in decimalcounters)
                {
                    game.DrawString(kvp.Value.GetStringToDraw(), drawloc, Color.White);
                    drawloc.Y += 30;
                }

                foreach (KeyValuePair<string, Vector2Counter> kvp in vector2counters)
                {
                    game.DrawString(kvp.Value.GetStringToDraw(), drawloc, Color.White);
                    drawloc.Y += 30;
                }

                foreach (KeyValuePair<string, Vector3Counter> kvp in vector3counters)
                {
                    game.DrawString(kvp.Value.GetStringToDraw(), drawloc, Color.White);
                    drawloc.Y += 30;
                }

                foreach (KeyValuePair<string, DoubleCounter> kvp in doublecounters)
                {
                    game.DrawString(kvp.Value.GetStringToDraw(), drawloc, Color.White);
                    drawloc.Y += 30;
                }
            }
		}

        /// <summary>
        /// Each InitCounter overload adds a counter only if the name is new to that type's
        /// dictionary; a repeated call keeps the first value and text. The six types use separate
        /// dictionaries, so one name can exist under several types.
        /// </summary>
        public void InitCounter(string countername, string displaytext, int value)
        {
            if (!intcounters.ContainsKey(countername))
            {
                intcounters.Add(countername, new IntCounter(value, displaytext));
            }
        }

        public void InitCounter(string countername, string displaytext, float value)
        {
            if (!floatcounters.ContainsKey(countername))
            {
                floatcounters.Add(countername, new FloatCounter(value, displaytext));
            }
        }

        public void InitCounter(string countername, string displaytext, decimal value)
        {
            if (!decimalcounters.ContainsKey(countername))
            {
                decimalcounters.Add(countername, new DecimalCounter(value, displaytext));
            }
        }

        public void InitCounter(string countername, string displaytext, double value)
        {
            if (!doublecounters.ContainsKey(countername))
            {
                doublecounters.Add(countername, new DoubleCounter(value, displaytext));
            }
        }

        public void InitCounter(string countername, string displaytext, Vector2 value)
        {
            if (!vector2counters.ContainsKey(countername))
            {
                vector2counters.Add(countername, new Vector2Counter(value, displaytext));
            }
        }

        public void InitCounter(string countername, string displaytext, Vector3 value)
        {
            if (!vector3counters.ContainsKey(countername))
            {
                vector3counters.Add(countername, new Vector3Counter(value, displaytext));
            }
        }

        /// <summary>
        /// The name must already have been given to InitCounter with an int value, or the
        /// dictionary indexer throws KeyNotFoundException. The decimal, double, Vector2 and Vector3
        /// overloads have the same requirement.
        /// </summary>
        public void UpdateCounter(string countername, int value)
        {
            intcounters[countername].Value = value;
        }

        /// <summary>
        /// Here an unknown name is simply ignored.
        /// </summary>
        public void UpdateCounter(string countername, float value)
        {
            if (floatcounters.ContainsKey(countername))
            {
                floatcounters[countername].Value = value;
            }
        }

        public void UpdateCounter(string countername, decimal value)
        {
            decimalcounters[countername].Value = value;
        }

        public void UpdateCounter(string countername, double value)
        {
            doublecounters[countername].Value = value;
        }

        public void UpdateCounter(string countername, Vector2 value)
        {
            vector2counters[countername].Value = value;
        }

        public void UpdateCounter(string countername, Vector3 value)
        {
            vector3counters[countername].Value = value;
        }

        /// <summary>
        /// A repeated name is ignored and the first registration stays. The slider's y uses the
        /// dictionary count after the insert, so the first variable lands at 80 + 1 * 35 = 115 and
        /// the third at 185. This matches UpdateFirstOnscreenVariable's layout while the view is at
        /// the top.
        /// </summary>
        public void AddVariable(string variablename, VariableBase variable)
        {
            if (!variabledictionary.ContainsKey(variablename))
            {
                variabledictionary.Add(variablename, variable);
                variableslist.Add(variablename);
                variable_sliders.Add(new GUIControlSlider(new Rectangle(START_X, START_Y + variabledictionary.Count * SLIDER_GAP, GUIControlSlider.RECOMMENDED_SLIDER_WIDTH, GUIControlSlider.RECOMMENDED_SLIDER_HEIGHT), SLIDER_TOTAL_HEIGHT, variablename, variable, false));
            }
        }

        //Clear all counters
        public void ClearCounters()
        {
            // Only counters are emptied; variables, sliders and the frame-rate counter stay.
            intcounters.Clear();
            floatcounters.Clear();
            decimalcounters.Clear();
            doublecounters.Clear();
            vector2counters.Clear();
            vector3counters.Clear();
        }

        public bool HasVariable(string variablename)
        {
            return variabledictionary.ContainsKey(variablename);
        }

        /// <summary>
        /// Returns the registered variable's value, or the given fallback for an unknown name. The
        /// stored object must be the type this overload casts to (IntVariable here; FloatVariable,
        /// Vector2Variable, DoubleVariable or DecimalVariable in the others), or an
        /// InvalidCastException is thrown.
        /// </summary>
        public int SyncVariable(string variablename, int dummyvariable)
        {
            //Return actual value
            if (variabledictionary.ContainsKey(variablename))
                return ((IntVariable)variabledictionary[variablename]).Value;

            //Return dummy value
            return dummyvariable;
        }

        public float SyncVariable(string variablename, float dummyvariable)
        {
            //Return actual value
            if (variabledictionary.ContainsKey(variablename))
                return ((FloatVariable)variabledictionary[variablename]).Value;

            //Return dummy value 
            return dummyvariable;
        }

        public Vector2 SyncVariable(string variablename, Vector2 dummyvariable)
        {
            //Return actual value
            if (variabledictionary.ContainsKey(variablename))
                return ((Vector2Variable)variabledictionary[variablename]).Value;

            //Return dummy value 
            return dummyvariable;
        }

        public double SyncVariable(string variablename, double dummyvariable)
        {
            //Return actual value
            if(variabledictionary.ContainsKey(variablename))
                return ((DoubleVariable)variabledictionary[variablename]).Value;

            //Return dummy value
            return dummyvariable;
        }

        public decimal SyncVariable(string variablename, decimal dummyvariable)
        {
            //Return actual value
            if (variabledictionary.ContainsKey(variablename))
                return ((DecimalVariable)variabledictionary[variablename]).Value;

            //Return dummy value
            return dummyvariable;
        }

        /// <summary>
        /// Writes into a registered variable; unknown names are ignored, and the same cast rule as
        /// SyncVariable applies.
        /// </summary>
        public void UpdateVariable(string variablename, int dummyvariable)
        {
            if (variabledictionary.ContainsKey(variablename))
                (((IntVariable)variabledictionary[variablename])).Value = dummyvariable;
        }

        public void UpdateVariable(string variablename, float dummyvariable)
        {
            if (variabledictionary.ContainsKey(variablename))
                (((FloatVariable)variabledictionary[variablename])).Value = dummyvariable;
        }

        public void UpdateVariable(string variablename, Vector2 dummyvariable)
        {
            if (variabledictionary.ContainsKey(variablename))
                (((Vector2Variable)variabledictionary[variablename])).Value = dummyvariable;
        }

        public void UpdateVariable(string variablename, double dummyvariable)
        {
            if (variabledictionary.ContainsKey(variablename))
                (((DoubleVariable)variabledictionary[variablename])).Value = dummyvariable;
        }
        public void UpdateVariable(string variablename, decimal dummyvariable)
        {
            if (variabledictionary.ContainsKey(variablename))
                (((DecimalVariable)variabledictionary[variablename])).Value = dummyvariable;
        }

        internal void ClearVariables()
        {
            // The dictionary, name list and sliders are cleared together, and the selection
            // returns to the top.
            variabledictionary.Clear();
            variableslist.Clear();
            variable_sliders.Clear();
            variableindex = 0;
            firstonscreenvariable = 0;
        }
	}
}
