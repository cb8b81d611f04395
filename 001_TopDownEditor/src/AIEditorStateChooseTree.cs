/*
 * Start screen of the AI editor, where the user picks a behaviour tree or scripted event tree to
 * edit. Load builds the controls and fills Options from the dictionary that matches the editor
 * mode. Draw lays the options out, filtered by tag and by text, and records each option's bounds
 * and visibility. Update hit-tests those recorded bounds, so clicks always use the layout from the
 * previous Draw. A click passes the tree to the edit state and switches to it. Changing the mode
 * toggle only sets the editor's next mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.AI;

namespace TopDownEditor
{
    internal class AIEditorStateChooseTree : AIEditorState
    {
        public AIEditorStateEditTree EditTreeState;

        public AIEditorStateChooseTree( Editor_AI editor) : base(AIEditorStateType.ChooseTree, editor)
        {
        }

        /// <summary>
        /// One clickable tree button. Size is fixed when the option is created, while CurrentBounds
        /// and IsVisible are refreshed on every Draw.
        /// </summary>
        internal class TreeOption
        {
            public Point Size;
            public string Name;
            public BehaviourTreeData Data;
            public Color BGColor;
            public Color BGColorDisabled;
            public Color BGColorHover;
            public Color TextColor;

            public bool IsHovered;
            public bool IsVisible;
            public Rectangle CurrentBounds;
        }

        public List<TreeOption> Options = new List<TreeOption>();
        /// <summary>
        /// Top-left of the first option, below the filter and add-tree controls.
        /// </summary>
        public Vector2 OptionsDrawPos = new Vector2(50, 275);

        /// <summary>
        /// Mode shown when the screen loaded; Update compares the toggle against it.
        /// </summary>
        public AIEditorMode PrevModeOption;

        public GUIControlToggle ModeToggle;

        public GUIControlTextBox FilterTextBox;
        public GUIControlTextBox AddTreeTextBox;
        public GUIControlButton AddTreeButton;
        public GUIControlDropdown FilterTagDropdown;

        public override void Load()
        {
            GUIControlLabel filterlabel = new GUIControlLabel(new Rectangle(25, 125, 100, 100), "Filter");
            AddControl("FilterLabel", filterlabel);

            FilterTextBox = new GUIControlTextBox(new Rectangle(225, 125, 250, 30), "");
            AddControl("FilterTextBox", FilterTextBox);

            GUIControlLabel addtreename = new GUIControlLabel(new Rectangle(25, 175, 100, 100), "New Tree Name");
            AddControl("AddTreeLabel", addtreename);
            AddTreeTextBox = new GUIControlTextBox(new Rectangle(225, 175, 250, 30), "", false);
            AddControl("AddTreeTextBox", AddTreeTextBox);

            AddTreeButton = new GUIControlButton(new Rectangle(225, 225, 80, 20), "Add Tree", TextAlignment.Center);
            AddTreeButton.Clicked += AddTreeButton_Clicked;
            AddControl("AddTreeButton", AddTreeButton);

            EditTreeState = Editor.States[AIEditorStateType.EditTree] as AIEditorStateEditTree;

            Options.Clear();
            // Options are listed from only one source: behaviour trees in AI mode, scripted event
            // trees otherwise.
            var treeSource = Editor.Mode == AIEditorMode.AI ? BehaviourTreeBuilder.BehaviourTrees : ScriptedEventManager.ScriptedEventTreeData;
            foreach (KeyValuePair<string, BehaviourTreeData> kvp in treeSource)
            {
                AddTreeOption(kvp);
            }

            GUIControlLabel taglabel = new GUIControlLabel(new Rectangle(25, 75, 100, 100), "Filter Tag");
            AddControl("TagsLabel", taglabel);

            // "*" is the first entry and selected by default; it stands for no tag filter. The
            // other tags are gathered once here, without duplicates, in the order the trees list
            // them.
            var tags = new List<string>() { "*" };
            foreach(var o in Options)
            {
                foreach(var t in o.Data.Tags)
                {
                    if (!tags.Contains(t))
                        tags.Add(t);
                }
            }

            FilterTagDropdown = new GUIControlDropdown(new Rectangle(225, 75, 150, 25), "Tag", tags.ToArray(), 0, -1, false);
            AddControl("FilterTagDropdown", FilterTagDropdown);

            GUIControlLabel label = new GUIControlLabel(new Rectangle(25, 25, 100, 100), "Mode");
            AddControl("ModeLabel", label);
            var modes = Enum.GetNames(typeof(AIEditorMode));
            ModeToggle = new GUIControlToggle(new Rectangle(225, 25, 150, 25), "Mode", modes.ToList(), 250, false);
            AddControl("ModeDropdown", ModeToggle);
            ModeToggle.SetSelected((int)Editor.Mode);
            PrevModeOption = (AIEditorMode)ModeToggle.GetCurrentOption();
        }

        public const int OPTION_PADDING = 15;
        public const int OPTION_SPACING = 15;

        /// <summary>
        /// Option size is the measured name plus padding on both sides. An 80x20 name gives a
        /// 110x50 button.
        /// </summary>
        void AddTreeOption(KeyValuePair<string, BehaviourTreeData> kvp)
        {
            Vector2 size = GlobalFonts.GUIFont.MeasureString(kvp.Key);
            Point fullSize = size.ToPoint() + new Point(OPTION_PADDING * 2);

            TreeOption option = new TreeOption
            {
                Size = fullSize,
                Name = kvp.Key,
                BGColor = Color.CornflowerBlue,
                BGColorDisabled = Color.Gray,
                BGColorHover = Color.Gray,
                TextColor = Color.White,
                Data = kvp.Value
            };

            Options.Add(option);
        }

        private void AddTreeButton_Clicked(object sender)
        {
            // The text box's Name is read as the new tree's name; an empty value adds nothing.
            if (string.IsNullOrEmpty(AddTreeTextBox.Name))
                return;
           
            var newTree = new BehaviourTreeData
            {
                Name = AddTreeTextBox.Name,
            };

            if (Editor.Mode == AIEditorMode.AI)
            {
                // A name that is already taken adds nothing, as Dictionary.Add would throw.
                if (BehaviourTreeBuilder.BehaviourTrees.ContainsKey(newTree.Name))
                    return;
                BehaviourTreeBuilder.BehaviourTrees.Add(newTree.Name, newTree);
            }
            else if (Editor.Mode == AIEditorMode.ScriptedEvents)
            {
                if (ScriptedEventManager.ScriptedEventTreeData.ContainsKey(newTree.Name))
                    return;
                ScriptedEventManager.ScriptedEventTreeData.Add(newTree.Name, newTree);
            }

            // The new option is appended to the list, so it shows in the next Draw if it passes
            // the current filters.
            AddTreeOption(new KeyValuePair<string, BehaviourTreeData>(newTree.Name, newTree));
        }

        public override void Draw(BaseGame game)
        {
            Vector2 DrawPos = OptionsDrawPos;
            foreach (var option in Options)
            {
                // Options removed by the tag filter skip the visibility reset below, which is why
                // Update checks the tag again.
                if (FilterTagDropdown.CurrentOption != "*" && !option.Data.Tags.Contains(FilterTagDropdown.CurrentOption))
                    continue;

                option.IsVisible = false;

                // Name matching is a case-insensitive substring test; an empty filter shows
                // everything.
                if (string.IsNullOrEmpty(FilterTextBox.Name) || option.Name.ToUpper().Contains(FilterTextBox.Name.ToUpper()))
                {
                    // Layout flows left to right and wraps to a new row when the next option would
                    // reach the window's right edge. The row height is taken from the option being
                    // wrapped.
                    if (DrawPos.X + option.Size.X >= BaseGame.GameWindowRect.Width)
                    {
                        DrawPos.X = OptionsDrawPos.X;
                        DrawPos.Y += option.Size.Y + OPTION_SPACING;
                    }

                    option.CurrentBounds = new Rectangle(DrawPos.ToPoint(), option.Size);
                    game.DrawColoredRectangle(option.CurrentBounds, option.Data.IsEnabled ? option.BGColor : option.BGColorDisabled);

                    if (option.IsHovered)
                    {
                        game.DrawRectOutline(Color.White, option.CurrentBounds, 5);
                    }

                    game.DrawString(option.Name, DrawPos + new Vector2(OPTION_PADDING), option.TextColor);
                    DrawPos.X += option.Size.X + OPTION_SPACING;
                    option.IsVisible = true;
                }
            }
            base.Draw(game);
        }

        public override void Update()
        {
            base.Update();

            // The toggle only requests a mode change through NextMode; PrevModeOption is not
            // updated here.
            if (ModeToggle.GetCurrentOption() != (int)PrevModeOption)
            {
                Editor.NextMode = (AIEditorMode)ModeToggle.GetCurrentOption();
            }

            // While a text box or other control has focus, options neither hover nor take clicks.
            if (AnyControlFocused())
                return;

            Point mousePos = BaseGame.mouseInput.MousePosition.Location;
            foreach (var option in Options)
            {
                if (!option.IsVisible)
                    continue;

                if (FilterTagDropdown.CurrentOption != "*" && !option.Data.Tags.Contains(FilterTagDropdown.CurrentOption))
                    continue;

                if (option.CurrentBounds.Contains(mousePos))
                {
                    if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                    {
                        // The tree is handed over before the state change, so the edit state
                        // already has its data when it becomes active.
                        EditTreeState.SetTree(option.Data);
                        Editor.SetState(AIEditorStateType.EditTree);
                        // Returns right away, leaving the hover flags of later options unchanged.
                        return;
                    }
                    option.IsHovered = true;
                }
                else
                {
                    option.IsHovered = false;
                }
            }
        }

        internal override bool CanExit()
        {
            return true;
        }
    }
}
