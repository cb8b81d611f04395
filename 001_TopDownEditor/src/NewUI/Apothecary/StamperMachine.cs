/*
 * Builds the crusher station: a pull handle, a stone that follows the handle, three shelf slots
 * plus one crusher slot, and the juice drops that carry crushed ingredient into the pipette. The
 * handle's animation frame gives a value from 0 to 1, and each frame the stone turns that value
 * into its height. Once the handle is pulled far enough it crushes the ingredient in the last
 * slot, which sets off juice drops. Each drop falls and, if a pipette is present, adds one unit of
 * that ingredient when it reaches the pipette's height band. Releasing the handle once the
 * ingredient is fully crushed destroys it and raises the pipette.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Apothecary
{
    /// <summary>
    /// Children are created in draw order: handle, back sprite, stone, then front sprite, so the
    /// stone sits between the crusher's back and front.
    /// </summary>
    public class StamperMachine : UIElementBase
    {
        private Apothecary apothecary;
        private PipetteHolder pipetteHolder;
        private PotionBoiler boiler;
        private UI_DropSlots ingredientSlots;
        private List<StamperJuice> juice;
        private Stamper stamper;
        private UIElementBase front;
        private List<PotionIngredient> ingredients;

        /// <summary>
        /// The crusher is always the last slot, index 3, which is the same index PotionIngredient
        /// uses when it moves itself into the crusher.
        /// </summary>
        private PotionIngredient CurrentIngredient { get { return ingredientSlots.GetSlotContents(ingredientSlots.SlotCount - 1) as PotionIngredient; } }

        public StamperMachine(UIElementBase parent, Point location, PipetteHolder pipetteHolder, PotionBoiler boiler, Apothecary apothecary)
            : base(parent, new Microsoft.Xna.Framework.Rectangle(location, Point.Zero), false)
        {
            int stamperOffset = 20;

            Handle handle = new Handle(this, new Point(138 + stamperOffset, -48), this, pipetteHolder);
            new UISprite(this, "UI_Apothecary", "crusher_back", new Point(96 + stamperOffset, -16));
            stamper = new Stamper(this, new Point(96 + stamperOffset, -16), this, handle);
            front = new UISprite(this, "UI_Apothecary", "crusher_front", new Point(96 + stamperOffset, -16));
            new UISprite(this, "UI_Apothecary", "shelf", new Point(-120, 84));

            this.pipetteHolder = pipetteHolder;
            this.boiler = boiler;
            this.apothecary = apothecary;

            // The first three slots form the shelf and the fourth is the crusher mouth; the order
            // matters because CurrentIngredient and PotionIngredient both refer to it by index.
            ingredientSlots = new UI_DropSlots(this)
                .AddSlot(new Point(-112, 64))
                .AddSlot(new Point(-68, 64))
                .AddSlot(new Point(-24, 64))
                .AddSlot(new Point(122, -32));

            ingredients = new List<PotionIngredient>(3);

            if (apothecary.GetLinkedShop() != null)
            {
                var alchmaterialstock = apothecary.GetLinkedShop().ShopData.CraftingMaterials;

                int idx = 0;
                foreach (var stock in alchmaterialstock)
                {
                    // One ingredient per crafting-material stock, each placed at the centre of the
                    // slot with the same index.
                    ingredients.Add(new PotionIngredient(this, ingredientSlots, this, stock.GetItem(), apothecary, ingredientSlots.slotList[idx].Offset.Center));
                    idx++;
                }
            }

            // The boiler is told how many ingredients were actually created, which is zero when
            // there is no linked shop.
            boiler.SetIngredientLimit(ingredients.Count);

            // Starting pool size for juice drops; AddJuice reuses finished drops before growing
            // the list.
            juice = new List<StamperJuice>(128);
        }

        private void AddTestStock(List<Stock> stock)
        {
            PickupableObject item;
            while (stock.Count < 3)
            {
                for (int i = 0; i < 3; i++)
                {
                    switch (i)
                    {
                        case 0: item = LootManager.FullItemLookup[LootManager.GetRandomPickupBasedOnType(PickupType.HERB)]; break;
                        case 1: item = LootManager.FullItemLookup[LootManager.GetRandomPickupBasedOnType(PickupType.MONSTER_DROP)]; break;
                        default: item = LootManager.FullItemLookup[LootManager.GetRandomPickupBasedOnType(PickupType.MATERIALS)]; break;
                    }
                    stock.Add(new Stock(item));
                }
            }
        }

        protected override void Update()
        {
            foreach (var j in juice)
            {
                j.Update();
            }

            foreach (var ingredient in ingredients)
            {
                // A held ingredient is moved to the top of the children so it draws over the other
                // ingredients and the machine sprites.
                if (ingredient.Draggable.State == UIFeature_Draggable.States.Grabbed)
                {
                    BringChildToTop(ingredient);
                }
            }

            // Crushed ingredients stop being tracked here; the handle is what destroys them and
            // frees their slot.
            ingredients.RemoveAll(i => i.Crushed);
        }

        public void DropIngredient()
        {
            // Putting the front sprite on top hides the falling ingredient behind the crusher's
            // front panel.
            BringChildToTop(front);
        }

        protected override void DrawUnique(BaseGame game, Color color)
        {
            foreach (var j in juice)
            {
                j.Draw(game, Scale);
            }
        }

        /// <summary>
        /// The crushing stone: its vertical offset follows the handle, it does the crushing, and it
        /// releases the juice.
        /// </summary>
        private class Stamper : UIElementBase
        {
            private Handle handle;
            private StamperMachine machine;
            private float juiceScale;

            /// <summary>
            /// offset and velocity hold the stone's spring state between frames.
            /// </summary>
            private float offset;
            private float velocity;

            public Stamper(UIElementBase parent, Point location, StamperMachine machine, Handle handle)
                : base(parent, new Microsoft.Xna.Framework.Rectangle(location, new Point(32, 64)), false)
            {
                this.handle = handle;
                this.machine = machine;
                new UISprite(this, "UI_Apothecary", "crusher_stone");
            }

            protected override void Update()
            {
                SetOffsetToHandle();
            }

            public void SetOffsetToHandle()
            {
                float oldoffset = offset;

                // Value runs from 0, handle up, to 1, fully pulled.
                float val = handle.Value;

                int mult = 80;

                // Only the last quarter of handle travel crushes: 0.75 maps to 0 and 1 maps to 1.
                float shouldbeinterval = (val - 0.75f) * 4;
                // With no ingredient in the crusher the lifted comparison with null is false, so
                // the stone just follows the spring.
                if (shouldbeinterval > machine.CurrentIngredient?.CrushedAmount)
                {
                    // Each frame of pulling past the ingredient's crushed amount removes another
                    // 0.0075 of it.
                    machine.CurrentIngredient.Crush(0.0075f);

                    juiceScale += 0.1f;

                    // Pins the stone to the ingredient's surface: at 0.4 crushed, val is 0.85 and
                    // the offset is 68 of 80.
                    val = 0.75f + machine.CurrentIngredient.CrushedAmount * 0.25f;
                    offset = (int)(val * mult);
                    velocity = 0;
                }
                else
                {
                    juiceScale -= 0.1f;

                    // Feeding 0.5 to 1 into SmoothStep gives a 0 to 1 height, eased toward the
                    // bottom of the pull.
                    val = MathHelper.SmoothStep(-1, 1, (0.5f + (val * 0.5f)));
                    offset = VectorMath.VelocityMove(offset, (int)(val * mult), ref velocity, 0.75f, float.MaxValue, 1);
                }

                // The stone is drawn 96 units above its base and moves down by the offset, from 0
                // to 80.
                Offset.Y = -96 + (int)offset;
                UpdatePosition();

                // Juice size ramps up by 0.1 per crushing frame and fades by 0.1 per idle frame,
                // so it reaches full size after 10 frames.
                juiceScale = MathHelper.Clamp(juiceScale, 0, 1);

                if (juiceScale > 0)
                {
                    // While the scale is above zero one drop is emitted every frame from a fixed
                    // point under the stone.
                    StamperJuice.AddJuice(machine.juice, (Position.Location + new Point(21, 72)).ToVector2(), juiceScale, machine);
                }
            }
        }

        /// <summary>
        /// The lever the player pulls down; its sprite frame is the single value the stone reads.
        /// </summary>
        private class Handle : UIElementBase
        {
            private const int MouseLockPos = 200;

            private const float PullDownOffset = -32;
            /// <summary>
            /// Largest drag distance allowed: 48, i.e. 6 slices of 8.
            /// </summary>
            private const float MaxPullDown = 6 * 8;
            private const int spriteSlices = 6;

            private int frameCount;
            private int baseY;
            private int framesSinceNotchSound;
            private int failedClicks;

            private float pullDown;

            private UIFeature_Draggable draggable;
            private PipetteHolder pipetteHolder;
            private StamperMachine machine;
            private UISprite sprite;

            /// <summary>
            /// There are six frames, so the value steps 0, 0.2, 0.4 up to 1.
            /// </summary>
            public float Value { get { return sprite.Sprite.Animation.CurrentFrame / (spriteSlices - 1f); } }

            public Handle(UIElementBase parent, Point location, StamperMachine machine, PipetteHolder pipetteHolder)
                : base(parent, new Microsoft.Xna.Framework.Rectangle(location, new Point(32, 96)), false)
            {
                // The draggable moves only vertically, from 0 down to MaxPullDown; Update narrows
                // MaxY to 0 whenever the handle must not move.
                draggable = AddFeature(new UIFeature_Draggable(this, 0, 0, 0, (int)MaxPullDown, true, true)) as UIFeature_Draggable;
                draggable.StateChanged += StateChanged;
                this.machine = machine;
                this.pipetteHolder = pipetteHolder;
                sprite = new UISprite(this, new Point(0, 16));
                sprite.SetAnimation("apothecary_crusher", false, null);
                sprite.TutorialFlash = true;
            }

            private void StateChanged()
            {
                if (draggable.State == UIFeature_Draggable.States.Grabbed)
                {
                    // Each grab counts as a failed click until a grab happens with the boiler
                    // working and a pipette in place.
                    failedClicks++;

                    SoundManager.PlaySound("ApothecaryStamper-Start");

                    // The boiler is checked first, so with both problems present only the cauldron
                    // shakes.
                    if (machine.boiler.RequireFixing())
                    {
                        machine.boiler.ShakeCauldron();
                        // From the fifth blocked grab on, each grab opens the help popup until a
                        // valid grab resets the count.
                        if (failedClicks >= 5)
                        {
                            PopUpBoxPrefab.PopUpSimpleText("UI_Apothecary_PotionHelp", null, null, 0, UIRoot.ClickOutsideActions.Close, 180);
                            return;
                        }
                    }
                    else if (pipetteHolder.CurrentPipette == null)
                    {
                        pipetteHolder.PipetteToDrag?.Shake();
                        if (failedClicks >= 5)
                        {
                            PopUpBoxPrefab.PopUpSimpleText("UI_Apothecary_PipetteHelp", null, null, 0, UIRoot.ClickOutsideActions.Close, 180);
                            return;
                        }
                    }
                    else
                    {
                        failedClicks = 0;
                    }
                }
            }

            public override void InitAfterHierachyCreated()
            {
                baseY = Position.Y;
            }

            protected override void Update()
            {
                framesSinceNotchSound++;

                if (pipetteHolder.CurrentPipette != null && !machine.boiler.RequireFixing())
                {
                    // The handle can be pulled only when the crusher is empty or its ingredient
                    // has finished falling.
                    if (machine.CurrentIngredient == null || machine.CurrentIngredient?.Freefall == false)
                    {
                        draggable.MaxY = (int)MaxPullDown;
                    }
                    else
                    {
                        draggable.MaxY = 0;
                    }
                }
                else
                {
                    draggable.MaxY = 0;
                }

                if (draggable.State == UIFeature_Draggable.States.Grabbed)
                {
                    frameCount++;
                    // While held, the handle follows the drag, clamped to the draggable's current
                    // limits.
                    pullDown = draggable.DraggedOffset.Y;
                    pullDown = MathHelper.Clamp(pullDown, draggable.Top, draggable.Bottom);
                }
                else if (BaseGame.LastUsedController && GameStatePlayGame.keybindings.MappingAnalogue(MappingLookup.UI_SECONDARYTAB_PREV) > BaseGame.MINIMUM_TRIGGER_SENSITIVITY)
                {
                    // A controller trigger moves pullDown 25% of the way toward a target set by
                    // how far the trigger is pressed.
                    pullDown += ((draggable.Top + (GameStatePlayGame.keybindings.MappingAnalogue(MappingLookup.UI_SECONDARYTAB_PREV) * (draggable.Bottom - draggable.Top))) - pullDown) * 0.25f;
                }
                else
                {
                    // Released, the handle springs back 1.5 units per frame.
                    pullDown -= 1.5f;
                    pullDown = MathHelper.Clamp(pullDown, draggable.Top, draggable.Bottom);
                    frameCount = 0;

                    if (machine.pipetteHolder.CurrentPipette != null
                        && machine.pipetteHolder.CurrentPipette.State != Pipette.States.Rise)
                    {
                        // This overrides the earlier limit while the handle is not held: a pipette
                        // that is not rising allows full travel, otherwise the limit is at least
                        // 64.
                        draggable.MaxY = (int)MaxPullDown;
                    }
                    else
                    {
                        draggable.MaxY = Math.Max(64, draggable.DraggedOffset.Y);
                    }

                    // A fully crushed ingredient is cleared only once the handle is let go, and
                    // the pipette is raised so its contents can be used.
                    if (machine.CurrentIngredient?.Crushed == true)
                    {
                        machine.CurrentIngredient.Destroy();
                        machine.ingredientSlots.Release(machine.CurrentIngredient);
                        machine.pipetteHolder.RaisePipette();
                    }
                }

                // Every 9 units of pullDown is one frame, truncated: -48 gives frame 0 and -3
                // gives frame 5.
                int frame = (int)((pullDown + MaxPullDown) / 9f);
                if (sprite.Sprite.Animation.CurrentFrame != frame)
                {
                    // The notch sound plays at most once every four frames, and never in the first
                    // 30 frames.
                    if (framesSinceNotchSound > 3 && Root.Frames > 30)
                    {
                        SoundManager.PlaySound("ApothecaryStamper-Notch", 1, 0, true);
                        framesSinceNotchSound = 0;
                    }

                    sprite.Sprite.SetAnimationFrame(frame);
                }
            }
        }

        /// <summary>
        /// A single falling juice drop; finished drops stay in the list and AddJuice recycles them.
        /// </summary>
        public class StamperJuice
        {
            public Vector2 Position { get; private set; }

            private StamperMachine stamper;
            private Color lastKnownColor;
            private bool finished;
            private float size;

            /// <summary>
            /// Reuses the first finished drop; a new one is added only when every drop in the list
            /// is still live.
            /// </summary>
            public static void AddJuice(List<StamperJuice> toList, Vector2 position, float size, StamperMachine stamper)
            {
                foreach (var m in toList)
                {
                    if (m.finished)
                    {
                        m.finished = false;
                        m.Position = position;
                        m.size = size;
                        return;
                    }
                }

                toList.Add(new StamperJuice(position, size, stamper));
            }

            private StamperJuice(Vector2 pos, float size, StamperMachine stamper)
            {
                Position = pos;
                this.size = size;
                this.stamper = stamper;
            }

            public void Update()
            {
                if (finished)
                {
                    return;
                }

                // A drop falls 8 units per frame, less than the 20-unit catch band, so a drop that
                // starts above the band lands in it on some frame.
                Position += new Vector2(0, 8f);

                if (stamper.pipetteHolder.CurrentPipette != null)
                {
                    // Only drops landing in this band feed the pipette, one unit of whatever is in
                    // the crusher at that moment.
                    if (Position.Y >= 290 && Position.Y < 310)
                    {
                        if (stamper.CurrentIngredient != null)
                        {
                            stamper.pipetteHolder.CurrentPipette.Add(1, stamper.CurrentIngredient);
                        }

                        finished = true;
                    }
                }
                else if (Position.Y >= 320)
                {
                    // Without a pipette, drops stop a little lower, at 320.
                    finished = true;
                }

                // Drops are always stopped past 360 so none fall forever.
                if (Position.Y > 360)
                {
                    finished = true;
                }
            }

            public void Draw(BaseGame game, Point scale)
            {
                if (finished)
                {
                    return;
                }

                // The last colour seen is kept, so drops still falling after the ingredient is
                // gone keep its tint.
                if (stamper.CurrentIngredient != null)
                {
                    lastKnownColor = stamper.CurrentIngredient.RGBColor;
                }

                // The drop is 3 times its size wide and 8 high. Both coordinates are shifted back
                // by half the width, then everything is multiplied by the element's scale.
                var m = 3 * size;
                game.DrawColoredRectangle(new Rectangle(((Position + new Vector2(m * -.5f)) * scale.ToVector2()).ToPoint(), (new Vector2(m, 8) * scale.ToVector2()).ToPoint()), lastKnownColor);
            }
        }
    }
}
