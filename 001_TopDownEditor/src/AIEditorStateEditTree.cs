/*
 * Editor state for one behaviour tree. It keeps a flat list of every behaviour node reached from
 * the tree's root and unconnected starts, and draws each node as a box: thick lines for Next
 * links, thin lines for child links. Each Update turns mouse and keyboard input into selection,
 * dragging, linking and duplication. Camera exists from construction, but the panel, minimap and
 * comment boxes exist only after Load, and the editing manager only after SetTree, so Draw and
 * Update need both to have run. A change to Next or Children links should be followed by
 * UpdateUnconnectedBehaviours so the unconnected list and entry points match the links.
 */
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TopDownEditor.AI;
using TopDownEditor.AIEditor;
using Microsoft.Xna.Framework;

namespace TopDownEditor {
    class AIEditorStateEditTree : AIEditorState {
        /// <summary>
        /// Tree being edited; its Root and its UnconnectedBehaviours list are both read and
        /// rewritten by this state.
        /// </summary>
        public BehaviourTreeData EditingTreeData;
        /// <summary>
        /// Flat list filled by AddBehaviour. Hit testing, canvas bounds and drag-select iterate it,
        /// while drawing walks the Next and Children links instead.
        /// </summary>
        public List<BaseBehaviourData> Behaviours = new List<BaseBehaviourData>();
        /// <summary>
        /// Rebuilt by UpdateEntryPoints: the root first, then each unconnected EventListener or
        /// Function behaviour.
        /// </summary>
        public List<EditorEntryPoint> EntryPoints = new List<EditorEntryPoint>();

        /// <summary>
        /// Reset to null at the start of every Update, then set to the behaviour under the mouse;
        /// with overlapping boxes the last one in Behaviours wins. The link modes use it as the
        /// click target.
        /// </summary>
        public BaseBehaviourData LeftClickedBehaviour = null;
        public AIEditorEditingBehavioursManager EditingBehavioursManager;
        /// <summary>
        /// While non-null, a Next link is pending from this behaviour: a line follows the mouse
        /// until a left click on another behaviour completes it.
        /// </summary>
        public BaseBehaviourData SettingNextBehaviour;
        /// <summary>
        /// While non-null, a child link is pending from this behaviour, completed by
        /// CheckAddingChild.
        /// </summary>
        public BaseBehaviourData AddingChildBehaviour;
        /// <summary>
        /// Set for drags started by duplication; such a drag ends on the next left press rather
        /// than on button release.
        /// </summary>
        public bool DraggingNewBehaviour = false;

        public TreeEditorCamera Camera;
        
        /// <summary>
        /// Union of the root's bounds and every behaviour's bounds in world coordinates, recomputed
        /// each Update.
        /// </summary>
        public Rectangle TotalCanvasSize; // all behaviours

        public static readonly Color RootColor = Color.Gold;
        public static readonly Color BehaviourColor = Color.CornflowerBlue;
        public static readonly Color EditingBehaviourColor = Color.Green;
        public static readonly Color HoverColor = Color.Gray;
        public static readonly Color ConnectionColorNext = Color.Black;
        public static readonly Color ConnectionColorChild = Color.Green;
        public static readonly Color ConditionalColor = Color.Coral;
        public static readonly Color EventListenerColor = Color.Purple;
        public static readonly Color UnconnectedColor = Color.Red;
        public static readonly Color SelectedLineColor = Color.Gold;
        public static readonly Color HighlightColor = Color.LimeGreen;

        public static readonly bool AutoLayoutOnChildrenEdit = true;

        /// <summary>
        /// Inner margin around the name text; UpdateEditorBounds and DrawBehaviour both use it so
        /// the layout and drawing agree.
        /// </summary>
        public const int BEHAVIOUR_PADDING = 15;
        /// <summary>
        /// Gap below the name and after each field, also used as the right and bottom margin when a
        /// box grows to fit its fields.
        /// </summary>
        public const int FIELD_SPACING = 15;
        public const int EDITING_LABEL_SPACING = 5;
        public const int EDITING_BUTTON_AREA_SPACE = 20;
        public const int EDITING_BUTTON_SPACING = 10;
        public const int EDITING_CHILDREN_SPACING = 10;
        public const int EDITING_CHILDREN_BUTTON_MARGIN = 120;

        /// <summary>
        /// Public field names of BaseBehaviourData; fields with these names are left out of each
        /// behaviour's EditorFields, so only fields a subclass adds become editable.
        /// </summary>
        static List<string> _baseBehaviourFields = new List<string>();
        
