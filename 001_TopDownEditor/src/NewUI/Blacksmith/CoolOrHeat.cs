/*
 * Runs the cooling or heating step of the blacksmith minigame, chosen by the mode given to the
 * constructor. Each update advances a state machine: wait for a press, slide the bar in, let the
 * slider run while the temperature changes, slide the bar out, then report the result. The bar's
 * vertical position follows the insertion progress, and the glowing overlay's opacity follows the
 * temperature. In cooling mode, bubbles rise from the water more often the hotter the bar is.
 */
namespace TopDownEditor.NewUI.Blacksmith
{
    using Microsoft.Xna.Framework;
    using MonoProtoFramework;
    using MonoProtoFramework.NewSprites;
    using MonoProtoFramework.NewUI;
    using System;
    using System.Collections.Generic;

    internal class CoolOrHeat : UIElementBase
    {
        /// <summary>
        /// Durability is recorded at construction so that the result screen can show how much this
        /// step added. Cooling starts the temperature at 1 so the bar begins fully glowing and
        /// fades; heating leaves it at 0 so the glow builds up. The water sprite is created only in
        /// cooling mode, and only cooling mode spawns bubbles into it.
        /// </summary>
        public CoolOrHeat(UIElementBase parent, Blacksmith blacksmith, Modes mode) : base(parent, false)
        {
            this.mode = mode;
            this.blacksmith = blacksmith;
            initialDurability = (int)blacksmith.Durability;
            initialFlexibility = (int)blacksmith.Flexibility;
            if (mode == Modes.Cool)
            {
                slider = new Slider(this, new Point(64, 0), blacksmith, mode).Align(Aligns.Center) as Slider;
                water = new UISprite(this, SPRITEGROUP, "water_bucket", new Point(-64, 0)).Align(Aligns.Center);
                new UISprite(water, SPRITEGROUP, "water_bottom");
                bar = new UISprite(water, SPRITEGROUP, "bar_vertical", new Point(32, 0));
                bar.Sprite.PaletteSwap = new PaletteSwapInstance("BlacksmithMetal");
                bar.Sprite.PaletteSwap.Set(0, blacksmith.Palette);
                barHot = new UISprite(bar, SPRITEGROUP, "bar_vertical_hot", new Point(0, 0));
                barHot.Sprite.PaletteSwap = new PaletteSwapInstance("BlacksmithMetal");
                barHot.Sprite.PaletteSwap.Set(2, blacksmith.Palette);
                new UISprite(water, SPRITEGROUP, "water_top");
                temperature = 1f;
            }
            else
            {
                slider = new Slider(this, new Point(80, 0), blacksmith, mode).Align(Aligns.Center) as Slider;
                UISprite fire = new UISprite(this, SPRITEGROUP, "forge_heat_00", new Point(-64, 32)).Align(Aligns.Center) as UISprite;
                fire.SetAnimation(SPRITEGROUP, "forge_heat");
                bar = new UISprite(fire, SPRITEGROUP, "bar_horizontal", new Point(0, -32));
                bar.Sprite.PaletteSwap = new PaletteSwapInstance("BlacksmithMetal");
                bar.Sprite.PaletteSwap.Set(0, blacksmith.Palette);
                barHot = new UISprite(bar, SPRITEGROUP, "bar_horizontal_hot", new Point(0, 0));
                barHot.Sprite.PaletteSwap = new PaletteSwapInstance("BlacksmithMetal");
                barHot.Sprite.PaletteSwap.Set(2, blacksmith.Palette);
            }
            bubbles = new List<UISprite>();
            UI_ControlHint controlHint = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Help", UIManagerBase.Actions.Select);
            controlHint.Activated += () =>
            {
                blacksmith.DisplayHelp();
            };
        }

