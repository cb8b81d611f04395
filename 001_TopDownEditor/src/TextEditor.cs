/*
 * Provides an editor mode for browsing and editing all loaded text, either as a filtered list of
 * tags or as a newest-first log of recent lookups. RefreshTextList rebuilds the visible tag list
 * whenever the filter text or the Tag/Text/File dropdown changes. DrawFiltered works out which tag
 * and line the mouse is over, and the next Update acts on that: a left click edits the line, a
 * right click opens a dialogue preview, and F2 opens the backing file. Edits set madechanges,
 * which makes Escape ask to save before finishing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using TopDownEditor;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Overlays;

namespace TopDownEditor
{
    internal class TextEditor : EditorMode
    {
        /// <summary>
        /// Keys of TextManager.AllText that passed the current filter, in dictionary enumeration
        /// order. lineoffset is the index of the first one drawn.
        /// </summary>
        List<string> tagsToDraw = new List<string>();
        int lineoffset = 0;

        /// <summary>
        /// Non-null while a line is being edited. During that time DrawFiltered leaves selectedTag
        /// and selectedLine alone, so the result is written back to the line that was clicked.
        /// </summary>
        GameStateEnterName enterName;

        private enum TextEditorMode
        {
            Filtered,
            Recent
        }

        GUIControlTextBox textFilter;
        GUIControlDropdown filterType;

        private GUIControlToggle modeToggle;

        /// <summary>
        /// The toggle's option index is cast straight to the enum, so the option order from
        /// GetEnumValueList must match the enum's declaration order. Index 0 is Filtered.
        /// </summary>
        private TextEditorMode textEditorMode => (TextEditorMode)modeToggle.GetCurrentOption();

        /// <summary>
        /// -1 means no line is hovered. The line index is set while drawing, in the same pass that
        /// sets selectedTag.
        /// </summary>
        private int selectedLine = -1;
        private string selectedTag = "";

        bool madechanges = false;

        DialogueConversation conversation;

        public TextEditor()
        {
            base.IsMainViewVisible = false;
            textFilter = new GUIControlTextBox(new Rectangle(400, 10, 300, 30), "", true);
            textFilter.NameChanged = (newname) => { RefreshTextList(); };

            filterType = new GUIControlDropdown(new Rectangle(300, 10, 100, 30), "Filter by", new string[]
            {
                "Tag",
                "Text",
                "File"
            }, 0, -1, false);

            modeToggle = new GUIControlToggle(new Rectangle(10, 10, BaseGame.GameWindowWidth - 300, 30), "Mode", UtilityFunctions.GetEnumValueList(typeof(TextEditorMode)), 100);

            RefreshTextList();
        }

        /// <summary>
        /// Opens the editor locked onto one key. Filtered mode is forced, the toggle is set
        /// inactive, and the filter text becomes the key, so with the dropdown on Tag every tag
        /// containing it is listed.
        /// </summary>
        internal void SetFilter(string textKey)
        {
            modeToggle.SetSelected(0);
            modeToggle.Active = false;

            textFilter.SetName(textKey);

            RefreshTextList();
        }

        protected override void ConfirmAccept()
        {
            // Reached from the unsaved-changes prompt; saves all text before the mode finishes.
            TextManager.SaveText(null);
            madechanges = false;
            Finished = true;
        }

        protected override void ConfirmCancel()
        {
            Finished = true;
        }

        protected override string GetTextForConfirm()
        {
            return "You have unsaved changes, do you wish to save them?";
        }


        public override void Update()
        {
            // While a preview conversation is shown, only the overlay is updated, so none of the
            // editor's keys or clicks are processed.
            if (conversation != null && conversation.Visible)
            {
                MainOverlay.BrassDisplay.Update(Program.ActiveGame);
            }
            else
            {
                if (ConfirmUpdate())
                {
                    return;
                }

                // The IsInputtingText check keeps Escape from exiting while a text field has
                // focus. With unsaved edits, Escape raises the save prompt instead of finishing.
                if (BaseGame.WasKeyPressed(Keys.Escape) && !BaseGame.IsInputtingText)
                {
                    if (madechanges)
                    {
                        confirmState = EditorMode.ConfirmState.ACTIVE_USE;
                    }
                    else
                    {
                        Finished = true;
                    }
                }

                textFilter.Update();
                int oldFilterType = filterType.CurrentIndex;
                filterType.Update();
                if (filterType.CurrentIndex != oldFilterType)
                {
                    RefreshTextList();
                }

                // While the filter box is being typed in, letter shortcuts such as F and S must
                // not fire, so only scrolling is handled.
                if (textFilter.IsEditingText())
                {
                    CheckForScroll();
                    return;
                }

                modeToggle.Update();

                if (BaseGame.WasKeyPressed(Keys.F) && textEditorMode != TextEditorMode.Filtered)
                {
                    modeToggle.SetSelected(0);
                    RefreshTextList();
                }

                if (BaseGame.WasKeyPressed(Keys.Enter))
                {
                    modeToggle.SetSelected(0);
                    BaseGame.IsInputtingText = false;
                }

                switch (textEditorMode)
                {
                    case TextEditorMode.Filtered:
                        {
                            // An open edit takes all input until it reports ReadyToGo. The new
                            // string is stored only when it differs, so confirming an unchanged
                            // line leaves madechanges alone.
                            if(enterName != null)
                            {
                                enterName.Update();
                                if(enterName.ReadyToGo)
                                {
                                    if(TextManager.AllText[selectedTag][selectedLine].String != enterName.currentName)
                                    {
                                        TextManager.AllText[selectedTag][selectedLine].String = enterName.currentName;
                                        madechanges = true;
                                    }
                                    enterName = null;
                                }
                                return;
                            }
                            else
                            {
                                if (BaseGame.WasKeyPressed(Keys.S) && BaseGame.IsCtrlDown(true))
                                {
                                    TextManager.SaveText();
                                    madechanges = false;
                                }

                                if (BaseGame.WasKeyPressed(Keys.F2) && selectedLine != -1 && selectedTag != "")
                                {
                                    Process.Start(Path.Combine(BaseGame.TextPath, ConfigSetup.DefaultLanguage, TextManager.GetFileForKey(selectedTag) + ".txt"));
                                }

                                // selectedLine and selectedTag come from the previous draw pass,
                                // so a click applies to what was under the cursor when the frame
                                // was last drawn.
                                if(BaseGame.mouseInput.mouseLeftClickedOnScreen && selectedLine != -1 && selectedTag != "" && enterName == null)
                                {
                                    enterName = new GameStateEnterName(null);
                                    enterName.MaxLength = 1000;
                                    enterName.EnterMode(TextManager.AllText[selectedTag][selectedLine]);
                                }

                                // Builds a dialogue preview of the whole hovered tag on a new UI
                                // root. Once it is visible, the top of Update sends all input to
                                // the overlay.
                                if (BaseGame.mouseInput.mouseRightClickedOnScreen && selectedLine != -1 && selectedTag != "")
                                {
                                    UIRoot previewRoot = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.Bookkeeper);
                                    conversation = new DialogueConversation(previewRoot, SimManager.PermanentSimLookup[10], DialogueConversation.Modes.CustomGroup);

                                    conversation.SetText(selectedTag, DialogueConversation.Modes.CustomGroup);
                                }
                            }

                        }
                        break;

                    case TextEditorMode.Recent:
                        return;
                }
                CheckForScroll();
            }
        }



        /// <summary>
        /// Moves lineoffset by one tag per wheel step; a negative wheel difference scrolls down.
        /// Home jumps to the first tag and End to the last.
        /// </summary>
        private void CheckForScroll()
        {
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                lineoffset++;
                // Clamped to the last index, which is -1 for an empty list. DrawFiltered skips
                // negative indices.
                if (lineoffset > tagsToDraw.Count - 1)
                {
                    lineoffset = tagsToDraw.Count - 1;
                }
            }

            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                lineoffset--;
                if (lineoffset < 0)
                {
                    lineoffset = 0;
                }
            }

            if (BaseGame.WasKeyPressed(Keys.Home))
            {
                lineoffset = 0;
            }

            if (BaseGame.WasKeyPressed(Keys.End))
            {
                lineoffset = tagsToDraw.Count - 1;
            }
        }

        /// <summary>
        /// Dropdown index 0 tests the key, 1 tests every line stored under the key, and 2 tests the
        /// key's file name. Because &amp;&amp; binds tighter than ||, each index pairs only with
        /// its own test.
        /// </summary>
        private void RefreshTextList()
        {
            tagsToDraw.Clear();

            foreach (KeyValuePair<string, List<Text>> entry in TextManager.AllText)
            {
                if (filterType.CurrentIndex == 0 && MatchesFilter(entry.Key) || filterType.CurrentIndex == 1 && MatchesFilter(entry.Value) || filterType.CurrentIndex == 2 && MatchesFilter(TextManager.GetFileForKey(entry.Key)))
                {
                    tagsToDraw.Add(entry.Key);
                }
            }

            // Keeps lineoffset in range after the list shrinks. For example, 3 matches with an
            // offset of 7 gives 2, and 0 matches gives 0 through Math.Max.
            if (lineoffset > tagsToDraw.Count - 1)
            {
                lineoffset = Math.Max(0, tagsToDraw.Count - 1);
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black);

            switch (textEditorMode)
            {
                case TextEditorMode.Filtered:
                    DrawFiltered(game);
                    break;

                case TextEditorMode.Recent:
                    DrawRecent(game);
                    break;
            }

            if (enterName != null)
            {
                game.DrawStyledString("Editing tag " + selectedTag, new Vector2(200f, 50f), TextStyleEnum.DialogueDisplayBold, TextAlignment.CENTER, GlobalFonts.HeadingsFont, 0, 1f);
                enterName.Draw(game);
            }
            textFilter.Draw(game);
            filterType.Draw(game);
            modeToggle.Draw(game);

            DrawConfirm(game);
        }

        /// <summary>
        /// Draws tags from lineoffset downward and, unless an edit is open, recomputes the hover.
        /// selectedLine becomes the line whose band holds the mouse's Y, and selectedTag the tag
        /// whose whole block holds it.
        /// </summary>
        private void DrawFiltered(BaseGame game)
        {

            if (madechanges)
            {
                game.DrawStyledString("You might have unsaved changes", new Vector2(BaseGame.GameWindowWidth - 20, 20), TextStyleEnum.DialogueNameHighlight, TextAlignment.RIGHT);
            }


            game.DrawStyledString(string.Format("{0} tag(s) found", tagsToDraw.Count), new Vector2(750f, 10f), TextStyleEnum.DialogueDisplayBold, TextAlignment.CENTER, GlobalFonts.HeadingsFont, 0, 1f);
            int currentY = 80;

            string newSelectedTag = "";
            if (enterName == null)
            {
                // Reset on each pass so that a mouse outside every line leaves -1.
                selectedLine = -1;
            }

            for (int i = lineoffset; i < tagsToDraw.Count; i++)
            {
                if (i >= 0)
                {
                    int oldY = currentY;
                    if (TextManager.AllText.ContainsKey(tagsToDraw[i]))
                    {
                        game.DrawStyledString(string.Format("{0} ({1} lines in {2})", tagsToDraw[i], TextManager.AllText[tagsToDraw[i]].Count, TextManager.GetFileForKey(tagsToDraw[i])), new Vector2(10f, currentY), tagsToDraw[i] == selectedTag ? TextStyleEnum.DialogueDisplayBold : TextStyleEnum.DialogueDisplay, TextAlignment.CENTER, tagsToDraw[i] == selectedTag ? GlobalFonts.HeadingsFont : null);
                        currentY += 30;
                        int x = 100;
                        for (int j = 0; j < TextManager.AllText[tagsToDraw[i]].Count; j++)
                        {
                            Vector2 cursorPos;
                            BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, TextManager.AllText[tagsToDraw[i]][j], BaseGame.GameWindowWidth - x - 20, out cursorPos);
                            // Each line takes the wrapped text height plus 25 pixels and never
                            // less than 25. For example, a cursor Y of 40 after wrapping gives 65.
                            int lineHeight = Math.Max((int)cursorPos.Y + 25, 25);
                            
                            // Only Y is tested, so the hovered line is chosen by height alone,
                            // whatever the mouse's X.
                            if(enterName == null && BaseGame.mouseInput.MousePosition.Y >= currentY && BaseGame.mouseInput.MousePosition.Y < currentY + lineHeight)
                            {
                                selectedLine = j;
                            }
                                                        
                            game.DrawStyledString((j + 1).ToString() + ":", new Vector2(10f, currentY), (selectedTag == tagsToDraw[i] && selectedLine == j) ? TextStyleEnum.DialogueNameHighlight : TextStyleEnum.DialogueName, TextAlignment.CENTER, null, BaseGame.GameWindowWidth - x - 20);

                            game.DrawStyledString(TextManager.AllText[tagsToDraw[i]][j], new Vector2(x, currentY), (selectedTag == tagsToDraw[i] && selectedLine == j) ? TextStyleEnum.DialogueNameHighlight : TextStyleEnum.DialogueName, TextAlignment.CENTER, null, BaseGame.GameWindowWidth - x - 20);

                            currentY += lineHeight;
                        }

                        // The block runs from oldY, the heading, to the end of the last line.
                        // Hovering the heading therefore selects the tag while selectedLine stays
                        // -1.
                        if (enterName == null && BaseGame.mouseInput.MousePosition.Y >= oldY && BaseGame.mouseInput.MousePosition.Y < currentY)
                        {
                            newSelectedTag = tagsToDraw[i];                            
                        }
                        currentY += 25;
                        // Drawing stops once a block crosses the bottom of the window. Later tags
                        // are neither drawn nor hoverable until scrolled to.
                        if (currentY > BaseGame.GameWindowHeight)
                        {
                            break;
                        }
                    }
                }
            }

            if (enterName == null)
            {
                selectedTag = newSelectedTag;
            }
        }

        private bool MatchesFilter(string key)
        {
            return Regex.IsMatch(key, WildCardToRegular(textFilter.Name), RegexOptions.IgnoreCase);
        }

        private bool MatchesFilter(List<Text> text)
        {
            for (int i = 0; i < text.Count; i++)
            {
                if (this.MatchesFilter(text[i].String))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks RecentLookups from the last entry back, so the newest is at the top: key at x 10,
        /// wrapped line at x 400. Drawing stops once past the bottom of the window.
        /// </summary>
        private void DrawRecent(BaseGame game)
        {
            game.DrawStyledString(string.Format("Recent Text Editor ({0})", TextManager.RecentLookups.Count), new Vector2(10f, 50f), TextStyleEnum.DialogueDisplayBold, TextAlignment.CENTER, GlobalFonts.HeadingsFont, 0, 1f);
            int currentY = 80;
            for (int i = TextManager.RecentLookups.Count - 1; i >= 0; i--)
            {
                game.DrawStyledString(TextManager.RecentLookups[i].Key, new Vector2(10f, currentY), TextStyleEnum.DialogueDisplayBold, TextAlignment.CENTER, null, 0);
                game.DrawStyledString(TextManager.RecentLookups[i].LineSaid, new Vector2(400f, currentY), TextStyleEnum.DialogueName, TextAlignment.CENTER, null, BaseGame.GameWindowWidth - 400);
                Vector2 cursorPos;
                BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, TextManager.RecentLookups[i].LineSaid, BaseGame.GameWindowWidth - 400, out cursorPos);
                int lineHeight = Math.Max((int)cursorPos.Y + 25, 25);
                currentY += lineHeight;
                if (currentY > BaseGame.GameWindowHeight)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Turns the filter into a substring pattern. Regex.Escape makes every character literal,
        /// then each escaped asterisk becomes .*. For example, "intro*end" becomes
        /// ^.*intro.*end.*$, which matches "npc_intro_x_end2", and an empty filter becomes ^.*.*$,
        /// which matches everything.
        /// </summary>
        private static string WildCardToRegular(string value)
        {
            return "^.*" + Regex.Escape(value).Replace("\\*", ".*") + ".*$";
        }
    }
}
