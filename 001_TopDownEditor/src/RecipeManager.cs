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
		public static List<IngredientCombos> recipes = new List<IngredientCombos>();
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
						recipes.Add(new IngredientCombos(line));
					}
				}
			}
			else
			{
				// With no file, ten default recipes are created so there is something to edit and
				// save.
				for (int i = 0; i < 10; ++i)
				{
					recipes.Add(new IngredientCombos());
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
			IngredientCombos found = GetHighestCombo(inPot);
            if (found == null)
            {
                return null;
            }
            return LootManager.GetNewPickupableBasedOnID(found.Result);
		}
        private static IngredientCombos GetHighestCombo(List<PickupableObject> inPot)
        {
            IngredientCombos found = null;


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
    }
}
