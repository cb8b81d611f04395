/*
 * Builds the ledger's staff section, where two book pages hold four worker slots. Each slot shows
 * either a hired employee's portrait, mood, wage, energy, level and shop stats, or an empty panel
 * with a hire prompt. One pair of change-pay and fire hints is shared by all slots. Update moves
 * the pair under whichever slot is selected on each frame. An empty slot opens a separate root
 * that lists available workers. Confirming a hire there adds the worker to the shop, closes both
 * that root and the confirmation, and refreshes the slot from the list root's AfterClose handler.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;
using static MonoProtoFramework.NewUI.UIRoot;

namespace TopDownEditor.NewUI.Screens.Ledger
{
    class HireStaff : UIElementBase
    {
        /// <summary>
        /// Entry point for the section: creates two identical pages, adds them in order, builds the
        /// HireStaff content on them and points the "hire" tab at the first page. The new HireStaff
        /// instance is not stored here; its constructor wires everything onto the pages.
        /// </summary>
        static public void AddToBook(UIBook book, Ledger ledger, Shop shop)
        {
            BookPage hirePage1 = new BookPage(book, "UI_Books", "ledger_page");
            BookPage hirePage2 = new BookPage(book, "UI_Books", "ledger_page");
            book.AddPage(hirePage1);
            book.AddPage(hirePage2);

            new HireStaff(hirePage1, hirePage2, shop);

            ledger.AddTab("UI/Ledger/Icons", "hire", hirePage1);
        }

        BookTab tab;

        /// <summary>
        /// Four slots: indices 0 and 1 sit on the first page and 2 and 3 on the second. A slot's
        /// index picks its employee from shop.Workers only at construction time.
        /// </summary>
        HiredStaffBlock[] blocks;
        Shop shop;

        public HireStaff(BookPage page1, BookPage page2, Shop shop) : base(page1)
        {
            this.shop = shop;
            var label = new UILabel(page1, TextManager.Get("UI_Ledger_Staff"), new Point(page1.Offset.Width / 2, 16), 
                UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.BOLD_BLUE, true);

            // Each page stacks two blocks: even ids at y 36, odd ids at y 161 (36 + 125). This
            // leaves a 14-pixel gap below a 111-high block.
            blocks = new HiredStaffBlock[4];
            blocks[0] = new HiredStaffBlock(page1, 0, shop);
            blocks[1] = new HiredStaffBlock(page1, 1, shop);
            blocks[2] = new HiredStaffBlock(page2, 2, shop);
            blocks[3] = new HiredStaffBlock(page2, 3, shop);

            page1.Offset.Height += 32;
            page2.Offset.Height += 32;

            // Both hints are created once on the first page and start hidden. Update reparents
            // them to the page of the selected block, so they can appear on either page.
            changePay = new UI_ControlHint(page1, new Point(0, 11),
                "UI_Ledger_ChangePay",
                UIManagerBase.Actions.Action2) { IgnoreParentPosition = false };
            changePay.Activated += ChangePay;

            fire = new UI_ControlHint(page1, new Point(0, 11),
                "UI_Ledger_Fire",
                UIManagerBase.Actions.Action1) { IgnoreParentPosition = false };
            fire.Activated += Fire;

            changePay.Visible = false;
            fire.Visible = false;
        }

        UI_ControlHint changePay;
        UI_ControlHint fire;

        /// <summary>
        /// Acts on the root's selected element and does nothing unless it is a HiredStaffBlock.
        /// Clicked opens the hire list for an empty slot, but the hint is only visible on a filled
        /// slot, so this normally reaches the fire confirmation.
        /// </summary>
        void Fire()
        {
            var block = Root.SelectedElement as HiredStaffBlock;
            if (block != null)
            {
                block.Clicked();
            }
        }

        /// <summary>
        /// Opens a number popup limited to 1–999. Its confirm callback writes the new wage and
        /// calls SetSim again, so the block's pay label shows the new value.
        /// </summary>
        void ChangePay()
        {
            var block = Root.SelectedElement as HiredStaffBlock;
            if (block != null)
            {
                var popupBox = PopUpBoxPrefab
                    .PopUpNumberInput(
                        TextManager.GetSub("UI_Ledger_HourlyPay", block.employee.DisplayName),
                        1, 999, "UI_Confirm", (v) =>
                    {
                        block.employee.Wage = v;
                        block.SetSim(block.employee);
                    });

                // The popup is searched for its number input so the current wage can be preloaded.
                // The code assumes the popup contains one UINumberInput.
                UINumberInput input = popupBox.FindChildRecursive(typeof(UINumberInput)) as UINumberInput;
                input.Set(block.employee.Wage);

                // This extra button only fills the input with the wage the employee expects for
                // this shop. The player still has to confirm before Wage changes.
                popupBox.AddButton("UI_Ledger_NPCPayChoice", () =>
                {
                    input.Set(block.employee.GetExpectedWage(shop));
                }, UIManagerBase.Actions.Action2);

                popupBox.AddCancelButton();
            }
        }

        /// <summary>
        /// Runs every frame, hiding both hints first, so they stay hidden when no block is
        /// selected. The hints are centred as a pair under the selected block with a 4-pixel gap.
        /// For example, a block at X 10 and width 248 with hint widths 60 and 50 gives a pair width
        /// of 114. Then changePay.X = 10 + 124 − 57 = 77 and fire.X = 77 + 60 + 4 = 141. For block
        /// 0, Y = (36 + 111) − 14 = 133.
        /// </summary>
        protected override void Update()
        {
            changePay.Visible = false;
            fire.Visible = false;
            foreach (var block in blocks)
            {
                if (block.IsSelfSelected)
                {
                    changePay.SetParent(block.Parent, false);
                    fire.SetParent(block.Parent, false);
                    // The hints move even onto an empty slot, but they are shown only when that
                    // slot has an employee.
                    changePay.Visible = block.employee != null;
                    fire.Visible = block.employee != null;
                    int width = changePay.Offset.Width + fire.Offset.Width + 4;
                    changePay.Offset.X = block.Offset.X + block.Offset.Width / 2 - width / 2;
                    fire.Offset.X = changePay.Offset.X + changePay.Offset.Width + 4;
                    changePay.Offset.Y = block.Offset.Bottom - 14;
                    fire.Offset.Y = changePay.Offset.Y;

                    changePay.UpdatePosition(true);
                    fire.UpdatePosition(true);
                }
            }
        }

        /// <summary>
        /// Used both as a ledger slot and as the preview panel inside the hire list.
        /// </summary>
        public class HiredStaffBlock : UIElementBase
        {
            private Shop shop;
            /// <summary>
            /// A null value means the slot is empty, and SetSim is the only place this value
            /// changes.
            /// </summary>
            public Employee employee { get; private set; }

            private UISim uiSim;
            private UILabel name;
            private UILabel hire;
            private UILabel pay;
            private UISprite mood;
            private UI_ControlHint hireButton;
            private Bar energyBar;
            private Bar levelBar;
            /// <summary>
            /// An empty container that parents both panels, so they share one origin.
            /// </summary>
            private UIElementBase pressOffset;
            private UIElementBase workerPanel;
            private UIElementBase emptyPanel;
            private UIFeature_Pressable pressable;
            private UIControlHintBase changePay, fire;
            private NPCStats stats;

            /// <summary>
            /// Slot constructor: a slot whose id is at or beyond the worker count starts empty. For
            /// example, with two workers, blocks 2 and 3 show the hire panel.
            /// </summary>
            public HiredStaffBlock(UIElementBase parent, int blockId, Shop shop)
                : base(parent, new Rectangle(10, 36 + (blockId % 2 == 0 ? 0 : 125), 248, 111), true)
            {
                Init(shop);

                SetSim(blockId >= shop.Workers.Count ? null : shop.Workers[blockId]);
            }

            /// <summary>
            /// Preview constructor: 113 high and never calls SetSim, so its caller must set the
            /// initial state. HireNewStaff passes null.
            /// </summary>
            public HiredStaffBlock(UIElementBase parent, Shop shop, Point offset)
                : base(parent, new Rectangle(offset.X, offset.Y, 248, 113))
            {
                Init(shop);
            }

            /// <summary>
            /// Both panels are built over the same rectangle, and SetSim decides which one is
            /// visible. The worker widgets are created once and refilled later rather than rebuilt.
            /// </summary>
            void Init(Shop shop)
            {
                this.shop = shop;

                pressOffset = new UIEmpty(this);

                workerPanel = new UINineSlice(
                    pressOffset, UINineSlice.Types.Ledger_Hire_Panel,
                    new Rectangle(0, 0, Offset.Width, Offset.Height));

                emptyPanel = new UINineSlice(
                    pressOffset, UINineSlice.Types.Ledger_Hire_Panel,
                    new Rectangle(0, 0, Offset.Width, Offset.Height));

                hire = new UILabel(
                    emptyPanel, TextManager.Get("UI_Ledger_Hire"),
                    Point.Zero, UILabel.TextHAlignments.Center,
                    UILabel.TextVAlignments.Top, int.MaxValue,
                    UILabel.WriteStyles.STANDARD, TextStyleEnum.BOLD_BLUE)
                    .Align(Aligns.Center) as UILabel;

                hireButton = new UI_ControlHint(
                    emptyPanel, new Point(0, -2),
                    "UI_Ledger_Hire", UIManagerBase.Actions.Action1) { IgnoreParentPosition = false }
                    .Align(Aligns.Center) as UI_ControlHint;
                hireButton.Activated += Clicked;

                mood = new UISprite(
                    workerPanel, "UI/Ledger/Icons", "mood_good",
                    new Point(36, 8));
                name = new UILabel(
                    workerPanel, TextManager.Get("UI_Character_Name"),
                    new Point(53, 2), UILabel.TextHAlignments.Left,
                    UILabel.TextVAlignments.Top, int.MaxValue,
                    UILabel.WriteStyles.STANDARD, TextStyleEnum.BOLD_BLUE,
                    false, null, true);
                pay = new UILabel(
                    workerPanel, TextManager.Get("UI_Ledger_PayHour"),
                    new Point(53, 17), UILabel.TextHAlignments.Left,
                    UILabel.TextVAlignments.Top, int.MaxValue,
                    UILabel.WriteStyles.STANDARD, TextStyleEnum.BOLD_BLUE,
                    false, null, true);

                UISprite avatarBack = new UISprite(
                    workerPanel, "UI/Ledger", "avatar_box", new Point(1, 1));
                uiSim = new UISim(avatarBack);

                energyBar = new Bar(
                    workerPanel, new Point(8, 52), Bar.Color.Blue, 100, 114, Bar.Background.Standard);
                levelBar = new Bar(
                    workerPanel, new Point(8, 82), Bar.Color.Purple, 100, 114, Bar.Background.Standard);

                var statsBackground = new UISprite(
                    workerPanel, "UI/Ledger", "npc_stats_back", new Point(128, 18));

                // The stat rows come from StatsForShop, so an Inn slot gets an empty stat list.
                stats = new NPCStats(
                    statsBackground, 4, 2, 107, 14,
                    TextStyleEnum.BOLD_BLUE, false,
                    HireNewStaff.StatsForShop(shop), false);

                // The level caption defaults to the goods-store text. Only Apothecary, Blacksmith
                // and Inn replace it, and any other shop type keeps the default.
                string shopLevelName = TextManager.Get("UI_Ledger_GoodsStoreLevel");
                switch (shop.typeOfShop)
                {
                    case ShopType.Apothecary:
                        shopLevelName = TextManager.Get("UI_Ledger_ApothecaryLevel");
                        break;
                    case ShopType.Blacksmith:
                        shopLevelName = TextManager.Get("UI_Ledger_BlacksmithLevel");
                        break;
                    case ShopType.Inn:
                        shopLevelName = TextManager.Get("UI_Ledger_TavernLevel");
                        break;
                }

                var energyLabel = new UILabel(
                    workerPanel, "", new Rectangle(8, 36, 126, 16), UILabel.TextHAlignments.Left,
                    UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.BOLD_BLUE, false, true);
                energyLabel.TruncateWithEllipsis = true;
                energyLabel.SetText(TextManager.Get("UI_Ledger_Energy"));

                var levelLabel = new UILabel(
                    workerPanel, "", new Rectangle(8, 66, 126, 16), UILabel.TextHAlignments.Left,
                    UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.STANDARD, TextStyleEnum.BOLD_BLUE, false, true);
                levelLabel.TruncateWithEllipsis = true;
                levelLabel.SetText(shopLevelName);
            }

            /// <summary>
            /// The hire button shows while the block is selected or while the mouse is in use. The
            /// plain "hire" label shows only when neither is true, so exactly one of the two is
            /// visible at a time.
            /// </summary>
            protected override void Update()
            {
                hireButton.Visible = IsSelfSelected || Manager.UsingMouse;
                hire.Visible = !IsSelfSelected && !hireButton.Visible;
            }

            /// <summary>
            /// Shared handler: the slot's own hire button and the page's fire hint both call it.
            /// The result depends only on whether the slot has an employee.
            /// </summary>
            public void Clicked()
            {
                if (employee == null)
                {
                    HireNewStaff.Open(shop, this);
                }
                else
                {
                    PopUpBoxPrefab.PopUpSimpleText(
                        "UI_Ledger_FireQuestion", "UI_Ledger_Fire",
                        Fire, 0, UIRoot.ClickOutsideActions.Close, 180,
                        employee.DisplayName, null, true)
                        .AddCancelButton();
                }
            }

            /// <summary>
            /// The firing is deferred: the handler is attached to the root that is current when the
            /// confirmation is accepted, and that root is then asked to close. The worker is
            /// removed, the slot cleared and the shake played only after the popup has closed.
            /// </summary>
            void Fire()
            {
                Manager.CurrentRoot.AfterClose += () =>
                {
                    shop.FireWorker(employee);
                    SetSim(null);

                    Shake(1);
                };

                Manager.RequestCloseRoot();
            }

            /// <summary>
            /// With null, only the panel visibility changes. The worker widgets keep their old
            /// contents but are hidden.
            /// </summary>
            public void SetSim(Employee employee)
            {
                this.employee = employee;
                workerPanel.Visible = employee != null;
                emptyPanel.Visible = employee == null;

                if (employee != null)
                {
                    var npc = employee.LinkedNPC;
                    uiSim.SetSim(
                        npc, NewSprite.Origins.TopCenter,
                        null);
                    // Any mood value other than HAPPY or NEUTRAL shows the bad icon.
                    switch ((WorkerMood)employee.GetMood())
                    {
                        case WorkerMood.HAPPY:
                            mood.SetSprite("UI/Ledger/Icons", "mood_good");
                            break;
                        case WorkerMood.NEUTRAL:
                            mood.SetSprite("UI/Ledger/Icons", "mood_average");
                            break;
                        default:
                            mood.SetSprite("UI/Ledger/Icons", "mood_bad");
                            break;
                    }

                    name.SetText(npc.DisplayName);

                    pay.SetText($"{LabelHelper.BRASS}{employee.Wage}/{TextManager.Get("UI_hour")}");

                    // Stamina is clamped to the maximum so the bar never overfills. For example,
                    // stamina 120 against a maximum of 100 draws a full bar.
                    energyBar.Set(
                        (float)Math.Min(employee.CurrentStamina, Worker.MaxStamina),
                        (float)Worker.MaxStamina);

                    // XP level is drawn against a fixed scale of 5.
                    levelBar.Set(employee.GetXPLevel(), 5);

                    stats.SetSim(npc, true, null, false);
                }
            }
        }

        /// <summary>
        /// A modal picker: a scrollable list of available workers above a preview block. Choosing a
        /// worker and confirming hires them into the slot that opened the picker.
        /// </summary>
        class HireNewStaff : UIElementBase
        {
            private Shop shop;
            private HiredStaffBlock currentBlock;
            Employee selectedEmployee;

            /// <summary>
            /// Puts the picker on a new root that closes on an outside click or cancel. The extra
            /// cancel hint closes the same root through the manager.
            /// </summary>
            public static void Open(Shop shop, HiredStaffBlock currentBlock)
            {
                var root = UIManagerBase.Instance.AddNewRoot();
                root.ClickOutsideAction = ClickOutsideActions.Close;
                root.CloseOnCancel = CloseStyles.RETURN;

                new HireNewStaff(root, shop, currentBlock)
                    .Align(Aligns.Center);

                var cancelHint = new UI_ControlHint(
                   root, Corners.BottomRight, "UI_Cancel", UIManagerBase.Actions.Action3);
                cancelHint.Activated += root.Manager.RequestCloseRoot;
            }

            public HireNewStaff(
                UIElementBase parent, Shop shop, HiredStaffBlock currentBlock)
                : base(parent, new Rectangle(0, 0, 280, 324))
            {
                this.shop = shop;
                this.currentBlock = currentBlock;

                UINineSlice back = new UINineSlice(
                    this, UINineSlice.Types.Ledger_Hire_Paper,
                    new Rectangle(0, 0, Offset.Width, Offset.Height));

                var label = new UILabel(
                    back, TextManager.Get("UI_Ledger_ForHire"),
                    new Point(16, 6), UILabel.TextHAlignments.Left,
                    UILabel.TextVAlignments.Top, int.MaxValue,
                    UILabel.WriteStyles.STANDARD, 
                    TextStyleEnum.BOLD_RED, true);

                UINineSlice screenHolder = new UINineSlice(
                    back, UINineSlice.Types.Paper_Border_Light,
                    new Rectangle(16, 24, 252, 152));

                UIScrollableBox box = new UIScrollableBox(
                    screenHolder, new Rectangle(
                        4, 4, screenHolder.Offset.Width - 8, screenHolder.Offset.Height - 8));

                // The preview starts empty and is filled by each row's Selected handler.
                HiredStaffBlock hireBox = new HiredStaffBlock(back, shop, new Point(18, 184));
                hireBox.SetSim(null);

                // The candidate list depends on the shop's current workers, the region of the
                // shop's level and the shop itself, and is ordered by the NPC's ReverseName.
                var available = SimManager.GetAvailableWorkers(
                    shop.Workers, GameStatePlayGame.Overview.GetRegionForLevel(shop.LevelID), shop)
                    .OrderBy(a=>a.LinkedNPC.ReverseName)
                    .ToList();
                for (int i = 0; i < available.Count; i++)
                {
                    Employee sim = available[i];
                    // Rows are 18 pixels high and stacked by index, so row i sits at y = i × 18
                    // inside the scroll box.
                    UIEmpty employeePick = new UIEmpty(
                        box, new Rectangle(0, i * 18, box.Offset.Width - 16, 18));
                    employeePick.Selectable = true;
                    employeePick.ShowCursorForMouse = true;

                    var name = new UILabel(
                        employeePick, sim.Name,
                        new Point(0, 1), UILabel.TextHAlignments.Left,
                        UILabel.TextVAlignments.Top, int.MaxValue,
                        UILabel.WriteStyles.STANDARD, TextStyleEnum.BOLD_BLUE);
                    var pay = new UILabel(
                        employeePick, $"{LabelHelper.BRASS}{sim.Wage}/{TextManager.Get("UI_hour")}",
                        new Point(128, 1), UILabel.TextHAlignments.Left,
                        UILabel.TextVAlignments.Top, int.MaxValue,
                        UILabel.WriteStyles.STANDARD, TextStyleEnum.BOLD_BLUE);
                    // Selecting a row only previews the worker; pressing Action1 or left-clicking
                    // the row opens the hire question.
                    employeePick.Selected += () =>
                    {
                        hireBox.SetSim(sim);
                    };

                    var pressable = employeePick.AddFeature(
                        new UIFeature_Pressable(
                            employeePick, UIManagerBase.Actions.Action1,
                            mouseClick: UIFeature_Pressable.MouseClicks.LeftButton), true)
                        as UIFeature_Pressable;
                    pressable.Clicked += () =>
                    {
                        AskToHire(sim);
                    };

                    //line
                    if (i > 0)
                    {
                        // The separator is drawn at the top of every row except the first, so the
                        // lines fall between rows.
                        new ThreeSlice(
                            employeePick, "UI/Ledger", "line", new Point(2, 0),
                            employeePick.Offset.Width - 4, null);
                    }
                }

                // Subscribed on the picker's root, so the slot is updated whenever the picker
                // closes, whether or not a hire happened.
                Root.AfterClose += AfterClose;
            }

            /// <summary>
            /// selectedEmployee is set only by Hire, so closing without hiring leaves the slot
            /// unchanged.
            /// </summary>
            void AfterClose()
            {
                if (selectedEmployee != null)
                {
                    currentBlock.SetSim(selectedEmployee);

                    currentBlock.Shake(1, ShakeModes.Horizontal);
                }
            }

            /// <summary>
            /// The worker's name and wage are passed to the question text, and only its confirm
            /// button runs Hire.
            /// </summary>
            void AskToHire(Employee sim)
            {
                var popupBox = PopUpBoxPrefab.PopUpSimpleText(
                "UI_Ledger_HireQuestion", "UI_Ledger_Hire",
                delegate { Hire(sim); }, 0, UIRoot.ClickOutsideActions.Close, 180,
                sim.Name, sim.Wage.ToString(), true);

                popupBox.AddCancelButton();
            }

            /// <summary>
            /// The worker is appended straight to shop.Workers and remembered for AfterClose.
            /// Closing two roots removes both the confirmation popup and the picker, which then
            /// fires AfterClose and fills the slot.
            /// </summary>
            void Hire(Employee sim)
            {
                shop.Workers.Add(sim);

                selectedEmployee = sim;

                Manager.RequestCloseRoot(2);
            }

            /// <summary>
            /// Every listed shop type starts with stamina, speed and charm. Apothecary adds
            /// intelligence and constitution, Blacksmith adds strength and accuracy, and GoodsStore
            /// adds barter. Any other type, including Inn, gets an empty list.
            /// </summary>
            public static List<StatType> StatsForShop(Shop shop)
            {
                List<StatType> ret = new List<StatType>();
                switch (shop.typeOfShop)
                {
                    case ShopType.Apothecary:
                        ret.Add(StatType.STAMINA);
                        ret.Add(StatType.SPEED);
                        ret.Add(StatType.CHARM);

                        ret.Add(StatType.INTELLIGENCE);
                        ret.Add(StatType.CONSTITUTION);
                        break;

                    case ShopType.Blacksmith:
                        ret.Add(StatType.STAMINA);
                        ret.Add(StatType.SPEED);
                        ret.Add(StatType.CHARM);

                        ret.Add(StatType.STRENGTH);
                        ret.Add(StatType.ACCURACY);
                        break;

                    case ShopType.GoodsStore:
                        ret.Add(StatType.STAMINA);
                        ret.Add(StatType.SPEED);
                        ret.Add(StatType.CHARM);

                        ret.Add(StatType.BARTER);
                        break;
                }

                return ret;
            }
        }
    }
}
