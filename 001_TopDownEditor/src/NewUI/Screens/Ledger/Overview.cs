/*
 * Shows every shop the player owns as a scrollable list of book entries on its own root. Refresh
 * rebuilds the list from the save data's owned-shop IDs. It runs once at construction and again
 * after a sale. Pressing an entry opens a ShopOverview popup on a further root, with buttons to
 * open that shop's ledger, rename the shop or sell it. Renaming updates the label in the popup and
 * the label on the entry. Back reopens the ledger of the shop this screen came from if the player
 * still owns it, and otherwise closes every root.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Screens.Ledger
{
    class Overview : UIElementBase
    {
        List<LedgerBook> ledgers;

        ElementList list;
        

        public static void Open(Shop fromShop)
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true);
            new Overview(root, fromShop);
        }

        public Overview(UIElementBase parent, Shop fromShop) : base(parent)
        {
            ledgers = new List<LedgerBook>();

            UIElementBase mroot = new UINineSlice(this, UINineSlice.Types.Message_Generic, new Rectangle(0, 0, 288, 324)).Align(Aligns.MiddleCenter);

            UIElementBase scroll = new UIScrollableBox(mroot, new Rectangle(0, 0, 272, 308), UINineSlice.Types.Invisible, true, false, 44).Align(Aligns.MiddleCenter);
            
            list = new ElementList(scroll, Point.Zero, 256, 4);

            Refresh();

            

            UI_ControlHint back = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Back", Actions.Cancel);
            back.Activated += () =>
            {
                // The shop may have been sold from this screen; GetShop then finds no owned shop
                // with that home ID, so all roots close instead of reopening a ledger.
                if (Ledger.GetShop(fromShop.HomeID) == null)
                {
                    Manager.RequestCloseAllRoots();
                }
                else
                {
                    Manager.RequestCloseRoot();
                    Ledger.Open(fromShop.HomeID);
                }
                
            };
        }

        protected override void Update()
        {
        }

        /// <summary>
        /// Clears the list before rebuilding it, so calling it again after a sale does not
        /// duplicate entries.
        /// </summary>
        private void Refresh()
        {
            list.RemoveAllChildren();

            List<Shop> shops = GameStatePlayGame.saveData.PlayerData.ShopsOwned.Select
                (id => GameStatePlayGame.saveData.GetShopForHomeID(id)).ToList();

            // Entries are created without a parent and attached through AddElement.
            shops.ForEach(o => list.AddElement(new LedgerBook(null, o, this)));
        }

        /// <summary>
        /// One list entry: book icon, shop name, and a subtitle of region plus shop type; pressing
        /// it opens the shop's popup.
        /// </summary>
        private class LedgerBook : UIElementBase
        {
            UISprite sprite;

            Shop shop;

            Overview overview;
            
            UIElementBase slice;

            UILabel nameLabel;

            float xTarget = 0, xOffset = 0;

            UIFeature_Pressable pressable;

            public LedgerBook(UIElementBase parent, Shop shop, Overview overview) : base(parent, new Rectangle(0, 0, 256, 40))
            {
                this.shop = shop;
                this.overview = overview;
                slice = new UINineSlice(this, UINineSlice.Types.Paper_Decorated, new Rectangle(0, 0, 256, 40));

                sprite = new UISprite(slice, "UI/Ledger", "book_red", new Point(8, 0)).Align(Aligns.MiddleLeft) as UISprite;

                string region = TextManager.Get(GameStatePlayGame.Overview.GetRegionForLevel(shop.LevelID));
                region += " ";
                // The subtitle is the localized region of the shop's level followed by its
                // localized shop type.
                region += TextManager.Get(shop.typeOfShop);

                nameLabel = new UILabel(slice, shop.Name, new Point(16, 4), UILabel.TextHAlignments.Center, bold: true).Align(Aligns.TopCenter) as UILabel;
                new UILabel(slice, region, new Point(16, 20), UILabel.TextHAlignments.Center).Align(Aligns.TopCenter);

                pressable = AddFeature(new UIFeature_Pressable(this, Actions.Select, activeMode: UIFeature_Pressable.ActiveModes.Toggle)) as UIFeature_Pressable;
                pressable.Clicked += Clicked;
            }

            private void Clicked()
            {
                UIRoot root = Manager.AddNewRoot(false, true, true);
                // The popup root's cancel and click-outside handling use the child-attribute
                // modes; ShopOverview adds its own Cancel hint to close it.
                root.CloseOnCancel = UIRoot.CloseStyles.ChildAttributesOnly;
                root.ClickOutsideAction = UIRoot.ClickOutsideActions.DeactivateChildAttributesOnly;
                new ShopOverview(root, shop, overview, nameLabel);
            }

            public void SetTarget(float target)
            {
            }

            /// <summary>
            /// While pressed, the entry's panel sits one pixel lower as press feedback.
            /// </summary>
            protected override void Update()
            {
                UIFeature_Pressable.States state = pressable.State;
                if (state == UIFeature_Pressable.States.Pressed)
                {
                    slice.Offset.Y = 1;
                }
                else
                {
                    slice.Offset.Y = 0;
                }
            }
        }

        /// <summary>
        /// Holds the entry's name label so a rename can update it together with the popup's own
        /// label.
        /// </summary>
        private class ShopOverview : UIElementBase
        {
            Shop shop;

            UILabel nameLabel;
            UILabel nameLabel2;
            Overview overview;

            public ShopOverview(UIElementBase parent, Shop shop, Overview overview, UILabel namelabel) : base(parent)
            {
                this.shop = shop;
                this.overview = overview;
                nameLabel = namelabel;

                // Created with zero height and sized after the list is filled: list height plus
                // 24.
                UIElementBase panel = new UINineSlice(this, UINineSlice.Types.Message_Generic, new Rectangle(0, 0, 176, 0)).Align(Aligns.MiddleCenter);
                ElementList list = new ElementList(panel, new Point(8), 160, 4);

                nameLabel2 = list.AddLabelText(shop.Name, UILabel.TextHAlignments.Center);

                list.AddButton(TextManager.Get("UI_Ledger_OpenLedger"), OpenLedger);
                list.AddButton(TextManager.Get("UI_Ledger_RenameShop"), Rename);
                list.AddButton(TextManager.Get("UI_Ledger_SellShop"), Sell);

                panel.Offset.Height = list.Offset.Height + 24;
                
                UI_ControlHint back = new UI_ControlHint(Root, UIRoot.Corners.TopRight,
                    "UI_Cancel", Actions.Cancel);
                back.Activated += Manager.RequestCloseRoot;

                Root.CentralBottomControlHintOffset = -28-63;
            }
            
            /// <summary>
            /// Closes the overview and this popup before the ledger opens on a fresh root.
            /// </summary>
            private void OpenLedger()
            {
                Manager.RequestCloseAllRoots();
                Ledger.Open(shop.HomeID);
            }

            private void Rename()
            {
                // On accept the new name is stored, the input popup's root is closed, and both
                // name labels are updated.
                PopUpBoxPrefab popUp = PopUpBoxPrefab.PopUpTextInput(TextManager.GetSub("UI_Rename_RenamePet", shop.Name), shop.Name, null, 256, "UI_Accept", (str) =>
                {
                    shop.Name = str;
                    Manager.RequestCloseRoot();
                    nameLabel.SetText(shop.Name, false);
                    nameLabel2.SetText(shop.Name, false);
                }, true, UIRoot.ClickOutsideActions.KeepInside, false);
            }

            

            private void Sell()
            {
                PopUpBoxPrefab popUp = PopUpBoxPrefab.PopUpSimpleText("UI_Ledger_SellQuestion", "UI_Ledger_Sell",
                    () => {
                        shop.PlayerSellShop();
                        // A count of 2 closes the confirmation popup and this ShopOverview,
                        // leaving the overview; Refresh then rebuilds the list from the owned-shop
                        // IDs.
                        Manager.RequestCloseRoot(count: 2);
                        overview.Refresh();
                    }, 0, UIRoot.ClickOutsideActions.KeepInside, 180, shop.Name, shop.GetSellPrice().ToString(), 
                    true, null).AddCancelButton("UI_Cancel");
                // Attaches a brass display to the top middle of the confirmation popup's root.
                BrassDisplay.CreateTopMiddle(popUp.Root);
            }
        }
    }
}
