/*
 * Opens a shop's ledger on a new UI root. The ledger is a book whose pages and tabs are supplied
 * by section classes: orders (inns only), accounts, hire staff, rota, reputation and
 * specialisation. Each section calls AddTab, which wires the tab to its page and records the pair
 * so the tab for the opening page can be highlighted. Closing the ledger closes the root and then
 * calls the shop's OnEnterLevel(true). A second hint swaps this root for the overview of all owned
 * shops.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Screens.Ledger
{
    class Ledger : UIElementBase
    {

        public static void Open(int shopId)
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true);
            new Ledger(root, GetShop(shopId));
        }

        /// <summary>
        /// Linear search of the player's owned shops by home ID; returns the first match, or null
        /// when the player owns no shop with that ID.
        /// </summary>
        public static Shop GetShop(int shopId)
        {
            Shop shop = null;
            for(int i=0;i<GameStatePlayGame.player.OwnedShops.Count;i++)
            {
                if (GameStatePlayGame.player.OwnedShops[i].HomeID == shopId)
                {
                    shop = GameStatePlayGame.player.OwnedShops[i]; break;
                }
            }
            return shop;
        }
        

        Shop shop;

        UIBook book;
        
        /// <summary>
        /// Filled by AddTab as sections register; the lookup for CurrentLeftPage throws
        /// KeyNotFoundException unless some section registered a tab for that page.
        /// </summary>
        Dictionary<BookPage, BookTab> tabs;

        private Ledger(UIElementBase parent, Shop shop) : base(parent)
        {
            this.shop = shop;
            book = new UIBook(this, new Rectangle(20, 0, 566, 288), "UI_Books", "ledger_back", "ledger_page", new Point(-5, 0));
            book.Align(Aligns.MiddleCenter);
            tabs = new Dictionary<BookPage, BookTab>();

            // Only inns get the orders pages; the other sections are added for every shop type.
            if(shop.typeOfShop == ShopType.Inn)
            {
                Orders.AddToBook(book, this, shop);
            }
            Accounts.AddToBook(book, this, shop);

            HireStaff.AddToBook(book, this, shop);
            
            Rota.AddToBook(book, this, shop);
            
            Rep.AddToBook(book, this, shop);

            Specialisation.AddToBook(book, this, shop);

            tabs[book.CurrentLeftPage].SetTab(true, true);

            // Runs after every section has added its pages and tabs, so each page ends up above
            // the book's other children.
            foreach(BookPage page in book.Pages)
            {
                book.BringChildToTop(page);
            }

            // The banner is at least 200 pixels wide and grows to the measured width of a longer
            // shop name.
            int width = (int)Math.Max(200f, GlobalFonts.CleanPixelFont.MeasureString(shop.Name).X);

            UIElementBase nameLabel = new ThreeSlice(this, "UI/ThreeSlice", "banner_shop_name", new Point(20, -146), width, shop.Name, 3, false, true)
                .Align(Aligns.MiddleCenter);
            nameLabel.AddShadow();
            
            UI_ControlHint closeButton = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Close", Actions.Cancel);
            closeButton.Activated += Manager.RequestCloseRoot;
            // Subscribed after the close request, so OnEnterLevel runs after the root is asked to
            // close.
            closeButton.Activated += () => shop.OnEnterLevel(true);


            UI_ControlHint allLedgers = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Ledger_AllLedgers", Actions.View);
            allLedgers.Activated += ViewAllLedgers;
        }


        /// <summary>
        /// Dictionary.Add throws if the same page is registered twice, so each page can carry only
        /// one tab.
        /// </summary>
        public void AddTab(string group, string sprite, BookPage page)
        {
            BookTab tab = book.AddTab(group, sprite, -1);
            tab.Activated += () => book.TurnToPage(page);
            tabs.Add(page, tab);
        }

        /// <summary>
        /// Closes this root before opening the overview on a new one, so the two screens are not
        /// stacked.
        /// </summary>
        private void ViewAllLedgers()
        {
            Manager.RequestCloseRoot();
            Overview.Open(shop);
        }

        protected override void Update()
        {
        }
    }
}
