/*
 * Shows one sim's saved chat history as a scrolling list in a window. Open creates a root that
 * ignores outside clicks, centers the view and adds a close hint. The constructor titles the
 * window with the sim's display name, or a generic title when the sim is not found, then for each
 * saved chat stacks a lime date header and an indented text label below it. A running vertical
 * position places each label, and after the last one the box is refreshed and scrolled to one end.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System.Text;

namespace TopDownEditor.NewUI.Screens
{
    class ChatHistory : UIElementBase
    {
        #region Open
        public static void Open(int simId)
        {
            UIRoot rootScreen = UIManager.Instance.AddNewRoot(false, true, true);
            rootScreen.ClickOutsideAction = UIRoot.ClickOutsideActions.Empty;

            new ChatHistory(rootScreen, simId).Align(Aligns.Center);

            new UI_ControlHint(rootScreen, UIRoot.Corners.BottomCenter, "UI_Close", MonoProtoFramework.NewUI.UIManagerBase.Actions.Back).Activated += rootScreen.Manager.RequestCloseRoot;
        }
        #endregion

        private ChatHistory(UIElementBase parent, int simId)
            : base(parent, new Rectangle(0, 0, 360, 340))
        {
            StringBuilder sb = new StringBuilder();
            

            UINineSlice windowed = new UINineSlice(this, UINineSlice.Types.Message_Generic, new Rectangle(0, 0, Offset.Width, Offset.Height), UINineSlice.Modes.Shadow, false, ScrollBar.Styles.Inventory);

            ScriptSimBase sim = SimManager.GetSimFromPermOrTempLists(simId);

            new UILabel(windowed, sim == null ? TextManager.Get("UI_ChatHistory_ChatHistory") : sim.DisplayName, new Point(0, 6), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.PixelFontOutline).Align(Aligns.TopCenter);

            UIScrollableBox scrollableBox = new UIScrollableBox(windowed, new Rectangle(8, 24, Offset.Width - 16, Offset.Height - 32), UINineSlice.Types.TextBox, true, true);
            scrollableBox.Content.ScissorShrink = new Point(0, 3);

            sb = new StringBuilder();
            // pos is the y offset of the next label; a header takes a fixed 20 pixels and a body
            // takes its rendered height.
            int pos = 0;
            foreach (TopDownEditor.ChatHistory.Chat entry in GameStatePlayGame.saveData.PlayerData.ChatHistory.GetSimChatHistory(simId).chats)
            {
                UILabel topLabel = new UILabel(scrollableBox, string.Format("{0}, {1} {2}", MonoProtoFramework.StringCache.GetDate(entry.date.Day, entry.date.Season, null, null, true), TextManager.Get("UI_Year"), entry.date.Year), new Rectangle(0, pos, scrollableBox.Content.WidthSubPadding, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.PixelFontWhiteWrap) { OverrideInnerColor = Color.Lime };
                pos += 20;

                UILabel bottomLabel = new UILabel(scrollableBox, entry.date.ToString(), new Rectangle(8, pos, scrollableBox.Content.WidthSubPadding - 8, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.PixelFontWhiteWrap);

                string key = entry.key;
                int groupCount = TextManager.GetGroupCount(key);
                // Single-line chats regenerate one line from the key with the stored seed,
                // personality and age, so the same line is reproduced; other chats append every
                // entry of the key's text group in order.
                if (entry.singleLine)
                {
                    sb.AppendLine(TextManager.GiveTextFromValidKey(key, -1, entry.seed, entry.personality, "NOT NEEDED", entry.age));
                }
                else
                {
                    // A group key with no entries is retried with the sim's name as a prefix
                    // when the sim still exists.
                    if (groupCount == 0 && sim != null)
                    {
                        key = sim.Name + key;
                        groupCount = TextManager.GetGroupCount(key);
                    }
                    for (int i = 0; i < groupCount; i++)
                    {
                        sb.AppendLine(TextManager.GiveMeSpecificTextFromGroup(key, i, null, true));
                    }
                }
                // The text must be set before RenderedHeight is read, or the next chat would start
                // at the wrong height.
                bottomLabel.SetText(sb.ToString(), false);
                pos += bottomLabel.RenderedHeight;
                // Clearing keeps each label to its own chat's text.
                sb.Clear();
            }
            // An empty 16x16 element after the last label adds space at the bottom of the content.
            new UIEmpty(scrollableBox, new Rectangle(0, pos, 16, 16));
            // Positions are updated first so the content size includes every label before
            // scrolling.
            scrollableBox.UpdatePosition(true);
            // Scrolling by float.MinValue pushes the view as far as it goes along y.
            scrollableBox.Content.Scroll(new Vector2(0, float.MinValue));
        }
    }
}
