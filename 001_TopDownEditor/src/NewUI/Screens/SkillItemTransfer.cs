/*
 * Runs the panel where the player hands items to a skill's master. Open stores the slot and its
 * SkillRequiredItem markers, limits the 5-by-1 grid to the required item IDs, shows the root and
 * refreshes the counts. Clicking a grid item records the gift in save data, removes one from the
 * inventory and launches a one-item icon toward the matching marker. Update lands each icon,
 * refreshes the labels and, once every marker is satisfied, marks the skill complete and requests
 * a close. ReadyToCloseB reports Wait until flights end and 60 more calls pass, then CloseWindow
 * returns the borrowed banner and shows the skill stone.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI.Screens
{
    class SkillItemTransfer : UIElementBase
    {
        /// <summary>
        /// Passed to each marker's UpdateQuantityLabels as the related task.
        /// </summary>
        GameTask task;
        UI_ObjectGrid grid;
        /// <summary>
        /// Lent by the caller of Open; Update moves it onto this root on the first visible frame
        /// and CloseWindow hands it back to oldBannerParent.
        /// </summary>
        UIElementBase banner;
        UIElementBase oldBannerParent;
        SkillSlot skill;
		/// <summary>
		/// Built once on the first completion and reused as the "complete" placeholder in the info
		/// panel.
		/// </summary>
		PickupableObject dummyCompleteObject;
        SkillRequiredItem[] requiredItems;
        /// <summary>
        /// Each entry pairs an icon still in flight with the pitch offset for its landing sound.
        /// </summary>
        List<KeyValuePair<UIPickupableObject, float>> flyingItems;
        MiniCentralItemInfo info;
        /// <summary>
        /// False until Update has moved the banner for the current opening; CloseWindow resets it
        /// so the next opening moves it again.
        /// </summary>
        bool justOpened;
        bool skillComplete;
        /// <summary>
        /// Counts ReadyToCloseB calls made after completion, giving a 60-call delay before closing.
        /// </summary>
        int framesAfterComplete;
        int skillTreeId;
        bool canGift;


        /// <summary>
        /// The X offset of Skills.OFFSET lines this panel up with the skills screen. ClickAction
        /// and CloseWindow read requiredItems, skill and banner, which only Open sets.
        /// </summary>
        public SkillItemTransfer(UIElementBase parent, bool canGift, GameTask task) : base(parent, new Rectangle(Skills.OFFSET, 0, 0, 0), false)
        {
            this.canGift = canGift;
            this.task = task;

            UIElementBase centreEmpty = new UINineSlice(this, UINineSlice.Types.Inventory, new Rectangle(0, -24, 232, 96))
                .Align(Aligns.Center);
            Align(Aligns.Center);

            flyingItems = new List<KeyValuePair<UIPickupableObject, float>>(4);

            // ClickAction is the grid's press callback; Open later narrows the book-excluding
            // filter to the required item IDs.
            grid = new UI_ObjectGrid(centreEmpty, new Point(16, 32), new Point(5, 1), UIPickupableObject.Features.Pressable,
                ClickAction, FilterForItems.ANY_NOT_BOOK_NEWUI).Align(Aligns.TopLeft) as UI_ObjectGrid;

            info = new MiniCentralItemInfo(centreEmpty, new Point(0, 12), false).Align(Aligns.Center) as MiniCentralItemInfo;
            info.ObjectGrid = grid;

            // The pinned text either asks the player to gift or tells them to visit the master
            // first, depending on canGift.
            new ThreeSlice(centreEmpty, "UI/ThreeSlice", "diary_pinned", new Point(0, 16), centreEmpty.Offset.Width - 32,
                TextManager.Get(canGift ? "UI_Skills_GiftToMaster": "UI_Skills_VisitMasterToGift"), -2, false, false, TextStyleEnum.SkillText,
                true, true, new Color(64, 30, 57)).Align(Aligns.TopCenter);


            // Back only requests a root close; the root's OnClose event then runs CloseWindow.
            UI_ControlHint cancel = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Back", UIManagerBase.Actions.Back);
            cancel.Activated += Manager.RequestCloseRoot;
            Root.OnClose += CloseWindow;
        }

        /// <summary>
        /// Returns true only when this gift brings the saved count for that item up to the required
        /// amount; every refusal returns false. A grid item matches a marker by UniqueID and needs
        /// at least the marker's star rating.
        /// </summary>
        private bool ClickAction(UIPickupableObject obj, bool inRing)
        {
            if (!canGift)
            {
                // Nothing is given without gifting rights; the popup is filled with the current
                // skill tree's name.
                PopUpBoxPrefab.PopUpSimpleText("UI_Skills_VisitMaster", null, null, 0, UIRoot.ClickOutsideActions.CloseRoot, 180,
                    SkillTreeManager.SkillTreesLookup[skillTreeId].Name);
                return false;
            }

            // An empty stack has nothing to give.
            if (obj.PickupableObject.Count == 0)
            {
                return false;
            }
            foreach (var item in requiredItems)
            {
                if (item.Pickupable?.PickupableObject?.UniqueID == obj.PickupableObject.UniqueID)
                {
                    if (obj.PickupableObject.StarRating >= item.Pickupable.PickupableObject.StarRating)
                    {
                        if (GiveItemToMaster(obj.PickupableObject))
                        {
							int currentQty = GameStatePlayGame.saveData.PlayerData.NewSkillsData.GetItemCurrentQuantity(skill.SkillTreeId, skill.SkillId, obj.PickupableObject.UniqueID);
							int reqQty = GameStatePlayGame.saveData.PlayerData.NewSkillsData.GetItemRequiredQuantity(skill.SkillTreeId, skill.SkillId, obj.PickupableObject.UniqueID);
                            // The pitch rises with progress and is read after the gift: 1 of 4
                            // gives -0.4 + 0.25 × 0.4 = -0.3, and 4 of 4 gives 0.
                            float soundOffset = -0.4f + ((float)currentQty / reqQty) * 0.4f;

                            var root = UI_ObjectGrid.ItemRingRoot;
							// The flying icon holds a new one-count object built from the clicked
							// one, so the grid's stack is not used for the flight.
							var pickupable = new PickupableObject(obj.PickupableObject);
                            pickupable.Count = 1;
                            var flyingItem = new UIPickupableObject(root, pickupable, false)
							{
				                DrawStars = false, DrawQuantity = UIPickupableObject.NumberModes.None, LockColorToWhite = true
							};
                            // Starts at the clicked cell and heads for the marker, shifted by -2
                            // on both axes; Update watches GoingToTargetOffset to see when it
                            // lands.
                            flyingItem.Offset.Location = obj.Position.Location;
                            flyingItem.GoToOffset(item.Position.Location + new Point(-2), VectorMath.Move(VectorMath.AngleBetween(
								item.Position.Location.ToVector2(), obj.Position.Location.ToVector2()), 4f));
							flyingItems.Add(new KeyValuePair<UIPickupableObject, float>(flyingItem, soundOffset));

                            // Refreshes the grid counts now that one item has left the inventory.
                            grid.UpdateQuantities();

							SoundManager.PlaySound("Inventory-ItemFly", 1f);

                            if (HasGivenEnoughItems(obj.PickupableObject))
                            {
                                return true;
                            }
                            return false;
                        }
                        else
                        {
                            // The save data refused the gift, so only the quantity label shakes.
                            item.Quantity.Shake(1f, UIElementBase.ShakeModes.UpOnly);
                        }
                    }
                    else
                    {
                        // Right item but too low a star rating: both the marker and the clicked
                        // item shake.
                        item.Pickupable.Shake(1f);
                        obj.Shake(1f);
                    }
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs on the root's OnClose. After a completed skill it also locks the grid, shows the
        /// placeholder in the info panel, lets the banner take colour again and opens a new root
        /// holding a SkillStone for the slot.
        /// </summary>
        void CloseWindow()
        {
            banner.SetParent(oldBannerParent);
            Manager.RequestCloseRoot();
            justOpened = false;

            // Congrats popup
            if (skillComplete)
            {
                grid.Disabled = UIElementBase.DisabledValues.VisualsAndLocked;
                if (dummyCompleteObject == null)
                {
                    dummyCompleteObject = new PickupableObject();
                    dummyCompleteObject.Name = TextManager.Get("UI_CompleteAdjective");
                }
                info.SetItem(dummyCompleteObject);
                banner.LockColorToWhite = false;
                var root = Manager.AddNewRoot();
                new SkillStone(root, skill);
            }
        }

        /// <summary>
        /// Scratch list for Open to collect required item IDs; it is cleared right after the filter
        /// is set so each Open starts empty.
        /// </summary>
        static List<int> selectSkill_temp = new List<int>(5);

        /// <summary>
        /// Waits while any icon is still flying and, after completion, for 60 further calls, so the
        /// landing and completion effects play before the window shuts.
        /// </summary>
        protected override UIElementBase.CloseStates ReadyToCloseB()
        {
            if (flyingItems.Count > 0)
            {
                return UIElementBase.CloseStates.Wait;
            }
            else if (skillComplete && framesAfterComplete < 60)
            {
                framesAfterComplete++;
                return UIElementBase.CloseStates.Wait;
            }
            return UIElementBase.CloseStates.Ready;
        }

        protected override void Update()
        {
            // On the first frame the root is visible after Open, the banner moves onto this root,
            // ignoring its parent's position and drawn white.
            if (!justOpened && Root.Visible)
            {
                banner.IgnoreParentPosition = true;
                banner.LockColorToWhite = true;
                banner.SetParent(Root, false);
                justOpened = true;
            }

            bool anyDone = false;
            foreach (var flyingItem in flyingItems)
            {
				// Icons follow whichever root is current, so they stay drawn if another root opens
				// mid-flight.
				if (flyingItem.Key.Root != Manager.CurrentRoot) 
				{
					flyingItem.Key.SetParent(Manager.CurrentRoot);
				}
                if (!flyingItem.Key.GoingToTargetOffset)
                {
                    // It's done flying...
                    UpdateQuantityLabels(true, task);

                    // Shakes the marker the icon landed on.
                    BounceRequiredItem(flyingItem.Key.Position.Location);
                    anyDone = true;
                    flyingItem.Key.Destroy();

                    // The Value is the pitch offset worked out in ClickAction.
                    SoundManager.PlaySound("Inventory-ItemLand", 1f, flyingItem.Value);
                }
            }

            if (anyDone)
            {
                // Removal waits until after the loop because the list cannot change while being
                // enumerated.
                flyingItems.RemoveAll(f => !f.Key.GoingToTargetOffset);
            }
        }

        /// <summary>
        /// The inventory loses one item of that ID and star rating only if the save data accepted
        /// the gift.
        /// </summary>
        bool GiveItemToMaster(PickupableObject obj)
        {
			bool itemGiven = GameStatePlayGame.saveData.PlayerData.NewSkillsData.GiveItem(skill.SkillTreeId, skill.SkillId, obj.UniqueID);
            if (itemGiven)
            {
                GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(obj.UniqueID, obj.StarRating);
            }

            return itemGiven;
        }

        bool HasGivenEnoughItems(PickupableObject obj)
        {
			return GameStatePlayGame.saveData.PlayerData.NewSkillsData.HasGivenEnoughItems(skill.SkillTreeId, skill.SkillId, obj.UniqueID);
        }

        /// <summary>
        /// anyIncomplete stays true only if every marker reports satisfied or empty. With
        /// closeIfComplete set, that marks the skill complete, lets the save data test the unlock
        /// and requests a close.
        /// </summary>
        void UpdateQuantityLabels(bool closeIfComplete, GameTask task)
        {
            bool anyIncomplete = true;

            foreach (var req in requiredItems)
            {
                if (!req.UpdateQuantityLabels(null, task))
                {
                    anyIncomplete = false;
                }
            }

			if (closeIfComplete && anyIncomplete)
			{
				skillComplete = true;

                GameStatePlayGame.saveData.PlayerData.NewSkillsData.TestSkillUnlock(skillTreeId, skill.SkillId);

                Manager.RequestCloseRoot();
			}
        }

        void BounceRequiredItem(Point closestTo)
        {
            foreach (var req in requiredItems)
            {
                 // A 16-pixel radius means only the marker at the landing point shakes.
                 if (Vector2.Distance(req.Position.Location.ToVector2(), closestTo.ToVector2()) < 16f)
                {
                    req.Pickupable.Shake(1f, UIElementBase.ShakeModes.UpOnly);
                }
            }
        }

        /// <summary>
        /// The final UpdateQuantityLabels call means a skill whose markers are all satisfied
        /// already is completed and closed straight away.
        /// </summary>
        public void Open(SkillSlot skill, SkillRequiredItem[] requiredItems, UIElementBase banner, bool canGift)
        {
            this.requiredItems = requiredItems; // Careful here because this might be pointing at the skill slot's required items
            this.skill = skill;
            skillTreeId = skill.SkillTreeId;

            foreach (var reqItem in requiredItems)
            {
                // Markers without an item add nothing to the filter.
                if (reqItem.Pickupable.PickupableObject != null)
                {
                    selectSkill_temp.Add(reqItem.Pickupable.PickupableObject.UniqueID);
                }
            }
            grid.SetSpecificItemsFilter(selectSkill_temp, true, UI_ObjectGrid.StarFilters.All);
            selectSkill_temp.Clear();

            this.banner = banner;
            // Recorded before Update reparents the banner so CloseWindow can restore it.
            oldBannerParent = banner.Parent;
			// The element is reused across openings, so completion state starts fresh each time.
			skillComplete = false;
            framesAfterComplete = 0;

            grid.Disabled = UIElementBase.DisabledValues.None;
            UIManagerBase.Instance.AddRoot(Root, false);
            Root.AnimateRootDrop();
            Root.ClickOutsideAction = UIRoot.ClickOutsideActions.FlashAndDrop;
            UpdateQuantityLabels(true, task);
        }
    }
}
