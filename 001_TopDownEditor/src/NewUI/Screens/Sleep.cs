/*
 * Shows a sleep-time picker: a panel with an hour input, a time-of-day label, two sun/moon sprites
 * and twelve dandelion seeds, all run by a four-state machine. Every frame Update passes the
 * chosen hour to the seeds, steps the sun/moon frame toward a target picked from that hour, and
 * refreshes the label. The sleep hint calls TrySleep, which may show a warning popup first;
 * BeginSleep then enters FadeOut. LateDraw darkens the screen during FadeOut, the Sleep state
 * advances game time once through PlayerSleep, and FadeIn lightens the screen again before the
 * root closes.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using static TopDownEditor.NewUI.Overlays.Clocks;

namespace TopDownEditor.NewUI.Screens;

class Sleep : UIElementBase
{
    enum States
    {
        Selecting, FadeOut, Sleep, FadeIn
    }

    /// <summary>
    /// The declaration order matters, because TrySleep treats any state above Selecting as sleep
    /// already begun.
    /// </summary>
    States state = States.Selecting;
    UISprite sunMoon1;
    UISprite sunMoon2;
    int lastHour;
    /// <summary>
    /// The displayed frame walks toward the target one step every 3 frames, wrapping within 0 to
    /// 19.
    /// </summary>
    int targetSunMoonFrame;
    int sunMoonFrame;
    UILabel timeDescription;
    HourInput hour;
    /// <summary>
    /// When set, the Sleep state lengthens the duration until the clock reaches this hour.
    /// </summary>
    int? overrideHour;
    /// <summary>
    /// True when the hour last increased, and decides which way the sun/moon frames step.
    /// </summary>
    bool scrollDirection;

    bool begunSleep;
    /// <summary>
    /// Rises 0 to 1.5 in FadeOut, jumps to 2 in Sleep, then falls to 0 in FadeIn. LateDraw clamps
    /// it to 1 for opacity, so values above 1 hold full black.
    /// </summary>
    float fadeOut;

    UIElementBase panel;

    UIControlHintBase closeHint;
    UIControlHintBase sleepHint;

    DandelionSeed[] dandelionSeeds;

    /// <summary>
    /// Opens the screen on a new root with the cursor hidden, where clicks outside are blocked and
    /// focus is kept.
    /// </summary>
    public static void Open()
    {
        UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true, UIRoot.SoundSets.Generic, null);
        root.Cursor.CanBeVisible = false;
        root.ClickOutsideAction = UIRoot.ClickOutsideActions.BlockAndKeepFocus;
        new Sleep(root);
    }

    public Sleep(UIElementBase parent) : base(parent, false)
    {
        panel = new UIEmpty(Root, new Rectangle(0, -16, 120, 108)).Align(Aligns.Center);

        new ThreeSlice(panel, "UI/Sleep", "panel", new Point(0, 8), 120).Align(Aligns.Center);
        hour = new HourInput(panel, new Point(0, 40)).Align(Aligns.Top) as HourInput;
        timeDescription = new UILabel(panel, "", new Point(0, 54), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Horizontal, TextStyleEnum.DialogBox_Charname_Shadow).Align(Aligns.Top) as UILabel;

        new UILabel(panel, TextManager.Get("UI_Sleep_SetTime"), new Rectangle(0, 6, 48, 32), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.Horizontal, TextStyleEnum.DialogBox_Charname_Shadow, false, true) { LineHeight = 14 }.Align(Aligns.Top);

        sunMoon1 = new UISprite(panel, "UI/Sleep", "sun_1", new Point(4, 11));
        sunMoon1.SetAnimation("UI/Sleep", "sun", false, int.MaxValue);
        sunMoon2 = new UISprite(panel, "UI/Sleep", "sun_1", new Point(-4, 11)).Align(Aligns.Right) as UISprite;
        sunMoon2.SetAnimation("UI/Sleep", "sun", false, int.MaxValue);





        // The seeds hang 120 pixels below the panel top; each gets its index and is reset before
        // use.
        UIElementBase dandelion = new UIEmpty(panel, new Point(0, 120)).Align(Aligns.Top);
        dandelionSeeds = new DandelionSeed[12];
        for (int i = 0; i < dandelionSeeds.Length; i++)
        {
            dandelionSeeds[i] = new DandelionSeed(dandelion, i, DandelionSeed.Uses.WakeUpTime);
            dandelionSeeds[i].Reset();
        }
        new UISprite(dandelion, "UI/Clocks", "dandelion_middle", new Point(-1)).Align(Aligns.Center);


        Root.CentralBottomControlHintOffset = -56;
        sleepHint = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Sleep_SleepSave", ManagerActions.Press);
        sleepHint.Activated += TrySleep;
        closeHint = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Cancel", ManagerActions.MenuButton);
        // Cancel works only before sleep starts, so it can't interrupt the fade.
        closeHint.Activated += () =>
        {
            if (state == States.Selecting)
            {
                Manager.RequestCloseRoot();
            }
        };

        SetTargetFrame(true);
    }

    void TrySleep()
    {
        // Ignores the action once sleep has begun, so repeated presses don't restart it.
        if (state > States.Selecting)
        {
            return;
        }

        // With the default bedtime and a chosen hour from 23 to 5, a warning appears outside
        // sandbox. Confirming closes the popup and forces waking at 6; cancelling leaves the state
        // at Selecting.
        if (GameStatePlayGame.PLAYER_BEDTIME == GameStatePlayGame.PLAYER_DEFAULT_BEDTIME && (hour.Hour >= 23 || hour.Hour < 6))
        {
            if (!GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
            {
                PopUpBoxPrefab popup = new PopUpBoxPrefab(Manager.AddNewRoot(false, true, true, UIRoot.SoundSets.Generic), "UI_Sleep_ChildWarning", UIRoot.ClickOutsideActions.KeepOpen, true, UINineSlice.Types.Message_Generic, 320);
                popup.AddButton("UI_Sleep_Sleep", () =>
                {
                    Manager.RequestCloseRoot();
                    overrideHour = 6;
                    BeginSleep();
                });
                popup.AddCancelButton("UI_Cancel");

                return;
            }
        }

        BeginSleep();
    }

    void BeginSleep()
    {
        state = States.FadeOut;
    }

    /// <summary>
    /// Specific hours are matched first (4 and 5 give 14, 6 gives 16, 7 gives 18, 17 gives 2, 18
    /// gives 4, 19 and 20 give 6). Other hours use the light range, then 10 for late or early
    /// hours, otherwise 0.
    /// </summary>
    void SetTargetFrame(bool andSnapActualFrame)
    {
        if (hour.Hour == 4)
        {
            targetSunMoonFrame = 14;
        }
        else if (hour.Hour == 5)
        {
            targetSunMoonFrame = 14;
        }
        else if (hour.Hour == 6)
        {
            targetSunMoonFrame = 16;
        }
        else if (hour.Hour == 7)
        {
            targetSunMoonFrame = 18;
        }
        else if (hour.Hour == 17)
        {
            targetSunMoonFrame = 2;
        }
        else if (hour.Hour == 18)
        {
            targetSunMoonFrame = 4;
        }
        else if (hour.Hour == 19)
        {
            targetSunMoonFrame = 6;
        }
        else if (hour.Hour == 20)
        {
            targetSunMoonFrame = 6;
        }
        else if (hour.Hour >= 6 && hour.Hour < 7)
        {
            targetSunMoonFrame = 4;
        }
        else if (hour.Hour >= GameStatePlayGame.LightStartHour && hour.Hour < GameStatePlayGame.MORNING_START_HOUR)
        {
            targetSunMoonFrame = 16;
        }
        else if ((hour.Hour > 18 || hour.Hour < 7))
        {
            targetSunMoonFrame = 10;
        }
        else
        {
            targetSunMoonFrame = 0;
        }

        // The constructor snaps so the sprites open on the correct frame without scrolling.
        if (andSnapActualFrame)
        {
            sunMoonFrame = targetSunMoonFrame;
            sunMoon1.Sprite.SetAnimationFrame(sunMoonFrame);
            sunMoon2.Sprite.SetAnimationFrame(sunMoonFrame);
        }
    }

    protected override void Update()
    {
        foreach (var dandelionSeed in dandelionSeeds)
        {
            dandelionSeed.WakeUpTime = hour.Hour;
        }

        SetTargetFrame(false);

        if (lastHour != hour.Hour)
        {
            scrollDirection = lastHour < hour.Hour;
            lastHour = hour.Hour;
        }

        // For example, going from 18 up to target 2 passes 19, 0, 1, 2, which is four steps over
        // about 12 frames.
        if (targetSunMoonFrame != sunMoonFrame)
        {
            if (Root.Frames % 3 == 0)
            {
                sunMoonFrame += scrollDirection ? 1 : -1;
                if (sunMoonFrame < 0)
                {
                    sunMoonFrame = 19;
                }
                if (sunMoonFrame > 19)
                {
                    sunMoonFrame = 0;
                }
            }
        }

        // The checks run in order and the first match wins; Noon is the fallback when none match.
        if (GameStatePlayGame.IsDawn(hour.Hour))
        {
            timeDescription.SetText(TextManager.Get("UI_Time_Dawn"), false);
        }
        else if (GameStatePlayGame.IsMorning(hour.Hour))
        {
            timeDescription.SetText(TextManager.Get("UI_Time_Morning"), false);
        }
        else if (GameStatePlayGame.IsAfternoon(hour.Hour))
        {
            timeDescription.SetText(TextManager.Get("UI_Time_Afternoon"), false);
        }
        else if (GameStatePlayGame.IsDusk(hour.Hour))
        {
            timeDescription.SetText(TextManager.Get("UI_Time_Dusk"), false);
        }
        else if (GameStatePlayGame.IsEvening(hour.Hour))
        {
            timeDescription.SetText(TextManager.Get("UI_Time_Evening"), false);
        }
        else if (GameStatePlayGame.IsNight(hour.Hour))
        {
            timeDescription.SetText(TextManager.Get("UI_Time_Night"), false);
        }
        else
        {
            timeDescription.SetText(TextManager.Get("UI_Time_Noon"), false);
        }

        sunMoon1.Sprite.SetAnimationFrame(sunMoonFrame);
        sunMoon2.Sprite.SetAnimationFrame(sunMoonFrame);

        switch (state)
        {
            case States.FadeOut:
                // fadeOut is 0 only on the first FadeOut frame, so controls are disabled and the
                // sleep sound plays once.
                if (fadeOut == 0)
                {
                    hour.Disabled = DisabledValues.Visuals;
                    sleepHint.Disabled = DisabledValues.Visuals;
                    closeHint.Disabled = DisabledValues.Visuals;

                    SoundManager.PlaySoundAtVolume("Sleep", ConfigSetup.GetMusicVolume());
                }

                // At 0.005 per frame, reaching 1.5 takes about 300 frames.
                fadeOut = Math.Min(fadeOut + 0.005f, 2f);
                if (fadeOut >= 1.5f)
                {
                    state = States.Sleep;
                }
                break;
            case States.Sleep:
                int targetHour = hour.Hour;
                int duration = hour.HoursDuration;
                // Counts forward with wrap at 24; for example, hour 23 with override 6 steps 0
                // through 6, adding 7 hours.
                if (overrideHour != null)
                {
                    while (targetHour != overrideHour.Value)
                    {
                        targetHour++;
                        duration++;
                        if (targetHour == 24)
                        {
                            targetHour = 0;
                        }
                    }
                }

                // Runs once, because the state changes to FadeIn in the same frame.
                PlayerSleep(duration);
                // Hides the panel and hints; only this element stays visible, since it draws the
                // fade in LateDraw.
                foreach (UIElementBase child in Root.children)
                {
                    if (child != this)
                    {
                        child.Visible = false;
                    }
                }

                Root.BlurGameWorld = Blurer.Modes.None;

                state = States.FadeIn;
                // Starting at 2 holds full black for about 100 frames at 0.01 per frame before
                // lightening over about 100 more.
                fadeOut = 2f;
                break;

            case States.FadeIn:
                // Keeps the camera and player animation updating under the fade so the scene is
                // settled when revealed.
                GameStatePlayGame.player.ScrollCameraToPlayer(false, true, 1);
                GameStatePlayGame.player.animComponent.Update(GameStatePlayGame.player);
                fadeOut = Math.Max(0, fadeOut - 0.01f);
                if (fadeOut <= 0)
                {
                    Manager.RequestCloseRoot();
                }
                break;
        }
    }

    /// <summary>
    /// Static, so game time can advance without the screen. If the player has an object to interact
    /// with, it becomes the sleeping object; time is then advanced and logged, and an autosave runs
    /// only on map 0.
    /// </summary>
    public static void PlayerSleep(int hours)
    {
        PlayerEntity player = GameStatePlayGame.player;
        if (player.ObjToInteract != null)
        {
            player.StartSleeping();
            player.SetSleepingObject(player.ObjToInteract);
        }

        GameStatePlayGame.ChangeTime(hours);
        GameStatePlayGame.log.AddEntry(LogEntryType.SLEPT, hours, GameStatePlayGame.TimeOfDay);

        if (GameStatePlayGame.GetCurrentMapID() == 0)
        {
            GameStatePlayGame.AutoSave();
        }
    }

    /// <summary>
    /// Queued background text is drawn first so the black rectangle covers it. FadeOut uses a
    /// bounce curve and FadeIn a circular curve, and Selecting draws nothing.
    /// </summary>
    protected override void LateDraw(BaseGame game, Color color)
    {
        switch (state)
        {
            case States.FadeOut:
            case States.Sleep:
                UILabel.RenderQueuedText(game, UILabel.TextLayer.Background, true);
                game.DrawColoredRectangle(Renderer.RenderRectangle, Color.Black * (float)PennerDoubleAnimation.BounceEaseOut(Math.Min(fadeOut, 1f), 0, 1, 1));
                break;
            case States.FadeIn:
                UILabel.RenderQueuedText(game, UILabel.TextLayer.Background, true);
                game.DrawColoredRectangle(Renderer.RenderRectangle, Color.Black * (float)PennerDoubleAnimation.CircEaseInOut(Math.Min(fadeOut, 1f), 0, 1, 1));
                break;
        }
    }
}