        public AIEditorTreeControlPanel ControlPanel;
        public AIEditorAutoLayout AutoLayout;
        public AIEditorEditingTreeMinimap Minimap;
        public AIEditorCommentBoxManager CommentBoxManager;

        /// <summary>
        /// Screen position where the current rubber-band selection began.
        /// </summary>
        public Point DragSelectStartPoint = new Point();
        /// <summary>
        /// Rubber-band rectangle in screen coordinates, or null when no drag-select is in progress.
        /// </summary>
        public Rectangle? DragSelectRect = null;

        /// <summary>
        /// Last mouse position already applied to the dragged behaviours; each frame only the delta
        /// since then is added.
        /// </summary>
        public Point BehaviourDraggingPosition;
        public bool IsBehaviourDragging;
        /// <summary>
        /// Tells a click apart from a drag, so CheckEditingBehaviour does not run drag-select while
        /// behaviours are actually moving.
        /// </summary>
        public bool DidBehaviourDraggingMove;

        static AIEditorStateEditTree() {
            _baseBehaviourFields = typeof(BaseBehaviourData).GetFields().Select((f) => f.Name).ToList<string>();
        }

        public AIEditorStateEditTree(Editor_AI editor) : base(AIEditorStateType.EditTree, editor) {
            this.Camera = new TreeEditorCamera(this);
        }

        /// <summary>
        /// Linear search returning the first behaviour with a matching GUID, or null when none
        /// matches.
        /// </summary>
        public BaseBehaviourData GetBehaviourByGUID(string guid) {
            foreach (BaseBehaviourData behaviour in this.Behaviours) {
                if (behaviour.GUID == guid) {
                    return behaviour;
                }
            }

            return null;
        }

        /// <summary>
        /// Draw and Update dereference these without null checks, so Load must run before either.
        /// </summary>
        public override void Load() {
            this.ControlPanel = new AIEditorTreeControlPanel(this);
            this.AutoLayout = new AIEditorAutoLayout(this);
            this.Minimap = new AIEditorEditingTreeMinimap(this);
            this.CommentBoxManager = new AIEditorCommentBoxManager(this);
        }

        /// <summary>
        /// Recursively sets Parent down both link kinds: a Next successor gets its predecessor as
        /// Parent, exactly like a child.
        /// </summary>
        public void UpdateBehaviourParent(BaseBehaviourData behaviour, BaseBehaviourData parent) {
            behaviour.Parent = parent;
            foreach (BaseBehaviourData child in behaviour.Children) {
                this.UpdateBehaviourParent(child, behaviour);
            }
            if (behaviour.Next != null) {
                this.UpdateBehaviourParent(behaviour.Next, behaviour);
            }
        }

        /// <summary>
        /// Order matters: the old editing manager is unloaded before a new one is made, and
        /// AddBehaviour fills Behaviours from the root and every unconnected start before the
        /// unconnected list is recomputed from those links.
        /// </summary>
        public void SetTree(BehaviourTreeData tree) {
            this.Behaviours.Clear();
            this.EditingTreeData = tree;
            this.Camera.CenterOnRoot();

            this.EditingBehavioursManager?.Unload();
            this.EditingBehavioursManager = new AIEditorEditingBehavioursManager(this);

            this.AddBehaviour(tree.Root);
            foreach (BaseBehaviourData behaviour in tree.UnconnectedBehaviours) {
                this.AddBehaviour(behaviour);
            }

            this.UpdateUnconnectedBehaviours();
        }

        /// <summary>
        /// Starts from all behaviours and removes the root and anything some behaviour points to by
        /// Next or as a child. Example: Root→A by Next, and B (with child C) linked from nothing: A
        /// and C are removed, leaving [B].
        /// </summary>
        public void UpdateUnconnectedBehaviours() {
            this.EditingTreeData.UnconnectedBehaviours.Clear();
            this.EditingTreeData.UnconnectedBehaviours.AddRange(this.Behaviours);
            foreach (BaseBehaviourData behaviour in this.Behaviours) {
                if (behaviour == this.EditingTreeData.Root) {
                    this.EditingTreeData.UnconnectedBehaviours.Remove(behaviour);
                }
                if (behaviour.Next != null) {
                    this.EditingTreeData.UnconnectedBehaviours.Remove(behaviour.Next);
                }
                foreach (BaseBehaviourData child in behaviour.Children) {
                    this.EditingTreeData.UnconnectedBehaviours.Remove(child);
                }
            }

            this.UpdateEntryPoints();
        }

