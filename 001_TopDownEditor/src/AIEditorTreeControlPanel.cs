/*
 * Builds, lays out, updates and draws the editing controls for the one behaviour tree held by the
 * parent edit state. Update rebuilds the control list whenever NeedsControlReload is set. It then
 * switches buttons and dropdowns on or off from the debugger and the current node selection. The
 * placement helpers each anchor the new control to the last one placed, so the call order in
 * ReloadControls is the layout. Button handlers change EditingTreeData and write it as indented
 * JSON to the path for the parent editor's current mode, or hand control back to that editor. Draw
 * sizes the panel from the active controls, and a click on the title collapses or expands it.
 */
using MonoProtoFramework.GUI;
using TopDownEditor.AI;
using System.Collections.Generic;
using System.Linq;
using System;
using TopDownEditor.Editor;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using System.IO;
using Newtonsoft.Json;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;
using TopDownEditor.AIEditor;

namespace TopDownEditor
{
    public class AIEditorTreeControlPanel
    {
        /// <summary>
        /// Tree data, camera, selection, entry points and editor mode are all read through the
        /// parent when used, so every handler acts on whatever tree the parent holds at that
        /// moment.
        /// </summary>
        internal readonly AIEditorStateEditTree Parent;
        /// <summary>
        /// Order matters: Update and Draw walk this list from the end to the start, while
        /// GetFocusedControl walks it from the start.
        /// </summary>
        public List<GUIControlBase> Controls = new List<GUIControlBase>();
        /// <summary>
        /// Toggled by CheckMouseInput; while false, Update stops after any pending reload and Draw
        /// shows only the title bar.
        /// </summary>
        public bool IsExpanded = true;

        public Color TitleBackgroundColor = Color.DarkGreen;
        public Color BackgroundColor = Color.Green;
        public Rectangle TitleRect;
        public Rectangle BackgroundRect;

        /// <summary>
        /// Starts true so the first Update builds the controls; setting it true again rebuilds them
        /// on the next Update.
        /// </summary>
        public bool NeedsControlReload = true;

        // Editor Controls //
        public GUIControlTextBox RenameTreeTextBox;
        public GUIControlTextBox AddTagTextBox;

        /// <summary>
        /// Pending link target set by the Add Next or Add Child button just before a node is
        /// created; AddBehaviourButton_Clicked links the new node and clears it, and each button
        /// nulls the other field so at most one is set.
        /// </summary>
        public BaseBehaviourData AddAsNext;
        public BaseBehaviourData AddAsChild;

        public GUIControlButton AddAsNextButton;
        public GUIControlButton AddAsChildButton;
        public GUIControlButton DebugOnNextRunButton;
        public GUIControlButton CancelDebugOnNextRunButton;


        public GUIControlDropdown NewBehaviourCategoryDropdown;
        /// <summary>
        /// One dropdown per category, all stacked at one position; Update activates only the
        /// selected category's dropdown, so they look like one control whose options change.
        /// </summary>
        public Dictionary<BehaviourCategoryType, GUIControlDropdown> NewBehaviourDropdowns;

        public GUIControlTextBox ReplaceAllFrom;
        public GUIControlTextBox ReplaceAllTo;

        /// <summary>
        /// Spacing used by the placement helpers, e.g. a 250x30 text box at (25,75) puts the next
        /// new-line control at y = 75 + 30 + 15 = 120.
        /// </summary>
        protected int _controlPaddingX = 15;
        protected int _controlPaddingY = 15;
        protected Point _controlStartPosition = new Point(25, 75);


        public BehaviourTreeData EditingTreeData => Parent.EditingTreeData;

        /// <summary>
        /// The category dropdown's options come from Enum.GetNames, so its current option parses
        /// back to a category value.
        /// </summary>
        public BehaviourCategoryType SelectedNewBehaviourCategory => (BehaviourCategoryType)Enum.Parse(typeof(BehaviourCategoryType), NewBehaviourCategoryDropdown.CurrentOption);

        protected GUIControlBase _prevControl;


        internal AIEditorTreeControlPanel(AIEditorStateEditTree parent)
        {
            this.Parent = parent;
        }

