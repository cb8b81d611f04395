/*
 * Manages the item-trait catalogue: a static list of ItemTraitDetails loaded from and saved to
 * ItemTraitDetails.xml under the data path, plus fixed trait groups, an opposite-trait table and a
 * random side-effect picker. GetTraitInfoForItem is the lookup the other helpers build on.
 * Apothecary results get their traits from the recipe manager on each call instead of from the
 * list. The same code also holds two editor overlays. LayerPositionPanel picks a new slot for a
 * map layer and applies it while resetting undo history. LevelExitPanel lists the hovered map's
 * exits with buttons that call GoToLevelCoords or GoToLevel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    /// <summary>
    /// State lives in static fields. Until Load runs, itemTraitDetails is null and
    /// GetTraitInfoForItem reports no data for every item, which also makes CopyItemTraitsToNewItem
    /// and HasTraitFromSet do nothing.
    /// </summary>
    class ItemTraitManager
    {
        public static List<ItemTraitDetails> itemTraitDetails;

        /// <summary>
        /// One serializer both reads and writes the list, so Load and Save share the same XML
        /// shape.
        /// </summary>
        static XmlSerializer deserializer = new XmlSerializer(typeof(List<ItemTraitDetails>));
        /// <summary>
        /// Negative traits. SideEffect itself is a member, and IsSideEffect tests membership in
        /// this list.
        /// </summary>
        public static readonly List<ItemTrait> SideEffectTraits = new List<ItemTrait>()
        {
            ItemTrait.AnimalHater,
            ItemTrait.Clumsiness,
            ItemTrait.Cowardly,
            ItemTrait.Cursed,
            ItemTrait.Drunk,
            ItemTrait.Emetic,
            ItemTrait.Flatulence,
            ItemTrait.Gassy,
            ItemTrait.Hatred,
            ItemTrait.Illusion,
            ItemTrait.Infertility,
            ItemTrait.Insomnia,
            ItemTrait.Laziness,
            ItemTrait.Narcolepsy,
            ItemTrait.Negativity,
            ItemTrait.Paranoid,
            ItemTrait.Poisonous,
            ItemTrait.Repel,
            ItemTrait.Sedative,
            ItemTrait.Shy,
            ItemTrait.Shrinking,
            ItemTrait.SideEffect,
            ItemTrait.Squeamish,
            ItemTrait.Stench,
            ItemTrait.Stupidity,
            ItemTrait.Weakness,
            ItemTrait.Weakwilled,
        };

        /// <summary>
        /// Listed in adjacent pairs of a trait and the opposite that GetTraitOpposite gives it,
        /// such as Stamina/Laziness and Speed/Sedative. Several entries, such as Laziness, Weakness
        /// and Repel, also appear in SideEffectTraits.
        /// </summary>
        public static readonly List<ItemTrait> StatTraits = new List<ItemTrait>()
        {
            ItemTrait.Stamina,
            ItemTrait.Laziness,
            ItemTrait.Intelligence,
            ItemTrait.Stupidity,
            ItemTrait.Strength,
            ItemTrait.Weakness,
            ItemTrait.Barter,
            ItemTrait.Weakwilled,
            ItemTrait.Charm,
            ItemTrait.Repel,
            ItemTrait.Accuracy,
            ItemTrait.Clumsiness,
            ItemTrait.Constitution,
            ItemTrait.Squeamish,
            ItemTrait.Toughness,
            ItemTrait.Meek,
            ItemTrait.Speed,
            ItemTrait.Sedative,
            ItemTrait.Virility,
            ItemTrait.Infertility
        };

        /// <summary>
        /// A missing file yields an empty list rather than an error, so a first run starts with no
        /// trait data. Otherwise the whole list is replaced by the file's contents.
        /// </summary>
        public static void Load()
        {
            if (!File.Exists(GetFileName()))
            {
                itemTraitDetails = new List<ItemTraitDetails>();
                return;
            }
            XmlReaderSettings settings = new XmlReaderSettings();
            using (XmlReader reader = XmlReader.Create(GetFileName(), settings))
            {
                itemTraitDetails = (List<ItemTraitDetails>)deserializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Overwrites the file with the whole in-memory list, indented, then shows a banner.
        /// Records added by CopyItemTraitsToNewItem persist only once this runs.
        /// </summary>
        public static void Save()
        {
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(GetFileName(), xmlWriterSettings))
            {
                deserializer.Serialize(writer, itemTraitDetails);
            }
            BaseGame.AddBanner("Saved item traits");
        }

        private static string GetFileName()
        {
            return Path.Combine(BaseGame.DataPath, "ItemTraitDetails.xml");
        }

        /// <summary>
        /// Most traits map both ways, for example Charm to Repel and Repel to Charm. Some do not:
        /// Gassy and Flatulence both map to Digestive, which maps back only to Flatulence. None,
        /// and any trait without a case, return None.
        /// </summary>
        internal static ItemTrait GetTraitOpposite(ItemTrait itemTrait)
        {
            switch (itemTrait)
            {
                case ItemTrait.AnimalHater: return ItemTrait.AnimalLover;
                case ItemTrait.AnimalLover: return ItemTrait.AnimalHater;
                case ItemTrait.Positivity: return ItemTrait.Negativity;
                case ItemTrait.Speed: return ItemTrait.Sedative;
                case ItemTrait.AntiSickness: return ItemTrait.Emetic;
                case ItemTrait.Accuracy: return ItemTrait.Clumsiness;
                case ItemTrait.Barter: return ItemTrait.Weakwilled;
                case ItemTrait.Blessed: return ItemTrait.Cursed;
                case ItemTrait.Bravery: return ItemTrait.Cowardly;
                case ItemTrait.Charm: return ItemTrait.Repel;
                case ItemTrait.Clumsiness: return ItemTrait.Accuracy;
                case ItemTrait.Constitution: return ItemTrait.Squeamish;
                case ItemTrait.Cowardly: return ItemTrait.Bravery;
                case ItemTrait.Cursed: return ItemTrait.Blessed;
                case ItemTrait.Negativity: return ItemTrait.Positivity;
                case ItemTrait.Digestive: return ItemTrait.Flatulence;
                case ItemTrait.Drunk: return ItemTrait.Sober;
                case ItemTrait.Emetic: return ItemTrait.AntiSickness;
                case ItemTrait.Flameproof: return ItemTrait.Waterproof;
                case ItemTrait.Flatulence: return ItemTrait.Digestive;
                case ItemTrait.Friendly: return ItemTrait.Shy;
                case ItemTrait.Gassy: return ItemTrait.Digestive;
                case ItemTrait.Gossip: return ItemTrait.Paranoid;
                case ItemTrait.Growth: return ItemTrait.Shrinking;
                case ItemTrait.Illusion: return ItemTrait.Truth;
                case ItemTrait.Hatred: return ItemTrait.Love;
                case ItemTrait.Healing: return ItemTrait.Poisonous;
                case ItemTrait.Infertility: return ItemTrait.Virility;
                case ItemTrait.Insomnia: return ItemTrait.Narcolepsy;
                case ItemTrait.Intelligence: return ItemTrait.Stupidity;
                case ItemTrait.Laziness: return ItemTrait.Stamina;
                case ItemTrait.Love: return ItemTrait.Hatred;
                case ItemTrait.Meek: return ItemTrait.Toughness;
                case ItemTrait.Narcolepsy: return ItemTrait.Insomnia;
                case ItemTrait.Paranoid: return ItemTrait.Gossip;
                case ItemTrait.Poisonous: return ItemTrait.Healing;
                case ItemTrait.Scent: return ItemTrait.Stench;
                case ItemTrait.Sedative: return ItemTrait.Speed;
                case ItemTrait.Shrinking: return ItemTrait.Growth;
                case ItemTrait.Shy: return ItemTrait.Friendly;
                case ItemTrait.Sober: return ItemTrait.Drunk;
                case ItemTrait.Squeamish: return ItemTrait.Constitution;
                case ItemTrait.Stamina: return ItemTrait.Laziness;
                case ItemTrait.Stench: return ItemTrait.Scent;
                case ItemTrait.Strength: return ItemTrait.Weakness;
                case ItemTrait.Stupidity: return ItemTrait.Intelligence;
                case ItemTrait.Toughness: return ItemTrait.Meek;
                case ItemTrait.Truth: return ItemTrait.Illusion;
                case ItemTrait.Repel: return ItemTrait.Charm;
                case ItemTrait.Virility: return ItemTrait.Infertility;
                case ItemTrait.Waterproof: return ItemTrait.Flameproof;
                case ItemTrait.Weakness: return ItemTrait.Strength;
                case ItemTrait.Weakwilled: return ItemTrait.Barter;
                case ItemTrait.None:
                default: return ItemTrait.None;
            }
        }

        /// <summary>
        /// Next(16) yields 0 to 15 with one case each, so each of these 16 traits has a 1 in 16
        /// chance. All 16 belong to SideEffectTraits, but that list has 27 members, so traits such
        /// as Hatred are never picked here.
        /// </summary>
        public static ItemTrait GetRandomSideEffect()
        {
            int generator = BaseGame.randgenerator.Next(16);
            switch (generator)
            {
                case 0: return ItemTrait.Weakness;
                case 1: return ItemTrait.Clumsiness;
                case 2: return ItemTrait.Cowardly;
                case 3: return ItemTrait.Cursed;
                case 4: return ItemTrait.Poisonous;
                case 5: return ItemTrait.Stench;
                case 6: return ItemTrait.Drunk;
                case 7: return ItemTrait.Emetic;
                case 8: return ItemTrait.Flatulence;
                case 9: return ItemTrait.Gassy;

                case 10: return ItemTrait.Illusion;
                case 11: return ItemTrait.Laziness;
                case 12: return ItemTrait.Infertility;
                case 13: return ItemTrait.Insomnia;
                case 14: return ItemTrait.Narcolepsy;
                case 15: return ItemTrait.Shrinking;
            }
            return ItemTrait.Insomnia;
        }

        /// <summary>
        /// True only for None and SideEffect. SideEffect also answers true to IsSideEffect.
        /// </summary>
        public static bool IsSpecialCase(ItemTrait itemTrait)
        {
            return itemTrait == ItemTrait.None || itemTrait == ItemTrait.SideEffect;
        }

        /// <summary>
        /// Both this and IsStatTrait scan fixed lists, so a trait such as Laziness answers true to
        /// each.
        /// </summary>
        public static bool IsSideEffect(ItemTrait itemTrait)
        {
            return SideEffectTraits.Contains(itemTrait);
        }

        public static bool IsStatTrait(ItemTrait itemTrait)
        {
            return StatTraits.Contains(itemTrait);
        }

        /// <summary>
        /// Returns null when Load has not run or the ID is not in the full item lookup. Items
        /// matching the APOTH_RESULTS filter get a new tier-2 record built from their apothecary
        /// recipe on every call, ignoring any stored entry. Other items return the first stored
        /// record with that UID, the same object held in the list, so changes to it change the
        /// stored data.
        /// </summary>
        internal static ItemTraitDetails GetTraitInfoForItem(int uniqueID)
        {
            if (itemTraitDetails == null || !LootManager.FullItemLookup.ContainsKey(uniqueID)) return null;
            if (Component_Inventory.MatchesFilter(LootManager.FullItemLookup[uniqueID], FilterForItems.APOTH_RESULTS, false))
            {
                ItemTraitDetails details = new ItemTraitDetails()
                {
                    UID = uniqueID,
                    Tier = 2,
                    itemTraits = GameStatePlayGame.ApothRecipeManager.GetTraitsInfoForApothRecipe(uniqueID, false),
                };
                return details;
            }
            for (int i = 0; i < itemTraitDetails.Count; i++)
            {
                if (itemTraitDetails[i].UID == uniqueID)
                {
                    return itemTraitDetails[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the first character of the text TextManager returns for the trait.
        /// </summary>
        public static char GetNameInitialChar(ItemTrait trait)
        {
            return TextManager.Get(trait)[0];
        }

        /// <summary>
        /// Draws a debug box 400 in from the right edge with the item's name and ID, then one line
        /// per trait styled by TraitEffect. Two tier sprites follow. Slot i uses the first sprite
        /// when i &lt; 1 + Tier, so tier 0 fills one slot and tier 1 or more fills both. endYPos
        /// reports where drawing stopped, or 60 when the item has no trait info.
        /// </summary>
        internal static void DrawDebugTraitInfo(BaseGame game, int resultLootID, out int endYPos)
        {
            ItemTraitDetails itemTraitDetails = GetTraitInfoForItem(resultLootID);
            if (itemTraitDetails != null)
            {
                int xSt = BaseGame.GameWindowWidth - 400;
                UI_TileBox tileBox = new UI_TileBox(new Rectangle(xSt, 50, 180, 200), GameStatePlayGame.ChatTileBoxSource);
                tileBox.Draw(game);
                Vector2 pos = new Vector2(xSt + 10, 60);
                game.DrawStyledString(LootManager.FullItemLookup[resultLootID].Name + " " + 
                    resultLootID, pos, TextStyleEnum.NORMAL_WHITE, TextAlignment.LEFT);
                pos.Y += 25;
                for (int i = 0; i < itemTraitDetails.itemTraits.Count; i++)
                {
                    game.DrawStyledString(itemTraitDetails.itemTraits[i].ToString(), pos,
                         TraitEffect.GetTraitStyle(itemTraitDetails.itemTraits[i]), TextAlignment.LEFT, GlobalFonts.GUIFontSmall);
                    pos.Y += 25;
                }
                // Leaves a gap and indents before the tier sprites, which are placed 20 apart.
                pos.Y += 15;
                pos.X += 20;
                for (int i = 0; i < 2; i++)
                {
                    UI_Helpers.DrawCenteredSprite(game, (i < (1 + itemTraitDetails.Tier) ? 7101 : 7525), new Point((int)pos.X + (i * 20), (int)pos.Y), Color.White);
                }
                endYPos = (int)pos.Y;
                return;
            }
            endYPos = 60;
        }

        /// <summary>
        /// Adds an in-memory record for newitem with the old item's tier and a copy of its trait
        /// list. Nothing happens when the old item has no trait info. For an apothecary result, the
        /// copied traits are the recipe-derived ones at tier 2.
        /// </summary>
        internal static void CopyItemTraitsToNewItem(int olditem, int newitem)
        {
            ItemTraitDetails oldDataDetails = ItemTraitManager.GetTraitInfoForItem(olditem);
            if (oldDataDetails != null)
            {
                ItemTraitDetails NewDetails = new ItemTraitDetails();
                NewDetails.UID = newitem;
                NewDetails.Tier = oldDataDetails.Tier;

                for (int i = 0; i < oldDataDetails.itemTraits.Count; i++)
                {
                    NewDetails.itemTraits.Add(oldDataDetails.itemTraits[i]);
                }
                itemTraitDetails.Add(NewDetails);
            }
        }

        /// <summary>
        /// True as soon as any of the item's traits is in the set. False for items without trait
        /// info.
        /// </summary>
        internal static bool HasTraitFromSet(int itemid, HashSet<ItemTrait> traitSet)
        {
            ItemTraitDetails itemTraitDetails = GetTraitInfoForItem(itemid);
            if (itemTraitDetails != null)
            {
                for (int i = 0; i < itemTraitDetails.itemTraits.Count; i++)
                {
                    if (traitSet.Contains(itemTraitDetails.itemTraits[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Editor overlay for moving a layer. Setup records the layer's current index, a click on a
    /// slot bar picks newPosition, and Accept applies the move.
    /// </summary>
    class LayerPositionPanel
    {
        /// <summary>
        /// Stays -1 until the user clicks a slot.
        /// </summary>
        int newPosition = -1;
        int CurrentPosition = -1;

        public bool Finished = false;

        GUIControlButton acceptBtn = new GUIControlButton(new Rectangle(480, 550, 50, 30), "Accept");
        GUIControlButton cancelBtn = new GUIControlButton(new Rectangle(550, 550, 50, 30), "Cancel");

        public LayerPositionPanel()
        {
            acceptBtn.Clicked += AcceptBtn_Clicked;
            cancelBtn.Clicked += CancelBtn_Clicked;
        }

        private void CancelBtn_Clicked(object sender)
        {
            Finished = true;
        }

        /// <summary>
        /// Applies the move, refreshes the layer list and resets the undo manager, as the on-screen
        /// warning says. It does not set Finished, so the panel stays open until Cancel or Escape.
        /// </summary>
        private void AcceptBtn_Clicked(object sender)
        {
            GameStateGameModeEditor.currentMap.ApplyLayerChange(CurrentPosition, newPosition);
            GameStateGameModeEditor.editingPanel.layerPanel.RefreshLayerInfo();
            GameStateGameModeEditor.undoManager.Reset();
        }

        /// <summary>
        /// Sets only the current index. newPosition is not reset here or in Cleanup, so a choice
        /// from an earlier use stays selected.
        /// </summary>
        public void Setup(int position)
        {
            this.CurrentPosition = position;
        }

        /// <summary>
        /// Slots stack upward from y = 550 in steps of 30, so layer 0 is at 550 and layer 2 at 490.
        /// Slots are red by default and green for the current layer. The chosen slot is white,
        /// which wins when it is also the current one.
        /// </summary>
        internal void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(new Rectangle(200, 200, 400, 400), Color.Black);
            game.DrawSmallString("WARNING!! You will lose all potential undos by carrying this out currently", new Vector2(210, 220), Color.White);
            game.DrawSmallString("if you need to undo a layer change, swap it back the other way for now....", new Vector2(210, 240), Color.White);
            for (int i = 0; i < GameStateGameModeEditor.currentMap.LayerCount; i++)
            {
                Color drawColor = Color.Red;
                if (i == CurrentPosition)
                {
                    drawColor = Color.Green;
                }
                if (newPosition == i)
                {
                    drawColor = Color.White;
                }
                game.DrawColoredRectangle(new Rectangle(250, 550 - (i * 30), 80, 20), drawColor);
            }
            acceptBtn.Draw(game, TextStyleEnum.NORMAL_BLACK);
            cancelBtn.Draw(game, TextStyleEnum.NORMAL_BLACK);
        }

        /// <summary>
        /// The hit test uses the same rectangles as DrawOverlay, so the two must change together.
        /// The first slot under the mouse wins.
        /// </summary>
        internal void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.Escape)) Finished = true;
            acceptBtn.Update();
            cancelBtn.Update();
            if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                for (int i = 0; i < GameStateGameModeEditor.currentMap.LayerCount; i++)
                {
                    Rectangle item = new Rectangle(250, 550 - (i * 30), 80, 20);
                    if (item.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        newPosition = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears Finished so the same panel can be shown again.
        /// </summary>
        internal void Cleanup()
        {
            Finished = false;
        }
    }

    /// <summary>
    /// Lists the exits of the map under the mouse in the overview. Exits with DestinationID -1 are
    /// skipped in both Update and DrawOverlay, and the row position advances only for shown exits,
    /// so both loops put a given exit in the same row.
    /// </summary>
    class LevelExitPanel : EditorMode
    {
        public LevelExitPanel()
        {
            
        }

        public override void Update()
        {
            int xst = 100,
                yst = 100;

            foreach (ScriptObject_LevelExit item in GameStateGameModeEditor.currentOverview.mouseoverMap.LevelLinks)
            {
                if (item.DestinationID == -1)
                {
                    continue;
                }
                // Each row is 40 high. The "Go to pos" button starts 395 in and the "Go to level"
                // button 495 in, each 100 wide, matching DrawOverlay.
                Rectangle destRect = new Rectangle(xst, yst, 700, 40);
                Rectangle buttonRect = new Rectangle(destRect.X + 395, destRect.Y, 100, destRect.Height);
                Rectangle buttonRectLevel = new Rectangle(destRect.X + 495, destRect.Y, 100, destRect.Height);

                if (BaseGame.mouseInput.mouseLeftClicked)
                {
                    if (buttonRect.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        // Jumps to the centre of the exit's own rectangle and closes the panel.
                        // The break stops later rows from handling the same click.
                        Point pointToGoTo = item.Location.Center;
                        GameStateGameModeEditor.GoToLevelCoords(pointToGoTo);
                        Finished = true;
                        break;
                    }
                    if (buttonRectLevel.Intersects(BaseGame.mouseInput.MousePosition))
                    {
                        GameStateGameModeEditor.GoToLevel(item);
                        Finished = true;
                        break;
                    }
                }
                yst += 40;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                Finished = true;
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            int xst = 100,
                yst = 100;

            foreach (ScriptObject_LevelExit item in GameStateGameModeEditor.currentOverview.mouseoverMap.LevelLinks)
            {
                if (item.DestinationID != -1)
                {
                    Rectangle destRect = new Rectangle(xst, yst, 700, 40);
                    game.DrawColoredRectangle(destRect, Color.White);
                    // The row label uses the destination map's LevelName from MapLookup, keyed by
                    // DestinationID.
                    game.DrawString(GameStateGameModeEditor.currentOverview.MapLookup[item.DestinationID].LevelName + " Exit",
                        new Vector2(destRect.X + 30, destRect.Y + 5), Color.Black);
                   
                    Rectangle buttonRect = new Rectangle(destRect.X + 395, destRect.Y, 100, destRect.Height);
                    game.DrawColoredRectangle(buttonRect, buttonRect.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gold : Color.Gray);
                    game.DrawString("Go to pos", new Vector2(destRect.X + 400, destRect.Y + 5), Color.Black);

                    Rectangle buttonRectLevel = new Rectangle(destRect.X + 495, destRect.Y, 100, destRect.Height);
                    game.DrawColoredRectangle(buttonRectLevel, buttonRectLevel.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gold : Color.Gray);
                    game.DrawString("Go to level", new Vector2(destRect.X + 500, destRect.Y + 5), Color.Black);
                    yst += 40;
                }
            }
        }
    }
}
