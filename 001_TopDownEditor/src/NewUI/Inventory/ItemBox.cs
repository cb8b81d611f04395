using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Inventory
{
    /// <summary>
    /// A slot the player fills with one item of theirs (a loadout weapon, an offering, a meal to
    /// take along): pressing it opens the inventory, filtered to what the slot takes, and the
    /// item picked there goes in the box; the secondary action empties it. The box registers with
    /// the removal list, so what it holds counts as set aside from the player's stock.
    /// </summary>
    class ItemBox : UIElementBase
    {
        public FilterForItems? Filter { get; private set; }
        /// <summary>
        /// Only items of this star rating are offered, when set.
        /// </summary>
        public int? StarRatingFilter;
        public UIPickupableObject UIPickupableObject { get; private set; }
        public event Action OnNewItemSet;

        private readonly InventoryTempRemovalList tempRemovalList;
        private readonly UIInventory.Configurations configuration;
        private readonly string selectSound;
        private readonly UIItemPreviewPanel.GenericModes genericMode;
        private readonly string title;
        private readonly List<FilterForItems> allowMultipleFilters = new List<FilterForItems>();
        private bool locked;
        private int quantity;
        private int soundInFrames = -1;
        private float soundVolume;

        public bool HasItem
        {
            get { return UIPickupableObject.PickupableObject != null; }
        }

        /// <summary>
        /// How many of the item the box holds: one, unless the item is of a kind allowed several.
        /// </summary>
        public int Quantity
        {
            get { return HasItem ? quantity : 0; }
        }

        /// <summary>
        /// The item as (ID, star rating), with ID -1 when the box is empty, for saving.
        /// </summary>
        public KeyValuePair<int, int> ItemToTuple
        {
            get { return HasItem ? new KeyValuePair<int, int>(UIPickupableObject.PickupableObject.UniqueID, UIPickupableObject.PickupableObject.StarRating) : new KeyValuePair<int, int>(-1, 0); }
        }

        public ItemBox(UIElementBase parent, Point offset, FilterForItems? filter, InventoryTempRemovalList tempRemovalList, UIInventory.Configurations configuration = UIInventory.Configurations.GenericSelection,
            string spriteGroup = UIInventory.SpriteGroup, string spriteName = "itembox", string selectSound = "Combat_LoadoutSelect", UIItemPreviewPanel.GenericModes genericMode = UIItemPreviewPanel.GenericModes.Normal, string title = null)
            : base(parent, new Rectangle(offset.X, offset.Y, 42, 44), false)
        {
            Filter = filter;
            this.tempRemovalList = tempRemovalList;
            this.configuration = configuration;
            this.selectSound = selectSound;
            this.genericMode = genericMode;
            this.title = title;

            new UISprite(this, spriteGroup, spriteName).Align(Aligns.Center);
            UIPickupableObject = new UIPickupableObject(this, null).Align(Aligns.Center) as UIPickupableObject;
            Selectable = true;

            var pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Select)) as UIFeature_Pressable;
            pressable.Clicked += OpenInventory;
            var clear = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Secondary)) as UIFeature_Pressable;
            clear.Clicked += () =>
            {
                if (!locked && HasItem)
                {
                    UnsetItem(true);
                }
            };

            tempRemovalList?.RegisterItemBox(this);
        }

        /// <summary>
        /// Items of this kind may go in the box several at a time.
        /// </summary>
        public void AddAllowMultipleFilter(FilterForItems filter)
        {
            allowMultipleFilters.Add(filter);
        }

        private void OpenInventory()
        {
            if (locked || Filter == null)
            {
                return;
            }
            SoundManager.Play(selectSound);
            UIRoot root = Manager.AddNewRoot();
            root.ClickOutsideAction = UIRoot.ClickOutsideActions.Close;
            new UIInventory(root, configuration, this, this, UIManagerBase.Instance.Game, false, Filter.Value, tempRemovalList, genericMode, title);
        }

        /// <summary>
        /// Puts the item in the box. updateDatabase takes its count from what the player holds;
        /// animate drops it in with a sound; lockItem keeps the player from changing it.
        /// </summary>
        public void SetItem(PickupableObject obj, bool updateDatabase = true, bool animate = false, bool lockItem = false)
        {
            SetItemAction(obj, updateDatabase, animate, lockItem, 1);
        }

        /// <summary>
        /// As SetItem, with how many to put in (kept to one for items not allowed several, and to
        /// what the player holds).
        /// </summary>
        public void SetItemAction(PickupableObject obj, bool updateDatabase, bool animate, bool lockItem, int count)
        {
            PickupableObject item = new PickupableObject(obj) { StarRating = obj.StarRating, Count = obj.Count };
            int owned = GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(item.UniqueID, item.StarRating);
            if (updateDatabase)
            {
                item.Count = owned;
            }
            quantity = AllowsMultiple(item) ? Math.Max(1, Math.Min(count, owned)) : 1;
            locked = lockItem;
            UIPickupableObject.PickupableObject = item;
            if (animate)
            {
                UIPickupableObject.AnimateIn(AnimationTypes.MoveLocalLinear, 1f, 1f);
                SoundManager.Play(selectSound);
            }
            OnNewItemSet?.Invoke();
        }

        private bool AllowsMultiple(PickupableObject item)
        {
            foreach (FilterForItems filter in allowMultipleFilters)
            {
                if (Component_Inventory.MatchesFilter(item, filter, false))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Empties the box; updateDatabase tells listeners the contents changed.
        /// </summary>
        public void UnsetItem(bool updateDatabase)
        {
            UIPickupableObject.PickupableObject = null;
            quantity = 0;
            locked = false;
            if (updateDatabase)
            {
                OnNewItemSet?.Invoke();
            }
        }

        /// <summary>
        /// The player's own item matching the one in the box, or null if they no longer have it.
        /// </summary>
        public PickupableObject PickupableFromInventory()
        {
            return HasItem ? UIPickupableObject.PickupableFromInventory() : null;
        }

        /// <summary>
        /// Plays the box's select sound after the given number of frames.
        /// </summary>
        public void PlaySoundInXFrames(int frames, float volume)
        {
            soundInFrames = Math.Max(0, frames);
            soundVolume = volume;
        }

        protected override void Update()
        {
            if (soundInFrames >= 0 && soundInFrames-- == 0)
            {
                SoundManager.Play(selectSound, soundVolume);
            }
        }
    }
}
