/*
 * Shows a popup of apothecary results for one ailment. Open creates a new UI root that closes on
 * any input, puts the ailment name in a title banner, and stacks one panel for each of cure types
 * 0, 1, 3 and 4. Each panel filters the shared transaction list to its own ailment and cure type,
 * then shows the count, total price and total rep, or a no-transactions line.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens.Ledger
{
	class TransactionApoth : UIElementBase
	{
		private class MinMax
		{
			public int Rep;
			public int Price;
		}
		public static void Open(int ailment, System.Collections.Generic.List<ShopTransaction> transactions)
		{
			// Negative values are not ailment ids. The caller passes the first transaction's
			// Ailment.
			if (ailment < 0)
				return;

			var root = MonoProtoFramework.NewUI.UIManagerBase.Instance.AddNewRoot();
			root.CloseOnAnyInput();

			var slice = new ThreeSlice(root, "UI/ThreeSlice", "paper_title", new Point(2, 40), 140).Align(UIElementBase.Aligns.TopCenter);
			var writing = new UILabel(slice, GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(ailment).GetName(), new Rectangle(0, 2, slice.Offset.Width - 4, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.StandardBold) { TruncateWithEllipsis = true }.Align(UIElementBase.Aligns.MiddleCenter) as UILabel;

			// The panels are 60 pixels apart and centred. The last AnimateIn argument steps from 0
			// to 3, so each panel pops in after the one before. Cure type 2 gets no panel.
			new TransactionApoth(root, new Point(0, -80), ailment, 0, transactions).Align(UIElementBase.Aligns.MiddleCenter).AnimateIn(UIElementBase.AnimationTypes.Pop, 1f, 1f, 0f);
			new TransactionApoth(root, new Point(0, -20), ailment, 1, transactions).Align(UIElementBase.Aligns.MiddleCenter).AnimateIn(UIElementBase.AnimationTypes.Pop, 1f, 1f, 1f);
			new TransactionApoth(root, new Point(0, 40), ailment, 3, transactions).Align(UIElementBase.Aligns.MiddleCenter).AnimateIn(UIElementBase.AnimationTypes.Pop, 1f, 1f, 2f);
			new TransactionApoth(root, new Point(0, 100), ailment, 4, transactions).Align(UIElementBase.Aligns.MiddleCenter).AnimateIn(UIElementBase.AnimationTypes.Pop, 1f, 1f, 3f);
		}
		/// <summary>
		/// Every panel is 256 by 48 pixels and scans the whole transaction list on its own.
		/// </summary>
		public TransactionApoth(UIElementBase parent, Point offset, int ailment, int curetype, System.Collections.Generic.List<ShopTransaction> transactions) : base(parent, new Rectangle(offset, new Point(256, 48)), false)
		{
			var bg = new UINineSlice(this, UINineSlice.Types.Paper_Decorated, new Rectangle(0, 0, Offset.Width, Offset.Height), UINineSliceBase.Modes.Standard, true, ScrollBar.Styles.Inventory);

			int totalRep = 0;
			int totalPrice = 0;
			bool anything = false;

			int count = 0;
			foreach (var t in transactions)
				if (t.Ailment == ailment && t.CureType == curetype)
				{
					count++;
					anything = true;
					totalRep += t.rep;
					// Sums the raw price, not a final price.
					totalPrice += t.price;
				}

			new UILabel(bg, GetCureText(curetype), new Point(8, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.StandardBold);

			if (anything)
			{
				// The singular and plural text groups both take count, price and rep as
				// substitutions. A random entry from the group is picked each time.
				if (count == 1)
					new UILabel(bg, TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_ApothAilmentInfo", StringCache.Get(count), StringCache.Get(totalPrice), StringCache.Get(totalRep)), new Point(80, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.StandardBold);
				else
					new UILabel(bg, TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_ApothAilmentInfoPlural", StringCache.Get(count), StringCache.Get(totalPrice), StringCache.Get(totalRep)), new Point(80, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.StandardBold);
			}
			else
			{
				new UILabel(bg, TextManager.Get("UI_Table_NoTransactions"), new Point(80, 16), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.StandardBold);
			}
		}

		/// <summary>
		/// Values other than 1, 3 and 4, including 0, show the full-cure text.
		/// </summary>
		private string GetCureText(int curetype)
		{
			switch (curetype)
			{
				case 0:
					return TextManager.Get("UI_Apoth_Cure");
				case 1:
					return TextManager.Get("UI_Apoth_PartialCure");
				case 3:
					return TextManager.Get("UI_Apoth_FailedCure");
				case 4:
					return TextManager.Get("UI_Apoth_Placebo");
				default:
					return TextManager.Get("UI_Apoth_Cure");
			}
		}
	}
}
