/*
 * Builds the ledger's accounts spread: a left page that groups the shop's recent transactions into
 * a sortable table or a takings graph, and a right page of profit-and-loss summaries. AddToBook
 * adds two pages to the book, builds the right panel first so the left panel can hold it, and
 * links the ledger tab to the left page. Picking a timescale on the left rebuilds the table and
 * graph through SetData and also switches the right panel between its seasonal and yearly views.
 * Every rebuild clears and refills the shared transactions dictionary from the shop.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Screens.Ledger
{
	class Accounts
	{
		public static void AddToBook(UIBook book, Ledger ledger, Shop shop)
		{
			var page1 = new BookPage(book, "UI_Books", "ledger_page");
			var page2 = new BookPage(book, "UI_Books", "ledger_page");

			book.AddPage(page1);
			book.AddPage(page2);

			var accountsRight = new AccountsRight(page2, shop);
			// The left panel needs the right one so that its timescale callback can call
			// AccountsRight.SetMode.
			var accountsLeft = new AccountsLeft(page1, shop, accountsRight);

			ledger.AddTab("UI/Ledger/Icons", "accounts", page1);
		}
		private class AccountsLeft : UIElementBase
		{
			private DataTable table;
			private Graph graph;

			private UISideList timescale;

			private Shop shop;
			/// <summary>
			/// Transactions grouped by item id, or by ailment for grouped apothecary entries. It is
			/// cleared and refilled on every SetData call.
			/// </summary>
			private Dictionary<int, List<ShopTransaction>> transactions;
			public AccountsLeft(BookPage page, Shop shop, AccountsRight accountsRight) : base(page, false)
			{
				this.shop = shop;
				transactions = new Dictionary<int, List<ShopTransaction>>(64);

				new UILabel(this, TextManager.Get("UI_Ledger_Accounts"), new Point(page.Offset.Width / 2, 16), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.StandardBold, true);

				timescale = new UISideList(this, TextManager.Get("UI_Ledger_Timescale"),
					new List<string>() { TextManager.Get("UI_Table_Today"), TextManager.Get("UI_Table_OneWeek"), TextManager.Get("UI_Table_TwoWeek"), TextManager.Get("UI_Table_OneYear") },
					new Point(8, 40), Offset.Width - 40, 0, value => { SetData(); accountsRight.SetMode(value); }, UISideList.Styles.Paper);
				timescale.Activated += SetData;


				new UISideList(this, TextManager.Get("UI_Table_Display"),
					new List<string>() { TextManager.Get("UI_Table_Display_Table"), TextManager.Get("UI_Table_Display_Graph") },
					new Point(8, 64), Offset.Width - 40, 0, value => { SetMode(value, false); }, UISideList.Styles.Paper);


				var smallslice = new UINineSlice(this, UINineSlice.Types.Paper_Border_Light, new Rectangle(6, 88, 252, 184), UINineSliceBase.Modes.Standard);

				table = new DataTable(smallslice, new Rectangle(2, 2, 248, 180),
						new List<KeyValuePair<string, float>>() { new KeyValuePair<string, float>(TextManager.Get("UI_Table_Item"), 2.5f), new KeyValuePair<string, float>(TextManager.Get("UI_Table_Sold"), 1), new KeyValuePair<string, float>(TextManager.Get("UI_Table_Profit"), 1.0f), new KeyValuePair<string, float>(TextManager.Get("UI_Table_Rep"), 1.0f)},
						new List<DataTable.DataType>() { DataTable.DataType.PickupableObject, DataTable.DataType.Number, DataTable.DataType.NumberChange, DataTable.DataType.NumberChange }, true);
				graph = new Graph(smallslice, new Rectangle(2, 2, 248, 180));

				// Sorts on the first column, the item column. The order is applied again by
				// ApplySort after each rebuild.
				table.Sort(0, true);
				SetMode(0, true);
				SetData();

				timescale.Set(1);
			}
			/// <summary>
			/// Mode 0 shows the table and mode 1 shows the graph. Both share the same nine-slice
			/// area. SetData runs whatever the second argument is.
			/// </summary>
			private void SetMode(int mode, bool setData)
			{
				table.Visible = mode == 0;
				graph.Visible = mode == 1;
				SetData();
			}
			/// <summary>
			/// Rebuilds all data in two passes. The first pass buckets transactions by key and adds
			/// each price to its hour or day label for the graph. The second pass turns each bucket
			/// into table rows.
			/// </summary>
			private void SetData()
			{
				transactions.Clear();
				List<KeyValuePair<string, int?>> xaxisLabels = new List<KeyValuePair<string, int?>>();
				int countback;
				// Timescale options 0 to 3 map to 1, 7, 14 and 56 days. Any other value also falls
				// to 56.
				switch (timescale.Value)
				{
					case 0: countback = 1; break;
					case 1: countback = 7; break;
					case 2: countback = 14; break;
					default: countback = 7 * 8; break;
				}
				IngameTime time = new IngameTime();
				if (countback == 1)
				{
					for (int i = 0; i < 24; i++)
					{
						// Hours already reached get a zero bucket. Later hours stay null, so
						// nothing is added to them. For example, with TimeOfDay 10, hours 0 to 8
						// get 0 and hours 9 to 23 stay null.
						if (i < GameStatePlayGame.TimeOfDay - 1)
							xaxisLabels.Add(new KeyValuePair<string, int?>(StringCache.GetTime(i), 0));
						else
							xaxisLabels.Add(new KeyValuePair<string, int?>(StringCache.GetTime(i), null));
					}
				}
				else
				{
					for (int i = 0; i < countback; i++)
					{
						// Inserting at the front while stepping back one day leaves the labels
						// oldest first. The day the walk starts from ends up last.
						xaxisLabels.Insert(0, new KeyValuePair<string, int?>(StringCache.GetDate(time.Day, time.Season, anotherLine: true), 0));
						time.SubtractDay();
					}
				}

				foreach (var t in shop.RecentTransactions)
				{

					// For a countback of 7, this keeps day differences above -7, so up to the last
					// seven days.
					if (t.GetIngameTime().GetDaysDifference() > -countback)
					{
						int key = t.item;
						// Apothecary entries with item -8 are regrouped under their ailment, so
						// one row covers each ailment.
						if (shop.typeOfShop == ShopType.Apothecary && key == -8)
							key = t.Ailment;

						if (!transactions.ContainsKey(key))
							transactions.Add(key, new List<ShopTransaction>(64));
						transactions[key].Add(t);

						string lookup;
						if (countback == 1)
							lookup = StringCache.GetTime(t.GetIngameTime().Hour);
						else
							lookup = StringCache.GetDate(t.GetIngameTime().Day, t.GetIngameTime().Season, anotherLine: true);

						for (int i = 0; i < xaxisLabels.Count; i++)
						{
							// The bucket is found by matching label text, so the lookup must be
							// built exactly the way the labels were.
							if (xaxisLabels[i].Key == lookup)
							{
								if (xaxisLabels[i].Value == null)
									break;
								xaxisLabels[i] = new KeyValuePair<string, int?>(lookup, xaxisLabels[i].Value + t.price);
								break;
							}
						}
					}
				}

				table.Clear();
				int tips = 0;
				foreach (var transaction in transactions)
				{
					int count = 0;
					int income = 0;
					int profit = 0;
					int rep = 0;
					int cost = 0;
					foreach (var e in transaction.Value)
					{
						if (e.item == -8)
							count++;
						else
							count += e.quantity;
						income += e.GetFinalPrice();
						rep += e.rep;
						cost += e.GetFinalPrice();
						// Tips are summed for every group, including salary, leaver and -8 groups
						// that are skipped below. All of them feed the single tips row.
						tips += e.tip;
					}
					// profit is never changed, so change equals income, the sum of the final
					// prices.
					int change = income - profit;
					switch(transaction.Key)
					{
						case -2:
							int aSalary = 0;
							for (int i = 0; i < transaction.Value.Count; i++)
								aSalary += transaction.Value[i].price;
							
							table.AddRow(new int?[] { null, null, aSalary, null }, () => { TransactionMinMax.Open(transaction.Key, transaction.Value); }, DataTable.RowOverrides.Salary);
							continue;

						case -4:
							// Each worker-left transaction gets its own row showing its Sim and
							// its rep change.
							for (int i = 0; i < transaction.Value.Count; i++)
								table.AddRow(new int?[] { transaction.Value[i].Sim, null, null, transaction.Value[i].rep }, () => { TransactionMinMax.Open(transaction.Key, transaction.Value); }, DataTable.RowOverrides.WorkerLeft);
							continue;

						case -8:
							continue; // These are grouped with each Ailment

						case -9:
							break;
					}

					// A named transaction becomes one animal-sale row with a sold count of 1,
					// whatever its quantity.
					if (transaction.Value[0].Name?.Length > 0)
					{
						table.AddRow(new int?[] { transaction.Key, 1, change, rep }, () => { TransactionMinMax.Open(transaction.Key, transaction.Value); }, DataTable.RowOverrides.AnimalSale);
					}
					else if (shop.typeOfShop == ShopType.Apothecary)
					{
						// The first entry's item tells an ailment group, which was keyed by
						// ailment, apart from ordinary apothecary stock.
						if (transaction.Value.Count > 0 && transaction.Value[0].item == -8)
						{
							table.AddRow(new int?[] { transaction.Key, count, change, rep }, () => { TransactionApoth.Open(transaction.Value[0].Ailment, transaction.Value); }, DataTable.RowOverrides.Ailment);
						}
						else
						{
							table.AddRow(new int?[] { transaction.Key, count, change, rep }, () => { TransactionMinMax.Open(transaction.Key, transaction.Value); }, DataTable.RowOverrides.None);
						}
					}
					else
					{
						table.AddRow(new int?[] { transaction.Key, count, change, rep }, () => { TransactionMinMax.Open(transaction.Key, transaction.Value); }, DataTable.RowOverrides.None);
					}
				}

				if (tips > 0)
				{
					table.AddRow(new int?[] { null, null, tips, null }, () => { }, DataTable.RowOverrides.Tips);
				}

				if (table.RowCount == 0)
				{
					// The placeholder row is added only after the tips row, so it appears only
					// when there are no rows at all.
					table.AddFakeRow(TextManager.Get("UI_Table_NoTransactions"));
				}



				table.ApplySort();

				graph.SetData("", xaxisLabels);
			}
		}
		/// <summary>
		/// Holds two ProfitLoss views in the same spot and shows only one of them at a time.
		/// </summary>
		private class AccountsRight : UIElementBase
		{
			private ProfitLoss season;
			private ProfitLoss years;

			private bool year;

			public AccountsRight(BookPage page, Shop shop) : base(page, false)
			{
				season = new ProfitLoss(this, new Point(10, 20), 14, false, shop);
				years = new ProfitLoss(this, new Point(10, 20), 14, true, shop) { Visible = false };
			}

			public void SetMode(int mode)
			{
				// Mode 3 is the one-year timescale option, and it shows the yearly view.
				year = mode == 3;
				season.Visible = !year;
				years.Visible = year;
			}
		}
	}
}
