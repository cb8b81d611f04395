/*
 * Builds one wiki record per early-access item and writes the list to Items.json. Export runs in
 * two passes. The first pass walks the editor's per-level item checklists to learn which level
 * index holds each proverb pickup. The second pass fills an ItemData for every item from several
 * managers: localized text, prices, NPC likes and hates, traits, recipes and goddess offerings.
 * AddProverb uses the proverb-to-level map from the first pass, so that map must be complete
 * before any item is processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.Wiki
{
	public static class WikiExportItems
	{
		/// <summary>
		/// Trait entry shared by the item and NPC exports; IconName is the enum name and Name is
		/// the localized text for the key "Trait" plus that name.
		/// </summary>
		public class TraitData
		{
			public TraitData() { }
			public TraitData(ItemTrait trait)
			{
				IconName = trait.ToString();
				Name = TextManager.Get(string.Format("Trait{0}", trait));
			}

			public string IconName;
			public string Name;
		}

		/// <summary>
		/// Serializable shape of one item record; every list starts empty, so an item with no
		/// matches still writes empty arrays rather than nulls.
		/// </summary>
		public class ItemData
		{
			public class Proverb
			{
				public int ID;
				public string Name;
				public string Description;
				public string Location;
			}

			public class Recipe
			{
				public class RecipeItem
				{
					public int ID;
					public string Name;
				}

				public int ID;
				public string Name;
				public string Description;
				public List<RecipeItem> Items = new List<RecipeItem>();
			}

			public class Goddess
			{
				public string IconName;
				public string Name;
			}

			public int ID;
			public string Name;
			public string Subcategory;
			public string Description;
			public List<string> QualityConditions = new List<string>();
			public List<string> LikedByNPC = new List<string>();
			public List<string> DislikedByNPC = new List<string>();
			public List<Proverb> Proverbs = new List<Proverb>();
			public List<Goddess> Goddesses = new List<Goddess>();
			/// <summary>
			/// Keys are star counts: only 1 for items without a star rating, otherwise 1 through 5.
			/// </summary>
			public Dictionary<int, int> PriceByRating = new Dictionary<int, int>();
			public List<TraitData> Traits = new List<TraitData>();
			public List<Recipe> Recipes = new List<Recipe>();
		}

		/// <summary>
		/// Pickup types missing from this table leave ItemData.Subcategory null.
		/// </summary>
		public static Dictionary<PickupType, string> PickupTypeSubCategories = new Dictionary<PickupType, string>()
		{
			{ PickupType.FISH, "Fish" },
			{ PickupType.PROVERB, "Proverbs" },
			{ PickupType.RECIPE, "Recipes" },

			{ PickupType.HERB, "Herbs" },
			{ PickupType.VEG, "Vegetables" },
			{ PickupType.FRUIT, "Fruit" },

			{ PickupType.MADE_BREAD, "Breads" },
			{ PickupType.MADE_CREAM, "Creams" },
			{ PickupType.MADE_FOOD, "Food" },
			{ PickupType.MADE_JAM, "Jams" },
			{ PickupType.MADE_PIES, "Pies" },
			{ PickupType.MADE_POTION, "Potions" },
			{ PickupType.MADE_POWDER, "Powders" },
			{ PickupType.MADE_PUDDING, "Puddings" },
			{ PickupType.MADE_SANDWICH, "Sandwiches" },
			{ PickupType.MADE_SOUP, "Soups" },
			{ PickupType.MADE_STEW, "Stews" },

			{ PickupType.SEED, "Seeds" },
			{ PickupType.MOULD, "Moulds" },
			{ PickupType.CONTAINER, "Containers" },
			{ PickupType.ORE, "Ores" },
			{ PickupType.KEY_ITEM, "Key Items" },
			{ PickupType.MONSTER_DROP, "Monster Parts" },
			{ PickupType.TOOLS, "Tools" },
			{ PickupType.WEAPON, "Weapons" },
		};

		public static void Export()
		{
			// Maps a proverb item ID to the level index where it is placed. If a proverb is placed
			// in several levels, the last level visited wins.
			var proverbLevelMap = new Dictionary<int, int>();
			var itemDataList = new List<ItemData>();

			foreach (var levelEAPair in GameStateGameModeEditor.currentOverview.eAItemChecklist.EAItemsPerLevel)
			{
				int levelIndex = GameStateGameModeEditor.currentOverview.GetLevelIndexOf(levelEAPair.Key);

				foreach (var item in levelEAPair.Value)
				{
					SimplePickupableObject obj;
					// Only placed objects whose custom data resolves to an item of type PROVERB
					// are recorded; other pickups and unknown IDs are skipped.
					if (((obj = item.GetGameObject() as SimplePickupableObject) != null) && LootManager.FullItemLookup.TryGetValue(item.GetCustomData(), out PickupableObject refItem)
						&& refItem.typeOfPickup == PickupType.PROVERB)
					{
						proverbLevelMap[refItem.UniqueID] = levelIndex;
					}
				}
			}

			foreach (var item in LootManager.EAItems)
			{
				var itemData = new ItemData()
				{
					ID = item.UniqueID,
					Name = WikiExportUtil.GetItemName(item),
					Description = WikiExportUtil.GetItemDescription(item)
				};

				// The check ignores case, so "Apple Pie" becomes "Apple Pie Recipe", while a name
				// already containing "recipe" anywhere is left alone.
				if (item.typeOfPickup == PickupType.RECIPE && !itemData.Name.ToUpper().Contains("RECIPE"))
				{
					itemData.Name += " Recipe";
				}

				if (PickupTypeSubCategories.TryGetValue(item.typeOfPickup, out string subCategory))
				{
					itemData.Subcategory = subCategory;
				}

				// Quality
				foreach (var key in TextManager.AllText.Keys)
				{
					// The prefix includes "_Rating", so item 1 does not pick up the keys of item
					// 12. All text parts under a key are joined with no separator, and identical
					// conditions are added only once.
					if (key.StartsWith(string.Format("Item{0}_Rating", item.UniqueID)))
					{
						var texts = TextManager.AllText[key];
						string combinedString = "";
						for (int i = 0; i < texts.Count; ++i)
						{
							combinedString += texts[i].String;
						}
						if (!itemData.QualityConditions.Contains(combinedString))
						{
							itemData.QualityConditions.Add(combinedString);
						}
					}
				}

				// Prices
				if (!item.HasStarRating())
				{
					itemData.PriceByRating.Add(1, item.GetMoneyToSell(1));
				}
				else
				{
					for (int stars = 1; stars <= 5; ++stars)
					{
						itemData.PriceByRating.Add(stars, item.GetMoneyToSell(stars));
					}
				}

				// NPC Likes/Hates
				foreach (var sim in SimManager.PermanentSims)
				{
					// An NPC that lists the item as both liked and hated is recorded only as
					// liking it, because of the else-if.
					if (sim is ScriptSim_NPC && !SimManager.IsSpecialSecretCharacter(sim))
					{
						if (sim.GetLikes().Contains(item.UniqueID))
						{
							itemData.LikedByNPC.Add(sim.Name);
						}
						else if (sim.GetHates().Contains(item.UniqueID))
						{
							itemData.DislikedByNPC.Add(sim.Name);
						}
					}
				}

				// Proverbs
				if (LootManager.ItemProverbs.TryGetValue(item.UniqueID, out ProverbSet proverbs))
				{
					// Each proverb slot may be -1 or unplaced; AddProverb silently drops those, so
					// an item can end up with zero to three proverbs.
					AddProverb(proverbs.LocationProverb1, itemData, proverbLevelMap);
					AddProverb(proverbs.LocationProverb2, itemData, proverbLevelMap);
					AddProverb(proverbs.UseProverb, itemData, proverbLevelMap);
				}

				// Traits
				var traitData = ItemTraitManager.GetTraitInfoForItem(item.UniqueID);
				if (traitData != null && traitData.itemTraits != null && traitData.itemTraits.Count > 0)
				{
					foreach (var trait in traitData.itemTraits)
					{
						itemData.Traits.Add(new TraitData(trait));
					}
				}

				// Recipes
				foreach (var recipe in RecipeManager.recipes)
				{
					if (recipe.ContainsItemID(item.UniqueID))
					{
						// Recipes whose result is not itself an early-access item are left out.
						// Ingredients missing from the full lookup are skipped, so the exported
						// ingredient list can be shorter than the recipe's own list.
						if (LootManager.EAItems.Where(i => i.UniqueID == recipe.result).Any()) // Make sure the recipe has a result
						{
							var recipeData = new ItemData.Recipe()
							{
								ID = recipe.result,
								Name = recipe.GetResultDisplayName(),
								Description = WikiExportUtil.RemoveNewlines(recipe.GetResultDescription())
							};

							foreach (var itemID in recipe.itemsToCombo)
							{
								if (LootManager.FullItemLookup.TryGetValue(itemID, out PickupableObject craftItem))
								{
									recipeData.Items.Add(new ItemData.Recipe.RecipeItem()
									{ 
										ID = craftItem.UniqueID,
										Name = WikiExportUtil.GetItemName(craftItem)
									});
								}
							}

							itemData.Recipes.Add(recipeData);
						}
					}
				}

				// Goddesses
				if (OfferingData.OfferingLookups.TryGetValue(item.UniqueID, out OfferingValue offeringValue))
				{
					foreach (var goddess in Enum.GetValues(typeof(Goddess)).Cast<Goddess>())
					{
						// The offering array is indexed by the Goddess enum's integer value; a
						// goddess is listed when her entry is at least 1.
						if (offeringValue.goddess[(int)goddess] >= 1)
						{
							itemData.Goddesses.Add(new ItemData.Goddess()
							{
								IconName = goddess.ToString(),
								Name = TextManager.Get(string.Format("Goddess_{0}", goddess)),
							});
						}
					}
				}

				itemDataList.Add(itemData);
			}

			// The path is relative to the process working directory.
			MonoProtoFramework.SerializationUtil.WriteJSONToFile(itemDataList, "..\\WikiExport\\Items.json");
		}

		/// <summary>
		/// Adds a proverb with its localized map name. It returns without adding anything when the
		/// ID is -1, when the proverb was not found in a level by Export's first pass, when the
		/// item is unknown, or when the play-game overview has no map for that level index.
		/// </summary>
		public static void AddProverb(int proverbID, ItemData itemData, Dictionary<int, int> proverbLevelMap)
		{
			if (proverbID == -1)
				return;

			if (!proverbLevelMap.TryGetValue(proverbID, out int levelIndex))
				return;

			if (!LootManager.FullItemLookup.TryGetValue(proverbID, out PickupableObject item))
				return;

			if (!GameStatePlayGame.Overview.MapLookup.TryGetValue(levelIndex, out OverviewMap map))
				return;

			var proverb = new ItemData.Proverb()
			{
				ID = item.UniqueID,
				Name = WikiExportUtil.GetItemName(item),
				Description = WikiExportUtil.GetItemDescription(item),
				Location = TextManager.Get(string.Format("MapName_{0}", levelIndex))
			};

			itemData.Proverbs.Add(proverb);
		}
	}
}
