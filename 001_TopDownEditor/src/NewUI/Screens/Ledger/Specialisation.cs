/*
 * Builds ledger views for a shop. Specialisation.AddToBook adds a pair of pages to the ledger
 * book: the left page shows the shop's specialisation banner and description, and the right page
 * reuses the reputation page. A ledger tab jumps to the left page. TransactionMinMax.Open opens a
 * pop-up that closes on any input. It stacks one panel per star rating of an item, and each panel
 * scans the transaction list for the lowest and highest reputation at which that item and rating
 * sold, with the price at each.
 */
using System.Collections.Generic;
using MonoProtoFramework.NewUI;
using MonoProtoFramework;
using ww = Microsoft.Xna.Framework;

namespace TopDownEditor.NewUI.Screens.Ledger
{
    class Specialisation
    {

        #region UI

        public static void AddToBook(UIBook book, Ledger ledger, Shop shop)
        {
            BookPage left = new BookPage(book, "UI_Books", "ledger_page");
            BookPage right = new BookPage(book, "UI_Books", "ledger_page");

            // Pages are added left then right, so they face each other.
            book.AddPage(left);
            book.AddPage(right);

            new SpecialisationLeft(left, shop);
            new Rep.RepRight(right, shop, true);
            // The tab targets the left page, which opens the pair.
            ledger.AddTab("UI/Ledger/Icons", "specialisation", left);
        }

        class SpecialisationLeft : UIElementBase
        {

            public SpecialisationLeft(BookPage page, Shop shop) : base(page, false)
            {
                new UILabel(this, TextManager.Get("UI_Ledger_Specialisation"), new ww.Point(page.Offset.Width / 2, 16), UILabel.TextHAlignments.Middle, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Book, true);

                UINineSlice li = new UINineSlice(this, UINineSlice.Types.Ledger_Hire_Panel, new ww.Rectangle(10, 40, 248, 232), UINineSlice.Modes.AutoTile, true, ScrollBar.Styles.Inventory);

                // Zero or below means no specialisation. A positive value is cast to
                // ShopSpecialisation, and the enum member's name completes the text keys.
                if (shop.Specialisation > 0)
                {
                    new ThreeSlice(li, "UI/ThreeSlice", "banner_rank", new ww.Point(0, -6), 192, TextManager.Get($"UI_ShopSpecialisation_{(ShopSpecialisation)shop.Specialisation}"), 2, false, true).Align(Aligns.Middle);

                    // The description goes in a scrollable box so long text does not overflow the
                    // panel. The label is 16 px narrower than the box.
                    UIScrollableBox box = new UIScrollableBox(li, new ww.Rectangle(8, 28, 232, 200), UINineSlice.Types.Invisible, true, true, 16, true, ScrollBar.Styles.Paper);

                    new UILabel(box, TextManager.Get($"UI_Tinker_Description_{(ShopSpecialisation)shop.Specialisation}"), new ww.Rectangle(0, 0, box.Offset.Width - 16, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Book, false, true).LineHeight = 16;
                }
                else
                    new ThreeSlice(li, "UI/ThreeSlice", "banner_rank", new ww.Point(0, -6), 192, TextManager.Get("UI_Ledger_NoSpecialisation"), 2, false, true).Align(Aligns.Middle);

            }

        }

        #endregion

    }

    class TransactionMinMax: UIElementBase
    {
        static public void Open(int item, List<ShopTransaction> transactions)
        {
            // A negative item id opens nothing.
            if (item < 0)
                return;


            UIRoot r = UIManagerBase.Instance.AddNewRoot(false, false, true);
            r.CloseOnAnyInput();

            PickupableObject o = LootManager.FullItemLookup[item];
            // Items with a star rating get five panels, one per rating; other items get a single
            // panel for rating 1.
            for (int rating = 1; rating <= (o.HasStarRating() ? 5 : 1); rating++)
            {
                // Panels are 60 px apart and 48 px tall. Rating 1 sits at y -120 and rating 5 at y
                // 120, relative to the centre.
                ww.Point offset = new ww.Point(0, -180 + (rating * 60));
                new TransactionMinMax(r, offset, item, rating, transactions).Align(Aligns.Center).AnimateIn(AnimationTypes.Both, 1, 1, rating);

            }
        }

        public TransactionMinMax(UIElementBase parent, ww.Point offset, int item, int rating, List<ShopTransaction> transactions) : base(parent, new ww.Rectangle(offset.X, offset.Y, 256, 48), false)
        {
            UINineSlice background = new UINineSlice(this, UINineSlice.Types.Paper_Decorated, new ww.Rectangle(0, 0, Offset.Width, Offset.Height), UINineSlice.Modes.AutoTile, true, ScrollBar.Styles.Inventory);

            // A new object built from the lookup entry carries this panel's rating for display.
            var itemView = new PickupableObject(LootManager.FullItemLookup[item]);
            itemView.StarRating = rating;
            UIPickupableObject view = new UIPickupableObject(background, itemView);
            view.MaximiseStars();
            view.DrawQuantity = UIPickupableObject.NumberModes.None;
            view.Offset.X = 4;
            view.Offset.Y = 4;

            // The minimum starts at int.MaxValue, so the first match always replaces it. The
            // maximum starts at 0, so only reps above zero replace it.
            MinMax minRep = new MinMax();
            minRep.Rep = int.MaxValue;
            MinMax maxRep = new MinMax();
            bool foundOne = false;


            // Strict comparisons keep the first transaction seen at a tied rep. For reps 10 (price
            // 5), 30 (price 9) and 10 (price 7), the minimum is 10 at price 5 and the maximum is
            // 30 at price 9.
            foreach (var transaction in transactions)
            {
                if (transaction.item == item)
                {
                    if (transaction.itemRating == rating)
                    {
                        foundOne = true;
                        if (transaction.rep < minRep.Rep)
                        {
                            minRep.Rep = transaction.rep;
                            minRep.Price = transaction.price;
                        }
                        if (transaction.rep > maxRep.Rep)
                        {
                            maxRep.Rep = transaction.rep;
                            maxRep.Price = transaction.price;
                        }
                    }
                }

            }

            // With matches, two lines give the rep and price at each extreme; otherwise one line
            // sits between them at y 16.
            if(foundOne)
            {
                new UILabel(background, TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_Ledger_MinimumRep", StringCache.Get(minRep.Rep), StringCache.Get(minRep.Price)), new ww.Point(48, 8), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Book, false);
                new UILabel(background, TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_Ledger_MaximumRep", StringCache.Get(maxRep.Rep), StringCache.Get(maxRep.Price)), new ww.Point(48, 24), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Book, false);
            }
            else
                new UILabel(background, TextManager.Get("UI_Table_NoTransactions"), new ww.Point(48, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.Book, false);

        }

        /// <summary>
        /// A reputation value paired with the price recorded at that reputation.
        /// </summary>
        class MinMax
        {
            public int Rep;
            public int Price;
        }
    }
}