        /// <summary>
        /// Only the root, event listeners and functions count as entry points; other unconnected
        /// behaviours are skipped. The null check lets this run before Load has created the panel.
        /// </summary>
        public void UpdateEntryPoints() {
            this.EntryPoints.Clear();
            if (this.EditingTreeData.Root != null) {
                this.EntryPoints.Add(new EditorEntryPoint(this.EditingTreeData.Root));
            }
            foreach (BaseBehaviourData behaviour in this.EditingTreeData.UnconnectedBehaviours) {
                if (!(behaviour is EventListener.BehaviourData) && !(behaviour is Function.BehaviourData)) {
                    continue;
                }
                this.EntryPoints.Add(new EditorEntryPoint(behaviour));
            }

            if (this.ControlPanel != null) {
                this.ControlPanel.NeedsControlReload = true;
            }
        }

        /// <summary>
        /// Pre-order recursion: the node, then its Next chain, then its children; null ends a
        /// branch. IsConditional is set when the enclosing type of the data class implements an
        /// interface named IConditional, so the data type must be nested in another type, and the
        /// flag is only ever set, never cleared.
        /// </summary>
        public void AddBehaviour(BaseBehaviourData data) {
            if (data == null) {
                return;
            }

            if (data.GetType().DeclaringType.GetInterface("IConditional") != null) {
                data.IsConditional = true;
            }

            this.UpdateEditorBounds(data);

            this.Behaviours.Add(data);

            this.AddBehaviour(data.Next);

            foreach (BaseBehaviourData child in data.Children) {
                this.AddBehaviour(child);
            }
        }

        /// <summary>
        /// EditorFields is built once per behaviour and reused. The box then starts as the name
        /// size plus padding on both sides and grows to fit fields stacked below the name. Example:
        /// name 80x20 gives 110x50; the first field starts at y=15+20+15=50; a 120x20 field needs
        /// width 15+120+15=150 and height 50+20+15=85, so the box becomes 150x85 and the next field
        /// starts at y=85.
        /// </summary>
        public void UpdateEditorBounds(BaseBehaviourData data) {
            if (data.EditorFields == null) {
                FieldInfo[] subFields = data.GetType().GetFields();
                data.EditorFields = subFields.Where((f) => !_baseBehaviourFields.Contains(f.Name)).Select((f) => new BehaviourTreeEditorField(f, data)).ToList<BehaviourTreeEditorField>();
            }

            string typeName = data.Type.ToString();
            Vector2 nameSize = GlobalFonts.GUIFont.MeasureString(typeName);
            data.EditorBounds = new Rectangle(data.EditorPosition, nameSize.ToPoint() + new Point(BEHAVIOUR_PADDING*2));

            //adjust to hold fields
            Point editorPoint = new Point(BEHAVIOUR_PADDING);
            editorPoint.Y += nameSize.ToPoint().Y + FIELD_SPACING;
            foreach (var f in data.EditorFields) {
                string asString = f.GetFieldString(out var size);

                if (editorPoint.X + size.X + FIELD_SPACING > data.EditorBounds.Width) {
                    data.EditorBounds.Width = (int)(editorPoint.X + size.X + FIELD_SPACING);
                }
                if (editorPoint.Y + size.Y + FIELD_SPACING > data.EditorBounds.Height) {
                    data.EditorBounds.Height = (int)(editorPoint.Y + size.Y + FIELD_SPACING);
                }

                editorPoint.Y += (int)(size.Y + FIELD_SPACING);
            }

            // When this behaviour is an entry point its label is refreshed and the panel is
            // flagged to rebuild; unlike UpdateEntryPoints this path does not null-check
            // ControlPanel.
            var entry = this.EntryPoints.Find((e) => e.BehaviourData == data);
            if (entry != null) {
                entry.UpdateName();
                this.ControlPanel.NeedsControlReload = true;
            }
        }