        /// <summary>
        /// Resetting _prevControl makes layout restart at _controlStartPosition; the category and
        /// type dropdowns are created only once and reused, so their selections survive a rebuild.
        /// </summary>
        protected void ReloadControls()
		{
            Controls.Clear();
            _prevControl = null;

            RenameTreeTextBox = new GUIControlTextBox(new Rectangle(0, 0, 250, 30));
            GUIControlButton renameBtn = new GUIControlButton(new Rectangle(0, 0, 50, 20), "Rename", TextAlignment.Center);
            renameBtn.Clicked += RenameTreeButton_Clicked;
            AddControlNewLine(RenameTreeTextBox);
            AddControlSameLine(renameBtn);
            RenameTreeTextBox.Name = EditingTreeData.Name;

            AddTagTextBox = new GUIControlTextBox(new Rectangle(0, 0, 250, 30));
            // Tags are edited as one comma-separated string; each edit splits it back, so "a,b"
            // becomes ["a","b"] and an empty box becomes a list with one empty string.
            AddTagTextBox.Name = string.Join(",", EditingTreeData.Tags);
            AddTagTextBox.NameChanged += (name) => {
                EditingTreeData.Tags = name.Split(',').ToList();
            };
            AddControlNewLine(AddTagTextBox);

            GUIControlButton backBtn = new GUIControlButton(new Rectangle(0, 0, 50, 20), "Back", TextAlignment.Center);
            backBtn.Clicked += BtnBack_Clicked;
            AddControlNewLine(backBtn);
            GUIControlButton saveBtn = new GUIControlButton(new Rectangle(0, 0, 50, 20), "Save", TextAlignment.Center);
            saveBtn.Clicked += SaveButton_Clicked;
            // The negative offset cancels the padding AddControlSameLine adds, so these buttons
            // touch: Back at x=25 with width 50 puts Save at 25 + 50 + 15 - 15 = 75.
            AddControlSameLine(saveBtn, new Point(-_controlPaddingX, 0));

            GUIControlButton autoLayoutBtn = new GUIControlButton(new Rectangle(0, 0, 100, 20), "Auto Layout", TextAlignment.Center);
            autoLayoutBtn.Clicked += AutoLayoutButton_Clicked;
            AddControlSameLine(autoLayoutBtn, new Point(-_controlPaddingX, 0));
            GUIControlButton copyTreeBtn = new GUIControlButton(new Rectangle(0, 0, 100, 20), "Copy Tree", TextAlignment.Center);
            copyTreeBtn.Clicked += CopyTreeButton_Clicked;
            AddControlSameLine(copyTreeBtn, new Point(-_controlPaddingX, 0));
            GUIControlButton deleteBtn = new GUIControlButton(new Rectangle(0, 0, 100, 20), "Delete Tree", TextAlignment.Center);
            deleteBtn.Clicked += DeleteButton_Clicked;
            AddControlSameLine(deleteBtn, new Point(-_controlPaddingX, 0));

            // The checkbox starts from the tree's current flag and writes it back on every change.
            GUIControlCheckbox enabledCheckbox = new GUIControlCheckbox(new Rectangle(0, 0, 200, 25), "Enabled", Parent.EditingTreeData.IsEnabled);
            enabledCheckbox.EnabledChanged += () => {
                Parent.EditingTreeData.IsEnabled = enabledCheckbox.Checked;
            };
            AddControlNewLine(enabledCheckbox);

            DebugOnNextRunButton = new GUIControlButton(new Rectangle(0, 0, 120, 20), "Debug On Next Run", TextAlignment.Center);
            // Marks this tree by GUID for the debugger; Update hides this button and shows the
            // cancel button while that GUID is set.
            DebugOnNextRunButton.Clicked += (sender) => {
                BehaviourTreeDebugger.DebugTreeOnNextRun = Parent.EditingTreeData.GUID;
            };
            AddControlNewLine(DebugOnNextRunButton);
            CancelDebugOnNextRunButton = new GUIControlButton(new Rectangle(0, 0, 180, 20), "Cancel Debug On Next Run", TextAlignment.Center);
            CancelDebugOnNextRunButton.Clicked += (sender) => {
                BehaviourTreeDebugger.DebugTreeOnNextRun = null;
            };
            // Both debug buttons share one spot; Update keeps exactly one of them active.
            AddControlSamePosition(CancelDebugOnNextRunButton);

            string[] behaviourCategories = Enum.GetNames(typeof(BehaviourCategoryType));
            if(NewBehaviourCategoryDropdown == null)
            {
                // Created only on the first build so the chosen category persists across rebuilds.
                NewBehaviourCategoryDropdown = new GUIControlDropdown(new Rectangle(0, 0, 150, 25), "Category", behaviourCategories);
            }
            AddControlNewLine(NewBehaviourCategoryDropdown);

            string[] behaviourTypes = Enum.GetNames(typeof(BehaviourType));
            if(NewBehaviourDropdowns == null)
            {
                NewBehaviourDropdowns = new Dictionary<BehaviourCategoryType, GUIControlDropdown>();
                foreach (BehaviourCategoryType categoryType in Enum.GetValues(typeof(BehaviourCategoryType)))
                {
                    var options = new List<string>();
                    var assembly = Assembly.GetExecutingAssembly();
                    foreach (var type in behaviourTypes)
                    {
                        // Type names starting with DEPRECATED or Reserved are left out of every
                        // dropdown.
                        if(type.StartsWith("DEPRECATED") || type.StartsWith("Reserved"))
                        {
                            continue;
                        }

                        // Each remaining name is resolved by reflection to the class of that name
                        // in TopDownEditor.AI; a class without BehaviourCategoryAttribute is filed
                        // under Action.
                        Type t = assembly.GetType(string.Format("{0}.{1}", "TopDownEditor.AI", type));
                        var categoryAttribute = t.GetCustomAttribute<BehaviourCategoryAttribute>();
                        var category = categoryAttribute != null ? categoryAttribute.Category : BehaviourCategoryType.Action;
                        if (category == categoryType)
                        {
                            options.Add(type);
                        }
                    }

                    var dropdown = new GUIControlDropdown(new Rectangle(0, 0, 220, 25), "Type", options.ToArray());
                    // The first category's dropdown starts a new line and the rest are stacked on
                    // it; Count is checked before this dropdown is added to the dictionary.
                    if (NewBehaviourDropdowns.Count == 0)
                        AddControlNewLine(dropdown);
                    else
                        AddControlSamePosition(dropdown);
                    NewBehaviourDropdowns.Add(categoryType, dropdown);
                }
            }
            else
            {
                var firstDone = true;
                // Reuse path: the stored dropdowns are placed the same way, the first on a new
                // line and the others stacked on it.
                foreach(var kvp in NewBehaviourDropdowns)
                {
                    if(firstDone)
					{
                        AddControlNewLine(kvp.Value);
                        firstDone = false;
                    }
                    else
					{
                        AddControlSamePosition(kvp.Value);
                    }
                }
            }
            GUIControlButton addBehaviourBtn = new GUIControlButton(new Rectangle(0, 0, 70, 20), "New Node", TextAlignment.Center);
            addBehaviourBtn.Clicked += AddBehaviourButton_Clicked;
            // Anchored to the last stacked dropdown, so it sits at that dropdown's x + 220 + 15.
            AddControlSameLine(addBehaviourBtn);
            AddAsNextButton = new GUIControlButton(new Rectangle(0, 0, 80, 20), "Add Next", TextAlignment.Center);
            AddAsNextButton.Clicked += (sender) => {
                // Works only with exactly one selected node, matching when Update activates this
                // button.
                if (Parent.EditingBehavioursManager.EditingBehaviours.Count != 1) return;

                AddAsNext = Parent.EditingBehavioursManager.EditingBehaviours[0].Data;
                AddAsChild = null;

                // Creates the node right away; AddBehaviourButton_Clicked then makes it the Next
                // of the selected node and clears the pending target.
                AddBehaviourButton_Clicked(sender);
            };
            AddControlSameLine(AddAsNextButton, new Point(-_controlPaddingX, 0));
            AddAsChildButton = new GUIControlButton(new Rectangle(0, 0, 80, 20), "Add Child", TextAlignment.Center);
            AddAsChildButton.Clicked += (sender) => {
                if (Parent.EditingBehavioursManager.EditingBehaviours.Count != 1) return;

                AddAsChild = Parent.EditingBehavioursManager.EditingBehaviours[0].Data;
                AddAsNext = null;

                AddBehaviourButton_Clicked(sender);
            };
            AddControlSameLine(AddAsChildButton, new Point(-_controlPaddingX, 0));

            // List Entry Points
            GUIControlLabel entryPointsLabel = new GUIControlLabel(new Rectangle(0, 0, 100, 25), "Entry Points");
            // The extra 25 px offset leaves a gap between the node tools and the entry-point list.
            AddControlNewLine(entryPointsLabel, new Point(0, 25));
            foreach(var entryPoint in Parent.EntryPoints)
            {
                // Each button is as wide as its name in the small GUI font plus 20 px.
                var size = GlobalFonts.GUIFontSmall.MeasureString(entryPoint.Name).ToPoint();
                var entryPointButton = new GUIControlButton(new Rectangle(0, 0, size.X + 20, 20), entryPoint.Name, TextAlignment.Center);
                // Clicking centres the camera on the entry node and makes it the only selected
                // node.
                entryPointButton.Clicked += (sender) => {
                    Parent.Camera.CenterOn(entryPoint.BehaviourData);
                    Parent.EditingBehavioursManager.Clear();
                    Parent.EditingBehavioursManager.Add(entryPoint.BehaviourData);
                };
                AddControlNewLine(entryPointButton);
            }
		}


