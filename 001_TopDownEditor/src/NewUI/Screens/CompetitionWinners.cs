/*
 * Shows a blocking results screen for a competition, with one card per place and the cards stacked
 * vertically. OpenBakeOff walks the results list backwards from fromIndex for count entries. It
 * turns each index into a place number, builds a UICompetitionResult card for it, and staggers
 * each card's resize animation by its row. Each card picks gold, silver or bronze backing, item
 * holders and avatar box from its place. It then fills in the entrants' items with star ratings,
 * the competitor's avatar and name, and the score.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens
{
	internal static class CompetitionWinners
	{
		public enum Types
		{
			CookingFayre
		}

		/// <summary>
		/// Card for one placed result, built entirely in its constructor; place 1 gets gold art,
		/// place 2 silver and anything else bronze.
		/// </summary>
		private class UICompetitionResult : UIElementBase
		{
			public UICompetitionResult(UIElementBase parent, int y, int place, CompetitionResult result)
				: base(parent, new Rectangle(0, y, 224, 64), selectable: false)
			{
				new UINineSlice(this, (place == 2) ? UINineSlice.Types.GridEntryBack2 : ((place == 1) ? UINineSlice.Types.GridEntryBack3 : UINineSlice.Types.GridEntryBack1), new Rectangle(0, 0, 224, 64));
				new UILabel(this, StringCache.GetOrdinal(place), new Point(-24, 22), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.DarkenTint3).Align(Aligns.Top);
				// Three holders are always drawn; when Entries is non-empty it is read at indices
				// 0, 1 and 2, so it needs at least three items, while an empty list leaves the
				// holders bare.
				for (int i = 0; i < 3; i++)
				{
					UIElementBase holder = new UISprite(this, "UI/Misc", (place == 2) ? "itemholder_silver" : ((place == 1) ? "itemholder_gold" : "itemholder_bronze"), new Point(-48 + i * 48, -24)).Align(Aligns.Top);
					if (result.Entries.Count > 0)
					{
						int spriteIdx = result.Entries[i].spriteIdx;
						new UISprite(holder, spriteIdx, Point.Zero, SpriteTypes.Expanded).Align(Aligns.Center);
						new StarArc(holder, result.Entries[i].StarRating, Point.Zero, StarArc.Layout.Arc, 20f).Align(Aligns.Center);
					}
				}
				UIElementBase avatarBox = new UISprite(this, "UI/Misc", (place == 2) ? "avatarbox_silver" : ((place != 1) ? "avatarbox_bronze" : "avatarbox_gold"), new Point(8, 0)).Align(Aligns.TopLeft);
				// Player results show UISim id 0 and the player's own name instead of reading
				// result.Sim.
				if (result.IsPlayer)
				{
					new UISim(avatarBox, 0, new Point(4), false).Align(Aligns.Left);
					new UILabel(this, GameStatePlayGame.player.Name, new Point(0, 38), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.DarkenTint3).Align(Aligns.Top);
				}
				else
				{
					new UISim(avatarBox, result.Sim.UniqueID, new Point(4), false).Align(Aligns.Left);
					new UILabel(this, result.Sim.DisplayName, new Point(0, 38), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.DarkenTint3).Align(Aligns.Top);
				}
				new UILabel(this, TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_Abbreviation_Points", StringCache.Get(result.Score), null), new Point(24, 22), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instant, TextStyleEnum.DarkenTint3).Align(Aligns.Top);
			}

			/// <summary>
			/// The close state follows the card's animation: CloseAnimation while base.Animating is
			/// set, Ready afterwards.
			/// </summary>
			protected override CloseStates ReadyToCloseB()
			{
				if (base.Animating)
				{
					return CloseStates.CloseAnimation;
				}
				return CloseStates.Ready;
			}
		}

		public static void OpenBakeOff(List<CompetitionResult> results, int fromIndex, int count)
		{
			var root = UIManagerBase.Instance.AddNewRoot(overlay: false, blockInput: true, blockThrough: true);
			root.CloseOnAnyInput();
			int row = 0;
			// Example: fromIndex 2, count 3 visits indices 2, 1, 0, giving places 3, 2, 1, y
			// offsets 96, 0, -96 and animation delays 0, 30, 60; the range fromIndex-count+1 to
			// fromIndex must lie inside results.
			for (int index = fromIndex; index > fromIndex - count; index--)
			{
				// Index 0 becomes place 1, so the list is expected to be ordered from the winner
				// down.
				var entry = new UICompetitionResult(root, 96 - row * 96, index + 1, results[index]).Align(UIElementBase.Aligns.Center);
				entry.AnimateIn(UIElementBase.AnimationTypes.Resize, 1f, 1f, row * 30);
				row++;
			}
		}
	}
}
