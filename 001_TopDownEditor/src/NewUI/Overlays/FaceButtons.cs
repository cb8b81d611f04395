/*
 * Shows, in gamepad mode only, three hotbar slots around the bottom-right face-button cluster
 * (top, left and right), plus a shared circle animation driven by how long the face button is
 * held. FaceButtons builds the cover sprite, the three FaceButton children and the circle. Other
 * code calls ActivateSlot and DeactivateSlot to mark the selected slot, and OpenItemRing to open
 * an item picker for a slot. On each update a FaceButton reads its slot from the player's button
 * slots and shows the linked item and its count. It clears the slot when the count reaches zero
 * and eases itself outward while it is active.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Overlays
{
    class FaceButtons : UIElementBase
    {
        /// <summary>
        /// Kept in the order top (HOTBAR_2), left (HOTBAR_1), right (HOTBAR_3).
        /// </summary>
        List<FaceButton> faceButtons;
        UISprite circle;

        /// <summary>
        /// Returns the first active button in list order, or null when none is active.
        /// </summary>
        public FaceButton SelectedButton()
        {
            foreach (FaceButton faceButton in faceButtons)
                if (faceButton.Active)
                    return faceButton;
            return null;
        }

        public FaceButtons(UIElementBase parent) : base(parent, new Rectangle(-16, -16, 0, 0))
        {
            Align(Aligns.BottomRight);
            IgnoreMouseover = true;
            // The cover is the parent of the buttons and the circle, so all of them move with it.
            UISprite coverSprite = new UISprite(this, "UI/Misc", "facebuttons_cover", new Point(-41, -41)).Align(Aligns.Center) as UISprite;
            faceButtons = new List<FaceButton>(3);
            faceButtons.Add(new FaceButton(coverSprite, MappingLookup.HOTBAR_2, this).Align(Aligns.Center) as FaceButton);
            faceButtons.Add(new FaceButton(coverSprite, MappingLookup.HOTBAR_1, this).Align(Aligns.Center) as FaceButton);
            faceButtons.Add(new FaceButton(coverSprite, MappingLookup.HOTBAR_3, this).Align(Aligns.Center) as FaceButton);
            circle = new UISprite(coverSprite, "UI/Misc", "facebuttons_circle_00").Align(Aligns.Center) as UISprite;
            circle.SetAnimation("UI/Misc", "facebuttons_circle");
        }

        protected override void Update()
        {
            Visible = GameStatePlayGame.DrawUI && UIManagerBase.GamepadDisplayMode;
            float time = GameStatePlayGame.player.FaceDownButtonHoldTime();
            // Maps hold time t to frame position t*1.25-0.25. For example, t=0.2 gives 0, t=0.6
            // gives 0.5 and t=1.0 gives 1.0, so the circle starts filling only after the first
            // fifth of that range.
            circle.Sprite.Animation.SetFrameLerp(time * 1.25f - 0.25f, circle.Sprite, true);
        }

        /// <summary>
        /// Takes the last button whose Lookup matches, or null if none does, and opens the picker
        /// on a new overlay root that blocks input.
        /// </summary>
        public void OpenItemRing(MappingLookup lookup, PickupableObject defaultObject)
        {
            FaceButton faceButton = null;
            foreach (FaceButton child in faceButtons)
                if (child.Lookup == lookup)
                    faceButton = child;
            new GamepadItemSelect(Manager.AddNewRoot(overlay: true, blockInput: true), defaultObject, faceButton);
        }

        /// <summary>
        /// Does not clear other slots; if several are active, SelectedButton returns the earliest
        /// in list order.
        /// </summary>
        public void ActivateSlot(MappingLookup lookup, bool andAnimateBounce)
        {
            foreach (FaceButton faceButton in faceButtons)
                if (faceButton.Lookup == lookup)
                    faceButton.SetActive(andAnimateBounce);
        }

        /// <summary>
        /// SetInactive returns early for buttons that are already inactive, so only the previously
        /// active slot shakes.
        /// </summary>
        public void DeactivateSlot(bool andShake)
        {
            foreach (FaceButton faceButton in faceButtons)
                faceButton.SetInactive(andShake);
        }

        public class FaceButton : UIElementBase
        {
            UISprite faceSprite;
            UISprite circleSprite;
            FaceButtons faceButtons;
            public MappingLookup Lookup { get; private set; }
            bool active;
            public bool Active { get { return active; } }
            /// <summary>
            /// An eased outward offset in pixels that moves toward 6 while active and toward 0
            /// otherwise.
            /// </summary>
            float lerp;
            Microsoft.Xna.Framework.Audio.SoundEffectInstance chargeInstance;
            float lastCharge;
            bool fullyCharged;
            UIPickupableObject pickupableObject;
            public UIPickupableObject PickupableObject { get { return pickupableObject; } }

            public FaceButton(UIElementBase parent, MappingLookup lookup, FaceButtons faceButtons) : base(parent, new Rectangle())
            {
                Lookup = lookup;
                string type = null;
                this.faceButtons = faceButtons;
                // The layout is HOTBAR_2 above, HOTBAR_1 to the left and HOTBAR_3 to the right, 26
                // px from the center. The stored original location is the base that Update offsets
                // from each frame.
                switch (lookup)
                {
                    case MappingLookup.HOTBAR_2:
                        SetLocationAndOriginalLocation(new Point(0, -26));
                        break;
                    case MappingLookup.HOTBAR_1:
                        SetLocationAndOriginalLocation(new Point(-26, 0));
                        break;
                    case MappingLookup.HOTBAR_3:
                        SetLocationAndOriginalLocation(new Point(26, 0));
                        break;
                }
                // The face sprite follows the gamepad button actually bound to this slot; any
                // button other than A, B, X or Y gets a blank face. It is chosen once, at
                // construction.
                switch (GameStatePlayGame.keybindings.GetButton(lookup))
                {
                    case Microsoft.Xna.Framework.Input.Buttons.A:
                        type = "facebuttons_face_a";
                        break;
                    case Microsoft.Xna.Framework.Input.Buttons.B:
                        type = "facebuttons_face_b";
                        break;
                    case Microsoft.Xna.Framework.Input.Buttons.X:
                        type = "facebuttons_face_x";
                        break;
                    case Microsoft.Xna.Framework.Input.Buttons.Y:
                        type = "facebuttons_face_y";
                        break;
                    default:
                        type = "facebuttons_face_blank";
                        break;
                }
                this.faceSprite = new UISprite(this, "UI/Misc", type).Align(Aligns.Center) as UISprite;
                this.pickupableObject = new UIPickupableObject(this, new PickupableObject()) { ShowCooldown = true }.Align(Aligns.Center) as UIPickupableObject;
                pickupableObject.DrawStars = false;
                this.circleSprite = new UISprite(this, "UI/Misc", "facebuttons_cover_circle").Align(Aligns.Center) as UISprite;
                pickupableObject.TrackExperience = true;
                // The experience track is nudged 6 px right for B and 6 px left for X.
                switch (GameStatePlayGame.keybindings.GetButton(lookup))
                {
                    case Microsoft.Xna.Framework.Input.Buttons.B:
                        pickupableObject.TrackExperienceXOffset = 6;
                        break;
                    case Microsoft.Xna.Framework.Input.Buttons.X:
                        pickupableObject.TrackExperienceXOffset = -6;
                        break;
                }
            }

            /// <summary>
            /// The ring turns blue for X, yellow for Y, and red for B and any other button. It is
            /// set even when already active, so the bounce can replay.
            /// </summary>
            public void SetActive(bool andAnimateBounce)
            {
                if (andAnimateBounce)
                    Shake(1f, UIElementBase.ShakeModes.Bounce);
                switch (GameStatePlayGame.keybindings.GetButton(Lookup))
                {
                    case Microsoft.Xna.Framework.Input.Buttons.X:
                        circleSprite.SetSprite("UI/Misc", "facebuttons_cover_circle_blue");
                        break;
                    case Microsoft.Xna.Framework.Input.Buttons.Y:
                        circleSprite.SetSprite("UI/Misc", "facebuttons_cover_circle_yellow");
                        break;
                    case Microsoft.Xna.Framework.Input.Buttons.B:
                        circleSprite.SetSprite("UI/Misc", "facebuttons_cover_circle_red");
                        break;
                    default:
                        circleSprite.SetSprite("UI/Misc", "facebuttons_cover_circle_red");
                        break;
                }
                active = true;
            }

            /// <summary>
            /// The early return means repeated calls neither shake nor reset an inactive button.
            /// </summary>
            public void SetInactive(bool andShake)
            {
                if (!active)
                    return;
                if (andShake)
                    Shake();
                circleSprite.SetSprite("UI/Misc", "facebuttons_cover_circle");
                active = false;
            }

            /// <summary>
            /// Tied by lookup rather than by keybinding: HOTBAR_2 clears the Y slot, HOTBAR_1 the X
            /// slot and HOTBAR_3 the B slot.
            /// </summary>
            void UnsetMapping()
            {
                switch (Lookup)
                {
                    case MappingLookup.HOTBAR_2:
                        GameStatePlayGame.player.buttonSlots.Y_Mapping = null;
                        break;
                    case MappingLookup.HOTBAR_1:
                        GameStatePlayGame.player.buttonSlots.X_Mapping = null;
                        break;
                    case MappingLookup.HOTBAR_3:
                        GameStatePlayGame.player.buttonSlots.B_Mapping = null;
                        break;
                }
            }

            private SlotMappingBase Mapping()
            {
                switch (Lookup)
                {
                    case MappingLookup.HOTBAR_2:
                        return GameStatePlayGame.player.buttonSlots.Y_Mapping?.slotMapping;
                    case MappingLookup.HOTBAR_1:
                        return GameStatePlayGame.player.buttonSlots.X_Mapping?.slotMapping;
                    case MappingLookup.HOTBAR_3:
                        return GameStatePlayGame.player.buttonSlots.B_Mapping?.slotMapping;
                }
                return null;
            }

            /// <summary>
            /// A button counts as held while its down-start time is positive.
            /// </summary>
            private bool Held()
            {
                switch (Lookup)
                {
                    case MappingLookup.HOTBAR_2:
                        return GameStatePlayGame.player.ButtonYDownStart > 0.0;
                    case MappingLookup.HOTBAR_1:
                        return GameStatePlayGame.player.ButtonXDownStart > 0.0;
                    case MappingLookup.HOTBAR_3:
                        return GameStatePlayGame.player.ButtonBDownStart > 0.0;
                }
                return false;
            }

            protected override void Update()
            {
                SlotMappingBase mapping = Mapping();
                bool held = Held();
                // Offset.Y is rebuilt from originalOffset every frame, so the lerp subtracted
                // below for the top button doesn't build up. In the game root a held button sinks
                // 1 px; in any other root the button is moved 124 px down.
                if (Root.Type == UIRoot.Types.Game)
                    Offset.Y = originalOffset.Y + (held ? 1 : 0);
                else
                    Offset.Y = originalOffset.Y + 124;
                if (mapping != null)
                {
                    pickupableObject.PickupableObject = mapping.GetLinkedItem();
                    if (pickupableObject.PickupableObject != null)
                    {
                        // A bottle always counts as 1; any other item counts by its unique ID in
                        // the inventory. At zero the slot is cleared, so from the next frame
                        // Mapping() returns null and the icon hides.
                        pickupableObject.PickupableObject.Count = pickupableObject.PickupableObject.bottle != null ? 1 : GameStatePlayGame.player.Inventory.GetItemIDCount(pickupableObject.PickupableObject.UniqueID);
                        if (pickupableObject.PickupableObject.Count == 0)
                            UnsetMapping();
                        // The quantity is drawn only when the count is above one.
                        pickupableObject.DrawQuantity = pickupableObject.PickupableObject.Count <= 1 ? UIPickupableObject.NumberModes.None : UIPickupableObject.NumberModes.Highlight;
                        pickupableObject.Visible = true;
                    }
                    else
                        pickupableObject.Visible = false;
                }
                else
                    pickupableObject.Visible = false;
                // Each frame covers a third of the remaining distance. Starting at 0 and active,
                // lerp goes to about 2.0, then 3.33, then 4.22, which rounds to 2, 3 and 4 px.
                lerp += ((active ? 6f : 0.0f) - lerp) * 0.333f;
                // Outside the game root, the left and right buttons are also shifted 263 px right.
                int sideShift = Root.Type != UIRoot.Types.Game ? 263 : 0;
                // The left button moves left, the top button up and the right button right, each
                // by the rounded lerp.
                switch (Lookup)
                {
                    case MappingLookup.HOTBAR_1:
                        Offset.X = originalOffset.X - (int)Math.Round(lerp) + sideShift;
                        break;
                    case MappingLookup.HOTBAR_2:
                        Offset.Y -= (int)Math.Round(lerp);
                        break;
                    case MappingLookup.HOTBAR_3:
                        Offset.X = originalOffset.X + (int)Math.Round(lerp) + sideShift;
                        break;
                }
            }
        }
    }
}
