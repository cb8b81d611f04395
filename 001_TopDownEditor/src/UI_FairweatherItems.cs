using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TopDownEditor;
using Steamworks;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor
{
    public class UI_FairweatherItems
    {
        public static int ChoiceCount { get; private set; } = 0;
        public static int XSpacing = 180;
        public static int startItemY = 300;
        /// <summary>Height of an item slot (items are 42 across, hence the 21 in GetStartX).</summary>
        public static int YSpacing = 42;
        public static int XOffset = 235;

        public bool ChoosingItems;
        double heldDelay = -1;
        int choiceSelected;
        bool mouseOverToken;
        bool mouseOverAccept;
        bool mouseOverCancel;
        bool usingToken;
        int mouseOverSelected = -1;

        NewSprite highlightSprite;

        internal bool InitItems()
        {
            CheckCurrentYearChoices();
            choiceSelected = 0;

            CheckingConfirmation = false;
            AwaitingDismissRead = false;
            highlightSprite = new NewSprite("Misc", "LightTest", null);

            return true;
        }

        bool CheckingConfirmation = false;
        bool AwaitingDismissRead = false;

        private void CheckCurrentYearChoices()
        {
        }

        public void Update()
        {
        }

        public void DrawOverlay(BaseGame game)
        { }

        /// <summary>
        /// Left x of the first choice, centred on the window for one or two choices; the 21 is
        /// subtracted throughout except in the three-choice case. Example with width 1280 and two
        /// choices: 640 - 21 - 90 = 529.
        /// </summary>
        public static int GetStartX()
        {
            if (ChoiceCount == 1)
            { return BaseGame.GameWindowWidth / 2 - 21; }

            if (ChoiceCount == 2)
            { return BaseGame.GameWindowWidth / 2 - 21 - XSpacing/2; }

            if (ChoiceCount == 3)
            { return BaseGame.GameWindowWidth / 2 - XSpacing; }
              
            return BaseGame.GameWindowWidth / 2 - 21 - (ChoiceCount - 1) * XSpacing;
        }


    }
    /// <summary>
    /// Editor overview listing collectible items on every non-hidden level, with category filters
    /// and data-error banners raised while the levels are scanned.
    /// </summary>
    class ItemOverview
    {
        internal Dictionary<string, List<IPrefab>> EAItemsPerLevel = new Dictionary<string, List<IPrefab>>();
        /// <summary>
        /// Maps item id to the UniqueIDs of the levels holding it; a set, so a level is counted
        /// once however many copies it has.
        /// </summary>
        internal Dictionary<int, HashSet<int>> ItemsAndTheirLevels = new Dictionary<int, HashSet<int>>();
        /// <summary>
        /// Total placements per item id across all levels, including repeats on one level.
        /// </summary>
        internal Dictionary<int, int> ItemOccurence = new Dictionary<int, int>();
        internal Dictionary<int, int> TraderRelevantMarkers = new Dictionary<int, int>();

        private List<FilterForItems> displayedItems = new List<FilterForItems>();
        private List<FilterForItems> baseList = new List<FilterForItems>();
        private string hoveredLevel = "";
        private OverviewMapSelector tehoverview;
        private FilterForItems mouseOverFilter = FilterForItems.NONE;
        int starty = 80;
        private IPrefab hoveredPrefab = null;
        /// <summary>
        /// Levels found to actually contain an outhouse; compared against
        /// GameStatePlayGame.ToiletLevels after the scan to flag listed toilets that are absent.
        /// </summary>
        private HashSet<int> toiletlevels = new HashSet<int>();
        private HashSet<int> hengelevels = new HashSet<int>();
        public HashSet<int> shopLodeHomeIDs = new HashSet<int>();
        internal Dictionary<int, int> SecretBoxHomeIDs = new Dictionary<int, int>();

        public bool Finished;

        public ItemOverview()
        { }
        /// <summary>
        /// Rebuilds every lookup from the levels on disk. All filters start enabled. toiletlevels,
        /// shopLodeHomeIDs and TraderRelevantMarkers are not cleared here, so calling Setup twice
        /// accumulates into them.
        /// </summary>
        public void Setup(OverviewMapSelector overview)
        {
            tehoverview = overview;
            baseList.Clear();
            baseList.Add(FilterForItems.FISH);
            baseList.Add(FilterForItems.FRUITNVEG);
            baseList.Add(FilterForItems.HERBS);
            baseList.Add(FilterForItems.PROVERB);
            baseList.Add(FilterForItems.RECIPE);
            baseList.Add(FilterForItems.TOOLS);
            baseList.Add(FilterForItems.JARS);
            baseList.Add(FilterForItems.GIFTS);
            baseList.Add(FilterForItems.OTHER_ITEMS);
            baseList.Add(FilterForItems.BOOK_LORE);
            baseList.Add(FilterForItems.BOOK_NONSENSE);
            baseList.Add(FilterForItems.BOOK_USEFUL);
            displayedItems.Clear();
            for (int i = 0; i < baseList.Count; i++)
            {
                displayedItems.Add(baseList[i]);
            }

            EAItemsPerLevel.Clear();
            ItemsAndTheirLevels.Clear();
            ItemOccurence.Clear();
            SecretBoxHomeIDs.Clear();
            for (int i = 0; i < overview.allMaps.Count; i++)
            {
                if (!overview.allMaps[i].HiddenMap)
                {
                    // Only prefabs are loaded for the preview, not a full level.
                    List<IPrefab> prefabs = TopDownMap.PreviewLoadPrefabs(overview.allMaps[i].LevelName);
                    // Add throws if two visible maps share a LevelName.
                    EAItemsPerLevel.Add(overview.allMaps[i].LevelName, new List<IPrefab>());
                    foreach(IPrefab prefabOject in prefabs)
                    {
                        ProcessGameObject(overview, i, prefabOject, prefabOject.GetGameObject());
                    }
                }
            }
            // Reverse check: every level listed as having a toilet must have had an Outhouse in
            // the scan above, so this must run after the loop.
            foreach(int levelID in GameStatePlayGame.ToiletLevels)
            {
                if (!toiletlevels.Contains(levelID) && overview.MapLookup.ContainsKey(levelID))
                {
                    BaseGame.AddBanner("Toilet on level that has none " + overview.MapLookup[levelID].LevelName + " ID " + levelID, Color.Red);
                }
            }
        }

        /// <summary>
        /// Sorts one placed object: records displayable items, counts collectibles, and raises
        /// banners for level data that disagrees with the game's hard-coded lists. The order of
        /// type checks matters because each branch returns.
        /// </summary>
        private void ProcessGameObject(OverviewMapSelector overview, int i, IPrefab item, ScriptableGameObject gameobject)
        {


            if (gameobject is SimplePickupableObject)
            {
                EAItemsPerLevel[overview.allMaps[i].LevelName].Add(item);
                // For a pickup, the prefab's custom data is the item id.
                AddToList(overview, i, item.GetCustomData());
            }
            else if (gameobject is InteractableObject)
            {
                InteractableObject objs = (InteractableObject)gameobject;
                if (objs.type == InteractType.PLANT || objs.type == InteractType.Book || objs.type == InteractType.MiningPoint)
                {
                    EAItemsPerLevel[overview.allMaps[i].LevelName].Add(item);
                    return;
                }
                if (objs.type == InteractType.AutoGrower)
                {
                    EAItemsPerLevel[overview.allMaps[i].LevelName].Add(item);
                    // Auto growers count the item their preset produces, not the grower itself.
                    AddToList(overview, i, GrowablePresetManager.presets[objs.GrowingPreset].ResultLootID);
                    return;
                }
                if (objs.type == InteractType.TreeShake)
                {
                    EAItemsPerLevel[overview.allMaps[i].LevelName].Add(item);
                    // Tree shakes count only the first entry of their loot table.
                    AddToList(overview, i, LootManager.LootTables[objs.LootTableIdx].FirstLootPosition);
                    return;
                }
                if (objs.type == InteractType.Pond)
                {
                    EAItemsPerLevel[overview.allMaps[i].LevelName].Add(item);
                    return;
                }
                if (objs.type == InteractType.Rootway)
                {
                    if (!GameStatePlayGame.RootwayLevels.Contains(overview.allMaps[i].UniqueID))
                    {
                        BaseGame.AddBanner("Rootway not on list for " + overview.allMaps[i].LevelName + " ID " + overview.allMaps[i].UniqueID, Color.Red);
                    }
                    return;
                }
                if (objs.type == InteractType.ApothecaryLedger)
                {
                    // A ledger with a home is not listed and falls through to the later checks;
                    // only a ledger lacking both home and custom data is reported.
                    if (objs.HomeID == -1 && item.GetCustomData() == -1)
                    {
                        BaseGame.AddBanner("Apoth ledger has no home id set in " + overview.allMaps[i].LevelName);
                        return;
                    }
                }
                if(objs.type == InteractType.Outhouse)
                {
                    if (!GameStatePlayGame.ToiletLevels.Contains(overview.allMaps[i].UniqueID))
                    {
                        BaseGame.AddBanner("Toilet not on list for " + overview.allMaps[i].LevelName + " ID " + overview.allMaps[i].UniqueID, Color.Red);
                    }
                    toiletlevels.Add(overview.allMaps[i].UniqueID);
                    return;
                }
                if(objs.type == InteractType.ShopLode)
                {
                    shopLodeHomeIDs.Add(item.GetHomeID());
                    return;
                }
                if (objs.type == InteractType.FamilySecretBox)
                {
                    // Custom data identifies the secret box; each id should appear in exactly one
                    // home, so a repeat is reported with both home names when the current one is
                    // known.
                    if (!SecretBoxHomeIDs.ContainsKey(item.GetCustomData()))
                    {
                        SecretBoxHomeIDs.Add(item.GetCustomData(), item.GetHomeID());
                    } else
                    {
                        if (GameStateGameModeEditor.currentOverview.HomeLookup.ContainsKey(item.GetHomeID()))
                        {
                            BaseGame.AddBanner("Secret box in two locations " + GameStateGameModeEditor.currentOverview.HomeLookup[item.GetHomeID()].Name + " and " + GameStateGameModeEditor.currentOverview.HomeLookup[SecretBoxHomeIDs[item.GetCustomData()]].Name, Color.Red);
                        }
                        else
                        {
                            BaseGame.AddBanner("Secret box in two locations " + GameStateGameModeEditor.currentOverview.HomeLookup[SecretBoxHomeIDs[item.GetCustomData()]].Name, Color.Red);
                        }
                    }
                    return;
                }
                if (objs.ShouldBeNPCNavigable())
                {
                    EAItemsPerLevel[overview.allMaps[i].LevelName].Add(item);
                    return;
                }
            }
            else if (gameobject is ScriptObject_LevelMarker)
            {
                var objs = gameobject as ScriptObject_LevelMarker;

                if (objs.typeOfMarker == MarkerType.TRADER || objs.typeOfMarker == MarkerType.TRADERBOAR)
                {
                    // Counts trader markers per level UniqueID.
                    if (!TraderRelevantMarkers.ContainsKey(overview.allMaps[i].UniqueID))
                    {
                        TraderRelevantMarkers.Add(overview.allMaps[i].UniqueID, 0);
                    }
                    TraderRelevantMarkers[overview.allMaps[i].UniqueID]++;
                }
            }
            }

        /// <summary>
        /// Lazily builds the lookups on first use, preferring the play-mode overview and falling
        /// back to the editor one.
        /// </summary>
        internal int GetCountForItemAcrossAllLevels(int uniqueID)
        {
            if (tehoverview == null)
            {
                Setup(GameStatePlayGame.Overview != null ? GameStatePlayGame.Overview : GameStateGameModeEditor.currentOverview);
            }
            if (!ItemOccurence.ContainsKey(uniqueID))
            {
                return 0;
            }
            return ItemOccurence[uniqueID];
        }

        /// <summary>
        /// -1 marks an object with no item and is never counted.
        /// </summary>
        private void AddToList(OverviewMapSelector overview, int mapid, int itemid)
        {
            if (itemid == -1)
            { return; }
            if (!ItemOccurence.ContainsKey(itemid))
            {
                ItemOccurence.Add(itemid, 0);
            }
            ItemOccurence[itemid]++;

            if (!ItemsAndTheirLevels.ContainsKey(itemid))
            {
                ItemsAndTheirLevels.Add(itemid, new HashSet<int>());
            }
            ItemsAndTheirLevels[itemid].Add(overview.allMaps[mapid].UniqueID);
        }

        /// <summary>
        /// Escape ends the overview. Left click opens the hovered item's level at that item, and
        /// toggles the hovered filter. Right click shows only the hovered filter. Hover state comes
        /// from the previous Draw.
        /// </summary>
        internal void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                Finished = true;
            }

            if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                if (hoveredLevel != "" && hoveredPrefab != null)
                {
                    tehoverview.OpenLevel(hoveredLevel, hoveredPrefab as PrefabObject);
                }
                if (mouseOverFilter != FilterForItems.NONE)
                {
                    if (displayedItems.Contains(mouseOverFilter))
                    {
                        displayedItems.Remove(mouseOverFilter);
                    }
                    else
                    {
                        displayedItems.Add(mouseOverFilter);
                    }
                }
            } else if (BaseGame.mouseInput.mouseRightClickedOnScreen)
            {
                if (mouseOverFilter != FilterForItems.NONE)
                {
                    displayedItems.Clear();
                    displayedItems.Add(mouseOverFilter);
                }
            }

        }

        /// <summary>
        /// Draws filter buttons, then each level's items in 450-pixel-wide columns, wrapping to a
        /// new column near the bottom of the window. Also recomputes hover state for Update.
        /// </summary>
        internal void Draw(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White);

            int x = 10;
            int y = starty;
            hoveredLevel = "";
            hoveredPrefab = null;
            mouseOverFilter = FilterForItems.NONE;
            int xpos2 = 0;
            Vector2 Overviewpos = new Vector2(10,10);
            for(int i = 0; i < baseList.Count; i++)
            {
                if(game.DrawStringInBox(baseList[i].ToString(), Overviewpos, Color.White, displayedItems.Contains(baseList[i]) ? Color.SeaGreen : Color.Black, 5))
                {
                    mouseOverFilter = baseList[i];
                }
                Rectangle boxsize = BaseGame.MakeBoxBasedOnString(baseList[i].ToString(), Overviewpos, 5);
                Overviewpos.X += boxsize.Width + 5;
                if (Overviewpos.X > BaseGame.GameWindowWidth - 100)
                {
                    Overviewpos = new Vector2(10, Overviewpos.Y + 30);
                }
            }
            foreach (KeyValuePair<string,List<IPrefab>> kvp in EAItemsPerLevel)
            {
                // xpos2 is the x offset within the current row; a non-zero value means the last
                // row was partly filled, so start a fresh row before the next level title.
                if (xpos2 != 0)
                {
                    xpos2 = 0;
                    y += 46;
                }
                if (y > BaseGame.GameWindowHeight - 60)
                {
                    x += 450;
                    y = starty;
                }
                game.DrawStyledString(kvp.Key, new Vector2(x, y), TextStyleEnum.SUBTITLE, TextAlignment.UPRIGHT );
                y += 32;
                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    if (kvp.Value[i].GetGameObject() is SimplePickupableObject)
                    {
                        if (DrawItemSprite(game, ref x, ref y, ref xpos2, kvp.Value[i].GetCustomData()))
                        {
                            hoveredLevel = kvp.Key;
                            hoveredPrefab = kvp.Value[i];
                        }
                    }
                    else if (kvp.Value[i].GetGameObject() is InteractableObject)
                    {
                        InteractableObject objs = (InteractableObject)kvp.Value[i].GetGameObject();
                        if (objs.type == InteractType.AutoGrower)
                        {                            
                            if (DrawItemSprite(game, ref x, ref y, ref xpos2, GrowablePresetManager.presets[objs.GrowingPreset].ResultLootID))
                            {
                                hoveredLevel = kvp.Key;
                                hoveredPrefab = kvp.Value[i];
                            }
                        }
                        else if (objs.type == InteractType.Book)
                        {
                            // A book type matching none of the three cases is always drawn. The
                            // continue statements skip to the next prefab, as continue does not
                            // apply to a switch.
                            switch (BookManager.GetBooktype(kvp.Value[i].GetCustomData()))
                            {
                                case "Lore":
                                    if (!displayedItems.Contains(FilterForItems.BOOK_LORE))
                                    { continue; }
                                    break;
                                case "Useful":
                                    if (!displayedItems.Contains(FilterForItems.BOOK_USEFUL))
                                    { continue; }
                                    break;
                                case "Nonsense":
                                    if (!displayedItems.Contains(FilterForItems.BOOK_NONSENSE))
                                    { continue; }
                                    break;
                            }
                            if (DrawSpriteIsMouseOver(game, ref x, ref y, ref xpos2, 44281))
                            {
                                hoveredLevel = kvp.Key;
                                hoveredPrefab = kvp.Value[i];
                            }
                        }
                    }
                    if (y > BaseGame.GameWindowHeight - 60)
                    {
                        x += 450;
                        y = starty;
                    }

                }
            }
            if(hoveredPrefab != null)
            {
                // The tooltip goes right of the cursor on the left part of the screen and left of
                // it from x 800 on, to stay on screen.
                if (BaseGame.mouseInput.MousePosition.Location.X < 800)
                {
                    game.DrawColoredRectangle(new Rectangle(BaseGame.mouseInput.MousePosition.Location.X + 40, BaseGame.mouseInput.MousePosition.Location.Y, BaseGame.GetStringWidth(GetString(hoveredPrefab)) + 5, 20), Color.Black*0.8f);
                    game.DrawStyledString(GetString(hoveredPrefab), BaseGame.mouseInput.MousePosition.Location.ToVector2() + new Vector2(40, 0), TextStyleEnum.HEADLINE, TextAlignment.UPRIGHT);
                }
                else
                {
                    game.DrawColoredRectangle(new Rectangle(BaseGame.mouseInput.MousePosition.Location.X - 10 - BaseGame.GetStringWidth(GetString(hoveredPrefab)) - 5, BaseGame.mouseInput.MousePosition.Location.Y, BaseGame.GetStringWidth(GetString(hoveredPrefab)) + 10, 20), Color.Black * 0.8f);
                    game.DrawStyledString(GetString(hoveredPrefab), BaseGame.mouseInput.MousePosition.Location.ToVector2() + new Vector2(-10, 0), TextStyleEnum.HEADLINE, TextAlignment.UPLEFT);

                }
            }
        }

        /// <summary>
        /// Returns false without drawing for a missing item (-1) or one no active filter matches,
        /// so that slot takes no space.
        /// </summary>
        private bool DrawItemSprite(BaseGame game, ref int xpos, ref int ypos, ref int xoffset, int item)
        {
            if (item == -1)
            { return false; }
            if (!IsInFilter(item))
            { return false; }

            return DrawSpriteIsMouseOver(game, ref xpos, ref ypos, ref xoffset, LootManager.FullItemLookup[item].spriteIdx);

            
        }

        /// <summary>
        /// Draws one 44-pixel cell and advances the cursor: ten cells per 400-pixel row, then a
        /// 46-pixel row step, then a new column near the window bottom.
        /// </summary>
        private bool DrawSpriteIsMouseOver(BaseGame game, ref int xpos, ref int ypos, ref int xoffset, int sprite)
        {
            bool pressed = UI_Helpers.DrawExpandedSpriteIsMouseOver(game, sprite, new Point(xpos + xoffset, ypos));
            xoffset += 44; if (xoffset >= 400) { xoffset = 0; ypos += 46; }
            if (ypos > BaseGame.GameWindowHeight - 60)
            {
                xpos += 450;
                ypos = starty;
            }
            return pressed;
        }


        /// <summary>
        /// An item is shown if it matches any enabled filter; ids unknown to the loot lookup are
        /// never shown.
        /// </summary>
        private bool IsInFilter(int item)
        {

            if (!LootManager.FullItemLookup.ContainsKey(item))
            {
                return false;
            }
            for (int i = 0; i< displayedItems.Count; i++)
            {
                if (Component_Inventory.MatchesFilter(LootManager.FullItemLookup[item], displayedItems[i], false))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tooltip text. Assumes the prefab is a PrefabObject whose CustomData indexes the relevant
        /// table; other kinds give an empty string.
        /// </summary>
        private string GetString(IPrefab prefabObject)
        {
            var asPrefab = (prefabObject as PrefabObject);
            if (prefabObject.GetGameObject() is SimplePickupableObject)
            {
                return LootManager.FullItemLookup[asPrefab.CustomData].Name;
            } else if (prefabObject.GetGameObject() is InteractableObject)
            {
                InteractableObject objs = (InteractableObject)prefabObject.GetGameObject();
                if (objs.type == InteractType.AutoGrower)
                {
                    return LootManager.FullItemLookup[GrowablePresetManager.presets[objs.GrowingPreset].ResultLootID].Name;
                } else if (objs.type == InteractType.Book)
                {
                    return BookManager.Books[asPrefab.CustomData].Title;
                }
                else if (objs.type == InteractType.Pond)
                {
                    return SpawnPresetManager.Presets[asPrefab.CustomData].spawnCircumstance.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// One line per level holding the item, in set order; empty if the item appears nowhere.
        /// </summary>
        internal string GetItemLevelInfo(int uid)
        {
            if (ItemsAndTheirLevels.ContainsKey(uid))
            {
                StringBuilder info = new StringBuilder();
                foreach (int levid in ItemsAndTheirLevels[uid])
                {
                    info.AppendLine("In " + GameStateGameModeEditor.currentOverview.MapLookup[levid].LevelName);
                }
                return info.ToString();
            }
            return "";
        }
    }
}
