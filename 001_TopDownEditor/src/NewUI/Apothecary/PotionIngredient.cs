/*
 * Drives one ingredient on the apothecary table: it sits in a shelf slot, can be dragged or tapped
 * into the stamper slot, falls into the crusher, and is worn down by repeated Crush calls. The
 * drop-slot set and the draggable and auto-move features share the element's position: a grab
 * takes it out of its slot, a release puts it back into one, and the auto-move feature glides it
 * to that slot's offset. Once in slot 3 it goes through a wait, fall and land sequence in Update,
 * then starts looping crush and pour sounds. Crush calls keep those sounds up and Update fades
 * them between calls.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Apothecary
{
    public class PotionIngredient : UIElementBase
    {
        /// <summary>
        /// None is the value with no entry in PotionColorToColor, so it is drawn through that
        /// method's default branch.
        /// </summary>
        public enum PotionColors
        {
            Red, Purple, Blue, Green, Yellow, Orange, Black, White, None,
        }

        /// <summary>
        /// Picked once at construction from 1 to 3, because Next(3) yields 0, 1 or 2.
        /// </summary>
        public int ColorIntensity { get; private set; }
        public int TemperatureOffset { get; private set; }

        /// <summary>
        /// Rises from 0 toward 1 as Crush lowers remaining, and can exceed 1 when the last Crush
        /// overshoots.
        /// </summary>
        public float CrushedAmount { get { return 1 - remaining; } }
        /// <summary>
        /// True once remaining is zero or below; StamperMachine drops crushed ingredients from its
        /// list and its handle destroys them.
        /// </summary>
        public bool Crushed { get { return remaining <= 0; } }

        public UIFeature_Draggable Draggable { get; private set; }
        public bool Freefall { get; private set; }
        public PotionColors PotionColor { get; private set; }
        public Color RGBColor { get { return PotionColorToColor(PotionColor); } }

        private int height;
        private float remaining;
        /// <summary>
        /// Set by Crush and cleared at the end of every Update, so it only covers the Update that
        /// follows the Crush call.
        /// </summary>
        private bool justCrushed;
        private UI_DropSlots dropSlots;
        private UIFeature_AutoGoTo autoGoTo;
        private StamperMachine stamper;
        private UIPickupableObject uiItem;
        private Microsoft.Xna.Framework.Audio.SoundEffectInstance crushLoop;
        private Microsoft.Xna.Framework.Audio.SoundEffectInstance pourLoop;
        private Vector2 freefallVelocity;
        private Vector2 freefallOffset;
        private PickupableObject item;
        private Apothecary apothecary;

        public PotionIngredient(UIElementBase parent, UI_DropSlots dropSlots, StamperMachine stamper, PickupableObject item, Apothecary apothecary, Point offset)
            : base(parent, new Microsoft.Xna.Framework.Rectangle(offset, new Point(32, 32)), false)
        {
            this.dropSlots = dropSlots;
            this.stamper = stamper;
            this.item = item;
            this.apothecary = apothecary;

            // The auto-move target starts at the construction offset; InitAfterHierachyCreated
            // replaces it with the assigned slot position.
            autoGoTo = AddFeature(new UIFeature_AutoGoTo(this, 0.2f)) as UIFeature_AutoGoTo;
            autoGoTo.TargetOffset = Offset.Location.ToVector2();
            autoGoTo.OnArriveAtTarget += Land;
            Draggable = AddFeature(new UIFeature_Draggable(this, -100000, 200, -100000, 96, true, false)) as UIFeature_Draggable;
            Draggable.Grabbed += Grab;
            Draggable.Released += Release;
            // remaining counts down from 1, the whole ingredient, to 0, fully crushed.
            remaining = 1;
            height = 32;

            PotionColor = GetItemColor(item);
            ColorIntensity = 1 + BaseGame.randgenerator.Next(3);
            TemperatureOffset = ItemPropertyManager.GetTemperatureChange(item.UniqueID);

            // Child sprite of the held item, centred in the 32 by 32 box, with quantity and star
            // drawing turned off.
            uiItem = new UIPickupableObject(this, item, false, false) { DrawQuantity = UIPickupableObject.NumberModes.None, DrawStars = false, MotionBlur = true }.Align(Aligns.MiddleMiddle) as UIPickupableObject;

            // Closing the UI stops both looping sounds, which would otherwise keep playing.
            OnClose += StopSound;
        }

        public override void InitAfterHierachyCreated()
        {
            // Place is assumed to find a free slot here; .Value throws if it returns null.
            Offset.Location = dropSlots.Place(this).Value;
            // Without this the auto-move feature would pull the element back to its construction
            // offset.
            autoGoTo.TargetOffset = Offset.Location.ToVector2();
        }

        /// <summary>
        /// Maps each named colour to a fixed RGB tint used for the juice and the potion; None and
        /// any other value fall through to Color.Red.
        /// </summary>
        public static Color PotionColorToColor(PotionColors poco)
        {
            switch (poco)
            {
                case PotionColors.Black: return new Color(30, 30, 30);
                case PotionColors.Blue: return new Color(29, 85, 148);
                case PotionColors.Green: return new Color(74, 111, 34);
                case PotionColors.Yellow: return new Color(239, 162, 0);
                case PotionColors.Orange: return new Color(191, 77, 0);
                case PotionColors.Purple: return new Color(106, 49, 121);
                case PotionColors.Red: return new Color(169, 24, 24);
                case PotionColors.White: return new Color(251, 255, 255);
                default: return Color.Red;
            }
        }

        /// <param name="amount">1 is all of it in a single frame.</param>
        public void Crush(float amount)
        {
            // With the stamper's step of 0.0075, about 134 calls take remaining from 1 to 0.
            remaining -= amount;

            // crushLoop only exists after the ingredient has landed in the crusher, so crushing
            // before that makes no sound.
            if (crushLoop != null)
            {
                crushLoop.Volume = MathHelper.Min(1, crushLoop.Volume + 0.05f);

                // The pour sound only starts to rise once the crush sound passes 0.3, which takes
                // about six consecutive Crush calls from silence.
                if (crushLoop.Volume > 0.3)
                {
                    pourLoop.Volume = MathHelper.Min(1, pourLoop.Volume + 0.02f);
                }
            }

            // Update reads this flag to skip its crush-sound fade for this frame.
            justCrushed = true;
        }

        public static void GetAllItemColors()
        {
            var redone = new System.Collections.Generic.
                Dictionary<PotionColors, int>(8);

            foreach (var potion in Enum.GetValues(typeof(PotionColors)).Cast<PotionColors>())
            {
                redone.Add(potion, 0);
            }

            foreach (var item in LootManager.FullItemLookup)
            {
                var newbie = GetItemColor(item.Value);
                redone[newbie]++;
            }
        }

        /// <summary>
        /// Colour comes from the item property table by unique ID, not from the item's sprite.
        /// </summary>
        public static PotionColors GetItemColor(PickupableObject item)
        {
            return ItemPropertyManager.GetPotionColour(item.UniqueID);
        }

        private static PotionColors ColorToHue(Color color)
        {
            if (color.A == 0)
            {
                return PotionColors.None;
            }
            else if (color.R / 64 == color.G / 64 && color.G / 64 == color.B / 64)
            {
                if (color.R < 128)
                {
                    return PotionColors.Black;
                }
                else
                {
                    return PotionColors.White;
                }
            }
            else
            {
                float R = color.R / 255f;
                float G = color.G / 255f;
                float B = color.B / 255f;

                float min;
                float max;
                float delta;

                float hue = 0.0f;

                max = R;
                min = R;

                if (G > max) { max = G; }
                if (B > max) { max = B; }

                if (G < min) { min = G; }
                if (B < min) { min = B; }

                delta = max - min;
                if (R == max)
                {
                    hue = (G - B) / delta;
                }
                else if (G == max)
                {
                    hue = 2 + (B - R) / delta;
                }
                else if (B == max)
                {
                    hue = 4 + (R - G) / delta;
                }

                hue *= 60;
                if (hue < 0.0f)
                {
                    hue += 360;
                }

                if (hue < 12)
                {
                    return PotionColors.Red;
                }
                else if (hue < 40)
                {
                    return PotionColors.Orange;
                }
                else if (hue < 62)
                {
                    return PotionColors.Yellow;
                }
                else if (hue < 164)
                {
                    return PotionColors.Green;
                }
                else if (hue < 260)
                {
                    return PotionColors.Blue;
                }
                else if (hue < 330)
                {
                    return PotionColors.Purple;
                }
                else return PotionColors.Red;
            }
        }

        private void Grab()
        {
            // Frees the slot at once so other ingredients can be placed there while this one is
            // held.
            dropSlots.Release(this);

            // Turning off auto-move stops it pulling the element away from the cursor during the
            // drag.
            autoGoTo.Enabled = false;
            Freefall = false;
            freefallVelocity.Y = 0;
        }

        private void Release()
        {
            // Place picks a slot for the current position; null means none could be found and the
            // element stays where it was dropped.
            Point? dropSlot = dropSlots.Place(this);

            autoGoTo.Enabled = true;
            if (dropSlot != null)
            {
                autoGoTo.TargetOffset = dropSlot.Value.ToVector2();

                // Slot 3 is the crusher, so a drop there locks the ingredient, starts its fall in
                // Update and switches the apothecary to stamper mode.
                if(dropSlots.GetSlotFor(this) == 3)
                {
                    Draggable.Enabled = false;
                    Freefall = true;
                    apothecary.SetMode(Apothecary.Modes.PotionStamper);
                    return;
                }
            }

            Freefall = false;

            // A drag of fewer than 10 frames counts as a click, and a click sends the ingredient
            // straight to the crusher.
            if (Draggable.DraggedFrames < 10)
            {
                ForceIntoStamper();
            }
        }

        private void ForceIntoStamper()
        {
            // Asks for slot 3 explicitly; the later GetSlotFor check decides whether it actually
            // went there.
            Point? dropSlot = dropSlots.Place(this, 3);
            if (dropSlot != null)
            {
                autoGoTo.Enabled = true;
                autoGoTo.TargetOffset = dropSlot.Value.ToVector2();

                if (dropSlots.GetSlotFor(this) == 3)
                {
                    Draggable.Enabled = false;
                    Freefall = true;
                    apothecary.SetMode(Apothecary.Modes.PotionStamper);
                }
                else
                {
                    Freefall = false;
                }
            }
            else
            {
                Freefall = false;
            }
        }

        protected override void Update()
        {
            // The item flashes while the tutorial is active.
            uiItem.Flashing = Manager.TutorialActive;

            if (Freefall)
            {
                // Zero velocity is the waiting phase: nothing falls until the auto-move feature
                // has brought the element within 1 unit of the crusher slot.
                if (freefallVelocity.Y == 0)
                {
                    if (autoGoTo.DistanceFromTarget < 1)
                    {
                        freefallVelocity.Y = 0.1f;
                        // Tells the machine the fall has started so it can draw its front sprite
                        // over this ingredient.
                        stamper.DropIngredient();
                    }
                }
                else
                {
                    freefallOffset += freefallVelocity;
                    // Speed grows by 0.1 each frame, 0.2 then 0.3 then 0.4, so the target drops
                    // faster and faster until it reaches Y 32.
                    freefallVelocity.Y += 0.1f;

                    autoGoTo.TargetOffset.Y += freefallVelocity.Y;

                    if (autoGoTo.TargetOffset.Y >= 32)
                    {
                        Freefall = false;
                        // The target is pinned at exactly 32 so an overshoot does not leave the
                        // ingredient below the crusher floor.
                        autoGoTo.TargetOffset.Y = 32;
                        PlayLandingSound();
                        // Meat gets a different crush loop from all other pickup types; both loops
                        // start silent and Crush raises them.
                        if (item.instancePickupType == PickupType.MONSTER_DROP)
                        {
                            crushLoop = SoundManager.PlayLoopingSound("ApothecaryStamper-Meat-Crush", 0);
                        }
                        else
                        {
                            crushLoop = SoundManager.PlayLoopingSound("ApothecaryStamper-Plant-Crush", 0);
                        }
                        pourLoop = SoundManager.PlayLoopingSound("ApothecaryVialPour", 0);
                    }
                }
            }
            else
            {
                if (Draggable.State != UIFeature_Draggable.States.Grabbed)
                {
                    // When the ingredient is not held, the Right action sends it to the crusher,
                    // but only in ingredient mode.
                    if (apothecary.Mode == Apothecary.Modes.PotionIngredient && Root.ActionDownOnly(UIManagerBase.Actions.Right))
                    {
                        ForceIntoStamper();
                    }
                }

                freefallOffset = Offset.Location.ToVector2();
                // Resetting velocity to zero makes the next fall start in the waiting phase again.
                freefallVelocity = Vector2.Zero;
            }

            if (crushLoop != null)
            {
                if (!justCrushed)
                {
                    // Between Crush calls the crush loop fades by 0.05 per frame, the same step
                    // Crush uses to raise it.
                    crushLoop.Volume = MathHelper.Max(0, crushLoop.Volume - 0.05f);
                }

                // The pour sound fades only after the crush sound has gone silent, so pouring
                // trails off after crushing stops.
                if (crushLoop.Volume == 0)
                {
                    pourLoop.Volume = MathHelper.Max(0, pourLoop.Volume - 0.05f);
                }

                // Pitch tracks progress: untouched gives -1, half crushed gives -0.5, fully
                // crushed gives 0.
                pourLoop.Pitch = MathHelper.Clamp((-1 + CrushedAmount), -1, 0);
            }

            // Cleared every frame, so the sound keeps up only while Crush keeps being called.
            justCrushed = false;
        }

        public void StopSound()
        {
            crushLoop?.Stop();
            pourLoop?.Stop();
        }

        protected override void OnDestroy()
        {
            crushLoop?.Stop();
            pourLoop?.Stop();
        }

        private void Land()
        {
            // Only shelf landings play this sound, since the crusher slot plays its own on impact;
            // the frame check keeps the first 30 frames silent while items settle into place.
            if (dropSlots.GetSlotFor(this) < 3 && Root.Frames > 30)
            {
                PlayLandingSound();
            }
        }

        /// <summary>
        /// Herbs, materials and any unlisted type use the plant drop sound; only monster drops use
        /// the meat sound.
        /// </summary>
        private void PlayLandingSound()
        {
            switch (item.typeOfPickup)
            {
                case PickupType.HERB:
                case PickupType.MATERIALS:
                    {
                        SoundManager.PlaySound("ApothecaryStamper-Plant-Drop");
                    }
                    break;
                case PickupType.MONSTER_DROP:
                    {
                        SoundManager.PlaySound("ApothecaryStamper-Meat-Drop");
                    }
                    break;
                default:
                    SoundManager.PlaySound("ApothecaryStamper-Plant-Drop");
                    break;
            }
        }
    }
}
