/*
 * Builds a carousel of the player's inventory items of one kind and draws them along an arc, with
 * the entry in the centre slot as the current choice. The constructor fills Objects once from the
 * inventory and pads it to twelve entries with placeholders. It wires left/right input to step
 * selectedIndex and passes up/down to the owning GamepadItemSelect. Each Update eases animateIndex
 * toward selectedIndex and places thirteen neighbouring entries around wrappedIndex on the arc. It
 * also slides and fades the whole ring by lerp, which LerpIn and LerpOut steer.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI
{
    internal class ItemSelectRing : UIElementBase
    {
        public List<UIPickupableObject> Objects { get; private set; }
        public int Length { get { return Objects.Count; } }
        /// <summary>
        /// Returns the centre-slot entry, which can be a placeholder with UniqueID -1; it is null
        /// only when the inventory gave no entries at all.
        /// </summary>
        public PickupableObject PickupableObject { get { return Objects.Count > 0 ? Objects[wrappedIndex].PickupableObject : null; } }
        public string Name { get; private set; }

        /// <summary>
        /// Step count changed by Left/Right. Only negative values are folded back (in WrapIndex),
        /// so it can grow past Objects.Count.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// selectedIndex reduced modulo Objects.Count; the list index shown in the centre slot.
        /// </summary>
        private int wrappedIndex;
        private float animateIndex;
        /// <summary>
        /// Slide/fade position in [-1, 1]: 0 is fully shown and the ends are hidden. It moves 0.15
        /// per Update.
        /// </summary>
        private float lerp;
        private bool lerpDirection;
        TopDownEditor.NewUI.Overlays.GamepadItemSelect gamepadItemSelect;

        public enum Types
        {
            Tools,
            Containers,
            Throwables
        }

        public ItemSelectRing(UIElementBase parent, TopDownEditor.NewUI.Overlays.GamepadItemSelect gamepadItemSelect, Types type, string name) : base(parent, new Rectangle(0, 0, 28, 28), true)
        {
            this.gamepadItemSelect = gamepadItemSelect;
            Name = name;
            Objects = new List<UIPickupableObject>(64);

            switch (type)
            {
                case Types.Containers:

                    // Containers are added without the UniqueID duplicate check that the other two
                    // kinds use.
                    foreach (var c in GameStatePlayGame.player.Inventory.GetAllFakeContainers())
                    {
                        Objects.Add(new UIPickupableObject(null, c, false, false)
                        {
                            DrawQuantity = UIPickupableObject.NumberModes.None,
                        }.Align(Aligns.Center) as UIPickupableObject);
                    }
                    break;

                case Types.Throwables:

                    foreach (var t in GameStatePlayGame.player.Inventory.GetGroupedItemsForCategory(FilterForItems.ANY, -1))
                    {
                        // Grouped inventory can list the same UniqueID more than once; only the
                        // first one is kept.
                        if (ObjectAlreadyInList(t.UniqueID))
                        {
                            continue;
                        }

                        if (t.IsCarryable && GameStatePlayGame.player.buttonSlots.IsThrowable(t))
                        {
                            Objects.Add(new UIPickupableObject(null, t, false, false)
                            {
                                DrawQuantity = UIPickupableObject.NumberModes.None,
                            }.Align(Aligns.Center) as UIPickupableObject);
                        }
                    }
                    break;

                case Types.Tools:

                    foreach (var t in GameStatePlayGame.player.Inventory.GetGroupedItemsForCategory(FilterForItems.TOOLS_AND_EQUIPABLES, -1))
                    {
                        if (ObjectAlreadyInList(t.UniqueID))
                        {
                            continue;
                        }

                        Objects.Add(new UIPickupableObject(null, t, false, false)
                        {
                            DrawQuantity = UIPickupableObject.NumberModes.None,
                        }.Align(Aligns.Center) as UIPickupableObject);
                    }
                    break;
            }

            // Padding happens only when at least one real item exists, so an empty inventory
            // leaves Objects empty. Placeholders share UniqueID -1 and are added after the
            // duplicate checks.
            if (Objects.Count > 0)
            {
                while (Objects.Count < 12)
                {
                    var obj = new UIPickupableObject(null, new PickupableObject { UniqueID = -1, Name="Empty" }, false, false)
                    {
                        DrawQuantity = UIPickupableObject.NumberModes.None,
                    }.Align(Aligns.Center) as UIPickupableObject;
                    new UISprite(obj, "UI/Misc", "dot", new Point(0, -2)).Align(Aligns.Center);
                    Objects.Add(obj);
                }
            }
            CursorInflate = 4;

            // With InvertX, the left and right inputs swap, so the ring turns the other way.
            if (ConfigSetup.InvertX)
            {
                BlockScrolling(Directions.Left, Right, true);
                BlockScrolling(Directions.Right, Left, true);
            }
            else
            {
                BlockScrolling(Directions.Left, Left, true);
                BlockScrolling(Directions.Right, Right, true);
            }
            // Up and down never move this ring; they call the parent selector's scroll methods.
            BlockScrolling(Directions.Up, gamepadItemSelect.ScrollUp, true);
            BlockScrolling(Directions.Down, gamepadItemSelect.ScrollDown, true);
        }

        public bool ObjectAlreadyInList(int id)
        {
            foreach (var obj in Objects)
            {
                if (obj.PickupableObject.UniqueID == id)
                {
                    return true;
                }
            }
            return false;
        }

        protected override void Update()
        {
            // While selected, lerp heads back to 0. With lerpDirection true it is capped at 0 from
            // above; with false it is floored at 0 from below.
            if (IsSelfSelected)
            {
                if (lerpDirection)
                {
                    lerp = Math.Min(lerp + 0.15f, 0);
                }
                else
                {
                    lerp = Math.Max(lerp - 0.15f, 0);
                }
            }
            else
            {
                // While not selected, lerp travels toward 1 or -1 and stops there.
                if (lerpDirection)
                {
                    if (lerp > -1)
                    {
                        lerp = Math.Min(lerp + 0.15f, 1);
                    }
                }
                else
                {
                    if (lerp < 1)
                    {
                        lerp = Math.Max(lerp - 0.15f, -1);
                    }
                }
            }

            // Drawn only strictly inside (-1, 1), so a ring parked at either end is hidden.
            Visible = lerp > -1 && lerp < 1;

            // Shifts the ring up to 8 pixels from its original Y, and recomputes position only
            // when the rounded value changes.
            int newOffsetY = (int)(originalOffset.Y + lerp * 8);
            if (Offset.Y != newOffsetY)
            {
                Offset.Y = newOffsetY;
                UpdatePosition(true);
            }

            // Closes a third of the gap each frame and snaps once within 0.1. For example, a gap
            // of 1 goes 0.67, 0.44, 0.30, 0.20, 0.13, 0.09, then snaps.
            animateIndex += (selectedIndex - animateIndex) * 0.33f;

            if (Math.Abs(animateIndex - selectedIndex) < 0.1f)
            {
                animateIndex = selectedIndex;
            }

            // Arc radius is 104 at lerp 0, 80 at lerp 1 and 128 at lerp -1.
            int width = (int)(104 - lerp * 24);
            int height = 104;

            // Every entry is detached and hidden first, so only the slots placed below stay
            // attached to the ring.
            foreach (var obj in Objects)
            {
                obj.Visible = false;
                obj.SetParent(null, false);
            }

            if (Objects.Count > 0)
            {
                // Thirteen slots, i = 0..12, centred on wrappedIndex at i = 6. GetWrappedIndex
                // lets them reach around both ends of the list.
                for (int i = 0; i <= 12; ++i)
                {
                    int index = GetWrappedIndex(wrappedIndex - 6 + i);
                    var obj = Objects[index];
                    obj.Visible = true;
                    obj.SetParent(this, false);
                    // At rest, angle is i/12, running from 0 to 1; mid-turn, the
                    // selectedIndex-animateIndex gap shifts every slot by a fraction of a step.
                    // SmoothStep maps this to 0..π, and subtracting π gives -π..0, so the centre
                    // slot gets -π/2.
                    float angle = (i + selectedIndex - animateIndex) / 12f;
                    float dangle = MathHelper.SmoothStep(0, MathHelper.Pi, angle) - MathHelper.Pi;
                    var pos = MonoProtoFramework.VectorMath.Move(dangle, width);
                    obj.Offset.Location = pos.ToPoint() + new Point(0, height);

                    if (pos.Y < -16)
                    {
                        obj.Visible = false;
                        continue;
                    }

                    // Only the centre slot gets enlarged stars. Stars show only while the ring
                    // itself is selected.
                    if (i == 6)
                    {
                        obj.MaximiseStars();
                    }
                    else
                    {
                        obj.MinimizeStars(true);
                    }
                    obj.DrawStars = IsSelfSelected;
                    obj.Color = Color.White * (1 - Math.Abs(lerp));
                }
            }
        }

        void Left()
        {
            selectedIndex += 1;
            WrapIndex();

            MonoProtoFramework.SoundManager.Play("UI-Move");
        }

        void Right()
        {
            selectedIndex -= 1;
            WrapIndex();

            MonoProtoFramework.SoundManager.Play("UI-Move");
        }

        public void SetIndex(int index)
        {
            selectedIndex = index;
            WrapIndex();
            animateIndex = selectedIndex;
        }

        public void LerpOut(bool direction)
        {
            lerpDirection = direction;
        }

        /// <summary>
        /// Starts lerp at the end opposite its travel direction: -1 for true, 1 for false. A
        /// selected ring then slides to 0, e.g. from -1 through -0.85 ... -0.1 to 0 on the seventh
        /// Update.
        /// </summary>
        public void LerpIn(bool direction)
        {
            lerpDirection = direction;
            lerp = direction ? -1 : 1;
        }

        /// <summary>
        /// Negative steps shift both selectedIndex and animateIndex up by Objects.Count, which
        /// keeps their gap so the easing does not spin around. With 12 entries, Right from 0 gives
        /// -1, which becomes 11.
        /// </summary>
        void WrapIndex()
        {
            if (Objects.Count == 0)
            {
                return;
            }
            if (selectedIndex < 0)
            {
                selectedIndex += Objects.Count;
                animateIndex += Objects.Count;
            }
            wrappedIndex = selectedIndex % Objects.Count;
        }

        /// <summary>
        /// Non-negative modulo: with 12 entries, -3 % 12 is -3, corrected to 9. An empty list
        /// returns 0.
        /// </summary>
        int GetWrappedIndex(int index)
        {
            if (Objects.Count == 0)
            {
                return 0;
            }
            int value = index % Objects.Count;
            if (value < 0) value = Objects.Count + value;
            return value;
        }
    }
}
