/*
 * A panel that shows an item's name and details, either set through SetObject or taken in Update
 * from the hovered cell of a UI_ObjectGrid. In Generic mode a single label shows text chosen by
 * GenericModes: the combat description, a comma-joined trait list, or the display description. In
 * Apothecary mode the panel keeps a pool of labels with a pair of bracket sprites for each label.
 * The pool grows on demand and is never shrunk, so entries in use are animated in and the surplus
 * ones animated out. ClearObject hides the title and sends every entry out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Inventory;

internal class UIItemPreviewPanel : UIElementBase
{
    public enum Modes
    {
        Generic,
        Apothecary
    }

    public enum GenericModes
    {
        Normal,
        Combat,
        GenericApothecary
    }

    /// <summary>
    /// Fixed at construction and decides which widgets exist: genericLabel in Generic mode, and
    /// labelTraits and brackets in Apothecary mode. The others stay null, so every switch on mode
    /// must touch only its own set.
    /// </summary>
    private Modes mode;

    /// <summary>
    /// Default description style, used when SetObject gets no override.
    /// </summary>
    private GenericModes genericMode;

    private UI_ObjectGrid grid;

    private UILabel genericLabel;

    private List<UILabel> labelTraits;

    /// <summary>
    /// Holds two sprites per label: index 2k is the left bracket of label k and 2k+1 is the flipped
    /// right bracket. Every place that adds a label adds its pair in the same order.
    /// </summary>
    private List<UISprite> brackets;

    private UINineSlice panel;

    private NineSliceTitle title;

    public PickupableObject Item { get; private set; }

    public UIItemPreviewPanel(UIElementBase parent, Point offset, UI_ObjectGrid grid, Modes mode, int width = 120, int height = 106, GenericModes genericMode = GenericModes.Normal)
        : base(parent, new Rectangle(offset, new Point(width, height)))
    {
        this.grid = grid;
        this.mode = mode;
        this.genericMode = genericMode;
        panel = new UINineSlice(this, UINineSlice.Types.Inventory_Properties, new Rectangle(0, 0, base.Offset.Width, base.Offset.Height), UINineSliceBase.Modes.Absolute, noPadding: false, ScrollBar.Styles.Inventory)
        {
            Padding = 8
        };
        title = new NineSliceTitle(panel, new Point(0, 0), "", mode == Modes.Apothecary);
        title.TruncateWithEllipsis = true;
        switch (mode)
        {
            case Modes.Generic:
                genericLabel = new UILabel(this, "", new Rectangle(4, 32, base.Offset.Width - 16, base.Offset.Height - 24), UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.UI);
                break;
            case Modes.Apothecary:
                brackets = new List<UISprite>();
                labelTraits = new List<UILabel>(3);
                break;
        }
    }

    protected override void Update()
    {
        // Reacts only while the grid or a parent is selected and the hovered item differs by
        // reference from the one shown, so the panel is not rebuilt every frame.
        if (grid != null && grid.IsSelfOrParentSelected && grid.Hovered != null && grid.Hovered.PickupableObject != Item)
        {
            SetObject(grid.Hovered.PickupableObject, genericMode);
        }
    }

    public void ClearObject()
    {
        Item = null;
        title.Visible = false;
        switch (mode)
        {
            case Modes.Generic:
                genericLabel.SetText("");
                break;
            case Modes.Apothecary:
                {
                    for (int j = 0; j < labelTraits.Count; j++)
                    {
                        labelTraits[j].AnimateOut(AnimationTypes.MoveY, 6f, 0.25f);
                    }
                    for (int i = 0; i < brackets.Count; i++)
                    {
                        // Even (left) and odd (right) brackets are given opposite direction signs
                        // when sent out.
                        brackets[i].AnimateOut(AnimationTypes.MoveX, 3f, (i % 2 == 0) ? (-1) : 1);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Animates in the first label alone with its bracket pair; pairs beyond index 1 are sent out.
    /// </summary>
    private void AnimateInSingleLabel()
    {
        labelTraits[0].AnimateIn(AnimationTypes.MoveY, 3f, 0.25f, -5f);
        for (int m = 0; m < brackets.Count; m++)
        {
            if (m < 2)
            {
                // The offset for the first pair is (0/2-1)*5 = -5, which matches the -5 given to
                // label 0 above.
                brackets[m].AnimateIn(AnimationTypes.MoveX, 3f, (m % 2 == 0) ? 1 : (-1), (m / 2 - 1) * 5);
            }
            else
            {
                brackets[m].AnimateOut(AnimationTypes.MoveX, 3f, (m % 2 == 0) ? (-1) : 1);
            }
        }
    }

    /// <summary>
    /// A null item clears the panel. The optional override replaces the default generic mode for
    /// this call only.
    /// </summary>
    public void SetObject(PickupableObject obj, GenericModes? overrideGenericMode = null)
    {
        if (obj == null)
        {
            ClearObject();
            return;
        }
        Item = obj;
        title.SetText(obj.Name);
        title.Visible = true;
        // This local shadows the field, so the override never changes the stored default.
        GenericModes genericMode = ((!overrideGenericMode.HasValue) ? this.genericMode : overrideGenericMode.Value);
        switch (mode)
        {
            case Modes.Generic:
                switch (genericMode)
                {
                    case GenericModes.Combat:
                        genericLabel.SetText(obj.GetCombatItemDescription());
                        break;
                    case GenericModes.GenericApothecary:
                        {
                            // Traits are appended with their string form and separated by ", ":
                            // three traits A, B and C give "A, B, C". Without trait info the label
                            // is set to an empty string.
                            string outStr2 = "";
                            ItemTraitDetails traitInfoForItem2 = ItemTraitManager.GetTraitInfoForItem(obj.UniqueID);
                            if (traitInfoForItem2 != null)
                            {
                                List<ItemTrait> itemTraits2 = traitInfoForItem2.itemTraits;
                                for (int j = 0; j < itemTraits2.Count; j++)
                                {
                                    outStr2 += itemTraits2[j];
                                    if (j < itemTraits2.Count - 1)
                                    {
                                        outStr2 += ", ";
                                    }
                                }
                            }
                            genericLabel.SetText(outStr2);
                            break;
                        }
                    default:
                        genericLabel.SetText(obj.DisplayDescription);
                        break;
                }
                break;
            case Modes.Apothecary:
                // Apothecary results are checked before weapons; any other item falls through to
                // the trait list.
                if (Component_Inventory.MatchesFilter(obj, FilterForItems.APOTH_RESULTS))
                {
                    // The first label and its bracket pair are created on first use only and
                    // reused afterwards.
                    if (labelTraits.Count < 1)
                    {
                        labelTraits.Add(new UILabel(panel, "", new Rectangle(0, 30, 30, 200), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.InventoryAction)
                        {
                            HAlign = HAligns.Center,
                            VAlign = VAligns.Top
                        });
                        brackets.Add(new UISprite(panel, "UI/Inventory", "properties_bracket", new Point(3, 31)));
                        brackets.Add(new UISprite(panel, "UI/Inventory", "properties_bracket", new Point(-3, 31))
                        {
                            HAlign = HAligns.Right,
                            SpriteEffect = SpriteEffects.FlipHorizontally
                        });
                    }
                    // Label 0 is reconfigured each time because the trait-list branch may have set
                    // it to a line height of 20.
                    labelTraits[0].SetWidthLimit(30);
                    labelTraits[0].TruncateWithEllipsis = false;
                    labelTraits[0].LineHeight = 14;
                    labelTraits[0].SetText(GameStatePlayGame.ApothRecipeManager.GetCureDescription(obj.UniqueID));
                    // Cures with a side effect use the ItemNotes style and all other cures use
                    // InventoryAction.
                    labelTraits[0].TextStyleEnum = (GameStatePlayGame.ApothRecipeManager.DoesCureHaveSideEffect(obj.UniqueID) ? TextStyleEnum.ItemNotes : TextStyleEnum.InventoryAction);
                    // Extra labels are only blanked here, because AnimateInSingleLabel moves out
                    // their brackets but not the labels themselves.
                    for (int n = 1; n < labelTraits.Count; n++)
                    {
                        labelTraits[n].SetText("");
                    }
                    AnimateInSingleLabel();
                }
                else if (Component_Inventory.MatchesFilter(obj, FilterForItems.WEAPONS))
                {
                    if (labelTraits.Count < 1)
                    {
                        labelTraits.Add(new UILabel(panel, "", new Rectangle(0, 30, 30, 200), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.InventoryAction)
                        {
                            HAlign = HAligns.Center,
                            VAlign = VAligns.Top
                        });
                        brackets.Add(new UISprite(panel, "UI/Inventory", "properties_bracket", new Point(3, 31)));
                        brackets.Add(new UISprite(panel, "UI/Inventory", "properties_bracket", new Point(-3, 31))
                        {
                            HAlign = HAligns.Right,
                            SpriteEffect = SpriteEffects.FlipHorizontally
                        });
                    }
                    labelTraits[0].SetWidthLimit(30);
                    labelTraits[0].TruncateWithEllipsis = false;
                    labelTraits[0].LineHeight = 14;
                    labelTraits[0].SetText(TextManager.GetSub("UI_Items_Level", StringCache.Get(obj.GetItemLevel())));
                    for (int l = 1; l < labelTraits.Count; l++)
                    {
                        labelTraits[l].SetText("");
                    }
                    AnimateInSingleLabel();
                }
                else
                {
                    // Undoes the single-label settings and side-effect style that an earlier cure
                    // or weapon may have left on label 0.
                    if (labelTraits.Count > 0)
                    {
                        labelTraits[0].TextStyleEnum = TextStyleEnum.InventoryAction;
                        labelTraits[0].LineHeight = 20;
                    }
                    ItemTraitDetails traitInfoForItem = ItemTraitManager.GetTraitInfoForItem(obj.UniqueID);
                    if (traitInfoForItem == null)
                    {
                        break;
                    }
                    for (int k = 0; k < traitInfoForItem.itemTraits.Count; k++)
                    {
                        // Grows the pool as needed. Label k sits at y = 30 + 16k with its brackets
                        // at 31 + 16k, so k = 2 gives 62 and 63.
                        if (labelTraits.Count <= k)
                        {
                            labelTraits.Add(new UILabel(panel, "", new Rectangle(0, 30 + k * 16, 30, 200), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Normal, TextStyleEnum.InventoryAction)
                            {
                                HAlign = HAligns.Center,
                                VAlign = VAligns.Top
                            });
                            brackets.Add(new UISprite(panel, "UI/Inventory", "properties_bracket", new Point(3, 31 + k * 16)));
                            brackets.Add(new UISprite(panel, "UI/Inventory", "properties_bracket", new Point(-3, 31 + k * 16))
                            {
                                HAlign = HAligns.Right,
                                SpriteEffect = SpriteEffects.FlipHorizontally
                            });
                        }
                        // Trait names appear only when the item has a use proverb; otherwise each
                        // line shows the unknown placeholder.
                        if (obj.HasUseProverb())
                        {
                            // Text is looked up under "Trait" followed by the trait's string form.
                            labelTraits[k].SetText(TextManager.GiveMeTextFromSingleLineGroup("Trait" + traitInfoForItem.itemTraits[k]));
                        }
                        else
                        {
                            labelTraits[k].SetText(LabelHelper.UNKNOWN);
                        }
                    }
                    for (int j = 0; j < labelTraits.Count; j++)
                    {
                        if (j < traitInfoForItem.itemTraits.Count)
                        {
                            // Delays step by 5 per line: label 0 gets -5, label 1 gets 0 and label
                            // 2 gets 5.
                            labelTraits[j].AnimateIn(AnimationTypes.MoveY, 3f, 0.25f, (j - 1) * 5);
                        }
                        else
                        {
                            labelTraits[j].AnimateOut(AnimationTypes.MoveY, 6f, 0.25f);
                        }
                    }
                    for (int i = 0; i < brackets.Count; i++)
                    {
                        // Bracket i belongs to label i/2, so with 2 traits brackets 0 to 3 come in
                        // and any from 4 on go out.
                        if (i < traitInfoForItem.itemTraits.Count * 2)
                        {
                            brackets[i].AnimateIn(AnimationTypes.MoveX, 3f, (i % 2 == 0) ? 1 : (-1), (i / 2 - 1) * 5);
                        }
                        else
                        {
                            brackets[i].AnimateOut(AnimationTypes.MoveX, 3f, (i % 2 == 0) ? (-1) : 1);
                        }
                    }
                }
                break;
        }
    }
}
