/*
 * Shows one mail message as an envelope that is pressed open to reveal its letter and, when the
 * mail links a GiftMail, a gift. SetMail loads a message, resets the animation and joins its
 * paragraphs into the letter label through a shared static StringBuilder. Pressing the envelope
 * calls OpenEnvelope, which reports the mail to the mailbox. Once the mail reports Opened, each
 * Update call advances lerpOpen from 0 to 2 in steps of 0.02. That value drives the wax, flaps,
 * letter, envelope drop, sounds and scroll bar. MustReceiveGift is shared by SetMail,
 * ReadyToCloseB and OpenGift, so a pending gift is always handed out before the screen switches
 * mail or closes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;

namespace TopDownEditor.NewUI.Screens {
    class Mail : UIElementBase {
        UISprite flap;
        UISprite flap2;
        UISprite gift;
        UISim sim;

        /// <summary>
        /// Mail currently shown; SetMail compares against it to decide between reloading and
        /// opening the same envelope.
        /// </summary>
        TopDownEditor.Mail mail;

        UIElementBase wax;
        UIElementBase waxTop;
        UIElementBase waxBottom;
        UINineSlice smallLetter;

        /// <summary>
        /// The back, letter and front layers are created in this order, so the letter draws between
        /// the two envelope halves.
        /// </summary>
        UIEmpty envelopeBackBase;
        UIEmpty envelopeFrontBase;
        UIEmpty envelopeLetterBase;
        UINineSlice letterScroller;
        UILabel mainText;

        UIFeature_Pressable pressable;
        UI_ControlHint openGiftHint;
        bool singleMail;

        /// <summary>
        /// Loaded once a mail has been received, until granted onto the player.
        /// </summary>
        public bool MustReceiveGift { get; private set; }
        /// <summary>
        /// Opening progress from 0 (sealed) to 2 (fully open); at 0.02 per Update the full
        /// animation takes 100 updates.
        /// </summary>
        float lerpOpen = 0f;
        bool createdCloseButton = false;

        /// <returns>Whether this mail is actively playing the opening animation.</returns>
        public bool Opening { get { return lerpOpen > 0 && lerpOpen < 2; } }
        /// <summary>
        /// Shared by every instance, so SetMail clears it right after reading it.
        /// </summary>
        static System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

        /// <param name="singleMail">whether this is a single message or an inbox.</param>
        public Mail(UIElementBase parent, bool singleMail = false) : base(parent, new Rectangle(singleMail ? 0 : 216, 0, 384, 360), false) {
            this.singleMail = singleMail;

            envelopeBackBase = new UIEmpty(this, new Rectangle(0, 112, 384, 192));
            // Clips its children so the rising letter is cut off at this layer's bounds, whose
            // height Update recomputes every frame.
            envelopeLetterBase = new UIEmpty(this, new Rectangle(0, 0, 400, 192)) { ScissorChildren = true };
            envelopeFrontBase = new UIEmpty(this, new Rectangle(0, 112, 384, 192));

            new ThreeSlice(envelopeBackBase, "UI/MailBox", "envelope_back", Point.Zero, 384, null, 0);

            letterScroller = new UINineSlice(envelopeLetterBase, UINineSlice.Types.Invisible, new Rectangle(0, 114, 384, 226), UINineSliceBase.Modes.WatermarkWithHighlight, true, ScrollBar.Styles.Inventory) {
                ScissorChildren = false,
                SnapToNotches = false
            };
            // Update sets the scroll bar's visibility each frame from the opening progress and
            // text height.
            letterScroller.ScrollBar.ManuallySetVisibility = true;
            letterScroller.ScrollBar.AlwaysScrollWithSecondaryThumbstick = true;
            smallLetter = new UINineSlice(letterScroller, UINineSlice.Types.Letter_Small, new Rectangle(0, 0, 384, 188), UINineSliceBase.Modes.StretchVertical, true, ScrollBar.Styles.Inventory);
            mainText = new UILabel(smallLetter, "",
                new Rectangle(24, 24, 336, 140), UILabel.TextHAlignments.None, UILabel.TextVAlignments.None,
                int.MaxValue, UILabel.WriteStyles.FromTop, TextStyleEnum.MailBox, false, true) { DoNotQueue = true };

            // Pinned to the scroller's bottom-right corner and not moved by scrolling.
            gift = new UISprite(letterScroller, "UI/MailBox", "gift", new Point(-16, -16)) {
                IgnoreParentChildOffset = true
            }.Align(Aligns.BottomRight) as UISprite;
            var a = gift.AddFeature(new UIFeature_Pressable(gift, UIManagerBase.Actions.None)) as UIFeature_Pressable;
            a.Clicked += () => {
                // Clicks on a hidden gift are ignored, so a gift already handed out cannot be
                // opened twice.
                if (gift.Visible) OpenGift(false);
            };

            // Update shows this hint only when the gift is visible, a controller was used last and
            // the envelope is fully open.
            openGiftHint = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Mail_OpenGift", UIManager.Actions.Accept);

            new ThreeSlice(envelopeFrontBase, "UI/MailBox", "envelope_front", Point.Zero, 384, null, 0, false);

            flap = new UISprite(envelopeFrontBase, "UI/MailBox", "envelope_lid_0", new Point(1, -100));
            flap.SetAnimation("UI/MailBox", "envelope_lid", false);
            // Mirrored second half of the lid, placed at half the envelope width (192 of 384);
            // Update copies flap's frame and Y offset onto it.
            flap2 = new UISprite(envelopeFrontBase, "UI/MailBox", "envelope_lid_0", new Point(192, -100)) {
                SpriteEffect = SpriteEffects.FlipHorizontally
            };
            flap2.SetAnimation("UI/MailBox", "envelope_lid", false);

            wax = (new UISprite(envelopeFrontBase, "UI/MailBox", "wax_back")).Align(Aligns.Center);
            // Portrait inside the seal, shown by SetMail only for a sender found in
            // PermanentSimLookup.
            sim = (new UISim(wax, 0, new Point(-13, -10)) { Visible = false }).Align(Aligns.Center) as UISim;
            new UISprite(wax, "UI/MailBox", "wax_front");

            // Broken seal halves parented to the screen itself, not the envelope, so they fly off
            // on their own paths once the whole seal hides past lerpOpen 0.5.
            waxTop = ((new UISprite(this, "UI/MailBox", "wax_front_top", new Point(0, 32)) { Visible = false })).Align(Aligns.Center);
            waxBottom = ((new UISprite(this, "UI/MailBox", "wax_front_bottom", new Point(0, 32)) { Visible = false })).Align(Aligns.Center);

            pressable = AddFeature(new UIFeature_Pressable(
                this, UIManagerBase.Actions.Accept, null,
                UIFeature_Pressable.MouseClicks.LeftMouse,
                singleMail ? UIFeature_Pressable.ActiveModes.Active : UIFeature_Pressable.ActiveModes.Pressed
            )) as UIFeature_Pressable;
            pressable.Clicked += OpenEnvelope;
            pressable.StateChanged += StateChanged;
        }

        /// <summary>
        /// Plays the press sound only while the current mail is still unopened.
        /// </summary>
        void StateChanged() {
            if (mail != null && !mail.Opened && pressable.State == UIFeature_Pressable.States.Pressed) {
                SoundManager.Play("UI_Mail_Wax_Down");
            }
        }
        /// <summary>
        /// Does nothing without a mail or once it is opened; otherwise it decides whether the gift
        /// is shown and sets MustReceiveGift.
        /// </summary>
        private void OpenEnvelope() {
            if (mail != null && !mail.Opened) {
                GameStatePlayGame.player.ui_Mailbox.JustOpened(mail);
                if (mail.LinkedMail is GiftMail) {
                    MustReceiveGift = true;
                    gift.Visible = true;
                } else {
                    gift.Visible = false;
                }

                if (singleMail)
                    GameStatePlayGame.player.ui_Mailbox.LoadMails();
            }
        }
        /// <summary>
        /// Blocks closing while a gift is pending; OpenGift clears the flag, so the next close
        /// check returns Ready.
        /// </summary>
        protected override CloseStates ReadyToCloseB() {
            if (MustReceiveGift) {
                OpenGift(true);
                return CloseStates.NotReady;
            }
            return CloseStates.Ready;
        }
        /// <summary>
        /// Hides the gift and clears the pending flag before opening the gift screen on a new root
        /// that closes on any input.
        /// </summary>
        public void OpenGift(bool forceOnPlayer) {
            gift.Visible = false;
            MustReceiveGift = false;
            if (mail.LinkedMail != null) {
                var root = new MailGift(Manager.AddNewRoot(false, true, true), mail.LinkedMail as GiftMail, forceOnPlayer);
                root.Root.CloseOnAnyInput();
            }
        }
        /// <summary>
        /// Returns false when the mail is null or a pending gift was handed out instead; the mail
        /// is not switched in that case. Returns true otherwise.
        /// </summary>
        public bool SetMail(TopDownEditor.Mail mail, bool canOpen) {
            Visible = mail != null;
            if (MustReceiveGift) {
                OpenGift(Manager.UsingMouse);
                return false;
            }
            if (mail == null) {
                return false;
            }
            // Passing the same mail again only opens it when canOpen is set; a different mail
            // resets the whole envelope.
            if (this.mail == mail) {
                if (canOpen) {
                    OpenEnvelope();
                }
            } else {
                this.mail = mail;
                gift.Visible = false;
                openGiftHint.Visible = false;
                // A mail that was already opened jumps straight to 2, so its animation does not
                // replay.
                lerpOpen = mail.Opened ? 2 : 0;
                AnimateIn(AnimationTypes.SlideFromRight, 2, 1);

                // Empty paragraphs are skipped; each other one ends with a line break.
                foreach (string s in mail.Paragraphs) {
                    if (s.Length > 0) {
                        stringBuilder.AppendLine(s);
                    }
                }
                letterScroller.SetScroll(Vector2.Zero, true);
                mainText.SetText(stringBuilder.ToString());
                // The letter is at least 192 tall; for example, text 300 high gives 300 + 32 =
                // 332.
                smallLetter.Offset.Height = Math.Max(192, mainText.RenderedHeight + 32);
                stringBuilder.Clear();

                // The flaps go back to the front layer because Update moves them to the back layer
                // once lerpOpen passes 0.9.
                flap.SetParent(envelopeFrontBase, false);
                flap2.SetParent(flap.Parent, false);
                flap.SendSelfToBack();
                flap2.SendSelfToBack();

                SoundManager.Play("RecipeCard-Activate");
                Update();
            }

            // Runs for both new and repeated mail, so the portrait is refreshed either way.
            if (SimManager.PermanentSimLookup.ContainsKey(mail.NPCID)) {
                sim.SetSim(mail.NPCID, UISim.Specials.None, NewSprite.Origins.MiddleCenter);
                sim.Visible = true;
            } else {
                sim.Visible = false;
            }

            return true;
        }
        protected override void Update() {
            // The seal sinks 1 pixel while pressed.
            wax.Offset.Y = wax.OriginalOffset.Y + ((pressable.State == UIFeature_Pressable.States.Pressed) ? 1 : 0);
            flap.Sprite.Animation.SetFrameLerp(0f, flap.Sprite);
            // Offsets are reset each frame so the opening steps below can reapply them from their
            // original values.
            envelopeBackBase.Offset.Y = envelopeBackBase.OriginalOffset.Y;
            envelopeFrontBase.Offset.Y = envelopeBackBase.Offset.Y;
            envelopeLetterBase.Offset.Y = envelopeLetterBase.OriginalOffset.Y;
            wax.Visible = lerpOpen <= 0.5f;
            waxBottom.Visible = !wax.Visible;
            waxTop.Visible = !wax.Visible;

            // The gift bobs up to 2 pixels on a sine of the frame count, one cycle about every 63
            // frames (2π / 0.1).
            gift.Offset.Y = gift.OriginalOffset.Y + (int)(Math.Sin(BaseGame.UpdateFrames * 0.1f) * 2);

            openGiftHint.Visible = gift.Visible && BaseGame.LastUsedController && lerpOpen >= 2;

            // The scroll bar appears only after lerpOpen reaches 1.5 and only for long text: with
            // the scroller 226 tall, the text must be at least 266.
            if (lerpOpen < 1.5f || mainText.RenderedHeight < letterScroller.Offset.Height + 40) {
                letterScroller.SetScroll(Vector2.Zero, true);
                letterScroller.ScrollBar.Visible = false;
            } else {
                letterScroller.ScrollBar.Visible = true;
            }

            if (mail?.Opened == true) {
                // Holds the previous progress so each sound fires once, on the frame its threshold
                // is crossed.
                var w = lerpOpen;
                lerpOpen = Math.Min(lerpOpen + 0.02f, 2);
                if (lerpOpen < 0.3f) {
                    // Below 0.3 the flap and seal jitter in opposite directions, switching every 2
                    // frames.
                    flap.Offset.Y = flap.OriginalOffset.Y + (BaseGame.UpdateFrames % 4 < 2 ? 1 : 0);
                    wax.Offset.Y = wax.OriginalOffset.Y + (BaseGame.UpdateFrames % 4 < 2 ? -1 : 0);
                    if (w <= 0)
                        SoundManager.Play("RecipeCard-Activate");
                }
                if (lerpOpen > 0.4f && w <= 0.4f) {
                    SoundManager.Play("UI_Mail_Wax");
                }
                if (lerpOpen > 0.5f) {
                    // The amount runs past 1, so the halves keep spreading: at lerpOpen 2, Lerp(0,
                    // -32, 1.5) gives -48.
                    waxTop.Offset.X = (int)MathHelper.Lerp(0, -32, lerpOpen - 0.5f);
                    waxBottom.Offset.X = (int)MathHelper.Lerp(0, 32, lerpOpen - 0.5f);
                    waxTop.Offset.Y = (int)PennerDoubleAnimation.BackEaseIn(lerpOpen - 0.5f, waxTop.OriginalOffset.Y, 240, 1);
                    // Both halves start from waxTop's original Y; the bottom half falls 200
                    // instead of 240.
                    waxBottom.Offset.Y = (int)PennerDoubleAnimation.BackEaseIn(lerpOpen - 0.5f, waxTop.OriginalOffset.Y, 200, 1);
                }
                if (lerpOpen > 0.6f) {
                    flap.Offset.Y = flap.OriginalOffset.Y;
                    // The lid frame eases from 0 to 1 on a sine curve over lerpOpen 0.6 to 1.4,
                    // since 0.8 × 1.25 = 1.
                    flap.Sprite.Animation.SetFrameLerp((float)Math.Sin(Math.Min(1, (lerpOpen - 0.6f) * 1.25f) * Math.PI * 0.5f), flap.Sprite);
                }

                if (lerpOpen > 0.75f && w <= 0.75f) {
                    SoundManager.Play("UI_Paper_Slide", 0.25f);
                    SoundManager.Play("RecipeBook-Turn");
                }
                if (lerpOpen > 0.9f) {
                    // The letter rises 48 pixels with an overshoot between 0.9 and 1.75, where the
                    // time is clamped at 0.85. The flaps move behind it at the same point.
                    envelopeLetterBase.Offset.Y = (int)PennerDoubleAnimation.BackEaseOut(Math.Min(0.85f, lerpOpen - 0.9f), envelopeLetterBase.OriginalOffset.Y, -48, 0.85f);
                    flap.SetParent(envelopeBackBase, false);
                    flap2.SetParent(envelopeBackBase, false);
                }
                if (lerpOpen >= 1) {
                    // From 1 to 2 the envelope drops out of view: at 1, sin(-π/2) = -1 gives 0; at
                    // 2, sin(0) = 0 gives 360. It starts slowly and speeds up.
                    envelopeBackBase.Offset.Y = envelopeBackBase.OriginalOffset.Y + (int)((1 + Math.Sin((-2 + lerpOpen) * Math.PI * 0.5f)) * 360);
                    envelopeFrontBase.Offset.Y = envelopeBackBase.Offset.Y;
                }

                // The close hint is created once, after the full animation and only in single-mail
                // mode.
                if (lerpOpen >= 2 && singleMail && !createdCloseButton) {
                    if (singleMail) {
                        var b = new UI_ControlHint(Root, UIRoot.Corners.TopLeft, "UI_Close", UIManager.Actions.Cancel);
                        b.Activated += Manager.RequestCloseRoot;
                    }
                    createdCloseButton = true;
                }
            } else {
                flap.Offset.Y = flap.OriginalOffset.Y;
            }
            flap2.Offset.Y = flap.Offset.Y;
            // The mirrored half follows the first lid's frame.
            flap2.Sprite.Animation.SetFrame(flap.Sprite.Animation.CurrentFrame, flap2.Sprite);
            envelopeFrontBase.Offset.Y = envelopeBackBase.Offset.Y;

            // The letter's clip area grows as the envelope falls: fully open gives 192 + 360 + 64
            // + 0 = 616.
            envelopeLetterBase.Offset.Height = envelopeLetterBase.OriginalOffset.Height
                + (envelopeBackBase.Offset.Y - envelopeBackBase.OriginalOffset.Y)
                + 64 + envelopeLetterBase.OriginalOffset.Y;

            UpdatePosition(true);
        }
    }
}
