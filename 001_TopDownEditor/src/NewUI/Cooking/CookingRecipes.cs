/*
 * Shows the recipe-picking step of a cooking session. It builds an inventory panel in its cooking
 * configuration that opens the station's recipe book right away, and reopens it whenever the Pause
 * action is pressed while the panel is hovered.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.NewUI.Apothecary;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI.Cooking
{
    class CookingRecipes : UIElementBase
    {
        public const string SpriteGroupBook = "UI_Books";
        UIInventory inventory;
        public CookingRecipes(UIElementBase parent, CookingManager.Stations station) : base(parent, false)
        {
            inventory = new UIInventory(this, UIInventory.Configurations.Cooking, (Shop)null, null, Program.ActiveGame, false, FilterForItems.ANY_NOT_BOOK_NEWUI);
            inventory.ObjectGrid.SetSpecificItemsFilter(new List<int>() { -1 }, false, UI_ObjectGrid.StarFilters.All);
            inventory.AddFeature(new UIFeature_Pressable(inventory, UIManagerBase.Actions.Pause, activeMode: UIFeature_Pressable.ActiveModes.Hoovered, clicked: () => OpenRecipeBook(station)), true);
            OpenRecipeBook(station);
        }

        private void OpenRecipeBook(CookingManager.Stations station)
        {
            // The selection list is cleared first so that a reopened book starts with nothing
            // chosen.
            inventory.SelectableItemList.Clear();
            inventory.OpenRecipeBook(ApothecaryRecipes.Types.Cooking, (int)station);
        }
    }
}
