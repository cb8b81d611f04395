/*
 * Draws a debug overlay for one behaviour tree: each node appears as a box with its type and its
 * editor fields, lines link nodes to their children and next nodes, and a list of the tree's
 * variables and a bar of buttons are shown. CheckDebugOnNextRun starts debugging when a tree whose
 * GUID matches DebugTreeOnNextRun runs, and Debug(BehaviourTree) stores the tree and caches the
 * field names of BaseBehaviourData. Each Draw first runs UpdateTreeRect over the whole tree to
 * size every node's EditorBounds and find the node to centre on, then runs DrawBehaviour, which
 * depends on those bounds and on CameraPosition, so this order must hold. Cancel clears
 * DebuggingTree, which hides the overlay and hands the comma and period keys back to TreeIdx
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using TopDownEditor.AI;

namespace TopDownEditor {
    public static class BehaviourTreeDebugger {
        public static BehaviourTree DebuggingTree;

        public static Point CameraPosition;

        public static int TreeIdx = 0;
        private static List<string> _baseBehaviourFields = new List<string>();

        public static string DebugTreeOnNextRun = null;

        public static GUIControlButton PlayButton;
        public static GUIControlButton PauseButton;
        public static GUIControlButton NextStepButton;
        public static GUIControlButton CancelButton;

        public static Color ControlsBGColor = new Color(120, 120, 120, 120);
        public static Rectangle ControlsBGRect = new Rectangle();
        public static List<GUIControlBase> Controls = new List<GUIControlBase>();

        static BehaviourTreeDebugger() {
            int controlBGPadding = 25;

            GUIControlBase prevControl = null;
            // Lays controls out left to right in one row starting at (padding, padding);
            // samePosition stacks a control on the previous one instead. Play and Pause share a
            // spot, and Update keeps only one of them active. With 50px buttons this gives Play
            // and Pause at (25,25), Step at (75,25) and Cancel at (125,25).
            void AddControl(GUIControlBase control, bool samePosition) {
                Point pos = new Point(controlBGPadding);
                if (prevControl != null) {
                    if (samePosition) {
                        pos = prevControl.Location.Location;
                    }
                    else {
                        pos = new Point(prevControl.Location.Right, prevControl.Location.Y);
                    }
                }
                control.UpdateLocation(pos.X, pos.Y);
                prevControl = control;
                Controls.Add(control);
            }

            PlayButton = new GUIControlButton(new Rectangle(0, 0, 50, 20), "Play");
            AddControl(PlayButton, false);
            PlayButton.Clicked += (sender) => {
            };
            PauseButton = new GUIControlButton(new Rectangle(0, 0, 50, 20), "Pause");
            AddControl(PauseButton, true);
            PauseButton.Clicked += (sender) => {
            };
            NextStepButton = new GUIControlButton(new Rectangle(0, 0, 50, 20), "Step");
            AddControl(NextStepButton, false);
            NextStepButton.Clicked += (sender) => {
            };
            CancelButton = new GUIControlButton(new Rectangle(0, 0, 50, 20), "Cancel");
            AddControl(CancelButton, false);
            CancelButton.Clicked += (sender) => {
                Cancel();
            };

            // ControlsBGRect starts as an empty rectangle at the origin, so the union also reaches
            // (0,0) and already holds the left and top padding. For the layout above it is
            // (0,0,175,45), and the next two lines make it 200x70 to pad the right and bottom.
            foreach (var control in Controls) {
                ControlsBGRect = Rectangle.Union(ControlsBGRect, control.Location);
            }

            ControlsBGRect.Width += controlBGPadding;
            ControlsBGRect.Height += controlBGPadding;
            // Centres the bar horizontally: on a 1280px window the shift is 640 - 100 = 540, and
            // it is applied to the background and to each control. It is computed once from the
            // window width read during static construction.
            int middleOfGameWindow = BaseGame.GameWindowRect.Width / 2 - ControlsBGRect.Width / 2;
            ControlsBGRect.X += middleOfGameWindow;
            foreach (var control in Controls) {
                control.UpdateLocation(control.Location.X + middleOfGameWindow, control.Location.Y);
            }
        }

        /// <summary>
        /// Calls to methods marked Conditional("DEBUG") are removed when DEBUG is not defined, so
        /// none of them run in such builds.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Debug(ScriptSimBase sim) {
            if (sim.Personality is TestBehaviourTreePersonality tree) {
            }
        }

        [Conditional("DEBUG")]
        public static void Debug(ScriptedEventTree eventTree) {
        }

        [Conditional("DEBUG")]
        public static void Debug(BehaviourTree tree) {
            DebuggingTree = tree;
            // These names are later excluded from each node's EditorFields, so only fields
            // declared on derived data types are listed.
            _baseBehaviourFields = typeof(BaseBehaviourData).GetFields().Select(f => f.Name).ToList();
        }
        public static void Cancel() {
            DebuggingTree = null;
        }

        [Conditional("DEBUG")]
        public static void CheckDebugOnNextRun(BehaviourTree tree) {
            // One-shot request: nothing happens unless a GUID is pending and no other tree is
            // already being debugged. The request is cleared before Debug runs, so it triggers
            // once.
            if (String.IsNullOrWhiteSpace(DebugTreeOnNextRun)) {
                return;
            }
            if (DebuggingTree != null) {
                return;
            }
            if (tree.BaseData.GUID == DebugTreeOnNextRun) {
                DebugTreeOnNextRun = null;
                Debug(tree);
            }
        }

        [Conditional("DEBUG")]
        public static void Update() {
            // While no tree is being debugged, comma and period move TreeIdx with no bounds check
            // here; DrawEventOverview ignores out-of-range values.
            if (DebuggingTree == null) {
                if (BaseGame.WasKeyPressed(Keys.OemComma)) {
                    TreeIdx -= 1;
                }
                if (BaseGame.WasKeyPressed(Keys.OemPeriod)) {
                    TreeIdx += 1;
                }
                return;
            }

            bool leftShift = BaseGame.WasKeyPressed(Keys.NumPad0);
            bool rightShift = BaseGame.WasKeyPressed(Keys.NumPad1);

            // Play is active only while the tree is paused and Pause only while it runs, so one of
            // the two stacked buttons is visible at a time.
            PlayButton.Active = DebuggingTree.IsDebuggingPaused;
            PauseButton.Active = !PlayButton.Active;

            foreach (var control in Controls) {
                if (control.Active) {
                    control.Update();
                }
            }
        }

        [Conditional("DEBUG")]
        public static void Draw(BaseGame game) {
            if (DebuggingTree == null) {
                return;
            }

            Rectangle treeRect = new Rectangle();
            Rectangle camRect = new Rectangle();

            UpdateTreeRect(DebuggingTree.Root, ref treeRect, ref camRect);
            // Shifts the view so the active node's centre lands in the middle of the visible area.
            // With the centre at (300,200) and an 800x600 view, CameraPosition is (100,100) and
            // the centre is drawn at (400,300). If no node matches ShowActiveBehaviour, camRect
            // stays at the origin and the root area begins at the middle of the screen.
            CameraPosition = camRect.Location * new Point(-1) + BaseGame.camera.GetVisibleArea().Size / new Point(2);
            DrawBehaviour(DebuggingTree.Root, game);

            string debugText = "DEBUGGING TREE: " + DebuggingTree.BaseData.Name + "\n";
            debugText += "TREE VARIABLES:\n";
            foreach (KeyValuePair<string, object> variableKVP in DebuggingTree.State.Variables) {
                debugText += $"{variableKVP.Key}: {variableKVP.Value}\n";
            }
            game.DrawString(debugText, new Vector2(25));

            game.DrawColoredRectangle(ControlsBGRect, ControlsBGColor);
            foreach (var control in Controls) {
                if (control.Active) {
                    control.Draw(game);
                }
            }
        }

        public static void DrawEventOverview(BaseGame game) {
            // Negative indices and indices past the end draw nothing, since TreeIdx is never
            // clamped.
            if (ScriptedEventManager.ScriptedEventTrees.Count <= TreeIdx || TreeIdx < 0) {
                return;
            }
            ScriptedEventTree ev = ScriptedEventManager.ScriptedEventTrees[TreeIdx];

            int debugX = 400;
            game.DrawString("Event Detail [" + ev.BaseData.Name + "]", new Vector2(debugX, 10), Color.White, GlobalFonts.HeadingsFont);
            int debugY = 50;
            // Initial variables are listed first, then the live state variables, one row every
            // 20px starting at y=50.
            foreach (KeyValuePair<string, object> variableKVP in ev.BaseData.InitialVariables) {
                game.DrawStyledString($"Variable {variableKVP.Key}|{variableKVP.Value}", new Vector2(debugX, debugY));
                debugY += 20;
            }
            foreach (KeyValuePair<string, object> variableKVP in ev.State.Variables) {
                game.DrawStyledString($"Variable {variableKVP.Key}|{variableKVP.Value}", new Vector2(debugX, debugY));
                debugY += 20;
            }

            ScriptedEventProgress progress = ev.GetEventProgress();
            game.DrawStyledString("CurrentStep " + progress.CurrentStep, new Vector2(debugX, debugY));
            debugY += 20;
            game.DrawStyledString("IsCompleted? " + progress.IsCompleted, new Vector2(debugX, debugY));
            debugY += 20;
        }

        /// <summary>
        /// Requires DebuggingTree to be set, because it reads ShowActiveBehaviour. It recurses
        /// through Children and then Next, so every node reachable from the root gets fresh
        /// EditorBounds before DrawBehaviour runs.
        /// </summary>
        public static void UpdateTreeRect(Behaviour behaviour, ref Rectangle treeRect, ref Rectangle camRect) {
            if (behaviour == null) {
                return;
            }

            // EditorFields is built once per data object by reflection and reused after that.
            // Fields whose names appear in _baseBehaviourFields are left out.
            if (behaviour.BaseData.EditorFields == null) {
                var fields = behaviour.BaseData.GetType().GetFields();
                behaviour.BaseData.EditorFields =
                    fields
                    .Where(f => !_baseBehaviourFields.Contains(f.Name))
                    .Select(f => new BehaviourTreeEditorField(f, behaviour.BaseData))
                    .ToList();
            }


            string typeToString = behaviour.Type.ToString();
            Vector2 typeToStringSize = GlobalFonts.GUIFont.MeasureString(typeToString);

            // The box starts at the title size plus 15px on each side. A 80x16 title gives 110x46,
            // and the first field row starts at y = 15 + 16 + 15 = 46.
            behaviour.BaseData.EditorBounds = new Rectangle(behaviour.BaseData.EditorPosition, typeToStringSize.ToPoint() + new Point(30));
            Point pos = new Point(15);
            pos.Y += typeToStringSize.ToPoint().Y + 15;

            foreach (BehaviourTreeEditorField field in behaviour.BaseData.EditorFields) {
                string fieldToString = field.ToString();
                Vector2 fieldToStringSize = field.MeasureToString();
                // The box only grows to fit each row plus a 15px margin. A 120x16 field in the
                // first row widens it to 15 + 120 + 15 = 150 and raises the height to 46 + 16 + 15
                // = 77.
                if (pos.X + fieldToStringSize.X + 15 > behaviour.BaseData.EditorBounds.Width) {
                    behaviour.BaseData.EditorBounds.Width = (int)(pos.X + fieldToStringSize.X + 15);
                }
                if (pos.Y + fieldToStringSize.Y + 15 > behaviour.BaseData.EditorBounds.Height) {
                    behaviour.BaseData.EditorBounds.Height = (int)(pos.Y + fieldToStringSize.Y + 15);
                }
                pos.Y += (int)fieldToStringSize.Y + 15;

            }
            if (!treeRect.Contains(behaviour.BaseData.EditorBounds)) {
                treeRect = Rectangle.Union(treeRect, behaviour.BaseData.EditorBounds);
            }
            // The node chosen as ShowActiveBehaviour supplies the centre point that Draw turns
            // into CameraPosition.
            if (DebuggingTree.ShowActiveBehaviour == behaviour) {
                camRect.Location = behaviour.BaseData.EditorBounds.Location +
                    new Point(behaviour.BaseData.EditorBounds.Width / 2, behaviour.BaseData.EditorBounds.Height / 2);
            }
            foreach (var child in behaviour.Children) {
                UpdateTreeRect(child, ref treeRect, ref camRect);
            }
            UpdateTreeRect(behaviour.Next, ref treeRect, ref camRect);
        }

        public static void DrawBehaviour(Behaviour behaviour, BaseGame game) {
            if (behaviour == null) {
                return;
            }

            // The red highlight for the active node replaces the normal colour. The next lines
            // then halve all four channels, alpha included, which makes every box half as opaque.
            Color rectColor = AIEditorStateEditTree.GetBehaviourRectColor(behaviour.BaseData, behaviour == DebuggingTree.Root);

            if (DebuggingTree.ShowActiveBehaviour == behaviour) {
                rectColor = Color.Red;
            }

            rectColor.R /= 2;
            rectColor.G /= 2;
            rectColor.B /= 2;
            rectColor.A /= 2;

            // EditorBounds are in tree space, and adding CameraPosition turns them into screen
            // positions.
            Rectangle behaviourRect = new Rectangle(behaviour.BaseData.EditorBounds.Location + CameraPosition,
                behaviour.BaseData.EditorBounds.Size);

            // Connection lines are drawn before this node's box, and child boxes are drawn later
            // on top of them.
            foreach (var child in behaviour.Children) {
                Rectangle childRect = new Rectangle(child.BaseData.EditorBounds.Location + CameraPosition,
                    child.BaseData.EditorBounds.Size);
                game.DrawLine(AIEditorStateEditTree.ConnectionColorChild,
                        behaviourRect.Center.ToVector2(), childRect.Center.ToVector2(), 2);
            }
            if (behaviour.Next != null) {
                Rectangle nextRect = new Rectangle(behaviour.Next.BaseData.EditorBounds.Location + CameraPosition,
                    behaviour.Next.BaseData.EditorBounds.Size);
                game.DrawLine(AIEditorStateEditTree.ConnectionColorNext,
                        behaviourRect.Center.ToVector2(), nextRect.Center.ToVector2(), 2);
            }

            // The text offsets and the +15 row step must match UpdateTreeRect, or the text will
            // spill outside the box it sized.
            Vector2 pos = behaviourRect.Location.ToVector2() + new Vector2(15);
            string typeToString = behaviour.Type.ToString();
            game.DrawColoredRectangle(behaviourRect, rectColor);
            game.DrawString(typeToString, pos);
            pos.Y += (int)GlobalFonts.GUIFont.MeasureString(typeToString).Y + 15;

            foreach (BehaviourTreeEditorField field in behaviour.BaseData.EditorFields) {
                string fieldToString = field.ToString();
                Vector2 sizeToString = field.MeasureToString();
                game.DrawString(fieldToString, pos);
                pos.Y += (int)sizeToString.Y + 15;
            }

            foreach (var child in behaviour.Children) {
                DrawBehaviour(child, game);
            }

            DrawBehaviour(behaviour.Next, game);
        }
    }
}
