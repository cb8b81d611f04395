/*
 * Draws a ten-slot keyboard hotbar along the bottom of the screen and keeps it in step with the
 * player's PC button mappings. A single instance is built lazily by Open on its own popup overlay
 * root. Each frame Update reads the active mapping, raises the selected slot and any slot being
 * dragged over, and bounces them when they change. TestDragItemOver must run before Update in a
 * frame for the drag highlight to show, because Update clears the drag index afterwards. Each
 * nested PCHotbarSlot pulls its item from the matching mapping and clears the mapping when the
 * item runs out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;

namespace TopDownEditor.NewUI.Overlays
{
    public class PCHotbar : UIElementBase
    {
        public const string SpriteGroup = "UI/PCHotbar";

        /// <summary>
        /// Shared instance and its overlay root; both are created together on the first Open and
        /// reused after that.
        /// </summary>
        private static PCHotbar hotbar;
        private static UIRoot root;
        private PCHotbarSlot[] slots;
        private UISprite[] bars;
        private ThreeSlice[] numberCircles;
        private UISprite selectedSprite;

        private int selected;
        /// <summary>
        /// Slot under a dragged item this frame, or -1; Update clears it every frame, so it lasts
        /// only as long as TestDragItemOver keeps setting it.
        /// </summary>
        private int dragItemover;
        private int lastDragItemover;
        /// <summary>
        /// Consecutive frames without the main inventory as the current root; used to hide the
        /// overlay after a short grace period.
        /// </summary>
        private int framesSinceInventory;

        public static PCHotbar Instance => hotbar;

        /// <summary>
        /// Builds the hotbar and its root on the first call only; every call re-adds the root to
        /// the overlay list and re-parents the hotbar to it.
        /// </summary>
        public static PCHotbar Open()
        {
            if (hotbar == null)
            {
                root = UIManagerBase.Instance.AddNewOverlayRoot(UIRoot.OverlayLayers.Popups);
                hotbar = new PCHotbar(root);
            }
            UIManagerBase.Instance.AddOverlayRoot(root);
            hotbar.SetParent(root, false);

            return hotbar;
        }

        /// <summary>
        /// Returns null when the active mapping index is negative or out of range.
        /// </summary>
        public PCHotbarSlot SelectedSlot()
        {
            if (selected >= 0 && selected < slots.Length)
            {
                return slots[selected];
            }
            return null;
        }

        /// <summary>
        /// Lays out ten slots 29 px apart starting at x = -130, so slot 0 sits at x = -130 and slot
        /// 9 at x = 131. All slots share y = 16.
        /// </summary>
        public PCHotbar(UIElementBase parent) : base(parent, false)
        {
            IgnoreParentPosition = true;
            IgnoreMouseover = true;
            slots = new PCHotbarSlot[10];
            numberCircles = new ThreeSlice[10];
            // Nine dividers, one between each pair of neighbouring slots.
            this.bars = new UISprite[9];
            Point start = new Point(-130, -16);

            for (int i = 0; i < 10; i++)
            {
                Point pos = start + new Point(i * 29, 32);
                slots[i] = new PCHotbarSlot(this, pos, i).Align(Aligns.BottomCenter) as PCHotbarSlot;

                if (i > 0)
                {
                    // The divider for slot i sits 13 px left of it, so bars[i - 1] lies between
                    // slots i - 1 and i.
                    this.bars[i - 1] = new UISprite(this, "UI/PCHotbar", "divider", pos + new Point(-13, -33)).Align(Aligns.BottomCenter) as UISprite;
                }
                pos.X += 29;
            }
            for (int i = 0; i < 10; i++)
            {
                Point pos = start + new Point(i * 29, 0);
                // Number circles sit on the row above the slots, 12 px right of each slot's left
                // edge, with a base width of 17 that the slot later widens.
                numberCircles[i] = new ThreeSlice(this, "UI/PCHotbar", "numbercircle", pos + new Point(12, 10), 17, null, 1, false, false, TextStyleEnum.TINY_WHITE, false, false).Align(Aligns.BottomCenter) as ThreeSlice;
                slots[i].NumberCircle = numberCircles[i];
            }
            this.selectedSprite = new UISprite(this, "UI/PCHotbar", "selection", Point.Zero) { Visible = false }.Align(Aligns.BottomCenter) as UISprite;

            Visible = false;
        }

        protected override void DisabledUpdate()
        {

        }

        /// <summary>
        /// Hit-tests the mouse against every slot, and a later match overwrites an earlier one. A
        /// slot counts when the mouse is no more than 8 px above its top and within [Left, Right).
        /// On drop, the item is mapped to that slot through GetOrCreateMapping.
        /// </summary>
        public void TestDragItemOver(PickupableObject item, bool dropped)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (MousePosition.Y > slots[i].Position.Y - 8 && MousePosition.X >= slots[i].Position.X)
                    if (MousePosition.X < slots[i].Position.Right)
                    {
                        dragItemover = i;
                    }
            }
            if (dragItemover >= 0 && dropped)
                GameStatePlayGame.player.buttonSlots.SetPCMapping(dragItemover, GameStatePlayGame.player.buttonSlots.GetOrCreateMapping(item));
        }

        protected override void Update()
        {
            if (GameStatePlayGame.player == null)
            {
                return;
            }

            SetVisible();

            // The overlay layer is hidden only after more than 5 frames without the main
            // inventory, which avoids flicker from a one-frame root change. Reopening the
            // inventory restores the Popups layer and resets the count.
            if (Manager.CurrentRoot == null || Manager.CurrentRoot.Tag != "MainInventory")
            {
                framesSinceInventory++;
                if (framesSinceInventory > 5)
                {
                    root.OverlayLayer = UIRoot.OverlayLayers.Hidden;
                }
            }
            else if (Manager.CurrentRoot.Tag == "MainInventory")
            {
                root.OverlayLayer = UIRoot.OverlayLayers.Popups;
                framesSinceInventory = 0;
            }

            int prevSelect = selected;
            selected = GameStatePlayGame.player.buttonSlots.Get_PC_Active_Mapping;

            // Offsets are reset to their originals every frame before raising, so the raises below
            // never add up across frames.
            foreach (PCHotbarSlot slot in slots)
            {
                slot.Offset.Y = slot.OriginalOffset.Y;
            }

            foreach (ThreeSlice circle in numberCircles)
            {
                circle.Offset.Y = circle.OriginalOffset.Y;
            }

            // The selected slot rises 12 px only when it holds an item. It bounces only on the
            // frame the selection changes.
            if (selected >= 0 && slots[selected].PickupableObject.PickupableObject != null)
            {
                PCHotbarSlot slot = slots[selected];

                if (selected >= 0)
                {
                    slot.Offset.Y = slot.OriginalOffset.Y - 12;
                    numberCircles[selected].Offset.Y -= 12;

                    if (selected != prevSelect)
                    {
                        Bounce(selected);
                    }
                }
            }
            // A dragged-over slot rises 8 px and bounces when the hovered slot differs from the
            // previous frame.
            if (dragItemover >= 0)
            {
                slots[dragItemover].Offset.Y -= 8;
                if (dragItemover != lastDragItemover)
                {
                    Bounce(dragItemover);
                }
            }
            lastDragItemover = dragItemover;
            dragItemover = -1;
        }

        /// <summary>
        /// The base condition is a conjunction of game, input-mode and player checks. Outside
        /// gamepad display mode, a Main root forces the hotbar visible. The later checks override
        /// both and hide it.
        /// </summary>
        private void SetVisible()
        {
            Visible = ButtonSlots.USE_PC_MAPPINGS && GameStatePlayGame.DrawUI && !GameStatePlayGame.GameScreenEntry && !UIManagerBase.GamepadDisplayMode && !MiniGame.Active && GameStatePlayGame.player != null && !GameStatePlayGame.player.IsPlayerMode(PlayerMode.NoPlayerControl) && GameStatePlayGame.player.ShouldHotbarDraw();

            if (!UIManagerBase.GamepadDisplayMode && Root.Type == UIRoot.Types.Main)
            {
                Visible = true;
            }
            if (UIManagerBase.Instance.CurrentRoot?.HideMainOverlay == true)
            {
                Visible = false;
            }
            if (MainOverlay.HiddenThisFrame)
            {
                this.Visible = false;
            }
        }

        /// <summary>
        /// Visibility is recomputed at draw time as well, so changes made after Update in the same
        /// frame take effect before drawing.
        /// </summary>
        protected override void DrawUnique(BaseGame game, Color color)
        {
            SetVisible();
        }

        /// <summary>
        /// Shakes the slot, its number circle and the dividers on each side at half strength.
        /// bars[i] lies right of slot i and bars[i - 1] lies left of it, so the edge slots 0 and 9
        /// skip the missing side.
        /// </summary>
        private void Bounce(int i)
        {
            PCHotbarSlot slot = slots[i];
            slot.Shake(1, ShakeModes.Sin);
            numberCircles[i].Shake(1, ShakeModes.Sin);
            if (i < 9)
            {
                bars[i].Shake(0.5f, ShakeModes.Sin);
            }
            if (i > 0)
            {
                bars[i - 1].Shake(0.5f, ShakeModes.Sin);
            }
        }

        /// <summary>
        /// One hotbar cell. Each frame it shows the item linked to PC mapping index, and its number
        /// circle swaps between the key label and the item count.
        /// </summary>
        public class PCHotbarSlot : UIElementBase
        {
            private UIFeature_Pressable pressable, pressableRemove;

            internal UIPickupableObject PickupableObject { get; private set; }
            internal ThreeSlice NumberCircle { get; set; }
            private Microsoft.Xna.Framework.Audio.SoundEffectInstance chargeInstance;

            private float numberCircleLerp;
            private float lastCharge;
            private bool fullyCharged;
            /// <summary>
            /// UniqueID of the item shown last frame, or -1 when empty; used to detect a change of
            /// item.
            /// </summary>
            private int lastPickupable;
            private int index;

            public PCHotbarSlot(UIElementBase parent, Point offset, int index) : base(parent, new Rectangle(offset, new Point(30, 64)), false)
            {
                this.index = index;

                // Slots 0 and 9 use end-cap circle sprites, and the rest use the middle sprite.
                UISprite circle = new UISprite(this, SpriteGroup, index switch
                {
                    9 => "circle_right",
                    0 => "circle_left",
                    _ => "circle_middle",
                }, Point.Zero);
                PickupableObject = new UIPickupableObject(circle, null, false)
                {
                    DrawQuantity = UIPickupableObject.NumberModes.None,
                    DrawStars = false,
                    ShowCooldown = true,
                }.Align(Aligns.MiddleCenter) as UIPickupableObject;

                pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Activate)) as UIFeature_Pressable;
                // Clicking a slot makes its mapping the active one.
                pressable.Clicked += Select;

                PickupableObject.TrackExperience = true;
            }

            private void Select()
            {
                GameStatePlayGame.player.buttonSlots.ActivatePCMapping(index);
            }

            protected override void Update()
            {
                if (GameStatePlayGame.player == null || GameStateGameModeEditor.IsInEditor)
                {
                    return;
                }

                bool pickupObjectChanged = PickupableObject.PickupableObject != null && PickupableObject.PickupableObject.UniqueID != lastPickupable;

                bool resetNumberCircle = true;
                // The item count shows while the circle is raised more than 8 px (selection raises
                // it 12) or the item just changed. Containers, arcane items and tools never show a
                // count.
                if ((NumberCircle.Offset.Y < NumberCircle.OriginalOffset.Y - 8 || pickupObjectChanged) && PickupableObject.PickupableObject != null && PickupableObject.PickupableObject.typeOfPickup != PickupType.CONTAINER && PickupableObject.PickupableObject.typeOfPickup != PickupType.FW_ARCANE && PickupableObject.PickupableObject.typeOfPickup != PickupType.TOOLS)
                {
                    // The lerp grows by 0.1 per frame, reaching 1 after 10 frames, and shrinks by
                    // 0.2, reaching 0 after 5.
                    numberCircleLerp = Math.Min(1, numberCircleLerp + 0.1f);
                    NumberCircle.SetText(StringCache.GetX(GameStatePlayGame.player.Inventory.GetItemIDCount(PickupableObject.PickupableObject.UniqueID)));
                    resetNumberCircle = false;
                }

                if (resetNumberCircle)
                {
                    numberCircleLerp = Math.Max(0, numberCircleLerp - 0.2f);
                    // Labels follow the keyboard digit row: slots 0 to 8 read "1" to "9" and slot
                    // 9 reads "0".
                    string t = index == 9 ? "0" : StringCache.Get(index + 1);
                    if (NumberCircle.RawText != t)
                    {
                        NumberCircle.SetText(t);
                    }
                }

                // At lerp 1 the circle widens from 17 to 27 px and shifts 11 px left to make room
                // for the count.
                NumberCircle.Offset.X = NumberCircle.OriginalOffset.X + (int)MathHelper.SmoothStep(0, -11, numberCircleLerp);
                NumberCircle.Offset.Width = (int)MathHelper.SmoothStep(17, 27, numberCircleLerp);

                SlotMappingRef mapping = GameStatePlayGame.player.buttonSlots.PC_Mappings[index];

                if (mapping.slotMapping == null)
                {
                    PickupableObject.PickupableObject = null;
                }
                else
                {
                    // Reassigns when either the UniqueID or the linked object reference differs
                    // from what is displayed.
                    if (mapping.slotMapping.LinkedItemReference?.UniqueID != PickupableObject.PickupableObject?.UniqueID || mapping.slotMapping.GetLinkedItem() != PickupableObject.PickupableObject)
                    {
                        PickupableObject.PickupableObject = mapping.slotMapping.GetLinkedItem();
                    }
                }

                // An item whose inventory count has dropped to 0 or below is cleared from the slot
                // and its mapping. Containers are exempt.
                if (PickupableObject.PickupableObject != null && PickupableObject.PickupableObject.typeOfPickup != PickupType.CONTAINER && GameStatePlayGame.player.Inventory.GetItemIDCount(PickupableObject.PickupableObject.UniqueID) <= 0)
                {
                    UnsetItem();
                }

                if (pickupObjectChanged)
                {
                    PickupableObject.Shake(1, ShakeModes.Sin);
                }

                lastPickupable = PickupableObject.PickupableObject == null ? -1 : PickupableObject.PickupableObject.UniqueID;

                // Hover nudges the slot down one pixel and pressing nudges it up one.
                if (pressable.State == UIFeature_Pressable.States.MouseOver)
                {
                    Offset.Y++;
                }
                else if (pressable.State == UIFeature_Pressable.States.Activate)
                {
                    Offset.Y--;
                }

                UpdateRemove();
            }

            /// <summary>
            /// Clears the mapping as well as the display, so the mapping sync on the next frame
            /// does not bring the item back.
            /// </summary>
            private void UnsetItem()
            {
                if (PickupableObject.PickupableObject != null)
                {
                    Shake(1, ShakeModes.Manual);

                    PickupableObject.PickupableObject = null;
                    GameStatePlayGame.player.buttonSlots.PC_Mappings[index].slotMapping = null;
                }
            }

            /// <summary>
            /// Right-clicking a filled slot removes its item, but only while the hotbar's root is
            /// the Main type.
            /// </summary>
            private void UpdateRemove()
            {
                if (PickupableObject.PickupableObject != null && Root.Type == UIRoot.Types.Main && MouseOver() && BaseGame.mouseInput.MouseRightButtonJustPressed)
                {
                    UnsetItem();
                }
            }
        }
    }
}
