/*
 * Runs the combat-data editor screen. Construction loads the combat data and lays out one button
 * per tab in a single row, and clicking a button makes its tab the active one. Each frame, Update
 * runs the exit check first. If the mode is still open, it updates the tab buttons and the active
 * tab, and Ctrl+S saves the data. DrawOverlay blanks the window, then draws the buttons and the
 * active tab on top.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using TopDownEditor.Combat;
using Point = Microsoft.Xna.Framework.Point;
namespace TopDownEditor
{
    internal class Editor_Combat : EditorMode
    {
        public List<CombatEditorTab> Tabs = new List<CombatEditorTab>();

        public CombatEditorTab ActiveTab;

        public GUIControlContainer ControlContainer;

        public Editor_Combat()
        {
            // Loaded once per editor instance, before any tab object is created.
            CombatDataManager.Load();

            Tabs.Add(new CombatEditorEntityStatsTab());
            Tabs.Add(new CombatEditorMoveStatsTab());
            Tabs.Add(new CombatEditorWardsCharmsTab());
            Tabs.Add(new CombatEditorItemsTab());
            Tabs.Add(new CombatEditorSwordsTab());

            // The first tab added, entity stats, is the one shown when the editor opens.
            ActiveTab = Tabs[0];
            ControlContainer = new GUIControlContainer(new Point(25, 25));

            foreach (var tab in Tabs)
            {
                var button = ControlContainer.CreateButton(tab.TabName, padding: new Point(10));

                // Each iteration of foreach has its own tab variable, so each button's handler
                // selects its own tab rather than the last one.
                button.Clicked += sender =>
                {
                    ActiveTab = tab;
                };
                // The first button goes at (25,25) and each later one sits to the right of the
                // previous one.
                ControlContainer.AddControlSameLine(button);
            }
        }

        public override void Update()
        {
            ExitModeCheck();

            // Returning here keeps a finished mode from updating its controls or saving.
            if (Finished) return;

            ControlContainer.Update();
            ActiveTab?.Update();

            if (BaseGame.IsCtrlDown() && BaseGame.WasKeyPressed_Old(Keys.S))
            {
                CombatDataManager.Save();
                BaseGame.AddBanner("Combat data saved.");
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            // The black fill is drawn first so the buttons and tab content appear over it.
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black);
            ControlContainer.Draw(game);
            ActiveTab?.Draw(game);
        }
    }
}
