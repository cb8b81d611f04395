/*
 * Runs a mailbox screen that sorts every letter the player has found into new and archive lists,
 * animates opening a letter, can hand over a gift item attached to it, and can discard archived
 * shop and gift mails. LoadMails rebuilds both lists from the save data, and Update moves between
 * the four MailboxScreen states by reading input. Draw renders whichever screen is current and
 * records mouse-over flags and heading rectangles that the next Update reads, so hit tests always
 * come from the previous Draw. Opening letters writes into MailsOpened or sets the Read flag on
 * the linked save entry, and the next LoadMails then files those letters under archive. A second
 * mode, entered through SingleMailSetup, shows one letter on its own and only waits for it to be
 * closed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TopDownEditor.AI;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    internal class UI_Mailbox : UI_ScreenBase
    {
        /// <summary>
        /// Letters not yet opened. Each load inserts at index 0, so the letter loaded last is shown
        /// first. The list is rebuilt by every LoadMails call.
        /// </summary>
        internal List<Mail> newMails = new List<Mail>();
        /// <summary>
        /// Letters already opened or read, filled the same way as newMails. Discarding removes
        /// entries from this list only.
        /// </summary>
        internal List<Mail> archiveMails = new List<Mail>();
        /// <summary>
        /// Index into CurrentMailList, so its meaning changes with the screen. It can be -1 after
        /// the last archived mail is discarded or after PressDown runs on an empty list, which is
        /// why IsValidCurrentMailIndex checks for it.
        /// </summary>
        private int currentMailIndex;
        /// <summary>
        /// The value openmailcounter climbs to. Reaching it marks the opening animation as finished
        /// (see HasOpenedMail).
        /// </summary>
        private static int MAX_MAIL_COUNTER = 200;
        private Rectangle ui_area;
        private bool mouseOverExit;
        /// <summary>
        /// Index of the archive row under the mouse, set while drawing the list and reset to -1 at
        /// the start of every Draw, so a click only counts when the pointer was over a row in the
        /// last frame drawn.
        /// </summary>
        private int mouseoverIndex = -1;
        private bool mouseOverAccept;
        private bool mouseOverDelete;
        private bool mouseOverGift;
        private bool mouseOverNext;
        private bool mouseOverPrevious;
        /// <summary>
        /// Selects which list CurrentMailList returns and which Draw branch runs. Update is the
        /// only place that changes it, apart from Setup, SetShowNewMails and JustOpened.
        /// </summary>
        MailboxScreen currentScreen;
        /// <summary>
        /// Text taller than this many pixels gets a tiled letter box, the scroll arrows and
        /// scrolling; shorter text gets a single stretched sprite and no scrolling.
        /// </summary>
        private int SCROLLING_MAIL_HEIGHT = 400;
        /// <summary>
        /// Wrap width in pixels, used both to measure a letter's height and to wrap its paragraphs,
        /// so the measured height matches what is drawn.
        /// </summary>
        private int MAIL_TEXT_WIDTH = 660;
        /// <summary>
        /// Opening animation progress: 0 means closed, 1 starts the animation, and each Update adds
        /// one until it reaches MAX_MAIL_COUNTER. Selecting a letter that is already opened jumps
        /// straight to the maximum.
        /// </summary>
        private int openmailcounter;
        /// <summary>
        /// When set, the screen shows only this letter. Update and Draw return early for it, and
        /// the browsing controls are skipped.
        /// </summary>
        private Mail singlemail;
        /// <summary>
        /// Vertical scroll of the letter text, always 0 or negative. It is added to the letter and
        /// text y positions, so -60 draws them 60 pixels higher.
        /// </summary>
        private int MailTextYoffset;
        /// <summary>
        /// Screen rectangle of the "New" tab, stored by DrawMailControls and tested by Update for
        /// mouse clicks.
        /// </summary>
        private Rectangle newHeading;
        private Rectangle archiveHeading;
        /// <summary>
        /// Gift reveal progress: 0 means the box is still closed. Once it is raised to 1, every
        /// Update adds one, and above 100 the item is handed over and the counter resets.
        /// </summary>
        private int giftCounter;

        /// <summary>
        /// The first two values are the list views. ARCHIVE_MAIL_DETAILS shows one archived letter,
        /// and NEW_MAIL_GIFT is the gift reveal, which also reads from newMails.
        /// </summary>
        private enum MailboxScreen
        {
            NEW_MAIL,
            ARCHIVE_MAIL,
            ARCHIVE_MAIL_DETAILS,
            NEW_MAIL_GIFT,
        }

        public UI_Mailbox(PlayerEntity parent) : base(parent)
        {

        }

        public override bool InitForUse()
        {
            // Short-circuits, so Setup (and with it loading and key binding) runs only when the
            // base initialisation returns true.
            return base.InitForUse() && Setup();
        }

        /// <summary>
        /// Prepares a fresh mailbox session: rebuilds both lists, registers the input bindings, and
        /// resets the selection, the opening animation and single-letter mode. Always returns true.
        /// </summary>
        internal bool Setup()
        {
            LoadMails();
            InitKeys();
            currentMailIndex = 0;
            openmailcounter = 0;
            singlemail = null;
            // Starts on the new list only when it has something in it, so an empty inbox opens
            // straight onto the archive.
            currentScreen = newMails.Count > 0 ? MailboxScreen.NEW_MAIL : MailboxScreen.ARCHIVE_MAIL;
            return true;
        }

        /// <summary>
        /// Undoes InitKeys by removing every key action registered under the RIGHT_STICK id. Each
        /// time it runs while the TwigIntroPrologue letter is in MailsOpened, it also queues a
        /// tutorial banner.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            // InitKeys registers all of its bindings under this one id, so this single call
            // removes them all together.
            BaseGame.inputManager.RemoveAllKeyActionsForID((int)InputManagerID.RIGHT_STICK);

            if (GameStatePlayGame.saveData.PlayerData.MailsOpened.Contains((int)PlayerLetterType.TwigIntroPrologue))
            {
                ScreenBannerManager.SetupTextToDisplay(BannerType.Tutorial, TextManager.GiveMeTextFromSingleLineGroup("RemTitleThattaway"), TextManager.GiveMeTextFromSingleLineGroup("ThattawayInstructions"));
            }
        }

        /// <summary>
        /// Binds navigation three ways (D-pad buttons, mapped UI directions and stick snaps), all
        /// under the RIGHT_STICK id so that Cleanup can remove them in one call. Down and Left call
        /// PressDown and Up and Right call PressUp, except the stick snaps, where UP calls
        /// PressDown and DOWN calls PressUp. The two diagonals scroll the letter text instead.
        /// </summary>
        internal void InitKeys()
        {
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RIGHT_STICK, Buttons.DPadDown,  KeyBindingType.DOWN, 0.2),
                                               PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RIGHT_STICK, Buttons.DPadUp,    KeyBindingType.DOWN, 0.2),
                                               PressUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RIGHT_STICK, Buttons.DPadLeft,  KeyBindingType.DOWN, 0.2),
                                               PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RIGHT_STICK, Buttons.DPadRight, KeyBindingType.DOWN, 0.2),
                                               PressUp);
            // NEW KEYBINDINGS
            GameStatePlayGame.keybindings.SetInputManagerAction((int)InputManagerID.RIGHT_STICK, MappingLookup.UI_DOWN, MonoProtoFramework.KeyBindingType.DOWN, PressDown, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction((int)InputManagerID.RIGHT_STICK, MappingLookup.UI_UP, MonoProtoFramework.KeyBindingType.DOWN, PressUp, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction((int)InputManagerID.RIGHT_STICK, MappingLookup.UI_LEFT, MonoProtoFramework.KeyBindingType.DOWN, PressDown, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction((int)InputManagerID.RIGHT_STICK, MappingLookup.UI_RIGHT, MonoProtoFramework.KeyBindingType.DOWN, PressUp, 0.2);
            // SNAP KEYBINDINGS
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RIGHT_STICK, MonoProtoFramework.StickDirection.UP,    MonoProtoFramework.KeyBindingType.DOWN, 0.2), PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RIGHT_STICK, MonoProtoFramework.StickDirection.DOWN,  MonoProtoFramework.KeyBindingType.DOWN, 0.2), PressUp);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RIGHT_STICK, MonoProtoFramework.StickDirection.LEFT,  MonoProtoFramework.KeyBindingType.DOWN, 0.2), PressDown);
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RIGHT_STICK, MonoProtoFramework.StickDirection.RIGHT, MonoProtoFramework.KeyBindingType.DOWN, 0.2), PressUp);
            // SCROLL

            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RIGHT_STICK, MonoProtoFramework.StickDirection.RIGHT_DOWN, MonoProtoFramework.KeyBindingType.DOWN, 0.1),
                                               PressDownScrollText);

            // The diagonal bindings pass 0.1 where the navigation bindings pass 0.2.
            BaseGame.inputManager.AddKeyAction(new KeyBinding((int)InputManagerID.RIGHT_STICK, MonoProtoFramework.StickDirection.RIGHT_UP, MonoProtoFramework.KeyBindingType.DOWN, 0.1),
                                               PressUpScrollText);
        }

        /// <summary>
        /// Puts the screen into single-letter mode. Only the field is set; the letter is marked
        /// opened when Update sees the close input.
        /// </summary>
        internal void SingleMailSetup(Mail mail)
        {
            singlemail = mail;
        }

        /// <summary>
        /// Rebuilds both lists from scratch out of the save data. The personal letters are checked
        /// in a fixed order, and because each one is inserted at index 0, the last match ends up
        /// first. For example, if only the first two checks match and neither letter is opened,
        /// newMails becomes [LucyPrologue, TwigIntroPrologue]. Shop and gift mails are loaded
        /// afterwards, so they sit in front of the personal letters in whichever list they land in.
        /// </summary>
        public void LoadMails()
        {
            archiveMails.Clear();
            newMails.Clear();
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.TwigIntroPrologue))
            {
                // The second argument becomes the mail's NPCID and is passed on to
                // ReadTextFromFile. Several of the letters below pass -1.
                LoadPersonalMail(PlayerLetterType.TwigIntroPrologue, 42);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.LucyPrologue))
            {
                LoadPersonalMail(PlayerLetterType.LucyPrologue, 35);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.TwigPrologue))
            {
                LoadPersonalMail(PlayerLetterType.TwigPrologue, 42);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.AshPrologue))
            {
                LoadPersonalMail(PlayerLetterType.AshPrologue, 21);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.SiblingY5))
            {
                LoadPersonalMail(PlayerLetterType.SiblingY5, 43);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.Jacob))
            {
                LoadPersonalMail(PlayerLetterType.Jacob, 31);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.Fairweather))
            {
                LoadPersonalMail(PlayerLetterType.Fairweather, 44);
            }
            // TASK COMPLETION/CALLBACK LETTERS
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.MissingTask1))
            {
                LoadPersonalMail(PlayerLetterType.MissingTask1, -1);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.MissingTask2))
            {
                LoadPersonalMail(PlayerLetterType.MissingTask2, -1);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.MissingTask3))
            {
                LoadPersonalMail(PlayerLetterType.MissingTask3, -1);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.UnclePast))
            {
                LoadPersonalMail(PlayerLetterType.UnclePast, 43);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.ShopTinkerApoth))
            {
                LoadPersonalMail(PlayerLetterType.ShopTinkerApoth, 115);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.ShopTinkerGoodStore))
            {
                LoadPersonalMail(PlayerLetterType.ShopTinkerGoodStore, 115);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.ShopTinkerBlacksmith))
            {
                LoadPersonalMail(PlayerLetterType.ShopTinkerBlacksmith, 115);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.TinkerShopBuy))
            {
                LoadPersonalMail(PlayerLetterType.TinkerShopBuy, 115);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.NPCSTORY_JohnBows_1))
            {
                LoadPersonalMail(PlayerLetterType.NPCSTORY_JohnBows_1, 34);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.NPCSTORY_MelanieJugg_1))
            {
                LoadPersonalMail(PlayerLetterType.NPCSTORY_MelanieJugg_1, 8);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.NPCSTORY_Icabod))
            {
                LoadPersonalMail(PlayerLetterType.NPCSTORY_Icabod, 9);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.IcabodGoodStore))
            {
                LoadPersonalMail(PlayerLetterType.IcabodGoodStore, 9);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.BakeOffInvite))
            {
                LoadPersonalMail(PlayerLetterType.BakeOffInvite, -1);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.BakeOffResults))
            {
                LoadPersonalMail(PlayerLetterType.BakeOffResults, -1);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.FishingCompInvite))
            {
                LoadPersonalMail(PlayerLetterType.FishingCompInvite, -1);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.FishingCompResults))
            {
                LoadPersonalMail(PlayerLetterType.FishingCompResults, -1);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.FlowerShowInvite))
            {
                LoadPersonalMail(PlayerLetterType.FlowerShowInvite, -1);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.FlowerShowResults))
            {
                LoadPersonalMail(PlayerLetterType.FlowerShowResults, -1);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.VegetableShowInvite))
            {
                LoadPersonalMail(PlayerLetterType.VegetableShowInvite, -1);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.VegetableShowResults))
            {
                LoadPersonalMail(PlayerLetterType.VegetableShowResults, -1);
            }
            if (GameStatePlayGame.saveData.PlayerData.MailsFound.Contains((int)PlayerLetterType.EndOfYear))
            {
                LoadPersonalMail(PlayerLetterType.EndOfYear, -1);
            }
            // Shop mails and gift mails come from their own save lists rather than from
            // MailsFound, and their Read flag decides which list they go into.
            if (GameStatePlayGame.saveData.PlayerData.shopMails.Count > 0)
            {
                LoadShopMail();
            }
            if (GameStatePlayGame.saveData.PlayerData.giftMails.Count > 0)
            {
                LoadGiftMail();
            }
        }

        /// <summary>
        /// Records a newly found letter id and rebuilds both lists right away, so the letter
        /// appears the next time the mailbox is drawn.
        /// </summary>
        public void AddLetter(PlayerLetterType letter)
        {
            GameStatePlayGame.saveData.PlayerData.MailsFound.Add((int)letter);
            LoadMails();
        }

        /// <summary>
        /// Builds one Mail per saved shop mail. UID is the mail's position in shopMails, not a
        /// fixed id, so removing an entry renumbers the ones after it on the next load. LinkedMail
        /// keeps the save entry so its Read flag can be set and the entry removed on discard.
        /// </summary>
        private void LoadShopMail()
        {
            for (int i = 0; i < GameStatePlayGame.saveData.PlayerData.shopMails.Count; i++)
            {
                Mail mail = new Mail(MailType.Shop);
                mail.UID = i;
                mail.Title = GameStatePlayGame.saveData.PlayerData.shopMails[i].GetTitle();
                mail.Paragraphs.AddRange(GameStatePlayGame.saveData.PlayerData.shopMails[i].GetParagraphs());
                mail.LinkedMail = GameStatePlayGame.saveData.PlayerData.shopMails[i];
                if (GameStatePlayGame.saveData.PlayerData.shopMails[i].Read)
                {
                    archiveMails.Insert(0, mail);
                }
                else
                {
                    newMails.Insert(0, mail);
                }
            }
        }

        /// <summary>
        /// Same as LoadShopMail for gift mails. The text is read from the file that the gift entry
        /// names, and the title gets annual competition text substituted when GetLetterCompetition
        /// returns one.
        /// </summary>
        private void LoadGiftMail()
        {
            for (int i = 0; i < GameStatePlayGame.saveData.PlayerData.giftMails.Count; i++)
            {
                Mail mail = new Mail(MailType.Gift);
                mail.UID = i;
                mail.NPCID = GameStatePlayGame.saveData.PlayerData.giftMails[i].NpcID;
                mail.Title = GameStatePlayGame.saveData.PlayerData.giftMails[i].GetTitle();
                mail.ReadTextFromFile(GameStatePlayGame.saveData.PlayerData.giftMails[i].GetFilename(), GameStatePlayGame.saveData.PlayerData.giftMails[i].NpcID);
                mail.LinkedMail = GameStatePlayGame.saveData.PlayerData.giftMails[i];
                // annual competition
                AnnualCompetition competition = AnnualCompetitionManager.GetLetterCompetition();
                if (competition != null)
                {
                    mail.Title = AnnualCompetitionManager.ReplaceCompetitionText(competition, mail.Title);
                }

                if (GameStatePlayGame.saveData.PlayerData.giftMails[i].Read)
                {
                    archiveMails.Insert(0, mail);
                }
                else
                {
                    newMails.Insert(0, mail);
                }
            }
        }

        /// <summary>
        /// Builds one personal letter. The enum value becomes the UID, which is the key looked up
        /// in MailsOpened, and the enum name completes the text key, so PlayerLetterType.Jacob
        /// reads the text key "Letter_Jacob". A letter whose UID is absent from MailsOpened goes to
        /// newMails; otherwise it is flagged Opened and archived.
        /// </summary>
        private void LoadPersonalMail(PlayerLetterType id, int NPCID)
        {
            Mail mail = new Mail(MailType.Info);
            mail.Title = TextManager.Get("Letter_" + id);
            mail.UID = (int)id;
            mail.NPCID = NPCID;
            mail.ReadTextFromFile("Letter_" + id, NPCID, id);
            // annual competition
            AnnualCompetition competition = AnnualCompetitionManager.GetLetterCompetition(id);
            if (competition != null)
            {
                mail.Title = AnnualCompetitionManager.ReplaceCompetitionText(competition, mail.Title);
            }
            // END OF YEAR STUFF
            if (id == PlayerLetterType.EndOfYear)
            {
                // The end-of-year letter replaces the competition-adjusted title with its own,
                // then passes each paragraph through ReplaceEndOfYearContent and writes the result
                // back in place.
                mail.Title = TextManager.Get("Letter_EndOfYear");
                for (int i = 0; i < mail.Paragraphs.Count; i++)
                {
                    string line = mail.Paragraphs[i];
                    mail.Paragraphs[i] = GameStatePlayGame.GenerationsManager.ReplaceEndOfYearContent(line);
                }
            }
            // END OF YEAR STUFF
            if (!GameStatePlayGame.saveData.PlayerData.MailsOpened.Contains(mail.UID))
            {
                newMails.Insert(0, mail);
            }
            else
            {
                mail.Opened = true;
                archiveMails.Insert(0, mail);
            }
        }

        /// <summary>
        /// Finds a loaded mail by both topic and UID, searching newMails before archiveMails, and
        /// returns null when neither list has it. The topic must match because shop and gift UIDs
        /// are list positions and can equal a personal letter's enum value.
        /// </summary>
        internal Mail GetMail(int mailid, MailType type)
        {
            for (int i = 0; i < newMails.Count; i++)
            {
                if (newMails[i].Topic == type && newMails[i].UID == mailid)
                {
                    return newMails[i];
                }
            }
            for (int i = 0; i < archiveMails.Count; i++)
            {
                if (archiveMails[i].Topic == type && archiveMails[i].UID == mailid)
                {
                    return archiveMails[i];
                }
            }
            return null;
        }

        internal override void ResolutionChange()
        {
            // Caches the mailbox rectangle, which mail-count, developer-mail and text drawing
            // position against.
            ui_area = UIPositionManager.MailBox.OnScreenRect;
        }

        /// <summary>
        /// Discards the selected archived mail. If it is linked to a shop or gift save entry, that
        /// entry is removed from the save so the next LoadMails does not bring it back; personal
        /// letters lose only their list entry.
        /// </summary>
        protected override void ConfirmAccept()
        {
            if (CurrentMailList[currentMailIndex].LinkedMail is ShopMail)
            {
                ShopMail shopMail = (ShopMail)CurrentMailList[currentMailIndex].LinkedMail;
                GameStatePlayGame.saveData.PlayerData.shopMails.Remove(shopMail);
            }
            else
            {
                if (CurrentMailList[currentMailIndex].LinkedMail is GiftMail)
                {
                    GiftMail giftMail = (GiftMail)CurrentMailList[currentMailIndex].LinkedMail;
                    GameStatePlayGame.saveData.PlayerData.giftMails.Remove(giftMail);
                }
            }
            // Discard is only armed on the ARCHIVE_MAIL_DETAILS screen (see Update), so CurrentMailList is
            // archiveMails here and the same index can be used on it directly.
            archiveMails.RemoveAt(currentMailIndex);
            // Pulls the index back when the last row was removed. Removing the only mail leaves it
            // at -1, which IsValidCurrentMailIndex treats as no selection.
            if (currentMailIndex > archiveMails.Count - 1)
            {
                currentMailIndex--;
            }
        }

        /// <summary>
        /// Prompt text for the discard confirmation.
        /// </summary>
        protected override string GetTextForConfirm()
        {
            return "Permanently Discard Current Letter?";
        }

        /// <summary>
        /// Runs one input step, in a fixed order. Single-letter mode and an active confirmation
        /// each consume the whole step, and so does a running gift reveal. After those come exit,
        /// tab switching, scrolling, next/previous, the opening counter tick, archive clicks,
        /// discard, gift clicks, accept, and finally heading clicks. The mouse-over flags used here
        /// were set by the last Draw.
        /// </summary>
        internal override void Update()
        {
            BaseGame.EnableBlur = true;
            if (singlemail != null)
            {
                // In single-letter mode, exit, a click on the close hint or the accept mapping all
                // close the letter, record it in MailsOpened and finish the screen.
                if (IsExitKeyPressed() || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonJustPressed() || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT)))
                {
                    AddOpenedInfoMail(singlemail);
                    singlemail.Opened = true;
                    Finished = true;
                }
                return;
            }
            if (ConfirmUpdate())
            {
                return;
            }
            // The gift reveal counts up once per Update after the player starts it. Above 100 the
            // item is delivered: its UID is removed from ItemsFound before a pickup carrying the
            // gift's StarRating is handed to the player, and the screen returns to the new list.
            if (giftCounter > 0 && currentScreen == MailboxScreen.NEW_MAIL_GIFT)
            {
                giftCounter++;
                if (giftCounter > 100)
                {
                    if (CurrentMailList[currentMailIndex].LinkedMail is GiftMail)
                    {
                        GiftMail gift = (GiftMail)CurrentMailList[currentMailIndex].LinkedMail;
                        GameStatePlayGame.saveData.PlayerData.ItemsFound.Remove(gift.gift.UID);
                        GameStatePlayGame.player.HandleSimplePickupableObject(new SimplePickupableObject(gift.gift.UID) { StarRating = gift.gift.StarRating });
                    }
                    currentScreen = MailboxScreen.NEW_MAIL;
                    giftCounter = 0;
                }
                return;
            }
            if (IsExitKeyPressed() || (mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonJustPressed()))
            {
                // Exit steps back from a letter's details to the archive list. On the gift screen
                // it is ignored, so the reveal cannot be left. Otherwise the lists are rebuilt
                // before finishing, which moves letters opened this session into the archive.
                if (currentScreen == MailboxScreen.ARCHIVE_MAIL_DETAILS)
                {
                    currentScreen = MailboxScreen.ARCHIVE_MAIL;
                }
                else
                {
                    if (currentScreen != MailboxScreen.NEW_MAIL_GIFT)
                    {
                        LoadMails();
                        Finished = true;
                    }
                }
            }
            if (BaseGame.WasButtonPressed_Old(Buttons.RightShoulder) || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ALT2) || BaseGame.WasButtonPressed_Old(Buttons.LeftShoulder))
            {
                // Toggles between tabs: from the archive list it goes to new mail; from new mail
                // or archive details it goes to the archive list.
                SetShowNewMails(currentScreen == MailboxScreen.ARCHIVE_MAIL);
            }

            // The mouse wheel moves the selection on the archive list and scrolls the letter text
            // on every other screen.
            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                if (currentScreen != MailboxScreen.ARCHIVE_MAIL)
                {
                    PressUpScrollText();
                }
                else
                {
                    PressUp();
                }
            }

            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                if (currentScreen != MailboxScreen.ARCHIVE_MAIL)
                {
                    PressDownScrollText();
                }
                else
                {
                    PressDown();
                }
            }


            // UI_ALT steps to the previous index except on the details screen, where the same
            // mapping arms discard below. The arrow click flags come from DrawMailArrows.
            if ((GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ALT) && currentScreen != MailboxScreen.ARCHIVE_MAIL_DETAILS) || (mouseOverNext && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                PressUp();
            }
            if (mouseOverPrevious && GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                PressDown();
            }
            // Advances the opening animation one step per Update once it has started, stopping at
            // MAX_MAIL_COUNTER.
            if (openmailcounter > 0 && openmailcounter < MAX_MAIL_COUNTER)
            {
                openmailcounter++;
            }
            if (currentScreen == MailboxScreen.ARCHIVE_MAIL && mouseoverIndex != -1 && GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                currentMailIndex = mouseoverIndex;
                currentScreen = MailboxScreen.ARCHIVE_MAIL_DETAILS;
            }
            // Discard is offered only from the archive detail view, and only for mails whose CanDiscard
            // allows it.
            if (currentScreen == MailboxScreen.ARCHIVE_MAIL_DETAILS && IsValidCurrentMailIndex() && CurrentMailList[currentMailIndex].CanDiscard())
            {
                if (mouseOverDelete && GameStatePlayGame.IsPrimaryMouseButtonClicked() || (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ALT) || BaseGame.WasButtonPressed_Old(Buttons.X)))
                {
                    confirmState = ConfirmState.ACTIVE_DISCARD;
                }
            }
            // IF GIFT MAIL
            if (mouseOverGift && GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                if (currentScreen == MailboxScreen.NEW_MAIL_GIFT)
                {
                    giftCounter++;
                }
            }

            // Accept toggles between the archive list and details. On the gift screen it starts
            // the reveal once the opening animation has finished, and otherwise nudges the
            // animation forward. On new mail it opens an unopened letter.
            if (GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ACCEPT) || (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked() || BaseGame.IsButtonJustDown_Old(Buttons.A)))
            {
                // open it if it's shop mail etc
                if (currentScreen == MailboxScreen.ARCHIVE_MAIL)
                {
                    currentScreen = MailboxScreen.ARCHIVE_MAIL_DETAILS;
                }
                else if (currentScreen == MailboxScreen.ARCHIVE_MAIL_DETAILS)
                {
                    currentScreen = MailboxScreen.ARCHIVE_MAIL;
                }
                else if (currentScreen == MailboxScreen.NEW_MAIL_GIFT)
                {
                    if (HasOpenedMail())
                    {
                        giftCounter++;
                    }
                    else
                    {
                        openmailcounter++;
                    }
                }
                else
                {
                    // Opened is set before JustOpened runs, and openmailcounter = 1 starts the
                    // animation. An already opened letter ignores accept here.
                    if (IsValidCurrentMailIndex() && !CurrentMailList[currentMailIndex].Opened)
                    {
                        CurrentMailList[currentMailIndex].Opened = true;
                        openmailcounter = 1;
                        SoundManager.PlaySound("OpeningMenuPaper", 1, 0f, false);
                        JustOpened(CurrentMailList[currentMailIndex]);
                        // IF WE'RE IN THE NEW SHOP/GIFT MAIL SECTIONS, SWITCH TO THE GIFT SCREEN
                        if (CurrentMailList[currentMailIndex].Topic == MailType.Shop || CurrentMailList[currentMailIndex].Topic == MailType.Gift)
                        {
                            if (CurrentMailList[currentMailIndex].LinkedMail != null)
                            {
                                CurrentMailList[currentMailIndex].LinkedMail.Read = true;
                                if (CurrentMailList[currentMailIndex].LinkedMail is GiftMail)
                                {
                                    currentScreen = MailboxScreen.NEW_MAIL_GIFT;
                                }
                            }
                        }
                    }
                }
            }
            // Heading clicks use the rectangles stored by the last DrawMailControls.
            // SetShowNewMails ignores them while the gift screen is up.
            if (GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                if (newHeading.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    SetShowNewMails(true);
                }
                if (archiveHeading.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    SetShowNewMails(false);
                }
            }
        }

        /// <summary>
        /// Marks a mail as opened and its linked save entry as read, then applies per-letter
        /// effects for personal (Info) letters. Those letters are also recorded in MailsOpened,
        /// which fires OnLetterRead and files them under archive on the next load.
        /// </summary>
        internal void JustOpened(Mail mail)
        {
            mail.Opened = true;
            if (mail.LinkedMail != null)
            {
                mail.LinkedMail.Read = true;
            }
            if (mail.Topic == MailType.Info)
            {
                // Queues a MEET_CHARACTER task for NPC 42 only when the player does not yet know
                // that NPC's name and no such task is already in the task manager.
                if (mail.UID == (int)PlayerLetterType.TwigIntroPrologue)
                {
                    if (!GameStatePlayGame.player.KnowsInfo(InfoType.NAME, 42) && !GameStatePlayGame.player.ptm.HasTask(TaskType.MEET_CHARACTER, 42))
                    {
                        GameStatePlayGame.player.ptm.AddTask(new GameTask(TaskType.MEET_CHARACTER, 42), false, false, true);
                    }
                }
                else if (mail.UID == (int)PlayerLetterType.Jacob)
                {
                    // This letter has no saved gift entry, so a GiftMail is built on the spot,
                    // item 839 from FullItemLookup with NpcID 31, and the screen switches to the
                    // gift reveal that delivers it. Sim 31's opinion is set to Love.
                    currentScreen = MailboxScreen.NEW_MAIL_GIFT;
                    // add it as a gift mail (created on the fly)
                    mail.LinkedMail = new GiftMail() { NpcID = 31, gift = new Stock(LootManager.FullItemLookup[839]) };
                    // boost jacob's friendship too
                    SimManager.PermanentSimLookup[31].Opinion.SetCurrentRating(FriendshipRating.Love);
                }
                else if (mail.UID == (int)PlayerLetterType.Fairweather)
                {
                    // Builds a gift in the same way, using the item GetFairweatherItem picks, and
                    // also writes that item id to EquippedPendant. Sim 31's opinion is set to Love
                    // here as well.
                    currentScreen = MailboxScreen.NEW_MAIL_GIFT;
                    // add it as a gift mail (created on the fly)
                    mail.LinkedMail = new GiftMail() { NpcID = 44, gift = new Stock(LootManager.FullItemLookup[GetFairweatherItem(GameStatePlayGame.saveData)]) };
                    // equip so we can see it ...
                    GameStatePlayGame.saveData.PlayerData.EquippedPendant = GetFairweatherItem(GameStatePlayGame.saveData);
                    // boost jacob's friendship too
                    SimManager.PermanentSimLookup[31].Opinion.SetCurrentRating(FriendshipRating.Love);
                }
                AddOpenedInfoMail(mail);
            }
        }

        /// <summary>
        /// Repairs a save's MailsOpened list. If it holds more than 9 entries, it is rebuilt from
        /// the ids 1 through 7 that appear in MailsFound. Ids 6 and 7 are then removed when the
        /// player's inventory lacks the matching item, and LoadPersonalMail puts any letter missing
        /// from MailsOpened back among the new mails.
        /// </summary>
        internal static void CorrectOpenedMails(GameSaveData saveData)
        {
            if (saveData.PlayerData.MailsOpened.Count > 9) // The old number, now we have more mails this number will include new/gift mails but that's ok
            {
                saveData.PlayerData.MailsOpened.Clear();
                // Redo it since all should fall under this range
                for (int i = 1; i < 8; i++)
                {
                    if (saveData.PlayerData.MailsFound.Contains(i))
                    {
                        // AddOpenedMail appends to GameStatePlayGame.saveData rather than to the
                        // saveData parameter, and it raises OnLetterRead for each id it re-adds.
                        AddOpenedMail(i);
                    }
                }
            }

            // CORRECT OUR KEY OPEN MAILS (JACOB AND FAIRWEATHER)
            if (saveData.PlayerData.MailsFound.Contains(6) && !GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Cemetery_Tower_Key))
            {
                saveData.PlayerData.MailsOpened.Remove(6);
            }
            if (saveData.PlayerData.MailsFound.Contains(7) && !GameStatePlayGame.player.Inventory.ContainsItemOfID(GetFairweatherItem(GameStatePlayGame.saveData)))
            {
                saveData.PlayerData.MailsOpened.Remove(7);
            }
        }

        /// <summary>
        /// Maps the intro answer to an item id. The answers are tested in order Q3A1 to Q3A4 and
        /// the first match wins, so a save holding both Q3A2 and Q3A3 gets 850. With no match it
        /// falls back to 847, the same as Q3A1.
        /// </summary>
        internal static int GetFairweatherItem(GameSaveData saveData)
        {
            if (saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q3A1))
            {
                return 847;
            }
            if (saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q3A2))
            {
                return 850;
            }
            if (saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q3A3))
            {
                return 852;
            }
            if (saveData.PlayerData.IntroAnswerContains(IntroQuestionAnswers.Q3A4))
            {
                return 851;
            }
            return 847;
        }

        /// <summary>
        /// True once the opening animation has reached its end, which is also true straight away
        /// for letters selected after they were opened.
        /// </summary>
        private bool HasOpenedMail()
        {
            return openmailcounter >= MAX_MAIL_COUNTER;
        }

        /// <summary>
        /// Scrolls the text by 20 pixels toward its end, clamped so the last line cannot rise above
        /// the visible area. For a letter 520 pixels tall the lower limit is -(520 - 400) = -120,
        /// reached after six presses. Letters no taller than SCROLLING_MAIL_HEIGHT do not scroll.
        /// </summary>
        private void PressDownScrollText()
        {
            if (IsValidCurrentMailIndex())
            {
                int textHeight = CurrentMailList[currentMailIndex].GetTextHeight(GlobalFonts.GUIFont, MAIL_TEXT_WIDTH);
                if (textHeight > SCROLLING_MAIL_HEIGHT)
                {
                    MailTextYoffset = MathHelper.Clamp(MailTextYoffset - 20, -(textHeight - SCROLLING_MAIL_HEIGHT), 0);
                }
            }
        }

        /// <summary>
        /// Scrolls back by 20 and caps at 0. It reads no mail, so it needs no index check.
        /// </summary>
        private void PressUpScrollText()
        {
            MailTextYoffset += 20;
            if (MailTextYoffset > 0)
            {
                MailTextYoffset = 0;
            }
        }

        /// <summary>
        /// The only bounds check before CurrentMailList is indexed. It rejects an index past the
        /// end (including any index on an empty list) and the -1 that a discard or PressDown can
        /// leave.
        /// </summary>
        private bool IsValidCurrentMailIndex()
        {
            return currentMailIndex < CurrentMailList.Count && currentMailIndex != -1;
        }

        /// <summary>
        /// Switches between the two list views, but not during the gift reveal. An index past the
        /// end of the newly shown list is reset to 0; a -1 index is left as it is.
        /// </summary>
        private void SetShowNewMails(bool newState)
        {
            if (currentScreen == MailboxScreen.NEW_MAIL_GIFT)
            {
                return;
            }
            currentScreen = newState ? MailboxScreen.NEW_MAIL : MailboxScreen.ARCHIVE_MAIL;
            // The two lists have different lengths, so an index carried over from one can overrun
            // the other.
            if (currentMailIndex >= CurrentMailList.Count)
            {
                currentMailIndex = 0;
            }
        }

        /// <summary>
        /// Moves to the next higher index, clamped to the last mail. On an empty list this leaves
        /// -1. An already opened letter is shown fully at once; an unopened one resets the
        /// animation so it waits for accept.
        /// </summary>
        private void PressDown()
        {
            if (!CanChangeLetter())
            {
                return;
            }

            currentMailIndex++;
            if (currentMailIndex > CurrentMailList.Count - 1)
            {
                currentMailIndex = CurrentMailList.Count - 1;
            }
            if (IsValidCurrentMailIndex())
            {
                // quick open if it's been open before
                if (CurrentMailList[currentMailIndex].Opened)
                {
                    openmailcounter = MAX_MAIL_COUNTER;
                }
                else
                {
                    openmailcounter = 0;
                }
            }
        }

        /// <summary>
        /// Moves to the next lower index, clamped to 0, so it also brings a -1 index back to 0. The
        /// animation reset works the same way as in PressDown.
        /// </summary>
        private void PressUp()
        {
            if (!CanChangeLetter())
            {
                return;
            }

            currentMailIndex--;
            if (currentMailIndex < 0)
            {
                currentMailIndex = 0;
            }
            if (IsValidCurrentMailIndex())
            {
                // quick open if it's been open before
                if (CurrentMailList[currentMailIndex].Opened)
                {
                    openmailcounter = MAX_MAIL_COUNTER;
                }
                else
                {
                    openmailcounter = 0;
                }
            }
        }

        /// <summary>
        /// Navigation is locked while a confirmation is showing, during the gift reveal, and in
        /// single-letter mode.
        /// </summary>
        private bool CanChangeLetter()
        {
            return confirmState == ConfirmState.INACTIVE && currentScreen != MailboxScreen.NEW_MAIL_GIFT && singlemail == null;
        }

        /// <summary>
        /// Both new mail screens read newMails; both archive screens read archiveMails.
        /// </summary>
        private List<Mail> CurrentMailList
        {
            get
            {
                if (currentScreen == MailboxScreen.NEW_MAIL || currentScreen == MailboxScreen.NEW_MAIL_GIFT)
                {
                    return newMails;
                }
                else
                {
                    return archiveMails;
                }
            }
        }

        /// <summary>
        /// Draws the current screen and, as a side effect, refreshes the mouse-over flags, the
        /// mouseoverIndex and the heading rectangles that Update reads next.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            if (singlemail != null)
            {
                // The letter box starts at y 140 and the text at y 160, both shifted by the scroll
                // offset. The box is at most 720 pixels tall.
                int textHeight = singlemail.GetTextHeight(GlobalFonts.GUIFont, MAIL_TEXT_WIDTH);
                DrawLetter(game, textHeight, 140 + MailTextYoffset, 720);
                mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.MailBox_Read, MappingLookup.UI_ACCEPT);
                DrawMailText(game, 160 + MailTextYoffset, textHeight + 10, singlemail);
                return;
            }

            mouseoverIndex = -1;
            UIPositionManager.MailBox_Read.Text = GetTextForInteractOption();

            // With an empty list or an invalid index, only the tab headings and the close hint are
            // drawn, which keeps every screen method below from indexing out of range.
            if (!IsValidCurrentMailIndex())
            {
                DrawMailControls(game);
                return;
            }

            switch (currentScreen)
            {
                case MailboxScreen.NEW_MAIL:
                    DrawNewMail(game);
                    break;
                case MailboxScreen.ARCHIVE_MAIL:
                    DrawArchiveMailList(game);
                    break;
                case MailboxScreen.ARCHIVE_MAIL_DETAILS:
                    DrawArchiveMailDetails(game);
                    break;
                case MailboxScreen.NEW_MAIL_GIFT:
                    DrawNewMailGift(game);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Layers the gift over the normal letter view, but only once the opening animation has
        /// finished. Before the reveal starts, the closed box and its open hint are shown. After
        /// that the open box is shown; from count 20 to 99 the item sprite is drawn rising, with x
        /// offset 20 and y offset -giftCounter, and from 100 the name and details panel is drawn.
        /// </summary>
        private void DrawNewMailGift(BaseGame game)
        {
            DrawNewMail(game);
            if (!HasOpenedMail())
            {
                return;
            }
            if (CurrentMailList[currentMailIndex].LinkedMail is GiftMail)
            {
                GiftMail gift = (GiftMail)CurrentMailList[currentMailIndex].LinkedMail;
                if (giftCounter == 0)
                {
                    UI_Helpers.DrawExpandedSprite(game, 47349, UIPositionManager.Mailbox_GiftBox.OnScreenPosition, Color.White);
                    mouseOverGift = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.MailBox_OpenGift, MappingLookup.UI_ACCEPT);
                }
                else
                {
                    UI_Helpers.DrawExpandedSprite(game, 47361, UIPositionManager.Mailbox_GiftBox.OnScreenPosition, Color.White);
                    if (giftCounter >= 20)
                    {
                        if (giftCounter < 100)
                        {
                            LootManager.FullItemLookup[gift.gift.UID].DrawInventorySprite(game, UIPositionManager.Mailbox_GiftBox.OnScreenPosition + new Point(20, -giftCounter));
                        }
                        else
                        {
                            DrawGift(game, gift);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the gift's name, sprite, star rating (only when the item has one) and an "x N"
        /// count when the count is not 1. For the Jacob letter every element is moved down 50
        /// pixels.
        /// </summary>
        private void DrawGift(BaseGame game, GiftMail gift)
        {
            Vector2 offset = Vector2.Zero;
            Mail shownMail = singlemail != null ? singlemail : CurrentMailList[currentMailIndex];
            if (shownMail.Topic == MailType.Info && shownMail.UID == (int)PlayerLetterType.Jacob)
            {
                offset.Y = 50;
            }
            game.DrawStyledString(gift.gift.GetItemName(), UIPositionManager.Mailbox_GiftName.OnScreenPosition.ToVector2() + offset, TextStyleEnum.STANDARD, TextAlignment.LEFT);
            UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[gift.gift.UID].spriteIdx, UIPositionManager.Mailbox_GiftSpriteCenter.OnScreenPosition + offset.ToPoint());
            if (LootManager.FullItemLookup[gift.gift.UID].HasStarRating())
            {
                UI_Helpers.DrawStarRating(game, gift.gift.StarRating, UIPositionManager.Mailbox_GiftRating.OnScreenPosition + offset.ToPoint());
            }
            if (gift.gift.Count != 1)
            {
                game.DrawStyledString("x" + gift.gift.Count, UIPositionManager.Mailbox_GiftCount.OnScreenPosition.ToVector2() + offset, TextStyleEnum.STANDARD, TextAlignment.LEFT);
            }
        }

        /// <summary>
        /// Shows one archived letter in full. The delete hint is drawn only for mails that can be
        /// discarded. mouseOverDelete is cleared first so a value left from an earlier mail cannot
        /// arm a discard for one that does not allow it.
        /// </summary>
        private void DrawArchiveMailDetails(BaseGame game)
        {
            int textHeight = CurrentMailList[currentMailIndex].GetTextHeight(GlobalFonts.GUIFont, MAIL_TEXT_WIDTH);
            if (CurrentMailList[currentMailIndex].Topic != MailType.Developer)
            {
                DrawLetter(game, textHeight, 140 + MailTextYoffset, 720);
                mouseOverDelete = false;
                if (CurrentMailList[currentMailIndex].CanDiscard())
                {
                    mouseOverDelete = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.MailBox_Delete, MappingLookup.UI_ALT);
                }
            }
            else
            {
                DrawDeveloperMail(game);
            }
            DrawMailCount(game);
            mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.MailBox_Read, MappingLookup.UI_ACCEPT);
            DrawMailText(game, 160 + MailTextYoffset, textHeight + 10, CurrentMailList[currentMailIndex]);
            DrawMailArrows(game);
            DrawConfirm(game);
            DrawMailControls(game);
        }

        /// <summary>
        /// Draws the selected new letter, with the opening animation while it is unopened or still
        /// animating, or the full readable letter otherwise. Developer mails skip the animation
        /// entirely.
        /// </summary>
        private void DrawNewMail(BaseGame game)
        {
            int textHeight = CurrentMailList[currentMailIndex].GetTextHeight(GlobalFonts.GUIFont, MAIL_TEXT_WIDTH);
            if (CurrentMailList.Count == 0 && archiveMails.Count > 0)
            {
                UI_Helpers.DrawCenteredMiniBox(game, "No new mails, check Archive", BaseGame.GameWindowRect.Center);
            }

            if (!HasOpenedMail() || !CurrentMailList[currentMailIndex].Opened)
            {
                if (CurrentMailList[currentMailIndex].Topic != MailType.Developer)
                {
                    // The envelope moves down 12 pixels per step after step 56, so at
                    // openmailcounter 60 it is drawn 48 pixels lower.
                    int offsetmove = openmailcounter > 56 ? (openmailcounter - 56) * 12 : 0;
                    UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6591, BaseGame.GameWindowRect.Center + new Point(0, offsetmove));
                    // The counter is divided into steps of 8, capped at 7: 0 to 7 gives 0, 40
                    // gives 5, and 56 or more gives 7. The step is added to sprite 6593, so eight
                    // consecutive sprite ids are used.
                    int openintprog = Math.Min(7, openmailcounter / 8);
                    // Below step 5 (counter under 40) the letter is drawn first and sprite 6592
                    // after it, so the sprite covers it. From step 5 onward, sprite 6592 is drawn
                    // after the letter, and all three layers move down together by offsetmove.
                    if (openintprog < 5)
                    {
                        if (openmailcounter > 0)
                        {
                            DrawLetter(game, textHeight, 166, 350);
                            DrawMailText(game, 188, 350, CurrentMailList[currentMailIndex]);
                        }
                        UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6592, BaseGame.GameWindowRect.Center);
                        UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6593 + openintprog, BaseGame.GameWindowRect.Center + new Point(0, -190));
                    }
                    else
                    {
                        UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6593 + openintprog, BaseGame.GameWindowRect.Center + new Point(0, -190 + offsetmove));
                        // The letter's top moves up 4 pixels per step, to 140 at step 7, while its
                        // size limit grows with offsetmove.
                        DrawLetter(game, textHeight, 168 - openintprog * 4, 350 + offsetmove);
                        DrawMailText(game, 188 - openintprog * 4, 350 + offsetmove, CurrentMailList[currentMailIndex]);
                        UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6592, BaseGame.GameWindowRect.Center + new Point(0, offsetmove));
                    }
                    DrawMailCount(game);
                    UI_Helpers.DrawCenteredMiniBox(game, CurrentMailList[currentMailIndex].Title, UIPositionManager.MailBox_ToOpenTitle.OnScreenPosition, true);
                    mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.MailBox_Read, MappingLookup.UI_ACCEPT);
                    DrawMailArrows(game);
                    DrawMailControls(game);
                    return;
                }
            }
            if (CurrentMailList[currentMailIndex].Topic == MailType.Developer)
            {
                DrawDeveloperMail(game);
            }
            else if (CurrentMailList[currentMailIndex].Opened)
            {
                DrawLetter(game, textHeight, 140 + MailTextYoffset, 720);
            }
            DrawMailCount(game);
            DrawMailText(game, 160 + MailTextYoffset, textHeight + 10, CurrentMailList[currentMailIndex]);
            DrawMailArrows(game);
            DrawConfirm(game);
            DrawMailControls(game);
        }

        /// <summary>
        /// Draws a stack of paper boxes, offset 4 pixels per position away from the selection, with
        /// the selected one on top. With index 2 of 5, mails 0 and 1 sit 8 and 4 pixels to the
        /// right, mails 4 and 3 sit 8 and 4 pixels to the left, and the title is drawn on the front
        /// box.
        /// </summary>
        private void DrawDeveloperMail(BaseGame game)
        {
            UI_TileBox box;
            for (int i = 0; i < currentMailIndex; i++)
            {
                box = new UI_TileBox(new Rectangle(ui_area.Location + new Point((currentMailIndex - i) * 4, 0), ui_area.Size), GameStatePlayGame.PaperTileBoxSource);
                box.Draw(game);
            }
            for (int i = CurrentMailList.Count - 1; i > currentMailIndex; i--)
            {
                box = new UI_TileBox(new Rectangle(ui_area.Location + new Point((currentMailIndex - i) * 4, 0), ui_area.Size), GameStatePlayGame.PaperTileBoxSource);
                box.Draw(game);
            }
            box = new UI_TileBox(ui_area, GameStatePlayGame.PaperTileBoxSource);
            box.Draw(game);

            game.DrawStyledString(CurrentMailList[currentMailIndex].Title,
                                  new Vector2(ui_area.X + UI_TileBox.HEADER_OFFSET, ui_area.Y + 20), TextStyleEnum.HEADING, TextAlignment.RIGHT, GlobalFonts.HeadingsFont);
        }

        /// <summary>
        /// Draws the archive as a scrolling list of titles, highlighting the selected row and
        /// recording which row the mouse is over.
        /// </summary>
        private void DrawArchiveMailList(BaseGame game)
        {
            int mailStart = 0;
            // For example, a window 720 pixels high with headings starting at y 120 and rows 40
            // pixels high fits (720 - 120) / 40 = 15 rows.
            int num_mails_shown = (BaseGame.GameWindowHeight - UIPositionManager.MailBox_ArchiveHeadings.OnScreenPosition.Y) / UIPositionManager.MailBox_ArchiveHeadings.OnScreenRect.Height;
            if (CurrentMailList.Count >= num_mails_shown)
            {
                // Keeps the selection on the last visible row once it goes past the first
                // screenful. With 20 mails, 15 rows and index 17, the start is Clamp(17 - 14, 0,
                // 5) = 3, so rows 3 to 17 are shown.
                mailStart = MathHelper.Clamp(currentMailIndex - (num_mails_shown - 1), 0, CurrentMailList.Count - num_mails_shown);
            }

            int posY = UIPositionManager.MailBox_ArchiveHeadings.OnScreenRect.Y;
            for (int i = mailStart; i < CurrentMailList.Count; i++)
            {
                if (i == currentMailIndex)
                {
                    if (UI_Helpers.DrawHighlightedHeading(game, CurrentMailList[i].Title, new Point(UIPositionManager.MailBox_ArchiveHeadings.OnScreenRect.X, posY)).Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        mouseoverIndex = i;
                    }
                }
                else if (UI_Helpers.DrawHeadingIsMouseOver(game, CurrentMailList[i].Title, new Point(UIPositionManager.MailBox_ArchiveHeadings.OnScreenRect.X, posY)))
                {
                    mouseoverIndex = i;
                }
                posY += UIPositionManager.MailBox_ArchiveHeadings.OnScreenRect.Height;
                // Drawing stops before the bottom 20 pixels of the window even if the computed row
                // count would allow more.
                if (posY >= BaseGame.GameWindowHeight - 20)
                {
                    break;
                }
            }
            if (CurrentMailList.Count > 0)
            {
                mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.MailBox_Read, MappingLookup.UI_ACCEPT);
            }
            else
            {
                UI_Helpers.DrawCenteredMiniBox(game, "No archive mails to read", BaseGame.GameWindowRect.Center);
            }

            // The scrollbar marker appears only when the list is longer than the space below y
            // 134. Its position is computed left to right in integers: in a 720 pixel window with
            // 20 mails and index 10, it is 80 + 10 * 586 / 21 = 80 + 279 = 359.
            if (CurrentMailList.Count > (BaseGame.GameWindowHeight - 134) / UIPositionManager.MailBox_ArchiveHeadings.OnScreenRect.Height)
            {
                UI_Helpers.DrawSprite(game, UI_Helpers.SCROLLBAR_SPRITE, new Point(20, 80 + currentMailIndex * (BaseGame.GameWindowHeight - 134) / (CurrentMailList.Count + 1)));
            }

            DrawMailControls(game);
        }

        /// <summary>
        /// Draws the New and Archive tabs with the mail counts, storing their rectangles for
        /// Update. The sprite pair is swapped depending on which tab is active. A hover sprite is
        /// drawn over a tab only when input last came from the mouse; controller input gets the LB
        /// and RB hints instead.
        /// </summary>
        private void DrawMailControls(BaseGame game)
        {
            int spriteNewHeader = 7616;
            int spriteArchiveHeader = 7625;
            int spriteMouseOverHeader = 7634;
            if (currentScreen == MailboxScreen.NEW_MAIL)
            {
                newHeading = UI_Helpers.DrawBoxCommon(game, string.Format("New ({0})", newMails.Count), UIPositionManager.MailBoxNewHeader.OnScreenPosition, spriteArchiveHeader, new Point(-19, 20));
                archiveHeading = UI_Helpers.DrawBoxCommon(game, string.Format("Archive ({0})", archiveMails.Count), UIPositionManager.MailBoxArchiveHeader.OnScreenPosition, spriteNewHeader + 6, new Point(-19, 20));
            }
            else
            {
                newHeading = UI_Helpers.DrawBoxCommon(game, string.Format("New ({0})", newMails.Count), UIPositionManager.MailBoxNewHeader.OnScreenPosition, spriteNewHeader, new Point(-19, 20));
                archiveHeading = UI_Helpers.DrawBoxCommon(game, string.Format("Archive ({0})", archiveMails.Count), UIPositionManager.MailBoxArchiveHeader.OnScreenPosition, spriteArchiveHeader + 6, new Point(-19, 20));
            }
            if (newHeading.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
            {
                UI_Helpers.DrawBoxCommon(game, string.Format("New ({0})", newMails.Count), UIPositionManager.MailBoxNewHeader.OnScreenPosition, spriteMouseOverHeader, new Point(-19, 20));
            }
            if (archiveHeading.Intersects(BaseGame.mouseInput.MousePosition) && !BaseGame.LastUsedController)
            {
                UI_Helpers.DrawBoxCommon(game, string.Format("Archive ({0})", archiveMails.Count), UIPositionManager.MailBoxArchiveHeader.OnScreenPosition, spriteMouseOverHeader + 6, new Point(-19, 20));
            }

            if (BaseGame.LastUsedController)
            {
                UIPositionManager.Mailbox_LB.Draw(game);
                UIPositionManager.Mailbox_LBText.Draw(game);
                UIPositionManager.Mailbox_RB.Draw(game);
                UIPositionManager.Mailbox_RBText.Draw(game);
            }

            // The close hint, and with it mouseOverExit, is not updated during the gift reveal.
            if (currentScreen != MailboxScreen.NEW_MAIL_GIFT)
            {
                mouseOverExit = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.MailBox_Close, MappingLookup.UI_CANCEL);
            }
        }

        /// <summary>
        /// Draws the paper behind the text. Tall text gets a tiled box 758 pixels wide whose height
        /// is the smaller of maxmailheight and textheight + 40, with a down marker while more text
        /// lies below and an up marker once scrolled. Short text gets a fixed stretched sprite. A
        /// linked gift is drawn here except on the gift screen and in the AnyKeyDismissRead player
        /// mode.
        /// </summary>
        private void DrawLetter(BaseGame game, int textheight, int ystartpos, int maxmailheight)
        {
            if (textheight > SCROLLING_MAIL_HEIGHT)
            {
                UI_TileBox box = new UI_TileBox(new Rectangle(256, ystartpos, 758, Math.Min(maxmailheight, textheight + 40)), GameStatePlayGame.PaperTileBoxSource);
                box.Draw(game);
                if (MailTextYoffset > -(textheight - SCROLLING_MAIL_HEIGHT))
                {
                    UI_Helpers.DrawSprite(game, 7902, new Point(600, 600));
                }
                if (MailTextYoffset < 0)
                {
                    UI_Helpers.DrawSprite(game, 7901, new Point(600, 110));
                }
            }
            else
            {
                UI_Helpers.DrawStretchedElement(game, 6601, new Point(400, ystartpos), 478);
            }
            if (currentScreen != MailboxScreen.NEW_MAIL_GIFT)
            {
                Mail shownMail = singlemail != null ? singlemail : CurrentMailList[currentMailIndex];
                if (shownMail.LinkedMail is GiftMail && !GameStatePlayGame.player.IsPlayerMode(PlayerMode.AnyKeyDismissRead))
                {
                    DrawGift(game, (GiftMail)shownMail.LinkedMail);
                }
            }
        }

        /// <summary>
        /// Counts from the end, so the first mail reads "N of N" and the last reads "1 of N". With
        /// 5 mails, index 0 shows "5 of 5" and index 4 shows "1 of 5".
        /// </summary>
        private void DrawMailCount(BaseGame game)
        {
            game.DrawStyledString((CurrentMailList.Count - currentMailIndex) + " of " + CurrentMailList.Count,
                                  new Vector2(ui_area.Right - 10, ui_area.Y + 20), TextStyleEnum.HEADING, TextAlignment.CENTER_X, GlobalFonts.HeadingsFont);
        }

        /// <summary>
        /// Draws paragraphs top to bottom, 30 pixels apart, and stops at the first one whose bottom
        /// plus 30 would reach the limit. The limit is derived from the start position, so
        /// scrolling moves the text instead of cutting it off. Developer mails ignore ypos and wrap
        /// to the mailbox rectangle instead.
        /// </summary>
        private void DrawMailText(BaseGame game, int ypos, int maxtextheight, Mail mail)
        {
            int ymoving = mail.Topic != MailType.Developer ? ypos : ui_area.Y + 60;
            int ymaxheight = mail.Topic == MailType.Developer ? ui_area.Bottom : ymoving + maxtextheight + 40;
            for (int i = 0; i < mail.Paragraphs.Count; i++)
            {
                Vector2 singlecursor = new Vector2();
                string paragraph = BaseGame.WrapTextAndGetCursorPos(GlobalFonts.GUIFont, mail.Paragraphs[i], 
                                    mail.Topic != MailType.Developer ? MAIL_TEXT_WIDTH : ui_area.Width - 60, out singlecursor);
                if (ymoving + singlecursor.Y + 30 >= ymaxheight)
                {
                    break;
                }
                game.DrawStyledString(paragraph, new Vector2(mail.Topic != MailType.Developer ? 300 : ui_area.X + 40, ymoving), TextStyleEnum.MAIN_BODY, TextAlignment.RIGHT);
                ymoving += (int)singlecursor.Y + 30;
            }
            // Redraws the closed gift box over the text so the text does not cover it before the
            // reveal starts.
            if (currentScreen == MailboxScreen.NEW_MAIL_GIFT && giftCounter == 0)
            {
                UI_Helpers.DrawExpandedSprite(game, 47349, UIPositionManager.Mailbox_GiftBox.OnScreenPosition, Color.White);
            }
        }

        /// <summary>
        /// The right arrow appears when there is a lower index and triggers PressUp; the left arrow
        /// appears when there is a higher index and triggers PressDown. Unopened letters place the
        /// arrows elsewhere.
        /// </summary>
        private void DrawMailArrows(BaseGame game)
        {
            if (CurrentMailList.Count > 1)
            {
                mouseOverNext = false;
                mouseOverPrevious = false;
                if (currentMailIndex > 0)
                {
                    mouseOverNext = UI_Helpers.DrawSpriteIsMouseOver(game, 6557, CurrentMailList[currentMailIndex].Opened || CurrentMailList[currentMailIndex].Topic == MailType.Developer ?
                                                                                                                                       UIPositionManager.MailBox_RightArrow.OnScreenPosition : UIPositionManager.MailBox_UnopenedRightArrow.OnScreenPosition);
                }
                if (currentMailIndex < CurrentMailList.Count - 1)
                {
                    mouseOverPrevious = UI_Helpers.DrawSpriteIsMouseOver(game, 6556, CurrentMailList[currentMailIndex].Opened || CurrentMailList[currentMailIndex].Topic == MailType.Developer ?
                                                                                                                                       UIPositionManager.MailBox_LeftArrow.OnScreenPosition : UIPositionManager.MailBox_UnopenedLeftArrow.OnScreenPosition);
                }
            }
        }

        /// <summary>
        /// Label for the accept hint on each screen. Accept in details goes back to the list, hence
        /// "Hide".
        /// </summary>
        private string GetTextForInteractOption()
        {
            if (currentScreen == MailboxScreen.NEW_MAIL)
            {
                return "Open";
            }
            else if (currentScreen == MailboxScreen.ARCHIVE_MAIL_DETAILS)
            {
                return "Hide"; // go back to main screen because my grammar's all over the shop in this game
            }
            return "Read";
        }

        /// <summary>
        /// Reflects the lists built by the last LoadMails, so letters opened since then still count
        /// until the next rebuild.
        /// </summary>
        internal bool HasNewMailsToRead()
        {
            return newMails.Count > 0;
        }

        internal static void AddOpenedInfoMail(Mail mail)
        {
            AddOpenedMail(mail.UID);
        }

        /// <summary>
        /// Every letter marked opened goes through here, so the save record and the OnLetterRead
        /// behaviour event always happen together.
        /// </summary>
        internal static void AddOpenedMail(int uid)
        {
            GameStatePlayGame.saveData.PlayerData.MailsOpened.Add(uid);
            BehaviourTreeManager.TriggerEvent(AIEventType.OnLetterRead, uid);
        }
    }
}
