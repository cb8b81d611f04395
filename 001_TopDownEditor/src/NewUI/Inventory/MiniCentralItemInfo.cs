/*
 * Shows a small paper panel with the title, and optionally three trait tags, of the item currently
 * hovered in an object grid. The grid is taken from the parent when the parent is a UIInventory,
 * and can otherwise be assigned through ObjectGrid. Update refreshes only while the grid itself is
 * selected: an empty filter shows NoValidItemsText, and otherwise the hovered item goes to
 * SetItem. SetItem returns early when the same item ID is already shown, so the fade-in plays only
 * on a change.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI.Inventory {
    class MiniCentralItemInfo : UIElementBase {
        public UI_ObjectGrid ObjectGrid {
            get; set;
        }

        /// <summary>
        /// -1 means no item is shown; otherwise this holds the UniqueID of the item last passed to
        /// SetItem.
        /// </summary>
        int currentItem;

        public string NoValidItemsText;

        UILabel basicTitle;
        UILabel[] basicTraits;

        /// <summary>
        /// Without traits, the panel is moved down by 38 and uses the single-row background and the
        /// solo title strip.
        /// </summary>
        public MiniCentralItemInfo(UIElementBase parent_ideallyInventory, Point offset, bool withTraits) : base(parent_ideallyInventory, new Rectangle(offset + new Point(0, withTraits ? 0 : 38), Point.Zero)) {
            if (parent_ideallyInventory is UIInventory inventory) {
               ObjectGrid = inventory.ObjectGrid;
            }

            UIElementBase basicItemContainer = new UINineSlice(this, withTraits ? UINineSlice.Types.Page : UINineSlice.Types.Row, new Rectangle(0, 0, 128, 84), UINineSliceBase.Modes.GrowR).Align(Aligns.Right);

            // The title strip sits 21 above the panel's top edge, which is -38 + 17, and is 4
            // wider than the panel.
            UIElementBase basicTitleContainer = new ThreeSlice(basicItemContainer, "UI/ThreeSlice", withTraits ? "paper_title" : "paper_title_solo", new Point(0, -38 + 17), (int)(basicItemContainer.Offset.Width + 4)).Align(Aligns.Right);

            basicTitle = new UILabel(basicTitleContainer, "", new Rectangle(0, 1, (int)(basicItemContainer.Offset.Width), 0), UILabel.TextHAlignments.Centre) { TextStyleEnum = TextStyleEnum.PaperTitle, TruncateWithEllipsis = true }.Align(Aligns.Centre) as UILabel;
            
            if (withTraits) {
                basicTraits = new UILabel[3];

                for (int i = 0; i < 3; i++) {
                    // The three trait strips stack at Y 8, 25 and 42, 17 apart.
                    UIElementBase singleTraitContainer = new ThreeSlice(basicItemContainer, "UI/ThreeSlice", "paper_brackets", new Point(0, 8 + i * 17), 96).Align(Aligns.Right);

                    basicTraits[i] = new UILabel(singleTraitContainer, "", new Rectangle(0, 0, 128, 0), UILabel.TextHAlignments.Centre) { TextStyleEnum = TextStyleEnum.PaperSmall }.Align(Aligns.Right) as UILabel;
                }
            }
        }

        protected override void Update() {
            if (ObjectGrid != null && ObjectGrid.IsSelfSelected) {
                if (ObjectGrid.FilteredContents.Count == 0) {
                    basicTitle.Visible = true;

                    basicTitle.SetText(NoValidItemsText);
                } else {
                    // A null Hovered clears the panel through SetItem's null branch.
                    SetItem(ObjectGrid.Hovered == null ? null : ObjectGrid.Hovered.PickupableObject);
                }
            }
        }

        public void SetItem(PickupableObject obj) {
            if (obj != null && currentItem == obj.UniqueID) {
                return;
            }

            // Clearing hides the title and any trait labels, so the next item of any ID is shown
            // fresh.
            if (obj == null) {
                currentItem = -1;
                basicTitle.Visible = false;

                if (basicTraits != null) {
                    foreach (var t in basicTraits) {
                        t.Visible = false;
                    }

                    return;
                }
            } else {
                // The fade-in replays for each new item, because repeats of the same item return
                // early above.
                base.AnimateIn(AnimationTypes.FadeIn, 1f, 0.25f, 0f, false, null);

                currentItem = obj.UniqueID;

                basicTitle.Visible = true;

                basicTitle.SetText(obj.DisplayName);

                if (basicTraits != null) {
                    var traits = ItemTraitManager.GetTraitInfoForItem(obj.UniqueID);

                    for (int i = 0; i < 3; i++) {
                        basicTraits[i].Visible = true;
                        // Each of the three labels shows the trait tag when the item has that many
                        // traits and HasUseProverb is true, the unknown label when the trait
                        // exists but the proverb check fails, and an empty string otherwise. For
                        // example, an item with two traits and a proverb shows two tags and a
                        // blank third label.
                        basicTraits[i].SetText(traits != null && i < traits.itemTraits.Count ?
                            (obj.HasUseProverb() ?
                                StringCache.GetTraitTag(((int)traits.itemTraits[i]))
                            :
                                LabelHelper.UNKNOWN
                            )
                        :
                            ""
                        );
                    }
                }
            }
        }
    }
}
