/*
 * Builds and runs one panel of the combat loadout screen, chosen by Locations, holding item boxes
 * that each accept one kind of item. The constructor lays out the panel sprite and its boxes, and
 * Filter gives each box its item category by panel and slot index. Load restores a saved set of
 * item IDs and star ratings, AutoSet fills the boxes from the player's inventory, and both count
 * how many copies other boxes already hold so one owned item is not placed twice. Each frame
 * Update shows the selected box's item on the shared info sheets.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.Combat;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Inventory;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.Combat.UI
{
    internal class LoadoutItemSlot : UIElementBase
    {
        public enum Locations
        {
            Items,
            Weapons,
            Meal,
            Wards,
            Info,
        }

        private const string SpriteGroup = "Combat/UI/Loadout";
        private string normalSprite;
        private string hoverSprite;
        private InventoryTempRemovalList tempRemovalList;
        /// <summary>
        /// Boxes drawn on the panel but kept out of ItemBoxes, so Load, AutoSet, Clear and the item
        /// queries never touch them; only the info sheet update reads them.
        /// </summary>
        private List<ItemBox> otherItemBoxes;
        private Locations location;
        private InfoSheets infoSheets;

        public List<ItemBox> ItemBoxes { get; private set; }

        /// <summary>
        /// Lazily yields the objects of non-empty boxes in box order.
        /// </summary>
        internal IEnumerable<PickupableObject> PickupableObjects()
        {
            foreach (ItemBox b in ItemBoxes)
            {
                if (b.HasItem)
                {
                    yield return b.UIPickupableObject.PickupableObject;
                }
            }
        }

        public bool HasAtLeastOneItem()
        {
            foreach (ItemBox b in ItemBoxes)
            {
                if (b.HasItem)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the Wards panel uses the slot index: slot 0 takes wards and any other slot takes
        /// charms. Info, which has no boxes, falls through to ANY.
        /// </summary>
        private FilterForItems Filter(int slot)
        {
            switch (location)
            {
                case Locations.Meal:
                    return FilterForItems.COOKED;
                case Locations.Weapons:
                    return FilterForItems.WEAPONS;
                case Locations.Wards:
                    return slot == 0 ? FilterForItems.WARDS : FilterForItems.CHARMS;
                case Locations.Items:
                    return FilterForItems.COMBAT_ITEMS;
            }

            return FilterForItems.ANY;
        }

        public LoadoutItemSlot(UIElementBase parent, Locations location, InventoryTempRemovalList tempRemovalList, InfoSheets infoSheets) : base(parent)
        {
            this.location = location;
            this.infoSheets = infoSheets;
            this.tempRemovalList = tempRemovalList;
            ItemBoxes = new List<ItemBox>();
            otherItemBoxes = new List<ItemBox>();

            UIInventory.Configurations config = UIInventory.Configurations.Combat;

            switch (location)
            {
                case Locations.Info:
                    Offset.X = -183;
                    Offset.Y = 9;
                    new UISprite(this, SpriteGroup, "panel_info");
                    AnimateIn(AnimationTypes.MoveLocalLinear, 1.0f, 1.0f);
                    break;

                case Locations.Meal:
                    Offset.X = -183;
                    Offset.Y = 3;
                    new UISprite(this, SpriteGroup, "panel_meal");
                    ItemBoxes.Add(new ItemBox(this, new Point(60, 32), Filter(0), tempRemovalList, config, SpriteGroup, "itembox_meal", "Combat_LoadoutMealSelect", UIItemPreviewPanel.GenericModes.GenericApothecary, "Meal"));
                    AnimateIn(AnimationTypes.MoveLocalLinear, 1.0f, 2.0f);
                    break;

                case Locations.Weapons:
                    Offset.X = -63;
                    Offset.Y = 4;
                    new UISprite(this, SpriteGroup, "panel_weapons");
                    ItemBoxes.Add(new ItemBox(this, new Point(202, 22), Filter(0), tempRemovalList, config, SpriteGroup, "itembox_weapon", "Combat_Sword_Switch", UIItemPreviewPanel.GenericModes.Normal, "Weapon"));
                    ItemBoxes.Add(new ItemBox(this, new Point(255, 22), Filter(1), tempRemovalList, config, SpriteGroup, "itembox_weapon", "Combat_Sword_Switch", UIItemPreviewPanel.GenericModes.Normal, "Weapon"));
                    // Built with no filter and added only to otherItemBoxes; it is filled with
                    // item 918 when the inventory holds any.
                    ItemBox kingWeaponItemBox = new ItemBox(this, new Point(326, 22), null, tempRemovalList, config, SpriteGroup, "itembox_bow", "Combat_Sword_Switch", UIItemPreviewPanel.GenericModes.Normal, "Weapon");
                    if (GameStatePlayGame.player.Inventory.GetItemIDCount(918) > 0)
                    {
                        kingWeaponItemBox.SetItem(new PickupableObject(LootManager.FullItemLookup[918]), true, false, true);
                    }
                    otherItemBoxes.Add(kingWeaponItemBox);
                    AnimateIn(AnimationTypes.MoveLocalLinear, 1.0f, 1.0f);
                    break;

                case Locations.Wards:
                    Offset.Y = -109;
                    Offset.X = -183;
                    new UISprite(this, SpriteGroup, "panel_ward");
                    AnimateIn(AnimationTypes.MoveLocalEased, 1.0f, -1.0f);
                    ItemBoxes.Add(new ItemBox(this, new Point(42, 29), Filter(0), tempRemovalList, config, SpriteGroup, "itembox_ward", "Combat_LoadoutWardSelect", UIItemPreviewPanel.GenericModes.Normal, "Ward"));
                    ItemBoxes.Add(new ItemBox(this, new Point(42, 76), Filter(1), tempRemovalList, config, SpriteGroup, "itembox_ward", "Combat_LoadoutCharmSelect", UIItemPreviewPanel.GenericModes.Normal, "Charm"));
                    break;

                case Locations.Items:
                    Offset.Y = -99;
                    Offset.X = -108;
                    int x, y;
                    // Two rows 44 units apart, each with a left, three middle and a right piece,
                    // give ten boxes. Middle pieces sit at x = 61, 114 and 167, and their boxes 27
                    // units to the right, at 88, 141 and 194.
                    for (int h = 0; h < 2; h++)
                    {
                        y = (h == 1) ? 44 : 0;
                        new UISprite(this, SpriteGroup, "panel_item_left", new Point(0, y));
                        ItemBoxes.Add(new ItemBox(this, new Point(35, 21 + y), Filter(0), tempRemovalList, config, SpriteGroup, "itembox_item", "Combat_LoadoutSelect", UIItemPreviewPanel.GenericModes.Combat, "Item"));
                        for (int i = 0; i < 3; i++)
                        {
                            x = 61 + i * 53;
                            new UISprite(this, SpriteGroup, "panel_item_middle", new Point(x, y));
                            ItemBoxes.Add(new ItemBox(this, new Point(x + 27, 21 + y), Filter(0), tempRemovalList, config, SpriteGroup, "itembox_item", "Combat_LoadoutSelect", UIItemPreviewPanel.GenericModes.Combat, "Item"));
                        }
                        new UISprite(this, SpriteGroup, "panel_item_right", new Point(218, y));
                        ItemBoxes.Add(new ItemBox(this, new Point(248, 21 + y), Filter(0), tempRemovalList, config, SpriteGroup, "itembox_item", "Combat_LoadoutSelect", UIItemPreviewPanel.GenericModes.Combat, "Item"));
                    }
                    break;
            }
        }

        public void Clear()
        {
            foreach (ItemBox b in ItemBoxes)
            {
                b.UnsetItem(updateDatabase: false);
            }
        }

        /// <summary>
        /// Each entry of set feeds the box of the same index, so set needs at least as many entries
        /// as there are boxes; a negative key leaves that box empty. Clearing first means only
        /// boxes filled earlier in this call count against the inventory.
        /// </summary>
        public void Load(KeyValuePair<int, int>[] set)
        {
            Clear();

            int count;
            for (int i = 0; i < ItemBoxes.Count; i++)
            {
                KeyValuePair<int, int> id_and_star = set[i];
                if (id_and_star.Key >= 0)
                {
                    // Check if we have an item of a lower rating to use
                    for (int rating = 6; rating >= 0; rating--)
                    {
                        // Pass 6 stands for the saved star; after it ratings 5 down to 0 are
                        // tried, so if the saved one is used up the highest remaining rating is
                        // taken.
                        int star = rating == 6 ? id_and_star.Value : rating;
                        // Copies owned at this rating, less those already shown in other boxes;
                        // for example two owned with one already placed leaves one to set.
                        count = GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(id_and_star.Key, star);
                        foreach (ItemBox b in ItemBoxes)
                        {
                            if (b != ItemBoxes[i] && b.UIPickupableObject.PickupableObject.IdAndStarRatingEqual(id_and_star.Key, star))
                            {
                                count--;
                            }
                        }
                        
                        if (count > 0)
                        {
                            ItemBoxes[i].SetItem(new PickupableObject(LootManager.FullItemLookup[id_and_star.Key]) { StarRating = star });
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A candidate for the current box and how many of it remain once copies queued for removal
        /// are taken off.
        /// </summary>
        struct TempObject
        {
            public PickupableObject obj;
            public int tempCount;
        }
        /// <summary>
        /// Shared by every instance and emptied after each box, so it only holds the current box's
        /// candidates.
        /// </summary>
        private static List<TempObject> autoSet_temp = new List<TempObject>(128);
        public void AutoSet(bool vorpalSwordInSlot1 = false)
        {
            int count;
            for (int i = 0; i < ItemBoxes.Count; i++)
            {
                // j is how many other boxes may already hold the same item ID: pass 0 wants an
                // item not used elsewhere, and only if no candidate is left does pass 1 allow one
                // repeat, and so on.
                for (int j = 0; j < ItemBoxes.Count; j++)
                {
                    // Star ratings 5 down to 1 are searched; rating 0 items are never auto-set.
                    for (int star = 5; star > 0; star--)
                    {
                        foreach (PickupableObject item in GameStatePlayGame.player.Inventory.GetGroupedItemsForCategory(Filter(i), star))
                        {
                            // With the flag set and item 1000 owned, the first box considers
                            // nothing else.
                            if (vorpalSwordInSlot1 && i == 0 && GameStatePlayGame.player.Inventory.GetItemIDCount(1000) > 0 && item.UniqueID != 1000) continue; // Vorpal Sword
                            if (item.UniqueID == 918) continue;

                            // If more than j exist in ItemBox, skip adding more
                            bool canUse = true;
                            int numberExist = 0;
                            count = GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(item.UniqueID, star);

                            foreach (ItemBox b in ItemBoxes)
                            {
                                if (b != ItemBoxes[i])
                                {
                                    if (b.UIPickupableObject.PickupableObject.IdAndStarRatingEqual(item))
                                    {
                                        count--;
                                    }
                                    if (b.UIPickupableObject.PickupableObject?.UniqueID == item.UniqueID)
                                    {
                                        numberExist++;
                                    }
                                }
                            }
                            // Candidates already gathered with the same ID and star also use up
                            // copies, so one stack listed twice is not counted twice.
                            foreach (var temp in autoSet_temp)
                            {
                                if (temp.obj.IdAndStarRatingEqual(item))
                                {
                                    count--;
                                }
                            }

                            if (count <= 0)
                            {
                                canUse = false;
                            }
                            if (numberExist > j)
                            {
                                canUse = false;
                            }

                            if (canUse)
                            {
                                autoSet_temp.Add(new TempObject() { obj = item, tempCount = item.Count });
                            }
                        }
                    }                    

                    // "Remove" items temporarily queued for removal
                    foreach (PickupableObject obj in tempRemovalList.PickupableObjects())
                    {
                        // Takes one off the first candidate that is the same object as each queued
                        // removal, so an object owned once and queued once drops out.
                        for (int x = 0; x < autoSet_temp.Count; x++)
                        {
                            if (autoSet_temp[x].obj == obj)
                            {
                                autoSet_temp[x] = new TempObject() { obj = autoSet_temp[x].obj, tempCount = autoSet_temp[x].tempCount - 1 };
                                break;
                            }
                        }
                    }

                    // Set the highest ID_star item with more than zero
                    var vals = autoSet_temp.Where(item => item.tempCount > 0).OrderBy(item => item.obj.Cost * item.obj.StarRating).ToList();
                    if (vals.Count > 0)
                    {
                        ItemBoxes[i].SetItem(vals.Last().obj, updateDatabase: true);
                        // Leaves the j loop once this box is set; a box with no candidate keeps
                        // whatever it had.
                        break;
                    }
                }

                autoSet_temp.Clear();
            }

            int itemBoxClickSounds = 0;
            foreach (ItemBox itemBox in ItemBoxes)
            {
                // Boxes fly in staggered by position: one at (248, 65) gets wait (248 + 65) / 40 =
                // 7 after truncation, duration 1.5 - 248 / 800 = 1.19 and, if it plays a click, a
                // sound after 7 * 2 - 5 = 9 frames.
                if (itemBox.Filter != null)
                {
                    int wait = (int)((itemBox.Position.X + itemBox.Position.Y) / 40.0f);
                    itemBox.UIPickupableObject.AnimateIn(AnimationTypes.MoveLocalLinear, 1.5f - itemBox.Position.X / 800.0f, 1.0f, wait);

                    // Only every second animated box plays the click.
                    if (itemBoxClickSounds % 2 == 0)
                    {
                        itemBox.PlaySoundInXFrames(wait * 2 - 5, 0.5f);
                    }
                    itemBoxClickSounds++;
                }
            }
        }

        /// <summary>
        /// Only refreshes the info sheet.
        /// </summary>
        protected override void Update()
        {
            UpdateInfoSheet();
        }

        /// <summary>
        /// A selected empty box clears the sheet with null. otherItemBoxes are checked last, so if
        /// a box there is also selected its item is the one shown.
        /// </summary>
        private void UpdateInfoSheet()
        {
            foreach (ItemBox itemBox in ItemBoxes)
            {
                if (itemBox.IsSelfSelected)
                {
                    infoSheets.SetObject(itemBox.HasItem ? itemBox.UIPickupableObject.PickupableObject : null);
                }
            }
            foreach (ItemBox otherItemBox in otherItemBoxes)
            {
                if (otherItemBox.IsSelfSelected)
                {
                    infoSheets.SetObject(otherItemBox.HasItem ? otherItemBox.UIPickupableObject.PickupableObject : null);
                }
            }            
        }
    }
}
