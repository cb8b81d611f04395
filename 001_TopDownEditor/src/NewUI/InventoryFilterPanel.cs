/*
 * Builds a centred pop-up panel that narrows what the inventory grid shows, with recipe traits as
 * the only mode. The constructor stacks a titled nine-slice, a letter grid of trait initials, a
 * recipe-filter button and a clear button, moving each lower with a running y offset.
 * AddTraitFilter checks every trait against the items in the inventory's object grid and enables
 * only the letters that some held item carries. Picking a letter or clearing passes a character to
 * the grid's SetInventoryFilter and asks the UI manager to close the root, while the recipe button
 * hands off to the inventory's FilterRecipeTraits.
 */
using TopDownEditor.NewUI.Inventory;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework.Input;
using System.Linq;

namespace TopDownEditor.NewUI
{
    class InventoryFilterPanel : UIElementBase
    {
        public enum FilterPanelModes { RecipeTraits }
        List<UINineSlice> panels;
        UIInventory inventory;
        AlphabetGrid traitFilter;

        /// <summary>
        /// Inventory filtering panel
        /// </summary>
        public InventoryFilterPanel(UIElementBase parent, UIInventory inventory, FilterPanelModes mode) : base(parent, Rectangle.Empty, false)
        {
            HAlign = HAligns.Centre;
            VAlign = VAligns.Middle;
            this.inventory = inventory;
            Root.ClickOutsideAction = UIRoot.ClickOutsideActions.Deselect;
            panels = new List<UINineSlice>();
            // The running offset places the title at -8 and the grid at 16, which AddTraitFilter
            // pushes to 32. The recipe button goes at 104 and the clear button one button height
            // below that.
            int itemOffsetY = -8;
            if ( mode == FilterPanelModes.RecipeTraits )
            {
                panels.Add(new UINineSlice(this, UINineSlice.Types.Inventory_Properties, new Rectangle(0, 0, 320, 64), UINineSlice.Modes.Contour, false).AddShadow(false).Align(Aligns.Centre) as UINineSlice);
                new NineSliceTitle(panels[0], new Point(0, itemOffsetY), TextManager.Get("UI_Inventory_FilterTraits"), false);
                itemOffsetY += 24;
                AddTraitFilter(panels[0], new Point(0, itemOffsetY));

                itemOffsetY += 88;

                UIButton filterRecipe = new UIButton(panels[0], -54, itemOffsetY, 160, TextManager.Get("UI_Inventory_FilterRecipe"), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press).Align(Aligns.Top) as UIButton;
                // The recipe button is enabled only while the card list has an active card, and
                // the label that lists the traits is built only in that case.
                filterRecipe.Disabled = inventory.CardList.ActiveCard != null ? DisabledValues.Enabled : DisabledValues.Disabled;
                filterRecipe.Activated += FilterRecipeTraits;
                if ( filterRecipe.Disabled == DisabledValues.Enabled)
                {
                    // The trait list sits at x 76 beside the button and starts hidden. The
                    // Selected and Deselected handlers below show it only while the button holds
                    // selection.
                    UILabel recipeLabel = new UILabel(panels[0], GetRecipeTraitsString(), new Point(76, itemOffsetY),UILabel.TextHAlignments.Left,UILabel.TextVAlignments.Top,int.MaxValue,UILabel.WriteStyles.Normal,TextStyleEnum.ParchmentDigital_Small,false,null,true) { LineHeight=16,Visible=false}.Align(Aligns.Top) as UILabel;
                    filterRecipe.Selected +=() =>recipeLabel.Visible=true;
                    filterRecipe.Deselected +=()=> recipeLabel.Visible =false;
                }
                itemOffsetY += filterRecipe.Offset.Height;
                UIElementBase clearFilter = new UIButton(panels[0], -54, itemOffsetY, 160, TextManager.Get("UI_Inventory_NoFilter"), 32, UINineSlice.Types.Button_Neutral, UINineSlice.Types.Button_Hover, UINineSlice.Types.Button_Press).Align(Aligns.Top);
                clearFilter.Activated +=ClearFilter;
            }

            // traitFilter is assigned only inside AddTraitFilter, so this check skips wiring the
            // handler for any mode that builds no grid.
            if ( traitFilter != null)
            {
                traitFilter.Activated +=FilterTrait;
            }
        }

        /// <summary>
        /// Places the grid 16 px below the given offset and disables every letter first. Nested
        /// loops over traits, grid items and each item's traits then enable a letter only where
        /// some item has a trait starting with it.
        /// </summary>
        AlphabetGrid AddTraitFilter(UIElementBase parent,Point offset)
        {
            traitFilter = new AlphabetGrid(parent, offset + new Point(0,16)).Align() as AlphabetGrid;
            List<string> validLabels = new List<string>(32);

            traitFilter.DisableAllLetters();

            foreach (var trait in System.Enum.GetValues(typeof(ItemTrait)))
            {
                // Special-case traits never get a letter or an outcome entry.
                if (ItemTraitManager.IsSpecialCase((ItemTrait)trait))
                {
                    continue;
                }
                foreach(var entry in inventory.ObjectGrid.Contents)
                {
                    ItemTraitDetails castInfo = ItemTraitManager.GetTraitInfoForItem(entry.PickupableObject.UniqueID);
                    if ( castInfo != null)
                    {
                        foreach ( var subTrait in castInfo.itemTraits)
                        {
                            if ( subTrait == (ItemTrait)trait)
                            {
                                char ch = ItemTraitManager.GetNameInitialChar((ItemTrait)trait);
                                traitFilter.EnableLetter(ch);
                                // Duplicates are checked by localized name, so two traits with the
                                // same text give one outcome, though the letter is still enabled.
                                // Either way the inner loop stops after the first match, since one
                                // match per item is enough.
                                if ( validLabels.Contains(TextManager.Get(subTrait)))
                                {
                                    break;
                                }
                                validLabels.Add(TextManager.Get(subTrait));
                                break;
                            }
                        }
                    }
                }
            }
            traitFilter.SetAvailableOutcomes(validLabels);

            
            return traitFilter;
        }

        void ClearFilter()
        {
            // A space character is the "no filter" value, whereas FilterTrait passes the letter
            // the grid currently holds.
            inventory.ObjectGrid.SetInventoryFilter(' ');
            UIManagerBase.Instance.RequestCloseRoot();
        }
        void FilterTrait()
        {
            inventory.ObjectGrid.SetInventoryFilter(traitFilter.CurrentChar);
            UIManagerBase.Instance.RequestCloseRoot();
        }

        void FilterRecipeTraits()
        {
            inventory.FilterRecipeTraits();
        }

        /// <summary>
        /// Returns one line per trait of the active card when it is a recipe card, and an empty
        /// string otherwise.
        /// </summary>
        string GetRecipeTraitsString()
        {
            StringBuilder res = new StringBuilder();
            if ( inventory.CardList.ActiveCard != null && inventory.CardList.ActiveCard is InventoryCard_Recipe)
            {
                InventoryCard_Recipe card = inventory.CardList.ActiveCard as InventoryCard_Recipe;
                foreach (var trait in card.Traits)
                {
                    res.AppendLine(trait.ToString());
                }
            }
            return res.ToString();
        }
    }




}
