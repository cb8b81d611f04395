using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens {
	/// <summary>
	/// One tab's skill tree: eight slots, up to five required-item slots, a banner with a
	/// locked/acquired label, and a shared info panel. Most children are built lazily on first
	/// display of this tab.
	/// </summary>
	class SkillCase : UIElementBase {
		SkillSlot selectedSkill;

		TabbedPanels tabs;
		public TabbedPanels Tabs {
			get { return tabs; }
		}
		public SkillSlot[] SkillSlots { get; private set; }
		UIElementBase bannerSideBase;
		UISprite leftBanner;
		UISprite rightBanner;
		ThreeSlice banner;
		UIElementBase bannerBase;
		ThreeSlice circleThreeslice;
		public SkillTreeType SkillTree { get; private set; }
		UIElementBase requiredItemHolder;
		SkillRequiredItem[] requiredItems;
		SkillItemTransfer itemTransfer;
		UILabel lockedLabel;
		string key;
		string name;
		float size;
		float targetSize;
		bool created;
		bool canGift;

		/// <summary>
		///  This is the one universal info panel.
		///  There is one of these for every character/tab.
		/// </summary>
		protected SkillInfo Info { get; private set; }

		// constructor, creates the whole thing.
		public SkillCase(UIElementBase parent, SkillTreeType tree, TabbedPanels tabs, SkillInfo info, string key, string name, bool canGift)
			: base(parent, false) {

			// links to parent things
			this.tabs = tabs;
			SkillTree = tree;
			this.canGift = canGift;

			this.key = key;
			this.name = name;

			Info = info;

			// tabs management
			tabs.ChangeTab += ChangeTab;
			// creates it directly
			ChangeTab();

			// detach the pieces that create the "fall off the table" effect ASAP.
			Root.OnCloseRequested += AttachBannerToParent;
		}
		// Reset the position of "bannerBase", stats it anchored is the proper place,
		// and animates from there.
		void AttachBannerToParent() {
			// bannerBase is null until the tab has been shown once, so closing before then must
			// not touch it.
			if (bannerBase != null)
				bannerBase.IgnoreParentPosition = false;

		}
		/// <summary>
		/// Creates the UI for the skill TAB only when it's displayed at least once.
		/// </summary>
		void Create() {
			// This section creates the sides of the banner with the banner_end rolled up scrolls.
			bannerSideBase = new UIEmpty(Parent, new Rectangle(Point.Zero, Parent.Offset.Size));
			// The banner ends are parented to Parent, not this case, so they cover the same area
			// as the panel this tab lives in.
			bannerSideBase.Align(Aligns.BottomCenter);
			leftBanner = new UISprite(bannerSideBase, "UI/Skills", "banner_end", new Point(-27, -8))
				.Align(Aligns.BottomLeft) as UISprite;
			rightBanner = new UISprite(bannerSideBase, "UI/Skills", "banner_end", new Point(27, -8))
				.Align(Aligns.BottomRight) as UISprite;
			// Both ends use one sprite, and the right one is mirrored so the scrolls face inward.
			rightBanner.SpriteEffect = SpriteEffects.FlipHorizontally;

			UINineSlice skillFrame = new UINineSlice(Parent, UINineSlice.Types.Inventory);
			// decorate the top of the inventory with trim on the sides
			new UISprite(skillFrame, "UI/Skills", "corner", new Point(-7, -6));
			new UISprite(skillFrame, "UI/Skills", "corner2", new Point(-7, -6));
			new UISprite(skillFrame, "UI/Skills", "corner", new Point(78, -6)) { SpriteEffect = SpriteEffects.FlipHorizontally }.Align(Aligns.TopRight);
			new UISprite(skillFrame, "UI/Skills", "corner2", new Point(7, -6)) { SpriteEffect = SpriteEffects.FlipHorizontally }.Align(Aligns.TopRight);

			UIElementBase empty = new UIEmpty(skillFrame, new Rectangle(Point.Zero, skillFrame.Offset.Size))
				.Align(Aligns.TopCenter);

			// creates this little skill frame.
			new ThreeSlice(skillFrame, "UI/ThreeSlice", "skills_bottom", new Point(0, -40), skillFrame.WidthSubPadding)
				.Align(Aligns.BottomCenter);

			// create an empty that is basically a piece of scrap paper stuck to the edge of "empty".
			bannerBase = new UIEmpty(Root, new Point(-60, -70));
			// Parented to Root rather than the frame so it can sit outside the panel's bounds;
			// AttachBannerToParent clears IgnoreParentPosition on close so it follows the parent
			// again.
			bannerBase.Align(Aligns.BottomCenter);

			// adds the 'label' banner
			banner = new ThreeSlice(bannerBase, "UI/Skills", "banner_threeslice", Point.Zero, empty.Offset.Width + 14);
			banner.Align(Aligns.BottomCenter);

			// creates a circle behind the text
			circleThreeslice = new ThreeSlice(banner, "UI/Skills", "circle_threeslice", Point.Zero, 64).Align(Aligns.TopCenter) as ThreeSlice;

			// adds the text to tell the player they don't have the right to this skill yet.
			lockedLabel = new UILabel(circleThreeslice, "", new Point(0, 1), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue)
			{ Visible = false }
			.Align(Aligns.Center) as UILabel;
			lockedLabel.OverrideInnerColor = new Color(253, 198, 123);

			// displays the clickable skill slots
			SkillSlots = new SkillSlot[8];
			// Slot positions form a 1-2-3-2 diamond; the index passed in must match the array
			// index, since slot 0 is the default selection in DisplaySkillInfo.
			SkillSlots[0] = new SkillSlot(empty, this, 0, new Point(0, -5)).Align(Aligns.TopCenter) as SkillSlot;
			SkillSlots[1] = new SkillSlot(empty, this, 1, new Point(-26, 38)).Align(Aligns.TopCenter) as SkillSlot;
			SkillSlots[2] = new SkillSlot(empty, this, 2, new Point(26, 38)).Align(Aligns.TopCenter) as SkillSlot;
			SkillSlots[3] = new SkillSlot(empty, this, 3, new Point(-52, 81)).Align(Aligns.TopCenter) as SkillSlot;
			SkillSlots[4] = new SkillSlot(empty, this, 4, new Point(0, 81)).Align(Aligns.TopCenter) as SkillSlot;
			SkillSlots[5] = new SkillSlot(empty, this, 5, new Point(52, 81)).Align(Aligns.TopCenter) as SkillSlot;
			SkillSlots[6] = new SkillSlot(empty, this, 6, new Point(-26, 124)).Align(Aligns.TopCenter) as SkillSlot;
			SkillSlots[7] = new SkillSlot(empty, this, 7, new Point(26, 124)).Align(Aligns.TopCenter) as SkillSlot;

			// creates the required items/transfer from UI.
			requiredItems = new SkillRequiredItem[5];
			// Holder width is recomputed per selection in DisplaySkillInfo; 250 is five slots at
			// 50 pixels each.
			requiredItemHolder = new UIEmpty(banner, new Rectangle(0, -2, 250, 50)).Align(Aligns.TopCenter);
			// adds the slots for the items, minimum is five to allow for enough space.
			for (int x = 0; x < 5; x++)
				requiredItems[x] = new SkillRequiredItem(requiredItemHolder, new Point(x * 50, 0));

			// Set last so ChangeTab only skips Create once every field used by Update and Open
			// exists.
			created = true;
		}

		public int SkillsGot() {
			int amount = 0;
			SkillSlot[] skillSlots = this.SkillSlots;
			foreach (SkillSlot skillSlot in skillSlots) {
				// Counts learned slots; this needs Create to have run, or SkillSlots is null.
				if (skillSlot.Complete) {
					++amount;
				}
			}
			return amount;
		}


		protected override void Update() {
			// Called every frame without force, so the panel only rebuilds when the selected slot
			// changes.
			DisplaySkillInfo(false);

			// animates and animate the circle thingie so it gets bigger when it contains the skill info for required things.
			size += (targetSize - size) * 0.5f;
			circleThreeslice.Offset.Width = (int)System.Math.Round(size);

			// Achievement checks run only while this screen is the active root or overlay.
			if (Root.IsCurrentRootOrOverlay) {
				bool allComplete = true;
				foreach (SkillSlot slot in SkillSlots) {
					if (!slot.Complete)
						allComplete = false;
					else
						AchievementManager.CompleteAchievement(AchievementType.AbsoluteBeginners);
				}
				if (allComplete)
					AchievementManager.CompleteAchievement(AchievementType.NowIAmTheMaster);

				bool hasEverything = true;
				// Scans every tree, not just this one: a skill line is covered by owning the
				// skill, or, for item rewards, by holding at least one of the item.
				foreach (SkillTree tree in SkillTreeManager.SkillTreesLookup.Values) {
					foreach (SkillLine line in tree.skillLines) {
						if (line.GivesSkill && !GameStatePlayGame.player.HasSkill((SkillID)line.RewardUID))
							hasEverything = false;
						else if (!line.GivesSkill && GameStatePlayGame.player.Inventory.GetItemIDCount(line.RewardUID) == 0)
							hasEverything = false;
					}
				}
				if (hasEverything)
					AchievementManager.CompleteAchievement(AchievementType.ProficiencyCycling);

			}
		}

		public void DisplaySkillInfo(bool force) {
			// A forced refresh always has a slot to show, falling back to the first slot.
			if (force && !(Root.SelectedElement is SkillSlot))
				Root.SelectElement(SkillSlots[0]);

			SkillSlot slot = Root.SelectedElement as SkillSlot;
			if (slot != null) {
				if (force || selectedSkill != slot) {
					selectedSkill = slot;
					// The info panel slides in only when a different case takes it over, or on a
					// forced refresh.
					bool animIn = Skills.CurrentSkillCase != this;
					Skills.CurrentSkillCase = this;
					bool available = !selectedSkill.Complete && selectedSkill.Available;
					int amount = available ? selectedSkill.itemCount : 0;
					lockedLabel.Visible = !available;
					if (lockedLabel.Visible) {
						if (selectedSkill.SkillLine != null && selectedSkill.SkillLine.Public)
							lockedLabel.SetText(TextManager.Get(selectedSkill.Complete ? "UI_Skills_Acquired" : "UI_Skills_Locked"), false);
						else lockedLabel.SetText("Not implemented", false);
					}

					// Example: 2 required items give 40 + 52*2 = 144 pixels; when locked the
					// circle wraps the label text plus 48.
					targetSize = available ? 40 + 52 * amount : lockedLabel.RenderedWidth + 48;

					for (int i = 0; i < requiredItems.Length; i++)
						requiredItems[i].Visible = (i < amount) && available;

					requiredItemHolder.Offset.X = 8;
					// The holder narrows to the visible items so TopCenter alignment centres them,
					// e.g. 3 items give 150 pixels.
					requiredItemHolder.Offset.Width = amount * 50;
					requiredItemHolder.UpdatePosition(true);

					Info.SetSkill(selectedSkill, !canGift, name);
					if (animIn || force)
						Info.Parent.Parent.AnimateIn(AnimationTypes.Slide, 2.0f, 1.0f);

					// Always walks all five slots so slots left over from the previous skill are
					// cleared; the item lists are read by the same index i.
					for (int i = 0; i < 5; i++) {
						if (selectedSkill.Available && selectedSkill.SkillLine != null && i < selectedSkill.SkillLine.ItemIDs.Count) {
							SkillLine line = selectedSkill.SkillLine;
							requiredItems[i].SetItem((int)SkillTree, selectedSkill.SkillId, selectedSkill.SkillLine, new PickupableObject((ItemLookup)line.ItemIDs[i]) {
								StarRating = line.ItemRatings[i],
								Count = line.ItemQuantities[i]
							});
						} else {
							requiredItems[i].UnsetItem();
						}
					}

				}
			}
		}
		/// <summary>
		/// Changes tab, does the creation of the whole thing if need be.
		/// </summary>
		void ChangeTab() {
			// Runs on every tab change for every case, so a case that isn't shown only hides its
			// banner.
			if (tabs.CurrentPanelKey == key) {
				if (!created)
					Create();

				bannerBase.Visible = true;

				// Replays the open animation each time the tab is shown, not only on creation.
				Open();
			} else {
				if (bannerBase != null)
					bannerBase.Visible = false;
			}
		}
		/// <summary>
		/// Does the animation where the note its attached to slides out. As well as the two wings that fold out.
		/// </summary>
		void Open() {
			bannerBase.AnimateIn(AnimationTypes.FadeIn);
			bannerSideBase.AnimateIn(AnimationTypes.FadeIn);
			leftBanner.AnimateIn(AnimationTypes.Slide, 1.0f, 0.75f);
			rightBanner.AnimateIn(AnimationTypes.Slide, 1.0f, -0.75f);
			banner?.AnimateIn(AnimationTypes.Grow, 1.0f, 0.025f);
		}

		public void SelectSkill(SkillSlot slot) {
			if (slot.SkillLine == null || !slot.SkillLine.Public) {
				PopUpBoxPrefab.PopUpSimpleText("UI_Skills_NotImplemented");
				return;
			}
			// The transfer screen gets its own root and is built once, on first use, then reused.
			if (itemTransfer == null)
				itemTransfer = new SkillItemTransfer(new UIRoot(game, UIRoot.Types.Normal, true), canGift, null);
			itemTransfer.Open(slot, requiredItems, bannerBase, canGift);
		}
	}
}