        /// <summary>
        /// Draw order sets layering: comment boxes at the back, then every Next line in a separate
        /// pass so the boxes cover them, then boxes from the root and each unconnected start, then
        /// the panel, minimap, base controls, editing manager, and the selection rectangle on top.
        /// </summary>
        public override void Draw(BaseGame game) {
            Point mousePos = BaseGame.mouseInput.MousePosition.Location;

            this.CommentBoxManager.Draw(game);

            foreach (BaseBehaviourData data in this.Behaviours) {
                // The pending Next line ends at the raw mouse position, which is already in screen
                // space, so only its start is converted.
                if (data == this.SettingNextBehaviour) {
                    game.DrawLine(ConnectionColorNext, this.Camera.ToScreen(data.EditorBounds.Center.ToVector2()), mousePos.ToVector2(), 4);
                }
                else if (data.Next != null) {
                    bool selected = this.EditingBehavioursManager.Contains(data) || this.EditingBehavioursManager.Contains(data.Next);
                    game.DrawLine(selected ? SelectedLineColor : ConnectionColorNext, this.Camera.ToScreen(data.EditorBounds.Center.ToVector2()), this.Camera.ToScreen(data.Next.EditorBounds.Center.ToVector2()), 4);
                }
            }

            this.DrawBehaviour(game, this.EditingTreeData.Root, true);

            foreach (BaseBehaviourData data in this.EditingTreeData.UnconnectedBehaviours) {
                this.DrawBehaviour(game, data, data == this.EditingTreeData.Root);
            }

            this.ControlPanel.Draw(game);
            this.Minimap.Draw(game);

            base.Draw(game);

            this.EditingBehavioursManager?.Draw(game);

            if (this.DragSelectRect != null) {
                // Translucent grey fill and outline, alpha 100 of 255, so behaviours stay visible
                // under the selection.
                Color fillOutline = Color.FromNonPremultiplied(169, 169, 169, 100);
                Color fill = Color.FromNonPremultiplied(128, 128, 128, 100);
                game.DrawColoredRectangleWithOutline(this.DragSelectRect.Value, fillOutline, fill, 2);
            }
        }

        /// <summary>
        /// First match wins: unconnected (except event listeners) &gt; highlight &gt; root &gt;
        /// conditional &gt; event listener or function &gt; default. Example: an unconnected
        /// conditional is red, while a highlighted, unconnected event listener is lime green.
        /// </summary>
        public static Color GetBehaviourRectColor(BaseBehaviourData data, bool root, bool unconnected=false, bool highlight=false) {
            Color col = BehaviourColor;
            if (unconnected && !(data is EventListener.BehaviourData)) {
                col = UnconnectedColor;
            }
            else if (highlight) {
                col = HighlightColor;
            }
            else if (root) {
                col = RootColor;
            }
            else if (data.IsConditional) {
                col = ConditionalColor;
            }
            else if (data is EventListener.BehaviourData || data is Function.BehaviourData) {
                col = EventListenerColor;
            }
            return col;
        }

        /// <summary>
        /// Recursive over Children, then Next, so descendants are drawn after their parent and end
        /// up on top of it.
        /// </summary>
        public void DrawBehaviour(BaseGame game, BaseBehaviourData data, bool root) {
            if (data == null) {
                return;
            }

            bool editing = this.EditingBehavioursManager.Contains(data);
            bool unconnected = this.EditingTreeData.UnconnectedBehaviours.Contains(data);
            bool highlight = this.EditingBehavioursManager.HighlightChildBehaviours.Contains(data);

            // Event listeners and functions are valid start points, so they are not shown in the
            // unconnected colour even when nothing links to them.
            if (data is EventListener.BehaviourData || data is Function.BehaviourData) {
                unconnected = false;
            }

            // A selected behaviour with children gets a gold-outlined translucent group box: the
            // union of its screen rect and its children's rects, padded by 10 on each side.
            // Example: a 100x50 box at (0,0) with a 100x50 child at (0,80) unions to (0,0,100,130)
            // and pads to (-10,-10,120,150).
            if (data.Children.Count > 0 && editing) {
                Rectangle group = this.Camera.ToScreen(data.EditorBounds);
                foreach (BaseBehaviourData child in data.Children) {
                    var screenPos = this.Camera.ToScreen(child.EditorBounds.Location);
                    Rectangle childRect = new Rectangle(screenPos, child.EditorBounds.Size);
                    if (!group.Contains(childRect)) {
                        group = Rectangle.Union(group, childRect);
                    }
                }
                int inlcudePadding = 10;
                group.X -= inlcudePadding;
                group.Y -= inlcudePadding;
                group.Width += inlcudePadding * 2;
                group.Height += inlcudePadding * 2;

                Color childrenOutline = new Color(64, 64, 64, 128);
                game.DrawColoredRectangleWithOutline(group, Color.Gold, childrenOutline, 2);
            }

            if (data == this.AddingChildBehaviour) {
                Point mousePos = BaseGame.mouseInput.MousePosition.Location;
                game.DrawLine(ConnectionColorChild, this.Camera.ToScreen(data.EditorBounds.Center.ToVector2()), mousePos.ToVector2(), 2);
            }

            // Child lines turn gold when either end is selected, matching how Next lines are
            // coloured in Draw.
            foreach (BaseBehaviourData child in data.Children) {
                game.DrawLine((editing || this.EditingBehavioursManager.Contains(child)) ? SelectedLineColor : ConnectionColorChild, this.Camera.ToScreen(data.EditorBounds.Center.ToVector2()), this.Camera.ToScreen(child.EditorBounds.Center.ToVector2()), 2);
            }

            string typeName = data.Type.ToString();
           
            Color col = GetBehaviourRectColor(data, root, unconnected, highlight);
            // Selected boxes get a highlight outline instead of white; hovering thickens the
            // outline from 3 to 8.
            game.DrawColoredRectangleWithOutline(this.Camera.ToScreen(data.EditorBounds), editing ? HighlightColor : Color.White, col, data.EditorIsHovered ? 8 : 3);

            Point nameDrawPos = this.Camera.ToScreen(data.EditorBounds.Location + new Point(BEHAVIOUR_PADDING));
            game.DrawString(typeName, nameDrawPos.ToVector2(), Color.White);

            // Fields start below the name at the same offset UpdateEditorBounds used; each field's
            // Draw advances nameDrawPos through the ref.
            nameDrawPos.Y += (int)GlobalFonts.GUIFont.MeasureString(typeName).Y + FIELD_SPACING;
            foreach (var f in data.EditorFields) {
                f.Draw(game, ref nameDrawPos);
            }

            foreach (BaseBehaviourData child in data.Children) {
                this.DrawBehaviour(game, child, child == this.EditingTreeData.Root);
            }

            if (data.Next != null) {
                this.DrawBehaviour(game, data.Next, data.Next == this.EditingTreeData.Root);
            }
        }

