/*
 * Editor-side consistency checks and helpers for the game mode editor, run against the shared
 * static state (current map, overview checklist, sprite registry, loot and save data). Most checks
 * only report: they write to the error record through RecordError, show red banners through
 * AddBanner, or print to the command console, and leave the data untouched.
 * UpdateSpareProverbLootTable is the one that rewrites and saves data. Several checks read
 * currentOverview.eAItemChecklist, so that checklist must be filled (as CountPondTypes and
 * UpdateSpareProverbLootTable do through SetupItemview) before their results mean anything.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Diagnostics;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework.Content;

namespace TopDownEditor
{
	internal partial class GameStateGameModeEditor : GameStateBase, IDrawMap
	{
		/// <summary>
		/// Compares each registered sprite's source size with the frame size exported to the sprite
		/// sheets, skipping indices that have no exported frame. Mismatches are keyed by texture
		/// name, so a texture is reported once even if many of its sprites, standard or expanded,
		/// disagree.
		/// </summary>
		static void CheckSpriteSizes()
		{
			var mismatches = new HashSet<string>();
			for (int i=0; i<BaseGame.allSprites.sprites.Count; i++)
			{
                if (!SpriteSheets.HasSpriteFrame(i, SpriteTypes.Standard))
                { continue; }
                if (BaseGame.allSprites.sprites[i].sourceSize != SpriteSheets.GetSpriteFrame(i, SpriteTypes.Standard).SourceSize && !mismatches.Contains(BaseGame.allSprites.sprites[i].GetTextureName()))
				{
					BaseGame.RecordError("Mismatch custom sprite size found in texture: " + BaseGame.allSprites.sprites[i].GetTextureName()+String.Format(" is {0} but was exported as {1}",BaseGame.allSprites.sprites[i].sourceSize,SpriteSheets.GetSpriteFrame(i, SpriteTypes.Standard).SourceSize));
					mismatches.Add(BaseGame.allSprites.sprites[i].GetTextureName());
				}
			}

			// The same comparison for expanded sprites, sharing the set with the loop above, so a
			// texture already reported there is not reported again.
			for (int i = 0; i < BaseGame.allSprites.expandedSprites.Count; i++)
			{
                if (!SpriteSheets.HasSpriteFrame(i, SpriteTypes.Expanded))
                { continue; }
                if (BaseGame.allSprites.expandedSprites[i].sourceSize != SpriteSheets.GetSpriteFrame(i, SpriteTypes.Expanded).SourceSize && !mismatches.Contains(BaseGame.allSprites.expandedSprites[i].GetTextureName()))
				{
					BaseGame.RecordError("Mismatch auto sprite size found in texture: " + BaseGame.allSprites.expandedSprites[i].GetTextureName() + String.Format(" is {0} but was exported as {1}", BaseGame.allSprites.expandedSprites[i].sourceSize, SpriteSheets.GetSpriteFrame(i, SpriteTypes.Expanded).SourceSize));
					mismatches.Add(BaseGame.allSprites.expandedSprites[i].GetTextureName());
				}
			}

			// The banner count is the number of distinct textures, not the number of mismatched
			// sprites.
			if (mismatches.Count > 0)
				BaseGame.AddBanner("Found texture sprite size mismatches : " + mismatches.Count, Color.Red);

		}

		/// <summary>
		/// Apothecary shops count as unconfigured when their serving area is Rectangle.Empty or any
		/// of the three queue points is still Point.Zero, so a real queue point at the origin is
		/// also flagged.
		/// </summary>
		static void CheckShopSetup()
		{
			for (int i = 0; i < currentMap.shopsInLevel.Count; i++)
			{
				if (currentMap.shopsInLevel[i].GetShopType() == ShopType.Apothecary)
				{
					if (currentMap.shopsInLevel[i].ServingArea == Rectangle.Empty)
					{
						BaseGame.AddBanner("Apoth serving area needs setting up", Color.Red);
					}
					if (currentMap.shopsInLevel[i].Queue1 == Point.Zero || currentMap.shopsInLevel[i].Queue2 == Point.Zero || currentMap.shopsInLevel[i].Queue3 == Point.Zero)
					{
						BaseGame.AddBanner("Apoth queue points need setting up", Color.Red);
					}
				}
			}

			// Every saved shop except inns must have its HomeID listed among the checklist's shop
			// lode home IDs.
			for (int i = 0; i < GameStatePlayGame.saveData.SavedShops.Count; i++)
			{
				if (GameStatePlayGame.saveData.SavedShops[i].typeOfShop != ShopType.Inn && currentOverview.eAItemChecklist.shopLodeHomeIDs.Contains(GameStatePlayGame.saveData.SavedShops[i].HomeID) == false)
				{
					BaseGame.AddBanner("Shop lode not setup for "+GameStatePlayGame.saveData.SavedShops[i].Name, Color.Red);
				}
			}
		}

		/// <summary>
		/// Raises a banner for each level whose trader-relevant marker count is below two, which
		/// includes levels with zero markers.
		/// </summary>
		static void CheckTraderMarkerSetup()
		{
            foreach (var kvp in currentOverview.eAItemChecklist.TraderRelevantMarkers)
            {
				if (kvp.Value < 2)
					BaseGame.AddBanner("The following level only has one trader relevant marker setup " + currentOverview.MapLookup[kvp.Key].LevelName, Color.Red);

            }
		}

		/// <summary>
		/// Finds interactables of the given type whose custom data value is reused. The first pass
		/// collects values on the current map and flags repeats within it. The second pass flags
		/// values on other levels that match one seen on the current map. Two other levels sharing
		/// a value with each other are not compared.
		/// </summary>
		static void CheckInteractableForDuplicateCustomData(InteractType interacttype)
		{
            HashSet<int> dataHash = new HashSet<int>();
            int errors = 0;
            if (!currentOverview.eAItemChecklist.EAItemsPerLevel.ContainsKey(currentMap.MapName))
            {
                return;
            }
            foreach (var item in currentOverview.eAItemChecklist.EAItemsPerLevel[currentMap.MapName])
            {
                var inter = item.GetGameObject() as InteractableObject;
                if (inter != null)
                {
                    if (inter.type == interacttype)
                    { 
                        if (!dataHash.Contains(item.GetCustomData()))
                            dataHash.Add(item.GetCustomData());
                        else
                        {
                            // For signs, the custom data indexes BookManager.AllSigns, so the sign
                            // text is added to the message when that index is in range.
                            if (interacttype == InteractType.Sign && BookManager.AllSigns.Count > item.GetCustomData())
                                BaseGame.RecordError(String.Format("Dupe {0} ID {1} found in {2} {3} {4}", interacttype, item.GetCustomData(), currentMap.MapName, item.Location,BookManager.AllSigns[item.GetCustomData()].Text_GC));
                            else
                                BaseGame.RecordError(String.Format("Dupe {0} ID {1} found in {2} {3}", interacttype, item.GetCustomData(), currentMap.MapName, item.Location));
                            errors++;
                        }
                    }
                }
            }
                
            // dataHash is not extended in this pass, so only values from the current map are
            // matched against.
            foreach (var kvp in currentOverview.eAItemChecklist.EAItemsPerLevel)
            {
                if (kvp.Key == currentMap.MapName)
                    continue;
                foreach (var item in kvp.Value)
                {
                    var inter = item.GetGameObject() as InteractableObject;
                    if (inter != null)
                    {
                        if (inter.type == interacttype)
                        { 
                            if (dataHash.Contains(item.GetCustomData()))
                            {
                                if (interacttype == InteractType.Sign && BookManager.AllSigns.Count > item.GetCustomData())
                                    BaseGame.RecordError(String.Format("Dupe {0} ID {1} found in {2} {3} {4}", interacttype, item.GetCustomData(), kvp.Key, item.Location, BookManager.AllSigns[item.GetCustomData()].Text_GC));
                                else
                                    BaseGame.RecordError(String.Format("Dupe {0} ID {1} found in {2} {3}", interacttype, item.GetCustomData(), kvp.Key, item.Location));
                                errors++;
                            }
                        }
                    }
                }
            }

			if (errors > 0)
				BaseGame.AddBanner(String.Format("{0} Dupe signs found, see error record for more details",errors), Color.Red);

		}

		/// <summary>
		/// A region counts as having no date locations when it is missing from the dictionary and
		/// also when its list is empty.
		/// </summary>
		static void CheckRegionForDates(RegionRep region)
		{
			if (!DatePlaceManager.placesForDates.ContainsKey(region) || DatePlaceManager.placesForDates[region].Count == 0)
			{
				BaseGame.AddBanner("The following region has no date locations: "+region, Color.Red);
			}
		}

		/// <summary>
		/// Aggregate startup validation: placeholder checks on tilestamps and brushes, a down-idle
		/// animation on every character, proverb links, apothecary recipes and ailments, then a
		/// check of each listed base type's subtype registration for default construction or XML
		/// serialization, and finally ID lookups.
		/// </summary>
		static void CheckingDataSetup()
		{
			BaseGame.allSprites.CheckForPlaceholderInTilestamps();
			BaseGame.allSprites.CheckForPlaceholderInBrushes();

			foreach(var character in CharacterManager.Characters)
			{
				if (!character.HasState(AnimationState.DOWN_IDLE))
				{
					// Each character missing the state gets its own console line naming it, while
					// every banner has the same text.
					Command.Print("No down idle found for "+character.Name);
					BaseGame.AddBanner("Character missing down idle found",Color.Red);
				}
			}

			CheckProverbLinkups();


            GameStatePlayGame.ApothRecipeManager.CheckRecipeItems();
            GameStatePlayGame.ApothAilmentManager.CheckAilmentLines();

            //Done here because we shouldn't have missing scripted conditions
            UtilityFunctions.CheckDefaultConstructorIncludesAllTypes<ScriptableGameObject>();
            UtilityFunctions.CheckDefaultConstructorIncludesAllTypes<ScriptedConditionBase>();
            UtilityFunctions.CheckDefaultConstructorIncludesAllTypes<ScriptedActionBase>();
            UtilityFunctions.CheckXmlIncludesAllTypes<AssetState>();
            UtilityFunctions.CheckXmlIncludesAllTypes<MailBase>();
            UtilityFunctions.CheckXmlIncludesAllTypes<SlotMappingBase>();
            UtilityFunctions.CheckXmlIncludesAllTypes<DateStep>();   
            UtilityFunctions.CheckXmlIncludesAllTypes<TimelineData>();  
            UtilityFunctions.CheckXmlIncludesAllTypes<BuffEffect>();
            UtilityFunctions.CheckXmlIncludesAllTypes<NavTestActorBase>();

			IDLookupTester lookupTester = new IDLookupTester();
			lookupTester.TestLookups();
		}

		/// <summary>
		/// Each PROVERB pickup must be referenced by at least one ItemProverbs entry through
		/// LocationProverb1, LocationProverb2 or UseProverb. The inner search stops at the first
		/// match.
		/// </summary>
		static void CheckProverbLinkups()
        {
            foreach (var item in LootManager.FullItemLookup)
            {
				if (item.Value.typeOfPickup == PickupType.PROVERB)
                {
					bool found = false;
					foreach (var prov in LootManager.ItemProverbs)
                    {
						if (prov.Value.LocationProverb1 == item.Value.UniqueID || prov.Value.LocationProverb2 == item.Value.UniqueID
							|| prov.Value.UseProverb == item.Value.UniqueID)
                        {
							found = true;
							break;
                        }
                    }
					if (!found)
                    {
						BaseGame.RecordError("Proverb without sprite found " + item.Value.Name);
                    }
                }
            }
        }

		/// <summary>
		/// Runs only while a debugger is attached. It marks placeable prefabs as deprecated when
		/// their sprite is animated (more than one frame) or carries the "NotForUse" tag.
		/// </summary>
		void SetupDeprecatedList()
		{
			if (Debugger.IsAttached)
			{
				foreach (var pref in EditorPrefabManager.AllPrefabs)
				{
					if (pref.fabbedObject is PlaceableObject)
					{
						var pObj = pref.fabbedObject as PlaceableObject;
						if (BaseGame.allSprites.GetAnimatedFrameCount(pObj.SpriteIdx) > 1 || BaseGame.allSprites.ContainsTag(pObj.SpriteIdx, "NotForUse"))
							DeprecatedPrefabs.Add(pref.UniqueID);
					}

				}
			}
		}

		/// <summary>
		/// Builds a grid of tile IDs for the visible window, keyed by position relative to the
		/// top-left visible tile. Width is (window width - 250) / 64 tiles, so 1530 pixels gives 20
		/// columns, and height is a fixed 20 rows. Returns null when no map is loaded.
		/// </summary>
		internal static Dictionary<Point, int> GetOnscreenTiles()
        {
			Dictionary<Point, int> retDict = new Dictionary<Point, int>();
			if (currentMap != null)
			{
				int tilesAcross = (BaseGame.GameWindowWidth - 250) / 64;
				for (int layer = 0; layer < currentMap.LayerCount; layer++)
				{
					for (int y = topOnscreenTileY; y < topOnscreenTileY + 20; y++)
					{
						for (int x = leftOnscreenTileX; x < leftOnscreenTileX + tilesAcross; x++)
						{
							// Every visible cell gets an entry with the default value, including
							// cells past the map edge, so callers always get a full rectangle.
							var key = new Point(x - leftOnscreenTileX, y - topOnscreenTileY);
							if (!retDict.ContainsKey(key))
								retDict.Add(key, 26215);
							if (y >= currentMap.MapHeight || x >= currentMap.MapWidth)
								continue;
							// Layers are walked from lowest to highest, so a non-empty tile on a
							// higher layer overwrites the ID from a lower one. Cells that are -1
							// on every layer keep the default.
							if (currentMap.grid[y, x, layer].tileID != -1)
							{
								retDict[key] = currentMap.grid[y, x, layer].tileID;
							}
						}
					}
				}
				return retDict;
			}
			return null;
		}

		/// <summary>
		/// When moving prefabs there's a chance their useCount isn't correct, do a sanity check on this in the editor
		/// </summary>
		void PopulatePrefabUseCounts()
		{
			// Use counts are rebuilt from each level's prefabs as loaded for preview, keyed by
			// that level's index in the overview.
			foreach (var level in currentOverview.allMaps)
			{
				List<IPrefab> prefabs = TopDownMap.PreviewLoadPrefabs(level.LevelName);
				EditorPrefabManager.GenerateUseCountFromMap(prefabs, currentOverview.GetLevelIndexOf(level.LevelName));
			}
		}

		/// <summary>
		/// Refreshes the item view, then tallies pond interactables per level by their custom data,
		/// which serves as the pond type index.
		/// </summary>
		internal static void CountPondTypes()
		{
			currentOverview.SetupItemview();
			Dictionary<string, List<int>> countsPerLevel = new Dictionary<string, List<int>>();
			foreach (var kvp in currentOverview.eAItemChecklist.EAItemsPerLevel)
			{
				foreach(var item in kvp.Value)
                {
					var pObj = item.GetGameObject() as InteractableObject;
					if (pObj != null)
						if (pObj.type == InteractType.Pond)
						{
							if (!countsPerLevel.ContainsKey(kvp.Key))
								countsPerLevel.Add(kvp.Key, new List<int>());
							// The per-level list grows with zeros up to that index. Custom data 3
							// on an empty list gives [0,0,0,1].
							while (countsPerLevel[kvp.Key].Count <= item.GetCustomData())
							{
								countsPerLevel[kvp.Key].Add(0);
							}
							countsPerLevel[kvp.Key][item.GetCustomData()] += 1;
							// Indices past the last spawn preset are reported as an old pond type
							// for that level.
							if (item.GetCustomData() > SpawnPresetManager.Presets.Count - 1)
								BaseGame.AddBanner("Old pond type found in " + kvp.Key, Color.Red);
						}
				}
			}
			foreach (var kvp in countsPerLevel)
			{
				for (int i = 0; i < kvp.Value.Count; i++)
				{
					Command.Print(kvp.Value[i] + " ponds of type " + i + " found in " + kvp.Key);
				}
			}
		}

		/// <summary>
		/// Spare proverbs are the IDs referenced by ItemProverbs, minus any placed in a level and
		/// minus any in a loot table other than index 54. Index 54 receives the result.
		/// </summary>
		internal static void UpdateSpareProverbLootTable()
        {
			HashSet<int> spareProvs = new HashSet<int>();
			foreach (var kvp in LootManager.ItemProverbs)
			{
				// -1 marks an unset proverb slot and is excluded.
				if (kvp.Value.LocationProverb1 != -1)
					spareProvs.Add(kvp.Value.LocationProverb1);
				if (kvp.Value.LocationProverb2 != -1)
					spareProvs.Add(kvp.Value.LocationProverb2);
				if (kvp.Value.UseProverb != -1)
					spareProvs.Add(kvp.Value.UseProverb);
			}
			currentOverview.SetupItemview();
			foreach (var kvp in currentOverview.eAItemChecklist.ItemsAndTheirLevels)
			{
				spareProvs.Remove(kvp.Key);
			}
			for (int i=0; i<LootManager.LootTables.Count; i++)
            {
				// Table 54 is skipped here so that its own current contents do not remove IDs from
				// the spare set.
				if (i == 54)
					continue;
                var items = LootManager.LootTables[i].GetAllItems();
                for (int n=0; n<items.Count; n++)
                {
					spareProvs.Remove(items[n]);
				}
			}
			// Writing stops unless table 54 is the one named "ExtraProverbs", so a reordered table
			// list is not overwritten.
			if (LootManager.LootTables[54].Name != "ExtraProverbs")
			{
				BaseGame.AddBanner("Bailing out of saving spare proverbs list", Color.Red);
				return;
			}
			// If the sizes are equal and every spare ID is already in the table, the sets are
			// identical, and the function returns without saving.
			if (LootManager.LootTables[54].Count == spareProvs.Count)
			{
				bool matches = true;
                foreach (var prov in spareProvs)
                {
					if (!LootManager.LootTables[54].ContainsItemID(prov))
					{
						matches = false;
						break;
					}
                }
				if (matches)
					return;
			}
			// Otherwise the table is rebuilt from the spare set and all loot tables are saved.
			LootManager.LootTables[54].ClearTable();

			foreach (var prov in spareProvs)
				LootManager.LootTables[54].AddLootDrop(prov);
			LootManager.SaveLootTables();
			BaseGame.AddBanner("Saved updated Loot Table for spare proverbs");
		}

		/// <summary>
		/// Moves the selection to the next placed prefab with the same PrefabID, searching after
		/// the current selection first and then wrapping to the start of the list. If no other
		/// instance exists, the wrap finds the selection itself and goes to it again.
		/// </summary>
		internal static void SelectNextPrefabOfID()
        {
			if (editingPanel.selectedObjectPanel.SelectedPrefab == null)
				return;
			bool found = false;
			foreach (var pref in currentMap.PrefabObjects)
            {
				if (!found)
                {
					if (pref == editingPanel.selectedObjectPanel.SelectedPrefab)
						found = true;
                }
				else
                {
					if (pref.PrefabID == editingPanel.selectedObjectPanel.SelectedPrefab.PrefabID)
                    {
						GameObjectBrowserPanel_GoTo(pref as PrefabObject);
						return;
                    }
                }

            }
			// Wrap-around pass: the first matching instance from the start of the list.
			foreach (var pref in currentMap.PrefabObjects)
			{
				if (pref.PrefabID == editingPanel.selectedObjectPanel.SelectedPrefab.PrefabID)
				{
					GameObjectBrowserPanel_GoTo(pref as PrefabObject);
					return;
				}

			}
        }

		/// <summary>
		/// Moves to the previous instance with the same PrefabID. candidate holds the last match
		/// seen before the selection is reached, so it is the closest earlier instance.
		/// </summary>
		internal static void SelectPreviousPrefabOfID()
		{
			if (editingPanel.selectedObjectPanel.SelectedPrefab == null)
				return;
			PrefabObject candidate = null;
			foreach (var pref in currentMap.PrefabObjects)
			{
				if (pref == editingPanel.selectedObjectPanel.SelectedPrefab)
				{
					if (candidate != null)
                    {
						GameObjectBrowserPanel_GoTo(candidate);
						return;
                    }
				}
				if (pref.PrefabID == editingPanel.selectedObjectPanel.SelectedPrefab.PrefabID)
                {
					candidate = pref as PrefabObject;
                }

			}
			// With no earlier instance, this scans backward from the end for a match other than
			// the selection.
			for (int i= currentMap.PrefabObjects.Count-1; i >0 ; i--)
			{
				if (currentMap.PrefabObjects[i].PrefabID == editingPanel.selectedObjectPanel.SelectedPrefab.PrefabID && currentMap.PrefabObjects[i] != editingPanel.selectedObjectPanel.SelectedPrefab)
				{
					GameObjectBrowserPanel_GoTo(currentMap.PrefabObjects[i] as PrefabObject);
					return;
				}
			}
		}
	}
}
