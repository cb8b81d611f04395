using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System.Diagnostics;
using MonoProtoFramework.Debug;
using Newtonsoft.Json;
using System.IO;

#if WINDOWS
using Steamworks;
#endif

namespace TopDownEditor
{
    partial class GameStateGameModeEditor : GameStateBase, IDrawMap
    {
        void SetupDebugMenuItemsAndCommands()
        {
            BaseGame.debugmenu.AddMenuItem("Editor Debug ->", new MenuCallback("Enter Test Zone",
                ToggleTestZone, true));

            BaseGame.debugmenu.AddMenuItem("Editor Debug ->", new MenuCallback("Load and save all levels",
                SaveAllLevels, true));

            BaseGame.debugmenu.AddMenuItem("Editor Debug ->", new MenuCallback("Animated Tiles Editor",
                ToggleAnimatedTilesEditor, true));

            BaseGame.debugmenu.AddMenuItem("Editor Debug ->", new MenuCallbackToggle("Toggle Water",
                ToggleWater, true, ShowWater));

            BaseGame.debugmenu.AddMenuItem("Editor Debug ->", new MenuCallbackToggle("Toggle 3D",
                Toggle3D, true, try3D));

            BaseGame.debugmenu.AddMenuItem("Editor Debug ->", new MenuCallback("Match second thing to location",
                MatchTriggerToLocation, false));

            BaseGame.debugmenu.AddMenuItem("Editor Debug ->", new MenuCallbackToggle("Toggle placeholder visibility",
                TogglePlaceholderVisibility, false, HighlightPlaceholder));

            BaseGame.debugmenu.AddMenuItem("Editor Debug ->", new MenuCallbackToggle("Toggle scaled visibility",
                ToggleScaledVisibility, false, ShowScaledGameObjects));

            BaseGame.debugmenu.AddMenuItem("Editor Debug ->", new MenuCallbackToggle("Toggle different layer visibility",
                ToggleDifferentLayerVisibility, false, ShowDifferentLayeredGameObjects));

            BaseGame.debugmenu.AddMenuItem("Editor Debug ->", new MenuCallbackToggle("Toggle other prefabs of same type outlines",
                ToggleOtherPrefabsSameType, false, HighlightOtherInstancesOfSelectedPrefab));
            
            BaseGame.debugmenu.AddMenuItem("Editor Debug ->", new MenuCallbackToggle("Toggle Mine",
                ToggleMine, false, ShowMine));

            Command.AddCommand("togglePlaceholderTileVisibility", delegate (string[] arguments) { HighlightPlaceholder = !HighlightPlaceholder; }, "togglePlaceholderTileVisibility");
            Command.AddCommand("LockNavigation", delegate (string[] arguments) { LockNav = !LockNav; }, "LockNavigation");
            Command.AddCommand("PlaceholderTileList", delegate (string[] arguments) { EnterPlaceholderTileList(); }, "PlaceholderTileList");
            Command.AddCommand("PlaceholderToConvert", delegate (string[] arguments) { PlaceholderToConvertCheck(); }, "PlaceholderToConvert");
            Command.AddCommand("PlaceholderToConvertConfirm", delegate (string[] arguments) { PlaceholderToConvertConfirm(); }, "PlaceholderToConvertConfirm");
            Command.AddCommand("GenerateTileUsageStats", delegate (string[] arguments) { GenerateTileUsageStats(); }, "GenerateTileUsageStats");
            Command.AddCommand("OpenAllGates_Editor", delegate (string[] arguments) { SetAllGatesOpen(true); }, "OpenAllGates");
            Command.AddCommand("CloseAllGates_Editor", delegate (string[] arguments) { SetAllGatesOpen(false); }, "CloseAllGates");

            Command.AddCommand("SpriteCheck", delegate (string[] arguments) { SpriteCheck(); }, "");

            Command.AddCommand("editor_ApothAilment", delegate (string[] arguments) { EnterEditorMode(new ApothAilmentEditor()); }, "");
            Command.AddCommand("editor_AilmentShopLevel", delegate (string[] arguments) { EnterEditorMode(new AilmentShopLevelEditor()); }, "");
            Command.AddCommand("Editor_LevelLocationDelight", delegate (string[] arguments) { EnterEditorMode(new Editor_LevelLocationDelight()); }, "");
            Command.AddCommand("Editor_GenericTable", delegate (string[] arguments) { EnterEditorMode(new Editor_GenericTable()); }, "");
            Command.AddCommand("Editor_StatBalance", delegate (string[] arguments) { EnterEditorMode(new Editor_StatBalance()); }, "");
            Command.AddCommand("Editor_ItemStarRating", delegate (string[] arguments) { EnterEditorMode(new Editor_ItemStarRating()); }, "");
            Command.AddCommand("Editor_ItemTraits", delegate (string[] arguments) { EnterEditorMode(new Editor_ItemTraits()); }, "");
            Command.AddCommand("Editor_FishSpawns", delegate (string[] arguments) { EnterEditorMode(new Editor_FishSpawns()); }, "");
            Command.AddCommand("Editor_Growables", delegate (string[] arguments) { EnterEditorMode(new Editor_Growables()); }, "");
            Command.AddCommand("Editor_GrowablesFull", delegate (string[] arguments) { EnterGrowableMode(0, null); }, "");
            Command.AddCommand("Editor_NPCSleep", delegate (string[] arguments) { EnterEditorMode(new Editor_NPCSleep()); }, "");
            Command.AddCommand("Editor_NPCTraits", delegate (string[] arguments) { EnterEditorMode(new Editor_NPCTraits()); }, "");
            Command.AddCommand("Editor_NPCGenerationInfo", delegate (string[] arguments) { EnterEditorMode(new Editor_NPCGenerationInfo()); }, "");
            Command.AddCommand("Editor_ItemProperties", delegate (string[] arguments) { EnterEditorMode(new Editor_ItemProperties()); }, "");
            Command.AddCommand("editor_heatlevel", delegate (string[] arguments) { EnterEditorMode(new HeatLevelEditorMode()); }, "");
            Command.AddCommand("ViewerNPCAging", delegate (string[] arguments) { EnterEditorMode(new ViewerNPCAging()); }, "");
            Command.AddCommand("ViewNPCPaletteSwaps", delegate (string[] arguments) { NewUI.Screens.DebugViewNPCSprites.Open(); Command.Close(); }, "");
            Command.AddCommand("ReloadPaletteSwaps", delegate (string[] arguments) { MonoProtoFramework.NewSprites.PaletteSwapperManager.Load(); Command.Close(); }, "");
            Command.AddCommand("ViewerLayeredAnimInfo", delegate (string[] arguments) { EnterEditorMode(new ViewerLayeredAnimInfo()); }, "");
            Command.AddCommand("editor_assetstate", delegate (string[] arguments) { EnterEditorMode(new AssetStateViewer()); }, "");
            Command.AddCommand("editor_tilerules", delegate (string[] arguments) { EnterEditorMode(new TileRuleEditorMode()); }, "");
            Command.AddCommand("editor_charactercustomiser", delegate (string[] arguments) { EnterEditorMode(new CharacterCustomiser()); },"");
            Command.AddCommand("editor_season", delegate (string[] arguments) { EnterSeasonEditor(-1); },"");
            Command.AddCommand("editor_skills", delegate (string[] arguments) { EnterEditorMode(new SkillTreeEditor()); },"");
            Command.AddCommand("editor_stats", delegate (string[] arguments) { EnterEditorMode(new Editor_Stats()); },"");
            Command.AddCommand("editor_noticeboard", delegate (string[] arguments) { EnterEditorMode(new Editor_NoticeboardTaskEditor()); }, "");
            Command.AddCommand("editor_price", delegate (string[] arguments) { EnterEditorMode(new Editor_Price()); }, "");
            Command.AddCommand("editor_imageimport", delegate (string[] arguments) { EnterEditorMode(new ImageImporter()); }, "");
            Command.AddCommand("editor_offering", delegate (string[] arguments) { EnterEditorMode(new Editor_OfferingWorth()); }, "");
            Command.AddCommand("ApothCureComboViewer", delegate (string[] arguments) { EnterEditorMode(new ApothCureComboViewer()); }, "");
            Command.AddCommand("editor_TextEditor", delegate (string[] arguments) { EnterEditorMode(new TextEditor()); }, "");
            Command.AddCommand("editor_pricesatisfaction", delegate (string[] arguments) { EnterEditorMode(new Editor_PriceSatisfaction()); }, "");
            Command.AddCommand("editor_repshop", delegate (string[] arguments) { EnterEditorMode(new Editor_ShopRep()); }, "");
            Command.AddCommand("editor_shop", delegate (string[] arguments) { EnterEditorMode(new Editor_ShopData()); }, "");
            Command.AddCommand("editor_date", delegate (string[] arguments) { EnterEditorMode(new Editor_Date()); }, "");
            Command.AddCommand("editor_regions", delegate (string[] arguments) { EnterEditorMode(new Editor_Regions()); }, "");
            Command.AddCommand("TestHeadVariant", delegate (string[] arguments) { EnterEditorMode(new TestHeadVariant()); }, "");

            Command.AddCommand("editor_boundary", delegate (string[] arguments) { EnterEditorMode(new Editor_Boundary(currentMap.CloudBoundary)); }, "");
            Command.AddCommand("editor_rivers", delegate (string[] arguments) { EnterEditorMode(new Editor_Rivers(currentMap.Rivers, currentMap.Lakes, currentMap.Waterfalls)); }, "");
            Command.AddCommand("editor_weather", delegate (string[] arguments) { EnterEditorMode(new Editor_LevelWeather(currentMap)); }, "");
            Command.AddCommand("editor_interiors", delegate (string[] arguments) { EnterEditorMode(new Editor_InteriorMasks(currentMap.InteriorMasks)); }, "");

            Command.AddCommand("testgenericdataeditor", delegate (string[] arguments) { EnterEditorMode(new GenericDataEditor(new TestDataEditingClass())); }, "");

            Command.AddCommand("editor_familysecrets", delegate (string[] arguments) { EnterEditorMode(new Editor_SecretBox()); },"");
            Command.AddCommand("editor_shopspawn", delegate (string[] arguments) { EnterEditorMode(new Editor_ShopSpawn()); },"");
            Command.AddCommand("editor_npclikes", delegate (string[] arguments) { EnterEditorMode(new Editor_NPCLikes()); },"");
            Command.AddCommand("editor_insects", delegate (string[] arguments) { EnterEditorMode(new Editor_Insects()); },"");

            Command.AddCommand("editor_apothrecipe", delegate (string[] arguments) { EnterEditorMode(new GenericDataEditor(GameStatePlayGame.ApothRecipeManager)); },"");
            Command.AddCommand("editor_shopbalance", delegate (string[] arguments)
            {
                GenericDataEditor target = new GenericDataEditor(GameStatePlayGame.shopBalance);
                target.Save = delegate { GameStatePlayGame.shopBalance.Save(); };
                EnterEditorMode(target);
            }, "");

            Command.AddCommand("editor_gatherbalance", delegate (string[] arguments)
            {
                GenericDataEditor target = new GenericDataEditor(GameStatePlayGame.balance.gatherBalance);
                target.Save = delegate { GameStatePlayGame.balance.Save(); };
                EnterEditorMode(target);
            }, "");

            Command.AddCommand("tree_editor", delegate (string[] arguments) { EnterEditorMode(new Editor_AI(AIEditorMode.ScriptedEvents)); }, "AI/Scripted Events Tree Editor");
            Command.AddCommand("editor_combat", delegate (string[] arguments) { EnterEditorMode(new Editor_Combat()); }, "Combat Data Editor");
            Command.AddCommand("editor_generationsim", delegate (string[] arguments) { if (GameStatePlayGame.Overview != null) { EnterEditorMode(new Editor_GenerationSim()); } }, "NPC Generations Simulator");
            Command.AddCommand("event_debug", delegate (string[] arguments) { EventDebugger.Toggle(); }, "Event Debugger UI");
            Command.AddCommand("import_bs_oremould_balance", delegate (string[] arguments) { GameStatePlayGame.shopBalance.ImportOreMouldBalance(); }, "");

            Command.AddCommand("placeableSetupForSeason", delegate (string[] arguments) { SetupPlaceableForSeason(); }, "");
            Command.AddCommand("viewPlaceableSeasonSetup", delegate (string[] arguments) { ViewSeasonSetupForPlaceable(); }, "");
            Command.AddCommand("UpdateSpareProverbLootTable", delegate (string[] arguments) { UpdateSpareProverbLootTable(); }, "");
            

            Command.AddCommand("MergePrefabs", delegate (string[] arguments) { EditorPrefabManager.MergePrefabList(); }, "");
            Command.AddCommand("ListAilmentCures", delegate (string[] arguments) { ListAilmentCures(); }, "");
            Command.AddCommand("TestImages", delegate (string[] arguments) { TestImages(); }, "");

            Command.AddCommand("includeTilesInside_spriteEditor", delegate (string[] arguments) { TopDownMap.AdjustInsideTileListBasedOnSpriteEditorSelected(); }, "");
            Command.AddCommand("includeTilesInside_mapEditor", delegate (string[] arguments) { TopDownMap.AdjustInsideTileListBasedOnEditorSelected(TopDownMap.LabelledType.Inside); }, "");
            Command.AddCommand("includeTilesWood_mapEditor", delegate (string[] arguments) { TopDownMap.AdjustInsideTileListBasedOnEditorSelected(TopDownMap.LabelledType.Wood); }, "");
            Command.AddCommand("includeTilesStone_mapEditor", delegate (string[] arguments) { TopDownMap.AdjustInsideTileListBasedOnEditorSelected(TopDownMap.LabelledType.Stone); }, "");
            Command.AddCommand("includeTilesDirt_mapEditor", delegate (string[] arguments) { TopDownMap.AdjustInsideTileListBasedOnEditorSelected(TopDownMap.LabelledType.Dirt); }, "");
            Command.AddCommand("includeTilesIce_mapEditor", delegate (string[] arguments) { TopDownMap.AdjustInsideTileListBasedOnEditorSelected(TopDownMap.LabelledType.Ice); }, "");


            Command.AddCommand("SetNewSpriteOffset", delegate (string[] arguments) { BaseGame.spriteListEditor.NewSpriteXOffset= UtilityFunctions.ParseInt(arguments[1]); }, "");

            Command.AddCommand("SetupSymptomBasedOnClipboard", delegate (string[] arguments) { GameStatePlayGame.ApothAilmentManager.SetupSymptomBasedOnClipboard(); }, "adds or amends symptom");
            Command.AddCommand("SetupMaladyBasedOnClipboard", delegate (string[] arguments) { GameStatePlayGame.ApothAilmentManager.SetupMaladyBasedOnClipboard(); }, "adds or amends malady");
            Command.AddCommand("SetupSymptomCures", delegate (string[] arguments)
            {
                string clipText = GameStateEnterName.clipboardThing.GetClipboardContents();

                string[] splitData = clipText.Split('\t');

                int tabsPerCureSetup = 45;

                for (int r = 0; r < splitData.Length - tabsPerCureSetup; r += tabsPerCureSetup)
                {
                    SetupSymptomCures(splitData, r, tabsPerCureSetup);
                }
                GameStatePlayGame.ApothRecipeManager.CreateRemainingPlaceholders();
                EnterEditorMode(new GenericDataEditor(GameStatePlayGame.ApothRecipeManager) { Save = delegate { GameStatePlayGame.ApothRecipeManager.SaveData(); LootManager.SaveItemFiles(); } });
            }, "adds or amends symptom cures");
        }

