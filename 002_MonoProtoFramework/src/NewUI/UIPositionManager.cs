/*
 * Keeps one static registry of named screen places, keyed by name, in step with a JSON file of
 * saved positions. When the type first initializes, the file is read once into savedPositions;
 * then each static property at the bottom builds its setting through Register. Register files the
 * setting in all and copies any saved anchor, offset and rectangle size onto it. AnchorPoint turns
 * an anchor into a point of the layout area, which is the window or a centred 4:3 strip of it
 * depending on CurrentRatio. While the editor runs, EditUpdate moves the setting under the mouse;
 * on release it saves every registered setting and raises MadeUIPositionEdit, and EditDrawOverlay
 * outlines them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace MonoProtoFramework.GUI
{
    /// <summary>
    /// The named screen places of the older screens. Each starts at the middle of the window;
    /// UIPositions.json (in the working folder) moves them, and with the position editor on
    /// (EditUpdate, EditDrawOverlay) they can be dragged with the mouse and are saved back there.
    /// </summary>
    public static class UIPositionManager
    {
        /// <summary>
        /// A relative path, so File.Exists, ReadAllText and WriteAllText all resolve it against the
        /// process's current working directory rather than the folder of the executable.
        /// </summary>
        const string FileName = "UIPositions.json";

        /// <summary>
        /// Holds every setting created through Register, keyed by name with the default
        /// case-sensitive string comparer, so a Mailbox_ name and a MailBox_ name are separate
        /// keys. Save, EditUpdate and EditDrawOverlay walk only this dictionary. It has to exist
        /// before the property initializers at the bottom call Register, which the top-to-bottom
        /// order of static initializers provides.
        /// </summary>
        static readonly Dictionary<string, UIElementSetting> all = new Dictionary<string, UIElementSetting>();
        /// <summary>
        /// Filled once during type initialization, before any property registers, because static
        /// field and auto-property initializers run in the order they are written. Entries stay
        /// here after they are applied. An entry whose name no property registers is never applied,
        /// and it disappears from the file at the next Save.
        /// </summary>
        static readonly Dictionary<string, Saved> savedPositions = Load();

        /// <summary>Called after the editor moved a place.</summary>
        public static Action MadeUIPositionEdit;
        /// <summary>
        /// Starts at 16:9. Only ChangeRatio changes it, and LayoutArea reads it again on every
        /// call.
        /// </summary>
        public static Ratio CurrentRatio { get; private set; } = Ratio.R16_9;

        /// <summary>
        /// The setting being dragged, or null when no drag is running. The editor changes this
        /// object's Offset directly, so anything that reads the same property sees the move on its
        /// next read.
        /// </summary>
        static UIElementSetting dragged;
        /// <summary>
        /// The mouse position and the setting's Offset, both captured on the press frame. Each drag
        /// frame recomputes the offset from these two values, so the place follows the total mouse
        /// movement instead of adding up per-frame steps.
        /// </summary>
        static Point dragStart, dragOffset;

        /// <summary>
        /// The shape of one entry in UIPositions.json. Json.NET reads and writes its public fields
        /// by name, and a field missing from the file keeps its default of 0 or the enum's zero
        /// value.
        /// </summary>
        class Saved
        {
            /// <summary>
            /// Copied straight from and back to setting.Anchor by Apply and Save.
            /// </summary>
            public UIAnchor Anchor;
            /// <summary>
            /// X and Y mirror setting.Offset. Width and Height hold a rectangle setting's Size and
            /// are written as 0 for every other kind of setting, which Apply then treats as no
            /// size.
            /// </summary>
            public int X, Y, Width, Height;
        }

        /// <summary>
        /// Files a newly built setting under its name and, when the file held an entry of that
        /// name, overwrites the constructor's values with the saved ones before the property hands
        /// the setting out. Names must be unique across all three groups below, because one
        /// dictionary and one JSON object hold them all.
        /// </summary>
        static T Register<T>(T setting) where T : UIElementSetting
        {
            // A second setting with the same name replaces the first here, so only the later
            // object is saved, picked up by the editor and outlined.
            all[setting.Name] = setting;
            Saved saved;
            // The null test keeps registration working if savedPositions is not set yet or the
            // file deserialized to null. In that case the setting simply keeps its constructor
            // values.
            if (savedPositions != null && savedPositions.TryGetValue(setting.Name, out saved)) Apply(setting, saved);
            // Returns the argument typed as T, so RectangleSetting and ControlHint hand back their
            // own derived types without a cast.
            return setting;
        }

        /// <summary>
        /// There is one thin factory for each kind of setting. The kind matters because Apply and
        /// Save both test for UIElementRectangleSetting to decide whether a size is restored and
        /// written.
        /// </summary>
        static UIElementSetting Setting(string name) { return Register(new UIElementSetting(name)); }
        static UIElementRectangleSetting RectangleSetting(string name) { return Register(new UIElementRectangleSetting(name)); }
        /// <summary>
        /// Whether a control hint's size is kept depends only on whether UIElementControlHint is a
        /// UIElementRectangleSetting, which the as casts in Apply and Save check at run time.
        /// </summary>
        static UIElementControlHint ControlHint(string name) { return Register(new UIElementControlHint(name)); }

        /// <summary>
        /// Returns the saved entries, or an empty dictionary when the file is missing or cannot be
        /// read or parsed. Every exception is caught, so a bad file cannot make the type's
        /// initialization fail; it only produces a banner.
        /// </summary>
        static Dictionary<string, Saved> Load()
        {
            try
            {
                // A missing file is handled as an ordinary case and produces no banner. Only an
                // exception from reading or parsing does.
                if (File.Exists(FileName)) return JsonConvert.DeserializeObject<Dictionary<string, Saved>>(File.ReadAllText(FileName));
            }
            catch (Exception e)
            {
                // The message is shown in the game instead of being rethrown. Control then falls
                // through to the empty result, so every setting keeps its constructor values.
                BaseGame.AddBanner("UI positions not loaded: " + e.Message);
            }
            // Reached both when the file is absent and after a failed read or parse.
            return new Dictionary<string, Saved>();
        }

        /// <summary>
        /// Copies one saved entry onto a setting. Anchor and offset are always taken from the file,
        /// even when they are zero.
        /// </summary>
        static void Apply(UIElementSetting setting, Saved saved)
        {
            // Overwrites whatever the constructor set. A saved entry therefore always wins over
            // the default anchor.
            setting.Anchor = saved.Anchor;
            // The saved X and Y become the offset as a single Point.
            setting.Offset = new Point(saved.X, saved.Y);
            // The as cast yields null for any setting that is not a UIElementRectangleSetting, and
            // such a setting never has its size touched.
            UIElementRectangleSetting rect = setting as UIElementRectangleSetting;
            // Size is restored only for rectangle settings, and only when both saved sizes are
            // positive. An entry written for a plain setting, with Width and Height 0, therefore
            // leaves a rectangle's default size alone. Example: a saved 120 by 0 keeps the
            // default; a saved 120 by 40 sets Size to (120, 40).
            if (rect != null && saved.Width > 0 && saved.Height > 0) rect.Size = new Point(saved.Width, saved.Height);
        }

        /// <summary>Writes every place to UIPositions.json.</summary>
        public static void Save()
        {
            // Builds the whole file afresh from all, so the written file holds exactly the
            // registered names. Entries read at start-up for names nobody registered are lost on
            // the first save.
            Dictionary<string, Saved> data = new Dictionary<string, Saved>();
            // Each registered setting becomes one entry, keyed by the same name that Register
            // used.
            foreach (UIElementSetting setting in all.Values)
            {
                UIElementRectangleSetting rect = setting as UIElementRectangleSetting;
                // Settings that are not rectangles are written with Width and Height 0, which
                // Apply later ignores, so saving and reloading never gives them a size.
                data[setting.Name] = new Saved { Anchor = setting.Anchor, X = setting.Offset.X, Y = setting.Offset.Y, Width = rect != null ? rect.Size.X : 0, Height = rect != null ? rect.Size.Y : 0 };
            }
            // The whole file is replaced on every call, written with indentation so it stays
            // readable by hand.
            File.WriteAllText(FileName, JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        /// <summary>The area the places are laid out in: the window, narrowed to 4:3 when that ratio is chosen.</summary>
        static Rectangle LayoutArea
        {
            get
            {
                // Built from the current window size on every call, so anchor points follow a
                // window resize without any notification.
                Rectangle window = new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight);
                // Only the 4:3 choice narrows the area. Every other ratio, 16:9 included, uses the
                // whole window.
                if (CurrentRatio == Ratio.R4_3)
                {
                    // The width is the lesser of the window width and height*4/3. The
                    // multiplication happens before the division, so integer division loses at
                    // most one pixel. Example: a 1080-pixel-high window gives 4320/3 = 1440.
                    int width = Math.Min(window.Width, window.Height * 4 / 3);
                    // The strip is centred with full height. Example: 1920 by 1080 gives X = (1920
                    // - 1440)/2 = 240, so the area is (240, 0, 1440, 1080). A window already
                    // narrower than 4:3 keeps its full width at X 0.
                    window = new Rectangle((window.Width - width) / 2, 0, width, window.Height);
                }
                // For 16:9 this is simply (0, 0, window width, window height).
                return window;
            }
        }

        /// <summary>
        /// Only stores the ratio; nothing is moved or saved here. The new area takes effect the
        /// next time AnchorPoint reads LayoutArea.
        /// </summary>
        public static void ChangeRatio(Ratio ratio) { CurrentRatio = ratio; }

        /// <summary>The window point an anchor stands for.</summary>
        public static Point AnchorPoint(UIAnchor anchor)
        {
            // The area is read fresh here, so the point reflects the current window size and
            // ratio.
            Rectangle area = LayoutArea;
            // The anchor's integer value is read as a three-by-three grid: the value mod 3 picks
            // the column and the value divided by 3 picks the row. Example: value 5 gives column 2
            // and row 1; value 0 gives column 0 and row 0.
            int column = (int)anchor % 3, row = (int)anchor / 3;
            // Column and row 0, 1 and 2 map to the start, middle and end of the area. Example at
            // 16:9 in 1920 by 1080: value 5 gives (1920*2/2, 1080*1/2) = (1920, 540), and value 4
            // gives the centre (960, 540). In the 4:3 strip, value 0 gives (240, 0).
            return new Point(area.X + area.Width * column / 2, area.Y + area.Height * row / 2);
        }

        /// <summary>Position editor: drags the place under the mouse; the change is saved when let go.</summary>
        public static void EditUpdate()
        {
            // Reads the shared mouse state that BaseGame exposes. This method does nothing else
            // with input.
            MouseInput mouse = BaseGame.mouseInput;
            // Without mouse input there is nothing to drag. A drag already running is neither
            // ended nor saved on such a frame.
            if (mouse == null) return;
            // Only the location of the mouse rectangle is used as the pointer.
            Point at = mouse.MousePosition.Location;
            // A new drag starts only on the frame the button goes down, and only while no drag is
            // running.
            if (dragged == null && mouse.MouseLeftButtonJustPressed)
            {
                // The loop does not stop at the first hit. Where places overlap, the last one in
                // the dictionary's enumeration order is the one picked up, and the press position
                // and its current offset are captured for it.
                foreach (UIElementSetting setting in all.Values)
                    if (setting.Bounds.Contains(at)) { dragged = setting; dragStart = at; dragOffset = setting.Offset; }
            }
            // A click on empty space leaves dragged null and ends the frame here.
            if (dragged == null) return;
            // Holding the button keeps the drag alive on every frame until the button is released.
            if (mouse.mouseLeftPressed)
            {
                // The offset is the press-time offset plus the mouse's total movement since the
                // press. Example: Offset (10, 20), pressed at (100, 100), mouse now at (130, 90)
                // gives (10 + 130 - 100, 20 + 90 - 100) = (40, 10).
                dragged.Offset = dragOffset + at - dragStart;
                // Returning here keeps the save below for the release frame only, so the file is
                // not rewritten on every frame of a drag.
                return;
            }
            // Any release after a pick-up reaches this point, even when the place was not moved,
            // so a plain click on a place also rewrites the file. dragged is cleared first so the
            // overlay stops highlighting it.
            dragged = null;
            // Writes every registered setting, not only the one just moved.
            Save();
            // Fires after Save, so listeners run with the file already written. The
            // null-conditional call makes having no listener harmless.
            MadeUIPositionEdit?.Invoke();
        }

        /// <summary>Outlines every place with its name, for the position editor.</summary>
        public static void EditDrawOverlay(BaseGame game)
        {
            // Walks every registered setting on each call. Later ones in enumeration order draw
            // over earlier ones where they overlap.
            foreach (UIElementSetting setting in all.Values)
            {
                Rectangle bounds = setting.Bounds;
                // The dragged place gets a solid yellow outline; all others get magenta scaled by
                // 0.6, which makes them fainter. Every outline is one pixel wide.
                game.DrawRectOutline(setting == dragged ? Color.Yellow : Color.Magenta * 0.6f, bounds, 1);
                // The name, which is also its key in UIPositions.json, is drawn at the top-left
                // corner of its bounds so overlapping places can be told apart.
                game.DrawSmallString(setting.Name, bounds.Location.ToVector2(), Color.White);
            }
        }

        // Positions
        public static UIElementSetting PetWhistlePic { get; } = Setting("PetWhistlePic");
        /// <summary>
        /// Each property here is set once during type initialization, in the order written, by
        /// Setting, which constructs the setting, registers it and applies any saved position.
        /// Every later read returns that same object. The string is both the registry key and the
        /// JSON key, so changing it leaves the old saved entry unused and the place at its
        /// constructor values.
        /// </summary>
        public static UIElementSetting PetWhistleNameText { get; } = Setting("PetWhistleNameText");
        public static UIElementSetting PetWhistleStatusText { get; } = Setting("PetWhistleStatusText");
        public static UIElementSetting PetWhistleUpArrow { get; } = Setting("PetWhistleUpArrow");
        public static UIElementSetting PetWhistleDownArrow { get; } = Setting("PetWhistleDownArrow");
        /// <summary>
        /// Like every entry in this group it is a plain UIElementSetting, so only its anchor and
        /// offset survive a save; its size is written as 0.
        /// </summary>
        public static UIElementSetting Wheel_Control { get; } = Setting("Wheel_Control");
        public static UIElementSetting FlourMillSprite { get; } = Setting("FlourMillSprite");
        public static UIElementSetting FlourMillWheat { get; } = Setting("FlourMillWheat");
        public static UIElementSetting FlourMillResult { get; } = Setting("FlourMillResult");
        public static UIElementSetting FlourMillCI { get; } = Setting("FlourMillCI");
        public static UIElementSetting Cooking_IconLevel { get; } = Setting("Cooking_IconLevel");
        public static UIElementSetting NewItemPopup { get; } = Setting("NewItemPopup");
        public static UIElementSetting NewItemTitle { get; } = Setting("NewItemTitle");
        public static UIElementSetting Sack_Title { get; } = Setting("Sack_Title");
        public static UIElementSetting Sack_Sprite { get; } = Setting("Sack_Sprite");
        public static UIElementSetting Sack_Rating { get; } = Setting("Sack_Rating");
        public static UIElementSetting Ledger_BookLeft { get; } = Setting("Ledger_BookLeft");
        public static UIElementSetting Ledger_BookRight { get; } = Setting("Ledger_BookRight");
        public static UIElementSetting Ledger_HireWorkerUp { get; } = Setting("Ledger_HireWorkerUp");
        public static UIElementSetting Ledger_HireWorkerDown { get; } = Setting("Ledger_HireWorkerDown");
        public static UIElementSetting Ledger_UpArrow { get; } = Setting("Ledger_UpArrow");
        public static UIElementSetting Ledger_DownArrow { get; } = Setting("Ledger_DownArrow");
        public static UIElementSetting Ledger_ReputationHeader { get; } = Setting("Ledger_ReputationHeader");
        public static UIElementSetting Ledger_QuillHeader { get; } = Setting("Ledger_QuillHeader");
        public static UIElementSetting Ledger_StaffColumn { get; } = Setting("Ledger_StaffColumn");
        public static UIElementSetting Ledger_HoursColumn { get; } = Setting("Ledger_HoursColumn");
        public static UIElementSetting Ledger_BControl { get; } = Setting("Ledger_BControl");
        public static UIElementSetting Ledger_SelectedStockNoOrder { get; } = Setting("Ledger_SelectedStockNoOrder");
        public static UIElementSetting Ledger_SelectedStockOrderStar { get; } = Setting("Ledger_SelectedStockOrderStar");
        public static UIElementSetting Ledger_SelectedStockOrderAmount { get; } = Setting("Ledger_SelectedStockOrderAmount");
        public static UIElementSetting Ledger_SelectedStockOrderAvailable { get; } = Setting("Ledger_SelectedStockOrderAvailable");
        public static UIElementSetting Ledger_SelectedStockOrderCost { get; } = Setting("Ledger_SelectedStockOrderCost");
        public static UIElementSetting Ledger_SelectedStockOrderDelivery { get; } = Setting("Ledger_SelectedStockOrderDelivery");
        public static UIElementSetting Ledger_SelectedStockOrderRepNeeded { get; } = Setting("Ledger_SelectedStockOrderRepNeeded");
        public static UIElementSetting Ledger_SelectedStockIcon { get; } = Setting("Ledger_SelectedStockIcon");
        public static UIElementSetting Ledger_SelectedStockName { get; } = Setting("Ledger_SelectedStockName");
        public static UIElementSetting Ledger_SelectedStockQuality { get; } = Setting("Ledger_SelectedStockQuality");
        public static UIElementSetting Ledger_SelectedStockAmount { get; } = Setting("Ledger_SelectedStockAmount");
        public static UIElementSetting Ledger_SelectedStockInv { get; } = Setting("Ledger_SelectedStockInv");
        public static UIElementSetting Ledger_SelectedStockRestock { get; } = Setting("Ledger_SelectedStockRestock");
        public static UIElementSetting Ledger_AlreadyUsedWorker { get; } = Setting("Ledger_AlreadyUsedWorker");
        public static UIElementSetting Ledger_SelectedWorkerPortrait { get; } = Setting("Ledger_SelectedWorkerPortrait");
        public static UIElementSetting Ledger_SelectedWorkerName { get; } = Setting("Ledger_SelectedWorkerName");
        public static UIElementSetting Ledger_SelectedWorkerStaminaBar { get; } = Setting("Ledger_SelectedWorkerStaminaBar");
        public static UIElementSetting Ledger_SelectedWorkerXPBar { get; } = Setting("Ledger_SelectedWorkerXPBar");
        public static UIElementSetting Ledger_SelectedWorkerStamina { get; } = Setting("Ledger_SelectedWorkerStamina");
        public static UIElementSetting Ledger_SelectedWorkerXP { get; } = Setting("Ledger_SelectedWorkerXP");
        public static UIElementSetting Ledger_SelectedWorkerStatColumn1 { get; } = Setting("Ledger_SelectedWorkerStatColumn1");
        public static UIElementSetting Ledger_SelectedWorkerStatColumn2 { get; } = Setting("Ledger_SelectedWorkerStatColumn2");
        /// <summary>
        /// Registered the same way as its neighbours, so it holds only an anchor and offset in the
        /// file; the word Position in its name adds nothing extra.
        /// </summary>
        public static UIElementSetting LedgerMoney_Position { get; } = Setting("LedgerMoney_Position");
        public static UIElementSetting TaxMirror { get; } = Setting("TaxMirror");
        public static UIElementSetting TaxMirrorPlayer { get; } = Setting("TaxMirrorPlayer");
        public static UIElementSetting Planner_SelectedWorkerPortrait { get; } = Setting("Planner_SelectedWorkerPortrait");
        public static UIElementSetting Planner_RightContent { get; } = Setting("Planner_RightContent");
        public static UIElementSetting Planner_SelectedWorkerStatColumn1 { get; } = Setting("Planner_SelectedWorkerStatColumn1");
        public static UIElementSetting Planner_SelectedWorkerStatColumn2 { get; } = Setting("Planner_SelectedWorkerStatColumn2");
        public static UIElementSetting GatheringEquipmentHeader { get; } = Setting("GatheringEquipmentHeader");
        public static UIElementSetting GatheringSlotStart { get; } = Setting("GatheringSlotStart");
        public static UIElementSetting GatheringLocationHeader { get; } = Setting("GatheringLocationHeader");
        public static UIElementSetting Gathering_RightArrow { get; } = Setting("Gathering_RightArrow");
        public static UIElementSetting Gathering_LeftArrow { get; } = Setting("Gathering_LeftArrow");
        public static UIElementSetting Gathering_DifficultyRating { get; } = Setting("Gathering_DifficultyRating");
        public static UIElementSetting GatheringProgressHeader { get; } = Setting("GatheringProgressHeader");
        public static UIElementSetting GatheringStamina { get; } = Setting("GatheringStamina");
        public static UIElementSetting GatheringHealth { get; } = Setting("GatheringHealth");
        public static UIElementSetting GatheringItems { get; } = Setting("GatheringItems");
        public static UIElementSetting Planner_GatherLB { get; } = Setting("Planner_GatherLB");
        public static UIElementSetting Planner_GatherRB { get; } = Setting("Planner_GatherRB");
        public static UIElementSetting GatheringEquipmentName { get; } = Setting("GatheringEquipmentName");
        public static UIElementSetting GatheringEquipmentNameLevel { get; } = Setting("GatheringEquipmentNameLevel");
        public static UIElementSetting Planner_DayText { get; } = Setting("Planner_DayText");
        public static UIElementSetting Planner_RightContentSecondColumn { get; } = Setting("Planner_RightContentSecondColumn");
        public static UIElementSetting BlacksmithStock_Shelf { get; } = Setting("BlacksmithStock_Shelf");
        public static UIElementSetting BlacksmithStock_Orders { get; } = Setting("BlacksmithStock_Orders");
        public static UIElementSetting Oven_Top { get; } = Setting("Oven_Top");
        public static UIElementSetting Oven_Paddle { get; } = Setting("Oven_Paddle");
        public static UIElementSetting Oven_Tray { get; } = Setting("Oven_Tray");
        public static UIElementSetting Oven_HeatLevel { get; } = Setting("Oven_HeatLevel");
        public static UIElementSetting Oven_Bottom { get; } = Setting("Oven_Bottom");
        public static UIElementSetting SellingBox_SellingConfirm { get; } = Setting("SellingBox_SellingConfirm");
        public static UIElementSetting SellingBox_Add1ControlTip { get; } = Setting("SellingBox_Add1ControlTip");
        public static UIElementSetting SellingBox_AddAllControlTip { get; } = Setting("SellingBox_AddAllControlTip");
        public static UIElementSetting Gifting_SellItemName { get; } = Setting("Gifting_SellItemName");
        public static UIElementSetting Gifting_StarRating { get; } = Setting("Gifting_StarRating");
        public static UIElementSetting Gifting_SellItem { get; } = Setting("Gifting_SellItem");
        public static UIElementSetting Gifting_QuantityString { get; } = Setting("Gifting_QuantityString");
        public static UIElementSetting Gifting_PriceString { get; } = Setting("Gifting_PriceString");
        public static UIElementSetting Delivery_SellItemName { get; } = Setting("Delivery_SellItemName");
        public static UIElementSetting Delivery_StarRating { get; } = Setting("Delivery_StarRating");
        public static UIElementSetting Delivery_SellItem { get; } = Setting("Delivery_SellItem");
        public static UIElementSetting Mailbox_GiftBox { get; } = Setting("Mailbox_GiftBox");
        public static UIElementSetting Mailbox_GiftName { get; } = Setting("Mailbox_GiftName");
        public static UIElementSetting Mailbox_GiftSpriteCenter { get; } = Setting("Mailbox_GiftSpriteCenter");
        public static UIElementSetting Mailbox_GiftRating { get; } = Setting("Mailbox_GiftRating");
        public static UIElementSetting Mailbox_GiftCount { get; } = Setting("Mailbox_GiftCount");
        /// <summary>
        /// Key case matters. The Mailbox_ names above and the MailBox_ names here are different
        /// keys, both in all and in the JSON file, so a saved entry must match the case exactly to
        /// be applied.
        /// </summary>
        public static UIElementSetting MailBox_ToOpenTitle { get; } = Setting("MailBox_ToOpenTitle");
        public static UIElementSetting MailBoxNewHeader { get; } = Setting("MailBoxNewHeader");
        public static UIElementSetting MailBoxArchiveHeader { get; } = Setting("MailBoxArchiveHeader");
        public static UIElementSetting Mailbox_LB { get; } = Setting("Mailbox_LB");
        public static UIElementSetting Mailbox_LBText { get; } = Setting("Mailbox_LBText");
        public static UIElementSetting Mailbox_RB { get; } = Setting("Mailbox_RB");
        public static UIElementSetting Mailbox_RBText { get; } = Setting("Mailbox_RBText");
        public static UIElementSetting MailBox_RightArrow { get; } = Setting("MailBox_RightArrow");
        public static UIElementSetting MailBox_UnopenedRightArrow { get; } = Setting("MailBox_UnopenedRightArrow");
        public static UIElementSetting MailBox_LeftArrow { get; } = Setting("MailBox_LeftArrow");
        public static UIElementSetting MailBox_UnopenedLeftArrow { get; } = Setting("MailBox_UnopenedLeftArrow");
        /// <summary>
        /// Numbered names are independent entries. Nothing derives one circle's place from
        /// another's, so each is dragged and saved on its own.
        /// </summary>
        public static UIElementSetting Goddess_Circle1 { get; } = Setting("Goddess_Circle1");
        public static UIElementSetting Goddess_Circle2 { get; } = Setting("Goddess_Circle2");
        public static UIElementSetting Goddess_Circle3 { get; } = Setting("Goddess_Circle3");
        public static UIElementSetting Goddess_Circle4 { get; } = Setting("Goddess_Circle4");
        public static UIElementSetting Goddess_Circle5 { get; } = Setting("Goddess_Circle5");
        public static UIElementSetting Goddess_Circle6 { get; } = Setting("Goddess_Circle6");
        public static UIElementSetting Goddess_UpBeam { get; } = Setting("Goddess_UpBeam");
        public static UIElementSetting Goddess_RightBeam { get; } = Setting("Goddess_RightBeam");
        public static UIElementSetting Goddess_LeftBeam { get; } = Setting("Goddess_LeftBeam");
        public static UIElementSetting Goddess_DownBeam { get; } = Setting("Goddess_DownBeam");
        public static UIElementSetting Goddess_FirstBoon { get; } = Setting("Goddess_FirstBoon");
        /// <summary>
        /// Declaration order only sets the order in which settings enter all. That order can only
        /// affect hit priority in EditUpdate and drawing order in the overlay, so listing ThirdBoon
        /// before SecondBoon changes nothing else.
        /// </summary>
        public static UIElementSetting Goddess_ThirdBoon { get; } = Setting("Goddess_ThirdBoon");
        public static UIElementSetting Goddess_SecondBoon { get; } = Setting("Goddess_SecondBoon");
        public static UIElementSetting Goddess_Blessing { get; } = Setting("Goddess_Blessing");
        public static UIElementSetting Goddess_Label { get; } = Setting("Goddess_Label");
        public static UIElementSetting Goddess_CircleCenter { get; } = Setting("Goddess_CircleCenter");
        public static UIElementSetting Goddess_FirstBoonText { get; } = Setting("Goddess_FirstBoonText");
        public static UIElementSetting Goddess_SecondBoonText { get; } = Setting("Goddess_SecondBoonText");
        public static UIElementSetting Goddess_ThirdBoonText { get; } = Setting("Goddess_ThirdBoonText");
        public static UIElementSetting Goddess_BlessingText { get; } = Setting("Goddess_BlessingText");
        public static UIElementSetting Barter_Brass { get; } = Setting("Barter_Brass");
        public static UIElementSetting IntroScreen_HairSetting { get; } = Setting("IntroScreen_HairSetting");
        public static UIElementSetting Changelog_LeftArrow { get; } = Setting("Changelog_LeftArrow");
        public static UIElementSetting Changelog_RightArrow { get; } = Setting("Changelog_RightArrow");
        public static UIElementSetting Cooking_Pot { get; } = Setting("Cooking_Pot");
        public static UIElementSetting Status_LB { get; } = Setting("Status_LB");
        public static UIElementSetting Status_LBText { get; } = Setting("Status_LBText");
        public static UIElementSetting Status_RB { get; } = Setting("Status_RB");
        public static UIElementSetting Status_RBText { get; } = Setting("Status_RBText");
        public static UIElementSetting Status_RelationTopBox { get; } = Setting("Status_RelationTopBox");
        public static UIElementSetting Status_FoodIcon { get; } = Setting("Status_FoodIcon");
        public static UIElementSetting Status_BoonIcon { get; } = Setting("Status_BoonIcon");
        public static UIElementSetting Status_JinxIcon { get; } = Setting("Status_JinxIcon");
        public static UIElementSetting Status_RelationName { get; } = Setting("Status_RelationName");
        public static UIElementSetting Status_RelationLikeIcon { get; } = Setting("Status_RelationLikeIcon");
        public static UIElementSetting Status_RelationHateIcon { get; } = Setting("Status_RelationHateIcon");
        public static UIElementSetting Status_RelationHeart { get; } = Setting("Status_RelationHeart");
        public static UIElementSetting Status_RelationHeartIcon { get; } = Setting("Status_RelationHeartIcon");
        public static UIElementSetting NPCOverview_HeadingStart { get; } = Setting("NPCOverview_HeadingStart");
        /// <summary>
        /// FamilySecretBox is a plain place here, while FamilySecretSurroundBox in the rectangle
        /// group is a rectangle setting, so only the latter keeps a size in the file.
        /// </summary>
        public static UIElementSetting FamilySecretCodeProperty { get; } = Setting("FamilySecretCodeProperty");
        public static UIElementSetting FamilySecretBox { get; } = Setting("FamilySecretBox");
        public static UIElementSetting FamilySecretCodeNumber { get; } = Setting("FamilySecretCodeNumber");
        public static UIElementSetting FamilySecretCodeFoundText { get; } = Setting("FamilySecretCodeFoundText");
        public static UIElementSetting FamilySecretRewardText { get; } = Setting("FamilySecretRewardText");
        public static UIElementSetting AnimalSelect_PriceLeftArrow { get; } = Setting("AnimalSelect_PriceLeftArrow");
        public static UIElementSetting AnimalSelect_PriceRightArrow { get; } = Setting("AnimalSelect_PriceRightArrow");
        public static UIElementSetting AnimalSelect_PriceString { get; } = Setting("AnimalSelect_PriceString");
        public static UIElementSetting AnimalSelect_SellCI { get; } = Setting("AnimalSelect_SellCI");
        public static UIElementSetting AnimalSelect_AdjustPriceCI { get; } = Setting("AnimalSelect_AdjustPriceCI");
        public static UIElementSetting ItemBox_Rating { get; } = Setting("ItemBox_Rating");
        public static UIElementSetting ItemBox_FilterInfo { get; } = Setting("ItemBox_FilterInfo");
        public static UIElementSetting ItemBox_FilterText { get; } = Setting("ItemBox_FilterText");
        public static UIElementSetting ItemBox_FilterLT { get; } = Setting("ItemBox_FilterLT");
        public static UIElementSetting ItemBox_FilterLeft { get; } = Setting("ItemBox_FilterLeft");
        public static UIElementSetting ItemBox_FilterRT { get; } = Setting("ItemBox_FilterRT");
        public static UIElementSetting ItemBox_FilterRight { get; } = Setting("ItemBox_FilterRight");
        public static UIElementSetting LoadScreen_UpArrow { get; } = Setting("LoadScreen_UpArrow");
        public static UIElementSetting LoadScreen_DownArrow { get; } = Setting("LoadScreen_DownArrow");
        public static UIElementSetting MarriagePlanner_AcceptCI { get; } = Setting("MarriagePlanner_AcceptCI");
        public static UIElementSetting Mon_HouseName { get; } = Setting("Mon_HouseName");
        public static UIElementSetting Mon_NPCRating { get; } = Setting("Mon_NPCRating");
        public static UIElementSetting Mon_NPCMeter { get; } = Setting("Mon_NPCMeter");
        public static UIElementSetting Mon_NPCPts { get; } = Setting("Mon_NPCPts");
        public static UIElementSetting SellingBox_RatingPosition { get; } = Setting("SellingBox_RatingPosition");
        public static UIElementSetting SellingBox_ShopkeeperFundBox { get; } = Setting("SellingBox_ShopkeeperFundBox");
        public static UIElementSetting SellingBox_ShopkeeperLeft { get; } = Setting("SellingBox_ShopkeeperLeft");
        public static UIElementSetting SellingBox_WantedSprite { get; } = Setting("SellingBox_WantedSprite");
        public static UIElementSetting SellingBox_SellSprite { get; } = Setting("SellingBox_SellSprite");
        public static UIElementSetting SellingBox_SellQuantity { get; } = Setting("SellingBox_SellQuantity");
        public static UIElementSetting SellingBox_IndividualPrice { get; } = Setting("SellingBox_IndividualPrice");
        public static UIElementSetting SellingBox_SellingPrice { get; } = Setting("SellingBox_SellingPrice");
        public static UIElementSetting SellingBox_HighlightedName { get; } = Setting("SellingBox_HighlightedName");
        public static UIElementSetting SellingBox_ItemRating { get; } = Setting("SellingBox_ItemRating");
        public static UIElementSetting SellingBox_WantedPayingPrice { get; } = Setting("SellingBox_WantedPayingPrice");
        public static UIElementSetting SellingBox_MainBox { get; } = Setting("SellingBox_MainBox");
        public static UIElementSetting SellingBox_ExitControlTip { get; } = Setting("SellingBox_ExitControlTip");
        public static UIElementSetting Status_FilterLT { get; } = Setting("Status_FilterLT");
        public static UIElementSetting Status_FilterRT { get; } = Setting("Status_FilterRT");
        public static UIElementSetting NPCStatus_LeftArrow { get; } = Setting("NPCStatus_LeftArrow");
        public static UIElementSetting NPCStatus_RightArrow { get; } = Setting("NPCStatus_RightArrow");
        public static UIElementSetting NPCOverview_ListHeadingStart { get; } = Setting("NPCOverview_ListHeadingStart");
        public static UIElementSetting NPCOverview_ListStart { get; } = Setting("NPCOverview_ListStart");
        public static UIElementSetting Goddess_BowlItem { get; } = Setting("Goddess_BowlItem");
        public static UIElementSetting Goddess_Bowl { get; } = Setting("Goddess_Bowl");
        public static UIElementSetting Goddess_Stone { get; } = Setting("Goddess_Stone");
        public static UIElementSetting Goddess_WheelLeft { get; } = Setting("Goddess_WheelLeft");
        public static UIElementSetting Goddess_WheelLeftText { get; } = Setting("Goddess_WheelLeftText");
        public static UIElementSetting Goddess_LeftArrow { get; } = Setting("Goddess_LeftArrow");
        public static UIElementSetting Goddess_WheelRight { get; } = Setting("Goddess_WheelRight");
        public static UIElementSetting Goddess_WheelRightText { get; } = Setting("Goddess_WheelRightText");
        public static UIElementSetting Goddess_RightArrow { get; } = Setting("Goddess_RightArrow");
        public static UIElementSetting Goddess_Name { get; } = Setting("Goddess_Name");
        public static UIElementSetting Goddess_Description { get; } = Setting("Goddess_Description");
        public static UIElementSetting RatingScreen_Durability { get; } = Setting("RatingScreen_Durability");
        public static UIElementSetting RatingScreen_Sharpness { get; } = Setting("RatingScreen_Sharpness");
        public static UIElementSetting RatingScreen_Ore { get; } = Setting("RatingScreen_Ore");
        public static UIElementSetting RatingScreen_Overall { get; } = Setting("RatingScreen_Overall");
        public static UIElementSetting ChatSystem_Heart { get; } = Setting("ChatSystem_Heart");
        public static UIElementSetting ChatSystem_RelationLikeItem { get; } = Setting("ChatSystem_RelationLikeItem");
        public static UIElementSetting ChatSystem_RelationLikeIcon { get; } = Setting("ChatSystem_RelationLikeIcon");
        public static UIElementSetting ChatSystem_RelationHateIcon { get; } = Setting("ChatSystem_RelationHateIcon");
        public static UIElementSetting ChatSystem_RelationDislikeItem { get; } = Setting("ChatSystem_RelationDislikeItem");
        public static UIElementSetting Buying_MainProp { get; } = Setting("Buying_MainProp");
        public static UIElementSetting Buying_Portrait { get; } = Setting("Buying_Portrait");
        public static UIElementSetting Buying_InfoName { get; } = Setting("Buying_InfoName");
        public static UIElementSetting Buying_InfoRating { get; } = Setting("Buying_InfoRating");
        public static UIElementSetting Buying_InfoPrice { get; } = Setting("Buying_InfoPrice");
        /// <summary>
        /// A plain place like the rest; editing it through the overlay changes only its own Offset.
        /// </summary>
        public static UIElementSetting DiggingDepth { get; } = Setting("DiggingDepth");
        public static UIElementSetting FairweatherClock { get; } = Setting("FairweatherClock");
        public static UIElementSetting FairweatherMachination { get; } = Setting("FairweatherMachination");
        public static UIElementSetting BS_HangOnControl { get; } = Setting("BS_HangOnControl");
        public static UIElementSetting BS_EasingHot { get; } = Setting("BS_EasingHot");
        public static UIElementSetting BS_EasingCold { get; } = Setting("BS_EasingCold");
        public static UIElementSetting BSCrafting_UpArrow { get; } = Setting("BSCrafting_UpArrow");
        public static UIElementSetting BSCrafting_DownArrow { get; } = Setting("BSCrafting_DownArrow");
        public static UIElementSetting BS_Coals { get; } = Setting("BS_Coals");
        public static UIElementSetting BS_Crucible { get; } = Setting("BS_Crucible");
        public static UIElementSetting BS_Bellows { get; } = Setting("BS_Bellows");
        public static UIElementSetting BS_Mould { get; } = Setting("BS_Mould");

        /// <summary>
        /// A further run of plain places. The blank line before it changes nothing about how they
        /// are registered, applied or saved.
        /// </summary>
        public static UIElementSetting Goddess_BoonPos1 { get; } = Setting("Goddess_BoonPos1");
        public static UIElementSetting Goddess_BoonPos2 { get; } = Setting("Goddess_BoonPos2");
        public static UIElementSetting Goddess_BoonPos3 { get; } = Setting("Goddess_BoonPos3");
        public static UIElementSetting Goddess_JinxPos1 { get; } = Setting("Goddess_JinxPos1");
        public static UIElementSetting Goddess_JinxPos2 { get; } = Setting("Goddess_JinxPos2");
        public static UIElementSetting Goddess_JinxPos3 { get; } = Setting("Goddess_JinxPos3");
        public static UIElementSetting GoddessStatue_OfferingText { get; } = Setting("GoddessStatue_OfferingText");
        public static UIElementSetting GoddessStatue_OfferingReason { get; } = Setting("GoddessStatue_OfferingReason");
        public static UIElementSetting GoddessStatue_TravelText { get; } = Setting("GoddessStatue_TravelText");
        /// <summary>
        /// The last plain place. It is registered before any rectangle setting, so all plain places
        /// enter all ahead of the rectangles.
        /// </summary>
        public static UIElementSetting GoddessStatue_TravelCost { get; } = Setting("GoddessStatue_TravelCost");

        // Rectangles
        public static UIElementRectangleSetting BS_GrindBox { get; } = RectangleSetting("BS_GrindBox");
        /// <summary>
        /// From here RectangleSetting registers UIElementRectangleSetting objects. Save also writes
        /// their Size, and Apply restores it when both saved sizes are positive.
        /// </summary>
        public static UIElementRectangleSetting KeybindingApply { get; } = RectangleSetting("KeybindingApply");
        public static UIElementRectangleSetting KeybindingReset { get; } = RectangleSetting("KeybindingReset");
        public static UIElementRectangleSetting PetWhistleBox { get; } = RectangleSetting("PetWhistleBox");
        public static UIElementRectangleSetting Cooking_RecipeList { get; } = RectangleSetting("Cooking_RecipeList");
        public static UIElementRectangleSetting Cooking_RecipeItemSetup { get; } = RectangleSetting("Cooking_RecipeItemSetup");
        public static UIElementRectangleSetting NewItemDescriptionBox { get; } = RectangleSetting("NewItemDescriptionBox");
        public static UIElementRectangleSetting NewItemDescription { get; } = RectangleSetting("NewItemDescription");
        public static UIElementRectangleSetting Sack_Box { get; } = RectangleSetting("Sack_Box");
        public static UIElementRectangleSetting Ledger_TipRect { get; } = RectangleSetting("Ledger_TipRect");
        public static UIElementRectangleSetting Ledger_FromHourBox { get; } = RectangleSetting("Ledger_FromHourBox");
        public static UIElementRectangleSetting Ledger_Worker1Box { get; } = RectangleSetting("Ledger_Worker1Box");
        public static UIElementRectangleSetting Ledger_Worker2Box { get; } = RectangleSetting("Ledger_Worker2Box");
        public static UIElementRectangleSetting Ledger_ToHourBox { get; } = RectangleSetting("Ledger_ToHourBox");
        public static UIElementRectangleSetting Ledger_SelectedStockOrderBox { get; } = RectangleSetting("Ledger_SelectedStockOrderBox");
        public static UIElementRectangleSetting GatheringEquipmentBox { get; } = RectangleSetting("GatheringEquipmentBox");
        public static UIElementRectangleSetting GatheringLocationBox { get; } = RectangleSetting("GatheringLocationBox");
        public static UIElementRectangleSetting GatheringDestination { get; } = RectangleSetting("GatheringDestination");
        public static UIElementRectangleSetting GatheringProgressBox { get; } = RectangleSetting("GatheringProgressBox");
        public static UIElementRectangleSetting Gathering_EquipSelectBox { get; } = RectangleSetting("Gathering_EquipSelectBox");
        public static UIElementRectangleSetting GatheringCategory { get; } = RectangleSetting("GatheringCategory");
        public static UIElementRectangleSetting GatheringItemArea { get; } = RectangleSetting("GatheringItemArea");
        /// <summary>
        /// A grid's size and its border are two separate rectangle entries with no link between
        /// them. Dragging one in the editor leaves the other where it was.
        /// </summary>
        public static UIElementRectangleSetting BlacksmithSell_ItemGridSize { get; } = RectangleSetting("BlacksmithSell_ItemGridSize");
        public static UIElementRectangleSetting BlacksmithSell_ItemGridBorder { get; } = RectangleSetting("BlacksmithSell_ItemGridBorder");
        public static UIElementRectangleSetting BlacksmithSell_Tray { get; } = RectangleSetting("BlacksmithSell_Tray");
        public static UIElementRectangleSetting BlacksmithStock_ItemGridSize { get; } = RectangleSetting("BlacksmithStock_ItemGridSize");
        public static UIElementRectangleSetting BlacksmithStock_ItemGridBorder { get; } = RectangleSetting("BlacksmithStock_ItemGridBorder");
        public static UIElementRectangleSetting Gifting_ItemGridSize { get; } = RectangleSetting("Gifting_ItemGridSize");
        public static UIElementRectangleSetting Gifting_ItemGridBorder { get; } = RectangleSetting("Gifting_ItemGridBorder");
        public static UIElementRectangleSetting Gifting_CharacterBox { get; } = RectangleSetting("Gifting_CharacterBox");
        public static UIElementRectangleSetting Gifting_PriceBox { get; } = RectangleSetting("Gifting_PriceBox");
        public static UIElementRectangleSetting Delivery_NPCBox { get; } = RectangleSetting("Delivery_NPCBox");
        public static UIElementRectangleSetting MailBox { get; } = RectangleSetting("MailBox");
        public static UIElementRectangleSetting MailBox_ArchiveHeadings { get; } = RectangleSetting("MailBox_ArchiveHeadings");
        public static UIElementRectangleSetting NoticeboardDetails { get; } = RectangleSetting("NoticeboardDetails");
        public static UIElementRectangleSetting TaskBox_ItemGridSize { get; } = RectangleSetting("TaskBox_ItemGridSize");
        public static UIElementRectangleSetting TaskBox_ItemGridBorder { get; } = RectangleSetting("TaskBox_ItemGridBorder");
        public static UIElementRectangleSetting UI_Calendar_TaskBox { get; } = RectangleSetting("UI_Calendar_TaskBox");
        /// <summary>
        /// Status_RelationLikeItem is a rectangle, while ChatSystem_RelationLikeItem among the
        /// plain places is not. This one has its size saved; the other is written with a size of 0.
        /// </summary>
        public static UIElementRectangleSetting Status_RelationLikeItem { get; } = RectangleSetting("Status_RelationLikeItem");
        public static UIElementRectangleSetting Status_TraitBox { get; } = RectangleSetting("Status_TraitBox");
        public static UIElementRectangleSetting Status_StatBox { get; } = RectangleSetting("Status_StatBox");
        public static UIElementRectangleSetting FamilySecretSurroundBox { get; } = RectangleSetting("FamilySecretSurroundBox");
        public static UIElementRectangleSetting FamilySecretCode { get; } = RectangleSetting("FamilySecretCode");
        public static UIElementRectangleSetting FamilySecretArrows { get; } = RectangleSetting("FamilySecretArrows");
        public static UIElementRectangleSetting FamilySecretCodeFound { get; } = RectangleSetting("FamilySecretCodeFound");
        public static UIElementRectangleSetting FamilySecretCodeNumberFound { get; } = RectangleSetting("FamilySecretCodeNumberFound");
        public static UIElementRectangleSetting FamilySecretRewardBox { get; } = RectangleSetting("FamilySecretRewardBox");
        public static UIElementRectangleSetting AnimalSelect_AnimalBox { get; } = RectangleSetting("AnimalSelect_AnimalBox");
        public static UIElementRectangleSetting AnimalSelect_PriceBox { get; } = RectangleSetting("AnimalSelect_PriceBox");
        public static UIElementRectangleSetting Glutton_ItemGridSize { get; } = RectangleSetting("Glutton_ItemGridSize");
        public static UIElementRectangleSetting Glutton_ItemGridBorder { get; } = RectangleSetting("Glutton_ItemGridBorder");
        public static UIElementRectangleSetting Glutton_Tray { get; } = RectangleSetting("Glutton_Tray");
        public static UIElementRectangleSetting ItemBox_RatingHighlight { get; } = RectangleSetting("ItemBox_RatingHighlight");
        public static UIElementRectangleSetting ItemBox_Filter { get; } = RectangleSetting("ItemBox_Filter");
        public static UIElementRectangleSetting MarriagePlannerDateBox { get; } = RectangleSetting("MarriagePlannerDateBox");
        public static UIElementRectangleSetting MarriagePlannerEventBox { get; } = RectangleSetting("MarriagePlannerEventBox");
        public static UIElementRectangleSetting Mon_NameStart { get; } = RectangleSetting("Mon_NameStart");
        public static UIElementRectangleSetting Mon_MainBox { get; } = RectangleSetting("Mon_MainBox");
        public static UIElementRectangleSetting Mon_FriendshipMeter { get; } = RectangleSetting("Mon_FriendshipMeter");
        public static UIElementRectangleSetting SellingBox_ItemGridSize { get; } = RectangleSetting("SellingBox_ItemGridSize");
        public static UIElementRectangleSetting SellingBox_ItemGridBorder { get; } = RectangleSetting("SellingBox_ItemGridBorder");
        public static UIElementRectangleSetting SellingBox_WantedBox { get; } = RectangleSetting("SellingBox_WantedBox");
        public static UIElementRectangleSetting SellingBox_SellBox { get; } = RectangleSetting("SellingBox_SellBox");
        public static UIElementRectangleSetting NPCStatus_LocationBox { get; } = RectangleSetting("NPCStatus_LocationBox");
        public static UIElementRectangleSetting BlacksmithRecycleBox { get; } = RectangleSetting("BlacksmithRecycleBox");
        /// <summary>
        /// Goddess_SymbolMiddle is a rectangle setting, while Goddess_CircleCenter among the plain
        /// places is not, so only this one keeps a size across saves.
        /// </summary>
        public static UIElementRectangleSetting Goddess_SymbolMiddle { get; } = RectangleSetting("Goddess_SymbolMiddle");
        public static UIElementRectangleSetting RatingScreen_ResultBox { get; } = RectangleSetting("RatingScreen_ResultBox");
        public static UIElementRectangleSetting ChatSystem_ItemGridSize { get; } = RectangleSetting("ChatSystem_ItemGridSize");
        public static UIElementRectangleSetting ChatSystem_ResponseBox { get; } = RectangleSetting("ChatSystem_ResponseBox");
        public static UIElementRectangleSetting ChatSystem_FavourBox { get; } = RectangleSetting("ChatSystem_FavourBox");
        public static UIElementRectangleSetting ChatSystem_ItemBox { get; } = RectangleSetting("ChatSystem_ItemBox");
        public static UIElementRectangleSetting ChatSystem_CharacterBox { get; } = RectangleSetting("ChatSystem_CharacterBox");
        public static UIElementRectangleSetting ChatSystem_OptionCentre { get; } = RectangleSetting("ChatSystem_OptionCentre");
        public static UIElementRectangleSetting Buying_ItemStart { get; } = RectangleSetting("Buying_ItemStart");
        public static UIElementRectangleSetting Buying_InfoBox { get; } = RectangleSetting("Buying_InfoBox");
        public static UIElementRectangleSetting Buying_InfoDesc { get; } = RectangleSetting("Buying_InfoDesc");
        /// <summary>
        /// Each options-screen entry has its own saved rectangle. The editor changes only the
        /// dragged setting's Offset, so moving one never moves another.
        /// </summary>
        public static UIElementRectangleSetting OptionsScreenVolume { get; } = RectangleSetting("OptionsScreenVolume");
        public static UIElementRectangleSetting OptionsScreenMusicVolume { get; } = RectangleSetting("OptionsScreenMusicVolume");
        public static UIElementRectangleSetting OptionsScreenAmbientVolume { get; } = RectangleSetting("OptionsScreenAmbientVolume");
        public static UIElementRectangleSetting OptionsScreenResume { get; } = RectangleSetting("OptionsScreenResume");
        public static UIElementRectangleSetting OptionsScreenCredits { get; } = RectangleSetting("OptionsScreenCredits");
        public static UIElementRectangleSetting OptionsScreenOptions { get; } = RectangleSetting("OptionsScreenOptions");
        public static UIElementRectangleSetting OptionsScreenKeys { get; } = RectangleSetting("OptionsScreenKeys");
        public static UIElementRectangleSetting OptionsScreenKeybindings { get; } = RectangleSetting("OptionsScreenKeybindings");
        public static UIElementRectangleSetting OptionsScreenStats { get; } = RectangleSetting("OptionsScreenStats");
        public static UIElementRectangleSetting OptionsScreenLog { get; } = RectangleSetting("OptionsScreenLog");
        public static UIElementRectangleSetting OptionsScreenDiscord { get; } = RectangleSetting("OptionsScreenDiscord");
        public static UIElementRectangleSetting OptionsScreenTwitter { get; } = RectangleSetting("OptionsScreenTwitter");
        public static UIElementRectangleSetting OptionsScreenChangelog { get; } = RectangleSetting("OptionsScreenChangelog");
        public static UIElementRectangleSetting OptionsScreenUnstuck { get; } = RectangleSetting("OptionsScreenUnstuck");
        public static UIElementRectangleSetting OptionsScreenQuit { get; } = RectangleSetting("OptionsScreenQuit");
        public static UIElementRectangleSetting OptionsScreenInverseXCheck { get; } = RectangleSetting("OptionsScreenInverseXCheck");
        public static UIElementRectangleSetting OptionsScreenInverseYCheck { get; } = RectangleSetting("OptionsScreenInverseYCheck");
        public static UIElementRectangleSetting OptionsScreenInverseHotbar { get; } = RectangleSetting("OptionsScreenInverseHotbar");
        public static UIElementRectangleSetting OptionsScreenTooltip { get; } = RectangleSetting("OptionsScreenTooltip");
        public static UIElementRectangleSetting OptionsScreenDefaultRunOption { get; } = RectangleSetting("OptionsScreenDefaultRunOption");
        public static UIElementRectangleSetting OptionsScreenPixelFontOption { get; } = RectangleSetting("OptionsScreenPixelFontOption");
        public static UIElementRectangleSetting OptionsScreenAILog { get; } = RectangleSetting("OptionsScreenAILog");
        public static UIElementRectangleSetting OptionsScreen_Option { get; } = RectangleSetting("OptionsScreen_Option");
        /// <summary>
        /// The BS_ rectangles and the BS_ plain places above share only a prefix. Each is its own
        /// key and its own entry in the file.
        /// </summary>
        public static UIElementRectangleSetting BS_HeaderBox { get; } = RectangleSetting("BS_HeaderBox");
        public static UIElementRectangleSetting BS_CustomerPatience { get; } = RectangleSetting("BS_CustomerPatience");
        public static UIElementRectangleSetting BS_ResultChoice { get; } = RectangleSetting("BS_ResultChoice");
        public static UIElementRectangleSetting BS_AnvilBox { get; } = RectangleSetting("BS_AnvilBox");
        public static UIElementRectangleSetting BS_HeatBox { get; } = RectangleSetting("BS_HeatBox");
        public static UIElementRectangleSetting BS_CoolBox { get; } = RectangleSetting("BS_CoolBox");
        public static UIElementRectangleSetting BS_OrderBox { get; } = RectangleSetting("BS_OrderBox");
        /// <summary>
        /// The last rectangle setting. The control hints below are registered after it.
        /// </summary>
        public static UIElementRectangleSetting BS_FurnaceBox { get; } = RectangleSetting("BS_FurnaceBox");

        // Control hints
        public static UIElementControlHint PetWhistleClose { get; } = ControlHint("PetWhistleClose");
        /// <summary>
        /// Control hints are registered through ControlHint. Whether their size is saved depends on
        /// whether UIElementControlHint derives from UIElementRectangleSetting, which Apply and
        /// Save test with as.
        /// </summary>
        public static UIElementControlHint PetWhistleSendHome { get; } = ControlHint("PetWhistleSendHome");
        public static UIElementControlHint PetWhistleStay { get; } = ControlHint("PetWhistleStay");
        public static UIElementControlHint PetWhistleSummon { get; } = ControlHint("PetWhistleSummon");
        public static UIElementControlHint Map_Close { get; } = ControlHint("Map_Close");
        public static UIElementControlHint Cooking_SelectRecipe { get; } = ControlHint("Cooking_SelectRecipe");
        public static UIElementControlHint Book_Close { get; } = ControlHint("Book_Close");
        public static UIElementControlHint Cooking_Store { get; } = ControlHint("Cooking_Store");
        public static UIElementControlHint Cooking_Eat { get; } = ControlHint("Cooking_Eat");
        public static UIElementControlHint Cooking_Discard { get; } = ControlHint("Cooking_Discard");
        public static UIElementControlHint Racing_Bet { get; } = ControlHint("Racing_Bet");
        public static UIElementControlHint Sack_Accept { get; } = ControlHint("Sack_Accept");
        public static UIElementControlHint Ledger_ViewShop { get; } = ControlHint("Ledger_ViewShop");
        public static UIElementControlHint Ledger_Close { get; } = ControlHint("Ledger_Close");
        public static UIElementControlHint Ledger_ToggleOrder { get; } = ControlHint("Ledger_ToggleOrder");
        /// <summary>
        /// Its name is its key like any other, so renaming the string orphans any position saved
        /// under the old name.
        /// </summary>
        public static UIElementControlHint Ledger_AControlHint { get; } = ControlHint("Ledger_AControlHint");
        public static UIElementControlHint Ledger_InvToStockHint { get; } = ControlHint("Ledger_InvToStockHint");
        public static UIElementControlHint OrderStockConfirm { get; } = ControlHint("OrderStockConfirm");
        public static UIElementControlHint OrderStockCancel { get; } = ControlHint("OrderStockCancel");
        public static UIElementControlHint Ledger_XControlHint { get; } = ControlHint("Ledger_XControlHint");
        public static UIElementControlHint Ledger_YControlHint { get; } = ControlHint("Ledger_YControlHint");
        public static UIElementControlHint Choice_Accept { get; } = ControlHint("Choice_Accept");
        public static UIElementControlHint Choice_Cancel { get; } = ControlHint("Choice_Cancel");
        public static UIElementControlHint Gathering_GatherCI { get; } = ControlHint("Gathering_GatherCI");
        public static UIElementControlHint GatheringEquipThis { get; } = ControlHint("GatheringEquipThis");
        public static UIElementControlHint Planner_ToggleDaySelectCI { get; } = ControlHint("Planner_ToggleDaySelectCI");
        public static UIElementControlHint Planner_SetCI { get; } = ControlHint("Planner_SetCI");
        public static UIElementControlHint Planner_AcceptCI { get; } = ControlHint("Planner_AcceptCI");
        public static UIElementControlHint Planner_CancelCI { get; } = ControlHint("Planner_CancelCI");
        public static UIElementControlHint BlacksmithStock_Send { get; } = ControlHint("BlacksmithStock_Send");
        public static UIElementControlHint BlacksmithStock_Recycle { get; } = ControlHint("BlacksmithStock_Recycle");
        public static UIElementControlHint BlacksmithStock_Close { get; } = ControlHint("BlacksmithStock_Close");
        public static UIElementControlHint Gifting_AHint { get; } = ControlHint("Gifting_AHint");
        public static UIElementControlHint Gifting_YHint { get; } = ControlHint("Gifting_YHint");
        public static UIElementControlHint Gifting_BHint { get; } = ControlHint("Gifting_BHint");
        public static UIElementControlHint GiftSellingItemSetItem { get; } = ControlHint("GiftSellingItemSetItem");
        public static UIElementControlHint MailBox_Read { get; } = ControlHint("MailBox_Read");
        public static UIElementControlHint MailBox_OpenGift { get; } = ControlHint("MailBox_OpenGift");
        public static UIElementControlHint MailBox_Delete { get; } = ControlHint("MailBox_Delete");
        public static UIElementControlHint MailBox_Close { get; } = ControlHint("MailBox_Close");
        public static UIElementControlHint NoticeboardSelect { get; } = ControlHint("NoticeboardSelect");
        public static UIElementControlHint NoticeboardClose { get; } = ControlHint("NoticeboardClose");
        public static UIElementControlHint NoticeboardAddToCalendar { get; } = ControlHint("NoticeboardAddToCalendar");
        public static UIElementControlHint NoticeboardAccept { get; } = ControlHint("NoticeboardAccept");
        public static UIElementControlHint NoticeboardCancel { get; } = ControlHint("NoticeboardCancel");
        /// <summary>
        /// The GoddessControlHint_ names and the Goddess_ hint names further down are distinct keys
        /// and are saved separately.
        /// </summary>
        public static UIElementControlHint GoddessControlHint_Back { get; } = ControlHint("GoddessControlHint_Back");
        public static UIElementControlHint GoddessControlHint_Info { get; } = ControlHint("GoddessControlHint_Info");
        public static UIElementControlHint GoddessControlHint_Assign { get; } = ControlHint("GoddessControlHint_Assign");
        public static UIElementControlHint TaskCreate_Next { get; } = ControlHint("TaskCreate_Next");
        public static UIElementControlHint TaskCreate_Back { get; } = ControlHint("TaskCreate_Back");
        public static UIElementControlHint Skill_ReturnToGifting { get; } = ControlHint("Skill_ReturnToGifting");
        public static UIElementControlHint Skill_Close { get; } = ControlHint("Skill_Close");
        public static UIElementControlHint Skill_Complete { get; } = ControlHint("Skill_Complete");
        public static UIElementControlHint Status_ToggleDetails { get; } = ControlHint("Status_ToggleDetails");
        public static UIElementControlHint Status_Close { get; } = ControlHint("Status_Close");
        public static UIElementControlHint FamilySecretClaim { get; } = ControlHint("FamilySecretClaim");
        public static UIElementControlHint FamilySecretUnlock { get; } = ControlHint("FamilySecretUnlock");
        public static UIElementControlHint FamilySecretExit { get; } = ControlHint("FamilySecretExit");
        public static UIElementControlHint ToolPickup_Accept { get; } = ControlHint("ToolPickup_Accept");
        /// <summary>
        /// Yes and No are separate entries with separate saved positions; placing one does not
        /// place the other.
        /// </summary>
        public static UIElementControlHint Screen_ConfirmYes { get; } = ControlHint("Screen_ConfirmYes");
        public static UIElementControlHint Screen_ConfirmNo { get; } = ControlHint("Screen_ConfirmNo");
        public static UIElementControlHint Mon_Close { get; } = ControlHint("Mon_Close");
        public static UIElementControlHint Goddess_BHint { get; } = ControlHint("Goddess_BHint");
        public static UIElementControlHint Goddess_AHint { get; } = ControlHint("Goddess_AHint");
        public static UIElementControlHint Goddess_XHint { get; } = ControlHint("Goddess_XHint");
        public static UIElementControlHint Goddess_YHint { get; } = ControlHint("Goddess_YHint");
        public static UIElementControlHint ChatSystem_AcceptGift { get; } = ControlHint("ChatSystem_AcceptGift");
        public static UIElementControlHint ChatSystem_CancelGift { get; } = ControlHint("ChatSystem_CancelGift");
        public static UIElementControlHint Buying_Buy { get; } = ControlHint("Buying_Buy");
        /// <summary>
        /// The last initializer. Once it has run, every place is registered, so Save, EditUpdate
        /// and EditDrawOverlay all see the full set.
        /// </summary>
        public static UIElementControlHint Buying_Cancel { get; } = ControlHint("Buying_Cancel");
    }
}
