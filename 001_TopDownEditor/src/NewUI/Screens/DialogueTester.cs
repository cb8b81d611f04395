/*
 * Searches dialogue text keys and previews them. Editing the input, pressing Enter or changing the
 * filter rebuilds a button list of up to nine keys whose name, or any of whose text lines,
 * contains the query ignoring case. Hovering a button shows that key's lines as dialogue boxes in
 * the scrollable panel. Clicking it plays the group as a conversation in a new root, and F2 opens
 * the key's text file. The state shared across calls is keys, boxes and previewID: SetText
 * rebuilds keys and resets previewID. IsInputtingText is set on construction and cleared in
 * OnDestroy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Win32;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace TopDownEditor.NewUI.Screens
{
    class DialogueTester : UIElementBase
    {
        UITextInputFull tagInput;
        List<DialogueBox> boxes;
        List<UIButton> keys;
        UIScrollableBox scrollable;
        /// <summary>
        /// Filter selector: Value 0 matches key names and 1 matches text content; the preview also
        /// drops lines that fail filter 1.
        /// </summary>
        UISideList timescale;

        public static new void Open()
        {
            var root = UIManager.Instance.AddNewRoot(false, true);
            root.HideMainOverlay = true;
            new DialogueTester(root);
        }

        /// <summary>
        /// Index into keys of the button being previewed, or -1 when none; F2 only acts when it is
        /// set.
        /// </summary>
        int previewID = -1;
        DialogueTester(UIElementBase parent) : base(parent)
        {
            tagInput = new UITextInputFull(this, null, "", 16, 16, 200, 1);
            tagInput.TextChanged += () => SetText(tagInput.Text);

            var config = new List<string>() { "Tag", "Text" };
            timescale = new UISideList(this, "Filter by", config, new Point(8, 40), 200, 0, (value) => SetText(tagInput.Text));
            
            boxes = new List<DialogueBox>();
            keys = new List<UIButton>();

            scrollable = new UIScrollableBox(this, new Rectangle(220, 0, 376, 360));

            BaseGame.IsInputtingText = true;
        }

        void Play()
        {
            Play(tagInput.Text);
        }

        void Play(string text)
        {
            // Only keys with at least one text group are played; otherwise a popup reports the
            // input text as not found.
            if (TextManager.GetGroupCount(text) > 0)
            {
                var root = Manager.AddNewRoot(false, true);
                DialogueConversation convo = new DialogueConversation(root, SimManager.PermanentSimLookup[GetCharacterID(text)], DialogueConversation.Modes.CustomGroup);
                convo.SetText(text, DialogueConversation.Modes.CustomGroup);
            }
            else
            {
                PopUpBoxPrefab.PopUpSimpleText(tagInput.Text + " key not found");
            }
        }

        /// <summary>
        /// Returns the key of the first permanent sim whose Name is a prefix of the text, in
        /// dictionary iteration order, else 10.
        /// </summary>
        int GetCharacterID(string text)
        {
            foreach (var i in SimManager.PermanentSimLookup)
            {
                if (text.StartsWith(i.Value.Name))
                    return i.Key;
            }

            return 10;
        }

        protected override void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.Enter))
                SetText(tagInput.Text);

            if (BaseGame.WasKeyPressed_Old(Microsoft.Xna.Framework.Input.Keys.F2) && previewID != -1)
            {
                Process.Start(Path.Combine(BaseGame.TextPath, ConfigSetup.DefaultLanguage, TextManager.GetFileForKey(keys[previewID].GetLabelText()) + ".txt"));
            }

            // The previewID check stops the preview from being rebuilt on every frame while the
            // mouse stays on the same button.
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i].MouseOver(true) && previewID != i)
                {
                    ShowPreview(keys[i].GetLabelText());
                    previewID = i;
                }
            }
        }

        void SetText(string key)
        {
            previewID = -1;
            GatherKeyMatches(key);
        }

        void GatherKeyMatches(string key)
        {
            // Old buttons are destroyed before the list is cleared so they are removed from the UI
            // and not just forgotten.
            foreach (var i in keys)
                i.Destroy();

            keys.Clear();
            List<string> inputs = FindNearlyMatchingKeys(key);

            for (int i = 0; i < inputs.Count; i++)
            {
                // Each iteration gets its own copy of the key. The loop variable i is shared by
                // all lambdas and would equal inputs.Count by click time.
                var cachedkey = inputs[i];
                // Buttons are stacked 32 pixels apart from y = 80.
                var newB = new UIButton(this, 10, 80 + i * 32, 200, inputs[i], 32,
                    UINineSlice.Types.Button_Neutral,
                    UINineSlice.Types.Button_Hover,
                    UINineSlice.Types.Button_Press, false);

                newB.Activated += () => { Play(cachedkey); };
                keys.Add(newB);
            }
        }

        void ShowPreview(string key)
        {
            foreach (var i in boxes)
                i.Destroy();

            boxes.Clear();
            int charID = GetCharacterID(key);

            int amount = TextManager.GetGroupCount(key);
            int pushOffset = 0;

            for (int i = 0; i < amount; i++)
            {
                // Keeps adding boxes for group i until box.TestMode(j) returns true or the key has
                // a single group. With filter 1, a line lacking the input stops this group early.
                for (int j = 0; j < int.MaxValue; j++)
                {
                    var key2 = TextManager.GiveMeTextWithFallbacks(key, null, i);

                    if (timescale.Value == 1 && key2.IndexOf(tagInput.Text, StringComparison.InvariantCultureIgnoreCase) == -1)
                        break;

                    var box = new DialogueBox(scrollable, charID);
                    box.Align(UIElementBase.Aligns.TopLeft);
                    // Boxes stack by count, and each earlier group adds 12 pixels. For example,
                    // with 50-pixel boxes, the third box overall in the second group lands at 8 +
                    // 100 + 12 = 120.
                    box.Offset.Location = new Point(0, 8 + boxes.Count * box.Offset.Height + pushOffset);

                    // The placeholder text gives an empty line a visible box.
                    if (key2.Length == 0)
                        key2 = "Empty text string";

                    box.SetText(key2, true);
                    boxes.Add(box);

                    if (box.TestMode(j) || amount == 1)
                        break;
                }

                pushOffset += 12;
            }
        }
        
        List<string> FindNearlyMatchingKeys(string key)
        {
            List<string> toReturn = new List<string>();

            foreach (var text in TextManager.AllText)
            {
                switch (timescale.Value)
                {
                    case 0:
                        if (text.Key.IndexOf(key, StringComparison.InvariantCultureIgnoreCase) != -1)
                            toReturn.Add(text.Key);
                        break;

                    case 1:
                        for (int j = 0; j < text.Value.Count; j++)
                        {
                            // The break leaves only the inner loop, so each key is added at most
                            // once.
                            if (text.Value[j].String.IndexOf(key, StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                toReturn.Add(text.Key);
                                break;
                            }
                        }
                        break;
                }

                // Stops once more than 8 keys are collected, so at most nine buttons appear.
                if (toReturn.Count > 8)
                    break;
            }

            return toReturn;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Clears the text-input flag that the constructor set.
            BaseGame.IsInputtingText = false;
        }
    }
}
