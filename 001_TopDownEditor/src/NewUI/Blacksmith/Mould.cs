/*
 * Runs the casting step of the blacksmith minigame, in which the player pumps the bellows to fill
 * a crucible and then pour into a mould. Update drives a state machine from Bellowing through
 * Filling and Emptying to End. It then sets durability from the ore, closes this screen, and moves
 * the blacksmith to its Heat state. The fill level resizes a clipped container to show the molten
 * metal rising, and bubbles spawn over it every other frame. A tracked bubbling sound follows the
 * fill level and is stopped when the screen closes.
 */
namespace TopDownEditor.NewUI.Blacksmith
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using MonoProtoFramework;
    using MonoProtoFramework.NewSprites;
    using MonoProtoFramework.NewUI;
    using System;
    using System.Collections.Generic;

    internal class Mould : UIElementBase
    {
        public Mould(UIElementBase parent, Blacksmith blacksmith) : base(parent, false)
        {
            this.blacksmith = blacksmith;
            UISprite mouldBack = new UISprite(this, SPRITEGROUP, "mould_back", new Point(77, 16)).Align(Aligns.Center) as UISprite;
            // The item produced by mixing the mould with the ore is shown as a black silhouette
            // until the Emptying state colours it white.
            finalObject = new UIPickupableObject(mouldBack, RecipeManager.CheckForMix(new List<PickupableObject>() { blacksmith.Mould, blacksmith.Ore })) { DrawQuantity = UIPickupableObject.NumberModes.None }.Align(Aligns.Center) as UIPickupableObject;
            finalObject.Offset.Y = -3;
            finalObject.Color = Color.Black;
            mouldTray = new UISprite(mouldBack, SPRITEGROUP, "mould_fill_0");
            mouldTray.SetAnimation(SPRITEGROUP, "mould_fill", false);
            mouldTray.Sprite.PaletteSwap = new PaletteSwapInstance("BlacksmithMetal");
            mouldTray.Sprite.PaletteSwap.Set(1, blacksmith.Palette);
            UISprite fire = new UISprite(this, SPRITEGROUP, "bellows_fire_00", new Point(-8, 36)).Align(Aligns.Center) as UISprite;
            fire.SetAnimation(SPRITEGROUP, "bellows_fire");
            UIElementBase crucible = new UISprite(this, SPRITEGROUP, "crucible_back").Align(Aligns.Center);
            fillingContainer = new UIEmpty(crucible, new Rectangle(-10, 8, 68, 44)) { ScissorChildren = true }.Align(Aligns.Middle);
            filling = new UISprite(fillingContainer, SPRITEGROUP, "crucible_filling_0").Align(Aligns.Middle) as UISprite;
            filling.SetAnimation(SPRITEGROUP, "crucible_filling");
            new UISprite(crucible, SPRITEGROUP, "crucible_front");
            // The crucible filling shares the tray's palette swap instance, so both show the same
            // metal colour.
            filling.Sprite.PaletteSwap = mouldTray.Sprite.PaletteSwap;
            bellows = new UISprite(this, SPRITEGROUP, "bellows_0", new Point(-8, 88)).Align(Aligns.Center) as UISprite;
            bellows.SetAnimation(SPRITEGROUP, "bellows", false, int.MaxValue);
            bubbles = new List<UISprite>();
            bubbleLoop = SoundManager.PlayTracked("Blacksmith_Bubble");
            UI_ControlHint controlHint = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Help", UIManagerBase.Actions.Select);
            controlHint.Activated += () =>
            {
                blacksmith.DisplayHelp();
            };
        }

        protected override CloseStates ReadyToCloseB()
        {
            // Stops the looping bubble sound, which would otherwise keep playing after this
            // screen, and allows the close to finish at once.
            bubbleLoop.Instance.Stop();
            return CloseStates.Closed;
        }

        protected override void Update()
        {
            switch (state)
            {
                case States.Bellowing:
                    bool pressed = blacksmith.Pressed(Root);
                    if (blacksmith.JustPressed(Root))
                    {
                        sound = SoundManager.Play("Blacksmith_Bellows_Press", 0.75f, 0f);
                        wasPressed = true;
                    }
                    // On release, the release sound plays once. The current sound then fades by
                    // 0.075 per update, and the reference is dropped when it stops playing.
                    if (!pressed)
                    {
                        if (wasPressed)
                        {
                            sound = SoundManager.Play("Blacksmith_Bellows_Release", 0.5f);
                            wasPressed = false;
                        }
                        if (sound != null)
                        {
                            sound.Volume = Math.Max(0f, sound.Volume - 0.075f);
                            if (sound.State != SoundState.Playing)
                                sound = null;
                        }
                    }
                    // The bellows take 20 updates to go from fully open to fully pressed, or back.
                    bellowsTime = MathHelper.Clamp(bellowsTime + (pressed ? 0.05f : -0.05f), 0, 1f);
                    holdTime = pressed ? holdTime + 1 : 0;
                    // Pumping pays off only mid-stroke, after more than 8 held updates and while
                    // the bellows are between half and almost fully pressed. Holding at full press
                    // stops the gain, so the player must release and pump again. The fill speed
                    // gains 0.03 per qualifying update up to 0.33; otherwise it decays by 0.0025.
                    if (pressed && bellowsTime > 0.5f && bellowsTime < 0.99f && holdTime > 8)
                        fillSpeed = MathHelper.Clamp(fillSpeed + 0.03f, 0, 0.33f);
                    else
                        fillSpeed = MathHelper.Clamp(fillSpeed - 0.0025f, 0f, 1f);
                    if (fill < 1f)
                        fill = MathHelper.Clamp(fill + (-0.1f + fillSpeed) * 0.05f, 0f, 1f);
                    else
                    {
                        state = States.Filling;
                        SoundManager.Play("Blacksmith_Pour", 0.5f);
                    }
                    bubbleLoop.Volume = MathHelper.Clamp(fill, 0f, 0.7f);
                    break;
                case States.Filling:
                    // Filling lasts 75 updates (0.02 per update up to 1.5); the stretch from 1 to
                    // 1.5 delays emptying.
                    mouldTime = MathHelper.Clamp(mouldTime + 0.02f, 0, 2f);
                    bellowsTime = MathHelper.Clamp(bellowsTime - 0.05f, 0f, 1f);
                    if (mouldTime >= 1.5f)
                        state = States.Emptying;
                    break;
                case States.Emptying:
                    fill = Math.Max(0f, fill - 0.005f);
                    // The clamp to 1 pulls the first Emptying update down from about 1.5 to 1.
                    // Fifty more updates then reach exactly 0, which the equality check below
                    // depends on.
                    mouldTime = MathHelper.Clamp(mouldTime - 0.02f, 0, 1f);
                    finalObject.Color = Color.White;
                    if (mouldTime == 0)
                    {
                        state = States.End;
                        // Durability comes from a table keyed by the ore's id.
                        blacksmith.Durability = Blacksmith.Durabilities[(ItemLookup)blacksmith.Ore.UniqueID];
                    }
                    break;
                case States.End:
                    fill = Math.Max(0f, fill - 0.005f);
                    ++finalCount;
                    // Waits 60 updates in the End state before closing; the exact comparison makes
                    // the close and the state change happen once.
                    if (finalCount == 60)
                    {
                        Manager.RequestCloseRoot();
                        blacksmith.SetState(Blacksmith.States.Heat);
                    }
                    break;
            }
            // At fill 0, the clipping container sits 40 pixels below its original offset; at fill
            // 1, it sits at the original offset.
            fillingContainer.Offset.Y = (fillingContainer.OriginalOffset.Y + 40) - (int)(fill * 40);
            // The lerp factor reduces to 0.54 + fill * 0.5, so the width goes from 54% of the
            // original at empty to 104% at full.
            fillingContainer.Offset.Width = (int)MathHelper.Lerp(0f, fillingContainer.OriginalOffset.Width, 1.54f - (1f - (fill * 0.5f)));
            // Height scales with the fill; with the original height of 44 and a fill of 0.5, it
            // gives 22.75, truncated to 22.
            fillingContainer.Offset.Height = (int)(fillingContainer.OriginalOffset.Height * fill + 0.75f);
            bellows.Sprite.Animation.SetFrameLerp(1 - bellowsTime, bellows.Sprite);
            mouldTray.Sprite.Animation.SetFrameLerp(mouldTime, mouldTray.Sprite);
            // Bubbles spawn every other frame, each at a random angle and 8 to 27 pixels from (0,
            // 8), tinted with the same palette slot as the tray.
            if (Root.Frames % 2 == 0)
            {
                UISprite bubble = new UISprite(filling, SPRITEGROUP, "orebubble_a_0", new Point(0, 8) + VectorMath.Move(MathHelper.ToRadians(BaseGame.randgenerator.Next(360)), 8 + BaseGame.randgenerator.Next(20)).ToPoint()).Align(Aligns.Center) as UISprite;
                bubble.SetAnimation(SPRITEGROUP, BaseGame.randgenerator.Next(3) == 0 ? "orebubble_a" : BaseGame.randgenerator.Next(2) == 0 ? "orebubble_b" : "orebubble_c", false, 6);
                bubble.Sprite.PaletteSwap = new PaletteSwapInstance("BlacksmithMetal");
                bubble.Sprite.PaletteSwap.Set(1, blacksmith.Palette);
                bubbles.Add(bubble);
            }
            for (int i = bubbles.Count - 1; i >= 0; --i)
            {
                if (bubbles[i].Sprite.AnimationEnded())
                {
                    bubbles[i].Destroy();
                    bubbles.RemoveAt(i);
                }
            }
        }

        private const string SPRITEGROUP = "UI_Blacksmith";
        private Blacksmith blacksmith;
        private States state;
        private UISprite bellows;
        private UIElementBase fillingContainer;
        private UISprite filling;
        private UISprite mouldTray;
        private float bellowsTime;
        private int holdTime;
        private float fill;
        private float fillSpeed;
        private float mouldTime;
        private int finalCount;
        private bool wasPressed;
        private List<UISprite> bubbles;
        private UIPickupableObject finalObject;
        private SoundManager.TrackedSound bubbleLoop;
        private SoundEffectInstance sound;

        private enum States
        {
            Bellowing, Filling, Emptying, End
        }
    }
}
