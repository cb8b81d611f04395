/*
 * Lists every one-, two- and three-item mix of apothecary crafting items and shows which of them
 * cure the selected ailment. The constructor collects the eligible items, builds the deduplicated
 * mix list once, and evaluates it against ailment ID 1. The bracket keys in Update move selectedid
 * to a neighbouring existing ailment ID and re-run EvaluateCombos, which rebuilds matchingCombos
 * and the per-result tallies. DrawOverlay reads that shared state each frame to draw the ailment
 * list, the matching mixes with hover details, and the branded and off-brand material-cost ranges,
 * printing those ranges to the command line once per selection.
 */
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    //Used to view all combinations of alchemy items and their results
    internal class ApothCureComboViewer : EditorMode
    {
        /// <summary>
        /// Items from the full loot lookup that pass the apothecary crafting filter; filled in the
        /// constructor and afterwards only read by GenerateAllCombos.
        /// </summary>
        List<PickupableObject> allItems = new List<PickupableObject>();
        /// <summary>
        /// Every distinct mix of one to three items, sorted by item count; built once in the
        /// constructor and then only read.
        /// </summary>
        List<ApothCustomMix> allCombos = new List<ApothCustomMix>();
        /// <summary>
        /// Mixes from allCombos whose result against the selected ailment is not FailedCure;
        /// rebuilt by each EvaluateCombos call and read by DrawOverlay.
        /// </summary>
        List<ApothCustomMix> matchingCombos = new List<ApothCustomMix>();
        /// <summary>
        /// Key into the ailment lookup for the ailment being viewed; it starts at 1, so the
        /// constructor evaluates mixes only if ailment 1 exists.
        /// </summary>
        int selectedid = 1;

        //count
        int branded = 0;
        int offbranded = 0;
        int partialcure = 0;
        /// <summary>
        /// Ailment ID whose cost ranges were last printed to the command line; starting at -1 lets
        /// the first draw with selectedid 1 print.
        /// </summary>
        int printedailment = -1;

        public ApothCureComboViewer()
        {
            IsMainViewVisible = false;
            // Only the item values are kept; each mix later refers to them by UniqueID.
            foreach (var item in LootManager.FullItemLookup)
            {
                if (Component_Inventory.MatchesFilter(item.Value, FilterForItems.APOTH_CRAFTING, false))
                {
                    allItems.Add(item.Value);
                }
            }
            GenerateAllCombos();
            if (GameStatePlayGame.ApothAilmentManager.AilmentLookup.TryGetValue(selectedid, out var firstAilment))
            {
                EvaluateCombos(firstAilment);
            }
        }

        /// <summary>
        /// Walks index triples x &lt; y &lt; z so each unordered set of positions is visited once:
        /// with 4 items that is 4 singles, 6 pairs and 4 triples, 14 mixes. Singles, pairs and
        /// triples come out interleaved, so the final OrderBy, a stable sort, regroups them by size
        /// while keeping generation order within each size.
        /// </summary>
        private void GenerateAllCombos()
        {
            for(var x = 0; x < allItems.Count; x++)
            {
                CheckAndAddCombo(new List<int>() { allItems[x].UniqueID });
                for(var y = x + 1; y < allItems.Count; y++)
                {
                    if (y != x)
                    {
                        CheckAndAddCombo(new List<int>() { allItems[x].UniqueID, allItems[y].UniqueID });
                        for(var z =  y + 1; z < allItems.Count; z++)
                        {
                            if(z != x && y != z)
                            {
                                CheckAndAddCombo(new List<int>() { allItems[x].UniqueID, allItems[y].UniqueID, allItems[z].UniqueID });
                            }
                        }
                    }
                }
            }
            //order by size
            allCombos = allCombos.OrderBy(i => i.ItemsList.Count).ToList();
        }


        /// <summary>
        /// Appends a mix unless an existing mix of the same size already contains each of its IDs,
        /// so lists holding the same IDs in a different order count as one mix. The scan is linear
        /// over allCombos, so building n mixes takes on the order of n squared comparisons.
        /// </summary>
        private void CheckAndAddCombo(List<int> combo)
        {
            //Check to see if this already exists in the list
            for(var c = 0; c < allCombos.Count; c++)
            {
                if(allCombos[c].ItemsList.Count == combo.Count)
                {
                    bool isMatching = true;
                    for(var i = 0; i < combo.Count; i++)
                    {
                        if (!allCombos[c].ItemsList.Contains(combo[i]))
                        {
                            isMatching = false;
                            break;
                        }
                    }
                    if (isMatching)
                    {
                        // A matching mix already exists; the new list is dropped.
                        return;
                    }
                }
            }
            allCombos.Add(new ApothCustomMix() { ItemsList = combo });
        }

        /// <summary>
        /// Handles exit and the bracket keys; each key press moves to another ailment ID and
        /// re-evaluates every mix for it.
        /// </summary>
        public override void Update()
        {
            ExitModeCheck();
            if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets))
            {
                // Steps down one ID at a time, skipping gaps in the lookup: with IDs {1, 2, 5} and
                // 5 selected it checks 4 and 3, then stops at 2. Going below 1 clamps back to 1
                // and ends the search there.
                while (true)
                {
                    selectedid--;
                    if (!GameStatePlayGame.ApothAilmentManager.AilmentLookup.ContainsKey(selectedid))
                    {
                        if(selectedid < 1)
                            selectedid = 1;
                        else
                            continue;
                    } 
                    break;
                }
                EvaluateCombos(GameStatePlayGame.ApothAilmentManager.AilmentLookup[selectedid]);
            }
            if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets))
            {
                // Steps up the same way, but once the ID passes twice the ailment count it wraps
                // to 1. With IDs {1, 2, 5} (count 3, limit 6) and 5 selected, 6 is missing but not
                // over the limit, 7 is over it, so the selection becomes 1.
                while (true)
                {
                    selectedid++;
                    if (!GameStatePlayGame.ApothAilmentManager.AilmentLookup.ContainsKey(selectedid))
                    {
                        if(selectedid > GameStatePlayGame.ApothAilmentManager.AilmentLookup.Count * 2)
                        {
                            selectedid = 1;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    break;
                }
                EvaluateCombos(GameStatePlayGame.ApothAilmentManager.AilmentLookup[selectedid]);
            }
        }

        /// <summary>
        /// Runs CheckResult for every mix against the ailment's own correct cure type, keeps each
        /// non-failing mix and tallies branded, off-brand and partial results. Tallies are reset
        /// first so they describe only this ailment; the kept mixes are then ordered by cureQuality
        /// in enum order and, for equal quality, by fewest items.
        /// </summary>
        private void EvaluateCombos(AilmentBase ailment)
        {
            if(matchingCombos == null)
            {
                matchingCombos = new List<ApothCustomMix>();
            }
            matchingCombos.Clear();
            branded = 0;
            offbranded = 0;
            partialcure = 0;
            for(var i = 0; i < allCombos.Count; i++)
            {
                ApothResult res = allCombos[i].CheckResult(ailment, ailment.correctCureType);
                // Only non-failing results get past this test, and the switch then counts them per
                // result kind.
                if (res != ApothResult.FailedCure)
                {
                    matchingCombos.Add(allCombos[i]);
                    switch (res)
                    {
                        case ApothResult.FailedCure:

                            break;
                        case ApothResult.BrandedCure:
                            branded++;
                            break;
                        case ApothResult.OffBrandCure:
                            offbranded++;
                            break;
                        case ApothResult.PartialCure:
                            partialcure++;
                            break;
                        default:
                            break;
                    }
                }
            }
            //order asc
            matchingCombos = matchingCombos.OrderBy(i => i.cureQuality).ThenBy(i => i.ItemsList.Count).ToList();
            // The printed tag is looked up through selectedid; in every call shown that is the
            // same ailment as the argument.
            Command.Print($"{GameStatePlayGame.ApothAilmentManager.AilmentLookup[selectedid].Tag} - Branded {branded} Offbranded {offbranded} Partial {partialcure}");
        }

        /// <summary>
        /// Draws columns from the state EvaluateCombos leaves: ailment tags at x 10 from y 40 with
        /// the selected one bold, the selected ailment's cure traits at x 300 from y 10, and the
        /// matching mixes at x 500, 30 pixels per row.
        /// </summary>
        internal override void DrawOverlay(BaseGame game)
        {
            var y = 40;
            foreach (var ailment in GameStatePlayGame.ApothAilmentManager.AilmentLookup)
            {
                game.DrawStyledString(ailment.Value.Tag, new Microsoft.Xna.Framework.Vector2(10, y), selectedid == ailment.Key ? TextStyleEnum.BOLD : TextStyleEnum.REGULAR, TextAlignment.CENTER, null, 0, 1f);
                y += 30;
                if(ailment.Key == selectedid)
                {
                    for(var i = 0; i < ailment.Value.CureTraits.Count; i++)
                    {
                        game.DrawStyledString(ailment.Value.CureTraits[i].ToString(), new Microsoft.Xna.Framework.Vector2(300, 10 + (i * 30)), TextStyleEnum.REGULAR, TextAlignment.CENTER, null, 0, 1f);
                    }
                }
            }

            // Reset so mix rows start at y 40 like the ailment column; row i sits at 40 + 30i.
            y = 40;
            if (matchingCombos != null)
            { 
             // Cost ranges for branded and off-brand mixes; minimums start at int.MaxValue and
             // maximums at 0 so the first mix of each kind sets both.
             int localmin = int.MaxValue;
             int localmax = 0;
            int rarelocalmin = int.MaxValue;
            int rarelocalmax = 0;
                // Costs are gathered over all matching mixes, including rows too low on screen to
                // be drawn.
                for (var i = 0; i < matchingCombos.Count; i++)
                {
                    if(matchingCombos[i].cureQuality == ApothResult.BrandedCure)
                    {
                        if (matchingCombos[i].GetMaterialCost() < localmin) {
                            localmin = matchingCombos[i].GetMaterialCost();
                        }
                        if(matchingCombos[i].GetMaterialCost() > localmax)
                        {
                            localmax = matchingCombos[i].GetMaterialCost();
                        }
                    }
                    if (matchingCombos[i].cureQuality == ApothResult.OffBrandCure)
                    {
                        if (matchingCombos[i].GetMaterialCost() < rarelocalmin)
                        {
                            rarelocalmin = matchingCombos[i].GetMaterialCost();
                        }
                        if (matchingCombos[i].GetMaterialCost() > rarelocalmax)
                        {
                            rarelocalmax = matchingCombos[i].GetMaterialCost();
                        }
                    }
                    // Only rows whose 10 + 30i offset is below the window height are drawn; with a
                    // 1080-pixel window that is rows 0 to 35.
                    if (10 + (i * 30) < BaseGame.GameWindowHeight)
                    {
                       
                        // Singles and pairs are drawn bold, triples regular.
                        game.DrawStyledString(matchingCombos[i].GetIngredientsList(), new Microsoft.Xna.Framework.Vector2(500, y + (i * 30)), matchingCombos[i].ItemsList.Count < 3 ? TextStyleEnum.BOLD : TextStyleEnum.REGULAR, TextAlignment.CENTER, null, 0, 1f);
                        // When the mouse Y lies strictly inside this row's 30-pixel band, the
                        // mix's end traits are drawn beside it at x 1200.
                        if(BaseGame.mouseInput.MousePosition.Location.Y > y + (i * 30))
                        {
                            if(BaseGame.mouseInput.MousePosition.Location.Y < y + (i* 30) + 30)
                            {
                                game.DrawStyledString(matchingCombos[i].GetEndTraits(), new Microsoft.Xna.Framework.Vector2(1200, y + (i * 30)), TextStyleEnum.REGULAR, TextAlignment.CENTER, null, 0, 1f);
                            }
                        }
                    }
                }

                // Without a valid selection the summary and console output are skipped, though the
                // mix rows above are still drawn.
                if (!GameStatePlayGame.ApothAilmentManager.AilmentLookup.ContainsKey(selectedid))
                    return;


                //to print it to the command line
                if (printedailment != selectedid) {
                    // The printedailment check makes the console lines appear once per newly
                    // selected ailment, while the on-screen copy below is redrawn every frame. A
                    // maximum still at 0 means no mix of that kind was counted, which picks the
                    // cannot-be-made text.
                    if (localmax != 0)
                    {
                        // The name comes from the recipe manager's entry for this ailment ID and
                        // result kind.
                        Command.Print($"{GameStatePlayGame.ApothRecipeManager.GetRecipe(selectedid, ApothResult.BrandedCure).CreateCraftableRecipe().GetResultName()} branded cure {localmin}-{localmax}");
                    }
                    else
                    {
                        Command.Print($"{GameStatePlayGame.ApothRecipeManager.GetRecipe(selectedid, ApothResult.BrandedCure).CreateCraftableRecipe().GetResultName()} No branded can be made right now");
                    }
                    if (rarelocalmax != 0)
                    {
                        Command.Print($"{GameStatePlayGame.ApothRecipeManager.GetRecipe(selectedid, ApothResult.OffBrandCure).CreateCraftableRecipe().GetResultName()} offbranded cure {rarelocalmin}-{rarelocalmax}");
                    }
                    else
                    {
                        Command.Print($"{GameStatePlayGame.ApothRecipeManager.GetRecipe(selectedid, ApothResult.OffBrandCure).CreateCraftableRecipe().GetResultName()} No offbranded can be made right now");
                    }
                    printedailment = selectedid;
                }

                // Same text as the console lines, drawn at x 1400 with branded at y 100 and
                // off-brand at y 140.
                if (localmax != 0)
                {
                    game.DrawStyledString($"{GameStatePlayGame.ApothRecipeManager.GetRecipe(selectedid, ApothResult.BrandedCure).CreateCraftableRecipe().GetResultName()} branded cure {localmin}-{localmax}", new Microsoft.Xna.Framework.Vector2(1400, 100), TextStyleEnum.REGULAR, TextAlignment.CENTER, null, 0, 1f);
                }
                else
                {
                    game.DrawStyledString($"{GameStatePlayGame.ApothRecipeManager.GetRecipe(selectedid, ApothResult.BrandedCure).CreateCraftableRecipe().GetResultName()} No branded can be made right now", new Microsoft.Xna.Framework.Vector2(1400, 100), TextStyleEnum.REGULAR, TextAlignment.CENTER, null, 0, 1f);
                }
                if (rarelocalmax != 0)
                {
                    game.DrawStyledString($"{GameStatePlayGame.ApothRecipeManager.GetRecipe(selectedid, ApothResult.OffBrandCure).CreateCraftableRecipe().GetResultName()} offbranded cure {rarelocalmin}-{rarelocalmax}", new Microsoft.Xna.Framework.Vector2(1400, 140), TextStyleEnum.REGULAR, TextAlignment.CENTER, null, 0, 1f);
                }
                else
                {
                    game.DrawStyledString($"{GameStatePlayGame.ApothRecipeManager.GetRecipe(selectedid, ApothResult.OffBrandCure).CreateCraftableRecipe().GetResultName()} No offbranded can be made right now", new Microsoft.Xna.Framework.Vector2(1400, 140), TextStyleEnum.REGULAR, TextAlignment.CENTER, null, 0, 1f);
                }
            }
        }
    }
}
