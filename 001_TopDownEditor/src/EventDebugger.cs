/*
 * Shows a panel listing each scripted event in progress, with a Debug button and a Cancel button
 * stacked at the same spot, and only one of the two active. Debug stores the event's GUID in
 * BehaviourTreeDebugger.DebugTreeOnNextRun, so debugging starts the next time that tree runs, and
 * Cancel stops or withdraws that request. Reload rebuilds all controls from
 * ScriptedEventManager.EventsInProgress, while Update and Draw do nothing until Toggle has set
 * IsActive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using static TopDownEditor.BehaviourTreeDebugger;

namespace TopDownEditor {

    /// <summary>
    /// Button active states are fixed when Reload builds the buttons. Clicks only set _needsReload.
    /// </summary>
    public static class EventDebugger {
        public static bool IsActive;
        public static List<GUIControlBase> Controls = new List<GUIControlBase>();
        public static Rectangle BackgroundRectangle;
        public static Color BackgroundColor = new Color(120, 120, 120, 120);
        public static int BackgroundPadding = 25;
        private static bool _needsReload = false;

        public static void Toggle() {
            IsActive = !IsActive;
        }

        [Conditional("DEBUG")]
        public static void Reload() {
            Controls.Clear();
            BackgroundRectangle = new Rectangle();
            // Rows start at (25,25) and each row moves down by the 20px button height plus 15.
            // With two events the rows sit at y=25 and y=60.
            Point pos = new Point(BackgroundPadding);
            int widthAvailableForText = 15;
            int yOffset = 15;
            foreach (var ev in ScriptedEventManager.EventsInProgress) {
                string debugString = "Debug: " + ev.BaseData.Name;
                string cancelString = "Cancel: " + ev.BaseData.Name;

                Vector2 debugSize = GlobalFonts.GUIFontSmall.MeasureString(debugString);
                Vector2 cancelSize = GlobalFonts.GUIFontSmall.MeasureString(cancelString);

                // Each button is the width of its text in the small font plus 15px on each side,
                // and 20px high.
                var debugButton = new GUIControlButton(
                        new Rectangle(0, 0, (int)debugSize.X + widthAvailableForText * 2, 20), debugString);
                debugButton.UpdateLocation(pos.X, pos.Y);
                debugButton.Clicked += (sender) => {

                    // An event that is already in ActiveEvents clears any pending request instead
                    // of setting one. Otherwise its GUID is stored for CheckDebugOnNextRun.
                    if (ScriptedEventManager.ActiveEvents.Contains(ev)) {
                        DebugTreeOnNextRun = null;
                    }
                    else {
                        DebugTreeOnNextRun = ev.BaseData.GUID;
                    }
                    _needsReload = true;
                };
                var cancelButton = new GUIControlButton(
                        new Rectangle(0, 0, (int)cancelSize.X + widthAvailableForText * 2, 20), cancelString);
                cancelButton.UpdateLocation(pos.X, pos.Y);
                cancelButton.Clicked += (sender) => {
                    // Debugging stops only if this event is the one being debugged, but the
                    // pending request is cleared in both branches.
                    if (DebuggingTree == ev) {
                        Cancel();
                        DebugTreeOnNextRun = null;
                    }
                    else {
                        DebugTreeOnNextRun = null;
                    }
                    _needsReload = true;
                };

                // Cancel is offered when this event is either pending or being debugged, and Debug
                // is offered otherwise.
                if (DebugTreeOnNextRun == ev.BaseData.GUID || DebuggingTree == ev) {
                    debugButton.Active = false;
                    cancelButton.Active = true;
                }
                else {
                    debugButton.Active = true;
                    cancelButton.Active = false;
                }
                Controls.Add(debugButton);
                Controls.Add(cancelButton);

                pos.Y += yOffset + debugButton.Location.Height;
            }

            // The union starts from an empty rectangle at the origin, so the panel always begins
            // at (0,0). For two rows it is 80px high, or 105px after the padding below.
            foreach (var control in Controls) {
                BackgroundRectangle = Rectangle.Union(BackgroundRectangle, control.Location);
            }

            BackgroundRectangle.Width += BackgroundPadding;
            BackgroundRectangle.Height += BackgroundPadding;
        }

        [Conditional("DEBUG")]
        public static void Update() {
            if (!IsActive) {
                return;
            }
            // Update then passes input only to the active buttons of the panel, and only while the
            // panel is shown.
            if (_needsReload) {
                _needsReload = false;
            }
            foreach (var control in Controls) {
                if (control.Active) {
                    control.Update();
                }
            }
        }

        [Conditional("DEBUG")]
        public static void Draw(BaseGame game) {
            if (!IsActive) {
                return;
            }

            game.DrawColoredRectangle(BackgroundRectangle, BackgroundColor);

            foreach (var control in Controls) {
                if (control.Active) {
                    control.Draw(game);
                }
            }
        }
    }
}
