/*
 * Fills the skill info panel: the constructor builds a title banner, a scrollable box holding a
 * description label and an extra label, a character avatar at the bottom and a hidden lock sprite.
 * SkillCase.DisplaySkillInfo calls SetSkill whenever the selected slot changes. SetSkill takes the
 * character ID from the slot's skill tree and picks one of five text states, checked in order:
 * empty tree, the locked ID 43 case, a character the player has not met, an unknown or non-public
 * skill, and the normal case.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens {
	class SkillInfo : UIElementBase {
		private UILabel title;
		private UILabel description;
		private UILabel extra;
		private UISim sim;
		private UISprite lockSprite;

		public SkillInfo(UIElementBase parent)
			: base(parent, false) {
			// create the top title panel
			var topThreeSlice = new ThreeSlice(this, "UI/ThreeSlice", "paper_title", new Point(-2, -21), parent.Offset.Width - 8)
				.Align(Aligns.TopCenter) as ThreeSlice;

			// The title is 4 pixels narrower than its banner and cuts long tree or skill names
			// with an ellipsis.
			title = new UILabel(topThreeSlice, "", new Rectangle(0, 2, topThreeSlice.Offset.Width - 4, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue,
			UILabel.WriteStyles.None, TextStyleEnum.InventorySubtitle, false, true)
			{ TruncateWithEllipsis = true }
			.Align(Aligns.Center) as UILabel;

			// creates the panel for the description area.
			var infoScroll =  new UIScrollableBox(this, new Rectangle(0, 16, 110, 130), UINineSlice.Types.Invisible, true, true, 16, true, ScrollBar.Styles.Paper);
			// Description and extra start at the same spot in the scroll box; SetSkill later
			// pushes extra down below the rendered description.
			description = new UILabel(infoScroll, "", new Rectangle(0, 0, infoScroll.Offset.Width - 8, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue,
			UILabel.WriteStyles.None, TextStyleEnum.InventorySubtitle, false, true)
			{ LineHeight = 16 };

			// creates the panel to render extra things.
			extra = new UILabel(infoScroll, "", new Rectangle(0, 0, infoScroll.Offset.Width - 8, 0), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue,
			UILabel.WriteStyles.None, TextStyleEnum.InventorySubtitle, false, true)
			{ LineHeight = 16 };

			// displays the avatar for the skill tree.
			sim = new UISim(this, 0, Point.Zero, true, UISim.Types.FullSprite, UISim.Outlines.None)
							.Align(Aligns.BottomCenter) as UISim;
			// Raises the bottom-aligned avatar by half its frame height; the lock sprite below is
			// positioned from this adjusted location, so this step must come first.
			sim.Offset.Y -= sim.UISprite.Sprite.SpriteFrame.SourceSize.Y / 2;

			// displays a little lock sprite for when choosing.
			lockSprite = new UISprite(this, "UI/Ledger", "rep_lock", sim.Offset.Location + new Point(10, 20))
				.Align(Aligns.BottomCenter) as UISprite;
			lockSprite.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
			lockSprite.Visible = false;
			// Black at 25% alpha gives a faint lock shape over the avatar's spot.
			lockSprite.SetColor(Color.Black * 0.25f);
		}

		public void SetSkill(SkillSlot skill, bool showGiftInformation, string treeName) {
			// A null slot gives ID 0, so nothing is looked up.
			int simID = skill == null ? 0 : SkillTreeManager.SkillTreesLookup[skill.SkillTreeId].CharacterID;

			// set the sim, by default
			sim.SetSim(simID);
			sim.Visible = skill != null;
			// These defaults are reset on every call because the branches below only switch things
			// off or on.
			lockSprite.Visible = false;

			// Order matters: with a null slot the first and third tests fail, so it falls to the
			// "UI_Unknown" branch.
			if (skill != null && simID == 0) {
				// THE EMPTY VESSEL TREE
				title.SetText(treeName);
				description.SetText(TextManager.Get("UI_Skills_NotImplemented"));
				extra.Visible = false;
				sim.Visible = false;
			} else if (simID == 43 && !GameStatePlayGame.saveData.PlayerData.ExplorerMasterUnlocked) {
				// Explorer Master does not speak.
				sim.Visible = false;
				lockSprite.Visible = true;
				extra.Visible = false;
				description.SetText("");
				title.SetText(treeName);
			} else if (skill != null && !GameStatePlayGame.player.KnowsInfo(InfoType.NAME, simID)) {
				// player has not talked to the sim yet
				title.SetText(treeName);
				description.SetText(TextManager.GiveMeRandomTextFromGroupWithSubstitution("UI_Skills_SeekMaster",
					SimManager.PermanentSimLookup[simID].DisplayName));
				extra.Visible = false;
			} else if (skill == null || skill.SkillLine == null || !skill.SkillLine.Public) {
				// unknown or unimplemented skill
				title.SetText(TextManager.Get("UI_Unknown"));
				description.SetText(TextManager.Get("UI_Skills_NotImplemented"));
				extra.Visible = false;
			} else {
				// the usual situation
				if (skill.Available || skill.Complete) {
					title.SetText(skill.SkillLine.GetSkillName());
					description.SetText(skill.SkillLine.GetSkillDescription());
				} else {
					title.SetText(TextManager.Get("UI_Skills_Locked"));
					description.SetText(TextManager.Get("UI_Skills_AcquireAboveSkills"));
				}
				extra.Visible = false;
			}
			// Sits 16 pixels under the description's rendered height, recomputed after the new
			// text is set.
			extra.Offset.Y = description.RenderedHeight + 16;
		}
	}
}