        /// <summary>
        /// Rebuilds the editing manager's controls so they fit the new window size.
        /// </summary>
        public override void WindowResized() {
            this.EditingBehavioursManager?.Reload();
        }

        /// <summary>
        /// Leaving is blocked while a Next or child link is waiting for its target click.
        /// </summary>
        internal override bool CanExit() {
            return this.AddingChildBehaviour == null && this.SettingNextBehaviour == null;
        }

        /// <summary>
        /// Panel, minimap and comment boxes update first. Then hover and canvas bounds are
        /// recomputed, and input is checked in priority order: panel, minimap, canvas mouse,
        /// keyboard. The editing manager updates last.
        /// </summary>
        public override void Update() {
            Point mousePos = BaseGame.mouseInput.MousePosition.Location;

            this.CommentBoxManager.Update();

            this.ControlPanel.Update();
            this.Minimap.Update();

            base.Update();

            this.LeftClickedBehaviour = null;

            this.TotalCanvasSize = new Rectangle();
            if (this.EditingTreeData.Root != null) {
                this.TotalCanvasSize = this.EditingTreeData.Root.EditorBounds;
            }

            foreach (BaseBehaviourData data in this.Behaviours) {
                this.TotalCanvasSize = Rectangle.Union(this.TotalCanvasSize, data.EditorBounds);

                Point worldMousePos = this.Camera.ToWorld(mousePos);

                if (data.EditorBounds.Contains(worldMousePos)) {
                    data.EditorIsHovered = true;

                    this.LeftClickedBehaviour = data;
                }
                else {
                    data.EditorIsHovered = false;
                }
            }

            this.ControlPanel.CheckMouseInput(mousePos);
            this.Minimap.CheckMouseInput(mousePos);
            this.CheckMouseInput(mousePos);
            this.CheckKeyboardInput();

            this.EditingBehavioursManager?.Update();
        }

        /// <summary>
        /// Reports whether any text box, dropdown or other control has focus; CheckKeyboardInput
        /// returns early then, so shortcuts don't fire while typing.
        /// </summary>
        public override bool AnyControlFocused() {
            if (base.AnyControlFocused()) {
                return true;
            }

            foreach (AIEditorControl childControl in this.EditingBehavioursManager.Controls) {
                if (this.ControlIsFocused(childControl.Control)) {
                    return true;
                }
            }

            foreach(var dropdown in this.ControlPanel.NewBehaviourDropdowns) {
                if (this.ControlIsFocused(dropdown.Value)) {
                    return true;
                }
            }

            if (this.ControlPanel.AnyControlFocused()) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shortcuts: Home recentres, mouse button 4 goes back, Ctrl+S saves and Delete removes the
        /// selection. N sets Next for a single selection, and C without Ctrl adds a child for a
        /// single behaviour that accepts children.
        /// </summary>
        public void CheckKeyboardInput() {
            if (this.AnyControlFocused()) {
                return;
            }

            this.Camera.CheckKeyCameraMove();

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Home)) {
                this.Camera.CenterOnRoot();
            }

