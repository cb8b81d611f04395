/*
 * Shows a pick-one-item screen: up to three items from a fixed catalogue appear as cards with a
 * shared title and description panel, and confirming one records it on the player and hands over
 * its reward. Open builds a new UI root and the private constructor fills the cards at once from
 * save data: the first three catalogue entries, all free, before the sandbox is entered, otherwise
 * the save's list of available entries. Each Choice card moves itself into a confirmation popup
 * when pressed and either returns to its laid-out spot on cancel or runs Take on confirm. The
 * outer Update keeps the text panel in step with the selected card and closes the screen once
 * enough cards have left it.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Screens
{
    class FairweatherItemChoice : UIElementBase
    {
        public const string TAG = "FairweatherItemChoice";
        /// <summary>
        /// Catalogue shared by every instance, filled once by the static constructor with keys 0 to
        /// 22; candidate lists hold these keys, and a key missing here makes the dictionary indexer
        /// in CheckCurrentYearChoices throw.
        /// </summary>
        static public Dictionary<int, FairweatherItem> allItems;

        /// <summary>
        /// Card elements in the same order as choices, so the layout loop can pair uiChoices[i]
        /// with choices[i].
        /// </summary>
        private List<Choice> uiChoices;
        /// <summary>
        /// Items actually shown this time: the candidates minus those already owned, capped at
        /// three.
        /// </summary>
        private List<FairweatherItem> choices = new List<FairweatherItem>();
        private List<int> currentYearChoices; //index to all items dictionary
        private UILabel title;
        private UILabel description;

        public bool ChoicesAvailable
        {
            get
            {
                // False when the candidate list was empty or every candidate was already owned.
                return choices.Count > 0;
            }
        }

        /// <summary>
        /// Set by a card's Take once the player confirms an item.
        /// </summary>
        public bool PickedOne;
        /// <summary>
        /// True only on the pre-sandbox path, where every card shows the free label instead of a
        /// year cost.
        /// </summary>
        bool allFree;

        static FairweatherItemChoice()
        {
            allItems = new Dictionary<int, FairweatherItem>();
            allItems = new Dictionary<int, FairweatherItem>(10);

            // Each entry pairs a sprite index, the item id used by Take's switch, and yearCost,
            // which is shown on the card and charged as tax when taken inside the sandbox.
            allItems.Add(0, new FairweatherItem()
            {
                sprite = 44295,
                itemID = FairweatherItemID.Clock,
                yearCost = 2, 
            });
            allItems.Add(1, new FairweatherItem()
            {
                sprite = 44296,
                itemID = FairweatherItemID.GluttonTrough,
                yearCost = 1,
            });
            allItems.Add(2, new FairweatherItem()
            {
                sprite = 44298,
                itemID = FairweatherItemID.WoodenKey,
                yearCost = 3,
            });
            allItems.Add(3, new FairweatherItem()
            {
                sprite = 44374,
                itemID = FairweatherItemID.HomeSweetHome,
                yearCost = 5,
            });
            allItems.Add(4, new FairweatherItem()
            {
                sprite = 44555,
                itemID = FairweatherItemID.ForgetMeSeeds,
                yearCost = 1,
            });
            allItems.Add(5, new FairweatherItem()
            {
                sprite = 44556,
                itemID = FairweatherItemID.Mirror,
                yearCost = 3,
            });
            allItems.Add(6, new FairweatherItem()
            {
                sprite = 44297,
                itemID = FairweatherItemID.WatermanReminder,
                RequiresItemID = 0,
                yearCost = 2,
            });
            allItems.Add(7, new FairweatherItem()
            {
                sprite = 44557,
                itemID = FairweatherItemID.ForgivenessVase,
                yearCost = 2,
            });
            allItems.Add(8, new FairweatherItem()
            {
                sprite = 44558,
                itemID = FairweatherItemID.JudithCharm,
                yearCost = 4,
            });
            allItems.Add(9, new FairweatherItem()
            {
                sprite = 44559,
                itemID = FairweatherItemID.Turdis,
                yearCost = 5,
            });
            allItems.Add(10, new FairweatherItem()
            {
                sprite = 44811,
                itemID = FairweatherItemID.Terrarium,
                yearCost = 5,
            });
            allItems.Add(11, new FairweatherItem()
            {
                sprite = 36850,
                itemID = FairweatherItemID.Calmonica,
                yearCost = 3,
            });
            allItems.Add(12, new FairweatherItem()
            {
                sprite = 36849,
                itemID = FairweatherItemID.FogHorn,
                yearCost = 2,
            });
            allItems.Add(13, new FairweatherItem()
            {
                sprite = 36853,
                itemID = FairweatherItemID.Snowglobe,
                yearCost = 3,
            });
            allItems.Add(14, new FairweatherItem()
            {
                sprite = 36854,
                itemID = FairweatherItemID.WutherRing,
                yearCost = 3,
            });
            allItems.Add(15, new FairweatherItem()
            {
                sprite = 36857,
                itemID = FairweatherItemID.HiyaSyntheticBucket,
                yearCost = 3,
            });
            allItems.Add(16, new FairweatherItem()
            {
                sprite = 36848,
                itemID = FairweatherItemID.Bugpass,
                yearCost = 2,
            });
            allItems.Add(17, new FairweatherItem()
            {
                sprite = 36860,
                itemID = FairweatherItemID.InspectGadget,
                yearCost = 2,
            });
            allItems.Add(18, new FairweatherItem()
            {
                sprite = 36847,
                itemID = FairweatherItemID.SeedReplicatron,
                yearCost = 2,
            });
            allItems.Add(19, new FairweatherItem()
            {
                sprite = 36851,
                itemID = FairweatherItemID.WasteNot,
                yearCost = 4,
            });
            allItems.Add(20, new FairweatherItem()
            {
                sprite = 36852,
                itemID = FairweatherItemID.DivineDiviner,
                yearCost = 2,
            });
            allItems.Add(21, new FairweatherItem()
            {
                sprite = 36855,
                itemID = FairweatherItemID.MachineTool,
                yearCost = 4,
            });
            allItems.Add(22, new FairweatherItem()
            {
                sprite = 36856,
                itemID = FairweatherItemID.ChemistrySet,
                yearCost = 4,
            });
        }

        /// <summary>
        /// The only way to build this screen, since the constructor is private; it creates a fresh
        /// root tagged TAG and forces the cursor visible.
        /// </summary>
        public static FairweatherItemChoice Open()
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true);
            root.Tag = TAG;
            root.Cursor.AlwaysVisible = true;
            return new FairweatherItemChoice(root);
        }

        private FairweatherItemChoice(UIElementBase parent) : base(parent, false)
        {
            CheckCurrentYearChoices();
        }

        /// <summary>
        /// Fills choices from save data, then builds the text panel and lays the cards out side by
        /// side; it runs once, from the constructor.
        /// </summary>
        private void CheckCurrentYearChoices()
        {
            choices = new List<FairweatherItem>(3);
            currentYearChoices = new List<int>(3);

            // The first visit offers catalogue keys 0, 1 and 2 at no cost and adds no leave hint,
            // so the player has to pick one.
            if (!GameStatePlayGame.saveData.PlayerData.EnteredSandbox) //has not entered sandbox yet.
            {
                currentYearChoices.Add(0);
                currentYearChoices.Add(1);
                currentYearChoices.Add(2);
                allFree = true;
                // Called after the three fixed keys are queued, so this visit's choices do not
                // come from the list it produces.
                GameStatePlayGame.saveData.UpdateFairweatherItemsOnceYearly(); //cause we will now entering sandbox.
            }
            else
            {
                currentYearChoices.AddRange(GameStatePlayGame.saveData.AvailableFairweatherItems);
                // Inside the sandbox the player may leave without taking anything; the Back action
                // closes this root and returns to the sandbox.
                var controlHint = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Leave", UIManagerBase.Actions.Back);
                controlHint.Activated += delegate
                {
                    Root.Manager.RequestCloseRoot();
                    GameStatePlayGame.SandboxReturnFromFairweather();
                };
            }
            for (int i = 0; i < currentYearChoices.Count; i++)
            {
                // Skips any candidate whose key is already in the player's FairweatherItems list;
                // the loop stops after three kept items, so longer lists are cut.
                if (!GameStatePlayGame.saveData.PlayerData.FairweatherItems.Contains(currentYearChoices[i]))
                    choices.Add(allItems[currentYearChoices[i]]);
                if (choices.Count == 3)
                    break;
            }

            // Top inset of the description label inside the panel, also added into the panel's
            // height below.
            const int MAX_ADJUST = 20;

            // Panel sits below the root's vertical middle; its height of 64 is replaced after the
            // cards are measured.
            UINineSlice bg = new UINineSlice(this, UINineSlice.Types.Paper_Central, new Rectangle(0, Root.Offset.Height / 2 + 16, 328, 64), UINineSliceBase.Modes.Padded, true, ScrollBar.Styles.Inventory).Align(Aligns.TopCenter) as UINineSlice;
            description = new UILabel(bg, "", new Rectangle(12, MAX_ADJUST, 304, 40), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Regular, TextStyleEnum.List_Popups);
            ThreeSlice threeshadow = new ThreeSlice(bg, "UI/ThreeSlice", "paper_title_shadow", new Point(0, -12), 32, null, 0, false, false, TextStyleEnum.Unspecified, true, false, null).Align(Aligns.TopCenter) as ThreeSlice;
            title = new UILabel(threeshadow, "", new Point(0, 6), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Regular, TextStyleEnum.List_Popups_HighEmphasis).Align(Aligns.TopCenter) as UILabel;

            const int CHOICE_WIDTH = 48;
            const int CHOICE_HEIGHT = 64;
            const int OFFSET = 16;
            int fullDescriptionWidth = CHOICE_WIDTH;
            int fullTitleWidth = CHOICE_HEIGHT;
            int yOffset = 0;
            uiChoices = new List<Choice>(choices.Count);
            // Each card's texts are pushed into the shared labels only to measure them; after the
            // loop the labels hold the last item's text until Update shows the selected one.
            for (int i = 0; i < choices.Count; i++)
            {
                Choice choice = new Choice(this, new Point(0, Root.Offset.Height / -2 - OFFSET), choices[i], i, allFree).Align(Aligns.BottomCenter) as Choice;
                fullDescriptionWidth = Math.Max(fullDescriptionWidth, choice.TextWidth);
                title.SetText(choice.Item.Name);
                description.SetText(choice.Item.Description);
                fullTitleWidth = Math.Max(fullTitleWidth, title.RenderedWidth);
                yOffset = Math.Max(yOffset, description.RenderedHeight);
                uiChoices.Add(choice);
                choice.AnimateIn(AnimationTypes.Pop, 1, 1, i * 15);
            }
            // Panel height is the tallest description plus inset and margin, e.g. a 30-pixel
            // description gives 30 + 20 + 16 = 66.
            bg.Offset.Height = yOffset + MAX_ADJUST + OFFSET;
            description.Offset.Height = bg.Offset.Height;

            // Card width is the widest cost label (at least 48) plus 32, and cards are spaced by
            // that width plus 16. For a widest label of 40 the width is 48 + 32 = 80, spacing 96,
            // and three cards land at x = -96, 0 and 96; two cards land at -48 and 48, so the row
            // stays centred.
            fullDescriptionWidth += 32;
            int innerOffset = fullDescriptionWidth + OFFSET;
            for (int i = 0; i < choices.Count; i++)
                uiChoices[i].SetWidthAndPosition((choices.Count - 1) * innerOffset / -2 + i * innerOffset, fullDescriptionWidth);

            // The title backing is sized to the widest measured name plus 24 so every name fits.
            threeshadow.Offset.Width = fullTitleWidth + 24;
        }

        /// <summary>
        /// One item card: a holder sprite with the item icon, a golden strip with the cost, and a
        /// press handler that opens the confirmation popup.
        /// </summary>
        class Choice : UIElementBase
        {
            public FairweatherItem Item{ get; private set; }
            /// <summary>
            /// The card's home parent; comparing Parent with it tells whether the card still sits
            /// in the row or has been moved into a popup.
            /// </summary>
            UIElementBase originalParent;
            FairweatherItemChoice fairweatherItemChoice;
            UIElementBase container;
            UILabel label;
            /// <summary>
            /// Rendered width of the cost label, read by the layout loop to size all cards alike.
            /// </summary>
            public int TextWidth
            {
                get
                {
                    return label.RenderedWidth;
                }
            }
            ThreeSlice threeSlice;
            /// <summary>
            /// Display-only object built from the catalogue entry so the standard item widget can
            /// draw its icon, name and description; Take also shows it in the new-item popup.
            /// </summary>
            PickupableObject fakeObject;
            UIFeature_Pressable pressable;
            bool playedSound;
            /// <summary>
            /// Position in the row, used to vary the appear sound.
            /// </summary>
            int number;

            /// <summary>
            /// Starts at 82 by 69; the width is replaced later by SetWidthAndPosition.
            /// </summary>
            public Choice(FairweatherItemChoice parent, Point offset, FairweatherItem item, int number, bool free) : base(parent, new Rectangle(offset.X, offset.Y, 82, 69 ))
            {
                originalParent = parent;
                fairweatherItemChoice = parent;
                this.number = number;
                container = new UIEmpty(this, new Rectangle(0, 0, Offset.Width, Offset.Height));
                Item = item;
                UIElementBase choiceHolder = new UISprite(container, "UI/Misc", "itemholder_base_gold").Align(Aligns.TopCenter);

                fakeObject = new PickupableObject();
                fakeObject.UniqueID = 1;
                fakeObject.spriteIdx = item.sprite;
                fakeObject.OverrideDisplayName = item.Name;
                fakeObject.OverrideDisplayDescription = item.Description;
                new UIPickupableObject(choiceHolder, fakeObject, UIPickupableObject.Features.None, null, new Point(0, -2)) { DrawQuantity = UIPickupableObject.NumberModes.None, DrawStars = false, }.Align(Aligns.Middle);
                threeSlice = new ThreeSlice(container, "UI/ThreeSlice", "golden", Point.Zero, Offset.Width, null, 0, false, true, TextStyleEnum.Unspecified, true, false, null).Align(Aligns.BottomCenter) as ThreeSlice;
                // Cost text: the free label when allFree, "1 " plus the singular word for a cost
                // of 1, otherwise the number and the plural word, e.g. yearCost 3 gives "3 "
                // followed by the UI_years text.
                string cost = free ? TextManager.Get("UI_Fairweather_Free") :  item.yearCost == 1 ? "1 " + TextManager.Get("UI_year") : string.Format("{0} {1}", item.yearCost, TextManager.Get("UI_years"));
                label = new UILabel(threeSlice, cost, new Point(0, 3), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Regular, TextStyleEnum.Button_White).Align(Aligns.TopCenter) as UILabel;
                pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Accept, null, UIFeature_Pressable.MouseClicks.Left)) as UIFeature_Pressable;
                pressable.Clicked += Ask;
            }

            /// <summary>
            /// Also copies the new location into originalOffset so the cancel path in Ask restores
            /// the card to its laid-out spot, not the starting one.
            /// </summary>
            public void SetWidthAndPosition(int x, int width)
            {
                Offset.X = x;
                Offset.Width = width;
                container.Offset.Width = width;
                threeSlice.Offset.Width = width;
                originalOffset.Location = Offset.Location;
            }

            protected override void Update()
            {
                // Plays once, on the first visible frame; the third argument grows with the card's
                // index (0, 0.125, 0.25), so the three cards sound different as they pop in.
                if(!playedSound && Visible)
                {
                    SoundManager.Play("UI_Accept", 1, number/8.0f);
                    playedSound = true;
                }

                // Pressed cards drop their contents 2 pixels, but only while still in the row.
                if(Parent == originalParent)
                    container.Offset.Y = pressable.State == UIFeature_Pressable.States.Pressed ? 2 : 0;
            }

            /// <summary>
            /// Moves this card into a confirmation popup; the guard keeps a card already in the
            /// popup from opening another one.
            /// </summary>
            void Ask()
            {
                if (Parent != originalParent)
                    return;
                PopUpBoxPrefab popup = PopUpBoxPrefab.PopUpSimpleText("UI_Fairweather_Confirm", "UI_Take", Take, width: 180, clickOutside: UIRoot.ClickOutsideActions.Ignore, substitute: Item.Name);
                // Cancel undoes everything done below: back to the home parent at its laid-out
                // offset, popped in again and made selectable.
                popup.AddCancelButton("UI_Cancel", () =>
                {
                    SetParent(originalParent, false);
                    Offset = OriginalOffset;
                    AnimateIn(AnimationTypes.Pop, 2, 1, 0);
                    Selectable = true;
                });
                // Reparenting takes the card out of the row, which drops the outer Update's count
                // of cards still owned by this screen.
                SetParent(popup.Root, false);
                Offset.X = 0;
                Offset.Y = -220;
                UpdatePosition(true);
                Selectable = false;
            }

            /// <summary>
            /// Runs when the popup's take button is confirmed: marks the pick, closes the top root,
            /// records the item id on the player, clears the pending-choice flag and reports the
            /// purchase.
            /// </summary>
            void Take()
            {
                fairweatherItemChoice.PickedOne = true;
                UIManagerBase.Instance.RequestCloseRoot();
                GameStatePlayGame.saveData.PlayerData.FairweatherItems.Add((int)Item.itemID);
                GameStatePlayGame.StartFairweatherChoices = false;
                AchievementEventManager.OnFairweatherItemPurchased();
                // In the sandbox the tax entry is the item's own text key and year cost; on the
                // first, free pick a fixed entry costing 5 is added instead.
                if (GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
                    GameStatePlayGame.saveData.PlayerData.tax.TaxedItems.Add(new FWTaxedItem(Item.TextKey, Item.yearCost));
                else
                    GameStatePlayGame.saveData.PlayerData.tax.TaxedItems.Add(new FWTaxedItem("UI_Tax_Kynseed", 5));
                // Items with an inventory counterpart are given as pickups; items that reach the
                // default case get only a new-item popup built from fakeObject.
                switch (Item.itemID)
                {
                    case FairweatherItemID.WoodenKey:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Wooden_Key)); break;
                    case FairweatherItemID.HomeSweetHome:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Home_Sweet_Home)); break;
                    case FairweatherItemID.ForgetMeSeeds:
                        //add seed, add 3 objects of seed to inventory
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Forget_Me_Yet_Seed)); 
                        GameStatePlayGame.player.StoreObject(LootManager.GetMasterItemEntryFromUID(ItemLookup.Forget_Me_Yet_Seed));
                        GameStatePlayGame.player.StoreObject(LootManager.GetMasterItemEntryFromUID(ItemLookup.Forget_Me_Yet_Seed));
                        GameStatePlayGame.player.StoreObject(LootManager.GetMasterItemEntryFromUID(ItemLookup.Forget_Me_Yet_Seed));
                        break;
                    case FairweatherItemID.JudithCharm:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Judith_s_Charming_Charmer_Charm));
                        break;
                    case FairweatherItemID.Terrarium:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Terrarium));
                        break;
                    case FairweatherItemID.Calmonica:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Calmonica));
                        break;
                    case FairweatherItemID.FogHorn:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Fog_Horn));
                        break;
                    case FairweatherItemID.Snowglobe:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Snowglobe));
                        break;
                    case FairweatherItemID.WutherRing:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Wuther_Ring));
                        break;
                    case FairweatherItemID.HiyaSyntheticBucket:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Hiya_s_Synthetic_Bucket));
                        break;
                    case FairweatherItemID.DivineDiviner:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Divine_Diviner));
                        break;
                    case FairweatherItemID.WasteNot:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Waste_Not));
                        break;
                    case FairweatherItemID.ChemistrySet:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Chemistry_Set));
                        break;
                    case FairweatherItemID.MachineTool:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Machine_Tool));
                        break;
                    case FairweatherItemID.Bugpass:
                        GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Professer_Bugpass));
                        break;
                    default:
                        PopupTextMessage.OpenNewItem(fakeObject, NewItemTypes.Item);
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps the title and description panel showing the currently selected card, then decides
        /// whether this screen should close.
        /// </summary>
        protected override void Update()
        {
            if(Root.SelectedElement is Choice selectedChoice)
            {
                description.SetText(selectedChoice.Item.Description);
                title.SetText(selectedChoice.Item.Name);
            }
            if (Root.IsCurrentRootOrOverlay)
            {
                // Counts cards still parented to this screen; a card moved into a popup is not
                // counted.
                int count = 0;
                foreach (var child in uiChoices)
                    if (child.Parent == this)
                        count++;

                // Waiting until no close requests are pending keeps this from asking to close the
                // root a second time while an earlier close is still in progress.
                if(Root.IsCurrentRootOrOverlay && Manager.AwaitCloseRoots == 0)
                {
                    // Before the sandbox any count below three closes the screen and moves on to
                    // the tax breakdown; this also happens at once if any of keys 0 to 2 was
                    // already owned, since fewer than three cards were built.
                    if (!GameStatePlayGame.saveData.PlayerData.EnteredSandbox && count < 3)
                    {
                        Manager.RequestCloseRoot();
                        GameStatePlayGame.player.PrepForTaxBreakdown();
                    }
                    else if(count == 0)
                    {
                        // Inside the sandbox the screen closes by itself only when no card is
                        // left, such as when every available item was already owned.
                        Manager.RequestCloseRoot();
                        GameStatePlayGame.SandboxReturnFromFairweather();
                    }
                }
            }
        }
    }
}
