/*
 * Builds and runs the mailbox screen: a panel with two tabs that list the player's unread or
 * archived mails, plus a shared Mail view that shows whichever mail is selected. Open loads the
 * player's mails, wraps each in a MailListItem and keeps them all in the static list; SetMails
 * then attaches only the items for the current tab to the scroll box. Static fields hold the
 * screen's state between Open and Close, so Open must run before any tab change or item update.
 * Close clears that state and reloads the player's mailbox data.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;
using TopDownEditor;

namespace TopDownEditor.NewUI.Screens
{
    /// <summary>
    /// All fields are static, so only one mailbox screen is expected at a time; Close resets them
    /// when the root closes.
    /// </summary>
    static class MailBox
    {
        #region Static
        /// <summary>
        /// The list item whose mail is shown in the Mail view; MailListItem.IsSelected compares
        /// against this.
        /// </summary>
        static MailListItem selected;
        static UIScrollableBox mailList;
        /// <summary>
        /// Every list item for both tabs. Items stay here while detached from the scroll box by
        /// SetMails.
        /// </summary>
        static List<MailListItem> mails = new List<MailListItem>(32);
        static Mail uiMail;
        #endregion
        #region Misc
        public static void Open()
        {
            // The holder is offset 112 px and left-aligned, and the 192x250 panel is centred
            // inside it.
            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true);
            UIElementBase rootHolder = new UIEmpty(root, new Point(112, 0)).Align(UIElementBase.Aligns.Left);

            #region UI Base
            UIElementBase panel = new UINineSlice(rootHolder, UINineSlice.Types.Mailbox, new Rectangle(0, 0, 192, 250)) .Align(UIElementBase.Aligns.Center);
            new UISprite(panel, @"UI/Misc", "mailbox_pole", new Point(0, 80)).Align(UIElementBase.Aligns.Bottom);
            #endregion
            #region Tabs
            TabbedPanels tabs = new TabbedPanels(panel, new Point(0, 1), TabbedPanels.Styles.Top);
            tabs.AddTabWithoutPanel("new", "mail_closed", TextManager.Get("UI_Mail_Unread"));
            tabs.AddTabWithoutPanel("archive", "mail_open", TextManager.Get("UI_Mail_Archive"));
            // Any tab other than the "new" key shows archived mail, see ChangeTab.
            tabs.ChangeTab += () => ChangeTab(tabs.CurrentPanelKey);
            #endregion
            #region Mails
            // The panel is 192 wide, so the list is 182 px wide and 198 tall, starting 24 px down
            // below the tabs.
            mailList = new UIScrollableBox(panel, new Rectangle(0, 24, panel.Offset.Width - 10, 198), UINineSlice.Types.Invisible, true, false, 22, true, ScrollBar.Styles.Inventory);
            mailList.Content.Padding = 0;

            // Loads the player's mails before the two loops below read newMails and archiveMails.
            GameStatePlayGame.player.ui_Mailbox.LoadMails();
            uiMail = new Mail(root);

            // The Opened flag alone decides which tab lists a mail: unread mails are forced to
            // false here and archived ones to true below. Items start with no parent; SetMails
            // attaches them.
            for (int i = 0; i < GameStatePlayGame.player.ui_Mailbox.newMails.Count; i++)
            {
                GameStatePlayGame.player.ui_Mailbox.newMails[i].Opened = false;
                mails.Add(new MailListItem(null, uiMail, 0, GameStatePlayGame.player.ui_Mailbox.newMails[i]));
            }

            for (int i = 0; i < GameStatePlayGame.player.ui_Mailbox.archiveMails.Count; i++)
            {
                GameStatePlayGame.player.ui_Mailbox.archiveMails[i].Opened = true;
                mails.Add(new MailListItem(null, uiMail, 0, GameStatePlayGame.player.ui_Mailbox.archiveMails[i]));
            }
            #endregion
            #region Misc
            UI_ControlHint close = new UI_ControlHint(root, UIRoot.Corners.TopRight, "UI_Close", UIManagerBase.Actions.Cancel);
            close.Activated += root.Manager.RequestCloseRoot;
            close.RenderQueuedTextBeforeThis = true;

            // Starts on the unread tab, which matches the first tab added above.
            SetMails(true);
            #endregion
            #region Close
            // Close runs after the root has closed, so it resets the statics for the next Open.
            root.AfterClose += Close;
            #endregion
        }

        static void ChangeTab(string key)
        {
            if (key == "new") SetMails(true);
            else SetMails(false);
        }

        /// <summary>
        /// Shows only the mails for one tab. It first clears the Mail view and the root's
        /// selection, then detaches every item and reattaches only the matching ones, stacked 22 px
        /// apart. Example: three unread mails land at y 0, 22 and 44. The first one attached is
        /// previewed through SetSelected(false), so it is shown without being opened.
        /// </summary>
        private static void SetMails(bool unread)
        {
            uiMail.SetMail(null, false);
            uiMail.Root.SelectElement(null);

            int offset = 0;
            foreach (var mail in mails)
            {
                mail.SetParent(null);

                if (unread && !mail.Mail.Opened)
                {
                    mail.SetParent(mailList);
                    mail.SetLocationAndOriginalLocation(new Point(0, offset));
                    if (offset == 0) mail.SetSelected(false);
                    offset += 22;
                }

                if (!unread && mail.Mail.Opened)
                {
                    mail.SetParent(mailList);
                    mail.SetLocationAndOriginalLocation(new Point(0, offset));
                    if (offset == 0) mail.SetSelected(false);
                    offset += 22;
                }

                // Detached items from the other tab are made unselectable so navigation cannot
                // land on them.
                mail.Selectable = mail.Parent != null;
            }
        }

        static void Close()
        {
            selected = null;
            mailList = null;
            uiMail = null;
            mails.Clear();
            // Reloads the player's mailbox after the statics are cleared, so the next Open starts
            // from the reloaded lists.
            GameStatePlayGame.player.ui_Mailbox.LoadMails();
        }

        /// <summary>
        /// One 144x22 row in the mail list. It switches its icon and background with the mail's
        /// state, slides sideways when selected, and drives the shared Mail view through
        /// SetSelected.
        /// </summary>
        class MailListItem : UIElementBase
        {
            /// <summary>
            /// lerp runs from 0 to 1 and drives the slide animation in UpdateOffsetLerp.
            /// </summary>
            float lerp; bool IsSelected => selected == this;
            public TopDownEditor.Mail Mail { get; private set; }

            UIFeature_Pressable pressable;
            ThreeSlice threeSlice;
            Mail uiMail;
            UISprite icon;

            public MailListItem(UIElementBase parent, Mail uiMail, int y, TopDownEditor.Mail mail) : base(parent, new Rectangle(0, y, 144, 22))
            {
                this.uiMail = uiMail;
                Mail = mail;

                threeSlice = new ThreeSlice(this, "UI/ThreeSlice", "list_item", new Point(8, 1), Offset.Width - 8, null, 0, vertical: false, textStyle: TextStyleEnum.ParchmentBiggerStart);
                var title = new UILabel(this, "", new Rectangle(16, 3, Offset.Width - 16, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Standard, TextStyleEnum.ParchmentBigger) { TruncateWithEllipsis = true };
                title.SetText(mail.Title);
                pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Space)) as UIFeature_Pressable;
                // A click passes true, so the mail may be opened; keyboard or controller focus in
                // Update passes false.
                pressable.Clicked += () => SetSelected(true);
                icon = new UISprite(this, "UI/Icons", "mail_unread", new Point(-4, 0));

                // Registers ForceGift for both the up and down directions, so a pending gift is
                // opened through uiMail.OpenGift(true).
                BlockScrolling(Directions.Up, ForceGift);
                BlockScrolling(Directions.Down, ForceGift);
            }

            /// <summary>
            /// The item becomes the selected one only if the Mail view is not mid-opening and
            /// SetMail accepts this mail. Otherwise the previous selection stays.
            /// </summary>
            public void SetSelected(bool canOpen)
            {
                if (!uiMail.Opening && uiMail.SetMail(Mail, canOpen))
                {
                    selected = this;
                    Root.SelectElement(this);
                }
            }

            void ForceGift()
            {
                if (uiMail.MustReceiveGift)
                {
                    uiMail.OpenGift(true);
                }
            }

            void BlockScrolling()
            {
                BlockScrolling(Directions.Up, null, true);
                BlockScrolling(Directions.Down, null, true);
            }

            void UnblockScrolling()
            {
                BlockScrolling(Directions.Up, null);
                BlockScrolling(Directions.Down, null);
            }

            protected override void Update()
            {
                // Without the mouse, moving focus onto a row previews its mail straight away,
                // without opening it.
                if (!IsSelected && !Manager.UsingMouse && Root.SelectedElement == this)
                {
                    SetSelected(false);
                }

                if (Root.SelectedElement == this)
                {
                    // While a gift must be received or the mail is opening, the flagged
                    // BlockScrolling overloads are used. Otherwise the unflagged ones are used.
                    if (uiMail.MustReceiveGift || uiMail.Opening) BlockScrolling();
                    else UnblockScrolling();
                }

                icon.SetSprite("UI/Icons", Mail.Opened ? "mail_read" : "mail_unread");
                threeSlice.SetSprite(IsSelected ? "list_item_selected" : "list_item");

                UpdateOffsetLerp();
            }

            void UpdateOffsetLerp()
            {
                // Each Update moves lerp by 0.1 toward 1 if selected or toward 0 if not, so a full
                // slide takes 10 updates. X goes from 24 at lerp 0 to 16 at lerp 1, with the
                // back-ease overshoot at the ends. Example: lerp 0.5 gives 24 minus the eased
                // value near 4.
                lerp = MathHelper.Clamp(lerp += (IsSelected ? 0.1f : -0.1f), 0, 1);
                if (IsSelected)
                    Offset.X = 24 - (int)(PennerDoubleAnimation.BackEaseOut(lerp, 0, 8, 1));
                else
                    Offset.X = 24 - (int)(PennerDoubleAnimation.BackEaseIn(lerp, 0, 8, 1));

                // When not opening, an unselected row held down inside sinks 1 px below its
                // original Y as press feedback.
                if (!uiMail.Opening) Offset.Y = originalOffset.Y + (IsSelected || pressable.State != UIFeature_Pressable.States.PressedInside ? 0 : 1);
            }
        }
        #endregion
    }
}