        private void TestImages()
        {
            List<string> fileLocations = new List<string>();
            List<string> fileNames = new List<string>();

            List<string> sourceLocations = new List<string>();
            List<string> sourceNames = new List<string>();


            string location = "D:\\Sprites\\1st Feb Sprites\\";
            if (Directory.Exists(location))
            {
                fileLocations.AddRange(Directory.GetFiles(location, "*.png", SearchOption.AllDirectories));
                for (int r = 0; r < fileLocations.Count; r++)
                {
                    fileNames.Add(Path.GetFileNameWithoutExtension(fileLocations[r]));
                }
            }


            location = "C:\\Users\\devuser\\source\\repos\\protoTest\\Sprites\\Raw";
            if (Directory.Exists(location))
            {
                sourceLocations.AddRange(Directory.GetFiles(location, "*.png", SearchOption.AllDirectories));
                for (int r = 0; r < sourceLocations.Count; r++)
                {
                    sourceNames.Add(Path.GetFileNameWithoutExtension(sourceLocations[r]).Replace("Autumn","A"));
                }
            }


            for (int r = 0; r < sourceNames.Count; r++)
            {
                for (int rr = 0; rr < fileNames.Count; rr++)
                {
                    if (sourceNames[r] == fileNames[rr])
                    {
                        sourceNames.RemoveAt(r);
                        fileNames.RemoveAt(rr);
                        r--;
                        break;
                    }
                    else if (sourceNames[r] == fileNames[rr].Replace(" Su",""))
                    {
                        sourceNames.RemoveAt(r);
                        fileNames.RemoveAt(rr);
                        r--;
                        break;
                    }
                }
            }

            for (int r = 0; r < fileNames.Count; r++)
            {
                BaseGame.RecordError("Source file not present " + fileNames[r]);
            }

        }

