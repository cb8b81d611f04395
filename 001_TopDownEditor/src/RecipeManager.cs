namespace TopDownEditor
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using MonoProtoFramework;

	public static class RecipeManager
	{
		/// <summary>
		/// Recipes are appended, so loading twice keeps duplicates.
		/// </summary>
		public static List<CraftableRecipe> recipes = new List<CraftableRecipe>();
		/// <summary>
		/// The recipes GetRecipes last listed, in the same order as its names.
		/// </summary>
		public static List<CraftableRecipe> filteredRecipes = new List<CraftableRecipe>();
		private static string RecipeFileName = "AllRecipes.txt";

		public static void LoadRecipeCombos()
		{
			string finalfilename = Path.Combine(BaseGame.DataPath, RecipeFileName);
			if (File.Exists(finalfilename))
			{
				using (var file = new StreamReader(finalfilename))
				{
					string line;
					while ((line = file.ReadLine()) != null)
					{
						recipes.Add(new CraftableRecipe(line));
					}
				}
			}
			else
			{
				// With no file, ten default recipes are created so there is something to edit and
				// save.
				for (int i = 0; i < 10; ++i)
				{
					AddNewRecipe();
				}
			}
		}

		internal static void SaveRecipeCombos()
		{
			using (StreamWriter file = new StreamWriter(System.IO.Path.Combine(BaseGame.DataPath, RecipeFileName)))
			{
				foreach (var item in recipes)
				{
					file.WriteLine(item.ToString());
                }
			}
		}

		public static PickupableObject CheckForMix(List<PickupableObject> inPot)
		{
			CraftableRecipe found = GetHighestCombo(inPot);
            if (found == null)
            {
                return null;
            }
            return LootManager.GetNewPickupableBasedOnID(found.result);
		}
		/// <summary>
		/// The same by item IDs (a mould and an ore): the recipe needing the most ingredients wins;
		/// IDs are not used up (see CraftableRecipe.Contains(List&lt;int&gt;)).
		/// </summary>
		public static PickupableObject CheckForMix(List<int> itemIDs)
		{
			CraftableRecipe found = null;
			foreach (CraftableRecipe recipe in recipes)
			{
				if (recipe.Contains(itemIDs) && (found == null || recipe.ItemsForComboCount > found.ItemsForComboCount))
					found = recipe;
			}
			return found == null ? null : LootManager.GetNewPickupableBasedOnID(found.result);
		}
        private static CraftableRecipe GetHighestCombo(List<PickupableObject> inPot)
        {
            CraftableRecipe found = null;


            for (int i = 0; i < recipes.Count; ++i)
            {
                // When several recipes match, the one needing the most ingredients wins; ties keep
                // the earliest.
                if (recipes[i].Contains(inPot))
                {
                    if(found == null || recipes[i].ItemsForComboCount > found.ItemsForComboCount)
                    {
                        found = recipes[i];
                    }
                }
            }
			return found;
        }

		/// <summary>
		/// A new recipe of two random foods making a random food, added to the end.
		/// </summary>
		public static void AddNewRecipe()
		{
			CraftableRecipe recipe = new CraftableRecipe();
			recipe.itemsToCombo.Add(LootManager.GetRandomPickupFood());
			recipe.itemsToCombo.Add(LootManager.GetRandomPickupFood());
			recipe.result = LootManager.GetRandomPickupFood();
			recipes.Add(recipe);
		}

		/// <summary>
		/// The names of the recipes whose result is of the type (MAX for all), which become
		/// filteredRecipes.
		/// </summary>
		public static string[] GetRecipes(PickupType resultType = PickupType.MAX)
		{
			filteredRecipes = recipes.Where(recipe => resultType == PickupType.MAX || recipe.GetResultType() == resultType).ToList();
			return filteredRecipes.Select(recipe => recipe.GetResultName()).ToArray();
		}

		/// <summary>
		/// The recipe whose result has this name, or null.
		/// </summary>
		public static CraftableRecipe FindRecipe(string resultName)
		{
			return recipes.FirstOrDefault(recipe => recipe.GetResultName() == resultName);
		}

		/// <summary>
		/// The recipe making this item, or null.
		/// </summary>
		public static CraftableRecipe FindRecipeResult(int resultItemID)
		{
			return recipes.FirstOrDefault(recipe => recipe.result == resultItemID);
		}

		/// <summary>
		/// The index in recipes of the recipe making the named item, or -1.
		/// </summary>
		public static int FindRecipeResult(string resultName)
		{
			return recipes.FindIndex(recipe => recipe.GetResultName() == resultName);
		}

		/// <summary>
		/// Whether the recipe making the item uses the ingredient.
		/// </summary>
		public static bool DoesRecipeContain(int resultItemID, int ingredientItemID)
		{
			CraftableRecipe recipe = FindRecipeResult(resultItemID);
			return recipe != null && recipe.itemsToCombo.Contains(ingredientItemID);
		}

		public static bool DoesRecipeContain(int resultItemID, FilterForItems ingredientFilter)
		{
			CraftableRecipe recipe = FindRecipeResult(resultItemID);
			return recipe != null && recipe.itemsToCombo.Any(item => Component_Inventory.MatchesFilter(item, ingredientFilter));
		}

		public static bool DoesRecipeContain(int resultItemID, PickupType ingredientType)
		{
			CraftableRecipe recipe = FindRecipeResult(resultItemID);
			return recipe != null && recipe.itemsToCombo.Any(item => LootManager.FullItemLookup.TryGetValue(item, out PickupableObject pickup) && pickup.typeOfPickup == ingredientType);
		}

		/// <summary>
		/// How many recipes use the item as an ingredient.
		/// </summary>
		public static int GetRecipeCountContaining(int itemID)
		{
			return recipes.Count(recipe => recipe.itemsToCombo.Contains(itemID));
		}
    }
}
