/*
 * Builds one right-aligned recipe card in the inventory card list, showing a recipe's result name
 * with a checklist beneath it, and in debug mode reports what the currently selected ingredients
 * would brew. The constructor picks the layout from the inventory configuration. Apothecary
 * configurations list the traits of the recipe's cure with one checkbox each, cooking lists the
 * recipe's ingredients with one checkbox each, and any other configuration gets only the card
 * frame. All checkboxes share the card's checkBoxes list and are tied to the parent's UIInventory,
 * whose SelectableItemList Update reads each frame to build a trial mix.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using Newtonsoft.Json;
using System.Collections.Generic;
using TopDownEditor.NewUI.Apothecary;
using Microsoft.Xna.Framework;

namespace TopDownEditor.NewUI.Inventory
{
    class InventoryCard_Recipe : InventoryCard
    {
        public ApothecaryRecipes.RecipeInBook Recipe { get; private set; }
        public List<ItemTrait> Traits { get; private set; }
        List<CheckBox> checkBoxes = new List<CheckBox>();
        private UIInventory inventory;

        /// <summary>
        /// Cooking cards are 155 tall to fit ingredient rows spaced 20 apart; every other
        /// configuration uses 115.
        /// </summary>
        public InventoryCard_Recipe(InventoryCardList parent, Point offset, ApothecaryRecipes.RecipeInBook recipe, UIInventory.Configurations type)
        : base(parent, new Rectangle(offset, new Point(128, type == UIInventory.Configurations.Cooking ? 155 : 115)))
        {
            HAlign = HAligns.Right;

            Recipe = recipe;

            // The trait list is looked up from the recipe's result item, so it describes the cure
            // rather than the ingredients.
            Traits = GameStatePlayGame.ApothRecipeManager.GetTraitsForCure(recipe.CraftableRecipe.Result());

            //This must happen before positioning of checkboxes so they will be registered into recipe_card_list
            inventory = parent.Inventory;


            // The middle strip starts 4 pixels down and is stretched to the card height minus 5,
            // covering y 4 to 114 on a 115-tall card between the top and bottom caps.
            new UISprite(this, "UI/Inventory", "recipe_traitscard_middle", new Point(0, 4)).SetHeight(Offset.Height - 5).Align(Aligns.Center);
            new UISprite(this, "UI/Inventory", "recipe_traitscard_top", Point.Zero).Align(Aligns.Center);
            new UISprite(this, "UI/Inventory", "recipe_traitscard_bottom", Point.Zero).Align(Aligns.BottomCenter);


            // The divider sits 4 pixels higher in apothecary layouts (32 against 36), matching
            // their name label, which also starts 4 pixels higher (2 against 6).
            if (type == UIInventory.Configurations.ApothecaryCraft || type == UIInventory.Configurations.ApothecaryIngredients)
                new UISprite(this, "UI/Inventory", "recipe_traitscard_divider", new Point(0, 32)).Align(Aligns.Center);
            else
                new UISprite(this, "UI/Inventory", "recipe_traitscard_divider", new Point(0, 36)).Align(Aligns.Center);

        

            UILabel nameLabel = null;

            // Receives the recipe's ingredient IDs, additional ingredients included; only the
            // cooking branch reads it.
            List<int> temp = new List<int>();
            recipe.GetIngredientsAndAdditionalIngredients(temp);

            if (type == UIInventory.Configurations.ApothecaryIngredients || type == UIInventory.Configurations.ApothecaryCraft)
            {
                nameLabel = new UILabel(this, ((CraftableRecipe)recipe.CraftableRecipe).GetResultDisplayName(), new Rectangle(0, 2, 112, 32),
                   UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Center, int.MaxValue, UILabel.WriteStyles.Instantly, TextStyleEnum.Name, true, true)
                { DoNotQueue = true, LineHeight = 14 }.Align(Aligns.Center) as UILabel;
         

                new UILabel(this, TextManager.Get("UI_Apothecary_Ingredients"), new Rectangle(0, 37, 112, 32),
                    UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Center, int.MaxValue, UILabel.WriteStyles.Instantly, TextStyleEnum.Bold, false, true)
                { DoNotQueue = true, LineHeight = 14 }.Align(Aligns.Center);



                // One row per trait: the label is at y 54 + 18·i and its checkbox is 3 pixels
                // lower, right-aligned 12 in from the edge. For the third trait (i = 2) the label
                // lands at 90 and the checkbox at 93.
                for (int i = 0; i < Traits.Count; i++)
                {
                    new UILabel(this, StringCache.GetTraitTag((int)Traits[i]), new Point(8, 54 + i * 18),
                        UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instantly, TextStyleEnum.Bold, false, null, true)
                    { DoNotQueue = true };

                    checkBoxes.Add(new CheckBox(this, checkBoxes, new Point(-12, 57 + i * 18), Traits[i], parent.Inventory).Align(Aligns.TopRight) as CheckBox);
                }
            }
            else if (type is UIInventory.Configurations.Cooking)
            {
                nameLabel = new UILabel(this, recipe.CraftableRecipe.GetResultDisplayName(), new Rectangle(0, 6, 112, 32),
                UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Center, int.MaxValue, UILabel.WriteStyles.Instantly, TextStyleEnum.Name, true, true)
                { DoNotQueue = true, LineHeight = 14 }.Align(Aligns.Center) as UILabel;


                // Each ingredient ID is resolved through LootManager.FullItemLookup for its
                // display name, and the checkbox is bound to that object rather than to a trait;
                // rows are 20 apart, so i = 1 gives label 68 and checkbox 71.
                for (int i = 0; i < temp.Count; i++)
                {
                    PickupableObject po = LootManager.FullItemLookup[temp[i]];
                    new UILabel(this, po.DisplayName, new Point(8, 48 + i * 20),
                        UILabel.TextHAlignments.Left, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Instantly, TextStyleEnum.Bold, false, null, true)
                    { DoNotQueue = true };

                    checkBoxes.Add(new CheckBox(this, checkBoxes, new Point(-12, 51 + i * 20), po, parent.Inventory).Align(Aligns.TopRight) as CheckBox);
                }
            }


            //Move the name down if it only renders 1 line
            if (nameLabel != null && nameLabel.MainTextLines.Count == 1)
            {
                // The shift of 7 equals half of the 14-pixel LineHeight set on the label.
                nameLabel.Offset.Y += 7;
            }
        }

        /// <summary>
        /// Runs the debug report only when the card is Active, debugging is enabled, DrawApothDebug
        /// is set and the inventory already has a SelectableItemList.
        /// </summary>
        protected override void Update()
        {
            base.Update();


            if (Active && BaseGame.IsDebugEnabled && inventory.SelectableItemList != null && GameStatePlayGame.DrawApothDebug)
            {
                // The mix collects UniqueIDs from the occupied main slots of the selectable list;
                // the egg and flour bowl slots are not included.
                ApothCustomMix mix = new ApothCustomMix();

                foreach (SelectedItem item in inventory.SelectableItemList.items)
                {
                    if (item.PickupableObject?.PickupableObject != null)
                        mix.ItemsList.Add(item.PickupableObject.PickupableObject.UniqueID);
                }

                // Two-step lookup: the recipe's result item gives an ailment ID through
                // ApothRecipeManager, which then gives the AilmentBase. The ailment's own
                // correctCureType is passed, so the result assumes the right station is used.
                AilmentBase ailment = GameStatePlayGame.ApothAilmentManager.GetAilmentBasedOnID(GameStatePlayGame.ApothRecipeManager.GetAilmentBasedOnItem(Recipe.CraftableRecipe.Result()));
                ApothResult result = mix.CheckResult(ailment, ailment.correctCureType);


                BaseGame.DebugStrings.Add(string.Format("Current ingredients will make a {0} for the recipe {1} if the correct station is used {2}"
                    , result, Recipe.CraftableRecipe.GetResultName(), ailment.correctCureType));

                // The recipe is compared against an order only while the apothecary shop on the
                // current map is serving one, by matching this recipe's ailment ID with the
                // order's AilmentID.
                if (GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Apothecary, GameStatePlayGame.GetCurrentMapID()).ShopData.currentlyServingOrder != null)
                {
                    if (GameStatePlayGame.ApothRecipeManager.GetAilmentBasedOnItem(Recipe.CraftableRecipe.Result()) ==
                        GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Apothecary, GameStatePlayGame.GetCurrentMapID()).ShopData.currentlyServingOrder.AilmentID)
                    {
                        BaseGame.DebugStrings.Add("Recipe will cure current ailment");
                    }
                    else
                        BaseGame.DebugStrings.Add("Recipe will NOT cure current ailment");
                }
            }
        }
    }
}
