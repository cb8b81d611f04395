/*
 * Pops a ring of five slots around an inventory item, one slot per star rating from 1 to 5, each
 * showing how many of that item are available at that rating. The constructor builds the slots and
 * their input wiring once. Open copies the chosen item into every slot, resets the animation and
 * counts, and installs the left and right click handlers. Update moves the slots outward along an
 * arc and enables their input once each is a quarter of the way out, while ReadyToCloseB runs the
 * animation backwards before reporting Closed. A click on a slot closes the ring when its handler
 * returns true, and a drag closes the ring and passes the object to the grid's drag.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Collections.Generic;

namespace TopDownEditor.NewUI.Inventory {

    class ItemRing : UIElementBase {

        public const string TAG = "ITEMRING";

        /// <summary>
        /// The item the ring was opened over; it is hidden while the ring is open and shown again
        /// once closing finishes.
        /// </summary>
        UIPickupableObject baseItem;

        UISprite[] circles;
        UIFeature_Pressable[] pressables;
        UIFeature_Pressable[] pressablesRight;
        UIPickupableObject[] pickupables;

        UIPickupableObject.ClickAction action;
        UIPickupableObject.ClickAction actionRight;

        UIElementBase centre;

        UI_ObjectGrid grid;

        /// <summary>
        /// When set, slot counts come from these stacks instead of the inventory or the grid.
        /// </summary>
        List<NewLarder.ItemStack> customContents;

        public ItemRing(UIElementBase parent) : base(parent, new Rectangle(0, 0, 0, 0)) {
            this.Root.Tag = TAG;

            this.circles = new UISprite[5];
            this.pickupables = new UIPickupableObject[5];
            this.pressables = new UIFeature_Pressable[5];
            this.pressablesRight = new UIFeature_Pressable[5];

            this.lerps = new float[5];

            // Selectable centre target; its two pressables below close the ring on Validate or
            // Cancel.
            centre = new UIEmpty(this, new Rectangle(0, 0, 24, 24)) { Selectable = true }.Align(Aligns.Centre);
            centre.BlockScrolling(Directions.RIGHT);
            centre.BlockScrolling(Directions.DOWN);
            centre.BlockScrolling(Directions.LEFT);
            centre.BlockScrolling(Directions.UP);

            centre.AddFeature(new UIFeature_Pressable(centre, UIManagerBase.Actions.Validate, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.OnPress, false, () => {
                // Presses are ignored until more than ten updates have run since Open reset
                // frames.
                if (frames > 10)
                    Manager.RequestCloseRoot();
            }));

            centre.AddFeature(new UIFeature_Pressable(centre, UIManagerBase.Actions.Cancel, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.OnPress, false, () => {
                if (frames > 10) {
                    Manager.RequestCloseRoot();
                }
            }));

            // Each circle gets two pressables, one for left clicks and one for right clicks, with
            // both bound to Validate.
            for (int i = 4; i >= 0; i--) {
                if (this.pickupables[i] != null) {
                    this.pickupables[i].Destroy();
                }

                this.circles[i] = new UISprite(this, "UI/Inventory", "slot_neutral").Align(Aligns.Centre) as UISprite;

                pressables[i] = circles[i].AddFeature(new UIFeature_Pressable(circles[i], UIManagerBase.Actions.Validate, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.OnPress, false, null, true)) as UIFeature_Pressable;
                pressablesRight[i] = circles[i].AddFeature(new UIFeature_Pressable(circles[i], UIManagerBase.Actions.Validate, null, UIFeature_Pressable.MouseClicks.Right, UIFeature_Pressable.ActiveModes.OnPress, false)) as UIFeature_Pressable;
                circles[i].Selectable = true;
                circles[i].BlockScrolling(Directions.RIGHT);
                circles[i].BlockScrolling(Directions.DOWN);
                circles[i].BlockScrolling(Directions.LEFT);
                circles[i].BlockScrolling(Directions.UP);
            }

            for (int i = 4; i >= 0; i--) {
                // The ID 0 and counts set here are placeholders that Open overwrites before the
                // ring is shown.
                this.pickupables[i] = new UIPickupableObject(this, new PickupableObject(0) { StarRating = i + 1, Count = GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(0, i + 1) }, false, true) { DrawStars = false }.Align(Aligns.Centre) as UIPickupableObject;

                //We only want to access this locally as we'll be destroying the ring.
                //As with all Actions this will get overwritten next time the item ring is used, so this is fairly safe.
                UIPickupableObject autoObj = pickupables[i];

                pressables[i].Clicked += () => {
                    if (Clicked(autoObj)) {
                        Manager.RequestCloseRoot();
                    }
                };

                pressables[i].BeginDrag += () => {
                    Dragged(autoObj);
                };

                pressablesRight[i].Clicked += () => {
                    if (RightClicked(autoObj)) {
                        Manager.RequestCloseRoot();
                    }
                };
            }
        }

        /// <summary>
        /// Per-slot animation progress, capped at 1; negative values delay a slot's start. Open
        /// sets i / -20, so slot 4 starts at -0.2 and, at +0.06 per update, first moves on the
        /// fourth update.
        /// </summary>
        private float[] lerps;

        private int frames;

        /// <summary>
        /// Set on the first close call so the close sound plays once; it also stops Update from
        /// advancing lerps.
        /// </summary>
        private bool closing;

        /// <summary>
        /// Called repeatedly while closing, and each call takes 0.1 off every lerp, with 0 as the
        /// floor. Only lerps[0] is checked because slot 0 starts highest, and all slots change at
        /// the same rate, so it never falls below another slot. From 1, it takes about ten calls to
        /// reach 0, and the next call shows baseItem again and returns Closed.
        /// </summary>
        protected override CloseStates ReadyToCloseB() {
            if (!closing) {
                closing = true;
                SoundManager.Play("UI_ItemRing_Close");
            }

            this.grid = null;

            if (lerps[0] > 0) {
                for (int i = 0; i < 5; i++) {
                    lerps[i] = System.Math.Max(lerps[i] - 0.1f, 0f);
                }
            } else {
                if (baseItem != null)
                    baseItem.Visible = true;
                return CloseStates.Closed;
            }

            return CloseStates.Closing;
        }

        /// <summary>
        /// Does nothing when item is null. The ring is centred on the item and every slot becomes a
        /// copy of it, each with its own rating.
        /// </summary>
        public void Open(UI_ObjectGrid grid, UIPickupableObject item, UIPickupableObject.ClickAction action, UIPickupableObject.ClickAction actionRight, List<KeyValuePair<int, int>> adjustedValues, InventoryTempRemovalList removalList, List<NewLarder.ItemStack> customContents = null) {
            if (item == null) return;

            this.customContents = customContents;

            this.grid = grid;

            item.Visible = false;
            closing = false;

            baseItem = item;
            frames = 0;

            this.Offset.Location = item.Position.Center;

            this.action = null;

            // ClickedShake runs first. Because a multicast delegate returns the result of its last
            // handler, the caller's action decides whether the ring closes; with a null action,
            // ClickedShake's true is the result.
            this.action += ClickedShake;
            this.action += action;

            this.actionRight = null;
            this.actionRight += ClickedShake;
            this.actionRight += actionRight;

            for (int i = 4; i >= 0; i--) {
                pickupables[i].DrawStars = false;
                pickupables[i].MinimizeStars(false);
                pickupables[i].PickupableObject.CreateFromExisting(item.PickupableObject);
                pickupables[i].PickupableObject.StarRating = i + 1; //Override the existing

                lerps[i] = i / -20f;

                // Input stays off until Update finds this slot's lerp past 0.25.
                pressables[i].Enabled = false;
                pressablesRight[i].Enabled = false;
            }

            UpdateAdjustedQuantities(adjustedValues, removalList);

            this.UpdatePosition(true);

            SoundManager.Play("UI_ItemRing_Open");
        }

        /// <summary>
        /// Each slot's base count comes from the first source that applies: custom stacks, then the
        /// empty-container count for containers, then the grid's count including additional stock,
        /// then the plain inventory. One is then subtracted per matching (ID, rating) adjustment
        /// and per matching unit in the removal list. Example: 4 held at two stars, one adjustment
        /// for that pair and a removal box holding 2 gives 4 - 1 - 2 = 1.
        /// </summary>
        public void UpdateAdjustedQuantities(List<KeyValuePair<int, int>> adjustedValues, InventoryTempRemovalList removalList) {
            for (int i = 4; i >= 0; i--) {
                int count = 0;
                if (customContents != null) {
                    foreach (var item in customContents) {
                        if (item.UniqueID == pickupables[0].PickupableObject.UniqueID) {
                            // Count is indexed by slot, so index i holds rating i + 1. Comparing
                            // against slot 0's ID is equivalent to comparing against this slot,
                            // because Open gives all five slots the same item.
                            count += item.Count[i];
                        }
                    }
                } else if (pickupables[i].PickupableObject.instancePickupType == PickupType.CONTAINER) {
                    count = GameStatePlayGame.player.Inventory.GetEmptyContainerCount(pickupables[i].PickupableObject.UniqueID, i + 1);
                } else if (grid != null) {
                    count = grid.GetInventoryCountIncAdditionalStock(pickupables[i].PickupableObject.UniqueID, i + 1);
                } else {
                    count = GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(pickupables[i].PickupableObject.UniqueID, i + 1);
                }

                foreach (var adjustment in adjustedValues) {
                    if (pickupables[i].PickupableObject.UniqueID == adjustment.Key && pickupables[i].PickupableObject.StarRating == adjustment.Value) {
                        count--;
                    }
                }

                if (removalList != null) {
                    foreach (var rem in removalList.PickupableObjects()) {
                        if (pickupables[i].PickupableObject.UniqueID == rem.UniqueID && pickupables[i].PickupableObject.StarRating == rem.StarRating) {
                            count--;
                        }
                    }
                }

                pickupables[i].PickupableObject.Count = count;
            }
        }

        private void Dragged(UIPickupableObject obj) {
            // Closing runs ReadyToCloseB at once, which clears this.grid.
            UI_ObjectGrid grid = this.grid;
            Manager.RequestCloseRoot();

            if (grid != null && grid.BeginDrag != null) {
                grid.BeginDrag(obj.PickupableObject);
            }
        }

        /// <summary>
        /// A true result closes the ring, and a missing action also closes it.
        /// </summary>
        private bool Clicked(UIPickupableObject obj) {
            //Shouldn't happen but just in case.
            if (action == null) {
                return true;
            }

            if (action(obj, true))
                return true;

            return false;
        }

        private bool RightClicked(UIPickupableObject obj) {
            //Shouldn't happen but just in case.
            if (actionRight == null) {
                return true;
            }

            if (actionRight(obj, true))
                return true;

            return false;
        }

        protected override void Update() {
            ThumbstickScroll();

            for (int i = 0; i < 5; i++) {
                if (!closing)
                    lerps[i] = System.Math.Min(lerps[i] + 0.06f, 1f);

                // Slot 0 sits at 7π/8, about 2.75 radians, and each slot after it adds about 0.99
                // radians, so slot 4 ends near 6.7 radians.
                float angle = MathHelper.Pi * 7 / 8f + MathHelper.Lerp(0, 2 * MathHelper.PiOver4 * 3.14f, i / 5f);

                // Back ease-out takes the radius from 0 to 42 with a brief overshoot. The Max
                // keeps slots whose lerp is still negative at the centre.
                float movementLerp = (float)PennerDoubleAnimation.BackEaseOut(System.Math.Max(0, lerps[i]), 0, 1 * 42, 1);
                var vec = VectorMath.Move(angle, movementLerp);

                this.circles[i].Offset.Location = vec.ToPoint();
                pickupables[i].Offset.Location = vec.ToPoint();

                // Stars appear only for ratings that have stock, once the slot is a quarter of the
                // way out.
                if (lerps[i] > 0.25f && pickupables[i].PickupableObject.Count > 0) {
                    pickupables[i].DrawStars = true;
                    pickupables[i].MaximiseStars();
                }

                if (lerps[i] > 0.25) {
                    pressables[i].Enabled = true;
                    pressablesRight[i].Enabled = true;
                }

                if (pressables[i].State == UIFeature_Pressable.States.StayPressed || pressablesRight[i].State == UIFeature_Pressable.States.StayPressed) {
                    // The one-unit press nudge does not build up, because the offset is reset from
                    // vec every update.
                    this.pickupables[i].Offset.Y += 1;
                    this.circles[i].SetSprite("UI/Inventory", "slot_press");
                } else if (pressables[i].State == UIFeature_Pressable.States.SelfOrChildSelected || pressablesRight[i].State == UIFeature_Pressable.States.SelfOrChildSelected) {
                    this.circles[i].SetSprite("UI/Inventory", "slot_hover");
                } else {
                    this.circles[i].SetSprite("UI/Inventory", "slot_neutral");
                }
            }
            frames++;
        }

        /// <summary>
        /// Acts only when the controller was last used and the stick is pushed past 0.5. Angles
        /// below π/32 pick slot 4 when above -π/2 and slot 0 otherwise, angles above π - π/32 pick
        /// slot 0, the band between 0.333π + π/16 and 0.666π - π/16 picks slot 2, and the rest
        /// splits at π/2 into slots 3 and 1.
        /// </summary>
        void ThumbstickScroll() {
            if (!BaseGame.LastUsedController) { return; }

            Vector2 vec = GameStatePlayGame.keybindings.PrimaryThumbstick();

            if (vec.Length() > 0.5f) {
                float r = VectorMath.AngleBetween(Vector2.Zero, vec);

                float breakpoint = (float)System.Math.PI / 16f;
                float border = (float)System.Math.PI / 32f;

                if (r < border) {
                    if (r > -System.Math.PI / 2) {
                        Root.Select(circles[4]);
                    } else {
                        Root.Select(circles[0]);
                    }
                } else if (r > (float)System.Math.PI - border) {
                    Root.Select(circles[0]);
                } else if (r < System.Math.PI * 0.666 - breakpoint && r > System.Math.PI * 0.333 + breakpoint) {
                    Root.Select(circles[2]);
                } else if (r < (float)System.Math.PI / 2) {
                    Root.Select(circles[3]);
                } else {
                    Root.Select(circles[1]);
                }
            }
        }

        /// <summary>
        /// Shakes a slot that holds zero of the item. Its true result counts only when no caller
        /// action follows it in the chain.
        /// </summary>
        private bool ClickedShake(UIPickupableObject pickupable, bool inRing) {
            if (pickupable.Quantity == 0) {
                pickupable.Shake(1f, ShakeModes.LinearXSideToSide);
            }

            return true;
        }
    }
}