        /// <summary>
        /// Every placement helper ends here, so the control just added becomes the anchor for the
        /// next placement.
        /// </summary>
        protected void AddControl(GUIControlBase control)
        {
            _prevControl = control;
            Controls.Add(control);
        }
        // Add a new line under prevControl
        // offset:  controls on a new line always start one _controlPaddingY below prevControl, with the x of _controlStartPosition
        protected void AddControlNewLine(GUIControlBase control, Point? offset = null)
		{
            Point pos;
            if(_prevControl != null)
            {
                pos = _prevControl.Location.Location;
            }
            else
            {
                pos = _controlStartPosition;
            }


            // X always returns to the left margin; Y moves below the anchor, e.g. an anchor at
            // (75,75) sized 50x20 gives (25,110).
            pos.X = _controlStartPosition.X;
            if(_prevControl != null)
            {
                pos.Y += _prevControl.Location.Height + _controlPaddingY;
            }

            pos = pos + (offset ?? Point.Zero);
            control.UpdateLocation(pos.X, pos.Y);
            AddControl(control);
        }
        // Add at the same y as prevControl, to the right
        // offset: added to the resulting position
        protected void AddControlSameLine(GUIControlBase control, Point? offset = null)
		{
            Point pos;
            if (_prevControl != null)
            {
                pos = _prevControl.Location.Location;
            }
            else
            {
                pos = _controlStartPosition;
            }

            if (_prevControl != null)
            {
                // Y stays on the anchor's row and X moves past it, e.g. an anchor at (25,110) with
                // width 50 gives (90,110) before the offset.
                pos.X += _prevControl.Location.Width + _controlPaddingX;
            }

            pos = pos + (offset ?? Point.Zero);
            control.UpdateLocation(pos.X, pos.Y);
            AddControl(control);
        }
        // Add at the same position as prevControl
        // offset: directly sets position to be prevControl's position, but with offset added
        protected void AddControlSamePosition(GUIControlBase control, Point? offset = null)
		{
            Point pos;
            if (_prevControl != null)
            {
                pos = _prevControl.Location.Location;
            }
            else
            {
                pos = _controlStartPosition;
            }

            // No padding is added, so the control covers its anchor; this is used for groups where
            // Update keeps only one active.
            pos = pos + (offset ?? Point.Zero);
            control.UpdateLocation(pos.X, pos.Y);
            AddControl(control);
        }