        private void ListAilmentCures()
        {
            foreach(KeyValuePair<int,AilmentBase> ail in GameStatePlayGame.ApothAilmentManager.AilmentLookup)
            {
                Command.Print("Ailment: " + ail.Value.Tag);

                ApothRecipeSetup cureBranded = GameStatePlayGame.ApothRecipeManager.GetRecipe(ail.Key, ApothResult.BrandedCure);
                Command.Print("Branded cure " + cureBranded.ItemID + " [" + LootManager.FullItemLookup[cureBranded.ItemID].Name + "] " + cureBranded.ItemIDWithSideEffects + " [" + LootManager.FullItemLookup[cureBranded.ItemIDWithSideEffects].Name + "]");
                ApothRecipeSetup cureOffBranded = GameStatePlayGame.ApothRecipeManager.GetRecipe(ail.Key, ApothResult.OffBrandCure);
                Command.Print("Offbranded cure " + cureOffBranded.ItemID + " [" + LootManager.FullItemLookup[cureOffBranded.ItemID].Name + "] " + cureOffBranded.ItemIDWithSideEffects + " [" + LootManager.FullItemLookup[cureOffBranded.ItemIDWithSideEffects].Name + "]");

                if (ItemTraitManager.GetTraitInfoForItem(cureBranded.ItemID) != null && ItemTraitManager.GetTraitInfoForItem(cureBranded.ItemID).itemTraits.Contains(ItemTrait.SideEffect))
                {
                    Command.Print("Brand cure has side effect");
                }
                if (!ItemTraitManager.GetTraitInfoForItem(cureBranded.ItemIDWithSideEffects).itemTraits.Contains(ItemTrait.SideEffect))
                {
                    Command.Print("Brand cure with side effect has no side effect");
                }

                if (ItemTraitManager.GetTraitInfoForItem(cureOffBranded.ItemID) != null && ItemTraitManager.GetTraitInfoForItem(cureOffBranded.ItemID).itemTraits.Contains(ItemTrait.SideEffect))
                {
                    Command.Print("offbrandcure cure has side effect");
                }
                if (!ItemTraitManager.GetTraitInfoForItem(cureOffBranded.ItemIDWithSideEffects).itemTraits.Contains(ItemTrait.SideEffect))
                {
                    Command.Print("offbrandcure cure with side effect has no side effect");
                }

            }
        }

