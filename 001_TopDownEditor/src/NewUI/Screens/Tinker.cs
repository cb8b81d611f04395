/*
 * Runs the Tinker NPC's shop-specialisation screen. OpenDialogue shows a conversation with Buy and
 * Leave options, plus Assign once any specialisation is unlocked. OpenBuy swaps that dialogue root
 * for a new root hosting Tinker. Tinker stacks nine Upgrade rows under three shop-type headers,
 * with a description panel beside them. Each row decides from save data whether it is locked,
 * already bought or purchasable, and writes its title and description into the parent's labels
 * while selected. Buying goes through a confirmation popup, deducts brass, records the
 * specialisation and then opens AssignSpecialisations for that shop type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using static MonoProtoFramework.Blurer;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI.Screens
{
    class Tinker : UIElementBase
    {
        /// <summary>
        /// One purchasable specialisation for one shop type; its locked, bought or purchasable
        /// state is fixed in the constructor from save data.
        /// </summary>
        class Upgrade : UIElementBase
        {
            int cost;
            /// <summary>
            /// Set at construction when the specialisation is already held, or at the end of Buy;
            /// it stops the press animation in Update.
            /// </summary>
            bool bought;
            UIElementBase slice;
            /// <summary>
            /// Stays null when no shop of this type is owned or the specialisation is already held,
            /// which is why Update null-checks it.
            /// </summary>
            UIFeature_Pressable pressable;

            ShopSpecialisation specialisation;
            ShopType shopType;

            UILabel costLabel;

            Tinker tinker;

            /// <summary>
            /// Horizontal indent of the slice, eased toward 0 while this row is selected and toward
            /// 4 otherwise.
            /// </summary>
            float offset;

            /// <summary>
            /// y is the row's top inside the scroll box; rows are 27 tall and the caller spaces
            /// them 28 apart.
            /// </summary>
            public Upgrade(Tinker tinker, UIElementBase parent, ShopType shopType, ShopSpecialisation specialisation, int cost, int y) 
                : base(parent, new Rectangle(0, y, 220, 27), true)
            {
                this.tinker = tinker;
                this.specialisation = specialisation;
                this.shopType = shopType;
                this.cost = cost;

                // True when at least one owned shop id resolves to a shop of this type.
                bool shopOwned = false;

                foreach (int shopID in GameStatePlayGame.saveData.PlayerData.ShopsOwned)
                {
                    Shop shop = GameStatePlayGame.saveData.GetShopForHomeID(shopID);
                    if (shop.typeOfShop == shopType)
                    {
                        shopOwned = true;
                    }
                }

                // Inset 4 pixels and one pixel shorter than the row, leaving a gap between rows
                // placed 28 apart.
                slice = new UINineSlice(this, UINineSlice.Types.NoticeBoard_Paper_Event, new Rectangle(4, 0, Offset.Width, Offset.Height - 1));

                offset = 4;

                // Without an owned shop of this type the row shows only a padlock message and gets
                // no cost label or click handler.
                if (shopOwned)
                {
                    new UILabel(slice, TextManager.Get("Text_TU_Name_" + specialisation), new Point(16, 2)).Align(Aligns.TopLeft);
                    costLabel = new UILabel(slice, TextManager.GetSub("UI_Tinker_Buy", StringCache.Get(cost), null), new Point(-16, 2), UILabel.TextHAlignments.RIGHT).Align(Aligns.TopRight) as UILabel;
                    if (GameStatePlayGame.saveData.PlayerData.HasSpecialisation(specialisation))
                    {
                        costLabel.SetText(TextManager.Get("UI_Tinker_Bought"));
                        bought = true;
                    }
                    else
                    {
                        // Only unbought rows can be clicked, so Buy always finds costLabel set.
                        pressable = AddFeature(new UIFeature_Pressable(this)) as UIFeature_Pressable;
                        pressable.Clicked += Clicked;
                    }
                }
                else
                {
                    new UILabel(slice, LabelHelper.PADLOCK + " " + TextManager.Get("UI_Tinker_NoShops"), new Point(0, 2), UILabel.TextHAlignments.CENTER).Align(Aligns.Top);
                }
            }

            protected override void Update()
            {
                if (pressable != null && !bought)
                {
                    // While pressed, the slice drops one pixel below its original position; it
                    // returns once released.
                    slice.Offset.Y = slice.OriginalOffset.Y + (pressable.State == UIFeature_Pressable.States.Pressed ? 1 : 0);
                }
                if (JustSelected)
                {
                    string key = string.Format("UI_Tinker_Description_{0}", specialisation);
                    tinker.descriptionLabel.SetText(TextManager.Get(key));
                    tinker.titleLabel.SetText(TextManager.Get(string.Format("UI_ShopSpecialisation_{0}", specialisation)));
                }
                // Each update closes 30% of the gap to the target, e.g. leaving selection from 0
                // gives 1.2, 2.04, 2.63…; the int cast truncates this to 1, 2, 2.
                offset += ((Root.SelectedElement == this ? 0 : 4) - offset) * 0.3f;
                slice.Offset.X = (int)offset;
            }

            void Clicked()
            {
                // Checked again at click time, so an already held specialisation opens nothing.
                if (!GameStatePlayGame.saveData.PlayerData.HasSpecialisation(specialisation))
                {
                    // Equal brass is enough, e.g. 5000 brass buys a 5000 upgrade.
                    if (cost <= GameStatePlayGame.player.BrassCount)
                    {
                        // The popup opens on a new root; confirming calls Buy, cancelling closes
                        // that root. The specialisation and shop-type names are passed in for the
                        // question text.
                        new PopUpBoxPrefab(Manager.AddNewRoot(), "UI_Tinker_BuyQuestion", "UI_Buy", Buy, "UI_Cancel", Manager.RequestCloseRoot, UIRoot.ClickOutsideActions.Close, true, UINineSlice.Types.Message_Generic, TextManager.Get(specialisation), TextManager.Get(shopType));
                    }
                    else
                    {
                        PopUpBoxPrefab.PopUpSimpleText("UI_CannotAfford");
                    }
                }
            }

            /// <summary>
            /// Records the unlock, pays, relabels, closes the confirmation root, then opens the
            /// assignment screen; setting bought last stops Update's press offset.
            /// </summary>
            void Buy()
            {
                // Stored as an int; OpenDialogue offers Assign only when this list is non-empty.
                GameStatePlayGame.saveData.PlayerData.UnlockedSpecialisations.Add((int)specialisation);
                GameStatePlayGame.player.ChangeBrass(-cost);
                costLabel.SetText(TextManager.Get("UI_Tinker_Bought"));
                Manager.RequestCloseRoot();
                AssignSpecialisations(shopType);
                bought = true;
            }

            void AssignSpecialisations(ShopType type)
            {
                TopDownEditor.NewUI.Screens.AssignSpecialisations.Open(type);
            }
        }

        /// <summary>
        /// Shared by all Upgrade rows; both stay empty until a row is selected.
        /// </summary>
        UILabel titleLabel;
        UILabel descriptionLabel;

        public static void OpenDialogue(ScriptSimBase sim)
        {
            // Read before the dialogue is built, so the Assign option reflects unlocks made before
            // opening.
            bool assigned = GameStatePlayGame.saveData.PlayerData.UnlockedSpecialisations.Count > 0;
            var root = UIManagerBase.Instance.AddNewRoot();
            root.BlurGameWorld = Blurer.Modes.Quick;

            string intro = "UI_Tinker_Ask";
            // The first meeting uses the intro text and marks the NPC's name as known, so later
            // visits get the shorter question.
            if (!GameStatePlayGame.player.KnowsInfo(InfoType.NAME, sim.UniqueID))
            {
                intro = "UI_Tinker_Intro";
                GameStatePlayGame.player.AddKnownInfo(sim as ScriptSim_NPC, InfoType.NAME);
            }
            var window = new DialogueConversation(root, sim, DialogueConversation.Modes.FullText, TextManager.Get(intro));
            window.AddOption("UI_Buy", OpenBuy, DialogueConversation.OptionButtons.Accept);

            if (assigned)
            {
                window.AddOption("UI_Assign", OpenAssign, DialogueConversation.OptionButtons.AltAccept);
            }

            window.AddOption("UI_Leave", root.Manager.RequestCloseRoot, DialogueConversation.OptionButtons.Cancel);

        }

        /// <summary>
        /// Closes the dialogue root before opening the assignment screen with no shop type given.
        /// </summary>
        static void OpenAssign()
        {
            UIManagerBase.Instance.RequestCloseRoot();
            AssignSpecialisations.Open(null);
        }

        /// <summary>
        /// The constructor attaches the menu to the new root, so the local reference is not needed
        /// afterwards.
        /// </summary>
        static void OpenBuy()
        {
            UIManagerBase.Instance.RequestCloseRoot();
            UIRoot root = UIManagerBase.Instance.AddNewRoot();

            Tinker menu = new Tinker(root);
        }

        Tinker(UIElementBase parent) : base(parent)
        {
            var sheet = new ThreeSlice(this, "UI/ThreeSlice", "tinker", new Point(-146, 23))
                .Align(Aligns.Center) as UIElementBase;
            var scrollable = new UIScrollableBox(sheet, new Rectangle(32, 8, sheet.Offset.Width - 64, 240), UINineSlice.Types.Invisible, true, false, 16, false, ScrollBar.Styles.Paper) as UIScrollableBox;
            var desc = new UINineSlice(this, UINineSlice.Types.Tinker_Description, new Rectangle(164, 0, 304, 256))
                .Align(Aligns.Center);
            var scrollable2 = new UIScrollableBox(desc, new Rectangle(8, 16, desc.Offset.Width - 16, desc.Offset.Height - 24), UINineSlice.Types.Invisible, true, true, 16, true, ScrollBar.Styles.Paper);
            titleLabel = new UILabel(scrollable2, "", new Point(), UILabel.TextHAlignments.CENTER) { LineHeight = 16 }.Align(Aligns.Top) as UILabel;
            descriptionLabel = new UILabel(scrollable2, "", new Rectangle(0, 24, scrollable2.Offset.Width, 0)) { LineHeight = 16 } as UILabel;

            // Headers take 16 pixels and rows 28: Fishmonger at 24, Bakery 52, Greengrocer 80,
            // Apothecary header 108, and so on to JewelryStore at 280, past the 240-pixel box, so
            // the list scrolls.
            int y = 8;
            new UILabel(scrollable, TextManager.Get(ShopType.GoodsStore), new Point(0, y), UILabel.TextHAlignments.CENTER).Align(Aligns.Top);
            y += 16;
            // All nine specialisations cost 5000.
            new Upgrade(this, scrollable, ShopType.GoodsStore, ShopSpecialisation.Fishmonger, 5000, y);
            y += 28;
            new Upgrade(this, scrollable, ShopType.GoodsStore, ShopSpecialisation.Bakery, 5000, y);
            y += 28;
            new Upgrade(this, scrollable, ShopType.GoodsStore, ShopSpecialisation.Greengrocer, 5000, y);
            y += 28;

            new UILabel(scrollable, TextManager.Get(ShopType.Apothecary), new Point(0, y), UILabel.TextHAlignments.CENTER).Align(Aligns.Top);
            y += 16;
            new Upgrade(this, scrollable, ShopType.Apothecary, ShopSpecialisation.ExoticCures, 5000, y);
            y += 28;
            new Upgrade(this, scrollable, ShopType.Apothecary, ShopSpecialisation.PotionShop, 5000, y);
            y += 28;
            new Upgrade(this, scrollable, ShopType.Apothecary, ShopSpecialisation.Herbalist, 5000, y);
            y += 28;

            new UILabel(scrollable, TextManager.Get(ShopType.Blacksmith), new Point(0, y), UILabel.TextHAlignments.CENTER).Align(Aligns.Top);
            y += 16;
            new Upgrade(this, scrollable, ShopType.Blacksmith, ShopSpecialisation.WeaponsStore, 5000, y);
            y += 28;
            new Upgrade(this, scrollable, ShopType.Blacksmith, ShopSpecialisation.ToolShop, 5000, y);
            y += 28;
            new Upgrade(this, scrollable, ShopType.Blacksmith, ShopSpecialisation.JewelryStore, 5000, y);

            // The close hint and the brass display are attached to the root, not to this element.
            var hints = new UI_ControlHint(Root, UIRoot.Corners.TopRight, "UI_Close", UIManagerBase.Actions.MenuSecondary);
            hints.Activated += Manager.RequestCloseRoot;

            BrassDisplay.CreateNormalPosition(Root);
        }
    }
}
