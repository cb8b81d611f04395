/*
 * Draws a floating indicator of a growable object's growth stage and water level, placed over that
 * object in world space. Calling ComponentUpdate binds the component, attaches the overlay under
 * MainOverlay.GrowableParent and restarts a 20-frame lease. Each Update spends one frame of that
 * lease, and SetWorldPosition recomputes every sprite's position, slice and visibility from the
 * component's current fields. If ComponentUpdate stops being called, the lease runs out and the
 * overlay hides, detaches and drops its component reference.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Elements;

namespace TopDownEditor.NewUI.Overlays
{
    internal class Growable : UIElementBase
    {
        private UISprite growthBack;

        private UISprite growthReady;

        private UISprite growthStage;

        private UISprite waterBack;

        private UISprite waterBar;

        private Component_Growable growable;

        private int timeout;

        public Growable() : base(null, false)
        {
            growthBack = new UISprite(this, "UI/Growable", "growth_back", Point.Zero);
            growthBack.OverrideDrawPosition = true;
            // Each growth sprite is sliced into rows, and SetWorldPosition picks one row through
            // CurrentSliceY; the switch below handles row indices up to 6.
            growthBack.Sprite.Slice(1, 7);
            growthStage = new UISprite(this, "UI/Growable", "growth_stage", Point.Zero);
            growthStage.OverrideDrawPosition = true;
            growthStage.Sprite.Slice(1, 7);
            growthReady = new UISprite(this, "UI/Growable", "growth_ready", Point.Zero);
            growthReady.OverrideDrawPosition = true;
            growthReady.Sprite.Slice(1, 7);
            waterBack = new UISprite(this, "UI/Growable", "water_back", Point.Zero);
            waterBack.OverrideDrawPosition = true;
            waterBar = new UISprite(this, "UI/Growable", "water_bar_19", Point.Zero);
            waterBar.SetAnimation("UI/Growable", "water_bar", false, new int?(int.MaxValue), false);
            waterBar.OverrideDrawPosition = true;
            Visible = false;
        }

        protected override void Update()
        {
            // The countdown keeps falling below zero once it expires, so the detach branch repeats
            // every frame until ComponentUpdate resets it.
            timeout--;
            if (timeout <= 0)
            {
                Visible = false;
                SetParent(null, false);
                growable = null;
            }
            // After expiry growable is null, so this check keeps SetWorldPosition from
            // dereferencing it.
            if (growable != null)
            {
                SetWorldPosition();
            }
        }

        private void SetWorldPosition()
        {
            // Example: parent center (100,50) with zero AnimateOffset gives (100,58); if autogrow
            // is set, that becomes (99,64).
            var vector = growable.Parent.Location.Center.ToVector2() + new Vector2(0f, 8f) + AnimateOffset;
            if (growable.autogrow)
            {
                vector += new Vector2(-1f, 6f);
            }
            // Because of the !autogrow test, at most one of these two adjustments applies.
            if (growable.requiredWaterToGrow > 0 && !growable.Ripe && !growable.autogrow)
            {
                vector += new Vector2(0f, 10f);
            }
            growthBack.Sprite.CurrentSliceY = growable.maxGrowingStage - 1;
            growthBack.OverridenPosition = vector + new Vector2(-4f, 16f);
            // Moves the bar left by 6 pixels for each stage past the first, e.g. maxGrowingStage 4
            // gives 18; values outside 2..7 get no shift.
            switch (growable.maxGrowingStage - 1)
            {
                case 1:
                    growthBack.OverridenPosition.X -= 6f;
                    break;
                case 2:
                    growthBack.OverridenPosition.X -= 12f;
                    break;
                case 3:
                    growthBack.OverridenPosition.X -= 18f;
                    break;
                case 4:
                    growthBack.OverridenPosition.X -= 24f;
                    break;
                case 5:
                    growthBack.OverridenPosition.X -= 30f;
                    break;
                case 6:
                    growthBack.OverridenPosition.X -= 36f;
                    break;
            }
            // With growingStage 0 and not ripe the stage fill is hidden, so its slice index of -1
            // is never shown.
            growthStage.Visible = (growable.growingStage > 0 || growable.Ripe);
            growthStage.Sprite.CurrentSliceY = growable.growingStage - 1;
            growthStage.OverridenPosition = growthBack.OverridenPosition;
            if (((growable.wateredCurrentDay && growable.requiredWaterToGrow > 0) || growable.autogrow) && !growable.Ripe)
            {
                growthReady.Visible = true;
                // Alpha follows a sine of the frame counter divided by 20, so one pulse takes
                // about 126 frames (2π·20).
                growthReady.SetColor(Color.White * (float)Math.Sin(BaseGame.UpdateFrames / 20f));
                // Uses growingStage rather than growingStage - 1, so the pulse highlights the row
                // after the current fill.
                growthReady.Sprite.CurrentSliceY = growable.growingStage;
                growthReady.OverridenPosition = growthBack.OverridenPosition;
            }
            else
            {
                growthReady.Visible = false;
            }
            if (!growable.Ripe && growable.requiredWaterToGrow > 0 && !growable.autogrow)
            {
                waterBack.Visible = true;
                waterBack.OverridenPosition = vector + new Vector2(-22f, 2f);
                waterBar.Visible = (growable.WetnessCompletion > 0f);
                waterBar.OverridenPosition = waterBack.OverridenPosition + new Vector2(2f);
                // The bar's frame is interpolated from WetnessCompletion, so the animation acts as
                // a fill gauge rather than playing over time.
                waterBar.Sprite.Animation.SetFrameLerp(growable.WetnessCompletion, waterBar.Sprite, true);
                // Returning here keeps the hide statements below from undoing the water display.
                return;
            }
            waterBack.Visible = false;
            waterBar.Visible = false;
        }

        public void ComponentUpdate(Component_Growable growable)
        {
            // Each call gives 20 more frames of visibility before Update detaches the overlay.
            timeout = 20;
            SetParent(MainOverlay.GrowableParent, false);
            this.growable = growable;
            if (growable.activeObject == null)
            {
                Visible = false;
            }
            else
            {
                AnimateIn(AnimationTypes.OffsetDown, 2f, 1f, 0f, true, null, null);
            }
            SetWorldPosition();
        }
    }
}
