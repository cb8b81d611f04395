/*
 * Draws the time-of-day overlay in one of two forms. With the Clock fairweather item it shows a
 * rotating clockwork dial, an hour label, a day-of-week marker and a mail marker. Without it, it
 * shows a dandelion head whose twelve seeds blow away one by one as the hours pass. BeginDandelion
 * resets every seed to Ready and animates the head in. After that, each seed's Update moves it
 * through Ready, Active, Blowing, Gone and Finished as the current hour reaches its number and
 * moves on, and UpdateDandelion animates the head out once no seed is left unfinished.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Overlays
{
    internal class Clocks : UIElementBase
    {
        /// <summary>
        /// One seed on the dandelion dial, placed at the hour position given by number (1 to 12 in
        /// this overlay). In Clock use it advances its own state from the game time. In WakeUpTime
        /// use it only switches between its small and big sprites to mark the hours up to
        /// WakeUpTime.
        /// </summary>
        public class DandelionSeed : UIElementBase
        {
            /// <summary>
            /// Update relies on this declared order: casting State to int and testing it against 2
            /// treats Ready, Active and Blowing as still on the dial.
            /// </summary>
            public enum States
            {
                Ready,
                Active,
                Blowing,
                Gone,
                Finished
            }

            public enum Uses
            {
                Clock,
                WakeUpTime
            }

            private Uses use;

            private int number;

            private string mainSprite;

            private string bigSprite;

            private Vector2 velocity;

            /// <summary>
            /// Extra displacement from the seed's resting spot, used for the shake and the
            /// blow-away drift; Reset sets it back to zero.
            /// </summary>
            private Vector2 position;

            /// <summary>
            /// Progress of the bounce-in from 0 to 1; it grows by 0.015 per update, so it settles
            /// after about 67 updates.
            /// </summary>
            private float lerpIn;

            private UISprite sprite;

            public States State { get; private set; }

            public int WakeUpTime { get; set; }

            /// <summary>
            /// Hour angle in radians plus a quarter turn: number 3 gives 3/12·2π + π/2 = π, and
            /// number 12 gives 2.5π, which points the same way as π/2.
            /// </summary>
            private float Angle => number / 12f * ((float)Math.PI * 2f) + (float)Math.PI / 2f;

            public DandelionSeed(UIElementBase parent, int number, Uses use)
                : base(parent, new Rectangle(0, 0, 0, 0), false)
            {
                this.number = number;
                this.use = use;
                // Picks one of three sprite variants by number % 3, so number 4 gives 1 and uses
                // dandelion_1; any use other than Clock takes the dark_ set.
                mainSprite = ((use != Uses.Clock) ? ((number % 3 != 0) ? ((number % 3 != 1) ? "dandelion_dark_2" : "dandelion_dark_1") : "dandelion_dark_0") : ((number % 3 != 0) ? ((number % 3 != 1) ? "dandelion_2" : "dandelion_1") : "dandelion_0"));
                bigSprite = ((number % 3 != 0) ? ((number % 3 != 1) ? "dandelion_big_2" : "dandelion_big_1") : "dandelion_big_0");
                bigSprite = ((number % 3 != 0) ? ((number % 3 != 1) ? "dandelion_big_2" : "dandelion_big_1") : "dandelion_big_0");
                sprite = ((UIElementBase)new UISprite(this, "UI/Clocks", mainSprite, Point.Zero)).Align((Aligns)4) as UISprite;
                sprite.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                // Seeds 3 to 5 turn a quarter, 6 to 8 a half and 9 to 11 three quarters; seeds 1,
                // 2 and 12 keep zero rotation.
                if (number < 12)
                {
                    if (number >= 9)
                    {
                        sprite.Rotation = (float)Math.PI * 1.5f;
                    }
                    else if (number >= 6)
                    {
                        sprite.Rotation = (float)Math.PI;
                    }
                    else if (number >= 3)
                    {
                        sprite.Rotation = (float)Math.PI / 2f;
                    }
                }
                // Seeds start Finished and hidden, so nothing shows until Reset is called.
                End();
            }

            public void End()
            {
                State = States.Finished;
                base.Visible = false;
            }

            /// <summary>
            /// Puts the seed back on the dial with its small sprite and restarts the bounce-in from
            /// 0. Clearing velocity matters because the Blowing step only sets a launch velocity
            /// while velocity is zero.
            /// </summary>
            public void Reset()
            {
                State = States.Ready;
                sprite.SetSprite("UI/Clocks", mainSprite);
                base.Visible = true;
                velocity = Vector2.Zero;
                position = Vector2.Zero;
                lerpIn = 0f;
            }

            protected override void Update()
            {
                // The bounce-in advances in every state and use, capped at 1.
                lerpIn = Math.Min(1f, lerpIn + 0.015f);
                switch (use)
                {
                    case Uses.Clock:
                    {
                        // Maps the 24-hour TimeOfDay onto dial numbers 1 to 12: 15 gives 3, and
                        // both 0 and 12 give 12.
                        int hourOnDial = GameStatePlayGame.TimeOfDay % 12;
                        if (hourOnDial == 0)
                        {
                            hourOnDial = 12;
                        }
                        if ((int)State <= 2 && hourOnDial == number)
                        {
                            // A Ready seed reached by the current hour switches to its big sprite
                            // and becomes Active. Seeds for hours not reached yet stay Ready.
                            if (State == States.Ready)
                            {
                                sprite.SetSprite("UI/Clocks", bigSprite);
                                if (use == Uses.Clock)
                                {
                                    State = States.Active;
                                }
                                break;
                            }
                            if (State == States.Active)
                            {
                                int minutesPassed = (int)GameStatePlayGame.GetMinutesPassed();
                                // In the last five minutes of its hour the seed shakes. The
                                // sine-based jitter runs from -2 to 2, and Math.Min(-1, jitter)
                                // keeps the move along Angle at -1 or -2, never zero.
                                if (minutesPassed >= 55)
                                {
                                    int jitter = (int)Math.Round(Math.Sin(Root.Frames * 0.3f) * 2.0);
                                    position = VectorMath.Move(Angle, Math.Min(-1, jitter));
                                }
                                break;
                            }
                        }
                        else if (State == States.Active)
                        {
                            // Once the hour moves on, an Active seed starts blowing. A Blowing
                            // seed keeps drifting even when the hour matches it again, because it
                            // falls through to the block below.
                            State = States.Blowing;
                        }
                        if (State == States.Blowing)
                        {
                            if (velocity == Vector2.Zero)
                            {
                                // Launches once at half a pixel per update along the reversed
                                // Angle. After that, each update adds 0.005 to X and damps Y by
                                // 1%, so the seed curves off to the right.
                                velocity = VectorMath.Move(Angle, -0.5f);
                            }
                            velocity.X += 0.005f;
                            velocity.Y *= 0.99f;
                            position += velocity;
                            // Drifting past 100 pixels to the right hides the seed. Gone turns
                            // into Finished in the same update, and Finished is the state
                            // UpdateDandelion counts.
                            if (position.X > 100f)
                            {
                                State = States.Gone;
                                base.Visible = false;
                            }
                        }
                        if (State == States.Gone)
                        {
                            State = States.Finished;
                        }
                        break;
                    }
                    case Uses.WakeUpTime:
                    {
                        // Starts one hour after now and walks forward up to 12 hours, enlarging
                        // this seed when the walked hour mod 12 equals its number, and stops at
                        // the hour after WakeUpTime. For example, TimeOfDay 6 and WakeUpTime 8
                        // walk hours 7 and 8, so seeds 7 and 8 turn big and the loop stops at 9.
                        int hour = (GameStatePlayGame.TimeOfDay + 1) % 24;
                        // Resets to the small sprite first, so a seed outside the walked range
                        // does not stay big from an earlier update.
                        sprite.SetSprite("UI/Clocks", mainSprite);
                        for (int i = 0; i < 12; i++)
                        {
                            if (hour % 12 == number)
                            {
                                sprite.SetSprite("UI/Clocks", bigSprite);
                            }
                            hour++;
                            if (hour == 24)
                            {
                                hour = 0;
                            }
                            if (hour == (WakeUpTime + 1) % 24)
                            {
                                break;
                            }
                        }
                        break;
                    }
                }
                // Offset is half the sprite's source size, plus the shake or drift position, plus
                // the bounce-in. The Penner BounceEaseOut eases the radius from 12 to 0 as lerpIn
                // goes from 0 to 1, so each seed drops inward along Angle and bounces to rest.
                Offset.Location = (sprite.Sprite.SpriteFrame.SourceSize.ToVector2() / 2f).ToPoint() + position.ToPoint() + VectorMath.Move(Angle, (float)PennerDoubleAnimation.BounceEaseOut(lerpIn, 12.0, -12.0, 1.0)).ToPoint();
            }
        }

        private const string SpriteGroup = "UI/Clocks";

        private int startHour;

        private UIElementBase dandelionBase;

        private UIElementBase clockworkBase;

        private UIElementBase waterman;

        private DandelionSeed[] dandelionSeeds;

        private UILabel text;

        private UISprite clockworkLeft;

        private UISprite clockworkRight;

        private UISprite clockworkOutlines1;

        private UISprite clockworkOutlines2;

        private UISprite clockworkOutlines3;

        private UIElementBase dayOfWeek;

        /// <summary>
        /// True while any seed has not reached Finished; only UpdateDandelion recomputes it, and
        /// only when the dandelion setting is on.
        /// </summary>
        public bool DandelionClockActive { get; private set; }

        public Clocks(UIElementBase parent)
            : base(parent, false)
        {
            base.IgnoreMouseover = true;
            // The dandelion root and the clockwork root sit at the same X, with the clockwork 18
            // pixels higher; Update shows one of them and hides the other.
            dandelionBase = ((UIElementBase)new UIEmpty(this, new Rectangle(-48, 48, 0, 0))).Align((Aligns)2);
            clockworkBase = ((UIElementBase)new UIEmpty(this, new Rectangle(-48, 30, 0, 0))).Align((Aligns)2);
            UIElementBase dandelionMiddle = ((UIElementBase)new UISprite(dandelionBase, "UI/Clocks", "dandelion_middle", Point.Zero)).Align((Aligns)4);
            dandelionSeeds = new DandelionSeed[12];
            // Seeds are numbered 1 to 12 but stored at index number - 1. They are children of the
            // middle sprite, so they are centred on it.
            for (int i = 1; i <= 12; i++)
            {
                dandelionSeeds[i - 1] = new DandelionSeed(dandelionMiddle, i, DandelionSeed.Uses.Clock).Align((Aligns)4) as DandelionSeed;
            }
            // Every clockwork layer is placed at (21,21) with origin 21.5, so all of them rotate
            // about the same centre point.
            UISprite clockworkCentre = ((UIElementBase)new UISprite(clockworkBase, "UI/Clocks", "clockwork_centre", new Point(21, 21))).Align((Aligns)4) as UISprite;
            clockworkCentre.Sprite.SetOrigin(new Vector2(21.5f));
            clockworkLeft = ((UIElementBase)new UISprite(clockworkBase, "UI/Clocks", "clockwork_day1", new Point(21, 21))).Align((Aligns)4) as UISprite;
            clockworkLeft.Sprite.SetOrigin(new Vector2(21.5f));
            clockworkRight = ((UIElementBase)new UISprite(clockworkBase, "UI/Clocks", "clockwork_day2", new Point(21, 21))).Align((Aligns)4) as UISprite;
            clockworkRight.Sprite.SetOrigin(new Vector2(21.5f));
            clockworkOutlines1 = ((UIElementBase)new UISprite(clockworkBase, "UI/Clocks", "clockwork_outline", new Point(21, 21))).Align((Aligns)4) as UISprite;
            clockworkOutlines1.Sprite.SetOrigin(new Vector2(21.5f));
            clockworkOutlines2 = ((UIElementBase)new UISprite(clockworkBase, "UI/Clocks", "clockwork_outline", new Point(21, 21))).Align((Aligns)4) as UISprite;
            clockworkOutlines2.Sprite.SetOrigin(new Vector2(21.5f));
            clockworkOutlines3 = ((UIElementBase)new UISprite(clockworkBase, "UI/Clocks", "clockwork_outline", new Point(21, 21))).Align((Aligns)4) as UISprite;
            clockworkOutlines3.Sprite.SetOrigin(new Vector2(21.5f));
            UIElementBase clockworkBackplate = ((UIElementBase)new UISprite(clockworkBase, "UI/Clocks", "clockwork_base", Point.Zero)).Align((Aligns)4);
            text = ((UIElementBase)new UILabel(clockworkBase, "12am", new Point(0, 12), (UILabel.TextHAlignments)1, (UILabel.TextVAlignments)0, int.MaxValue, (UILabel.WriteStyles)0, TextStyleEnum.NORMAL, false, null, true)).Align((Aligns)4) as UILabel;
            // A 5×3 green marker on the backplate; Update moves its X to show the day of the week.
            dayOfWeek = new UISolidColor(clockworkBackplate, new Rectangle(5, 46, 5, 3), new Color(74, 111, 34));
            waterman = ((UIElementBase)new UISprite(clockworkBase, "UI/Clocks", "waterman", new Point(0, 38))).Align((Aligns)7);
            waterman.Visible = false;
        }

        protected override void Update()
        {
            // Without the Clock item, only the dandelion logic runs and the clockwork stays
            // hidden; with the item, the dandelion root is hidden instead.
            if (!GameStatePlayGame.HasFairweatherItem(FairweatherItemID.Clock))
            {
                UpdateDandelion();
                clockworkBase.Visible = false;
                return;
            }
            dandelionBase.Visible = false;
            clockworkBase.Visible = true;
            ((UIElementBase)clockworkLeft).Visible = true;
            ((UIElementBase)clockworkRight).Visible = true;
            // The dial angle is the hours plus the minute fraction over a 12-hour turn, so a
            // 24-hour day turns the dial twice; then π + π/6 is added. For example, 3:30 gives π/2
            // + π/12 + π + π/6 = 21π/12.
            float dialAngle = GameStatePlayGame.TimeOfDay / 12f * ((float)Math.PI * 2f);
            dialAngle += (float)GameStatePlayGame.GetMinutesPassed() / 60f / 12f * ((float)Math.PI * 2f);
            dialAngle += (float)Math.PI / 2f;
            dialAngle += (float)Math.PI / 2f;
            dialAngle += (float)Math.PI / 6f;
            // The layers turn opposite to the angle. The second and third outlines are offset by
            // one and two hours' worth, π/6 and π/3.
            clockworkLeft.Rotation = 0f - dialAngle;
            clockworkRight.Rotation = 0f - dialAngle;
            clockworkOutlines1.Rotation = 0f - dialAngle;
            clockworkOutlines2.Rotation = 0f - dialAngle + (float)Math.PI / 6f;
            clockworkOutlines3.Rotation = 0f - dialAngle + (float)Math.PI / 3f;
            clockworkOutlines1.SetColor(Color.White * 0.6f);
            clockworkOutlines2.SetColor(Color.White * 0.6f);
            clockworkOutlines3.SetColor(Color.White * 0.6f);
            // The right half shows day art from hour 9 to 20 and the left half from hour 3 to 14,
            // two 12-hour windows set six hours apart.
            if (GameStatePlayGame.TimeOfDay >= 9 && GameStatePlayGame.TimeOfDay < 21)
            {
                clockworkRight.SetSprite("UI/Clocks", "clockwork_day2");
            }
            else
            {
                clockworkRight.SetSprite("UI/Clocks", "clockwork_night2");
            }
            if (GameStatePlayGame.TimeOfDay >= 15 || GameStatePlayGame.TimeOfDay < 3)
            {
                clockworkLeft.SetSprite("UI/Clocks", "clockwork_night1");
            }
            else
            {
                clockworkLeft.SetSprite("UI/Clocks", "clockwork_day1");
            }
            // Moves in 6-pixel steps: day 1 gives X 5 and day 7 gives 41, and day 8 wraps back to
            // 5. A CURRENT_DAY of 0 would give -1, because the C# % operator keeps the sign.
            dayOfWeek.Offset.X = 5 + (GameStatePlayGame.CURRENT_DAY - 1) % 7 * 6;
            text.SetText(StringCache.GetTime(GameStatePlayGame.TimeOfDay), false);
            // Hidden first on every update, so the marker disappears as soon as either condition
            // stops holding.
            waterman.Visible = false;
            if (GameStatePlayGame.HasFairweatherItem(FairweatherItemID.WatermanReminder) && GameStatePlayGame.player.HasNewMailsToRead())
            {
                waterman.Visible = true;
            }
        }

        /// <summary>
        /// Empty, so this overlay adds no drawing of its own.
        /// </summary>
        protected override void DrawUnique(BaseGame game, Color color)
        {
        }

        /// <summary>
        /// Ends every seed so none counts as active; the next UpdateDandelion then animates the
        /// head out.
        /// </summary>
        public void NewGame()
        {
            DandelionSeed[] seeds = dandelionSeeds;
            foreach (DandelionSeed dandelionSeed in seeds)
            {
                dandelionSeed.End();
            }
        }

        public void UpdateDandelion()
        {
            // With the setting off, the dandelion head is hidden.
            if (!Settings.DandelionClock)
            {
                dandelionBase.Visible = false;
                return;
            }
            // Cleared, then set again if any seed is not Finished, so a single seed still Blowing
            // keeps the head up.
            DandelionClockActive = false;
            DandelionSeed[] seeds = dandelionSeeds;
            foreach (DandelionSeed dandelionSeed in seeds)
            {
                if (dandelionSeed.State != DandelionSeed.States.Finished)
                {
                    DandelionClockActive = true;
                }
            }
            if (!DandelionClockActive)
            {
                // Only when every seed is Finished does the head pop out downward.
                dandelionBase.AnimateOut(AnimationTypes.PopOutDown, 1f, 3f, 0f, false, false, true);
            }
        }

        /// <summary>
        /// Steps every seed's Update once, on demand.
        /// </summary>
        public void ForceUpdateDandelionSeeds()
        {
            DandelionSeed[] seeds = dandelionSeeds;
            foreach (DandelionSeed dandelionSeed in seeds)
            {
                dandelionSeed.Update(game);
            }
        }

        /// <summary>
        /// Records the starting hour, puts every seed back to Ready, animates the head in and plays
        /// the dandelion sound; from then on the seeds' own updates drive the states.
        /// </summary>
        public void BeginDandelion()
        {
            startHour = GameStatePlayGame.TimeOfDay;
            DandelionSeed[] seeds = dandelionSeeds;
            foreach (DandelionSeed dandelionSeed in seeds)
            {
                dandelionSeed.Reset();
            }
            dandelionBase.AnimateIn((AnimationTypes)8, 1f, 1f, 0f, false, null, null);
            SoundManager.Play("UI_Dandelion", 1f, 0f, 0, (SoundManager.Types)0);
        }
    }
}
