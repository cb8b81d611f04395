/*
 * Builds two paper-style popups: a notice that lists a few tips, and a help panel with a
 * scrollable body of instructions. Open first calls Randomise, which fills the static tips list.
 * That list stays the same between calls until the stored date stops passing IsInGameDate or the
 * save name changes. So reopening the notice under the same conditions shows the same tips in the
 * same order.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Screens;

internal static class PottsNotice
{
	/// <summary>
	/// Save name and date from the last re-pick of tips; together they decide when Randomise picks
	/// again.
	/// </summary>
	private static string saveGame;
	private static IngameCalendarDate dateLookedAt;

	/// <summary>
	/// The tips shown by Open, shared across calls; Randomise keeps it at most five long.
	/// </summary>
	private static List<string> tips = new List<string>();

	public static void Open()
	{
		Randomise();

		UIRoot root;
		root = UIManagerBase.Instance.AddNewRoot();
		root.CloseOnAnyInput();
		root.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;

		UIElementBase box = new UINineSlice(root, UINineSlice.Types.Paper_Potts, new Rectangle(0, 0, 320, 0), UINineSliceBase.Modes.Scale, false, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Center);
		
		(new UILabel(box, TextManager.Get("UI_PottNotice_Title", null), Point.Zero, UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.Program, false, null, true)).Align(UIElementBase.Aligns.Top);
		new ThreeSlice(box, "UI/ThreeSlice", "underline_potts", new Point(0, 44), 220, null, 0, false, true, TextStyleEnum.HeaderWhiteScaled2x, true, false, null).Align(UIElementBase.Aligns.Top);

		int listY = 56;
		foreach (string tip in tips)
		{
			new ThreeSlice(box, "UI/ThreeSlice", "big_brackets", new Point(0, listY), 304, null, 0, false, true, TextStyleEnum.HeaderWhiteScaled2x, true, false, null).Align(UIElementBase.Aligns.Top);
			UILabel label = new UILabel(box, tip, new Rectangle(0, listY, 270, 37), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.Program, false, true){LineHeight=16}.Align(UIElementBase.Aligns.Top) as UILabel;
			// Centers the text inside its 37-pixel slot; a 16-pixel rendered label moves down
			// (37-16)/2 = 10 with integer division.
			label.Offset.Y += (37 - label.RenderedHeight) / 2;
			// Each row is 44 pixels apart, so the 37-pixel label slots leave a 7-pixel gap.
			listY += 44;
		}

		
		box.Update(UIManagerBase.Instance.Game);
		// The same sound plays again when the root closes.
		SoundManager.Play("UI_Paper_Open");
		root.CloseSound = "UI_Paper_Open";
	}

	public static void OpenUrnHelp()
	{
		UIRoot root;
		root = UIManagerBase.Instance.AddNewRoot();

		
		UIElementBase box = new UINineSlice(root, UINineSlice.Types.Paper_Potts, new Rectangle(0, -26, 360, 290), UINineSliceBase.Modes.ConnectingPin, true, ScrollBar.Styles.Inventory).Align(UIElementBase.Aligns.Center);
		
		new UISprite(box, "UI/PlayerProgress", "gmvase_empty", new Point(0, 16)).Align(UIElementBase.Aligns.Top);
		// The body text goes inside this box so long instructions can scroll instead of growing
		// the panel.
		var scrollable = new UIScrollableBox(box, new Rectangle(20, 88, 328, 184), UINineSlice.Types.Invisible, true, true, 16, true, ScrollBar.Styles.Paper);

		var label = new UILabel(scrollable, TextManager.Get("ReputationInstructions", null), new Rectangle(0, 0, scrollable.Content.Offset.Width, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.Program, false, true);
		label.SpaceParagraphs = false;


		root.CentralBottomControlHintOffset = -32;
		// The OK hint starts hidden and only shows through the AnimateIn call below.
		var okControlHint = new UI_ControlHint(root, UIRoot.Corners.BottomRight, "UI_OK", UIManagerBase.Actions.ButtonRight, null, true, false, false, UIControlHintBase.Modes.PressAndHold, null) { Visible = false };
		okControlHint.Activated += UIManagerBase.Instance.RequestCloseRoot;

		okControlHint.AnimateIn(UIElementBase.AnimationTypes.FromBottom, 2);
	}


	

	private static void Randomise()
	{
		// Picks again when nothing is stored yet, when the stored date fails IsInGameDate, or when
		// another save is loaded.
		if (dateLookedAt == null || !dateLookedAt.IsInGameDate() || saveGame!=GameSaveData.SaveName)
		{

			saveGame = GameSaveData.SaveName;
			dateLookedAt = new IngameCalendarDate();
			dateLookedAt.SetCurrentDate();

			tips.Clear();
			tips.AddRange(BookManager.AllTips);

			// Drops random entries until five remain, so the survivors keep their original order;
			// with five or fewer tips, all are kept.
			while (tips.Count > 5)
			{
				tips.RemoveAt(BaseGame.randgenerator.Next(tips.Count));
			}
		}
	}
}