        /// <summary>
        /// Removal happens only after confirmation: the tree is dropped by name from the in-memory
        /// collection for the current mode, its file is deleted, and the editor returns to tree
        /// selection.
        /// </summary>
        private void DeleteButton_Clicked(object sender)
        {
            Parent.Editor.SetConfirmState(EditorMode.ConfirmState.ACTIVE_USE, 
                                          "Confirm deleting behaviour tree?", () => {
                                              if (Parent.Editor.Mode == AIEditorMode.AI)
                                              {
                                                  BehaviourTreeBuilder.BehaviourTrees.Remove(EditingTreeData.Name);
                                              }
                                              else if (Parent.Editor.Mode == AIEditorMode.ScriptedEvents)
                                              {
                                                  ScriptedEventManager.ScriptedEventTreeData.Remove(EditingTreeData.Name);
                                              }
                                              File.Delete(EditingTreeData.GetFilePath(Parent.Editor.Mode));
                                              BtnBack_Clicked(null);
                                          });
        }
        private void CopyTreeButton_Clicked(object sender)
        {
            // Save current tree to avoid outdated cache when In load 
            SaveButton_Clicked(null);

            // Store old name and GUID
            var OldName = EditingTreeData.Name;
            // Kept so the edited tree can be given back its identity after the copy is written.
            var OldGUID = EditingTreeData.GUID;

            // Generate a new GUID so the copy isn't treated as equal to already loaded tree
            var newName = OldName + "_COPY";
            // For example a tree "Patrol" is saved again as "Patrol_COPY" with a fresh GUID.
            EditingTreeData.Name = newName;
            EditingTreeData.GUID = Guid.NewGuid().ToString();

            // Save new tree as file
            SaveButton_Clicked(null);

            // Restore data of already loaded tree
            EditingTreeData.Name = OldName;
            // Restored before the reload so the object being edited still carries the original
            // name and GUID.
            EditingTreeData.GUID = OldGUID;

            // load newly saved data from file to edit it
            if (Parent.Editor.Mode == AIEditorMode.AI)
            {
                // Reloading from disk yields the copy as its own object; NewBehaviourGUIDs gives
                // its nodes new GUIDs, the parent switches to editing it, and saving again stores
                // those GUIDs in its file.
                BehaviourTreeBuilder.Load();
                var data = BehaviourTreeBuilder.BehaviourTrees[newName];
                data.NewBehaviourGUIDs();
                Parent.SetTree(data);
                SaveButton_Clicked(null);
            }
            else if (Parent.Editor.Mode == AIEditorMode.ScriptedEvents)
            {
                ScriptedEventManager.LoadData();
                var data = ScriptedEventManager.ScriptedEventTreeData[newName];
                data.NewBehaviourGUIDs();
                Parent.SetTree(data);
                SaveButton_Clicked(null);
            }
        }
        public void BtnBack_Clicked(object sender)
        {
            // Leaves without saving; unsaved edits stay only in memory.
            Parent.Editor.SetState(AIEditorStateType.ChooseTree);
        }
        private void RenameTreeButton_Clicked(object sender)
        {
            // Blank or whitespace-only names are ignored.
            if (string.IsNullOrWhiteSpace(RenameTreeTextBox.Name))
                return;

            // The old file is deleted while Name still holds the old name, so the save below
            // writes the file under the new name.
            File.Delete(EditingTreeData.GetFilePath(Parent.Editor.Mode));
            EditingTreeData.Name = RenameTreeTextBox.Name;
            SaveButton_Clicked(sender);
        }
        private void AddTagButton_Clicked(object sender)
        {
            if (string.IsNullOrWhiteSpace(AddTagTextBox.Name))
                return;
            if (EditingTreeData.Tags.Contains(AddTagTextBox.Name))
                return;

            EditingTreeData.Tags.Add(AddTagTextBox.Name);
            AddTagTextBox.SetName("");
        }

