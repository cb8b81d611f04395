/*
 * Runs a market-stall screen where the player sells one food item for a chosen number of in-game
 * hours. Open asks how many hours (1 to 8) to rent the stall, shows that number as the cost, and
 * blocks confirmation when the player's brass is short; confirming closes the prompt root and
 * builds the screen in a new root kept in Instance. The constructor puts the player into stall
 * mode and opens the item chooser straight away, and choosing an item sets requirePriceUpdate so
 * the next Update asks for a price. Each Update then advances the selling clock, charges rent per
 * hour, animates profit, spawns shoppers and closes the stall when time runs out.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Diagnostics;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI.Screens
{
    public class LemonadeStand : UIElementBase
    {
        /// <summary>
        /// Brass charged at the start of each selling hour, also subtracted from profit.
        /// </summary>
        const int RATE_PER_HOUR = 1;
        /// <summary>
        /// Number of Update calls that must pass between two shopper spawns.
        /// </summary>
        const int CHECK_COUNT = 300;
        InteractableObject stall;
        TimeSpan hoursToSell;
        UILabel timeLabel, itemLabel, priceLabel, profitLabel;
        int price;
        int hoursPassed;
        int profit, displayedProfit;
        bool requirePriceUpdate;
        /// <summary>
        /// Set only by Open's confirm callback, to the most recently opened stall screen.
        /// </summary>
        public static LemonadeStand Instance { get; private set; }

        #region Open

        public static void Open(InteractableObject stall)
        {
            // The number input passes the chosen hours to this callback; the popup root is closed
            // before the stall screen gets its own root.
            var box = PopUpBoxPrefab.PopUpNumberInput(TextManager.Get("UI_Lemon_Open"), 1, 8, "UI_OpenVerb", (int hours) => {
                UIManagerBase.Instance.RequestCloseRoot();
                Instance = new LemonadeStand(UIManagerBase.Instance.AddNewRoot(false, true, true),
                    stall, hours);
            });
            AddScrollOverride(box);
            var numberInput = box.FindChildRecursive(typeof(UINumberInput)) as UINumberInput;
            var button = box.Root.FindChildRecursive(typeof(UI_ControlHint)) as UI_ControlHint;
            // Keeps the confirm hint's cost text and affordability in step with the input, so 5
            // hours shows a cost of 5 and is disabled below 5 brass.
            numberInput.OnChange += (value) => {
                SetCostLabel(button, value);
            };
            box.AddCancelButton("UI_Cancel");
            SetCostLabel(button, numberInput.Value());
        }
        internal void StopStopwatch()
        {
            stopwatch.Stop();
        }

        private static void AddScrollOverride(UIElementBase parent)
        {
            // Scrolls the camera to 40 pixels above the centre of the object the player is
            // interacting with.
            new CameraOverride(parent).ScrollTo(GameStatePlayGame.player.ObjToInteract.Location.Center + new Point(0, -40));
        }
        private static void SetCostLabel(UIControlHintBase button, int cost)
        {
            button.SetText(TextManager.GetSub("UI_Lemon_OpenCost", StringCache.GetCost(cost)));
            button.Disabled = GameStatePlayGame.player.BrassCount >= cost ? DisabledValues.Enabled : DisabledValues.CantAfford;
        }

        #endregion

        LemonadeStand(UIElementBase parent, InteractableObject stall, int hours) : base(parent)
        {
            stopwatch = new Stopwatch();

            hoursToSell = new TimeSpan(hours, 0, 0);
            stopwatch.Start();
            GameStatePlayGame.player.SetPlayerMode(PlayerMode.SellingAtStall);
            // Starts below zero so the first Update sees hour 0 as new and charges the first hour
            // at once.
            hoursPassed = -1;
            Root.AllowInWorldDialogue = true;
            Root.HideMainOverlay = false;
            this.stall = stall;
            Root.BlurGameWorld = MonoProtoFramework.Blurer.Modes.None;
            Root.IsPausingTime = false;
            GameStatePlayGame.player.stall = stall;
            GameStatePlayGame.player.PositionAtStall();
            stall.OccupyItem(null); //don't allow other players to use this stall

            //upper outline
            var infoOutline = new UINineSlice(this, UINineSlice.Types.Message_Generic, new Rectangle(0, 0 + 32, 192, 20 * 4)).Align(Aligns.TopCenter) as UINineSlice;
            infoOutline.AddShadow(true);
            new UILabel(infoOutline, TextManager.Get("UI_Lemon_Price"), new Point(8, 24), UILabel.TextHAlignments.Left);
            new UILabel(infoOutline, TextManager.Get("UI_Lemon_Time"), new Point(8, 24 + 16), UILabel.TextHAlignments.Left);
            new UILabel(infoOutline, TextManager.Get("UI_Lemon_Profit"), new Point(8, 24 + 16 + 16), UILabel.TextHAlignments.Left);
            itemLabel = new UILabel(infoOutline, "", new Point(0, 24 - 16), UILabel.TextHAlignments.Center).Align(Aligns.TopCenter) as UILabel;
            priceLabel = new UILabel(infoOutline, "", new Point(-8, 24), UILabel.TextHAlignments.Right).Align(Aligns.TopRight) as UILabel;
            timeLabel = new UILabel(infoOutline, "", new Point(-8, 24 + 16), UILabel.TextHAlignments.Right).Align(Aligns.TopRight) as UILabel;
            profitLabel = new UILabel(infoOutline, "", new Point(-8, 24 + 16 + 16), UILabel.TextHAlignments.Right).Align(Aligns.TopRight) as UILabel;

            var button = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Close", UIManagerBase.Actions.DecisionNegative);
            button.Activated += AskClose;
            var button2 = new UI_ControlHint(Root, UIRoot.Corners.BottomCentral, "UI_Lemon_ChangeItem", UIManagerBase.Actions.DecisionMisc);
            button2.Activated += ChangeItem;
            var button3 = new UI_ControlHint(Root, UIRoot.Corners.BottomCentral, "UI_Lemon_ChangePrice", UIManagerBase.Actions.DecisionPositive);
            button3.Activated += () => ChangePrice();

            infoOutline.UpdatePosition();
            // Lifts the central bottom hints so they sit just under the info panel instead of at
            // the screen bottom.
            Root.CentralBottomControlHintOffset = -Root.Offset.Height + infoOutline.Offset.Bottom + 24 - 3; //show some background
            AddScrollOverride(this);

            // Opens the item chooser immediately; picking an item then sets requirePriceUpdate so
            // the price prompt follows.
            ChangeItem();
        }

        int newpersoncheck = CHECK_COUNT;

        protected override void Update()
        {
            var pl = GameStatePlayGame.player;
            // Eases the camera toward 40 pixels above the player on every frame.
            pl.cameraAdjust.SmoothAway(pl.MovementComp.Location.Center + new Point(0, -40));
            if (requirePriceUpdate)
            {
                // Opened without a cancel button, so a price must be set after each item change.
                ChangePrice(false);
                requirePriceUpdate = false;
            }

            // The clock only runs while game time is flowing, so pauses do not use up selling
            // time.
            if (GameStatePlayGame.player.ShouldTimeChange())
                stopwatch.Start();
            else
                stopwatch.Stop();

            // Converts real elapsed time to game hours, e.g. 90,000 ms with 60 seconds per hour
            // gives 1.5 hours.
            float hoursPast = stopwatch.ElapsedMilliseconds / 1000f / GameStatePlayGame.GetSecondsInHour();
            // Charges once per new whole hour and only for hours inside the rental, so a 3-hour
            // rental is charged at hours 0, 1 and 2. Resetting perHourCount starts a fresh shopper
            // quota for that hour.
            if ((int)hoursPast != hoursPassed && (int)hoursPast < hoursToSell.Hours)
            {
                hoursPassed = (int)hoursPast;
                GameStatePlayGame.player.ChangeBrass(-RATE_PER_HOUR);
                profit -= RATE_PER_HOUR;
                perHourCount = 0;
            }

            // Clears the stall's item once the player has none left at the stall's quality.
            if (stall.stall.ItemToSell >= 0 && GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(stall.stall.ItemToSell, stall.stall.newQuality.Value) <= 0)
                stall.stall.SetItem(-1); //remove if sold out of item

            // The fraction becomes minutes, so 1.5 hours is 1h30m, leaving 1h30m of a 3-hour
            // rental.
            TimeSpan hoursPassedTSpan = new TimeSpan((int)hoursPast, (int)((hoursPast % 1f) * 60f), 0);
            TimeSpan hoursRemaining = hoursToSell - hoursPassedTSpan;
            // Moves the shown profit one unit toward the real profit every second frame, so
            // changes count up or down gradually.
            if (Root.Frames % 2 == 0)
            {
                if (displayedProfit < profit)
                    displayedProfit += 1;
                if (displayedProfit > profit)
                    displayedProfit -= 1;
            }

            if (hoursRemaining.TotalMilliseconds <= 0)
                CloseStall();
            else
                timeLabel.SetText(StringCache.GetDuration(hoursRemaining.Hours, hoursRemaining.Minutes));

            profitLabel.SetText(StringCache.GetCost(displayedProfit));

            newpersoncheck -= 1;
            // A shopper spawns only when this hour's quota is not yet met and at least CHECK_COUNT
            // updates have passed since the last one.
            if (perHourCount < GetExpectedPeople() && newpersoncheck <= 0)
            {
                perHourCount += 1;
                newpersoncheck = CHECK_COUNT;
                var sim = SimManager.CreateScriptedNPCForCurrentHaven(GameStatePlayGame.GetNearbySpawnOffscreen(), ScriptedBehaviours.StallShopper);
                SimManager.AddTemporarySim(sim);
            }
        }
        Stopwatch stopwatch;
        int perHourCount;
        /// <summary>
        /// Shoppers per hour: 5 in a fae region, else 1 before hour 9, 3 from 9 until 18, and 2
        /// after that.
        /// </summary>
        int GetExpectedPeople()
        {
            if (GameStatePlayGame.IsInFaeRegion())
                return 5;
            if (GameStatePlayGame.TimeOfDay < 9)
                return 1;
            if (GameStatePlayGame.TimeOfDay < 18)
                return 3;
            return 2;
        }

        #region Choose Item

        private void ChangeItem()
        {
            var root = Manager.AddNewRoot(false, true, true);
            // The inventory is filtered to food, and its click action is replaced with SetItem.
            var inventory = new UIInventory(root, UIInventory.Configurations.GenericSelection, (Shop)null, null, game, false, FilterForItems.FOOD);
            inventory.AddMainInventoryTabs(UIInventory.AddTabsModes.Gift);
            var button = new UI_ControlHint(root, UIRoot.Corners.BottomLeft, "UI_Cancel", UIManagerBase.Actions.DecisionNegative);
            button.Activated += Manager.RequestCloseRoot;
            inventory.OverrideClickAction(SetItem);
        }

        #endregion

        /// <summary>
        /// Adds sale income to profit and refreshes the item label, which also updates the stall's
        /// stored quantity.
        /// </summary>
        public void AddMoneyMade(int money)
        {
            profit += money;
            SetNameLabel();
        }

        /// <summary>
        /// Accepts the clicked item only if the player holds at least one at that star rating; the
        /// result reports whether it was set.
        /// </summary>
        private bool SetItem(UIPickupableObject obj, bool inRing)
        {
            if (GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(obj.PickupableObject.UniqueID, obj.PickupableObject.StarRating) > 0)
            {
                stall.stall.SetItem(obj.PickupableObject.UniqueID, obj.PickupableObject.StarRating);
                SetNameLabel();
                requirePriceUpdate = true;
                return true;
            }
            return false;
        }
        private void AskClose()
        {
            // Asks for confirmation before closing early; CloseStall runs only on the confirm
            // choice.
            var box = PopUpBoxPrefab.PopUpSimpleText("UI_Lemon_CloseEarly", "UI_Lemon_Close", CloseStall);
            box.AddCancelButton("UI_Cancel");
        }
        private void CloseStall()
        {
            // Lets the player leave stall mode before every UI root is closed.
            GameStatePlayGame.player.LeavingStall();
            Manager.RequestCloseAllRoots();
        }
        private void SetNameLabel()
        {
            int itemId = stall.stall.ItemToSell;
            if (itemId < 0)
                itemLabel.SetText(TextManager.Get("UI_None"));
            // Uses rating 1 when the stall has no quality set. A positive count is copied into the
            // stall's quantity.
            int qty = GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(itemId, stall.stall.newQuality.HasValue ? stall.stall.newQuality.Value : 1);
            if (qty <= 0)
            {
                itemLabel.SetText(TextManager.Get("UI_None"));
                return;
            }
            stall.stall.quantity = qty;
            itemLabel.SetText(StringCache.GetItemTag(itemId, stall.stall.newQuality));
        }

        private void ChangePrice(bool canCancel = true)
        {
            // Prices run from 1 to 3 and start at the current price; clicking outside leaves the
            // prompt open.
            var box = PopUpBoxPrefab.PopUpNumberInput(TextManager.Get("UI_Lemon_SetPrice"), 1, 3, "UI_Set", (int a) => { SetPrice(a); }, UIRoot.ClickOutsideActions.DoNothing, false, false, price);
            if (canCancel)
                box.AddCancelButton("UI_Cancel");
        }
        private void SetPrice(int price)
        {
            this.price = price;
            // The price is stored both here and on the stall.
            stall.stall.setPrice = price;
            priceLabel.SetText(StringCache.GetCost(price));
        }
    }
}
