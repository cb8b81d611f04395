/*
 * Shows a radial item picker for a hotbar face button while that button is held. The player can
 * scroll between rings of tools, containers and throwables, and releasing the button commits the
 * highlighted object to that button's slot. The constructor borrows the face button by reparenting
 * it to the root, builds the non-empty rings and a column of five ring-name labels, then
 * preselects the object already mapped to the button. Each Update either commits the choice and
 * requests the root to close, or refreshes the item title and eases the labels into place.
 * ScrollUp and ScrollDown change currentRing and start that easing, and closing the root runs
 * Closed, which hands the face button back.
 */
using MonoProtoFramework.NewUI;
using MonoProtoFramework;
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor.NewUI.Overlays
{
    class GamepadItemSelect : UIElementBase
    {
        /// <summary>
        /// Index into rings, not into the three ring types, because empty rings are never added;
        /// ScrollUp and ScrollDown keep it wrapped within rings.Count.
        /// </summary>
        int currentRing = 0;
        List<ItemSelectRing> rings;
        List<UILabel> ringLabels;

        /// <summary>
        /// Remembered so Closed can return the borrowed face button to the parent it had before the
        /// picker opened.
        /// </summary>
        UIElementBase faceButtonOriginalParent;
        FaceButtons.FaceButton faceButton;
        ThreeSlice itemNameBacking;
        UILabel itemName;

        /// <summary>
        /// Temporary vertical shift of the ring-name labels: a scroll sets it to 16 or -16, and
        /// Update decays it toward 0 so the names glide into place.
        /// </summary>
        float ringLabelsOffset = 0;
        /// <summary>
        /// Kept as a float so the eased width can move by fractions of a pixel between frames; only
        /// the rounded value is written to the backing.
        /// </summary>
        float titleBackingWidth;

        public GamepadItemSelect(UIElementBase parent, PickupableObject defaultObject, FaceButtons.FaceButton faceButton) : base(parent, false)
        {
            // The face button is reparented to the root with IgnoreParentPosition set, so it keeps
            // its screen position while the picker is open; Closed undoes both steps.
            faceButtonOriginalParent = faceButton.Parent;
            faceButton.IgnoreParentPosition = true;
            this.faceButton = faceButton;
            faceButton.SetParent(Root, true);

            new UISprite(this, "UI/Misc", "ringmenu", new Point(0, 48)).Align(Aligns.Center);
            ringLabels = new List<UILabel>(5);
            
            var middleRectangle = new UIEmpty(this, new Rectangle(0, 72, 128, 48));
            // Clipping stops labels that scroll past the 48-pixel-high strip from drawing outside
            // it.
            middleRectangle.ScissorChildren = true;
            var parentTest = middleRectangle.Align(Aligns.Center) as UIEmpty;
            // Five labels: index 2 sits at the center and names the current ring, and two on each
            // side show its neighbours.
            for (int i = 0; i < 5; i++)
            {
                var label = new UILabel(parentTest, "Test", new Point(0, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Upper, int.MaxValue, UILabel.WriteStyles.Basic, TextStyleEnum.Itemring, false, null, true);
                ringLabels.Add(label.Align(Aligns.Center) as UILabel);
            }

            // Setup all rings
            rings = new List<ItemSelectRing>(4);
            var toolsRing = new ItemSelectRing(null, this, ItemSelectRing.Types.Tools, TextManager.Get("UI_GamepadRing_Tools")).Align(Aligns.Center) as ItemSelectRing;
            // A ring with no objects is left out of rings, so the list can hold anywhere from zero
            // to three entries.
            if (toolsRing.Length > 0) rings.Add(toolsRing);
            var containersRing = new ItemSelectRing(null, this, ItemSelectRing.Types.Containers, TextManager.Get("UI_GamepadRing_Containers")).Align(Aligns.Center) as ItemSelectRing;
            if (containersRing.Length > 0) rings.Add(containersRing);
            var throwablesRing = new ItemSelectRing(null, this, ItemSelectRing.Types.Throwables, TextManager.Get("UI_GamepadRing_Throwables")).Align(Aligns.Center) as ItemSelectRing;
            if (throwablesRing.Length > 0) rings.Add(throwablesRing);
            // Only the kept rings are parented to this overlay.
            foreach (var ring in rings)
                ring.SetParent(this, false);

            titleBackingWidth = 16;
            // The title backing colour follows the face button: blue for HOTBAR_1, yellow for
            // HOTBAR_2 and red for any other lookup.
            itemNameBacking = new ThreeSlice(this, "UI/ThreeSlice", faceButton.Lookup == MappingLookup.HOTBAR_1 ? "itemring_title_blue" : (faceButton.Lookup == MappingLookup.HOTBAR_2) ? "itemring_title_yellow" : "itemring_title_red", new Point(0, -32), (int)titleBackingWidth).Align(Aligns.Center) as ThreeSlice;
            itemName = (new UILabel(itemNameBacking, "Test", new Point(0, 0), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Upper, int.MaxValue, UILabel.WriteStyles.Basic, TextStyleEnum.Itemring, false, null, true).Align(Aligns.Center) as UILabel);

            // Runs after the rings exist, so the previously assigned object can be found and its
            // ring brought forward.
            SelectObject(defaultObject);
            Root.AfterClose += new Action(Closed);
        }

        void Closed()
        {
            faceButton.IgnoreParentPosition = false;
            faceButton.SetParent(faceButtonOriginalParent, true);
            faceButton = null;
            faceButtonOriginalParent = null;
        }

        protected override void Update()
        {
            // With no rings there is nothing to pick, so the overlay waits for the button to be
            // released and then closes. Returning early also keeps the rings[currentRing] lookups
            // below from indexing an empty list.
            if (rings.Count == 0)
            {
                if (!GameStatePlayGame.keybindings.IsMappingDown(faceButton.Lookup) && Manager.AwaitCloseRoots == 0)
                    Manager.RequestCloseRoot();
                return;
            }

            // Releasing the face button commits the choice; the AwaitCloseRoots check stops this
            // from firing again while a close is already pending.
            if (!GameStatePlayGame.keybindings.IsMappingDown(faceButton.Lookup) && Manager.AwaitCloseRoots == 0)
            {
                // Select current selection and set it

                var pickupableObject = rings[currentRing].PickupableObject;
                if (pickupableObject.UniqueID < 0) // Means there is no item in this slot, so deactivate hotbar
                {
                    GameStatePlayGame.player.buttonSlots.DeactivateCurrentActiveMapping();
                    MainOverlay.faceButtons.DeactivateSlot(true);
                }
                else
                {
                    // Points the button's slot at a mapping for the chosen object, either reused
                    // or newly created, and then activates that slot.
                    GameStatePlayGame.player.buttonSlots.SetNewMapping(faceButton.Lookup, GameStatePlayGame.player.buttonSlots.GetOrCreateMapping(pickupableObject));
                    GameStatePlayGame.player.buttonSlots.ActivateSlot(faceButton.Lookup, false);
                }

                Manager.RequestCloseRoot();
            }

            // May not be the best spot for this, but whatever
            if (rings[currentRing].PickupableObject?.UniqueID >= 0)
                itemName.SetText(rings[currentRing].PickupableObject.DisplayName, false);
            else
                itemName.SetText("", false);
            // Closes half the gap each frame toward the text width plus 16 pixels of padding:
            // starting at 16 with a 100-pixel name, the width becomes 66, then 91, then 103.5.
            titleBackingWidth += ((itemName.RenderedWidth + 16) - titleBackingWidth) * 0.5f;
            itemNameBacking.Offset.Width = (int)Math.Round(titleBackingWidth);
            #region Positioning stuff and designating central element
            // Decays the scroll shift by a third per frame, for example -16 to about -10.7 to
            // about -7.1, approaching 0.
            ringLabelsOffset += (-ringLabelsOffset) * 0.333f;
            for (int i = 0; i < ringLabels.Count; i++)
            {
                // Once settled, label i sits at -32 + 16i, so label 2 lands at 0, and the
                // remaining scroll shift is added on top. The value is subtracted from
                // OriginalOffset.Y, so higher indices get smaller Y values.
                int newOffset = -32 + (i * 16) + (int)Math.Round(ringLabelsOffset);
                int prevOffsetY = ringLabels[i].Offset.Y;
                ringLabels[i].Offset.Y = ringLabels[i].OriginalOffset.Y - newOffset;
                if (prevOffsetY != ringLabels[i].Offset.Y)
                    ringLabels[i].UpdatePosition(true);

                if (i == 2)
                    ringLabels[i].OverrideInnerColor = Color.White;
                else
                    ringLabels[i].OverrideInnerColor = Color.Gray;

                // Label 2 shows currentRing, lower slots show the following rings and higher slots
                // the preceding ones; adding rings.Count offsets the subtraction of i. For
                // example, with three rings and currentRing 0, labels 0 to 4 show rings 2, 1, 0,
                // 2, 1.
                int name = (rings.Count + currentRing + 2 - i) % rings.Count;
                ringLabels[i].SetText(rings[name].Name, false);
            }
            #endregion
        }

        /// <summary>
        /// Advances with wraparound, animates the rings and sets the label shift to -16 so the
        /// names glide back. The sound's last argument is positive here and negative in ScrollDown.
        /// </summary>
        public void ScrollUp()
        {
            currentRing++;
            if (currentRing >= rings.Count)
                currentRing = 0;
            SelectCurrentRing(false);
            ringLabelsOffset = -16;
            SoundManager.PlaySound("UI-Move", 1f, 0.25f);
        }
        public void ScrollDown()
        {
            currentRing--;
            if (currentRing < 0)
                currentRing = rings.Count - 1;
            SelectCurrentRing(true);
            ringLabelsOffset = 16;
            SoundManager.PlaySound("UI-Move", 1f, -0.25f);
        }

        /// <summary>
        /// Selects the current ring in the root and plays its lerp-in animation, while every other
        /// ring lerps out in the same direction.
        /// </summary>
        void SelectCurrentRing(bool direction)
        {
            Root.SelectElement(rings[currentRing]);
            foreach (var ring in rings)
            {
                if (ring == rings[currentRing])
                    ring.LerpIn(direction);
                else
                    ring.LerpOut(direction);
            }
        }

        /// <summary>
        /// Preselects the ring and index that hold pickupableObject, and null leaves ring 0
        /// selected. Bottles match any entry with the same bottle contents, and other objects match
        /// by UniqueID. The break only ends the inner loop, so if several rings hold a match, the
        /// last one scanned stays selected.
        /// </summary>
        void SelectObject(PickupableObject pickupableObject)
        {
            if (pickupableObject == null)
                return;

            for (int i = 0; i < rings.Count; i++)
            {
                for (int o = 0; o < rings[i].Objects.Count; o++)
                {
                    bool objectsAreSame = false;
                    if (pickupableObject.bottle != null)
                    {
                        if (pickupableObject.bottle.contents == rings[i].Objects[o].PickupableObject.bottle?.contents)
                            objectsAreSame = true;
                    }
                    if (pickupableObject.bottle == null && rings[i].Objects[o].PickupableObject.UniqueID == pickupableObject.UniqueID)
                        objectsAreSame = true;

                    if (objectsAreSame)
                    {
                        currentRing = i;
                        SelectCurrentRing(true);
                        rings[i].SetIndex(o);
                        break;
                    }
                }
            }
        }
    }
}