            if (BaseGame.mouseInput.HasPressedMouseButton4()) {
                this.ControlPanel.BtnBack_Clicked(null);
            }

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.S) && BaseGame.IsCtrlDown()) {
                this.ControlPanel.SaveButton_Clicked(null);
            }

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Delete) && this.EditingBehavioursManager.EditingBehaviours.Count > 0) {
                this.EditingBehavioursManager.DeleteButton_Clicked(null);
            }

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.N) && this.EditingBehavioursManager.EditingBehaviours.Count == 1) {
                this.EditingBehavioursManager.SetNextButton_Clicked(null);
            }

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.C) && !BaseGame.IsCtrlDown() && this.EditingBehavioursManager.EditingBehaviours.Count == 1 && this.EditingBehavioursManager.FirstBehaviour.Data is IEditorChildren) {
                this.EditingBehavioursManager.AddChildButton_Clicked(null);
            }

            // Ctrl+D makes a new instance of each selected behaviour's type from this assembly,
            // copies every public field except Children, and gives it a fresh GUID. Reference-type
            // field values are shared with the original rather than cloned.
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.D) && BaseGame.IsCtrlDown() && this.EditingBehavioursManager.EditingBehaviours.Count > 0) {
                Point mousePos = BaseGame.mouseInput.MousePosition.Location;

                //duplicate the behaviours

                Assembly assembly = Assembly.GetExecutingAssembly();

                Dictionary<BaseBehaviourData, BaseBehaviourData> duplicates = new Dictionary<BaseBehaviourData, BaseBehaviourData>();
                bool first = true;
                Point firstBehaviourPosition = new Point();
                Point firstDuplicatePosition = new Point();
                foreach (var editingPair in this.EditingBehavioursManager.EditingBehaviours) {
                    var type = assembly.GetType(editingPair.Data.GetType().FullName);
                    BaseBehaviourData newBehaviour = (BaseBehaviourData)Activator.CreateInstance(type);

                    Type editingBehaivourData = newBehaviour.GetType();
                    FieldInfo[] baseBehaviourFields = editingBehaivourData.GetFields();
                    foreach (var fi in baseBehaviourFields) {
                        if (fi.Name == "Children") {
                            continue;
                        }
                        fi.SetValue(newBehaviour, fi.GetValue(editingPair.Data));
                    }
                    newBehaviour.GUID = Guid.NewGuid().ToString();

                    // Next is cleared before AddBehaviour so the original's Next chain is not
                    // added again under the copy.
                    newBehaviour.Next = null;

                    // The first copy lands 25 screen pixels up-left of the mouse; the rest keep
                    // their offset from the first original. Example: originals at (100,100) and
                    // (300,150), first copy at (500,400): the second goes to (700,450).
                    if (first) {
                        newBehaviour.EditorPosition = this.Camera.ToWorld(mousePos - new Point(25));

                        first = false;

                        firstBehaviourPosition = editingPair.Data.EditorPosition;
                        firstDuplicatePosition = newBehaviour.EditorPosition;
                    }
                    else {
                        newBehaviour.EditorPosition = (firstDuplicatePosition + (editingPair.Data.EditorPosition - firstBehaviourPosition));
                    }

                    this.AddBehaviour(newBehaviour);

                    duplicates.Add(editingPair.Data, newBehaviour);
                }

                this.EditingBehavioursManager.Clear();

                // Links are rebuilt only between copies: a Next or child pointing to a behaviour
                // that was not also duplicated is dropped.
                foreach (var duplicatePair in duplicates) {
                    this.EditingBehavioursManager.Add(duplicatePair.Value);

                    if (duplicatePair.Key.Next != null && duplicates.ContainsKey(duplicatePair.Key.Next)) {
                        duplicatePair.Value.Next = duplicates[duplicatePair.Key.Next];
                    }
                    if (duplicatePair.Key.Children.Count > 0) {
                        foreach (var child in duplicatePair.Key.Children) {
                            if (duplicates.ContainsKey(child)) {
                                duplicatePair.Value.Children.Add(duplicates[child]);
                            }
                        }
                    }
                }

                // The copies then follow the mouse as a new-behaviour drag, which ends on the next
                // left press.
                this.StartBehaviourDragging(mousePos, true);

                // Copies with no incoming link among the copies become unconnected starts here.
                this.UpdateUnconnectedBehaviours();
            }
        }

        /// <summary>
        /// Canvas input is ignored while a dropdown or the minimap owns the mouse. Camera drag,
        /// selection, behaviour dragging and the two link modes are then checked in that order.
        /// </summary>
        public void CheckMouseInput(Point mousePos) {
            if (this.ControlPanel.NewBehaviourCategoryDropdown.IsMouseInUse()) {
                return;
            }

            foreach(var dropdown in this.ControlPanel.NewBehaviourDropdowns) {
                if (dropdown.Value.IsMouseInUse()) {
                    return;
                }
            }

            if (this.Minimap.IsMouseInUse(mousePos)) {
                return;
            }

            this.Camera.CheckDragging(mousePos);
            this.CheckEditingBehaviour(mousePos);
            this.CheckDraggingBehaviour(mousePos);
            this.CheckSettingNext();
            this.CheckAddingChild(mousePos);
        }

        /// <summary>
        /// Rubber-band selection. It is skipped during a real drag, over the editing manager's
        /// controls, or over the control panel background.
        /// </summary>
        private void CheckEditingBehaviour(Point mousePos) {
            if (this.IsBehaviourDragging && this.DidBehaviourDraggingMove) {
                return;
            }

            if (this.EditingBehavioursManager.MouseIntersects(mousePos) || this.EditingBehavioursManager.IsMouseInUse()) {
                return;
            }

            if (this.ControlPanel.BackgroundRect.Contains(mousePos)) {
                return;
            }

            if (this.DragSelectRect != null) {
                // x,y take the smaller corner, and width,height first hold the larger one before
                // the subtraction. Example: start (200,150), mouse (120,180) gives x=120,
                // width=200, y=150, height=180, so the rect is (120,150,80,30).
                int x = this.DragSelectStartPoint.X;
                int y = this.DragSelectStartPoint.Y;
                int width = mousePos.X;
                int height = mousePos.Y;
                if (width < x) {
                    width = this.DragSelectStartPoint.X;
                    x = mousePos.X;
                }
                if (height < y) {
                    height = this.DragSelectStartPoint.Y;
                    y = mousePos.Y;
                }
                Rectangle newDragSlect = new Rectangle(x, y, width-x, height-y);

                // Selection is recomputed only when the rectangle changed. Without Shift it
                // replaces the selection; with Shift it adds to it. Each behaviour whose world
                // bounds intersect the rectangle is selected.
                if (this.DragSelectRect != newDragSlect) {
                    this.DragSelectRect = newDragSlect;

                    Rectangle worldRect = this.Camera.ToWorld(this.DragSelectRect.Value);

                    if (!BaseGame.IsShiftDown()) {
                        this.EditingBehavioursManager.Clear();
                    }

                    foreach (BaseBehaviourData data in this.Behaviours) {
                        if (data.EditorBounds.Intersects(worldRect)) {
                            this.EditingBehavioursManager.Add(data);
                        }
                    }
                }
            }

            // A left press on empty canvas starts a 1x1 rectangle; a press on a behaviour is left
            // to CheckDraggingBehaviour. The rectangle is dropped once mouseLeftClicked is set.
            if (BaseGame.mouseInput.MouseLeftButtonJustPressed) {
                bool intersects = this.ScreenPointIntersectsAnyBehaviour(mousePos, out var intersectsBehaviour);
                if (!intersects) {
                    this.DragSelectRect = new Rectangle(mousePos, new Point(1));
                    this.DragSelectStartPoint = mousePos;
                }
            }
            else {
                if (BaseGame.mouseInput.mouseLeftClicked && this.DragSelectRect != null) {
                    this.DragSelectRect = null;
                }
            }
        }

        private bool ScreenPointIntersectsAnyBehaviour(Point point, out BaseBehaviourData intersects) {
            return this.WorldPointIntersectsAnyBehaviour(this.Camera.ToWorld(point), out intersects);
        }

        /// <summary>
        /// Returns the first hit in Behaviours order, while LeftClickedBehaviour keeps the last, so
        /// overlapping boxes can resolve differently.
        /// </summary>
        private bool WorldPointIntersectsAnyBehaviour(Point point, out BaseBehaviourData intersects) {
            intersects = null;
            foreach (BaseBehaviourData data in this.Behaviours) {
                if (data.EditorBounds.Contains(point)) {
                    intersects = data;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears the move flag so a press that never moves is not treated as a drag.
        /// </summary>
        public void StartBehaviourDragging(Point mousePos, bool newBehaviour) {
            this.IsBehaviourDragging = true;
            this.DraggingNewBehaviour = newBehaviour;
            this.BehaviourDraggingPosition = mousePos;
            this.DidBehaviourDraggingMove = false;
        }

        private void CheckDraggingBehaviour(Point mousePos) {
            if (this.EditingBehavioursManager.MouseIntersects(mousePos) || this.EditingBehavioursManager.IsMouseInUse()) {
                return;
            }

            if (this.AddingChildBehaviour != null) {
                return;
            }

            if (this.ControlPanel.BackgroundRect.Contains(mousePos)) {
                return;
            }

            bool mouseOverEditingBehaviour = this.ScreenPointIntersectsAnyBehaviour(mousePos, out var mouseOverBehaviour);

            // A press on a behaviour starts a drag and may change the selection. If it is
            // unselected or Ctrl is held, a plain press replaces the selection, Shift adds and
            // Ctrl removes. Pressing an already-selected behaviour without Ctrl keeps the group so
            // all of it drags together.
            if (!this.IsBehaviourDragging && BaseGame.mouseInput.MouseLeftButtonJustPressed && mouseOverEditingBehaviour) {
                this.StartBehaviourDragging(mousePos, false);

                if (!this.EditingBehavioursManager.Contains(mouseOverBehaviour) || BaseGame.IsCtrlDown()) {
                    if (!BaseGame.IsShiftDown() && !BaseGame.IsCtrlDown()) {
                        this.EditingBehavioursManager.Clear();
                    }

                    if (BaseGame.IsCtrlDown()) {
                        this.EditingBehavioursManager.Remove(mouseOverBehaviour);
                    }
                    else {
                        this.EditingBehavioursManager.Add(mouseOverBehaviour);
                    }
                }
                return;
            }

            // The screen-space mouse delta is added unchanged to every selected behaviour's world
            // position, and its bounds are refreshed each time.
            if (this.IsBehaviourDragging) {
                if (mousePos != this.BehaviourDraggingPosition) {
                    foreach (var behaviour in this.EditingBehavioursManager.EditingBehaviours) {
                        behaviour.Data.EditorPosition += mousePos - this.BehaviourDraggingPosition;
                        this.UpdateEditorBounds(behaviour.Data);
                    }
                    this.BehaviourDraggingPosition = mousePos;

                    this.DidBehaviourDraggingMove = true;
                }

                // A normal drag ends when the left button is no longer held; a new-behaviour drag
                // ends on the next left press.
                if ((!this.DraggingNewBehaviour && !BaseGame.mouseInput.mouseLeftPressed) || (this.DraggingNewBehaviour && BaseGame.mouseInput.MouseLeftButtonJustPressed)) {
                    this.IsBehaviourDragging = false;
                    this.DraggingNewBehaviour = false;
                }
                return;
            }
        }

        /// <summary>
        /// Right click or Escape cancels the pending link. A left click on a different behaviour
        /// sets its Parent and replaces any existing Next of the pending behaviour.
        /// </summary>
        private void CheckSettingNext() {
            if (BaseGame.mouseInput.MouseRightButtonJustPressed || BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Escape)) {
                this.SettingNextBehaviour = null;
            }

            if (this.SettingNextBehaviour == null) {
                return;
            }

            if (BaseGame.mouseInput.MouseLeftButtonJustPressed && this.LeftClickedBehaviour != null && this.SettingNextBehaviour != this.LeftClickedBehaviour) {
                this.LeftClickedBehaviour.Parent = this.SettingNextBehaviour;
                this.SettingNextBehaviour.Next = this.LeftClickedBehaviour;

                this.SettingNextBehaviour = null;

                this.UpdateUnconnectedBehaviours();
                return;
            }
        }
        /// <summary>
        /// Right click or Escape cancels. The click target is refused if it is already a child or
        /// is the pending behaviour itself; otherwise it is appended as a child, and the editing
        /// manager reloads so its child controls include it.
        /// </summary>
        private void CheckAddingChild(Point mousePos) {
            if (BaseGame.mouseInput.MouseRightButtonJustPressed || BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Escape)) {
                this.AddingChildBehaviour = null;
            }

            if (this.AddingChildBehaviour == null) {
                return;
            }

            if (BaseGame.mouseInput.MouseLeftButtonJustPressed && this.LeftClickedBehaviour != null) {
                if (this.AddingChildBehaviour.Children.Contains(this.LeftClickedBehaviour)) {
                    return;
                }
                if (this.AddingChildBehaviour == this.LeftClickedBehaviour) {
                    return;
                }

                this.LeftClickedBehaviour.Parent = this.AddingChildBehaviour;
                this.AddingChildBehaviour.Children.Add(this.LeftClickedBehaviour);

                this.AddingChildBehaviour = null;
                this.UpdateUnconnectedBehaviours();
                this.EditingBehavioursManager?.Reload();
                return;
            }
        }
    }
}
