/*
 * Edits the text lines stored under a group of keys, each built by formatting a template in tags
 * with mainKey as {0}; for example, "{0}_greet" with id "guard" gives "guard_greet". DrawOverlay
 * lists each key's lines plus an Add row and records which one the mouse is over. Update then acts
 * on that record: a left click edits the line or appends a new empty one, a right click asks to
 * delete it, and Ctrl+S saves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using TopDownEditor;

namespace TopDownEditor
{
    class TextTagEditor : EditorMode
    {
        string mainKey;
        List<string> tags;

        /// <summary>
        /// Index into mouseOverKey's lines, with -1 marking the Add row. Only DrawOverlay and the
        /// append in Update write it.
        /// </summary>
        int mouseOverLine = -1;
        string mouseOverKey = "";

        GameStateEnterName editTag;
        int maxlength = 1000;

        public TextTagEditor(string id, List<string> associatedtags)
        {
            mainKey = id;
            tags = associatedtags;
        }

        public override void Update()
        {
            // While an edit is open it takes all input. The result is written back only if the key
            // still exists and a real line was chosen.
            if (editTag != null)
            {
                editTag.Update();
                if (editTag.ReadyToGo)
                {
                    if (TextManager.AllText.ContainsKey(mouseOverKey) && mouseOverLine != -1)
                    {
                        TextManager.AllText[mouseOverKey][mouseOverLine].String = editTag.currentName;
                    }

                    editTag = null;
                }
            }
            else
            {
                if (IsInConfirmState())
                {
                    ConfirmUpdate();
                }
                else
                {
                    // shared exit check
                    ExitModeCheck();

                    if (BaseGame.IsCtrlDown(false) && BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.S))
                    {
                        TextManager.SaveText(); // will force the text to save
                    }

                    if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
                    {
                        if (mouseOverKey != "")
                        {
                            editTag = new GameStateEnterName(null);
                            editTag.MaxLength = maxlength;

                            // Clicking Add creates the key's list if needed, appends an empty line
                            // and points mouseOverLine at it, so the finished edit lands in the
                            // new entry. For example, a key with 3 lines gets index 3.
                            if (mouseOverLine == -1)
                            {
                                if (!TextManager.AllText.ContainsKey(mouseOverKey))
                                {
                                    TextManager.AllText.Add(mouseOverKey, new List<Text>());
                                }

                                TextManager.AllText[mouseOverKey].Add(new Text("", mouseOverKey));
                                mouseOverLine = TextManager.AllText[mouseOverKey].Count - 1;
                                editTag.EnterMode("");
                            }
                            else
                            {
                                editTag.EnterMode(TextManager.AllText[mouseOverKey][mouseOverLine]);
                            }
                        }
                    }
                    else if (GameStatePlayGame.IsSecondaryMouseButtonClicked())
                    {
                        // Deletion needs an existing line. The prompt text and ConfirmAccept both
                        // read mouseOverKey and mouseOverLine, which DrawOverlay leaves untouched
                        // while the prompt is up.
                        if (mouseOverKey != "" && mouseOverLine != -1 && TextManager.AllText.ContainsKey(mouseOverKey))
                        {                            
                            confirmState = ConfirmState.ACTIVE_USE;
                        }
                    }
                }
            }
        }

        protected override string GetTextForConfirm()
        {
            return "Delete the text line: " + TextManager.AllText[mouseOverKey][mouseOverLine];
        }

        protected override void ConfirmAccept()
        {
            TextManager.AllText[mouseOverKey].RemoveAt(mouseOverLine);
        }

        internal override void DrawOverlay(BaseGame game)
        {
            if (editTag != null)
            {
                editTag.Draw(game);
            }
            else
            {
                Vector2 pos = new Vector2(100);
                // The hover is cleared on each pass, except during a confirm, so the line being
                // deleted stays targeted.
                if (!IsInConfirmState())
                {
                    mouseOverKey = "";
                }
                for (int i = 0; i < tags.Count; i++)
                {
                    string fullKey = string.Format(tags[i], mainKey);
                    game.DrawStyledString(fullKey, pos, TextStyleEnum.DialogueNameBold);
                    List<Text> lines = TextManager.GetLinesByKey(fullKey);
                    // A null result draws no lines but still draws the Add row for the key.
                    if (lines != null)
                    {
                        for (int j = 0; j < lines.Count; j++)
                        {
                            pos.Y += 30;
                            game.DrawStyledString(lines[j], new Vector2(pos.X + 20, pos.Y));
                            // Each row is a 30-pixel band tested only on Y; the white marker at x
                            // 10 shows the hovered row.
                            if (BaseGame.mouseInput.MousePosition.Y >= pos.Y && BaseGame.mouseInput.MousePosition.Y < pos.Y + 30 && !IsInConfirmState())
                            {
                                game.DrawColoredRectangle(new Rectangle(10, (int)pos.Y, 50, 24), Color.White);
                                mouseOverKey = fullKey;
                                mouseOverLine = j;
                            }
                        }
                    }
                    pos.Y += 30;
                    game.DrawStyledString("Add", new Vector2(pos.X + 20, pos.Y), TextStyleEnum.DialogueDisplay);
                    if (BaseGame.mouseInput.MousePosition.Y >= pos.Y && BaseGame.mouseInput.MousePosition.Y < pos.Y + 30 && !IsInConfirmState())
                    {
                        game.DrawColoredRectangle(new Rectangle(10, (int)pos.Y, 50, 24), Color.White);
                        mouseOverKey = fullKey;
                        mouseOverLine = -1;
                    }
                    pos.Y += 30;
                }

                DrawConfirm(game);
            }
        }
    }
}
