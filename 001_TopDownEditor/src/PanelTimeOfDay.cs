/*
 * An editor panel for a map's lighting: hour and minute sliders, night and day colour pickers, and
 * an interior checkbox. The colour pickers write straight into the static GameStatePlayGame.Night
 * and Midday colours, and the checkbox writes into the current map's InteriorMap flag as soon as
 * they change. UpdateValuesBasedOnLevel does the reverse after a map is loaded, moving the map and
 * static values back into the controls. SaveTimeOfDay writes the two colours and the interior flag
 * as three text lines to a file named after the map.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using System;
using System.IO;

namespace TopDownEditor
{
    public class PanelTimeOfDay : PanelBase
    {
        GUIControlSlider hourOfDaySlider;
        GUIControlSlider minuteOfDaySlider;
        GUIControlColor nightColorPicker;
        GUIControlColor dayColorPicker;
        GUIControlCheckbox interiorCheckbox;

        IntVariable hourOfDayVariable;
        /// <summary>
        /// Reads the variable the slider edits, so it follows the slider as it moves.
        /// </summary>
        public int HourOfDay { get { return hourOfDayVariable.Value; } }

        IntVariable minuteOfDayVariable;
        public int MinuteOfDay { get { return minuteOfDayVariable.Value; } }
        /// <summary>
        /// Mirrors the checkbox and is what SaveTimeOfDay writes as "Interior" or "Outdoors".
        /// </summary>
        bool Interior = false;

        /// <summary>
        /// Appended to the map name to make the lighting file name.
        /// </summary>
        public static string END_FILENAME = "_LIGHT.txt";
        public PanelTimeOfDay(int x, int y) : base(x, y, "Time of Day Settings")
        {
            hourOfDayVariable = new IntVariable(0, 0, 24, 1, "Hour {0}");
            hourOfDaySlider = new GUIControlSlider(new Rectangle(x, y, EditorPanel.PANEL_WIDTH - 120, 6), 15, "Time of Day", hourOfDayVariable, false);
            minuteOfDayVariable = new IntVariable(0, 0, 60, 1, "Minute {0}");
            minuteOfDaySlider = new GUIControlSlider(new Rectangle(x, y, EditorPanel.PANEL_WIDTH - 120, 6), 15, "Minute", minuteOfDayVariable, false);

            nightColorPicker = new GUIControlColor(new Rectangle(x, y, EditorPanel.PANEL_WIDTH - 120, 25), "Night");
            nightColorPicker.SetColor(GameStatePlayGame.Night);
            nightColorPicker.ChangedColor += new Action(ChangedNightColor);

            dayColorPicker = new GUIControlColor(new Rectangle(x, y, EditorPanel.PANEL_WIDTH - 120, 25), "Day");
            dayColorPicker.SetColor(GameStatePlayGame.Midday);
            dayColorPicker.ChangedColor += new Action(ChangedDayColor);

            interiorCheckbox = new GUIControlCheckbox(new Rectangle(x, y, EditorPanel.PANEL_WIDTH - 10, 25), "Interior", false, false);
            interiorCheckbox.EnabledChanged += new Action(ChangedInteriorSetting);

            // The order here sets the stacking order in ChangeYStart, so the day picker sits above
            // the night picker.
            UIControls.Add(hourOfDaySlider);
            UIControls.Add(minuteOfDaySlider);
            UIControls.Add(dayColorPicker);
            UIControls.Add(nightColorPicker);
            UIControls.Add(interiorCheckbox);
        }

        private void ChangedInteriorSetting()
        {
            Interior = interiorCheckbox.Checked;
            // Written to the current map at once, so a map must be loaded while the checkbox can
            // be clicked.
            GameStateGameModeEditor.currentMap.InteriorMap = Interior;
        }

        public void ChangedNightColor()
        {
            GameStatePlayGame.Night = nightColorPicker.GetColor() ;
        }

        public void ChangedDayColor()
        {
            GameStatePlayGame.Midday = dayColorPicker.GetColor();
        }


        internal override void ChangeYStart()
        {
            int iy = 30;
            // Stacks the entries from index 1 on, each below the one before, starting 30 px under
            // the header; two 25 px controls would go at 30 and 55.
            for (int i = 1; i < UIControls.Count; i++)
            {
                UIControls[i].UpdateLocation(HeaderButton.Location.X + 10, HeaderButton.Location.Y + iy); 
                iy += UIControls[i].GetHeight();
            }
        }

        /// <summary>
        /// Shows the values of the map just loaded: its interior flag and the light colours.
        /// </summary>
        internal void UpdateValuesBasedOnLevel()
        {
            Interior = GameStateGameModeEditor.currentMap.InteriorMap;
            interiorCheckbox.Checked = Interior;
            nightColorPicker.SetColor(GameStatePlayGame.Night);
            dayColorPicker.SetColor(GameStatePlayGame.Midday);
        }

        internal void SaveTimeOfDay(string mapName)
        {
            // For map "Town" this writes Town_LIGHT.txt in the map folder, replacing any earlier
            // file.
            using (StreamWriter sr = new StreamWriter(Path.Combine(OverviewMapSelector.MapPath, mapName + END_FILENAME)))
            {
                // The line order is night colour, day colour, then the interior word.
                sr.WriteLine(ConvertColorToNiceString(nightColorPicker.GetColor()));
                sr.WriteLine(ConvertColorToNiceString(dayColorPicker.GetColor()));
                sr.WriteLine(Interior ? "Interior" : "Outdoors");
            }
        }

        private string ConvertColorToNiceString(Color color)
        {
            // Writes R,G,B,A as bytes, e.g. opaque red gives "255,0,0,255".
            return color.R + "," + color.G + "," + color.B + "," + color.A;
        }
    }
}