        void AddBehaviourButton_Clicked(object sender)
        {
            // The type dropdown shown is the one for the selected category, and its option names a
            // class whose nested BehaviourData class is created with its parameterless
            // constructor.
            BehaviourCategoryType selectedCategory = (BehaviourCategoryType)Enum.Parse(typeof(BehaviourCategoryType), NewBehaviourCategoryDropdown.CurrentOption);
            Point mouseScreenPos = BaseGame.mouseInput.MousePosition.Location;
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                Type t = assembly.GetType(string.Format("{0}.{1}+BehaviourData", "TopDownEditor.AI", NewBehaviourDropdowns[selectedCategory].CurrentOption));
                BaseBehaviourData d = (BaseBehaviourData)Activator.CreateInstance(t);
                // The node's world position is the mouse screen position moved 25 px up and left,
                // so it appears just above and left of the cursor.
                d.EditorPosition = Parent.Camera.ToWorld(mouseScreenPos + new Point(-25));

                // The new node becomes the only selection and is dragged from the current mouse
                // position.
                Parent.AddBehaviour(d);
                Parent.EditingBehavioursManager.Clear();
                Parent.EditingBehavioursManager.Add(d);

                Parent.StartBehaviourDragging(mouseScreenPos, true);

                Parent.UpdateUnconnectedBehaviours();

                // Automatically add as child/next
                if (AddAsNext != null) { AddAsNext.Next = d; AddAsNext = null; }
                else if (AddAsChild != null) { AddAsChild.Children.Add(d); AddAsChild = null; }
            }
        }
        public void SaveButton_Clicked(object sender)
        {
            // The unconnected-node state is refreshed before each write.
            Parent.UpdateUnconnectedBehaviours();

            // TypeNameHandling.Auto writes a type name where a value's runtime type differs from
            // its declared type, so derived node data can be read back as the right class.
            JsonSerializerSettings settings = new JsonSerializerSettings()
            {
                Formatting = Formatting.Indented,
                TypeNameHandling = TypeNameHandling.Auto
            };
            
            // Overwrites the file at the path for the current name and editor mode.
            File.WriteAllText(EditingTreeData.GetFilePath(Parent.Editor.Mode), JsonConvert.SerializeObject(EditingTreeData, settings));

            BaseGame.AddBanner("Saved!");
        }

