/*
 * Loads, saves and queries the per-item rating conditions kept in an XML file under the game data
 * path. Load has to run first, because every other method reads itemRatingConditions, which stays
 * null until then. GetRatingForItem turns the count of active conditions into a one-to-five star
 * rating, and DrawDebugConditionInfo shows the same conditions and stars on screen. The
 * GetUnknownItemInfo methods look at the player's save data and pick at random an item UID and
 * condition slot the player does not yet know. They return (-1, -1) when no such pair is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    class ItemRatingManager
    {
        /// <summary>
        /// Shared by all methods; entries are identified by UID, and lookups return the first entry
        /// with a given UID.
        /// </summary>
        public static List<ItemRatingConditions> itemRatingConditions;
        /// <summary>
        /// A single serializer for the list type, used for both reading and writing.
        /// </summary>
        private static XmlSerializer deserializer = new XmlSerializer(typeof(List<ItemRatingConditions>));

        public static void Load()
        {
            // With no file the list starts empty, so every lookup returns null and every item
            // rates one star.
            if (!File.Exists(GetFileName()))
            {
                itemRatingConditions = new List<ItemRatingConditions>();
                return;
            }

            XmlReaderSettings settings = new XmlReaderSettings();
            using (XmlReader reader = XmlReader.Create(GetFileName(), settings))
            {
                // Replaces the whole list; earlier in-memory changes are discarded.
                itemRatingConditions = (List<ItemRatingConditions>)deserializer.Deserialize(reader);
            }
        }

        public static void Save()
        {
            // Indented output keeps the file readable; XmlWriter.Create overwrites any existing
            // file.
            XmlWriterSettings settings = new XmlWriterSettings(); 
            settings.Indent = true;
            using (XmlWriter w = XmlWriter.Create(GetFileName(), settings))
            {
                deserializer.Serialize(w, itemRatingConditions);
            }

            // The banner is shown only after the writer has been disposed and the file written.
            BaseGame.AddBanner("Saved item rating conditions");
        }

        private static string GetFileName()
        {
            return Path.Combine(BaseGame.DataPath, "ItemRatingConditions.xml");
        }

        internal static ItemRatingConditions GetConditionsForItem(int uniqueID)
        {
            // Linear search; returns the first entry whose UID matches, or null.
            for (int i = 0; i < itemRatingConditions.Count; i++)
            {
                if (itemRatingConditions[i].UID == uniqueID)
                {
                    return itemRatingConditions[i];
                }
            }

            return null;
        }

        internal static int GetRatingForItem(int uniqueID, Component_Growable growable = null)
        {
            ItemRatingConditions conditions = GetConditionsForItem(uniqueID);
            // Every item starts at one star and gains one per active condition, capped at five: 3
            // active gives 4 stars, 6 active still gives 5, and an item with no entry gives 1.
            int stars = 1;
            if (conditions != null)
            {
                stars += conditions.GetActiveConditions(growable);
                if (stars > 5)
                {
                    stars = 5;
                }
            }
            return stars;
        }


        internal static void DrawDebugConditionInfo(BaseGame game, int resultLootID, Component_Growable growable = null)
        {
            ItemRatingConditions conditions = GetConditionsForItem(resultLootID);

            if (conditions != null)
            {
                // A 180-wide box placed 200 in from the right edge, leaving a 20-pixel margin.
                UI_TileBox box = new UI_TileBox(new Rectangle(BaseGame.GameWindowWidth - 200, 50, 180, 200), GameStatePlayGame.ChatTileBoxSource);
                box.Draw(game);

                Vector2 pos = new Vector2(BaseGame.GameWindowWidth - 190, 60);

                // FullItemLookup is indexed by the same UID, so the item's name heads the panel.
                game.DrawStyledString(LootManager.FullItemLookup[resultLootID].Name, pos, TextStyleEnum.NORMAL, GUI.TextAlignment.BorderLeft);
                pos.Y += 25;

                if (conditions.firstCondition != null)
                {
                    game.DrawStyledString(conditions.firstCondition.ToString(), pos, conditions.firstCondition.IsActive(growable) ? TextStyleEnum.Blue_Border_Size_Two : TextStyleEnum.White_Border_Size_Two, GUI.TextAlignment.BorderLeft);
                    pos.Y += 20;
                }
                if (conditions.secondCondition != null)
                {
                    game.DrawStyledString(conditions.secondCondition.ToString(), pos, conditions.secondCondition.IsActive(growable) ? TextStyleEnum.Blue_Border_Size_Two : TextStyleEnum.White_Border_Size_Two, GUI.TextAlignment.BorderLeft);
                    pos.Y += 20;
                }
                if (conditions.thirdCondition != null)
                {
                    game.DrawStyledString(conditions.thirdCondition.ToString(), pos, conditions.thirdCondition.IsActive(growable) ? TextStyleEnum.Blue_Border_Size_Two : TextStyleEnum.White_Border_Size_Two, GUI.TextAlignment.BorderLeft);
                    pos.Y += 20;
                }
                if (conditions.fourthCondition != null)
                {
                    game.DrawStyledString(conditions.fourthCondition.ToString(), pos, conditions.fourthCondition.IsActive(growable) ? TextStyleEnum.Blue_Border_Size_Two : TextStyleEnum.White_Border_Size_Two, GUI.TextAlignment.BorderLeft);
                    pos.Y += 20;
                }
                // Adds a gap after the condition lines and indents the star row.
                pos.Y += 15;
                pos.X += 20;
                for (int i = 0; i < 5; i++)
                {
                    // Sprite 7101 is drawn for the first 1 + active-count positions and 7525 for
                    // the rest, 20 pixels apart; the loop stops at five, so no cap is needed.
                    UI_Helpers.DrawCenteredSprite(game, i < 1 + conditions.GetActiveConditions() ? 7101 : 7525, new Point((int)pos.X + i * 20, (int)pos.Y), Color.White);
                }
            }
        }

        /// <summary>
        /// Returns X as an item UID and Y as a condition slot from 1 to 4, or (-1, -1) when nothing
        /// matching is left unknown.
        /// </summary>
        internal static Point GetUnknownItemInfo(FilterForItems itemFilter)
        {
            List<Point> validItemInfo = new List<Point>(256);
            //find any item conditions that haven't been revealed - choose one at random
            for (int i = 0; i < itemRatingConditions.Count; i++)
            {
                int itemUID = itemRatingConditions[i].UID;

                // Only items matching the inventory filter are considered; FullItemLookup must
                // contain every UID in the list.
                if (Component_Inventory.MatchesFilter(LootManager.FullItemLookup[itemUID], itemFilter))
                {
                    // An item with no rating info yet offers every slot whose condition is set.
                    if (GameStatePlayGame.saveData.PlayerData.GetItemRatingInfo(itemUID) == null)
                    {
                        // The nested conditional maps k to the first, second, third or fourth
                        // condition field.
                        for (int k = 1; k <= 4; k++)
                        {
                            if ((k == 1 ? itemRatingConditions[i].firstCondition : k == 2 ? itemRatingConditions[i].secondCondition : k == 3 ? itemRatingConditions[i].thirdCondition : itemRatingConditions[i].fourthCondition) != null)
                            {
                                validItemInfo.Add(new Point(itemUID, k));
                            }
                        }
                    }
                    else
                    {
                        // For an item with rating info, only the slots that are set and not yet
                        // known are offered.
                        if (itemRatingConditions[i].firstCondition != null && !GameStatePlayGame.saveData.PlayerData.GetItemRatingInfo(itemUID).KnowsRatingInfo(1))
                        {
                            validItemInfo.Add(new Point(itemUID, 1));
                        }
                        if (itemRatingConditions[i].secondCondition != null && !GameStatePlayGame.saveData.PlayerData.GetItemRatingInfo(itemUID).KnowsRatingInfo(2))
                        {
                            validItemInfo.Add(new Point(itemUID, 2));
                        }
                        if (itemRatingConditions[i].thirdCondition != null && !GameStatePlayGame.saveData.PlayerData.GetItemRatingInfo(itemUID).KnowsRatingInfo(3))
                        {
                            validItemInfo.Add(new Point(itemUID, 3));
                        }
                        if (itemRatingConditions[i].fourthCondition != null && !GameStatePlayGame.saveData.PlayerData.GetItemRatingInfo(itemUID).KnowsRatingInfo(4))
                        {
                            validItemInfo.Add(new Point(itemUID, 4));
                        }
                    }
                }
            }
            // An empty result under a specific filter retries once with ANY; the retry cannot
            // recurse again because its filter is ANY.
            if (itemFilter != FilterForItems.ANY && validItemInfo.Count == 0)
            {
                return GetUnknownItemInfo(FilterForItems.ANY);
            }
            else if (validItemInfo.Count == 0)
            {
                return new Point(-1, -1);
            }
            // Chooses uniformly among pairs, so an item with more unknown slots is more likely to
            // be picked.
            return validItemInfo[BaseGame.randgenerator.Next(validItemInfo.Count)];
        }

        /// <summary>
        /// Same idea limited to slots 1 and 2, tracked per UID as a bit sum: 1 for a first
        /// condition, 2 for a second, 3 for both.
        /// </summary>
        internal static Point GetUnknownItemInfoTier1(FilterForItems itemFilter)
        {
            Dictionary<int, int> validItemInfo = new Dictionary<int, int>();
            //find any item conditions that haven't been revealed - choose one at random
            for (int i = 0; i < itemRatingConditions.Count; i++)
            {
                if (Component_Inventory.MatchesFilter(LootManager.FullItemLookup[itemRatingConditions[i].UID], itemFilter))
                {
                    // A UID already in the dictionary keeps its entry; a new one is added only if
                    // it has a first or second condition, so the increments below always find a
                    // key.
                    if (!validItemInfo.ContainsKey(itemRatingConditions[i].UID))
                    {
                        if (itemRatingConditions[i].firstCondition != null || itemRatingConditions[i].secondCondition != null)
                        {
                            validItemInfo.Add(itemRatingConditions[i].UID, 0);
                        }
                    }
                    if (itemRatingConditions[i].firstCondition != null)
                    {
                        validItemInfo[itemRatingConditions[i].UID] += 1;
                    }
                    if (itemRatingConditions[i].secondCondition != null)
                    {
                        validItemInfo[itemRatingConditions[i].UID] += 2;
                    }
                }
            }

            // The filter fallback runs before known slots are removed, so a filter whose slots are
            // all known does not retry with ANY.
            if (itemFilter != FilterForItems.ANY && validItemInfo.Count == 0)
            {
                return GetUnknownItemInfoTier1(FilterForItems.ANY);
            }

            //remove any conditions where progression is already known
            List<int> toRemove = new List<int>();
            // Subtracts the bits the player already knows: with both slots set (3) and slot 1
            // known, 2 remains; with both known, 0 remains and the UID is dropped.
            for (int i = 0; i < GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo.Count; i++)
            {
                if (validItemInfo.ContainsKey(GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].UID))
                {
                    if (GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].KnowsRatingInfo(1))
                    {
                        validItemInfo[GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].UID] -= 1;
                    }
                    if (GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].KnowsRatingInfo(2))
                    {
                        validItemInfo[GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].UID] -= 2;
                    }
                    if (validItemInfo[GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].UID] <= 0)
                    {
                        toRemove.Add(GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].UID);
                    }
                }
            }
            // Removals are applied after the scan of known info.
            for (int i = 0; i < toRemove.Count; i++)
            {
                validItemInfo.Remove(toRemove[i]);
            }

            // The helper gives slot 2 only when the remaining value is exactly 2; values 1 and 3
            // give slot 1, so with both unknown the first slot is chosen.
            return GetValidItemInfoFromSet(validItemInfo);
        }

        /// <summary>
        /// The same scheme for slots 3 and 4: bit 1 stands for the third condition and bit 2 for
        /// the fourth.
        /// </summary>
        internal static Point GetUnknownItemInfoTier2(FilterForItems itemFilter)
        {
            Dictionary<int, int> validItemInfo = new Dictionary<int, int>();
            //find any item conditions that haven't been revealed - choose one at random
            for (int i = 0; i < itemRatingConditions.Count; i++)
            {
                if (Component_Inventory.MatchesFilter(LootManager.FullItemLookup[itemRatingConditions[i].UID], itemFilter))
                {
                    if (!validItemInfo.ContainsKey(itemRatingConditions[i].UID))
                    {
                        if (itemRatingConditions[i].thirdCondition != null || itemRatingConditions[i].fourthCondition != null)
                        {
                            validItemInfo.Add(itemRatingConditions[i].UID, 0);
                        }
                    }
                    if (itemRatingConditions[i].thirdCondition != null)
                    {
                        validItemInfo[itemRatingConditions[i].UID] += 1;
                    }
                    if (itemRatingConditions[i].fourthCondition != null)
                    {
                        validItemInfo[itemRatingConditions[i].UID] += 2;
                    }
                }
            }

            if (itemFilter != FilterForItems.ANY && validItemInfo.Count == 0)
            {
                return GetUnknownItemInfoTier2(FilterForItems.ANY);
            }

            //remove any conditions where progression is already known
            List<int> toRemove = new List<int>();
            for (int i = 0; i < GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo.Count; i++)
            {
                if (validItemInfo.ContainsKey(GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].UID))
                {
                    if (GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].KnowsRatingInfo(3))
                    {
                        validItemInfo[GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].UID] -= 1;
                    }
                    if (GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].KnowsRatingInfo(4))
                    {
                        validItemInfo[GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].UID] -= 2;
                    }
                    if (validItemInfo[GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].UID] <= 0)
                    {
                        toRemove.Add(GameStatePlayGame.saveData.PlayerData.KnownItemRatingInfo[i].UID);
                    }
                }
            }
            for (int i = 0; i < toRemove.Count; i++)
            {
                validItemInfo.Remove(toRemove[i]);
            }
            Point item = GetValidItemInfoFromSet(validItemInfo);
            if (item.X != -1)
            {
                // The helper returns 1 or 2, which is shifted here to slot 3 or 4; (-1, -1) is
                // passed through unchanged.
                item.Y = item.Y == 1 ? 3 : 4;
            }
            return item;
        }


        /// <summary>
        /// Chooses a random key by counting down while enumerating the dictionary, then converts
        /// its remaining bit value to 1 or 2 as described in the callers.
        /// </summary>
        private static Point GetValidItemInfoFromSet(Dictionary<int, int> validiteminfo)
        {
            if (validiteminfo.Count > 0)
            {
                // Next(Count) is below Count, so the countdown reaches zero within the loop for a
                // non-empty dictionary.
                int chosen = BaseGame.randgenerator.Next(validiteminfo.Count);
                foreach (KeyValuePair<int, int> kvp in validiteminfo)
                {
                    if (chosen == 0)
                    {
                        return new Point(kvp.Key, kvp.Value == 2 ? 2 : 1);
                    }
                    chosen--;
                }
                return new Point(-1, -1);
            }
            else
            {
                return new Point(-1, -1);
            }
        }
    }
}
