/*
 * Drives the side panel that edits the behaviour nodes currently selected in the tree editor. Add,
 * Remove and Clear change the selection list, and Add and the constructor call Reload. Reload
 * rebuilds the action buttons, the field controls and the per-child buttons, sizes the panel and
 * places every control. Update and Draw then run each frame on what Reload built, and Draw also
 * records which child rows the mouse is over. Field edits are copied by name to every selected
 * node through UpdateField, and each button handler changes the shared State and then refreshes
 * its unconnected-behaviour list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using MonoProtoFramework;
using MonoProtoFramework.GUI;
using TopDownEditor.AI;
using TopDownEditor.AIEditor;

namespace TopDownEditor
{
    /// <summary>
    /// Holds one selection of behaviour nodes, the controls built for it and the panel rectangle
    /// they are laid out in.
    /// </summary>
    class AIEditorEditingBehavioursManager
    {
        /// <summary>
        /// Shared editor state that the button handlers write to (root, next link, child links,
        /// deletion, camera).
        /// </summary>
        public readonly AIEditorStateEditTree State;

        /// <summary>
        /// Entry 0 decides the title, the offered fields and the child list; the other entries only
        /// narrow the fields.
        /// </summary>
        public List<AIEditorEditingBehaviour> EditingBehaviours = new List<AIEditorEditingBehaviour>();
        /// <summary>
        /// Set by Reload: pinned to the top-right corner of the window and used both for drawing
        /// the background and for mouse hit tests.
        /// </summary>
        public Rectangle BehaviourBounds;

        /// <summary>
        /// The action row drawn under everything else; Reload clears and refills it.
        /// </summary>
        public List<GUIControlButton> BottomButtons = new List<GUIControlButton>();
        /// <summary>
        /// Four buttons per child, in the order remove, move up, move down, view.
        /// </summary>
        public List<GUIControlButton> ChildButtons = new List<GUIControlButton>();
        internal List<AIEditorControl> Controls = new List<AIEditorControl>();
        /// <summary>
        /// Refilled by Draw with the children whose row is under the mouse, and only while the
        /// child list is being drawn.
        /// </summary>
        public List<BaseBehaviourData> HighlightChildBehaviours = new List<BaseBehaviourData>();

        public GUIControlButton SetRootButton;
        public GUIControlButton RemoveNextButton;
        public GUIControlButton SetNextButton;
        public GUIControlButton AddChildButton;
        public GUIControlButton DeleteButton;

        /// <summary>
        /// Throws when nothing is selected, so callers check Count first.
        /// </summary>
        public AIEditorEditingBehaviour FirstBehaviour { get { return EditingBehaviours[0]; } }
        public string Title
        {
            get
            {
                // With three nodes selected this gives "3 Selected."; an empty selection gives "0
                // Selected.".
                if (EditingBehaviours.Count != 1)
                {
                    return string.Format("{0} Selected.", EditingBehaviours.Count);
                }

                return FirstBehaviour.Data.Type.ToString();
            }
        }

        /// <summary>
        /// Reload runs on an empty list here, so it only unloads and returns; nothing is built
        /// until the first Add.
        /// </summary>
        public AIEditorEditingBehavioursManager(AIEditorStateEditTree state)
        {
            State = state;

            Reload();
        }

        /// <summary>
        /// A node already in the selection is ignored; every real addition rebuilds the whole
        /// panel.
        /// </summary>
        public void Add(BaseBehaviourData data)
        {
            if (Contains(data))
            {
                return;
            }

            EditingBehaviours.Add(new AIEditorEditingBehaviour(data));
            Reload();
        }

        public void Remove(BaseBehaviourData data)
        {
            // Walks backwards so RemoveAt does not shift an unvisited entry into the current
            // index, and removes every entry for the node; the panel stays as built until the next
            // Reload.
            for (int i = EditingBehaviours.Count - 1; i >= 0; --i)
            {
                if (EditingBehaviours[i].Data == data)
                {
                    EditingBehaviours.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Matches with == against each entry's Data.
        /// </summary>
        public bool Contains(BaseBehaviourData data)
        {
            foreach (var editingBehaviour in EditingBehaviours)
            {
                if (editingBehaviour.Data == data)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unload runs first so open text boxes and dropdowns are closed before the selection they
        /// belong to is dropped.
        /// </summary>
        public void Clear()
        {
            Unload();
            EditingBehaviours.Clear();
        }

        public bool MouseIntersects(Point mousePos)
        {
            return BehaviourBounds.Contains(mousePos);
        }

        /// <summary>
        /// Closes any text box still in name-entry mode and clears the game-wide text input flag if
        /// a dropdown is open, so a control that is about to be discarded does not leave that flag
        /// set.
        /// </summary>
        public void Unload()
        {
            foreach (var control in Controls)
            {
                var textControl = control.Control as GUIControlTextBox;
                if (textControl != null && textControl.EnterNameMode)
                {
                    textControl.CancelTextEditMode();
                }

                var dropDown = control.Control as GUIControlDropdown;
                if (dropDown != null && dropDown.ShowingDropdown && BaseGame.IsInputtingText)
                {
                    BaseGame.IsInputtingText = false;
                }
            }
        }

        public void Reload()
        {
            Unload();

            // On an empty selection the old controls and bounds are left in place; Draw returns
            // early when nothing is selected.
            if (EditingBehaviours.Count == 0)
            {
                return;
            }

            BottomButtons.Clear();

            // Set Root, Remove Next and Set Next are offered only for a single node, and Add Child
            // only if that node implements IEditorChildren; Delete is added for any selection,
            // always last.
            if (EditingBehaviours.Count == 1)
            {
                SetRootButton = new GUIControlButton(new Rectangle(0, 0, 80, 20), "Set Root", TextAlignment.Center);
                SetRootButton.Clicked += SetRootButton_Clicked;
                RemoveNextButton = new GUIControlButton(new Rectangle(0, 0, 80, 20), "Remove Next", TextAlignment.Center);
                RemoveNextButton.Clicked += RemoveNextButton_Clicked;
                SetNextButton = new GUIControlButton(new Rectangle(0, 0, 70, 20), "Set Next", TextAlignment.Center);
                SetNextButton.Clicked += SetNextButton_Clicked;
                AddChildButton = new GUIControlButton(new Rectangle(0, 0, 70, 20), "Add Child", TextAlignment.Center);
                AddChildButton.Clicked += AddChildButton_Clicked;

                BottomButtons.Add(SetRootButton);
                BottomButtons.Add(RemoveNextButton);
                BottomButtons.Add(SetNextButton);

                if (FirstBehaviour.Data is IEditorChildren)
                {
                    BottomButtons.Add(AddChildButton);
                }
            }

            DeleteButton = new GUIControlButton(new Rectangle(0, 0, 50, 20), "Delete", TextAlignment.Center);
            DeleteButton.Clicked += DeleteButton_Clicked;

            BottomButtons.Add(DeleteButton);
            Controls.Clear();
            ChildButtons.Clear();

            //Get available fields
            List<BehaviourTreeEditorField> fields = new List<BehaviourTreeEditorField>();

            // Keeps a field of the first node only if every other selected node has a field with
            // the same name, e.g. fields A,B on the first and B,C on the second leave only B; each
            // control is bound to the first node's field.
            foreach (var editorField in FirstBehaviour.Data.EditorFields)
            {
                bool addVariable = true;
                foreach (var editBehaviour in EditingBehaviours)
                {
                    if (editBehaviour == FirstBehaviour)
                    {
                        continue;
                    }

                    bool found = false;
                    foreach (var otherEditorField in editBehaviour.Data.EditorFields)
                    {
                        if (otherEditorField.Name == editorField.Name)
                        {
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        addVariable = false;
                    }
                }

                if (addVariable)
                {
                    fields.Add(editorField);
                }
            }

            //Set up the controls.
            foreach (var field in fields)
            {
                // Fields that CreateFromField returns no control for get no row.
                var control = AIEditorControl.CreateFromField(field, this);
                if (control != null)
                {
                    control.Load();
                    Controls.Add(control);
                }
            }

            // Width starts as the title plus 15 on each side; height is the top margin, the title,
            // the 20-high button row and the gaps around it, plus 15 more when field controls
            // follow.
            var titleSize = GlobalFonts.GUIFont.MeasureString(Title).ToPoint();

            int width = 30 + titleSize.X;
            int height = 30 + titleSize.Y + 20 + 15 + ((Controls.Count > 0) ? 15 : 0);

            int buttonsWidth = 30;

            // The child list adds a 15 gap and each name's height, with 10 between rows; the width
            // keeps 120 to the left of the widest name, where Draw places the names after the row
            // buttons.
            if (EditingBehaviours.Count == 1 && FirstBehaviour.Data is IEditorChildren && FirstBehaviour.Data.Children.Count > 0)
            {
                height += 15;
                foreach (var child in FirstBehaviour.Data.Children)
                {
                    var childSize = GlobalFonts.GUIFont.MeasureString(child.Type.ToString()).ToPoint();
                    height += childSize.Y + ((child != FirstBehaviour.Data.Children.Last()) ? 10 : 0);
                    width = Math.Max(width, childSize.X + 30 + 120);
                }
            }

            // The row needs 30 for margins plus every button width and 10 between buttons; for the
            // five single-selection buttons created at 80, 80, 70, 70 and 50 wide this gives 30 +
            // 350 + 40 = 420, if GetWidth reports those widths.
            foreach (var editButton in BottomButtons)
            {
                buttonsWidth += editButton.GetWidth() + ((editButton != BottomButtons.Last()) ? 10 : 0);
            }
            width = Math.Max(width, buttonsWidth);

            // Each control adds its label height plus 5 and its own height, with 15 between
            // controls and none after the last.
            foreach (var control in Controls)
            {
                var controlSize = control.Size;
                var nameMeasure = GlobalFonts.GUIFont.MeasureString(control.Field.Name).ToPoint();

                width = Math.Max(width, controlSize.X + 30);
                width = Math.Max(width, nameMeasure.X + 30);
                height += nameMeasure.Y + 5;
                height += controlSize.Y + ((control != Controls.Last()) ? 15 : 0);
            }

            var res = BaseGame.GameWindowRect;

            // X is the window width minus the panel width, so the panel grows leftwards from the
            // right edge.
            BehaviourBounds = new Rectangle(res.Width - width, 0, width, height);

            // Layout begins 15 inside the left edge and below the title and its 15 gap; Draw
            // starts from the same point.
            Point drawPosition = new Point(BehaviourBounds.X + 15, 15 + titleSize.Y + 15);

            // Each label sits above its control with a 5 gap, and 15 follows every control, the
            // last one included, so the child list or button row starts 15 below it.
            foreach (var control in Controls)
            {
                var nameMeasure = GlobalFonts.GUIFont.MeasureString(control.Field.Name).ToPoint();

                control.LabelPosition = drawPosition;
                drawPosition.Y += nameMeasure.Y + 5;

                control.LabelControl.UpdateLocation(control.LabelPosition.X, control.LabelPosition.Y);
                control.Control.UpdateLocation(drawPosition.X, drawPosition.Y);

                drawPosition.Y += control.Size.Y + 15;
            }

            if (EditingBehaviours.Count == 1 && FirstBehaviour.Data is IEditorChildren && FirstBehaviour.Data.Children.Count > 0)
            {
                foreach (var child in FirstBehaviour.Data.Children)
                {
                    var text = child.Type.ToString();

                    var textSize = GlobalFonts.GUIFont.MeasureString(text).ToPoint();

                    // New buttons are made for every child on each Reload; the handlers capture
                    // that child, so stale buttons go away when ChildButtons is cleared.
                    GUIControlButton removeChildButton = new GUIControlButton(new Rectangle(0, 0, 20, 20), "X", TextAlignment.Center);
                    GUIControlButton moveUpButton = new GUIControlButton(new Rectangle(0, 0, 20, 20), "/\\", TextAlignment.Center);
                    GUIControlButton moveDownButton = new GUIControlButton(new Rectangle(0, 0, 20, 20), "\\/", TextAlignment.Center);
                    GUIControlButton viewButton = new GUIControlButton(GUIControlBase.ZOOM, new Rectangle(0, 0, PanelGeneral.CONTROL_HEIGHT, PanelGeneral.CONTROL_HEIGHT), "View");

                    // After the link is removed the unconnected list is refreshed, since the child
                    // may no longer hang from anything, and Reload rebuilds the rows without it.
                    removeChildButton.Clicked += delegate (object sender) { FirstBehaviour.Data.Children.Remove(child); State.UpdateUnconnectedBehaviours(); Reload(); };
                    moveUpButton.Clicked += delegate (object sender)
                    {
                        // The first child cannot move up; otherwise it is taken out and put back
                        // one slot earlier, e.g. moving C in [A,B,C] gives [A,C,B].
                        int index = FirstBehaviour.Data.Children.IndexOf(child);
                        if (index == 0)
                        {
                            return;
                        }

                        FirstBehaviour.Data.Children.Remove(child);
                        FirstBehaviour.Data.Children.Insert(index - 1, child);

                        Reload();

                        if (AIEditorStateEditTree.AutoLayoutOnChildrenEdit)
                        {
                            State.AutoLayout.AutoLayout();
                        }
                    };
                    moveDownButton.Clicked += delegate (object sender)
                    {
                        // The last child cannot move down; removal shifts the later children back
                        // first, so inserting at index + 1 moves one step, e.g. moving A in
                        // [A,B,C] gives [B,C] and then [B,A,C].
                        int index = FirstBehaviour.Data.Children.IndexOf(child);
                        if (index == FirstBehaviour.Data.Children.Count - 1)
                        {
                            return;
                        }

                        FirstBehaviour.Data.Children.Remove(child);
                        FirstBehaviour.Data.Children.Insert(index + 1, child);

                        Reload();

                        if (AIEditorStateEditTree.AutoLayoutOnChildrenEdit)
                        {
                            State.AutoLayout.AutoLayout();
                        }
                    };
                    // Centres the editor camera on that child's position in the tree view.
                    viewButton.Clicked += delegate (object sender) { State.Camera.CenterOn(child); };

                    List<GUIControlButton> buttons = new List<GUIControlButton>();
                    buttons.Add(removeChildButton);
                    buttons.Add(moveUpButton);
                    buttons.Add(moveDownButton);
                    buttons.Add(viewButton);

                    // The four buttons share the child's row from the left inset, with 10 between
                    // them.
                    Point buttonDrawPos = drawPosition;
                    foreach (var button in buttons)
                    {
                        if (button != buttons.First())
                        {
                            buttonDrawPos.X += 10;
                        }

                        button.UpdateLocation(buttonDrawPos.X, buttonDrawPos.Y);
                        buttonDrawPos.X += button.GetWidth();
                    }

                    ChildButtons.AddRange(buttons);

                    // Steps down by the same row heights and 10 gaps that the height sum used.
                    drawPosition.Y += textSize.Y + ((child != FirstBehaviour.Data.Children.Last()) ? 10 : 0);
                }

                drawPosition.Y += 15;
            }

            // The action row goes wherever the layout ended, one button after another with 10
            // between them.
            foreach (var button in BottomButtons)
            {
                button.UpdateLocation(drawPosition.X, drawPosition.Y);
                drawPosition.X += button.GetWidth() + 10;
            }
        }

        /// <summary>
        /// Only dropdowns are asked; any one that reports the mouse in use makes the whole panel
        /// report it.
        /// </summary>
        internal bool IsMouseInUse()
        {
            foreach (var control in Controls)
            {
                var dropdown = control.Control as GUIControlDropdown;
                if (dropdown != null && dropdown.IsMouseInUse())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Refreshes editor bounds for every selected node and copies the edited value into each
        /// other node's field of the same name; the owning node is skipped because
        /// control.Field.Value is read from its own field.
        /// </summary>
        public void UpdateField(AIEditorControl control)
        {
            foreach (var behaviour in EditingBehaviours)
            {
                State.UpdateEditorBounds(behaviour.Data);

                if (control.Field.Data != behaviour.Data)
                {
                    foreach (var checkingControl in behaviour.Data.EditorFields)
                    {
                        if (checkingControl.Name == control.Field.Name)
                        {
                            checkingControl.Value = control.Field.Value;
                        }
                    }
                }
            }
        }

        public void Update()
        {
            foreach (var control in Controls)
            {
                control.Control.Update();
            }

            foreach (var button in BottomButtons)
            {
                button.Update();
            }

            for (int i = ChildButtons.Count - 1; i >= 0; --i)
            {
                ChildButtons[i].Update();
            }
        }

        /// <summary>
        /// Background, title and action row come first; the controls are drawn last to first, so
        /// controls higher in the panel are drawn over the ones below them.
        /// </summary>
        public void Draw(BaseGame game)
        {
            if (EditingBehaviours.Count == 0)
            {
                return;
            }

            game.DrawColoredRectangle(BehaviourBounds, AIEditorStateEditTree.EditingBehaviourColor);
           
            game.DrawString(Title, BehaviourBounds.Location.ToVector2() + new Vector2(15), Color.White);

            foreach (var button in BottomButtons)
            {
                button.Draw(game);
            }

            var titleSize = GlobalFonts.GUIFont.MeasureString(Title).ToPoint();
            Point drawPosition = BehaviourBounds.Location + new Point(15);
            drawPosition.Y += titleSize.Y + 15;

            for (int i = Controls.Count - 1; i >= 0; --i)
            {
                var control = Controls[i];
                control.LabelControl.Draw(game);
                control.Control.Draw(game);

                // Tracks the bottom of the lowest control so the child list starts under it.
                drawPosition.Y = Math.Max(drawPosition.Y, control.Control.Location.Y + control.Control.GetHeight());
            }

            if (EditingBehaviours.Count == 1 && FirstBehaviour.Data is IEditorChildren && FirstBehaviour.Data.Children.Count > 0)
            {
                if (Controls.Count > 0)
                {
                    drawPosition.Y += 15;
                }

                HighlightChildBehaviours.Clear();

                foreach (var child in FirstBehaviour.Data.Children)
                {
                    var text = child.Type.ToString();

                    var textSize = GlobalFonts.GUIFont.MeasureString(text).ToPoint();

                    // A row is highlighted across the full panel width when the mouse is inside
                    // the panel and its Y lies within that row's text band.
                    if (BaseGame.mouseInput.MousePosition.Y >= drawPosition.Y && BaseGame.mouseInput.MousePosition.Y < drawPosition.Y + textSize.Y)
                    {
                        if (MouseIntersects(BaseGame.mouseInput.MousePosition.Location))
                        {
                            game.DrawColoredRectangle(new Rectangle(BehaviourBounds.X, drawPosition.Y, BehaviourBounds.Width, textSize.Y), AIEditorStateEditTree.HighlightColor);
                            HighlightChildBehaviours.Add(child);
                        }
                    }

                    // Names are drawn 120 to the right of the inset, past the four row buttons.
                    game.DrawString(text, drawPosition.ToVector2() + new Vector2(120, 0), Color.White);

                    drawPosition.Y += textSize.Y + ((child != FirstBehaviour.Data.Children.Last()) ? 10 : 0);
                }

                foreach (var button in ChildButtons)
                {
                    button.Draw(game);
                }
            }
        }

        /// <summary>
        /// Makes the sole selected node the tree root and refreshes the unconnected list.
        /// </summary>
        private void SetRootButton_Clicked(object sender)
        {
            State.EditingTreeData.Root = FirstBehaviour.Data;
            State.UpdateUnconnectedBehaviours();
        }

        /// <summary>
        /// Only records this node as State.AddingChildBehaviour and refreshes the unconnected list;
        /// no child is attached here.
        /// </summary>
        public void AddChildButton_Clicked(object sender)
        {
            State.AddingChildBehaviour = FirstBehaviour.Data;
            State.UpdateUnconnectedBehaviours();
        }

        /// <summary>
        /// For each selected node, clears every Next that points at it, drops it from every child
        /// list, removes it from the behaviour list and clears the root if it was the root; the
        /// selection is then cleared without a Reload.
        /// </summary>
        public void DeleteButton_Clicked(object sender)
        {
            foreach (var editingBehaviour in EditingBehaviours)
            {
                foreach (var behaviour in State.Behaviours)
                {
                    if (behaviour.Next == editingBehaviour.Data)
                    {
                        behaviour.Next = null;
                    }
                    behaviour.Children.Remove(editingBehaviour.Data);
                }
                State.Behaviours.Remove(editingBehaviour.Data);

                if (State.EditingTreeData.Root == editingBehaviour.Data)
                {
                    State.EditingTreeData.Root = null;
                }
            }

            Clear();
            State.UpdateUnconnectedBehaviours();
        }

        /// <summary>
        /// Only records this node as State.SettingNextBehaviour; no Next link is set here.
        /// </summary>
        public void SetNextButton_Clicked(object sender)
        {
            State.SettingNextBehaviour = FirstBehaviour.Data;
            State.UpdateUnconnectedBehaviours();
        }

        /// <summary>
        /// Detaches the node's Next link, which can leave that node unconnected, hence the refresh.
        /// </summary>
        private void RemoveNextButton_Clicked(object sender)
        {
            FirstBehaviour.Data.Next = null;
            State.UpdateUnconnectedBehaviours();
        }
    }
}