        private void AutoLayoutButton_Clicked(object sender)
        {
            Parent.AutoLayout.AutoLayout();
        }

        /// <summary>
        /// Rectangles are recomputed every frame; starting from Rectangle.Empty, the unions also
        /// take in the origin, so both rectangles reach to (0,0).
        /// </summary>
        public void Draw(BaseGame game)
        {
            BackgroundRect = Rectangle.Empty;
            TitleRect = Rectangle.Empty;
            string titleText = "Editing Tree: " + EditingTreeData.Name + " [Tags: " + string.Join(", ", EditingTreeData.Tags) + "]";
            Vector2 titleTextSize = GlobalFonts.GUIFont.MeasureString(titleText);
            Rectangle titleRect = new Rectangle(25, 25, (int)titleTextSize.X, (int)titleTextSize.Y);
            TitleRect = Rectangle.Union(TitleRect, titleRect);
            foreach (GUIControlBase control in Controls)
            {
                if (!control.Active) continue;
                BackgroundRect = Rectangle.Union(BackgroundRect, control.Location);
            }
            // The background is the union of the active controls, grown 25 px right and down, then
            // merged with the title box grown 10 px.
            BackgroundRect.Height += 25;
            BackgroundRect.Width += 25;
            TitleRect.Height += 10;
            TitleRect.Width += 10;
            BackgroundRect = Rectangle.Union(BackgroundRect, TitleRect);
            if(IsExpanded)
            {
                game.DrawColoredRectangle(BackgroundRect, BackgroundColor);
                // Controls are drawn from the end of the list, so earlier controls are painted
                // over later ones.
                for (int i = Controls.Count - 1; i >= 0; i--)
                {
                    GUIControlBase control = Controls[i];
                    if (!control.Active) continue;
                    control.Draw(game, TextStyleEnum.GUI_White, null);
                }
            }
            // The title is drawn even when collapsed so it can still be clicked to expand.
            game.DrawColoredRectangle(TitleRect, TitleBackgroundColor);
            game.DrawString(titleText, titleRect.Location.ToVector2(), Color.Black);
        }

        public void Update()
        {
            // The reload runs before the early return so the button and dropdown fields below are
            // set before they are used.
            if(NeedsControlReload) { ReloadControls(); NeedsControlReload = false; }
            if (!IsExpanded)
                return;

            DebugOnNextRunButton.Active = BehaviourTreeDebugger.DebugTreeOnNextRun != Parent.EditingTreeData.GUID;
            CancelDebugOnNextRunButton.Active = !DebugOnNextRunButton.Active;
            AddAsNextButton.Active = Parent.EditingBehavioursManager.EditingBehaviours.Count == 1;
            // Add Child shows only when exactly one node is selected and its data implements
            // IEditorChildren.
            AddAsChildButton.Active = false;
            if (AddAsNextButton.Active && Parent.EditingBehavioursManager.EditingBehaviours[0].Data is IEditorChildren ec)
            {
                AddAsChildButton.Active = true;
            }

            foreach (var ndd in NewBehaviourDropdowns)
                ndd.Value.Active = false;
            // Only the dropdown for the current category is active, so it alone updates and draws.
            NewBehaviourDropdowns[SelectedNewBehaviourCategory].Active = true;

            GUIControlBase focusedControl = GetFocusedControl();
            // While a control has focus, only that control updates; otherwise every active control
            // updates, from the end of the list.
            for(int i = Controls.Count - 1; i >= 0; i--)
            {
                GUIControlBase control = Controls[i];
                if (focusedControl != null && focusedControl != control) continue;
                if (!control.Active) continue;
                control.Update();
            }
        }

        public void CheckMouseInput(Point mousePos)
        {
			// Toggles only on a fresh left press inside the title while no control has focus.
			if (BaseGame.mouseInput.MouseLeftButtonJustPressed && TitleRect.Contains(mousePos) && !AnyControlFocused())
            {
                IsExpanded = !IsExpanded;
            }
        }

        public GUIControlBase GetFocusedControl()
        {
            // A collapsed panel reports no focus; otherwise the first active control that the
            // parent reports as focused is returned.
            if (!IsExpanded)
                return null;

            foreach(var control in Controls)
            {
                if(control.Active && Parent.ControlIsFocused(control))
                {
                    return control;
                }
            }

            return null;
        }

        public bool AnyControlFocused()
        {
            GUIControlBase focused = GetFocusedControl();
            return focused != null;
        }
    }
}
