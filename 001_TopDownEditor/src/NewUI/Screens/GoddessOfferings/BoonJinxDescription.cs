/*
 * A paper panel that shows the title, description and goddess heading for one boon or jinx level,
 * with text looked up from localized groups keyed by level and goddess. SetBoon and SetJinx differ
 * in the nine-slice style they apply, the key prefixes they use and the heading suffix, and only
 * SetBoon plays a sound. When a previous panel is passed, this panel fades in. Before that, the
 * previous panel copies this panel's current style.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens.GoddessOfferings
{
	class BoonJinxDescription : UIElementBase
	{
		public string Title { get { return title.Label.MainTextLines[0].Key; } }

		/// <summary>
		/// Shared by every instance, so several panels set within the same few frames play the
		/// sound once.
		/// </summary>
		static int lastFramePlayedSound;

		UILabel description, goddess, type;
		TickerLabel title;
		UINineSlice nineslice;

		public BoonJinxDescription(UIElementBase parent, Point offset) : base(parent, new Rectangle(offset.X, offset.Y, 156, 112), false)
		{
			nineslice = new UINineSlice(this, UINineSlice.Types.Paper_Decorated, new Rectangle(0, 0, Offset.Width, Offset.Height));

			title = (TickerLabel)new TickerLabel(nineslice, new Rectangle(0, 26, Offset.Width - 14, 28), "", true, TextStyleEnum.cardDark, 60).Align(Aligns.top);

			description = new UILabel(nineslice, "", new Rectangle(9, 46, Offset.Width - 16, Offset.Height - 32), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, style: TextStyleEnum.cardDark, wrap: true) { LineHeight = 14 };

			goddess = (UILabel)new UILabel(nineslice, "", new Point(0, 8), UILabel.TextHAlignments.Center, style: TextStyleEnum.cardDark).Align(Aligns.top);
		}

		public void Clear()
		{
			title.SetText("");
			description.SetText("");
			goddess.SetText("");
		}

		public void SetBoon(Goddess goddess, int boon, BoonJinxDescription previous)
		{
			if(previous != null)
			{
				AnimateIn(AnimationTypes.Fade, 1f - 0f, 1.5f, 0, false, null, null);

				// This runs before this panel's type changes below, so the previous panel keeps
				// the style that was showing.
				previous.nineslice.SetType(nineslice.TypeId);
			}

			if(nineslice.TypeId != (int)UINineSlice.Types.Paper_Decorated)
			{
				nineslice.SetType(UINineSlice.Types.Paper_Decorated);
			}

			// Level 4 uses the numberless Blessing keys; other levels embed the number before the
			// goddess, e.g. boon 2 formats as GoddessOfferingBoon2 followed by the goddess name.
			if(boon == 4)
			{
				title.SetText(TextManager.GiveMeTextFromSingleLineGroup(string.Format("GoddessOfferingBlessing{0}", goddess)));
				description.SetText(TextManager.GiveMeTextFromSingleLineGroup(string.Format("GoddessOfferingDescBlessing{0}", goddess)));
			}
			else
			{
				title.SetText(TextManager.GiveMeTextFromSingleLineGroup(string.Format("GoddessOfferingBoon{0}{1}", boon, goddess)));
				description.SetText(TextManager.GiveMeTextFromSingleLineGroup(string.Format("GoddessOfferingDescBoon{0}{1}", boon, goddess)));
			}

			this.goddess.SetText(TextManager.Get(string.Format("Goddess_{0}", goddess)) + " " + TextManager.Get("UI_GoddessOfferings_Boon"));

			// Plays only when at least five update frames have passed since any instance last
			// played it, e.g. last play at frame 100: frame 104 stays silent and frame 105 plays.
			if(lastFramePlayedSound <= BaseGame.UpdateFrames - 5)
			{
				SoundManager.Play("RecipeCard-Activate");
				lastFramePlayedSound = BaseGame.UpdateFrames;
			}
		}

		public void SetJinx(Goddess goddess, int jinx, BoonJinxDescription previous)
		{
			if(previous != null)
			{
				AnimateIn(AnimationTypes.Fade, 1f - 0.25f, 1.5f, 0, false, null, null);

				previous.nineslice.SetType(nineslice.TypeId);
			}

			// Jinx panels use the central paper style, while boon panels use the decorated one.
			if(nineslice.TypeId != (int)UINineSlice.Types.Paper_Central)
			{
				nineslice.SetType(UINineSlice.Types.Paper_Central);
			}

			// Level 4 switches to the Curse keys, as the boon path switches to Blessing.
			if(jinx == 4)
			{
				title.SetText(TextManager.GiveMeTextFromSingleLineGroup(string.Format("GoddessOfferingCurse{0}", goddess)));
				description.SetText(TextManager.GiveMeTextFromSingleLineGroup(string.Format("GoddessOfferingDescCurse{0}", goddess)));
			}
			else
			{
				title.SetText(TextManager.GiveMeTextFromSingleLineGroup(string.Format("GoddessOfferingJinx{0}{1}", jinx, goddess)));
				description.SetText(TextManager.GiveMeTextFromSingleLineGroup(string.Format("GoddessOfferingDescJinx{0}{1}", jinx, goddess)));
			}

			this.goddess.SetText(TextManager.Get(string.Format("Goddess_{0}", goddess)) + " " + TextManager.Get("UI_GoddessOfferings_Curse"));
		}
	}
}