        void SetupSymptomCures(string[] tabsplit, int startidx, int tabsPerCureSetup)
        {
            CureType cType = CureType.Powder;
            if (tabsplit[startidx].Contains("Powder"))
                cType = CureType.Powder;
            else if (tabsplit[startidx].Contains("Cream"))
                cType = CureType.Cream;
            else if (tabsplit[startidx].Contains("Potion"))
                cType = CureType.Potion;

            List<string> itemIDList = new List<string>() { tabsplit[startidx + 1], tabsplit[startidx + 2], tabsplit[startidx + 3] };


            if (tabsplit[startidx + 16].Contains("Cure - "))
            {
                string ailName = tabsplit[startidx + 16].Replace("Cure - ", "");

                bool found = false;
                foreach (KeyValuePair<int, AilmentBase> ail in GameStatePlayGame.ApothAilmentManager.AilmentLookup)
                {
                    if (ail.Value.Tag == ailName)
                    {
                        if (cType != ail.Value.correctCureType)
                        {
                            BaseGame.AddBanner("Cure type doesn't match for " + ailName, Color.Red);
                        }

                        GameStatePlayGame.ApothRecipeManager.SetupItemAndApothRecipe(ail.Value, itemIDList[0], ApothResult.BrandedCure);
                        GameStatePlayGame.ApothRecipeManager.SetupItemAndApothRecipe(ail.Value, itemIDList[1], ApothResult.OffBrandCure);
                        GameStatePlayGame.ApothRecipeManager.SetupItemAndApothRecipe(ail.Value, itemIDList[2], ApothResult.PartialCure);

                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    BaseGame.AddBanner("No match for " + ailName + " found", Color.Red);
                }
            }
        }
    }
}