        protected override void Update()
        {
            switch (state)
            {
                case States.Wait:
                    if (blacksmith.JustPressed(Root))
                        state = States.Insert;
                    break;
                case States.Insert:
                    // The insertion progress moves in steps of 0.02, so sliding fully in takes
                    // about 50 updates.
                    insert = Math.Min(1, insert + 0.02f);
                    // The sound window is one step wide, so normally only one update falls inside
                    // it.
                    if (insert >= 0.5f && insert < 0.52f)
                        SoundManager.Play(mode == Modes.Heat ? "Blacksmith_Heat" : "CoolingInWater");
                    if (insert >= 1f)
                    {
                        // The slider starts only once the bar is fully in, and its finishing is
                        // what ends the Cool or Heat state.
                        slider.Start();
                        state = mode == Modes.Cool ? States.Cool : States.Heat;
                    }
                    break;
                case States.Cool:
                    // The temperature moves 0.01 per update, so a full fade or full glow takes 100
                    // updates.
                    temperature = Math.Max(0, temperature - 0.01f);
                    if (slider.Finished)
                        state = States.Remove;
                    break;
                case States.Heat:
                    temperature = Math.Min(1, temperature + 0.01f);
                    if (slider.Finished)
                        state = States.Remove;
                    break;
                case States.Remove:
                    // Passes the overlay's current opacity to the blacksmith, as a value from 0 to
                    // 1.
                    blacksmith.HeatAlpha = barHot.Color.A / 255f;
                    // The progress equals exactly 1 only on the first Remove update, before it
                    // starts to drop, so "_broken" is added to the sprite names once instead of
                    // being appended again on every update.
                    if (insert == 1f && blacksmith.Misses == 3)
                    {
                        bar.SetSprite(SPRITEGROUP, bar.Sprite.SpriteFrame.Name + "_broken");
                        barHot.SetSprite(SPRITEGROUP, barHot.Sprite.SpriteFrame.Name + "_broken");
                    }
                    insert = Math.Max(0, insert - 0.02f);
                    if (insert <= 0)
                        state = States.Finish;
                    break;
                case States.Finish:
                    // Waits 30 updates after the bar has left before showing the outcome; the
                    // exact comparison fires the outcome once.
                    ++waitEnd;
                    if (waitEnd == 30)
                    {
                        if (blacksmith.Misses == 3)
                        {
                            PopUpBoxPrefab box = PopUpBoxPrefab.FailBox("UI_Blacksmith_Broken", "UI_Blacksmith_BrokenReason", StringCache.GetItemTag(blacksmith.Ore.UniqueID, blacksmith.Ore.StarRating));
                            box.Root.AfterClose += () =>
                            {
                                Manager.RequestCloseRoot();
                                blacksmith.SetState(Blacksmith.States.Selection);
                            };
                        }
                        else
                        {
                            // Durability gained during this step; for example, 40 at the start and
                            // 46 now gives +6, shown as the "Good" result. A gain of zero or less
                            // shows the "OK" result. At 100 durability, the maximum text replaces
                            // the number.
                            int dur = (int)blacksmith.Durability - initialDurability;
                            if (dur > 0)
                                new MinigameProgress(MinigameProgress.Purposes.Blacksmith, Root, MinigameProgress.Types.Good, MinigameProgress.States.StageClear, "UI_Blacksmith_CoolOK", blacksmith.Durability == 100 ? TextManager.Get("UI_Blacksmith_Max") : StringCache.GetPlus(dur), null, blacksmith);
                            else
                                new MinigameProgress(MinigameProgress.Purposes.Blacksmith, Root, MinigameProgress.Types.OK, MinigameProgress.States.StageClear, "UI_Blacksmith_CoolOK", blacksmith.Durability == 100 ? TextManager.Get("UI_Blacksmith_Max") : StringCache.GetPlus(dur), null, blacksmith);
                        }
                    }
                    break;
            }
            // SmoothStep eases the position in and out. Cooling moves the bar from y 200 to y 32
            // as the progress goes from 0 to 1, and heating moves it from y -32 to 16.
            if (mode == Modes.Cool)
                bar.Offset.Location = new Point(24, (int)MathHelper.SmoothStep(200, 32, insert));
            else
                bar.Offset.Location = new Point(-20, (int)MathHelper.SmoothStep(-32, 16, insert));
            barHot.SetColor(Color.Lerp(Color.Transparent, Color.White, temperature));
            // TargetSpeed is 1 divided by Flexibility, so a flexibility of 4 caps the speed at
            // 0.25, reached in steps of 0.01.
            speed = Math.Min(speed + 0.01f, TargetSpeed);
            if (mode == Modes.Cool)
            {
                if ((state == States.Insert && AnimateLerp > 0.5f) || state == States.Cool)
                {
                    // The timer gains the temperature each update and spawns one bubble per whole
                    // unit above 1. At temperature 0.25, that is about one bubble every four
                    // updates.
                    bubbleTimer += temperature;
                    while (bubbleTimer > 1f)
                    {
                        UISprite bubble = new UISprite(water, SPRITEGROUP, "orebubble_a_0", new Point(8 + BaseGame.randgenerator.Next(36), 12 + BaseGame.randgenerator.Next(120)));
                        bubble.SetAnimation(SPRITEGROUP, BaseGame.randgenerator.Next(3) == 0 ? "waterbubble_a" : BaseGame.randgenerator.Next(2) == 0 ? "waterbubble_b" : "waterbubble_c", false, 6);
                        bubbles.Add(bubble);
                        --bubbleTimer;
                    }
                }
            }
            // Iterates backwards so that RemoveAt does not shift the bubbles that are still to be
            // checked.
            for (int i = bubbles.Count - 1; i >= 0; --i)
            {
                if (bubbles[i].Sprite.AnimationEnded())
                {
                    bubbles[i].Destroy();
                    bubbles.RemoveAt(i);
                }
            }
        }

        private float TargetSpeed
        {
            get
            {
                return 1f / blacksmith.Flexibility;
            }
        }

        private const string SPRITEGROUP = "UI_Blacksmith";
        private States state;
        private List<UISprite> bubbles;
        private Slider slider;
        private Blacksmith blacksmith;
        private UISprite bar, barHot;
        private float insert;
        private float temperature;
        private float speed;
        private float bubbleTimer;
        private Modes mode;
        private UIElementBase water;
        private int initialDurability;
        private int initialFlexibility;
        private int waitEnd;

        public enum Modes
        {
            Cool, Heat
        }

        public enum States
        {
            Wait, Insert, Cool, Heat, Remove, Finish
        }
    }
}
