/*
 * Runs a burner whose flame follows a gas lever. Each Update first calls UpdateHandle, which eases
 * FlameSize toward the handle's GasAmount, puts the flame out once both reach zero, and sets the
 * looping sound's volume and pitch. After that, gas on an unlit burner counts toward ignition, and
 * a lit burner advances the flame animation. The nested Handle turns mouse drags or held key
 * mappings into a GasAmount in 0..1 and drains it while a given Bowl reports Full. Only one
 * looping sound is kept at a time: PlayGas and PlayFlame stop the previous one, and closing the
 * element stops it.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewUI;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.NewUI.Apothecary
{
    class Bunsen : UIElementBase
    {
        private bool right;
        public float FlameSize { get; private set; }
        private Handle handle;
        /// <summary>
        /// At 0.66 or more the flame switches to the hot animation frames 6 to 9, and the sound
        /// moves to a fixed volume and raised pitch.
        /// </summary>
        public bool HotFlame {get {return FlameSize >= 0.66f;}}
        /// <summary>
        /// Counts updates and drives the horizontal flip flicker of the flame.
        /// </summary>
        private int frames;
        private bool lit;
        /// <summary>
        /// Counts updates with gas open while unlit and times the ignition clicks.
        /// </summary>
        private int lightCounter;
        private UISprite bunsenSprite, flameSprite;
        /// <summary>
        /// Pixels that the burner, flame and handle are lifted on ignition. It decays by one per
        /// update.
        /// </summary>
        private int bounce;
        /// <summary>
        /// Fractional slice index of the flame sheet.
        /// </summary>
        private float flameFrame;
        private SoundEffectInstance sound;

        public Bunsen(UIElementBase parent, Point location, bool right, Bowl bowl, MappingLookup lowerButton, MappingLookup raiseButton)
            : base(parent, new Rectangle(location, new Point(96, 80)), false)
        {
            this.right = right;
            bunsenSprite = new UISprite(this, "UI_Apothecary", "bunsen", new Point(0, 16))
            {
                HAlign = HAligns.Center,
                VAlign = VAligns.Bottom
            };
            flameSprite = new UISprite(this, "UI_Apothecary", "bunsen_flame", new Point(0, -64))
            {
                HAlign = HAligns.Center,
                VAlign = VAligns.Bottom,
                Visible = false
            };
            // Splits the flame sheet into 11 columns by 1 row, so CurrentSliceX selects a frame.
            flameSprite.Sprite.Slice(11, 1);

            handle = new Handle(this, bowl, lowerButton, raiseButton)
            {
                HAlign = HAligns.Center,
                VAlign = VAligns.Bottom
            };
            // The gas loop starts at once, and UpdateHandle keeps its volume at 0 until gas is
            // open.
            PlayGas();
            OnClose += StopSound;
        }

        private void StopSound()
        {
            if(sound != null)
                SoundManager.StopLoopingSound(sound);
        }

        public Bunsen(UIElementBase parent, Point location, PotionBoiler potionBoiler, MappingLookup lowerButton, MappingLookup raiseButton)
            : base(parent, new Rectangle(location, new Point(96, 80)), false)
        {
            bunsenSprite = new UISprite(this, "UI_Apothecary", "bunsen", new Point(0, 16))
            {
                HAlign = HAligns.Center,
                VAlign = VAligns.Bottom
            };
            flameSprite = new UISprite(this, "UI_Apothecary", "bunsen_flame", new Point(0, -64))
            {
                HAlign = HAligns.Center,
                VAlign = VAligns.Bottom,
                Visible = false
            };
            flameSprite.Sprite.Slice(11, 1);

            handle = new Handle(this, potionBoiler, lowerButton, raiseButton)
            {
                HAlign = HAligns.Center,
                VAlign = VAligns.Bottom
            };
            PlayGas();
            OnClose += StopSound;
        }

        protected override void Update()
        {
            UpdateHandle();

            // With gas open and unlit, the chk sound plays at counts 12, 24 and 36, and ignition
            // follows at count 45.
            if (handle.GasAmount > 0 && !lit)
            {
                lightCounter++;
                if (lightCounter % 12 == 0 && lightCounter > 8 && lightCounter <= 36)
                    SoundManager.PlaySound("ApothecaryBunsenChk");

                if (lightCounter > 44)
                    Light();
            }

            if (lit)
            {
                if (!HotFlame)
                {
                    // A cool flame cycles frames 1 to 5, stepping 0.25 to 1.0 per update by
                    // FlameSize. For example, FlameSize 0.5 gives 0.625. A value of 7 or more,
                    // coming back from the hot range, restarts at 1, and 6.2 wraps to 1.2.
                    flameFrame += 0.25f + FlameSize * 0.75f;
                    if (flameFrame >= 7)
                        flameFrame = 1;
                    if (flameFrame >= 6)
                        flameFrame -= 5;

                    flameSprite.Visible = true;
                }
                else
                {
                    // A hot flame loops frames 6 to 9 at a fixed 0.25 step. Entering from below
                    // jumps straight to 6, and 10 wraps to 6.
                    flameFrame += 0.25f;
                    if (flameFrame < 6)
                        flameFrame = 6;
                    if (flameFrame >= 10)
                        flameFrame -= 4;
                }
                // Because steps are 0.25, the flame is hidden on the update where flameFrame is
                // whole (6.0 gives 24 % 4 = 0), giving a one-in-four flicker.
                if (HotFlame)
                    flameSprite.Visible = (int)(flameFrame * 4) % 4 > 0;
            }
            flameSprite.Sprite.CurrentSliceX = (int)flameFrame;
            // Base offsets of 16, -64 and 24 keep the three parts aligned, and bounce lifts them
            // together: 2, then 1, then 0.
            bunsenSprite.Offset.Location = new Point(0, 16 - bounce);
            flameSprite.Offset.Location = new Point(0, -64 - bounce);
            handle.Offset.Location = new Point(0, 24 - bounce);
            if (bounce > 0)
                bounce--;
        }

        private void PlayGas()
        {
            // Stops the current loop first, so the gas and flame loops never overlap.
            if(sound != null)
                SoundManager.StopLoopingSound(sound);
            sound = SoundManager.PlayLoopingSound("ApothecaryBunsenGas", 0);
        }

        private void PlayFlame()
        {
            if(sound != null)
                SoundManager.StopLoopingSound(sound);
            sound = SoundManager.PlayLoopingSound("ApothecaryBunsen", 0);
            // A one-shot ignite sound plays over the new flame loop.
            SoundManager.PlaySound("ApothecaryBunsenIgnite");
        }

        private void Light()
        {
            lit = true;
            flameSprite.Visible = true;
            flameFrame = 1;
            // Resetting here makes the next gas opening after Unlight repeat the full click
            // sequence.
            lightCounter = 0;
            bounce = 2;
            PlayFlame();
        }

        private void Unlight()
        {
            lit = false;
            flameSprite.Visible = false;
            lightCounter = 0;
            PlayGas();
        }

        private void UpdateHandle()
        {
            if (lit)
                FlameSize += MathHelper.Clamp((handle.GasAmount - FlameSize) * 0.35f, -0.05f, 0.05f);

            // The flame only goes out once it has shrunk to about zero and the lever is fully
            // closed.
            if (lit && FlameSize <= 0.005f && handle.GasAmount == 0)
                Unlight();

            if (lit)
                sound.Volume = MathHelper.Clamp(HotFlame ? 0.75f : (0.25f + FlameSize * 0.5f), 0, 1);
            else
                sound.Volume = handle.GasAmount > 0 ? MathHelper.Clamp(handle.GasAmount * 0.5f, 0, 1) : 0;

            // Pitch closes 40% of the gap per update, toward 0.5 when hot and toward 0 otherwise.
            sound.Pitch += (((lit && HotFlame) ? 0.5f : 0) - sound.Pitch) * 0.4f;
            frames++;
            // The flame is mirrored for 4 updates out of every 8.
            flameSprite.Sprite.SpriteEffect = ((frames % 8) < 4) ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
        }

        class Handle : UIElementBase
        {
            /// <summary>
            /// Lever position, kept in 0..1.
            /// </summary>
            public float GasAmount { get; private set; }
            private Bowl bowl;
            private PotionBoiler potionBoiler;
            private Point clickOffset;
            private NewSprite leverSprite;
            private MappingLookup lowerButton;
            private MappingLookup raiseButton;
            /// <summary>
            /// Value at the moment of grabbing; drags are applied relative to it.
            /// </summary>
            private float amountOnGrab;
            /// <summary>
            /// Last click sound, stopped before a new one starts so that clicks don't stack.
            /// </summary>
            private SoundEffectInstance click;
            private bool grabbed;

            public Handle(UIElementBase parent, Bowl bowl, MappingLookup lowerButton, MappingLookup raiseButton)
                : base(parent, new Rectangle(0, 24, 64, 48), false)
            {
                this.bowl = bowl;
                this.lowerButton = lowerButton;
                this.raiseButton = raiseButton;
                leverSprite = new UISprite(this, new Point(5, 0)) { TutorialFlash = true }.Sprite.SetAnimation("apothecary_bunsen_lever");
            }

            public Handle(UIElementBase parent, PotionBoiler potionBoiler, MappingLookup lowerButton, MappingLookup raiseButton)
                : base(parent, new Rectangle(0, 24, 64, 48), false)
            {
                this.potionBoiler = potionBoiler;
                this.lowerButton = lowerButton;
                this.raiseButton = raiseButton;
                leverSprite = new UISprite(this, new Point(5, 0)) { TutorialFlash = true }.Sprite.SetAnimation("apothecary_bunsen_lever");
            }

            protected override void Update()
            {
                // The constructors set only one of bowl or potionBoiler. A boiler always allows
                // use, while a bowl allows it only when not Full.
                if(bowl != null)
                    UpdateUse(!bowl.Full);
                if(potionBoiler != null)
                    UpdateUse(true);

                int frame = leverSprite.Animation.CurrentFrame;
                // The lever frame is interpolated from GasAmount, and any frame change plays a
                // click whose last argument rises from -0.1 at frame 0 toward 0.1.
                leverSprite.Animation.SetFrameLerp(GasAmount, leverSprite);

                if (leverSprite.Animation.CurrentFrame != frame)
                {
                    if (click != null)
                        click.Stop();

                    click = SoundManager.PlaySound("ApothecaryBunsenClick", 0.25f, -0.1f + ((float)leverSprite.Animation.CurrentFrame / leverSprite.Animation.TotalFrames) * 0.2f);
                }
            }

            private void UpdateUse(bool allowUse)
            {
                // A grab starts only on a fresh press over the handle while use is allowed.
                if (allowUse && MouseOver(true) && BaseGame.mouseInput.MouseLeftButtonJustPressedAndCancel)
                {
                    grabbed = true;
                    amountOnGrab = GasAmount;
                    clickOffset = Position.Location - MousePosition;
                }
                if (grabbed)
                {
                    // The X term divided by 48 is added to the value at grab, so 48 px of it spans
                    // the whole range. For example, 24 px adds 0.5.
                    GasAmount = MathHelper.Clamp(amountOnGrab + (MousePositionInside.X + clickOffset.X) / 48f, 0, 1);
                    if (!BaseGame.mouseInput.mouseLeftPressed)
                        grabbed = false;
                }
                else
                {
                    // Keys only act when no drag is in progress, moving 0.02 per update, so a full
                    // sweep takes 50 updates.
                    if (GameStatePlayGame.keybindings.IsMappingDown(raiseButton))
                        GasAmount += 0.02f;
                    if (GameStatePlayGame.keybindings.IsMappingDown(lowerButton))
                        GasAmount -= 0.02f;

                    GasAmount = MathHelper.Clamp(GasAmount, 0, 1);
                }

                // When use is not allowed, this drain of 0.05 per update is applied after drags
                // and keys, emptying a full lever in 20 updates.
                if (!allowUse)
                    GasAmount = MathHelper.Max(GasAmount - 0.05f, 0f);
            }
        }
    }
}
