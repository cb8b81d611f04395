/*
 * Edits the set of tags assigned to one item, as a small mode machine driven from Update. The
 * constructor keeps the caller's two lists rather than copies, so adding or renaming tags changes
 * AllTags, and clicking tags changes AssignedTags, for the caller too. AssignedTags holds
 * positions in AllTags, and FilteredTags holds names that are mapped back with IndexOf. That
 * mapping relies on AllTags holding no duplicate names, and adding and renaming both refuse a name
 * already present. Browsing mode reacts to keys and mouse clicks, the other three modes read typed
 * text until Enter returns to browsing, and Draw uses the same grid rectangles as the click tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    public class TagEditor
    {
        /// <summary>
        /// Positions in AllTags of the tags given to the item. Clicking adds a position only if
        /// Contains shows it is not already there.
        /// </summary>
        public List<int> AssignedTags;
        public List<string> AllTags;
        /// <summary>
        /// Names from AllTags that contain TagFilterName, in AllTags order, rebuilt by
        /// RefreshFilteredTags.
        /// </summary>
        public List<string> FilteredTags;
        public string TagFilterName;
        public string NewTagName;
        /// <summary>
        /// Set when T is pressed in browsing mode. Nothing in this class clears it.
        /// </summary>
        public bool IsFinished = false;

        /// <summary>
        /// Starts as MOUSE_BROWSIN, the enum's first value and so the field's default.
        /// </summary>
        TagMode CurrentMode;
        /// <summary>
        /// Position in AllTags of the tag being renamed in EDITING_TAG mode.
        /// </summary>
        int editingTagIdx = -1;

        enum TagMode
        {
            MOUSE_BROWSIN,
            ADDING_TAG,
            EDITING_TAG,
            FILTERING_TAGS,
        }

        public TagEditor(List<int> assignedTags, List<string> allTags)
        {
            AssignedTags = assignedTags;
            AllTags = allTags;
            FilteredTags = new List<string>();
            TagFilterName = "";
            NewTagName = "";
            RefreshFilteredTags();
        }

        /// <summary>
        /// The filter is a case-sensitive substring match, and a blank or whitespace filter keeps
        /// every tag.
        /// </summary>
        void RefreshFilteredTags()
        {
            FilteredTags.Clear();
            for (int i = 0; i < AllTags.Count; i++)
            {
                if(string.IsNullOrWhiteSpace(TagFilterName) || AllTags[i].Contains(TagFilterName))
                    FilteredTags.Add(AllTags[i]);
            }
        }

        public void Update()
        {
            switch(CurrentMode)
            {
                case TagMode.MOUSE_BROWSIN:
                    HandleMouseBrowsin();
                    break;
                case TagMode.ADDING_TAG:
                    HandleAddingTag();
                    break;
                case TagMode.FILTERING_TAGS:
                    HandleFilteringTags();
                    break;
                case TagMode.EDITING_TAG:
                    HandleEditingTag();
                    break;
            }
        }

        /// <summary>
        /// Enter commits the typed name only if it is not blank and not already a tag; either way
        /// the mode returns to browsing. Renaming a tag to its own current name therefore leaves it
        /// unchanged.
        /// </summary>
        void HandleEditingTag()
        {
            // Tells BaseGame that keys are text for now. Browsing mode sets it back to false.
            BaseGame.IsInputtingText = true;
            bool somethingWasTyped;
            NewTagName = BaseGame.CheckForTextInput(NewTagName, out somethingWasTyped);
            if(BaseGame.WasKeyPressed(Keys.Enter))
            {
                if(!string.IsNullOrWhiteSpace(NewTagName) && !AllTags.Contains(NewTagName))
                {
                    // The renamed tag keeps its place in AllTags, so assigned indices still
                    // point to the same tags.
                    AllTags[editingTagIdx] = NewTagName;
                    NewTagName = "";
                    TagFilterName = "";
                    RefreshFilteredTags();
                }
                CurrentMode = TagMode.MOUSE_BROWSIN;
            }
        }

        void HandleFilteringTags()
        {
            BaseGame.IsInputtingText = true;
            bool somethingWasTyped;
            TagFilterName = BaseGame.CheckForTextInput(TagFilterName, out somethingWasTyped);
            // Refreshed every update so the list narrows as characters are typed.
            RefreshFilteredTags();
            if (BaseGame.WasKeyPressed(Keys.Enter))
            {
                CurrentMode = TagMode.MOUSE_BROWSIN;
            }
        }

        void HandleAddingTag()
        {
            BaseGame.IsInputtingText = true;
            bool somethingWasTyped;
            NewTagName = BaseGame.CheckForTextInput(NewTagName, out somethingWasTyped);
            if(BaseGame.WasKeyPressed(Keys.Enter))
            {
                // Same rule as renaming: blank and duplicate names are dropped. On success the
                // filter is cleared so the new tag shows.
                if(!string.IsNullOrWhiteSpace(NewTagName) && !AllTags.Contains(NewTagName))
                {
                    AllTags.Add(NewTagName);
                    NewTagName = "";
                    TagFilterName = "";
                    RefreshFilteredTags();
                }
                CurrentMode = TagMode.MOUSE_BROWSIN;
            }
            
        }

        /// <summary>
        /// A, F and T are only read in this mode, since the other modes treat keys as text.
        /// </summary>
        void HandleMouseBrowsin()
        {
            BaseGame.IsInputtingText = false;
            if(BaseGame.WasKeyPressed(Keys.A))
            {
                CurrentMode = TagMode.ADDING_TAG;
            }

            if (BaseGame.WasKeyPressed(Keys.F))
            {
                CurrentMode = TagMode.FILTERING_TAGS;
            }

            if (BaseGame.WasKeyPressed(Keys.T))
            {
                IsFinished = true;
            }

            if (BaseGame.mouseInput.mouseLeftClicked)
            {
                for (int i = 0; i < FilteredTags.Count; i++)
                {
                    // Eight columns 100 pixels apart and rows 30 pixels apart, starting at (50,
                    // 150). For example, entry 10 sits in column 2, row 1, at (250, 180).
                    Rectangle tagrect = new Rectangle(50 + (i % 8) * 100, 150 + (i / 8) * 30, 90, 20);
                    if (BaseGame.mouseInput.MousePosition.Intersects(tagrect))
                    {
                        // Maps the filtered entry back to its AllTags position, which is what
                        // AssignedTags stores. A tag that is already assigned is left as it is.
                        int tagNameIdx = AllTags.IndexOf(FilteredTags[i]);
                        if (AssignedTags.Contains(tagNameIdx))
                            break;

                        AssignedTags.Add(tagNameIdx);
                        break;
                    }
                }

                for (int i = 0; i < AssignedTags.Count; i++)
                {
                    // The small box just right of each assigned tag's label removes that tag. The
                    // method returns at once because the list has just changed under the loop.
                    Rectangle tagrect = new Rectangle(130 + (i % 8) * 100, 450 + (i / 8) * 30, 10, 20);
                    if (BaseGame.mouseInput.MousePosition.Intersects(tagrect))
                    {
                        AssignedTags.RemoveAt(i);
                        return;
                    }
                }
            }
            else if (BaseGame.mouseInput.mouseRightClicked)
            {
                // Right-clicking an available tag opens it for renaming, with its current name
                // ready to edit.
                for (int i = 0; i < FilteredTags.Count; i++)
                {
                    Rectangle tagrect = new Rectangle(50 + (i % 8) * 100, 150 + (i / 8) * 30, 90, 20);
                    if (BaseGame.mouseInput.MousePosition.Intersects(tagrect))
                    {
                        int tagNameIdx = AllTags.IndexOf(FilteredTags[i]);
                        editingTagIdx = tagNameIdx;
                        NewTagName = AllTags[tagNameIdx];
                        CurrentMode = TagMode.EDITING_TAG;
                        return;
                        
                    }
                }
            }

        }

        public void Draw(BaseGame game)
        {
            game.DrawString("TAG MODE = " + CurrentMode.ToString(), new Vector2(100, 30), Color.White);
            // The filter prompt wins over the add prompt whenever a filter is set, and the add
            // prompt also shows while renaming.
            if (!string.IsNullOrWhiteSpace(TagFilterName) || CurrentMode == TagMode.FILTERING_TAGS)
            {
                game.DrawString("Filtering tags with name: " + TagFilterName, new Vector2(100, 90), Color.White);
            }
            else if (CurrentMode == TagMode.ADDING_TAG || CurrentMode == TagMode.EDITING_TAG)
            {
                game.DrawString("Adding tag with name: " + NewTagName, new Vector2(100, 90), Color.White);
                
            }
            
            

            game.DrawString("Available Tags: ", new Vector2(100, 130), Color.White);
            for (int i = 0; i < FilteredTags.Count; i++)
            {
                Rectangle tagrect = new Rectangle(50 + (i % 8) * 100, 150 + (i / 8) * 30, 90, 20);
                if (BaseGame.mouseInput.MousePosition.Intersects(tagrect))
                {
                    game.DrawColoredRectangle(tagrect, Color.Orange);
                }
                else
                {
                    game.DrawColoredRectangle(tagrect, Color.Navy);
                }
                game.DrawString(FilteredTags[i], new Vector2(50 + (i % 8) * 100, 150 + (i / 8) * 30), Color.Beige);
            }

            game.DrawString("Assigned Tags: ", new Vector2(100, 430), Color.White);
            // Each assigned tag is drawn at the same grid spot its removal hit test in
            // HandleMouseBrowsin uses, with the name read from AllTags by its stored position.
            for (int i = 0; i < AssignedTags.Count; i++)
            {
                game.DrawColoredRectangle(new Rectangle(50 + (i % 8) * 100, 450 + (i / 8) * 30, 80, 20), Color.Navy);

                Rectangle deleterect = new Rectangle(130 + (i % 8) * 100, 450 + (i / 8) * 30, 15, 20);
                if(BaseGame.mouseInput.MousePosition.Intersects(deleterect))
                {
                    game.DrawColoredRectangle(deleterect, Color.Orange);
                }
                else
                {
                    game.DrawColoredRectangle(deleterect, Color.Red);
                }
                game.DrawString(AllTags[AssignedTags[i]], new Vector2(50 + (i % 8) * 100, 450 + (i / 8) * 30), Color.Beige);
            }

            game.DrawString("Press A to Create New Tag", new Vector2(100, 530), Color.White);
            game.DrawString("Press F to Filter Tags", new Vector2(500, 530), Color.White);

        }
    }
}
